/*
 * Describes one field's field, internal and display names, its type, and key and read-only flags,
 * plus optional lookup list settings that mark it as a lookup field.
 */
using System;

namespace Synotec.Common
{
	public class FieldMapping
	{
		public String FieldName { get; set; }
		public String InternalName { get; set; }
		public String DisplayName { get; set; }
		public String FieldType { get; set; }
		public Boolean IsKey { get; set; }
		public Boolean IsReadonly { get; set; }
		public string LookupList { get; set; }
		public string LookupListColumn { get; set; }

		/// <summary>
		/// True only when both the lookup list and the lookup column are non-empty; either one
		/// alone does not make this a lookup field.
		/// </summary>
		public bool IsLookupField() => 
			!String.IsNullOrEmpty(LookupList) && !String.IsNullOrEmpty(LookupListColumn);

		public FieldMapping()
		{
			IsKey = false;
		}
		public FieldMapping(string fieldName, string internalName, string displayName, string fieldType = "",
			bool isKey = false, bool isReadonly = false)
		{
			FieldName = fieldName;
			InternalName = internalName;
			DisplayName = displayName;
			FieldType = fieldType;
			IsKey = isKey;
			IsReadonly = isReadonly;
		}
	}
}
