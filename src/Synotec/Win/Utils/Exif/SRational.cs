/*
 * A signed rational built on AbstractRational, created from parts, a scaled double or a packed
 * 64-bit value.
 */
namespace Synotec.Win.Utils.Exif
{
	public class SRational : AbstractRational
	{
		public SRational(int numerator, int denominator) : base(numerator, denominator)
		{
		}

		/// <summary>
		/// The cast truncates toward zero, so 1.5 with accuracy 100 gives 150/100.
		/// </summary>
		public SRational(double numerator, int accuracy) : this((int)(numerator * accuracy), accuracy)
		{
		}

		public SRational() : base(0, 10000)
		{
		}

		/// <summary>
		/// The high 32 bits become the numerator and the low 32 bits the denominator.
		/// </summary>
		public SRational(long data) : this((int)(data >> 32), (int)data)
		{
		}
	}
}
