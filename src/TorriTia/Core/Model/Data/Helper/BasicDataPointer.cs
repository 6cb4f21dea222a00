/*
 * Keeps a named byte array in memory as a data pointer and serializes it as the name, the byte
 * count and then the raw bytes. ReadExternal reads the same three parts in that order, so the
 * write and read layouts must change together.
 */
using System;
using System.IO;
using TorriTia.Core.Util.Externalizable;
using TorriTia.Core.Data;

namespace TorriTia.Core.Model.Data.Helper {

	public class BasicDataPointer : IDataPointer, Externalizable {

		#region Fields
		private byte[] data;
		private string name;
		#endregion

		#region Constructors

		public BasicDataPointer(){
		}

		public BasicDataPointer(string name, byte[] data){
			this.name = name;
			this.data = data;
		}

		#endregion

		#region Methods

		public virtual bool DeleteData(){
			return true;
		}

		public virtual byte[] GetData(){
			return data;
		}

		public virtual string GetDisplayText() {
			// For example, a name of "clip" with 2048 bytes shows as "clip (2048)".
			return name + " (" + data.Length + ")";
		}

		public virtual MemoryStream GetDataStream() {
			return new MemoryStream(data);
		}

		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
			name = ExtUtil.ReadString(dataIn);
			int length = ExtUtil.ReadInt(dataIn);
			data = new byte[length];
			int offset = 0;
			// Read may return fewer bytes than asked, so the loop keeps reading until all length
			// bytes arrive; a return of zero means the stream ended early.
			while (offset < length) {
				int read = dataIn.Read(data, offset, length - offset);
				if (read <= 0) {
					throw new EndOfStreamException();
				}
				offset += read;
			}
		}

		public virtual void WriteExternal(BinaryWriter dataOut) {
			ExtUtil.WriteString(dataOut, name);
			ExtUtil.WriteNumeric(dataOut, data.Length);
			dataOut.Write(data);
		}

		public virtual Int64 GetLength() {
			return data.Length;
		}
		#endregion
	}
}
