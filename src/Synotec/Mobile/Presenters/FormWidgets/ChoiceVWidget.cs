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

		/// <summary>
		/// The option button at index i; buttons are added as more choices are shown, and a tap
		/// selects the choice at that index.
		/// </summary>
		public VOptionButton GetOptionButton(int i)
		{
			while (optionBtns.Count <= i)
			{
				var index = optionBtns.Count;
				optionBtns.Add(new VOptionButton { Tapped = v => (Presenter as ChoicesSuperWidgetPR)?.ItemSelected(index) });
			}
			return (VOptionButton)optionBtns[i];
		}

		/// <summary>
		/// Shows the choices anew as option buttons, check boxes or drop-down items.
		/// </summary>
		public void SetOptionButtons()
		{
			(Presenter as ChoicesSuperWidgetPR)?.ShowOptions();
		}

		/// <summary>
		/// The buttons share the row; the shown page sizes them (each stretches or keeps its
		/// text's width, as its HorizontalAlignment says).
		/// </summary>
		public void SetButtonWidths()
		{
		}

		public void RefreshOptionsGrid()
		{
			optionBtns?.OnChildrenChanged();
			(Presenter as ChoicesSuperWidgetPR)?.RefreshOptions();
		}
	}
}
