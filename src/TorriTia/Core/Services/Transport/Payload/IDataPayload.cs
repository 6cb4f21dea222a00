/*
 * Wraps a byte array as a payload; each call to GetPayloadStream opens a new read-only
 * MemoryStream over that same array.
 */
using System.IO;

namespace TorriTia.Core.Services.Transport.Payload
{
	/// <summary>
	/// Data ready to send.
	/// </summary>
	public interface IDataPayload
	{
		Stream GetPayloadStream();
	}

	public class ByteArrayPayload : IDataPayload
	{
		private readonly byte[] payload;

		public ByteArrayPayload(byte[] payload)
		{
			this.payload = payload;
		}

		public Stream GetPayloadStream()
		{
			return new MemoryStream(payload, false);
		}
	}
}
