using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// SetField, the cache-field setter the pickers, list view and time picker use:
    /// <c>this.SetField(x => x.cacheNativeTitle, value, string.Empty)</c>. A null value takes the
    /// given default when that is of the field's type. The field is written only on a change, and the
    /// change then reaches the native control through OnPropertyChanged under the property's name.
    /// </summary>
    public static class VFieldExtensions
    {
        public static bool SetField<TElement, TValue>(this TElement element, Expression<Func<TElement, TValue>> field, TValue value, object defaultValue = null, [CallerMemberName] string propertyName = "")
            where TElement : VElement
        {
            var fieldInfo = (FieldInfo)((MemberExpression)field.Body).Member;

            if (value == null && defaultValue is TValue)
                value = (TValue)defaultValue;

            if (Equals(fieldInfo.GetValue(element), value))
                return false;

            fieldInfo.SetValue(element, value);
            element.OnPropertyChanged(propertyName);
            return true;
        }
    }
}
