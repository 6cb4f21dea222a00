/*
 * Data carriers for recorded UI actions, presenter waits, state dumps, logins and control state,
 * holding values as text and types as full names. ObjectInfo turns a typed value into a type name
 * plus text. UIControlStateEventInfo builds PropertyState entries from a VElement through
 * reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using Synotec.Common;
using Synotec.Context;
using Synotec.Context.ReStore;
using Synotec.Locale;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Utils
{
	public class UIActionEventInfo
	{
		public string Path { get; set; }
		public string PathPropertyTypes { get; set; }
		public string PathInstanceTypes { get; set; }
		public string Action { get; set; }
		public ObjectInfo[] ActionParameters { get; set; }
	}

	public class ObjectInfo
	{
		public string Type { get; set; }
		public string Value { get; set; }
		public bool IsEnum { get; set; } = false;
		public bool IsNull { get; set; } = false;

		public string SerializeTag
		{
			// A null value reads as "x". Setting "x" sets IsNull and leaves Type unchanged, while
			// any other tag sets Type and clears IsNull.
			get { return IsNull ? "x" : Type; }
			set
			{
				IsNull = value == "x";
				if (value != "x")
					Type = value;
			}
		}

		public ObjectInfo(Type parameterType, object value)
		{
			Type = parameterType.FullName;
			IsEnum = parameterType.IsEnum;
			IsNull = value == null;
			// Booleans are lowercased, so true is stored as "true" with Type "System.Boolean". A
			// null value leaves Value null.
			if (!IsNull)
				Value = Type == typeof(bool).FullName ? value.ToString().ToLowerInvariant() : value.ToString();
		}
	}

	public class WaitForPREventInfo
	{
		public enum WaitType
		{
			Next, Ready, Busy
		}
		public WaitType Type { get; set; }
		public string PresenterType { get; set; }

		public WaitForPREventInfo(WaitType waitType, Type presenterType)
		{
			Type = waitType;
			PresenterType = presenterType.FullName;
		}
	}

	public class StateDumpEventInfo
	{
		public bool UserOnly { get; set; } = false;
		public string FileName { get; set; }
		public string UserFolderName { get; set; }
	}

	public class UserLoginInfo
	{
		public string ServiceURL { get; set; }
		public int ProviderId { get; set; }
		public string ProviderName { get; set; }
		public int UserId { get; set; }
		public string UserEmail { get; set; }
		public string UserFirstname { get; set; }
		public string UserLastname { get; set; }
		public string DeviceId { get; set; }
	}

	public class UIControlStateEventInfo
	{
		public class PropertyState
		{
			/// <summary>
			/// Name-only instances whose ObjectInfo is null.
			/// </summary>
			public static readonly PropertyState PropertyChanged = new PropertyState() { Name = nameof(PropertyChanged) };
			public static readonly PropertyState EventInvoked = new PropertyState() { Name = nameof(EventInvoked) };

			public string Name { get; set; }
			public ObjectInfo ObjectInfo { get; set; }

			public override string ToString()
			{
				return $"{Name}='{ObjectInfo.Value}'";
			}
		}

		public string ElementPath { get; set; }
		public string ElementPathPropertyTypes { get; set; }
		public string ElementPathInstanceTypes { get; set; }
		public PropertyState[] Properties { get; set; }

		/// <summary>
		/// What VElement records: the property or event name, the state (PropertyChanged or
		/// EventInvoked), the event's parameter and the element's state values as text.
		/// </summary>
		public string PropertyName { get; set; }
		public PropertyState ControlState { get; set; }
		public object Parameter { get; set; }
		public System.Collections.Generic.Dictionary<string, string> PropertyValuesStringified { get; set; }

		public UIControlStateEventInfo()
		{
		}

		public UIControlStateEventInfo(VElement element)
		{
			ElementPath = element.UIPath?.PathString;
			ElementPathPropertyTypes = element.UIPath?.PathPropertyTypeString;
			ElementPathInstanceTypes = element.UIPath?.PathInstanceTypeString;
		}

		public static PropertyState CreateProperty(VElement element, PropertyInfo prop)
		{
			// prop must belong to the element's type. ObjectInfo.Type records the property's
			// declared type, not the runtime type of the value.
			PropertyState ps = new PropertyState()
				{ Name = prop.Name, ObjectInfo = new ObjectInfo(prop.PropertyType, prop.GetValue(element)) };
			return ps;
		}
	}

	public static class RecorderUtils
	{
		public static string GetNameWithGenericArguments(this Type indexType)
		{
			// List<int> has the FullName System.Collections.Generic.List`1[[System.Int32, ...]].
			// It is cut at the backtick and becomes System.Collections.Generic.List<System.Int32>.
			// Nested generic arguments keep the backtick form.
			if (indexType.IsGenericType && indexType.FullName != null)
			{
				return indexType.FullName.Substring(0, indexType.FullName.IndexOf('`')) + "<" +
				       string.Join(",", indexType.GetGenericArguments().Select(t => t.FullName)) + ">";
			}
			return indexType.FullName;
		}
	}
}
