/*
 * Holds a whole-number answer as a long, serialized through ExtUtil's long read and write pair and
 * turned into text with the default ToString. Cast parses the text back with the ToInt extension
 * before storing it.
 */
using System;
using System.IO;
using TorriTia.Core.Util.Externalizable;

namespace TorriTia.Core.Model.Data {

        public class IntegerData: IAnswerData, Externalizable {

		#region Fields
		private long number;
		#endregion

		#region Constructors

		public IntegerData(){
		}

		public IntegerData(Int64 n){
			number = n;
		}

		#endregion

		#region Methods

		public IAnswerData Clone() {
			return new IntegerData(number);
		}

		public string GetDisplayText() {
			return number.ToString();
		}

		public object Value {
			get {
				return number;
			}
			set {
				// Unboxing needs an exact boxed long, so a boxed int throws InvalidCastException.
				number = (long)value;
			}
		}

		public object UnPack() {
			return number;
		}

		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
			number = ExtUtil.ReadLong(dataIn);
		}

		public virtual void WriteExternal(BinaryWriter dataOut) {
			ExtUtil.WriteLong(dataOut, number);
		}

		public virtual UncastData Uncast(){
			return new UncastData(GetDisplayText());
		}

		public virtual IAnswerData Cast(UncastData data){
			return new IntegerData(new UncastData(data.GetString()).GetString().ToInt());
		}
		#endregion
	}
}
