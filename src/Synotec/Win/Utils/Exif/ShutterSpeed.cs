/*
 * An exposure time in seconds, serializable as an XML attribute. It can be built from a string, a
 * double or a URational. Two values compare equal within a tolerance, and it prints as whole
 * seconds or a fraction.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Synotec.Win.Utils.Exif
{
	[XmlRoot("ShutterSpeed", Namespace = "http://exif.example/schema")]
	public class ShutterSpeed
	{
		private readonly int defaultSeconds;

		private double seconds;

		public ShutterSpeed()
		{
			// defaultSeconds has no initializer, so this sets Seconds to 0, which IsValid reports
			// as not valid.
			this.Seconds = (double)this.defaultSeconds;
		}

		public ShutterSpeed(string shutterSpeed)
		{
			// When parsing fails, TryParse leaves seconds at 0, which makes the speed invalid.
			double.TryParse(shutterSpeed, out this.seconds);
		}

		public ShutterSpeed(double seconds)
		{
			this.seconds = seconds;
		}

		public ShutterSpeed(URational urational)
		{
			this.seconds = (double)urational;
		}

		[XmlAttribute]
		public double Seconds
		{
			get
			{
				return this.seconds;
			}
			set
			{
				this.seconds = value;
			}
		}

		public bool IsValid
		{
			get
			{
				return this.seconds != 0.0;
			}
		}

		public override bool Equals(object obj)
		{
			ShutterSpeed other = obj as ShutterSpeed;
			if (other == null)
			{
				return false;
			}
			// Values within 1E-07 seconds of each other count as equal.
			return Math.Abs(other.Seconds - this.Seconds) < 1E-07;
		}

		public override string ToString()
		{
			string result;
			if (!this.IsValid)
			{
				result = "Unknown";
			}
			else if (this.Seconds >= 0.25)
			{
				// A value of 0.5 prints as "0.5 seconds".
				result = string.Format("{0:f1} seconds", this.Seconds);
			}
			else
			{
				// Below a quarter second the value is shown as a truncated reciprocal, so 0.125
				// prints as "1/8 second".
				result = string.Format("1/{0:f0} second", (ulong)Math.Truncate(1.0 / this.Seconds));
			}
			return result;
		}
	}
}
