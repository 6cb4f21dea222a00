/*
 * Holds an ordered array of data pointers as one answer. Display text joins each pointer's own
 * text with a comma and a space, and Value hands out a fresh object array over the same pointers.
 * Serialization writes the count followed by each pointer wrapped in ExtWrapTagged, so reading can
 * rebuild each concrete pointer type through the PrototypeFactory. Cast ignores its text and
 * yields a single empty pointer named "Incorrect Cast Occurred".
 */
using System;
using System.IO;
using System.Collections.Generic;
using TorriTia.Core.Util.Externalizable;
using TorriTia.Core.Model;
using TorriTia.Core.Data;

namespace TorriTia.Core.Model.Data {

        /// <summary>
	/// Defines an answer to a multimedia question (eg picture, audio,video, etc).   The actual data/file is contained in the child
	/// DataPointer.
	/// </summary>
	public class MultiPointerAnswerData : IAnswerData, Externalizable {

		#region Fields
		private IDataPointer[] pointers;
		#endregion

        #region Constructors

        public MultiPointerAnswerData() { }

        public MultiPointerAnswerData(IDataPointer[] values) {
            pointers = values;
		}
        #endregion

        #region Methods

        public string GetDisplayText() {
			// A null or empty array shows as an empty string.
			if(pointers == null || pointers.Length == 0){
				return "";
			}
			else{
				String answer = pointers[0].GetDisplayText();
				for(int i = 1 ; i < pointers.Length; i++){
					answer += ", " + pointers[i].GetDisplayText();
				}
				return answer;
			}
		}

		public object Value {
			get {
				object[] data = new object[pointers.Length];
				for(int i = 0; i < pointers.Length; i++){
					data[i] = pointers[i];
				}
				return data;
			}
			set {
                if (value is IDataPointer)
                {
                    pointers = new IDataPointer[1];
                    pointers[0] = ((IDataPointer)value);
                }
                else
                {
                    // Array covariance lets an IDataPointer[] pass this cast as well as an
                    // object[]; any element that is not an IDataPointer throws ArgumentException
                    // and leaves the current pointers unchanged.
                    List<IDataPointer> v = new List<IDataPointer>((value as Object[]).Length);
                    foreach (Object o in value as Object[])
                    {
                        if (o is IDataPointer)
                        {
                            v.Add(((IDataPointer)o));
                        }
                        else
                        {
                            throw new ArgumentException("Expected: IDataPointer[]. Given: " + value.GetType().ToString());
                        }
                    }
                    pointers = v.ToArray();
                }
			}
		}

		public object UnPack() {
			return pointers;
		}

		public virtual IAnswerData Clone(){
			return new MultiPointerAnswerData(this.pointers);
		}

		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
			int length = ExtUtil.ReadInt(dataIn);
			pointers = new IDataPointer[length];
			for(int i = 0; i < length ; i++){
				pointers[i] = (IDataPointer)ExtUtil.Read(dataIn, new ExtWrapTagged(), pf);
			}
		}

		public virtual void WriteExternal(BinaryWriter dataOut) {
			// The count goes first because ReadExternal sizes its array from it before reading the
			// tagged entries.
			ExtUtil.WriteNumeric(dataOut, pointers.Length);
			for(int i = 0; i < pointers.Length ; i++){
				ExtUtil.Write(dataOut, new ExtWrapTagged(pointers[i]));
			}
		}

		public virtual UncastData Uncast(){
			return new UncastData(GetDisplayText());
		}

		public virtual IAnswerData Cast(UncastData data){
			return new MultiPointerAnswerData(new IDataPointer[]{new TorriTia.Core.Model.Data.Helper.BasicDataPointer("Incorrect Cast Occurred", new byte[]{})});
		}
		#endregion
	}
}
