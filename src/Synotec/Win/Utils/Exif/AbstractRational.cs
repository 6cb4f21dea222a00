namespace Synotec.Win.Utils.Exif
{
	/// <summary>
	/// An EXIF rational: a numerator over a denominator, e.g. 1/8 for a shutter speed of 0.125 seconds.
	/// </summary>
	public abstract class AbstractRational
	{
		private int numerator;

		private int denominator;

		protected AbstractRational()
		{
		}

		protected AbstractRational(int numerator, int denominator)
		{
			this.numerator = numerator;
			this.denominator = denominator;
		}

		public int Numerator
		{
			get
			{
				return this.numerator;
			}
			set
			{
				this.numerator = value;
			}
		}

		public int Denominator
		{
			get
			{
				return this.denominator;
			}
			set
			{
				this.denominator = value;
			}
		}

		/// <summary>
		/// Numerator divided by denominator; 0 when the denominator is 0.
		/// </summary>
		public static explicit operator double(AbstractRational rational)
		{
			if (rational.denominator == 0)
			{
				return 0.0;
			}
			return (double)rational.numerator / rational.denominator;
		}
	}
}
