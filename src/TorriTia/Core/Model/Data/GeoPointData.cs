/*
 * Wraps a geographic position and an address as an answer value, but only the position takes part
 * in display, Value, UnPack, serialization and text conversion. A new instance starts with both
 * coordinates set to NaN and an empty address. ReadExternal replaces only the position, and Cast
 * pairs the parsed position with a fresh empty GeoAddress.
 */
using System;
using System.IO;
using TorriTia.Core.Util.Externalizable;
using Synotec.Common;

namespace TorriTia.Core.Model.Data {

	public class GeoPointData : IAnswerData, Externalizable {

		#region Fields
		GeoPosition position = new GeoPosition(Double.NaN, Double.NaN);
		GeoAddress address = new GeoAddress();
		#endregion
        #region Constructors

        public GeoPointData() { }

        public GeoPointData(string geoString)
        {
            position = new GeoPosition(geoString);
        }

        public GeoPointData(GeoPosition position, GeoAddress address)
        {
            this.position = position;
            this.address = address;
        }
        #endregion

        #region Methods

        public IAnswerData Clone() {
			GeoPointData g = new GeoPointData(this.position, address);
			return g;
		}

		public string GetDisplayText() {
			return position.ToString();
		}

		public object Value {
			get {
				return position;
			}
			set {
				// Accepts a GeoPosition or another GeoPointData's position; any other value is
				// ignored and leaves the position unchanged.
				if (value is GeoPosition)
					position = ((GeoPosition)value);
				else if (value is GeoPointData)
					position = ((GeoPointData)value).position;
			}
		}

		public object UnPack() {
			return position;
		}

		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
			position = ExtUtil.Read<GeoPosition>(dataIn);
		}

		public virtual void WriteExternal(BinaryWriter dataOut) {
			// Only the position is written, so the address does not survive a write followed by a
			// read.
			ExtUtil.Write(dataOut, position);
		}

		public virtual UncastData Uncast(){
			return new UncastData(GetDisplayText());
		}

		public virtual IAnswerData Cast(UncastData data){
			return new GeoPointData(new GeoPosition(new UncastData(data.GetString()).GetString()), new GeoAddress());
		}
		#endregion
	}
}
