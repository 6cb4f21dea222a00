using System;
using System.Collections.Generic;
using System.Linq;

namespace TorriTia.Core.Model.Instance
{
	/// <summary>
	/// Looks up a node's children by name and position. It reads the live child collection, so
	/// it stays right as children come and go; Refresh only picks up a replaced collection.
	/// </summary>
	public class RangeIndex<T> where T : TreeElement
	{
		private readonly Func<T, int, bool> atOrAbove;
		private readonly Func<T, int, bool> below;
		private IEnumerable<T> source;

		public RangeIndex(Func<T, int, bool> atOrAbove, Func<T, int, bool> below)
		{
			this.atOrAbove = atOrAbove;
			this.below = below;
		}

		public void Initialize(IEnumerable<T> items)
		{
			source = items;
		}

		public void Refresh()
		{
		}

		public IEnumerable<T> Items
		{
			get { return source ?? Enumerable.Empty<T>(); }
		}

		/// <summary>
		/// The children of one name, or null when there are none.
		/// </summary>
		public Range FindRange(string name)
		{
			List<T> items = Items.Where(i => i.Name == name).ToList();
			return items.Count == 0 ? null : new Range(this, items);
		}

		public class Range
		{
			private readonly RangeIndex<T> owner;

			public Range(RangeIndex<T> owner, List<T> items)
			{
				this.owner = owner;
				IndexedItems = items;
			}

			public List<T> IndexedItems { get; private set; }

			/// <summary>
			/// The item whose position is exactly the one asked for.
			/// </summary>
			public T Match(int multiplicity)
			{
				return IndexedItems.FirstOrDefault(i => owner.atOrAbove(i, multiplicity) && owner.below(i, multiplicity + 1));
			}
		}
	}
}
