/*
 * Holds the controls of a paged gallery: a search box, capture and choose buttons, rows built as
 * layouts nested inside a layout, and paging controls. Unlike the single-file widgets it derives
 * straight from FormVWidget, so it has no BinaryVWidget file state or clear button.
 */
using Synotec.Mobile.UI;
using Synotec.Mobile.Utils;
using Xamarin.Forms;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class GalleryVWidget : FormVWidget
	{
		private VTextBox searchBox;
		private VButton captureBtn;
		private VButton chooseBtn;
		private VDynamicLayout<VDynamicLayout<VLabel>> rows;
		private VPagingControls pagingControls;

		/// <summary>
		/// Both stay zero until assigned.
		/// </summary>
		private int imagesPerRow;
		private int imageSize;

		public VTextBox SearchBox { get => searchBox; set => searchBox = value; }
		public VButton CaptureBtn { get => captureBtn; set => captureBtn = value; }
		public VButton ChooseBtn { get => chooseBtn; set => chooseBtn = value; }
		public VDynamicLayout<VDynamicLayout<VLabel>> Rows { get => rows; set => rows = value; }
		public VPagingControls PagingControls { get => pagingControls; set => pagingControls = value; }
		public int ImagesPerRow { get => imagesPerRow; set => imagesPerRow = value; }
		public int ImageSize { get => imageSize; set => imageSize = value; }

		public GalleryVWidget() : base()
		{
		}
	}
}
