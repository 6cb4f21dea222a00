using System.Linq;
using System.Text;

namespace Synotec.Shared
{
    /// <summary>
    /// Formats a local phone number as it is typed: up to 3 digits stay as they are, then
    /// "(555) 123", then "(555) 123-4567". Anything but digits is dropped; more than 10 digits are
    /// left unformatted.
    /// </summary>
    public static class PhoneNumberHelper
    {
        public static string Normalize(string text)
        {
            var digits = new string((text ?? string.Empty).Where(char.IsDigit).ToArray());

            if (digits.Length <= 3 || digits.Length > 10)
                return digits;
            if (digits.Length <= 6)
                return "(" + digits.Substring(0, 3) + ") " + digits.Substring(3);

            return "(" + digits.Substring(0, 3) + ") " + digits.Substring(3, 3) + "-" + digits.Substring(6);
        }
    }

    /// <summary>
    /// Formats a social security number as it is typed: "123-45-6789". Only the first 9 digits
    /// are kept.
    /// </summary>
    public static class SSNFormtHelper
    {
        public static string Normalize(string text)
        {
            var digits = new string((text ?? string.Empty).Where(char.IsDigit).Take(9).ToArray());

            if (digits.Length <= 3)
                return digits;
            if (digits.Length <= 5)
                return digits.Substring(0, 3) + "-" + digits.Substring(3);

            return digits.Substring(0, 3) + "-" + digits.Substring(3, 2) + "-" + digits.Substring(5);
        }
    }

    /// <summary>
    /// Keeps a money amount as it is typed: digits with one decimal point and at most two digits
    /// after it. "12a.345" gives "12.34".
    /// </summary>
    public static class CurrencyHelper
    {
        public static string Normalize(string text)
        {
            var result = new StringBuilder();
            var decimals = -1;

            foreach (var c in text ?? string.Empty)
            {
                if (c == '.' && decimals < 0)
                {
                    result.Append(c);
                    decimals = 0;
                }
                else if (char.IsDigit(c) && decimals < 2)
                {
                    result.Append(c);
                    if (decimals >= 0) decimals++;
                }
            }

            return result.ToString();
        }
    }
}
