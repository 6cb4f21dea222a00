/*
 * Carries an answer as plain text, the form the other answer types return from Uncast and take in
 * Cast.
 */
using System.IO;
using TorriTia.Core.Util.Externalizable;

namespace TorriTia.Core.Model.Data {
        public class UncastData: IAnswerData, Externalizable {

		#region Fields
		private string text;
		#endregion

		#region Constructors

		public UncastData(){
		}

		public UncastData(string value){
			this.text = value;
		}

		#endregion

		#region Methods
		public virtual IAnswerData Clone() {
			return new UncastData(GetString());
		}

		public virtual string GetDisplayText() {
			return GetString();
		}

		public virtual object Value {
			get {
				return GetString();
			}
			set {
				// Non-string values are stored through ToString, so a boxed 42 is kept as "42".
				text = (value is string) ? (string)value : value.ToString();
			}
		}

		public object UnPack() {
			return text;
		}

		public string GetString() {return text;}

		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
			text = ExtUtil.ReadString(dataIn);
		}

		public virtual void WriteExternal(BinaryWriter dataOut) {
			ExtUtil.WriteString(dataOut, GetString());
		}

		public virtual UncastData Uncast(){
			// Uncast returns this instance and Cast returns its argument, so no copy is made in
			// either direction.
			return this;
		}

		public virtual IAnswerData Cast(UncastData data){
			return data;
		}
		#endregion
	}
}
