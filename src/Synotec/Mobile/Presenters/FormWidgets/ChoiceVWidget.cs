using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// Holds controls for both the dropdown and the list presentation of a choice field, plus
	/// search and barcode entry.
	/// </summary>
	public class ChoiceVWidget : FormVWidget
	{
		private VPicker dropDown;
		private VDynamicLayout<VCheckBoxListItem> choiceList;
		private VLabel moreInfo;
		private VDynamicLayout<VButton> optionBtns;
		private VTextBox searchBox;
		private VButton barcodeBtn;

		public VPicker DropDown { get => dropDown; set => dropDown = value; }
		public VDynamicLayout<VCheckBoxListItem> ChoiceList { get => choiceList; set => choiceList = value; }
		public VLabel MoreInfo { get => moreInfo; set => moreInfo = value; }
		public VDynamicLayout<VButton> OptionBtns { get => optionBtns; set => optionBtns = value; }
		public VTextBox SearchBox { get => searchBox; set => searchBox = value; }
		public VButton BarcodeBtn { get => barcodeBtn; set => barcodeBtn = value; }

		public ChoiceVWidget() : base()
		{
		}
	}
}
