using System;
using System.Reflection;
using System.Collections.Generic;
using Synotec.Common;

namespace Synotec.Mobile.Presenters
{
  /// <summary>
  /// Marks a property PropertyManager binds (public get and set).
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class Bind : Attribute
  {
  }

  /// <summary>
  /// Provides functionality to manage type properties at runtime.
  /// </summary>
  public static class PropertyManager
  {
    /// <summary>
    /// Defines read only property name
    /// </summary>
    public const string IS_READONLY = "IsReadOnly";
    /// <summary>
    /// Defines visible property name
    /// </summary>
    public const string IS_VISIBLE = "IsVisible";
    /// <summary>
    /// Defines valid property name
    /// </summary>
    public const string IS_VALID = "IsValid";

    static private Dictionary<Type, Dictionary<string, PropertyInfo>> bindPropertiesCache = new Dictionary<Type, Dictionary<string, PropertyInfo>>();


    /// <summary>
    /// Gets all bind properties on type specified by a dictionary with string of property name and PropertyInfo of property 
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static Dictionary<string, PropertyInfo> GetBindProperties(Type type)
    {
      Dictionary<string, PropertyInfo> props;
      if(PropertyManager.bindPropertiesCache.TryGetValue(type, out props) == false)
      {
        props = new Dictionary<string,PropertyInfo>();
        // GetProperties() returns public properties, and GetGetMethod() or GetSetMethod() without
        // arguments return only public accessors, so a property with a private setter is skipped.
        // Only properties carrying Bind are kept, keyed by name.
        foreach(var p in type.GetProperties())
        {
          if(p.GetGetMethod() == null || p.GetSetMethod() == null)
            continue;
          if(Attribute.IsDefined(p, typeof(Bind)) == false)
            continue;

          props[p.Name] = p;
        }
      }
      return props;
    }

    /// <summary>
    /// Gets property value for object instance
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="property"></param>
    /// <returns></returns>
    public static object GetBindPropertyValue(object instance, string propertyName)
    {
      // There is no Bind check here. A null instance or an unknown name throws
      // NullReferenceException, since GetProperty returns null for an unknown name.
      var prop = instance.GetType().GetProperty(propertyName);
      return prop.GetValue(instance, null);
    }

    /// <summary>
    /// Sets property value for object instance
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="property"></param>
    /// <param name="value"></param>
    public static void SetBindPropertyValue(object instance, string propertyName, object value)
    {
      // A null instance or an unknown name is ignored. A value of the wrong type makes SetValue
      // throw ArgumentException.
      if(instance == null)
        return;

      var prop = instance.GetType().GetProperty(propertyName);
      if(prop == null)
        return;

      prop.SetValue(instance, value, null);
    }
  }
}
