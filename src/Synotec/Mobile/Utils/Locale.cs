/*
 * Plain records for localised elements. An element's Identities hold tags, each tag lists locale
 * and media elements, and Relations point at other elements.
 */
using System.Collections.Generic;

namespace Synotec.Locale
{
	/// <summary>
	/// A localised element, stored in the ColElement.CollectionName collection.
	/// </summary>
	public class ColElement
	{
		public const string CollectionName = "colelement";

		public int Id { get; set; }
		public string Identity { get; set; }
		/// <summary>
		/// These lists can nest elements inside elements.
		/// </summary>
		public List<RFullTag> Identities { get; set; }
		public List<ColRelation> Relations { get; set; }
	}

	public class ColRelation
	{
		public ColElement Target { get; set; }
	}

	public class RFullTag
	{
		public string FullTag { get; set; }
		public List<ColElement> Locales { get; set; }
		public List<ColElement> Media { get; set; }
	}
}
