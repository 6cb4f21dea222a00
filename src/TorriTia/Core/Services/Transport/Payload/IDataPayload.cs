using System.IO;

namespace TorriTia.Core.Services.Transport.Payload
{
	/// <summary>
	/// Data ready to send: its bytes, type and length.
	/// </summary>
	public interface IDataPayload
	{
		Stream GetPayloadStream();

		string PayloadId { get; }

		string MimeType { get; }

		long Length { get; }
	}

	public class ByteArrayPayload : IDataPayload
	{
		private readonly byte[] payload;

		public ByteArrayPayload(byte[] payload, string id, string mimeType)
		{
			this.payload = payload;
			PayloadId = id;
			MimeType = mimeType;
		}

		public Stream GetPayloadStream()
		{
			return new MemoryStream(payload, false);
		}

		public string PayloadId { get; private set; }

		public string MimeType { get; private set; }

		public long Length
		{
			get { return payload.LongLength; }
		}
	}
}
