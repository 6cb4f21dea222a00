/*
 * Holds a list of Selection objects as a multi-choice answer. Value returns a new list holding the
 * same Selection objects, while UnPack and Clone hand over the stored list itself. Serialization
 * goes through an ExtWrapList of Selection, and Cast always yields an empty list.
 */
using System;
using System.IO;
using TorriTia.Core.Util.Externalizable;
using System.Collections.Generic;
using TorriTia.Core.Model.Data.Helper;

namespace TorriTia.Core.Model.Data {

        public class SelectMultiData: IAnswerData, Externalizable {

		#region Fields
		internal List<Selection> vs;
		#endregion

		#region Constructors

		public SelectMultiData(){
		}

		public SelectMultiData(List<Selection> vs){
			this.vs = vs;
		}

		#endregion

		#region Methods

		public IAnswerData Clone() {
			return new SelectMultiData(vs);
		}

		public object Value {
			get {
				return CopyVector(vs);
			}
			set {
				vs = (List<Selection>)value;
			}
		}

		public object UnPack() {
			return vs;
		}

		private List<Selection> CopyVector(List<Selection> a){
			List<Selection> copy = new List<Selection>();
			foreach(Selection sel in a){
				copy.Add(sel);
			}
			return copy;
		}

		public string GetDisplayText() {
			String display = "";
			if(vs == null || vs.Count == 0){
				return "";
			} else {
				// Each Selection needs an attached choice here; Selection serializes only its
				// value and index, so after ReadExternal choices must be attached before display.
				display = vs[0].choice.GetDisplayText();
			}
			for(int i = 1 ; i < vs.Count ; i++) {
				display = display + "," + vs[i].choice.GetDisplayText();
			}
			// Entries join with a bare comma, as in "red,blue", and Trim removes only the outer
			// whitespace.
			return display.Trim();
		}

		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
			vs = (List<Selection>)ExtUtil.Read(dataIn, new ExtWrapList(typeof(Selection)), pf);
		}

		public virtual void WriteExternal(BinaryWriter dataOut) {
			ExtUtil.Write(dataOut, new ExtWrapList(vs));
		}

		public virtual UncastData Uncast(){
			return new UncastData(GetDisplayText());
		}

		public virtual IAnswerData Cast(UncastData data){
			return new SelectMultiData(new List<Selection>());
		}
		#endregion
	}
}
