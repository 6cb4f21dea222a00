/*
 * Caches, for each runtime type, its instance properties by name, ignoring indexers. When a hidden
 * property appears more than once under one name, the most derived declaration is kept. Every
 * other member goes through that cache to filter properties by type or by delegate kind, to read
 * or write a property by name, or to detach child elements. Entries are built the first time a
 * type is asked for and are reused after that.
 */
using Synotec.Mobile.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Synotec.Mobile.UI
{
    internal static class VPropertyManager
    {
        /// <summary>
        /// Maps a type to its property lookup by name; entries are added lazily and never removed.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, PropertyInfo>> ComponentProperties = new Dictionary<Type, Dictionary<string, PropertyInfo>>();

        public static Dictionary<string, PropertyInfo> GetAllProperties(Type type)
        {
            if (ComponentProperties.ContainsKey(type))
            {
                return ComponentProperties[type];
            }


            // Public and non-public instance properties, including inherited ones; indexers are
            // dropped before grouping.
            var properties = type.GetTypeInfo().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A property hidden with 'new' under another type shows up twice; the most derived
            // declaration is kept.
            ComponentProperties[type] = properties.Where(p => p.GetIndexParameters().Length == 0)
                .GroupBy(a => a.Name)
                .ToDictionary(g => g.Key, g => g.OrderByDescending(a => InheritanceDepth(a.DeclaringType)).First());

            return ComponentProperties[type];
        }

        /// <summary>
        /// Counts the type and each of its base types, so object gives 1 and a class deriving
        /// straight from object gives 2.
        /// </summary>
        private static int InheritanceDepth(Type type)
        {
            int depth = 0;
            for (; type != null; type = type.BaseType)
                depth++;
            return depth;
        }

        public static IEnumerable<PropertyInfo> GetPropertiesOfType(object instance, Type ofType)
        {
            // A property matches if its declared type can be assigned to ofType, so a VButton
            // property matches typeof(VElement).
            return GetAllProperties(instance.GetType()).Where(p => ofType.IsAssignableFrom(p.Value.PropertyType)).Select(p => p.Value);
        }


        public static IEnumerable<PropertyInfo> GetNonDelegateProperties(object instance)
        {
            var delegateType = typeof(MulticastDelegate);
            // A delegate type such as Action or Action<string> has MulticastDelegate as its direct
            // base type, which is what marks it here.
            return GetAllProperties(instance.GetType()).Where(p => p.Value.PropertyType.BaseType != delegateType).Select(p => p.Value);
        }

        public static IEnumerable<PropertyInfo> GetDelegateProperties(object instance)
        {
            var delegateType = typeof(MulticastDelegate);
            return GetAllProperties(instance.GetType()).Where(p => p.Value.PropertyType.BaseType == delegateType).Select(p => p.Value);
        }

        public static IEnumerable<string> GetAllPropertyNames(object instance)
        {
            return GetAllProperties(instance.GetType()).Select(p => p.Key);
        }

        public static object GetValue(object instance, string propertyName)
        {
            // An unknown name gives null, the same result as a property whose value is null.
            var property = GetAllProperties(instance.GetType()).FirstOrDefault(p => p.Key == propertyName).Value;

            if (property == null)
                return null;

            return property.GetValue(instance);
        }

        public static void SetValue(object instance, string propertyName, object value)
        {
            var property = GetAllProperties(instance.GetType()).FirstOrDefault(p => p.Key == propertyName).Value;

            // An unknown name is ignored without an error.
            if (property == null)
                return;

            property.SetValue(instance, value);
        }


        public static void DetachAll(object instance)
        {
            foreach (var pair in GetAllProperties(instance.GetType()))
            {
                // Any property whose type is VElement or derives from it is detached if it holds a
                // value.
                if (typeof(VElement).IsAssignableFrom(pair.Value.PropertyType))
                {
                    var value = (VElement)pair.Value.GetValue(instance);
                    value?.Detach();
                    continue;
                }

                // The declared type must be exactly IEnumerable<VElement>, so a List<VButton>
                // property is not walked.
                if (typeof(IEnumerable<VElement>) == pair.Value.PropertyType)
                {
                    var elements = (IEnumerable<VElement>)pair.Value.GetValue(instance);
                    if (elements != null)
                        foreach (VElement element in elements)
                            element?.Detach();
                    continue;
                }
            }
        }
    }
}
