using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Creates a V element from its type name (the name without namespace), as UIPath needs for
    /// indexed paths.
    /// </summary>
    public static class TypeFactory
    {
        private static readonly ConcurrentDictionary<string, Type> _types = new ConcurrentDictionary<string, Type>();

        public static object GetNewInstance(string typeName)
        {
            var type = _types.GetOrAdd(typeName, name => typeof(VElement).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == name && typeof(VElement).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition));
            return type == null ? null : Activator.CreateInstance(type);
        }
    }
}
