using System;
using System.IO;
using TorriTia.Core.Util;
using TorriTia.Core.Util.Externalizable;

namespace TorriTia.Core.Model.Data.Helper {
        /// <summary>
	/// A Selection is an abstraction designed to help keep track of a selection from an itemset.
	/// The most critical part is to keep track of what the selection _is_ in a type
	/// independent manner. In other words the selected item could be represented as a String,
	/// a Float, a Date, etc. The Selection should have enough information to respond to value
	/// queries about the value of what the item.
	///
	/// Secondarily Selections track the index of a selected item in an itemset.
	/// </summary>
	public class Selection : Externalizable {

		#region // Fields
		public string xmlValue;
		/// <summary>
		/// -1 means no index is known, and AttachChoice then skips the index check.
		/// </summary>
		public int index = -1;
		public SelectChoice choice;
		#endregion

		#region // Constructors

		public Selection(){
		}

		/// <summary>
		/// The choice must be non-null. Its index and value are copied here.
		/// </summary>
		public Selection(SelectChoice choice){
			index = choice.index;
			xmlValue = choice.value;
			this.choice = choice;
		}

		public Selection(string xmlValue){
			this.xmlValue = xmlValue;
		}

		public Selection(int index){
			this.index = index;
		}

		#endregion

		#region // Methods

		public virtual Selection Clone() {
			// Goes through the choice constructor when a choice is attached; otherwise the value
			// and index are copied directly.
			if(choice == null) {
				Selection s = new Selection(xmlValue);
				s.index = index;
				return s;
			}
			return new Selection(choice);
		}

		public virtual void AttachChoice(SelectChoice choice){
			// The value is checked only when set, and the index only when not -1. Both checks run
			// before assignment, so a rejected choice leaves this selection unchanged.
			if(this.xmlValue != null && !this.xmlValue.Equals(choice.value)){
            	throw new InvalidOperationException("Attempted to attach choice "+choice.value+" to invalid Selection with mismatched value: "+xmlValue);
			}
			if(this.index != -1 && index != choice.index) {
				//This is a larger problem than the buggy not-detectable above, however it's also
				//possible that the change is _supposed_ to be happening. Make sure we're not
				//completely out of wack here.
				throw new InvalidOperationException("Attempted to attach choice "+choice.value+" to invalid Selection with mismatched indices: "+index+", "+choice.index);
			}

			this.choice = choice;
		}

		public virtual void AttachChoice(QuestionDef q){
			// Looks the choice up by index alone, with none of the value or index checks of the
			// other overload.
			choice = q.GetChoice(index);
		}

		public virtual string GetValue() {
			return xmlValue;
		}

		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
			// Only the value and then the index are stored. The choice is not, so after reading it
			// must be attached again before display.
			xmlValue = (String)ExtUtil.Read(dataIn, typeof(String), pf);
			index = ExtUtil.ReadInt(dataIn);
		}

		public virtual void WriteExternal(BinaryWriter dataOut) {
			ExtUtil.Write(dataOut, xmlValue);
			ExtUtil.WriteNumeric(dataOut, index);
		}
		#endregion
	}
}
