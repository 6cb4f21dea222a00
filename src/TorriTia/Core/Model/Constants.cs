namespace TorriTia.Core.Model
{
	/// <summary>
	/// Data type and control type codes shared by the parser, the instance tree and the views.
	/// </summary>
	public class Constants
	{
		public const int DATATYPE_UNSUPPORTED = -1;
		public const int DATATYPE_NULL = 0;
		public const int DATATYPE_TEXT = 1;
		public const int DATATYPE_INTEGER = 2;
		public const int DATATYPE_DECIMAL = 3;
		public const int DATATYPE_DATE = 4;
		public const int DATATYPE_TIME = 5;
		public const int DATATYPE_DATE_TIME = 6;
		public const int DATATYPE_CHOICE = 7;
		public const int DATATYPE_CHOICE_LIST = 8;
		public const int DATATYPE_BOOLEAN = 9;
		public const int DATATYPE_GEOPOINT = 10;
		public const int DATATYPE_BARCODE = 11;
		public const int DATATYPE_BINARY = 12;
		public const int DATATYPE_LONG = 13;
		public const int DATATYPE_DOUBLE = 14;
		public const int DATATYPE_TIME_STAMP = 15;

		public const int CONTROL_UNTYPED = -1;
		public const int CONTROL_INPUT = 1;
		public const int CONTROL_SELECT_ONE = 2;
		public const int CONTROL_SELECT_MULTI = 3;
		public const int CONTROL_TEXTAREA = 4;
		public const int CONTROL_SECRET = 5;
		public const int CONTROL_RANGE = 6;
		public const int CONTROL_UPLOAD = 7;
		public const int CONTROL_TRIGGER = 9;
	}

	/// <summary>
	/// The data type code under the name the entry controller tests against.
	/// </summary>
	public static class DataType
	{
		public const int Null = Constants.DATATYPE_NULL;
	}

	/// <summary>
	/// What changed on a node, as listeners are told it.
	/// </summary>
	public enum FormElementStateChange
	{
		DataChanged,
		RequiredStateChanged,
		RuntimeDataChange,
		ValueChanged,
		PageValue,
		Validation,
		Visibility,
		Enabled,
		All
	}

	/// <summary>
	/// Told when a node's value or state changes. The two node callbacks pass on to
	/// FormElementStateChanged unless an implementer replaces them.
	/// </summary>
	public interface IFormElementStateListener
	{
		void FormElementStateChanged(TorriTia.Core.Model.Instance.TreeElement question, FormElementStateChange changeFlag);

		void OnChangeRequired(TorriTia.Core.Model.Instance.TreeElement element)
		{
			FormElementStateChanged(element, FormElementStateChange.RequiredStateChanged);
		}

		void OnDataChanged(TorriTia.Core.Model.Instance.TreeElement element)
		{
			FormElementStateChanged(element, FormElementStateChange.DataChanged);
		}
	}

	public interface ITreeVisitor
	{
		void Visit(TorriTia.Core.Model.Instance.TreeElement element);
	}

	/// <summary>
	/// The message shown when a node's value fails its checks.
	/// </summary>
	public class InvalidMessage
	{
		public string Message { get; set; }

		public InvalidMessage(string message)
		{
			Message = message;
		}
	}
}
