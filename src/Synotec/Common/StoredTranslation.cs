using System.Collections.Generic;
using System.Linq;

namespace Synotec.Common
{
    /// <summary>
    /// A translation file kept by the program: its name (e.g. "Customize.ini") and its texts as JSON.
    /// Records live for the program's run; ids are given in save order from 0.
    /// </summary>
    public class StoredTranslation
    {
        private static readonly List<StoredTranslation> _store = new List<StoredTranslation>();

        public int Id { get; set; }

        public string Name { get; set; }

        public string Translation { get; set; }

        public static List<StoredTranslation> GetAll()
        {
            lock (_store)
                return _store.ToList();
        }

        /// <summary>Null when no record has that id.</summary>
        public static StoredTranslation GetById(int id)
        {
            lock (_store)
                return _store.FirstOrDefault(t => t.Id == id);
        }

        public static string GetNameForTranslation(int id)
        {
            return GetById(id)?.Name;
        }

        public static void Save(string translation, string name)
        {
            Save(new StoredTranslation { Name = name, Translation = translation });
        }

        /// <summary>
        /// Keeps the record: one already stored is kept as it now stands, one named like a stored
        /// record replaces it under that id, and any other is added under the next id.
        /// </summary>
        public static void Save(StoredTranslation translation)
        {
            lock (_store)
            {
                if (_store.Contains(translation))
                    return;
                var idx = _store.FindIndex(t => t.Name == translation.Name);
                if (idx >= 0)
                {
                    translation.Id = _store[idx].Id;
                    _store[idx] = translation;
                    return;
                }
                translation.Id = _store.Count == 0 ? 0 : _store.Max(t => t.Id) + 1;
                _store.Add(translation);
            }
        }
    }
}
