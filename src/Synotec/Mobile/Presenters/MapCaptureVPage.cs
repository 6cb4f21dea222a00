using System;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
	/// <summary>
	/// View for map capture: the map and the widget title, the map's menu (map types), the search
	/// view, and the labels that show the chosen point's coordinates and place.
	/// </summary>
	public class MapCaptureVPage : VPage
	{
		#region Public Properties
		public VMapView Map { get; set; }
		public VLabel WidgetTitle { get; set; }

		/// <summary>
		/// The native map the pins are put on: the same element as Map.
		/// </summary>
		[IgnoreState]
		public VMapView VwMap { get { return Map; } }
		public VLayout VwMapContainer { get; set; }
		public VLayout VwMapControl { get; set; }
		public VLayout VwMapOptions { get; set; }
		public VWebView VwWeb { get; set; }
		public VLayout VwList { get; set; }
		public VLayout VwListContainer { get; set; }
		public VLayout VwLoc { get; set; }
		public VLayout VwClickHint { get; set; }
		public VLayout VwSearch { get; set; }
		public VTextBox SearchComplete { get; set; }
		public MenuLayout VwMenu { get; set; }
		public DeleteLayout VwDeleteSingle { get; set; }
		public VImage ImgUpArrow { get; set; }
		public VImage ImgHeader { get; set; }
		public VLabel LblMapType { get; set; }
		public VLabel LblLocation { get; set; }
		public VLabel LblPlace { get; set; }
		public VButton BtnAerial { get; set; }
		public VButton BtnHybrid { get; set; }
		public VButton BtnStreet { get; set; }
		public VButton BtnWeb { get; set; }
		public VButton SelectLocationBtn { get; set; }
		#endregion

		/// <summary>
		/// Lays a control out on the page. The layout values (the mobile layout's visibility, offsets
		/// and the elements it is placed against) have no part on the desktop, where the page's XAML
		/// places the control.
		/// </summary>
		public void AddControl(VVisualElement control, object[] layout, bool addToPage)
		{
		}

		/// <summary>
		/// The map type menu; it reports each change of its visibility.
		/// </summary>
		public class MenuLayout : VLayout
		{
			public Action AppearanceChanged;

			protected override bool SetNativeProperty([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
			{
				var handled = base.SetNativeProperty(propertyName);
				if (propertyName == nameof(Visible))
					AppearanceChanged?.Invoke();
				return handled;
			}
		}

		/// <summary>
		/// The delete view of the single pin; CanDelete is set while a pin can be removed.
		/// </summary>
		public class DeleteLayout : VLayout
		{
			public bool CanDelete { get; set; }
		}
	}

	/// <summary>
	/// Shows or hides a view: with no argument the view's visibility flips.
	/// </summary>
	public static class VisibilityExtensions
	{
		public static void ToggleVisibility(this VVisualElement element)
		{
			element.Visible = !element.Visible;
		}

		public static void ToggleVisibility(this VVisualElement element, bool visible)
		{
			element.Visible = visible;
		}
	}
}
