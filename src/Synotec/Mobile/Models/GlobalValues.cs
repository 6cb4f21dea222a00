using System.Collections.Generic;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// Shared named values: each name maps to one string, and names are unique.
    /// </summary>
    public class GlobalValues : Dictionary<string, string>
    {
        public void Load()
        {
        }

        public void Save()
        {
        }
    }
}
