/*
 * Parses a dotted binding string into a BindTarget and an optional required element name.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Windows;
using Synotec.Common;
using Synotec.Context;
using Synotec.Context.ReStore;
using Synotec.Locale;
using Synotec.Mobile.Models;
using Synotec.Mobile.Reminder;
using Synotec.Mobile.UI;
using Synotec.Serialization;

namespace Synotec.Mobile.Utils
{
	public static class BindingUtils
	{
		public static BindTarget ParseTarget(string propertyName, out string requiredElementName)
		{
			requiredElementName = null;
			// Split stops at three parts: "Name" gives a Property target, "Kind.Name" parses Kind
			// as a TargetType name, and "Elem.Kind.a.b" also returns element Elem with name "a.b".
			// An empty string gives no parts and fails at s[0].
			string[] s = propertyName.Split(new[] { '.' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (s.Length == 1)
				return new BindTarget(TargetType.Property, s[0].Trim());
			if (s.Length == 2)
				return new BindTarget((TargetType) Enum.Parse(typeof(TargetType), s[0].Trim()), s[1].Trim());
			requiredElementName = s[0].Trim();
			return new BindTarget((TargetType) Enum.Parse(typeof(TargetType), s[1].Trim()), s[2].Trim());
		}
	}
}
