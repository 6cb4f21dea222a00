/*
 * Holds one Selection as a single-choice answer, serialized as a Selection through ExtUtil and
 * displayed through the choice attached to it. Cast ignores its text and returns an instance with
 * no selection.
 */
using System.IO;
using TorriTia.Core.Util.Externalizable;
using TorriTia.Core.Model.Data.Helper;

namespace TorriTia.Core.Model.Data {
        public class SelectOneData: IAnswerData, Externalizable {

		#region Fields
		private Selection s;
		#endregion

		#region Constructors

		public SelectOneData(){
		}

		public SelectOneData(Selection s){
			this.s = s;
		}

		#endregion

		#region Methods

		public virtual IAnswerData Clone() {
			return new SelectOneData((Selection)s);
		}

		public virtual object Value {
			get {
				return s;
			}
			set {
				s = (Selection)value;
			}
		}

		public object UnPack() {
			return s;
		}

		public string GetDisplayText() {
            // With no selection or no attached choice the display text is empty; a Selection read
            // from a stream has no choice until one is attached.
            if (s == null)
                return "";
            if (s.choice == null)
                return "";
            return s.choice.GetDisplayText();
		}

		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
            s = (Selection)ExtUtil.Read(dataIn, typeof(Selection), pf);
		}

		public virtual void WriteExternal(BinaryWriter dataOut) {
			ExtUtil.Write(dataOut, s);
		}

		public virtual UncastData Uncast(){
			return new UncastData(GetDisplayText());
		}

		public virtual IAnswerData Cast(UncastData data){
			return new SelectOneData();
		}
		#endregion
	}
}
