/*
 * Holds the serializable settings of one control in a screen design as a flat data contract. Every
 * persisted value sits in a private backing field behind a plain get/set property, and each
 * property carries an explicit DataMember key, so the wire names stay fixed whatever the C# names
 * are. Controls nest through the Children list, so a whole design is a tree of these objects that
 * the data contract serializer reads and writes in one pass. No property validates, converts or
 * cross-checks its value, and strings holding numbers, conditions or expressions are stored
 * exactly as received. Only members marked DataMember take part in serialization, so the two
 * public path fields live in memory only.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Screens
{
	/// <summary>
	/// Because the type is a data contract, members are opt-in: only DataMember-marked members are
	/// written or read. No member sets an Order, so the serializer emits this class's members in
	/// alphabetical order of their keys, and moving declarations around here changes nothing on the
	/// wire. An input key that matches no member is ignored, and every member missing from the
	/// input keeps its type default.
	/// </summary>
	[DataContract]
	public class FormDesignControl : ScreenDesignControlBase
	{
		/// <summary>
		/// Type is non-nullable, so a payload without a type key leaves the enum at its zero value.
		/// Code reading Type cannot tell that apart from an explicit zero.
		/// </summary>
		private FormDesignControlType _type;
		/// <summary>
		/// The Name on each DataMember is the case-sensitive key in the serialized form. Renaming
		/// the C# property is harmless, but editing the Name string breaks reading of payloads
		/// written with the old key: the old key is then ignored and the member stays at its
		/// default.
		/// </summary>
		[DataMember(Name = "type")]
		public FormDesignControlType Type { get { return _type; } set { _type = value; } }
		private string _name;
		[DataMember(Name = "name")]
        public string Name { get { return _name; } set { _name = value; } }
		/// <summary>
		/// Label, hint and placeholder texts are separate ScreenDesignTranslationText references,
		/// and label and hint each have their own style member. A null reference means the key was
		/// absent or null in the input.
		/// </summary>
		private ScreenDesignTranslationText _label;
		[DataMember(Name = "label")]
		public ScreenDesignTranslationText Label { get { return _label; } set { _label = value; } }
		private ScreenDesignFontStyle _labelStyle;
		[DataMember(Name = "labelStyle")]
		public ScreenDesignFontStyle LabelStyle { get { return _labelStyle; } set { _labelStyle = value; } }
		private ScreenDesignTranslationText _hint;
		[DataMember(Name = "hint")]
		public ScreenDesignTranslationText Hint { get { return _hint; } set { _hint = value; } }
		private ScreenDesignFontStyle _hintStyle;
		[DataMember(Name = "hintStyle")]
		public ScreenDesignFontStyle HintStyle { get { return _hintStyle; } set { _hintStyle = value; } }
		/// <summary>
		/// The key is all lowercase, placeholder, while the property is PlaceHolder; only the
		/// serialized key decides the match.
		/// </summary>
		private ScreenDesignTranslationText _placeholder;
		[DataMember(Name = "placeholder")]
		public ScreenDesignTranslationText PlaceHolder { get { return _placeholder; } set { _placeholder = value; } }
		/// <summary>
		/// Nullable flags like this one have three states: null when the key is missing or
		/// explicitly null, plus true and false. An unset flag is therefore not the same as false,
		/// and any default for the null case must be applied by whoever reads it. EmitDefaultValue
		/// is left at its true default, so a null is still written out as an explicit null entry.
		/// </summary>
		private bool? _useCaption;
		[DataMember(Name = "useCaption")]
		public bool? UseCaption { get { return _useCaption; } set { _useCaption = value; } }
		private string _captionDataName;
		[DataMember(Name = "captionDataName")]
		public string CaptionDataName { get { return _captionDataName; } set { _captionDataName = value; } }
		private string _bgcolor;
		[DataMember(Name = "bgColor")]
		public string BgColor { get { return _bgcolor; } set { _bgcolor = value; } }
		private string _layout;
		[DataMember(Name = "layout")]
		public string Layout { get { return _layout; } set { _layout = value; } }
		/// <summary>
		/// Required is a plain bool, so an absent key reads as false and the serializer always
		/// writes true or false for it. The same holds for ReadOnly and DisableNoSaveConfirm; every
		/// other flag here is nullable.
		/// </summary>
		private bool _required;
		[DataMember(Name = "required")]
		public bool Required { get { return _required; } set { _required = value; } }
		/// <summary>
		/// Condition strings sit beside their fixed flags, RequiredCondition beside Required and
		/// ReadOnlyCondition beside ReadOnly. The class stores each pair independently and does
		/// nothing to combine them.
		/// </summary>
		private string _requiredCondition;
		[DataMember(Name = "requiredCondition")]
		public string RequiredCondition { get { return _requiredCondition; } set { _requiredCondition = value; } }
		private bool _readOnly;
		[DataMember(Name = "readOnly")]
		public bool ReadOnly { get { return _readOnly; } set { _readOnly = value; } }
		private string _readOnlyCondition;
		[DataMember(Name = "readOnlyCondition")]
		public string ReadOnlyCondition { get { return _readOnlyCondition; } set { _readOnlyCondition = value; } }

		/// <summary>
		/// XPath and ListBindXPath are public fields with no DataMember attribute, so the
		/// serializer neither writes nor reads them. After deserialization they are null, and any
		/// value they need must be assigned in code once the object exists. Marking them DataMember
		/// would add new keys to every serialized control.
		/// </summary>
		public string XPath;
		public string ListBindXPath;

		/// <summary>
		/// Like Relevance, Calculate, Constraint, ListBind and GlobalBind below, the default value
		/// is an uninterpreted string. Null and the empty string stay distinct and are written back
		/// out as they are.
		/// </summary>
		private string _defaultValue;
		[DataMember(Name = "defaultValue")]
		public string DefaultValue { get { return _defaultValue; } set { _defaultValue = value; } }
		private ScreenDesignTranslationText _invalidText;
		[DataMember(Name = "invalidText")]
		public ScreenDesignTranslationText InvalidText { get { return _invalidText; } set { _invalidText = value; } }
		private string _relevance;
		[DataMember(Name = "relevance")]
		public string Relevance { get { return _relevance; } set { _relevance = value; } }
		private string _calculate;
		[DataMember(Name = "calculate")]
		public string Calculate { get { return _calculate; } set { _calculate = value; } }
		private string _listBind;
		[DataMember(Name = "listBind")]
		public string ListBind { get { return _listBind; } set { _listBind = value; } }
		private string _globalBind;
		[DataMember(Name = "globalBind")]
		public string GlobalBind { get { return _globalBind; } set { _globalBind = value; } }
		private bool? _excludeFromDataPage;
		[DataMember(Name = "excludeFromDataPage")]
		public bool? ExcludeFromDataPage { get { return _excludeFromDataPage; } set { _excludeFromDataPage = value; } }
		private string _constraint;
		[DataMember(Name = "constraint")]
		public string Constraint { get { return _constraint; } set { _constraint = value; } }
		private bool? _isPersonalData;
		[DataMember(Name = "isPersonalData")]
		public bool? IsPersonalData { get { return _isPersonalData; } set { _isPersonalData = value; } }
		private bool? _disableNav;
		[DataMember(Name = "disableNav")]
		public bool? DisableNav { get { return _disableNav; } set { _disableNav = value; } }
		private bool _disableNoSaveConfirm;
		[DataMember(Name = "disableNoSaveConfirm")]
		public bool DisableNoSaveConfirm { get { return _disableNoSaveConfirm; } set { _disableNoSaveConfirm = value; } }
		private bool? _pageTabEnabled;
		[DataMember(Name = "pageTabEnabled")]
		public bool? PageTabEnabled { get { return _pageTabEnabled; } set { _pageTabEnabled = value; } }
		private ScreenDesignFontStyle _pageTabStyle;
		[DataMember(Name = "pageTabStyle")]
		public ScreenDesignFontStyle PageTabStyle { get { return _pageTabStyle; } set { _pageTabStyle = value; } }
		/// <summary>
		/// Colour values here and in BgColor, PageTabSelBg, WatermarkBgColor, OptionBg and the
		/// BtnColor members are plain strings with no format check, so any text round-trips
		/// unchanged.
		/// </summary>
		private string _pageTabBg;
		[DataMember(Name = "pageTabBg")]
		public string PageTabBg { get { return _pageTabBg; } set { _pageTabBg = value; } }
		private string _pageTabSelBg;
		[DataMember(Name = "pageTabSelBg")]
		public string PageTabSelBg { get { return _pageTabSelBg; } set { _pageTabSelBg = value; } }
		/// <summary>
		/// This property is serialized under the shortened key imgResizeTo, which differs from the
		/// property name.
		/// </summary>
		private string _imageResizeTo;
		[DataMember(Name = "imgResizeTo")]
		public string ImageResizeTo { get { return _imageResizeTo; } set { _imageResizeTo = value; } }
		private string _format;
		[DataMember(Name = "format")]
		public string Format { get { return _format; } set { _format = value; } }
		/// <summary>
		/// NumLines, Precision, FileSize and AutoCompleteThreshold hold numeric-looking values as
		/// strings and are written as strings. The class never parses or range-checks them, so
		/// "abc" is stored as readily as "3". The keys numlines and filesize are all lowercase.
		/// </summary>
		private string _numLines;
		[DataMember(Name = "numlines")]
		public string NumLines { get { return _numLines; } set { _numLines = value; } }
		/// <summary>
		/// Length, Range and RepeatRange are three separate FormDesignRange references, each null
		/// when its key is missing. If code assigns one instance to two of them, a change through
		/// one shows through the other.
		/// </summary>
		private FormDesignRange _length;
		[DataMember(Name = "length")]
		public FormDesignRange Length { get { return _length; } set { _length = value; } }
		private string _kind;
		[DataMember(Name = "kind")]
		public string Kind { get { return _kind; } set { _kind = value; } }
		private string _precision;
		[DataMember(Name = "precision")]
		public string Precision { get { return _precision; } set { _precision = value; } }
		private string _fileSize;
		[DataMember(Name = "filesize")]
		public string FileSize { get { return _fileSize; } set { _fileSize = value; } }
		private bool? _forceCapture;
		[DataMember(Name = "forceCapture")]
		public bool? ForceCapture { get { return _forceCapture; } set { _forceCapture = value; } }
		/// <summary>
		/// TargetUrl is held as a string rather than a Uri, so a malformed address is stored and
		/// serialized without error.
		/// </summary>
		private string _targetUrl;
		[DataMember(Name = "targetUrl")]
		public string TargetUrl { get { return _targetUrl; } set { _targetUrl = value; } }
		private bool? _gallerySave;
		[DataMember(Name = "gallerySave")]
		public bool? GallerySave { get { return _gallerySave; } set { _gallerySave = value; } }
		private bool? _includeGeo;
		[DataMember(Name = "includeGeo")]
		public bool? IncludeGeo { get { return _includeGeo; } set { _includeGeo = value; } }
		private string _watermarkBgColor;
		[DataMember(Name = "watermarkBgColor")]
		public string WatermarkBgColor { get { return _watermarkBgColor; } set { _watermarkBgColor = value; } }
		private ScreenDesignFontStyle _watermarkStyle;
		[DataMember(Name = "watermarkStyle")]
		public ScreenDesignFontStyle WatermarkStyle { get { return _watermarkStyle; } set { _watermarkStyle = value; } }
		/// <summary>
		/// The nullable enum separates an absent setting from the enum's zero value, unlike Type
		/// above.
		/// </summary>
		private ScreenDesignAlignment? _watermarkAlignment;
		[DataMember(Name = "watermarkAlignment")]
		public ScreenDesignAlignment? WatermarkAlignment { get { return _watermarkAlignment; } set { _watermarkAlignment = value; } }
		private string _displayKind;
		[DataMember(Name = "displayKind")]
		public string DisplayKind { get { return _displayKind; } set { _displayKind = value; } }
		/// <summary>
		/// Null when the key is absent; otherwise any Int32 is accepted, including zero and
		/// negatives, since nothing here bounds it.
		/// </summary>
		private int? _minuteInterval;
		[DataMember(Name = "minuteInterval")]
		public int? MinuteInterval { get { return _minuteInterval; } set { _minuteInterval = value; } }
		private FormDesignRange _range;
		[DataMember(Name = "range")]
		public FormDesignRange Range { get { return _range; } set { _range = value; } }
		private string _accuracy;
		[DataMember(Name = "accuracy")]
		public string Accuracy { get { return _accuracy; } set { _accuracy = value; } }
		/// <summary>
		/// The key is all lowercase, usemaps.
		/// </summary>
		private bool? _useMaps;
		[DataMember(Name = "usemaps")]
		public bool? UseMaps { get { return _useMaps; } set { _useMaps = value; } }
		private bool? _addressEnabled;
		[DataMember(Name = "addressEnabled")]
		public bool? AddressEnabled { get { return _addressEnabled; } set { _addressEnabled = value; } }
		private bool? _hideAddress;
		[DataMember(Name = "hideAddress")]
		public bool? HideAddress { get { return _hideAddress; } set { _hideAddress = value; } }
		private bool? _fastAcquisition;
		[DataMember(Name = "fastAcquisition")]
		public bool? FastAcquisition { get { return _fastAcquisition; } set { _fastAcquisition = value; } }
		private string _choicesFrom;
		[DataMember(Name = "choicesFrom")]
		public string ChoicesFrom { get { return _choicesFrom; } set { _choicesFrom = value; } }
		private bool? _isMultiSelect;
		[DataMember(Name = "isMultiSelect")]
		public bool? IsMultiSelect { get { return _isMultiSelect; } set { _isMultiSelect = value; } }
		private string _displayStyle;
		[DataMember(Name = "displayStyle")]
		public string DisplayStyle { get { return _displayStyle; } set { _displayStyle = value; } }
		/// <summary>
		/// Options, DataSource and ChoicesFrom are independent members, and the class does not
		/// require that only one of them is set.
		/// </summary>
		private FormDesignChoiceStaticOptions _options;
		[DataMember(Name = "options")]
		public FormDesignChoiceStaticOptions Options { get { return _options; } set { _options = value; } }
		private FormDesignChoicesDataSource _dataSource;
		[DataMember(Name = "dataSource")]
		public FormDesignChoicesDataSource DataSource { get { return _dataSource; } set { _dataSource = value; } }
		private FormDesignMultiColors _optionColors;
		[DataMember(Name = "optionColors")]
		public FormDesignMultiColors OptionColors { get { return _optionColors; } set { _optionColors = value; } }
		/// <summary>
		/// The backing field is _optionsBg, but the property and key use the singular OptionBg and
		/// optionBg.
		/// </summary>
		private string _optionsBg;
		[DataMember(Name = "optionBg")]
		public string OptionBg { get { return _optionsBg; } set { _optionsBg = value; } }
		/// <summary>
		/// These values are serialized under the abbreviated keys acThreshold and acRegex.
		/// AutoCompleteRegex is a plain string, and it is not compiled or checked as a pattern
		/// here.
		/// </summary>
		private string _autoCompleteThreshold;
		[DataMember(Name = "acThreshold")]
		public string AutoCompleteThreshold { get { return _autoCompleteThreshold; } set { _autoCompleteThreshold = value; } }
		private string _autoCompleteRegex;
		[DataMember(Name = "acRegex")]
		public string AutoCompleteRegex { get { return _autoCompleteRegex; } set { _autoCompleteRegex = value; } }
		private bool? _canBarcode;
		[DataMember(Name = "canBarcode")]
		public bool? CanBarcode { get { return _canBarcode; } set { _canBarcode = value; } }
		private bool? _collapse;
		[DataMember(Name = "collapse")]
		public bool? Collapse { get { return _collapse; } set { _collapse = value; } }
		private bool? _alwaysShowDefault;
		[DataMember(Name = "alwaysShowDefault")]
		public bool? AlwaysShowDefault { get { return _alwaysShowDefault; } set { _alwaysShowDefault = value; } }
		private bool? _signature;
		[DataMember(Name = "signature")]
		public bool? Signature { get { return _signature; } set { _signature = value; } }
		/// <summary>
		/// The seven members from Next through ReassignTo form one group, repeated with the
		/// suffixes 1 and 2 in both property names and keys. The three groups are unrelated fields,
		/// so code that walks them must handle each suffix explicitly, and a fourth group would
		/// need seven new members and keys.
		/// </summary>
		private string _next;
		[DataMember(Name = "next")]
		public string Next { get { return _next; } set { _next = value; } }
		private string _target;
		[DataMember(Name = "target")]
		public string Target { get { return _target; } set { _target = value; } }
		private string _days;
		[DataMember(Name = "days")]
		public string Days { get { return _days; } set { _days = value; } }
		private string _desc;
		[DataMember(Name = "desc")]
		public string Desc { get { return _desc; } set { _desc = value; } }
		private string _info;
		[DataMember(Name = "info")]
		public string Info { get { return _info; } set { _info = value; } }
		private bool? _reassign;
		[DataMember(Name = "reassign")]
		public bool? Reassign { get { return _reassign; } set { _reassign = value; } }
		private string _reassignTo;
		[DataMember(Name = "reassignTo")]
		public string ReassignTo { get { return _reassignTo; } set { _reassignTo = value; } }
		private string _next1;
		[DataMember(Name = "next1")]
		public string Next1 { get { return _next1; } set { _next1 = value; } }
		private string _target1;
		[DataMember(Name = "target1")]
		public string Target1 { get { return _target1; } set { _target1 = value; } }
		private string _days1;
		[DataMember(Name = "days1")]
		public string Days1 { get { return _days1; } set { _days1 = value; } }
		private string _desc1;
		[DataMember(Name = "desc1")]
		public string Desc1 { get { return _desc1; } set { _desc1 = value; } }
		private string _info1;
		[DataMember(Name = "info1")]
		public string Info1 { get { return _info1; } set { _info1 = value; } }
		private bool? _reassign1;
		[DataMember(Name = "reassign1")]
		public bool? Reassign1 { get { return _reassign1; } set { _reassign1 = value; } }
		private string _reassignTo1;
		[DataMember(Name = "reassignTo1")]
		public string ReassignTo1 { get { return _reassignTo1; } set { _reassignTo1 = value; } }
		private string _next2;
		[DataMember(Name = "next2")]
		public string Next2 { get { return _next2; } set { _next2 = value; } }
		private string _target2;
		[DataMember(Name = "target2")]
		public string Target2 { get { return _target2; } set { _target2 = value; } }
		private string _days2;
		[DataMember(Name = "days2")]
		public string Days2 { get { return _days2; } set { _days2 = value; } }
		private string _desc2;
		[DataMember(Name = "desc2")]
		public string Desc2 { get { return _desc2; } set { _desc2 = value; } }
		private string _info2;
		[DataMember(Name = "info2")]
		public string Info2 { get { return _info2; } set { _info2 = value; } }
		private bool? _reassign2;
		[DataMember(Name = "reassign2")]
		public bool? Reassign2 { get { return _reassign2; } set { _reassign2 = value; } }
		private string _reassignTo2;
		[DataMember(Name = "reassignTo2")]
		public string ReassignTo2 { get { return _reassignTo2; } set { _reassignTo2 = value; } }
		private string _mimetype;
		[DataMember(Name = "mimeType")]
		public string MimeType { get { return _mimetype; } set { _mimetype = value; } }
		private string _recordKey;
		[DataMember(Name = "recordKey")]
		public string RecordKey { get { return _recordKey; } set { _recordKey = value; } }
		private bool? _lockOnWrite;
		[DataMember(Name = "lockOnWrite")]
		public bool? LockOnWrite { get { return _lockOnWrite; } set { _lockOnWrite = value; } }
		private string _formulaValue;
		[DataMember(Name = "formulaValue")]
		public string FormulaValue { get { return _formulaValue; } set { _formulaValue = value; } }
		private bool? _flexCols;
		[DataMember(Name = "flexCols")]
		public bool? FlexCols { get { return _flexCols; } set { _flexCols = value; } }
		/// <summary>
		/// Btn0 is a single ScreenDesignButton object, while the sets below spread button text,
		/// style, colour and interaction across separate members.
		/// </summary>
		private ScreenDesignButton _btn0;
		[DataMember(Name = "btn0")]
		public ScreenDesignButton Btn0 { get { return _btn0; } set { _btn0 = value; } }
		/// <summary>
		/// An unsuffixed set of BtnText, BtnStyle, BtnColor and Interaction is followed by sets
		/// suffixed 0 to 4. Each set is four independent members, and the unsuffixed set has its
		/// own keys, distinct from the set suffixed 0.
		/// </summary>
		private ScreenDesignTranslationText _btnText;
		[DataMember(Name = "btnText")]
		public ScreenDesignTranslationText BtnText { get { return _btnText; } set { _btnText = value; } }
		private ScreenDesignFontStyle _btnStyle;
		[DataMember(Name = "btnStyle")]
		public ScreenDesignFontStyle BtnStyle { get { return _btnStyle; } set { _btnStyle = value; } }
		private string _btnColor;
		[DataMember(Name = "btnColor")]
		public string BtnColor { get { return _btnColor; } set { _btnColor = value; } }
		private ScreenDesignInteraction _interaction;
		[DataMember(Name = "interaction")]
		public ScreenDesignInteraction Interaction { get { return _interaction; } set { _interaction = value; } }
		private ScreenDesignTranslationText _btnText0;
		[DataMember(Name = "btnText0")]
		public ScreenDesignTranslationText BtnText0 { get { return _btnText0; } set { _btnText0 = value; } }
		private ScreenDesignFontStyle _btnStyle0;
		[DataMember(Name = "btnStyle0")]
		public ScreenDesignFontStyle BtnStyle0 { get { return _btnStyle0; } set { _btnStyle0 = value; } }
		private string _btnColor0;
		[DataMember(Name = "btnColor0")]
		public string BtnColor0 { get { return _btnColor0; } set { _btnColor0 = value; } }
		private ScreenDesignInteraction _interaction0;
		[DataMember(Name = "interaction0")]
		public ScreenDesignInteraction Interaction0 { get { return _interaction0; } set { _interaction0 = value; } }
		private ScreenDesignTranslationText _btnText1;
		[DataMember(Name = "btnText1")]
		public ScreenDesignTranslationText BtnText1 { get { return _btnText1; } set { _btnText1 = value; } }
		private ScreenDesignFontStyle _btnStyle1;
		[DataMember(Name = "btnStyle1")]
		public ScreenDesignFontStyle BtnStyle1 { get { return _btnStyle1; } set { _btnStyle1 = value; } }
		private string _btnColor1;
		[DataMember(Name = "btnColor1")]
		public string BtnColor1 { get { return _btnColor1; } set { _btnColor1 = value; } }
		private ScreenDesignInteraction _interaction1;
		[DataMember(Name = "interaction1")]
		public ScreenDesignInteraction Interaction1 { get { return _interaction1; } set { _interaction1 = value; } }
		private ScreenDesignTranslationText _btnText2;
		[DataMember(Name = "btnText2")]
		public ScreenDesignTranslationText BtnText2 { get { return _btnText2; } set { _btnText2 = value; } }
		private ScreenDesignFontStyle _btnStyle2;
		[DataMember(Name = "btnStyle2")]
		public ScreenDesignFontStyle BtnStyle2 { get { return _btnStyle2; } set { _btnStyle2 = value; } }
		private string _btnColor2;
		[DataMember(Name = "btnColor2")]
		public string BtnColor2 { get { return _btnColor2; } set { _btnColor2 = value; } }
		private ScreenDesignInteraction _interaction2;
		[DataMember(Name = "interaction2")]
		public ScreenDesignInteraction Interaction2 { get { return _interaction2; } set { _interaction2 = value; } }
		private ScreenDesignTranslationText _btnText3;
		[DataMember(Name = "btnText3")]
		public ScreenDesignTranslationText BtnText3 { get { return _btnText3; } set { _btnText3 = value; } }
		private ScreenDesignFontStyle _btnStyle3;
		[DataMember(Name = "btnStyle3")]
		public ScreenDesignFontStyle BtnStyle3 { get { return _btnStyle3; } set { _btnStyle3 = value; } }
		private string _btnColor3;
		[DataMember(Name = "btnColor3")]
		public string BtnColor3 { get { return _btnColor3; } set { _btnColor3 = value; } }
		private ScreenDesignInteraction _interaction3;
		[DataMember(Name = "interaction3")]
		public ScreenDesignInteraction Interaction3 { get { return _interaction3; } set { _interaction3 = value; } }
		private ScreenDesignTranslationText _btnText4;
		[DataMember(Name = "btnText4")]
		public ScreenDesignTranslationText BtnText4 { get { return _btnText4; } set { _btnText4 = value; } }
		private ScreenDesignFontStyle _btnStyle4;
		[DataMember(Name = "btnStyle4")]
		public ScreenDesignFontStyle BtnStyle4 { get { return _btnStyle4; } set { _btnStyle4 = value; } }
		private string _btnColor4;
		[DataMember(Name = "btnColor4")]
		public string BtnColor4 { get { return _btnColor4; } set { _btnColor4 = value; } }
		private ScreenDesignInteraction _interaction4;
		[DataMember(Name = "interaction4")]
		public ScreenDesignInteraction Interaction4 { get { return _interaction4; } set { _interaction4 = value; } }
		/// <summary>
		/// InteractionResult and ShowInteractionResult are serialized as result and showResult,
		/// keys that do not echo the property names.
		/// </summary>
		private string _interactionResult;
		[DataMember(Name = "result")]
		public string InteractionResult { get { return _interactionResult; } set { _interactionResult = value; } }
		private bool? _showInteractionResult;
		[DataMember(Name = "showResult")]
		public bool? ShowInteractionResult { get { return _showInteractionResult; } set { _showInteractionResult = value; } }
		private bool? _alwaysTrigger;
		[DataMember(Name = "alwaysTrigger")]
		public bool? AlwaysTrigger { get { return _alwaysTrigger; } set { _alwaysTrigger = value; } }
		/// <summary>
		/// The key is all lowercase, mediafile.
		/// </summary>
		private string _mediaFile; 
		[DataMember(Name = "mediafile")]
		public string MediaFile { get { return _mediaFile; } set { _mediaFile = value; } }
		private bool? _enlargeOnPress;
		[DataMember(Name = "enlargeOnPress")]
		public bool? EnlargeOnPress { get { return _enlargeOnPress; } set { _enlargeOnPress = value; } }
		/// <summary>
		/// IsRepeatable is stored under the key loop. RepeatRange and DontAllowRepeatDelete sit
		/// beside it, but nothing in this class requires them to be set together.
		/// </summary>
		private bool? _isRepeatable;
		[DataMember(Name = "loop")]
		public bool? IsRepeatable { get { return _isRepeatable; } set { _isRepeatable = value; } }
		private FormDesignRange _repeatRange;
		[DataMember(Name = "repeatRange")]
		public FormDesignRange RepeatRange { get { return _repeatRange; } set { _repeatRange = value; } }
		private bool? _dontAllowRepeatDelete;
		[DataMember(Name = "dontAllowRepeatDelete")]
		public bool? DontAllowRepeatDelete { get { return _dontAllowRepeatDelete; } set { _dontAllowRepeatDelete = value; } }
		/// <summary>
		/// DeprecatedSkipValidation reads and writes the key skipValidation. It sits alongside
		/// ValidationMode with nothing reconciling the two, so both can be set at once.
		/// </summary>
		private bool? _deprecatedSkipValidation;
		[DataMember(Name = "skipValidation")]
		public bool? DeprecatedSkipValidation { get { return _deprecatedSkipValidation; } set { _deprecatedSkipValidation = value; } }
		private string _validationMode;
		[DataMember(Name = "validationMode")]
		public string ValidationMode { get { return _validationMode; } set { _validationMode = value; } }
		/// <summary>
		/// Each child is a full FormDesignControl, so controls nest to any depth, and the list is
		/// null when the key is absent. Reference preservation is off by default in the data
		/// contract serializer, so a child listed twice is written twice and read back as two
		/// separate objects. A control reachable from its own descendants makes serialization
		/// throw.
		/// </summary>
		private List<FormDesignControl> _children;
		[DataMember(Name = "children")]
		public List<FormDesignControl> Children { get { return _children; } set { _children = value; } }
		private bool? _populateFromDS;
		[DataMember(Name = "populateFromDS")]
		public bool? PopulateFromDS { get { return _populateFromDS; } set { _populateFromDS = value; } }
		private bool? _noDisplay;
		[DataMember(Name = "noDisplay")]
		public bool? NoDisplay { get { return _noDisplay; } set { _noDisplay = value; } }
		private bool? _noDisplayGallery;
		[DataMember(Name = "noDisplayGallery")]
		public bool? NoDisplayGallery { get { return _noDisplayGallery; } set { _noDisplayGallery = value; } }
		private bool? _displayInline;
		[DataMember(Name = "displayInline")]
		public bool? DisplayInline { get { return _displayInline; } set { _displayInline = value; } }
		/// <summary>
		/// Null when the key is absent, while an empty array in the input stays empty, so null and
		/// zero length are distinct states.
		/// </summary>
		private string[] _barcodeFormats;
		[DataMember(Name = "barcodeFormats")]
		public string[] BarcodeFormats { get { return _barcodeFormats; } set { _barcodeFormats = value; } }
		private int? _barcodeMinimumLength;
		[DataMember(Name = "barcodeMinimumLength")]
		public int? BarcodeMinimumLength { get { return _barcodeMinimumLength; } set { _barcodeMinimumLength = value; } }
		private string _limitFileTypes;
		[DataMember(Name = "limitFileTypes")]
		public string LimitFileTypes { get { return _limitFileTypes; } set { _limitFileTypes = value; } }
		private ScreenDesignRESTRequest _restRequest;
		[DataMember(Name = "restRequest")]
		public ScreenDesignRESTRequest RestRequest { get { return _restRequest; } set { _restRequest = value; } }
		/// <summary>
		/// Nullable like WatermarkAlignment, so an unset trigger is null rather than the zero value
		/// of ScreenDesignEvent.
		/// </summary>
		private ScreenDesignEvent? _trigger;
		[DataMember(Name = "trigger")]
		public ScreenDesignEvent? Trigger { get { return _trigger; } set { _trigger = value; } }

		/// <summary>
		/// The data contract serializer does not call this or any other constructor when it builds
		/// instances, so work done in a constructor would not reach deserialized objects. It only
		/// runs for controls created directly in code.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public FormDesignControl()
		{
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public FormDesignControl(bool populateDefaults)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public List<FormDesignControl> RecurseComposite(Func<FormDesignControl, List<FormDesignControl>> getChildren, Func<FormDesignControl, bool> hasChildren)
		{
			return default(List<FormDesignControl>);
		}
	}	
}
