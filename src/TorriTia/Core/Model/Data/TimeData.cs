/*
 * Holds a DateTime answer. One static DisplayFormat, set in the static constructor, is used by
 * GetDisplayText to format and by Cast to parse with the invariant culture, so the text that
 * Uncast produces is what Cast expects.
 */
using System;
using System.IO;
using TorriTia.Core.Util.Externalizable;

namespace TorriTia.Core.Model.Data {

        public class TimeData: IAnswerData, Externalizable {

		#region Fields
		/// <summary>
		/// Shared by every instance, so changing it changes both the display text and the format
		/// Cast requires; ParseExact throws FormatException on text that does not match.
		/// </summary>
		public static string DisplayFormat;
		internal DateTime d;
		#endregion

		#region Constructors
		static TimeData () {
			DisplayFormat = "DISPLAY_FORMAT_PLACEHOLDER";
		}

		public TimeData(){
		}

		public TimeData(DateTime d){
			this.d = d;
		}

		#endregion

		#region Methods
		public IAnswerData Clone() {
			return new TimeData(d);
		}


		public object Value {
			get {
				return d;
			}
			set {
				d = (DateTime)value;
			}
		}

		public object UnPack() {
			return d;
		}

		public string GetDisplayText() {
			return d.ToString(DisplayFormat);
		}

		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
			d = ExtUtil.ReadDate(dataIn);
		}

		public virtual void WriteExternal(BinaryWriter dataOut) {
			ExtUtil.WriteDate(dataOut, d);
		}

		public virtual UncastData Uncast(){
			return new UncastData(GetDisplayText());
		}

		public virtual IAnswerData Cast(UncastData data){
			string s = data.GetString();
			return new TimeData(DateTime.ParseExact(s,DisplayFormat, System.Globalization.CultureInfo.InvariantCulture));
		}
        #endregion
    }
}
