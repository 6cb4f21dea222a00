using System;
using System.ComponentModel;
using System.Reflection;

namespace Synotec.Mobile.Utility
{
    /// <summary>
    /// Helpers for objects that announce property changes.
    /// </summary>
    public static class NotifyPropertyChangedUtility
    {
        /// <summary>
        /// Drops every handler of the object's PropertyChanged event, so a released object keeps
        /// no listener alive.
        /// </summary>
        public static void RemovePropertyChangedHandlers(INotifyPropertyChanged source)
        {
            for (var type = source?.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(nameof(INotifyPropertyChanged.PropertyChanged), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null && typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(source, null);
                    return;
                }
            }
        }
    }
}
