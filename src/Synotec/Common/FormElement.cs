/*
 * Holds one form question's metadata, its list binding and step options, and two static tables:
 * one turns numeric element codes into element types, the other turns element types into SQL
 * column type names. GetSqlXPath and GetNodeExistXPath combine XPathRef with SqlTypeMap to build
 * select-list fragments that read an answer or test for a node in p.formXml. The static
 * constructor fills both tables before any member of the class is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synotec.Common
{
	/// <summary>
	/// Represents an xform or odk forms element
	/// </summary>
	public class FormElement
	{
		public string Name { get; set; }
		public string QuestionText { get; set; }
		public string XPathRef { get; set; }
		public FormElementType ElementType { get; set; }
		public int SeqNo { get; set; }
		public int Level { get; set; }
		public string ParentName { get; set; }
		public int NumChildren { get; set; }

		public Guid? DataSourceId { get; set; }
		public Dictionary<string, string> StaticOptions { get; set; }
		public FormElementBindType? ListBindType { get; set; }
		public Guid? BoundListId { get; set; }
		public int? BoundColIndex { get; set; }
		public string BoundDataName { get; set; }

		public List<FormElementStepOption> StepOptions { get; set; }

		public bool? HasGeo { get; set; }
		public bool? IsPersonalData { get; set; }
		public int? Precision { get; set; }
		public int? NumLines { get; set; }

		
		#region XForm Dictionaries

		public static Dictionary<FormElementType, string> SqlTypeMap { get; private set; }
		public static Dictionary<int, FormElementType> TorriTiaElementMap { get; private set; }

		/// <summary>
		/// Returns an error message, or null when the value passes. Only SelectOne and SelectMulti
		/// values are checked: an empty value, or one containing a comma, apostrophe or semicolon,
		/// gives "Invalid Option", so "a,b" fails while "a" passes.
		/// </summary>
		public string IsValidValue(string value)
		{
			switch (ElementType)
			{
				case FormElementType.SelectOne:
				case FormElementType.SelectMulti:
					if (String.IsNullOrEmpty(value)
					|| value.Contains(",")
					|| value.Contains("'")
					|| value.Contains(";"))
					{
						return "Invalid Option";
					}
					break;
			}
			return null;
		}

		static FormElement()
		{
			// Keys run from 1 to 11 plus 13, and both 2 and 13 give Integer, so the map cannot be
			// reversed one-to-one.
			TorriTiaElementMap = new Dictionary<int, FormElementType>(){
				{ 1, FormElementType.Text },
				{ 2, FormElementType.Integer },
				{ 13, FormElementType.Integer },
				{ 3, FormElementType.Decimal },
				{ 4, FormElementType.Date },
				{ 5, FormElementType.Time },
				{ 6, FormElementType.DateTime },
				{ 7, FormElementType.SelectOne },
				{ 8, FormElementType.SelectMulti },
				{ 9, FormElementType.Boolean },
				{ 10, FormElementType.GeoPoint },
				{ 11, FormElementType.Barcode }
			};

			// Integer and Long share the decimal column type with Decimal. An element type missing
			// from this map makes GetSqlXPath throw KeyNotFoundException from the indexer.
			SqlTypeMap = new Dictionary<FormElementType, string>(){
				{ FormElementType.Audio, SqlConstants.sqlLongVarCharType },
				{ FormElementType.Barcode , SqlConstants.sqlLongVarCharType },
				{ FormElementType.Boolean , SqlConstants.sqlBooleanType },
				{ FormElementType.Date , SqlConstants.sqlDateTimeType },
				{ FormElementType.DateTime , SqlConstants.sqlDateTimeType },
				{ FormElementType.Decimal , SqlConstants.sqlDecimalType },
				{ FormElementType.GeoPoint , SqlConstants.sqlGeoType },
				{ FormElementType.Image , SqlConstants.sqlImageType },
				{ FormElementType.Integer , SqlConstants.sqlDecimalType },
				{ FormElementType.Long , SqlConstants.sqlDecimalType },
				{ FormElementType.SelectMulti , SqlConstants.sqlLongVarCharType},
				{ FormElementType.SelectOne , SqlConstants.sqlLongVarCharType },
				{ FormElementType.Text , SqlConstants.sqlShortVarCharType},
				{ FormElementType.Time , SqlConstants.sqlDateTimeType },
				{ FormElementType.Video , SqlConstants.sqlLongVarCharType },
				{ FormElementType.Hidden , SqlConstants.sqlShortVarCharType },
				{ FormElementType.Action , SqlConstants.sqlShortVarCharType },
				{ FormElementType.Step , SqlConstants.sqlShortVarCharType },
				{ FormElementType.Nfc , SqlConstants.sqlShortVarCharType },
				{ FormElementType.File , SqlConstants.sqlLongVarCharType },
				{ FormElementType.Rest , SqlConstants.sqlShortVarCharType },
				{ FormElementType.FormTask , SqlConstants.sqlShortVarCharType }
			};
		}
		#endregion

		/// <summary>
		/// Returns whether instance binds the result to a list data value (ie: show a drop-down as our answer)
		/// </summary>
		public bool IsDataSourceBindingKey() =>
			ElementType == FormElementType.SelectOne || ElementType == FormElementType.SelectMulti;

		/// <summary>
		/// Doubles single quotes so XPathRef fits inside the SQL string literal, and doubles ] so
		/// it fits inside the bracketed alias; for /data/a'b the path becomes '/data/a''b/text()'.
		/// A null XPathRef formats as empty text.
		/// </summary>
		public string GetSqlXPath()
		{
			return String.Format(@"xmlescape((xpath( p.formXml, '{0}/text()')).{1}) as [{2}] ", XPathRef?.Replace("'", "''"), SqlTypeMap[ElementType], XPathRef?.Replace("]", "]]"));
		}

		/// <summary>
		/// Yields an exist column for the node and ends with a comma and space, so more columns
		/// must follow it in the select list.
		/// </summary>
		public string GetNodeExistXPath()
		{
			return String.Format(@"(xpath( p.formXml, '{0}')).exist as [{1}] , ", XPathRef?.Replace("'", "''"), XPathRef);
		}

		/// <summary>
		/// Formats as type, then name in parentheses, then path, for example Text(q1) - /data/q1.
		/// </summary>
		public override string ToString()
		{
			return String.Format("{0}({1}) - {2}", ElementType, Name, XPathRef);
		}
	}
}
