/*
 * An unsigned rational built on AbstractRational. It can be made from a scaled double, from parts
 * or from a packed 64-bit value, or copied from another instance.
 */
namespace Synotec.Win.Utils.Exif
{
	public class URational : AbstractRational
	{
		public URational(double numerator, int accuracy) : base((int)(numerator * accuracy), accuracy)
		{
		}

		public URational(int numerator, int denominator) : base(numerator, denominator)
		{
		}

		/// <summary>
		/// The high 32 bits become the numerator and the low 32 bits the denominator, each cast to
		/// int.
		/// </summary>
		public URational(ulong data) : this((int)(data >> 32), (int)data)
		{
		}

		public URational(URational uRational)
		{
			// A null argument throws here.
			this.Numerator = uRational.Numerator;
			this.Denominator = uRational.Denominator;
		}
	}
}
