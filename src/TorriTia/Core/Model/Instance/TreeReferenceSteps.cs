using System.Collections.Generic;

namespace TorriTia.Core.Model.Instance
{
	/// <summary>
	/// Property forms of a reference's level, last position and step names, as the parser and
	/// the prompts use them.
	/// </summary>
	public partial class TreeReference
	{
		/// <summary>
		/// The level of a reference from the instance root (an absolute one).
		/// </summary>
		public const int LEVEL_INSTANCE_ROOT = REF_ABSOLUTE;

		/// <summary>
		/// The level of a reference from the form's title node (the context itself).
		/// </summary>
		public const int LEVEL_TITLE = 0;

		public int Level
		{
			get { return mRefLevel; }
			set { mRefLevel = value; }
		}

		/// <summary>
		/// The position at the last step; setting it on an empty reference does nothing.
		/// </summary>
		public int Multiplicity
		{
			get { return Size() == 0 ? DEFAULT_MULTIPLICITY : GetMultLast(); }
			set
			{
				if (Size() > 0)
					SetMultiplicity(Size() - 1, value);
			}
		}

		public int LastAssociatedMult
		{
			get { return Multiplicity; }
		}

		/// <summary>
		/// The step names; setting them gives every step the default position.
		/// </summary>
		public List<string> PathComponents
		{
			get { return new List<string>(mNames); }
			set
			{
				mNames = new List<string>(value);
				mMultiplicity = new List<int>();
				foreach (string n in mNames)
					mMultiplicity.Add(DEFAULT_MULTIPLICITY);
			}
		}

		/// <summary>
		/// The name of the instance this reference points into; null for the main instance.
		/// </summary>
		public string InstanceName { get; set; }

		/// <summary>
		/// Adds a step at no particular position.
		/// </summary>
		public void AddGenericStep(string name)
		{
			Add(name, INDEX_UNBOUND);
		}

		/// <summary>
		/// Makes this reference point where the other does.
		/// </summary>
		public void SetReference(TreeReference other)
		{
			mRefLevel = other.mRefLevel;
			mNames = new List<string>(other.mNames);
			mMultiplicity = new List<int>(other.mMultiplicity);
			InstanceName = other.InstanceName;
		}
	}
}
