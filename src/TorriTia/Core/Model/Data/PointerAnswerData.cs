/*
 * Holds a single data pointer as an answer and forwards display text to it. The pointer is written
 * and read inside ExtWrapTagged, so the concrete pointer type is recorded with the data and
 * recreated through the PrototypeFactory on read. Cast cannot rebuild a pointer from text and
 * instead returns an empty BasicDataPointer named "Incorrect Cast Occurred".
 */
using System.IO;
using TorriTia.Core.Util.Externalizable;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data.Helper;
using TorriTia.Core.Data;

namespace TorriTia.Core.Model.Data {
        /// <summary>
	/// Defines an answer to a multimedia question (eg picture, audio,video, etc).   The actual data/file is contained in the child
	/// DataPointer.
	/// </summary>
	public class PointerAnswerData : IAnswerData, Externalizable {

		#region Fields
		private IDataPointer pointer;
		#endregion

        #region Constructors

        public PointerAnswerData() { }

        public PointerAnswerData(IDataPointer data) {
			pointer = data;
		}
        #endregion

        #region Methods

        public IAnswerData Clone() {
			return new PointerAnswerData(pointer);
		}

		public string GetDisplayText() {
			return pointer.GetDisplayText();
		}

		public object Value {
			get {
				return pointer;
			}
			set {
				// The cast throws InvalidCastException for any value that is not an IDataPointer;
				// null is stored as is.
				pointer = ((IDataPointer)value);
			}
		}

		public object UnPack() {
			return pointer;
		}

		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
			pointer = (IDataPointer)ExtUtil.Read(dataIn, new ExtWrapTagged(), pf);


		}

		public virtual void WriteExternal(BinaryWriter dataOut) {
			ExtUtil.Write(dataOut, new ExtWrapTagged(pointer));
		}

		public virtual UncastData Uncast(){
			return new UncastData(GetDisplayText());
		}

		public virtual IAnswerData Cast(UncastData data){
			return new PointerAnswerData(new TorriTia.Core.Model.Data.Helper.BasicDataPointer("Incorrect Cast Occurred", new byte[]{}));
		}
		#endregion
	}
}
