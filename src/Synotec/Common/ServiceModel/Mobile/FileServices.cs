/*
 * Declares the ServiceStack request and response contracts for mobile file transfer. FileTx moves
 * a whole file stream, and UploadTx and DownloadTx move parts of one. Each request pairs with a
 * response type that carries a ResponseStatus. In the Route templates, path segments such as
 * {TransferType} and {Filename} bind to the properties of the same name. The routes without those
 * segments let the same values arrive through the query string or body instead.
 */
using System;
using ServiceStack.ServiceHost;
using System.Runtime.Serialization;
using ServiceStack.ServiceInterface.ServiceModel;

namespace Synotec.Common.ServiceModel.Mobile
{
    //Send the file stream by stream
	[Route("/mobile/v2/files/{TransferType}/{Filename}", Verbs = "GET,POST")]
    [Route("/mobile/v2/files/{TransferType}", Verbs = "GET,POST")]
    [DataContract]
    public class FileTx
    {
        [DataMember]
        public string AccessKey { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Int32 ProviderId { get; set; }

        /// <summary>
        /// Filled from the {TransferType} path segment when the first or second route matches.
        /// </summary>
        [DataMember]
        public TransferType TransferType { get; set; }

        [DataMember]
        public string Filename { get; set; }

        [DataMember]
        public Guid DeviceId { get; set; }

        [DataMember]
        public Int32 UserId { get; set; }
    }

    [DataContract]
    public class FileTxResponse
    {
        [DataMember]
        public ResponseStatus ResponseStatus { get; set; }
    }


	// The part of the file stream that will be sent to the server
	[Route("/mobile/v2/upload/{Filename}", Verbs = "POST")]
    [Route("/mobile/v2/upload", Verbs = "POST")]
    [DataContract]
    public class UploadTx
    {
        [DataMember]
        public string AccessKey { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Filename { get; set; }

        /// <summary>
        /// Declared as int, so a single upload can report at most int.MaxValue bytes, unlike the
        /// long Bytes in DownloadTxResponse.
        /// </summary>
        [DataMember]
        public int Bytes { get; set; }

        [DataMember]
        public TransferType Type { get; set; }
    }

    [DataContract]
    public class UploadTxResponse
    {
        [DataMember]
        public string UploadName { get; set; }

        /// <summary>
        /// Parts and ChunkSize are independent fields here, and nothing in this type keeps them
        /// consistent with each other.
        /// </summary>
        [DataMember]
        public int Parts { get; set; }

        [DataMember]
        public int ChunkSize { get; set; }

        [DataMember]
        public ResponseStatus ResponseStatus { get; set; }
    }

	// The part of the file stream that will be downloaded
	[Route("/mobile/v2/download", Verbs = "POST, GET")]
    [DataContract]
    public class DownloadTx
    {
        [DataMember]
        public string AccessKey { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Filename { get; set; }

        /// <summary>
        /// Picks which part of the file to return; this contract does not fix whether numbering
        /// starts at zero or one.
        /// </summary>
        [DataMember]
        public int Partno { get; set; }

        [DataMember]
        public TransferType Type { get; set; }
    }

    [DataContract]
    public class DownloadTxResponse
    {
        [DataMember]
        public string Filename { get; set; }

        /// <summary>
        /// Declared as long, so reported sizes are not capped at int.MaxValue as UploadTx.Bytes is.
        /// </summary>
        [DataMember]
        public long Bytes { get; set; }

        [DataMember]
        public int Parts { get; set; }

        [DataMember]
        public TransferType Type { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
