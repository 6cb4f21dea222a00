/*
 * Represents a path into the data tree as parallel lists of step names and multiplicities, plus a
 * ref level that is REF_ABSOLUTE (-1) for a path rooted at "/" and otherwise counts the "../"
 * steps in front of it. Negative multiplicities mark special steps such as templates, unbound
 * positions, attributes and repeat junctures. Most operations clone the reference and then reshape
 * the copy, but Anchor and Contextualize also shorten the context reference they receive, and
 * Genericize changes the instance itself. Equality, hashing and ToString all read the level and
 * both lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TorriTia.Core.Util.Externalizable;

namespace TorriTia.Core.Model.Instance
{
	public partial class TreeReference : Externalizable
	{
		public const int DEFAULT_MULTIPLICITY = 0;

		public const int INDEX_UNBOUND = -1; // Used for referencing nodes which do not need to be bound to a particular multiplicity (such as "note" while parsing something like "note = /body/elem[@name = 'x']/note")
		public const int INDEX_TEMPLATE = -2; // Used for referencing any element
		public const int INDEX_ATTRIBUTE = -4; // Used for attributes
		public const int INDEX_REPEAT_JUNCTURE = -10; // Used for horizontal repeats in contextualized references

		public const int REF_ABSOLUTE = -1; // denotes either that the level is built from a generic reference (so there is no info, or that it refers to the absolute base.

		public const string NAME_WILDCARD = "*"; // wildcard

		/// <summary>
		/// 0 for a self reference; a positive value is the number of parent steps; REF_ABSOLUTE for
		/// a rooted path.
		/// </summary>
		private int mRefLevel;

		/// <summary>
		/// The two lists stay the same length because every method that adds or removes a step
		/// touches both.
		/// </summary>
		private List<string> mNames = new List<string>();
		private List<int> mMultiplicity = new List<int>();


		public static TreeReference RootRef()
		{
			TreeReference root = new TreeReference();
			root.mRefLevel = REF_ABSOLUTE;
			return root;
		}

		#region Self

		public static TreeReference SelfRef()
		{
			return new TreeReference();
		}

		#endregion


		#region Constructors

		public TreeReference()
		{
		}

		#endregion

		public virtual int GetMultiplicity(int index)
		{
			return mMultiplicity[index];
		}

		public virtual String GetName(int index)
		{
			return mNames[index];
		}

		/// <summary>
		/// Throws on an empty reference, since the index becomes -1.
		/// </summary>
		public virtual int GetMultLast()
		{
			return this.GetMultiplicity(this.Size() - 1);
		}

		public virtual String GetNameLast()
		{
			return this.GetName(this.Size() - 1);
		}

		public virtual void SetMultiplicity(int i, int mult)
		{
			mMultiplicity[i] = mult;
		}

		public virtual int Size()
		{
			return mNames.Count;
		}

		public virtual void Add(String name, int index)
		{
			mNames.Add(name);
			mMultiplicity.Add(index);
		}

		public virtual void SetName(String name, int index)
		{
			mNames[index] = name;
		}

		public virtual int GetRefLevel()
		{
			return mRefLevel;
		}

		public virtual void SetRefLevel(int refLevel)
		{
			mRefLevel = refLevel;
		}

		public virtual void IncrementRefLevel()
		{
			++mRefLevel;
		}

		public virtual bool IsAbsolute()
		{
			return mRefLevel == REF_ABSOLUTE;
		}

		/// <summary>
		/// True as soon as any step is INDEX_UNBOUND.
		/// </summary>
		public virtual bool IsAmbiguous()
		{
			for (int i = 0; i < mMultiplicity.Count; i++)
			{
				if (mMultiplicity[i] == INDEX_UNBOUND)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds new lists, so changes to the clone do not touch this reference.
		/// </summary>
		public virtual TreeReference Clone()
		{
			TreeReference revert = new TreeReference();
			revert.mRefLevel = mRefLevel;

			revert.mMultiplicity = new List<int>(mMultiplicity);
			revert.mNames = new List<String>(mNames);
			return revert;
		}

		/// <summary>
		/// Returns false and changes nothing when the reference is already empty.
		/// </summary>
		public virtual bool RemoveLastLevel()
		{
			if (Size() == 0)
			{
				return false;
			}
			mMultiplicity.RemoveAt(this.Size() - 1);
			mNames.RemoveAt(this.Size() - 1);

			return true;
		}

		public virtual TreeReference GetParentRef()
		{
			TreeReference parentRef = Clone();
			parentRef.RemoveLastLevel();
			return parentRef;
		}

		/// <summary>
		/// Checks that this reference is exactly one step deeper than parentRef and that their
		/// multiplicities agree on the shared steps; names are not compared. It then returns a
		/// clone without its last step.
		/// </summary>
		public virtual TreeReference Parent(TreeReference parentRef)
		{
			TreeReference childRef = Clone();
			if (this.Size() != parentRef.Size() + 1)
			{
				throw new System.ArgumentException("Supplied ref [" + parentRef.ToString() + "] is not a valid parent of [" + this.ToString() + "]");
			}

			if (parentRef.IsAmbiguous() && !this.IsAmbiguous())
			{
				throw new System.ArgumentException("Non-ambiguous child ref [" + this.ToString() + "] provided for ambiguous parent [" + parentRef.ToString() + "] ");
			}

			for (int i = 0; i < parentRef.Size(); ++i)
			{
				if (parentRef.GetMultiplicity(i) != this.GetMultiplicity(i))
				{
					throw new System.ArgumentException("Supplied ref [" + parentRef.ToString() + "] is not a valid parent of [" + this.ToString() + "]");
				}
			}
			childRef.RemoveLastLevel();
			return childRef;
		}

		/// <summary>
		/// Needs level 0 and a first step with multiplicity 0. The first step takes its
		/// multiplicity from the nearest same-named step of the context, walking up until one
		/// matches; with context /data/item[3]/group, an anchored "item" gets multiplicity 3. The
		/// walk-up removes levels from contextRef itself, so pass a clone if the caller needs the
		/// context afterwards.
		/// </summary>
		public virtual TreeReference Anchor(TreeReference contextRef)
		{
			TreeReference anchoredRef = Clone();
			if (anchoredRef.mRefLevel != 0)
			{
				throw new System.ArgumentException("Cannot anchor a non-absolute reference: " + this.ToString());
			}
			if (anchoredRef.mMultiplicity[0] != DEFAULT_MULTIPLICITY)
			{
				throw new System.ArgumentException("Cannot anchor a reference with a predicate: " + this.ToString());
			}
			if (anchoredRef.mNames[0] == contextRef.mNames[contextRef.Size() - 1])
			{
				anchoredRef.mMultiplicity[0] = contextRef.mMultiplicity[contextRef.Size() - 1];
			}
			else
			{
				while (contextRef.RemoveLastLevel() && contextRef.Size() > 0)
				{
					if (anchoredRef.mNames[0] == contextRef.mNames[contextRef.Size() - 1])
					{
						anchoredRef.mMultiplicity[0] = contextRef.mMultiplicity[contextRef.Size() - 1];
					}
				}
			}
			return anchoredRef;
		}

		/// <summary>
		/// For each ref level, drops the context's last step when it matches this reference's first
		/// step in name and multiplicity, then puts the remaining context in front and makes the
		/// result absolute. ../x against /data/x gives /data/x, and against /data/y gives
		/// /data/y/x. contextRef is shortened in place, and a null context gives null.
		/// </summary>
		public virtual TreeReference Contextualize(TreeReference contextRef)
		{
			TreeReference contextualizedRef = Clone();
			for (int i = 0; i < mRefLevel; ++i)
			{
				//this should be Safe for null element.
				if (contextRef != null)
				{
					if (mNames[0].Equals(contextRef.mNames[contextRef.Size() - 1])
						&& mMultiplicity[0] == contextRef.mMultiplicity[contextRef.Size() - 1])
					{
						contextRef.RemoveLastLevel();
					}
				}
				else
				{
					return null;
				}
			}
			if (contextRef == null)
			{
				return null;
			}
			contextualizedRef.mRefLevel = REF_ABSOLUTE;
			for (int i = contextRef.Size() - 1; i >= 0; --i)
			{
				contextualizedRef.mNames.Insert(0, contextRef.mNames[i]);
				contextualizedRef.mMultiplicity.Insert(0, contextRef.mMultiplicity[i]);
			}
			return contextualizedRef;
		}

		//Gets the unique portion of this and parent ref, and marks with a wildcard indicator.
		public virtual TreeReference Relativize(TreeReference parent)
		{
			TreeReference relative = Clone();
			if (this.GetParentRef().EqualNames(parent))
			{
				for (int i = 0; i < parent.Size(); ++i)
				{
					if (parent.GetMultiplicity(i) != this.GetMultiplicity(i))
					{
						relative.SetMultiplicity(i, 0 - (i + 1));
					}
				}
			}
			else
			{
				relative.mRefLevel = System.Math.Abs(mRefLevel) * -1;
			}
			return relative;
		}

		/// <summary>
		/// Changes this reference in place and returns it. Whole steps with a multiplicity below -1
		/// are dropped, which covers template, attribute, repeat-juncture and Relativize markers,
		/// while unbound steps (-1) are kept; the --i makes the next step, which shifts into slot
		/// i, get checked too.
		/// </summary>
		public virtual TreeReference Genericize()
		{
			for (int i = 0; i < mMultiplicity.Count; i++)
			{
				if (mMultiplicity[i] < -1)
				{ 	//collapse juncture
					mMultiplicity.RemoveAt(i);
					mNames.RemoveAt(i);
					--i;	//iterate back
				}
			}
			return this;
		}

		/**
		 * Determines if <code>child</code> is a true child of this reference.
		 * 
		 * For example
		 * if /data/path/to is the reference,
		 * /data/path/to/node and /data/path/to/another/node
		 * are both 'Child' references, but /data/path and /data/
		 * are not.
		 * 
		 * (Child can be configured as 'proper' or not by excluding
		 * identical references as children.)
		 * 
		 * @param child A TreeReference that may or may not be a decendent
		 * of this reference.
		 * 
		 * @param properParent If child is true, counts identical references
		 * as children.
		 * @return
		 */
		public virtual bool IsParentOf(TreeReference child, bool properParent)
		{
			// Compares only the leading steps, by multiplicity and name; ref levels are not
			// compared.
			if (this.Size() > child.Size())
			{
				return false;
			}
			else
			{
				for (int i = 0; i < this.Size(); i++)
				{
					if (GetMultiplicity(i) != child.GetMultiplicity(i))
					{
						return false;
					}
					if (!mNames[i].Equals(child.mNames[i]))
					{
						return false;
					}
				}
			}
			return properParent ? this.Size() != child.Size() : true;
		}

		/// <summary>
		/// Returns a new reference one step longer; this one is unchanged.
		/// </summary>
		public virtual TreeReference ExtendRef(String name, int mult)
		{
			TreeReference child = this.Clone();
			child.Add(name, mult);
			return child;
		}

		#region Overrriden class implementations

		/// <summary>
		/// Equal when the level, list lengths, every multiplicity and every name match, with null
		/// names equal only to null.
		/// </summary>
		public override bool Equals(object o)
		{
			if (o == this) return true;

			if (o is TreeReference) 
			{ 
				TreeReference trO = (TreeReference)o;

				if (this.mRefLevel != trO.mRefLevel) 
					return false;


					if (this.mMultiplicity.Count != trO.mMultiplicity.Count ||
						this.mNames.Count != trO.mNames.Count) 
						return false;

					for (int i = 0; i < this.mMultiplicity.Count; i++) 
					{
						if (this.mMultiplicity[i] != trO.mMultiplicity[i])
							return false;

						if (this.mNames[i] != null ) 
						{
							if (!this.mNames[i].Equals(trO.mNames[i])) 
								return false;
						} else 
						{
							if (trO.mNames[i] != null) 
								return false;
						}
					}

					return true;

			}

			return false;
		}


		/// <summary>
		/// Compares names alone, ignoring multiplicities and ref level.
		/// </summary>
		public bool EqualNames(TreeReference refvar)
		{
			if (this.mNames.Count != refvar.mNames.Count)
				return false;

			for (int i = 0; i < this.mNames.Count; i++)
			{
				if (this.mNames[i] != null)
				{
					if (!this.mNames[i].Equals(refvar.mNames[i]))
					{
						return false;
					}
				}
				else
				{
					if (refvar.mNames[i] != null)
					{
						return false;
					}
				}
			}

			return true;
		}


		/// <summary>
		/// Combines the level, then the multiplicities and names from last to first, by the factor
		/// 31, using the same fields as Equals so equal references hash alike.
		/// </summary>
		public override int GetHashCode()
		{

			int hashCode = this.mRefLevel;

			for (int i = this.mMultiplicity.Count - 1; i >= 0; --i) 
			{
				hashCode = 31 * hashCode + this.mMultiplicity[i];
			}

			for (int i = this.mNames.Count - 1; i >= 0; --i) 
			{
				hashCode = 31 * hashCode + (this.mNames[i] != null ? mNames[i].GetHashCode() : 0);
			}

			return hashCode;
		}

		public override String ToString()
		{
			return this.ToString(false);
		}

		public virtual String ToString(bool includePredicates)
		{
			StringBuilder debugString = new StringBuilder();
			if (mRefLevel == REF_ABSOLUTE)
			{
				debugString.Append("/");
			}
			else
			{
				for (int i = 0; i < mRefLevel; ++i)
				{
					debugString.Append("../");
				}
			}
			for (int i = 0; i < mNames.Count; ++i)
			{
				debugString.Append(mNames[i]);
				if (includePredicates)
				{
					if (mMultiplicity[i] != TreeReference.INDEX_TEMPLATE &&
						mMultiplicity[i] != TreeReference.INDEX_UNBOUND &&
						mMultiplicity[i] != TreeReference.INDEX_ATTRIBUTE)
					{
						debugString.Append("[@position=");
						debugString.Append(mMultiplicity[i]);
						debugString.Append("]");
					}
				}
				if (i != mNames.Count - 1)
				{
					debugString.Append("/");
				}
			}
			return debugString.ToString();
		}
		#endregion


		public virtual void ReadExternal(System.IO.BinaryReader dataIn, PrototypeFactory pf)
		{
			// Reads the level within 0..127 and then both lists, in the same order WriteExternal
			// uses.
			this.mRefLevel = ExtUtil.ReadNumeric(dataIn, 0, 127);
			this.mMultiplicity = (List<int>)ExtUtil.ReadNullable(dataIn, pf, typeof(List<int>));
			this.mNames = (List<string>)ExtUtil.ReadNullable(dataIn, pf, typeof(List<string>));
		}

		public virtual void WriteExternal(BinaryWriter dataOut)
		{
			ExtUtil.WriteNumeric(this.mRefLevel, 0, 127, dataOut);
			ExtUtil.WriteNullable(this.mMultiplicity, dataOut);
			ExtUtil.WriteNullable(this.mNames, dataOut);
		}
	}
}
