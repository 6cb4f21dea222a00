/*
 * Carries a push notification's title, body, type, related id, expiry, sound flag, receipt time
 * and URL, each under a one-letter ServiceStack alias.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Synotec.Common
{
	public class PushMessageDto
	{
		[Alias("T")] 
		public string Title { get; set; }
		[Alias("B")]
		public string Body { get; set; }
		[Alias("Y")] 
		public PushMessageType Type { get; set; }
		[Alias("R")]
		public Guid? RelatedId { get; set; }
		[Alias("E")]
		public int? ExpirySecs { get; set; }
		[Alias("S")]
		public bool? Sound { get; set; }
		[Alias("V")]
		public DateTime? Received { get; set; }
		[Alias("U")]
		public string Url { get; set; }

		/// <summary>
		/// Joins the type name and related id with a dash; a null RelatedId leaves a trailing dash.
		/// </summary>
		public string GetKey() => $"{Type}-{RelatedId}";
	}
}
