/*
 * Holds a text answer: display text, Value and UnPack all return the stored string, and Uncast and
 * Cast pass the text through unchanged. Serialization uses ExtUtil's string read and write pair.
 */
using System;
using System.IO;
using TorriTia.Core.Util.Externalizable;

namespace TorriTia.Core.Model.Data {

        public class StringData: IAnswerData, Externalizable {

		#region Fields
		private string s;
		#endregion

		#region Constructors

		public StringData(){
		}

		public StringData(String s){
			this.s = s;
		}

		#endregion

		#region Methods

		public IAnswerData Clone() {
			return new StringData(s);
		}

		public object Value {
			get {
				return s;
			}
			set {
				// The cast accepts null or a string and throws InvalidCastException for anything
				// else.
				s = (string)value;
			}
		}

		public object UnPack() {
			return s;
		}

		public string GetDisplayText() {
			return s;
		}

		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
            s = ExtUtil.ReadString(dataIn);
		}

		public virtual void WriteExternal(BinaryWriter dataOut) {
			ExtUtil.WriteString(dataOut, s);
		}

		public virtual UncastData Uncast(){
			return new UncastData(GetDisplayText());
		}

		public virtual IAnswerData Cast(UncastData data){
			return new StringData(new UncastData(data.GetString()).GetString());
		}
		#endregion
	}
}
