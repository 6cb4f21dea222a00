/*
 * Holds a numeric answer as a double and moves it between three forms: the boxed value, a binary
 * stream through ExtUtil, and text through UncastData. Uncast emits the default ToString text, and
 * Cast rebuilds a value from text after turning both separators into the current culture's decimal
 * separator.
 */
using System;
using System.IO;
using TorriTia.Core.Util.Externalizable;

namespace TorriTia.Core.Model.Data {

        public class DecimalData: IAnswerData, Externalizable {

		#region Fields
		private Double number;
		#endregion

		#region Constructors

		public DecimalData(){
		}

		public DecimalData(double d){
			number = d;
		}

		#endregion
		#region Methods

		public IAnswerData Clone() {
			return new DecimalData(number);
		}

		public string GetDisplayText() {
			return number.ToString();
		}

		public object Value {
			get {
				return number;
			}
			set {
				// Unboxing needs an exact boxed double, so a boxed int or long throws
				// InvalidCastException.
				number = (double)value;
			}
		}

		public object UnPack() {
			return number;
		}

		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
			number = ExtUtil.ReadDouble(dataIn);
		}

		public virtual void WriteExternal(BinaryWriter dataOut) {
			ExtUtil.WriteDouble(dataOut, number);
		}

		public virtual UncastData Uncast(){
			return new UncastData(GetDisplayText());
		}

		public virtual IAnswerData Cast(UncastData data){
			// Both '.' and ',' become the culture separator, so under a '.' culture "3,5" turns
			// into "3.5" before parsing.
			return new DecimalData(new UncastData(data.GetString()).GetString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
				.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).ToDouble());
		}

		public static DecimalData ParseCultureSpecificText(string cultureSpecificNumber){
			return new DecimalData(cultureSpecificNumber.Replace (",", ".").ToDouble());
		}
		#endregion
	}
}
