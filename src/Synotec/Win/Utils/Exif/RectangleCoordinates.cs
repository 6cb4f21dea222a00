/*
 * A rectangle in double coordinates, serialized as XML attributes, that stores its left, top,
 * width and height and derives its right and bottom edges from them.
 */
using System.Xml.Serialization;

namespace Synotec.Win.Utils.Exif
{
	public class RectangleCoordinates
	{
		private double left;

		private double top;

		private double width;

		private double height;

		[XmlAttribute]
		public double Left
		{
			get
			{
				return this.left;
			}
			set
			{
				this.left = value;
			}
		}

		[XmlAttribute]
		public double Top
		{
			get
			{
				return this.top;
			}
			set
			{
				this.top = value;
			}
		}

		[XmlAttribute]
		public double Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
			}
		}

		[XmlAttribute]
		public double Height
		{
			get
			{
				return this.height;
			}
			set
			{
				this.height = value;
			}
		}

		/// <summary>
		/// XmlSerializer skips get-only properties, so Right and Bottom are not written. As an
		/// example, Left 10 with Width 5 gives Right 15.
		/// </summary>
		[XmlAttribute]
		public double Right
		{
			get
			{
				return this.left + this.width;
			}
		}

		[XmlAttribute]
		public double Bottom
		{
			get
			{
				return this.top + this.height;
			}
		}
	}
}
