// Part of the stand-in for the program's service: keeps users, providers, screens, tasks, data
// sources, form entries and files as JSON files in the data folder, seeded from Seed/ on first start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StandInServer
{
    public class Store
    {
        private readonly object _lock = new object();
        private JsonArray _users;

        public string Root { get; }

        public Store(string root, string seed)
        {
            Root = root;
            Directory.CreateDirectory(root);
            if (!File.Exists(Path.Combine(root, "users.json")) && Directory.Exists(seed))
                Copy(seed, root);
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
            foreach (var d in Directory.GetDirectories(from))
                Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        public JsonNode Read(string relPath)
        {
            var path = Path.Combine(Root, relPath);
            lock (_lock)
                return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
        }

        public void Write(string relPath, JsonNode node)
        {
            var path = Path.Combine(Root, relPath);
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, node.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
            }
        }

        /// <summary>Every record kept in a folder, one JSON file each.</summary>
        public List<JsonObject> All(string folder)
        {
            var dir = Path.Combine(Root, folder);
            if (!Directory.Exists(dir))
                return new List<JsonObject>();
            return Directory.GetFiles(dir, "*.json").OrderBy(f => f).Select(f => (JsonObject)Read(Path.Combine(folder, Path.GetFileName(f)))).ToList();
        }

        public List<JsonObject> Users()
        {
            lock (_lock)
                return (_users ??= (JsonArray)Read("users.json") ?? new JsonArray()).OfType<JsonObject>().ToList();
        }

        public void SaveUsers()
        {
            lock (_lock)
                Write("users.json", _users);
        }

        public JsonObject FindUser(string email)
        {
            return email == null ? null : Users().FirstOrDefault(u => string.Equals(Json.Str(u, "Email"), email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public List<JsonObject> ProvidersOf(JsonObject user)
        {
            var ids = (user["ProviderIds"] as JsonArray ?? new JsonArray()).Select(n => n.GetValue<int>()).ToList();
            return (((JsonArray)Read("providers.json")) ?? new JsonArray()).OfType<JsonObject>().Where(p => ids.Contains(Json.Int(p, "Id"))).ToList();
        }
    }

    /// <summary>Reads fields as ServiceStack.Text writes them (names as declared, enums by name, dates as /Date(ms)/).</summary>
    public static class Json
    {
        public static string Str(JsonNode o, string name)
        {
            var v = o?[name];
            return v == null ? null : v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
        }

        public static int Int(JsonNode o, string name)
        {
            return int.TryParse(Str(o, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : 0;
        }

        public static Guid? Guid(JsonNode o, string name)
        {
            return System.Guid.TryParse(Str(o, name), out var g) ? g : (Guid?)null;
        }

        private static readonly Regex WcfDate = new Regex(@"^\\?/Date\((-?\d+)([+-]\d{4})?\)\\?/$");

        public static DateTime DateOf(JsonNode o, string name)
        {
            var s = Str(o, name);
            if (string.IsNullOrEmpty(s))
                return DateTime.MinValue;
            var m = WcfDate.Match(s);
            if (m.Success)
            {
                var ms = long.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                return ms <= -62135596800000 ? DateTime.MinValue : DateTime.UnixEpoch.AddMilliseconds(ms);
            }
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : DateTime.MinValue;
        }

        public static string Date(DateTime d)
        {
            return d.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The access key each request carries: device, provider and user joined by '|', as the login
    /// answer hands it out.
    /// </summary>
    public static class AccessKeys
    {
        public static string Make(string deviceId, int providerId, int userId)
        {
            return string.Join("|", deviceId ?? System.Guid.Empty.ToString(), providerId.ToString(CultureInfo.InvariantCulture), userId.ToString(CultureInfo.InvariantCulture));
        }

        public static (int ProviderId, int UserId)? Read(string key)
        {
            var parts = (key ?? "").Split('|');
            if (parts.Length < 3 || !int.TryParse(parts[1], out var providerId) || !int.TryParse(parts[2], out var userId))
                return null;
            return (providerId, userId);
        }
    }
}
