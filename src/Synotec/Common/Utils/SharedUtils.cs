/*
 * Shared static helpers, mostly extension methods, that turn loosely formatted text into typed
 * values and check it: integers and doubles parsed in the invariant culture with a fallback
 * default, hex colour strings split into red, green and blue channels, and strings matched against
 * an email-shaped regex. Other helpers convert meters to feet and clamp any IComparable value into
 * a range. The class also holds app-wide static state that any caller can read or reassign, such
 * as the date-picker switch, a string list and the country-code and MIME-type dictionaries. None
 * of the working helpers needs a call order, but IsValidEmail reads ValidEmailRegex on each call,
 * so replacing that field changes what it accepts.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Synotec.Common.Utils
{
    public static partial class SharedUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string MD5(string input)
        {
            return null;
        }

        /// <summary>
        /// Public and static with no initializer, so it stays null until some caller assigns a
        /// list, and every reader then shares that same list instance.
        /// </summary>
        public static List<string> PersonalBuiltIns;
        /// <summary>
        /// App-wide setting: when set, date pickers offer a plain text box instead of their inline picker.
        /// </summary>
        public static bool AppHideInlinePickers;
        private static CultureInfo formatCulture;
        private static Dictionary<string, int> urlParamOrderMatches;
        private static Regex engUsToRegex;
        private static Regex engBritishToRegex;
        private static Regex engCaToRegex;
        public static Regex ValidEmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static Regex jsTagRegex;

        /// <summary>
        /// The culture dates and numbers are shown in: the machine's culture.
        /// </summary>
        public static CultureInfo FormatCulture
        {
            // NoInlining keeps the JIT from folding this getter into its callers, so it runs as
            // its own call each time and shows up as its own frame in stack traces.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Read fresh on each get from the calling thread's current culture, so a thread
                // whose CurrentCulture was changed gets that culture rather than one captured
                // earlier.
                return CultureInfo.CurrentCulture;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetPriority(this UserType type)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSameOrHigher(this UserType type, UserType compareTo)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int NormalisePriority(int priority)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasValue(this string val)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int LengthSafe(this string val)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasValues<T>(this ICollection<T> val)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasValue(this Guid? val)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasValue(this Guid val)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Guid? ToGuidOrNull(this string s)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool? ToBoolOrNull(this string s)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime? ToDateTimeOrNull(this string s)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int? ToIntOrNull(this string s)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long? ToLongOrNull(this string s)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double? ToDoubleOrNull(this string s)
        {
            if (s == null)
            {
                return null;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Version ToVersionOrNull(this string val)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Uri ToUriOrNull(this string val)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ConvertListToTxtFileBytes(List<string> list)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> ConvertTxtDataToList(string txtData = "")
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStringValueOrDefault(string value, string defaultValue = "")
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SafeEquals(this object obj1, object obj2)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool FastEqualsIgnoreCase(this string val1, string val2, bool trimBothVals = false)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool In<T>(this T item, params T[] items)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool InIgnoreCase(this string item, params string[] items)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddRangeIfNotExists<T>(this List<T> toList, List<T> fromList)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddRangeIfNotExists<T>(this HashSet<T> toSet, HashSet<T> fromSet)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddIfNotExists<T>(this HashSet<T> toSet, T item)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EnsureListToSize(this IList list, int toSize, object emptyValue)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ContainsAll<T>(this IEnumerable<T> list, IEnumerable<T> lookupList)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T DeepClone<T>(this T obj)
        {
            return default(T);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetEntryMediaUrl(string rootUrlNoEndingSlash, int providerId, Guid? entryId, string filename)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMediaFileName(string answerValue)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMediaGeo(string answerValue)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime? GetMediaCreateDate(string answerValue)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ParseIndex(string indexStr, IList inItems = null)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<KeyValue> ParseKeyValues(string keyVals)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TrimWithEllipse(string text, int maxLength, string ellipsis = "...")
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecodeUnicodeSequences(this string text)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SanitiseXml(this string xml)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatSafe(this string text, params object[] args)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StripAllNamespaces(this XElement rootElement)
        {
        }

        /// <summary>
        /// The integer in txt (invariant culture), or defaultValue when it holds none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ParseIntSafe(this string txt, int defaultValue)
        {
            int val;
            // The null-conditional Trim hands null straight to TryParse, which then fails and
            // yields defaultValue instead of throwing. NumberStyles.Integer allows surrounding
            // whitespace and a leading sign but no group separators or decimal point, so " -42 "
            // gives -42 while "1,000", "12.0" and "99999999999" (beyond Int32) all give
            // defaultValue.
            return int.TryParse(txt?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out val) ? val : defaultValue;
        }

        /// <summary>
        /// The number in txt (invariant culture), or defaultVal when it holds none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ParseDoubleSafe(this string txt, double defaultVal = 0)
        {
            double val;
            // Float permits surrounding whitespace, a leading sign, a decimal point and an
            // exponent; AllowThousands adds the invariant group separator ','. So "1,234.5" gives
            // 1234.5 and "1e3" gives 1000, and because the invariant culture treats ',' as
            // grouping, not as a decimal mark, "1,5" gives 15 rather than 1.5. Null or text with
            // no number gives defaultVal.
            return double.TryParse(txt?.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val) ? val : defaultVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SubstringSafe(this string value, int startIndex)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SubstringSafe(this string value, int startIndex, int length)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int IndexAfter(this string value, string match)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractDataName(this string pholder, bool stripAddInfo)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractDataName(this string pholder, out int width, out int height)
        {
            width = 0;
            height = 0;
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToValidFileName(string name)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GenerateRandomCode(int length, bool numbersOnly = false)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ContainsIgnoreCase(this string source, string toCheck)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsIllegalText(this string source, List<string> illegalStrings, List<string> ignoreStrings = null)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsLightColor(string rgbHex)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToGray(this string rgbHex)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RGB ToRGB(this string rgbHex)
        {
            // "#RRGGBB", or "#AARRGGBB" with the alpha part ignored; null for anything else.
            var hex = rgbHex?.Trim().TrimStart('#');
            // Receives the parsed hex value only when every check before it has passed.
            int argb;
            // Length is checked before parsing, so three-digit shorthand such as "#FFF" is
            // rejected even though it would parse as hex. HexNumber accepts upper or lower case
            // digits and no sign. An eight-digit value above 7FFFFFFF still parses, wrapping to a
            // negative int, for example "FF102030" gives -15720400.
            if (hex == null || (hex.Length != 6 && hex.Length != 8) ||
                !int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
                return null;
            // Each channel is shifted down and masked to its low byte, so the alpha byte in bits
            // 24 to 31, and any sign bits from a wrapped eight-digit value, are dropped. "#FF8000"
            // gives 0xFF8000, which yields 255, 128 and 0 as the first, second and third
            // arguments.
            return new RGB((argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ComplementaryColor(string rgbHex)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<KeyValue> GetUrlQueryParams(this string url)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetRequestHeaders(HttpWebRequest req, List<KeyValue> headers)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToLogString(this Exception e)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ConvertNewLines(this string input)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int IncrementDecrement(int num, int minVal, int maxVal, bool isIncrement, bool cycle = false, int interval = 1)
        {
            return 0;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int EnsureBounds(int num, int minValue, int maxValue)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractPhone(string txt)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsHttpUrl(string txt)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFtpUrl(string txt)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFileUri(string txt)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetHyperlink(string txt)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetImageUrl(string txt)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsConnectionFailure(Exception ex)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UrlInfo GetUrlAndCredentials(string url)
        {
            return null;
        }

        /// <summary>
        /// A name, an '@' and a domain with a dot, without spaces; false for null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidEmail(string strIn)
        {
            // The null test comes first because Regex.IsMatch throws ArgumentNullException on a
            // null input. Everything else, such as an empty string, goes to the regex, which
            // rejects it.
            return strIn != null && ValidEmailRegex.IsMatch(strIn);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidUrl(string strIn)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReplaceWithFrench(Match m)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, string> GetQueryParameters(Uri uri)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetRootDomainUrl(this Uri uri)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecodeUrlString(this string url)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T FromJson<T>(string json)
        {
            return default(T);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetIOSDeviceName(string hardwareStr)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetColorForFileType(string filename, string defaultColor)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsJpegFile(string pathToFile)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsImageFile(string pathToFile)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsVideoFile(string filePath)
        {
            return true;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string StripQueryString(string path)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToFileSizeText(this long fileBytes)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string StripSynotecMentions(this string text)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsTrue(this bool? nullableBool)
        {
            return true;
        }


        #region == Safe Language Utils ==

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToUpperSafe(this string text)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToLowerSafe(this string text)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static char ToUpperSafe(this char character)
        {
            return '\0';
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static char ToLowerSafe(this char character)
        {
            return '\0';
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double MeterToFoot(double meter, int decimals = 0)
        {
            // 3.28084 is the number of feet in one meter. Math.Round with no mode rounds halves to
            // the nearest even digit, and decimals must be between 0 and 15 or it throws
            // ArgumentOutOfRangeException. With 10 m the product is 32.8084, so decimals 0 gives
            // 33 and decimals 1 gives 32.8.
            return Math.Round(meter * 3.28084, decimals);
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Clamp<T>(this T value, T minInclusive, T maxInclusive) where T : IComparable<T>
        {
            // CompareTo is called on value itself, so for a reference type a null value throws
            // NullReferenceException. The lower bound is tested first, so if minInclusive is
            // greater than maxInclusive a low value returns minInclusive: Clamp(5, 10, 1) gives
            // 10.
            if (value.CompareTo(minInclusive) < 0)
                return minInclusive;
            // Reached only when value is not below the minimum. For example, 15.Clamp(0, 10) gives
            // 10, and -3.Clamp(0, 10) gives 0 from the test above.
            if (value.CompareTo(maxInclusive) > 0)
                return maxInclusive;
            // A value that compares equal to a bound is returned as the value passed in, not as
            // the bound object, which matters only for types whose equal instances are distinct
            // objects.
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsJson(this RESTFormat format)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EscapeJson(string json)
        {
            return null;
        }

        /// <summary>
        /// Starts empty. readonly stops the field from pointing to another dictionary, but callers
        /// can still add, change or remove entries in the shared instance. The keys use the default
        /// ordinal comparer, so case matters on lookup.
        /// </summary>
        public static readonly Dictionary<string, string> CountriesISO3166 = new Dictionary<string, string>();
        private static Dictionary<string, string> countryLatLons;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCountryName(string iso3166Code)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GeoPoint GetGeoPointForCountry(string countryCode)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLatLonForCountry(string countryCode)
        {
            return null;
        }

        /// <summary>
        /// Starts empty and, unlike CountriesISO3166, is not readonly, so any caller may replace
        /// the whole dictionary as well as edit its entries. Every reader sees whichever instance
        /// was last assigned.
        /// </summary>
        public static Dictionary<string, string> MimeTypes = new Dictionary<string, string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFileMimeType(string filePath)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRecognisedFileType(string filePath)
        {
            return true;
        }
    }
}
