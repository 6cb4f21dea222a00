/*
 * Holds one node of a tree of form data, where each node carries a name, a multiplicity that
 * numbers it among same-named siblings, a value, state flags, and attributes that are themselves
 * nodes kept apart from the children. Name lookups and removals go through a RangeIndex over the
 * child list, built by EnsureRangeIndexEnabled, while counting and positional access use the child
 * list directly. Value and state changes are pushed to registered listeners through
 * AlertStateObservers. Populate and PopulateTemplate copy an incoming tree into matching nodes of
 * this one, and GetRef turns a node's position into an absolute TreeReference by walking parent
 * links.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Synotec.Common;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Util.Externalizable;

namespace TorriTia.Core.Model.Instance
{
	#region DataInstance

	/**
	 * One node in the TorriTia data instance tree.
	 * A 'complex' element.
	 */
	public partial class TreeElement : Externalizable
	{
		#region Fields

		// the element name
		private string mName;

		// the number of this node relative to its siblings
		private int mMult;

		// the data type of this element
		private int mDataType;

		// is an answer to ths element required for the form to be valid?
		private bool mRequired;

		// can the element be repeated?
		private bool mRepeatable;

		// the child nodes of this node
		private ObservableCollection<TreeElement> mChildren;

		// the child nodes, indexed by name and multiplicity
		private RangeIndex<TreeElement> mIndexedChildren;

		// the parent node of this node
		private TreeElement mParent;

		/// <summary>
		/// Marks a node as an attribute; AddChildInternal leaves the multiplicity of such a child
		/// untouched, and ShallowCopy carries the flag over.
		/// </summary>
		public bool IsAttribute;

		// the value of this element
		private IAnswerData mValue;

		// the constraint associated with this element
		private Constraint mConstraint;

		private string mPreloadHandler;

		private string mPreloadParams;

		// is the element enabled
		private bool mEnabled = true;

		// is this node marked as "relevant"?
		private bool mRelevant = true;

		/// <summary>
		/// Children with this flag set are left out of PopulatedChildren; the flag is also
		/// serialized.
		/// </summary>
		private bool mAbsoluteBlank;

		private bool mRelevantInherited;

		private bool mEnabledInherited;

		/// <summary>
		/// Created on the first registration; null means nobody is listening, and
		/// AlertStateObservers then does nothing.
		/// </summary>
		private List<IFormElementStateListener> mStateListeners;

		// Stores all attributes
		private List<TreeElement> m_apAttrs;

		/// <summary>
		/// Only meaningful for attribute nodes; attribute lookups match on namespace and name
		/// together.
		/// </summary>
		private string mNamespace;

		private Dictionary<string, TreeElement> mDataSourceFilterElements;

		private List<RowFormula> mDataSourceFilters;

		private InvalidMessage invalidMessage;

		#endregion

		#region Properties
		public string Name 
		{
			get { return this.mName; }
			set { this.mName = value; }
		}

		public int Multiplicity
		{
			get { return this.mMult; }
			set { this.mMult = value; }
		}

		public int DataType
		{
			get { return this.mDataType; }
			set { this.mDataType = value; }
		}

		public bool Required
		{
			get { return mRequired; }
			set { this.mRequired = value; }
		}

		public bool Repeatable
		{
			get { return mRepeatable; }
			set { this.mRepeatable = value; }
		}

		private ObservableCollection<TreeElement> Children
		{
			get { return this.mChildren; }
			set { this.mChildren = value; }
		}

		private RangeIndex<TreeElement> IndexedChildren
		{
			get { return this.mIndexedChildren; }
			set { this.mIndexedChildren = value; }
		}

		internal TreeElement Parent
		{
			get
			{
				return mParent;
			}
			set { this.mParent = value; }
		}

		/// <summary>
		/// Always reads false, and any value assigned is discarded.
		/// </summary>
		public bool AlwaysInvisible
		{
			get { return false; }
			set {}
		}
		#endregion

		#region DataSource 

		internal Dictionary<string, TreeElement> DataSourceFilterElements
		{
			get { return mDataSourceFilterElements; }
			set { mDataSourceFilterElements = value; }
		}

		public List<RowFormula> DataSourceFilters
		{
			get { return mDataSourceFilters; }
			set { mDataSourceFilters = value; }
		}

		#endregion

		#region Constructors.

		public TreeElement()
		{
		}

		public TreeElement(string name)
			: this(name, 0)
		{
		}

		public TreeElement(string name, int multiplicity)
		{
			this.mName = name;
			this.mMult = multiplicity;
		}

		/// <summary>
		/// Builds the index only when there is none, or when recreate is true; the two lambdas
		/// compare a child's Multiplicity against a probe value and are handed to RangeIndex, which
		/// is then filled from the current child list.
		/// </summary>
		public void EnsureRangeIndexEnabled(bool recreate = false)
		{
			if (mIndexedChildren != null && !recreate) return;

			mIndexedChildren = new RangeIndex<TreeElement>(
				(te, v) => te.Multiplicity >= v,
				(te, v) => te.Multiplicity < v
				);

			mIndexedChildren.Initialize(mChildren);
		}
		#endregion

		#region XFormes

		/// <summary>
		/// Builds an attribute node with multiplicity 0 and the given namespace; IsAttribute is not
		/// set here.
		/// </summary>
		public static TreeElement ConstructAttributeXElement(string _namespace, string name)
		{
			var te = new TreeElement(name, 0);

			te.mNamespace = _namespace;
			return te;
		}
		#endregion

		#region Type Checking

		/// <summary>
		/// Returns false in this class; GetChild, Populate and PopulateTemplate branch on it, so an
		/// override changes how they treat the node.
		/// </summary>
		public virtual bool IsLeaf()
		{
			return (false);
		}

		public virtual bool IsChildable()
		{
			return (false);
		}

		/**
		 * @return true if mDataType represents a numeric element; false otherwise
		 */
		public bool IsNumeric()
		{
			return (mDataType == Constants.DATATYPE_INTEGER
				|| mDataType == Constants.DATATYPE_LONG
				|| mDataType == Constants.DATATYPE_DECIMAL
				|| mDataType == Constants.DATATYPE_DOUBLE
				|| mDataType == Constants.DATATYPE_TIME
				|| mDataType == Constants.DATATYPE_TIME_STAMP);
		}

		#endregion

		#region Data Methods (Setting, Getting)

		/// <summary>
		/// Replaces the value and raises DataChanged only when forceSet is true or Object.Equals
		/// finds the values different, so setting null over null notifies nobody; it returns true
		/// in every case.
		/// </summary>
		public virtual bool SetValue(IAnswerData value, bool forceSet = false)
		{
			bool success;


			if (forceSet || !Object.Equals(this.mValue, value))
			{
				this.mValue = value;
				success = true;
				this.AlertStateObservers(FormElementStateChange.DataChanged);
				return success;
			}

			// If we get here, the value hasn't changed.
			// Consider it a successful answer.
			success = true;

			return success;
		}

		/**
		 * Looks up a child TreeElement by name and multiplicity.
		 * 
		 * @return If found, the child TreeElement that this call describes.
		 */
		public virtual TreeElement GetChild(string name, int multiplicity)
		{
			if (this.IsLeaf())
				return null;

			if (this.mChildren != null)
			{
				var range = this.mIndexedChildren.FindRange(name);
				if (range == null) return null;

				var f = range.Match(multiplicity);

				return (f != null) ? f : null;
			}
			return null;
		}

		/// <summary>
		/// With an index, the index path is used with templates included and returns null when the
		/// name is absent; without one, a linear scan returns an empty list when nothing matches.
		/// </summary>
		public virtual List<TreeElement> GetChildrenWithName(string name)
		{
			if (mIndexedChildren != null)
				return IGetChildrenWithName(name, true);

			List<TreeElement> childrenWithName = new List<TreeElement>();
			
			if (this.mChildren != null)
			{
				foreach (TreeElement child_element in this.mChildren)
				{
					if (child_element.Name == name)
						childrenWithName.Add(child_element);
				}
			}

			return (childrenWithName);
		}

		/// <summary>
		/// With includeTemplate false, a new list is built without the INDEX_TEMPLATE entries.
		/// </summary>
		private List<TreeElement> IGetChildrenWithName(string name, 
			bool includeTemplate)
		{
			var range = this.mIndexedChildren.FindRange(name);
			if (range == null) return null;


			if (includeTemplate) return range.IndexedItems;

			var response = new List<TreeElement>();

			foreach (var te in range.IndexedItems)
			{
				if (te.mMult != TreeReference.INDEX_TEMPLATE) response.Add(te);
			}

			return response;

		}

		public virtual int GetNumChildren()
		{
			if (this.mChildren != null)
			{
				return this.mChildren.Count;
			}
			return 0;
		}

		public virtual TreeElement GetChildAt(int i)
		{
			if (this.mChildren != null)
			{
				return this.mChildren[i];
			}
			return null;
		}

		public virtual void AddChild(TreeElement child)
		{
			this.AddChildInternal(child, true);
		}

		/// <summary>
		/// Counts same-named children after the append, so the new child's own entry is included:
		/// adding a third "item" next to two existing ones gives it multiplicity 3, and the first
		/// "item" ever added gets 1. Children that already carry attributes keep their
		/// multiplicity.
		/// </summary>
		private void AddChildInternal(TreeElement child, bool isNew)
		{
			if (this.mChildren == null)
				this.mChildren = new ObservableCollection<TreeElement>();

			child.Parent = this;

			this.mChildren.Add(child);

			if (isNew && !child.IsAttribute && child.m_apAttrs == null)
				child.mMult = GetChildMultiplicity(child.Name);

		}

		public virtual void RemoveChild(TreeElement child)
		{
			if (this.mChildren != null)
			{
				this.mChildren.Remove(child);
			}
		}

		public virtual void RemoveChild(string name, int multiplicity)
		{
			TreeElement child = this.GetChild(name, multiplicity);
			if (child != null)
				this.RemoveChild(child);
		}

		public virtual void RemoveChildren(string name)
		{
			this.RemoveChildren(name, true);
		}

		/// <summary>
		/// Does nothing without an index or without a range for the name; walks the range from last
		/// to first and removes each entry, skipping templates when includeTemplate is false.
		/// </summary>
		public virtual void RemoveChildren(string name, bool includeTemplate)
		{
			if (this.mIndexedChildren == null) return;

			var range = this.mIndexedChildren.FindRange(name);
			if (range == null) return;

			var items = range.IndexedItems;

			for (var i = items.Count - 1; i >= 0; i--)
			{
				if (!includeTemplate && items[i].Multiplicity == TreeReference.INDEX_TEMPLATE)
					continue;

				RemoveChild(items[i]);
			}
		}

		public virtual void RemoveChildAt(int i)
		{
			if (this.mChildren != null)
			{
				this.mChildren.RemoveAt(i);
			}
		}

		/// <summary>
		/// Linear count of children with this name; 0 when there are no children.
		/// </summary>
		public virtual int GetChildMultiplicity(string name)
		{
			int mult = 0;
			if (this.mChildren != null)
			{
				foreach (TreeElement child in this.mChildren)
				{
					if (child.Name == name)
						mult++;
				}
			}


			return (mult);
		}

		/// <summary>
		/// Copies name, multiplicity, data type, repeatable flag, preload handler, attribute flag
		/// and constraint; value, required, relevance, enabled, children, parent and attributes are
		/// not copied.
		/// </summary>
		public virtual TreeElement ShallowCopy()
		{
			TreeElement te = new TreeElement(this.mName);
			te.mMult = this.mMult;
			te.mDataType = this.mDataType;
			te.mRepeatable = this.mRepeatable;

			te.mPreloadHandler = this.mPreloadHandler;

			te.IsAttribute = this.IsAttribute;

			te.mConstraint = mConstraint; // constraints are immutable

			return te;
		}

		/// <summary>
		/// The copy has no name index of its own, so EnsureRangeIndexEnabled must be called on it
		/// before GetChild. Its children go through AddChild, which renumbers any child without
		/// attributes by counting its same-named siblings in the copy. Attributes are rebuilt
		/// through SetAttribute from their string values.
		/// </summary>
		public virtual TreeElement DeepCopy(bool includeTemplates)
		{
			TreeElement elementCopy = this.ShallowCopy();

			if (this.mIndexedChildren == null)
			{
				if (this.mChildren != null)
				{
					foreach (var child in this.mChildren)
					{
						if (!includeTemplates && child.mMult == TreeReference.INDEX_TEMPLATE) continue;
						var childCopy = child.DeepCopy(includeTemplates);
						elementCopy.AddChild(childCopy);
					}
				}
			}
			else
			{
				foreach (var item in this.mIndexedChildren.Items)
				{
					if (!includeTemplates && item.mMult == TreeReference.INDEX_TEMPLATE) continue;
					var childCopy = item.DeepCopy(includeTemplates);
					elementCopy.AddChild(childCopy);
				}
			}

			if (m_apAttrs != null)
			{
				elementCopy.m_apAttrs = new List<TreeElement>();

				foreach (var att in m_apAttrs)
				{
					elementCopy.SetAttribute(att.mNamespace, att.Name, this.GetAttributeValue(att.mNamespace, att.Name));
				}
			}
			return elementCopy;
		}

		#endregion

		public virtual bool IsRelevant()
		{
			return this.mRelevant;
		}

		public virtual bool IsEnabled()
		{
			return this.mEnabled;
		}

		/**
		 * Set an answer for this question.
		 * @param answer A non-null Answer of the proper type for this question.
		 */
		public virtual bool SetAnswer(IAnswerData answer, bool forceSet = false)
		{
			this.SetValue(answer, forceSet);
			this.AlertStateObservers(FormElementStateChange.DataChanged);
			return true;
		}

		/// <summary>
		/// Notifies listeners only when the flag actually changes.
		/// </summary>
		public virtual void SetRequired(bool required)
		{
			if (this.mRequired == required)
				return;

			this.mRequired = required;
			this.AlertStateObservers(FormElementStateChange.RequiredStateChanged);
		}

		/// <summary>
		/// Raises RuntimeDataChange, which AlertStateObservers passes to no listener method.
		/// </summary>
		public virtual void SetRelevant(bool relevant)
		{
			if (this.mRelevant == relevant)
				return;

			this.mRelevant = relevant;

			this.AlertStateObservers(FormElementStateChange.RuntimeDataChange);
		}

		private void SetRelevantInternal(bool relevant, bool inherited)
		{
		}

		public virtual void SetEnabled(bool enabled)
		{
			this.SetEnabled(enabled, false);
		}

		/// <summary>
		/// The inherited argument is not used. Disabling a node also clears its value through
		/// SetValue(null), which may raise DataChanged before RequiredStateChanged.
		/// </summary>
		public virtual void SetEnabled(bool enabled, bool inherited)
		{
			if (this.mEnabled == enabled)
				return;

			this.mEnabled = enabled;

			if (!enabled)
			{
				//if we're being disabled, also erase current value (and dont save it)
				SetValue(null);
			}

			this.AlertStateObservers(FormElementStateChange.RequiredStateChanged);
		}

		/**
		 * Register an object to be alerted when this node's
		 * state changes
		 * 
		 * @param qsl The state observer.
		 */
		public virtual void RegisterStateObserver(IFormElementStateListener qsl)
		{
			if (this.mStateListeners == null)
			{
				this.mStateListeners = new List<IFormElementStateListener>(1);
			}

			if (!this.mStateListeners.Contains(qsl))
			{
				this.mStateListeners.Add(qsl);
			}
		}

		/**
		 * Remove the argument from the collection of QuestionStateListeners.
		 * 
		 * @param qsl Object that no longer should be alerted.
		 */
		public virtual void UnregisterStateObserver(IFormElementStateListener qsl)
		{
			if (this.mStateListeners != null)
			{
				this.mStateListeners.Remove(qsl);
			}
		}

		/**
		 * Remove all reference of the QuestionStateListeners
		 */
		public virtual void UnregisterAll()
		{
			this.mStateListeners = null;
		}

		/**
		 * Alert this nodes state listeners of the argument state change type
		 * 
		 * @param changeFlag Enum type indicating the kind of change.
		 */
		public virtual void AlertStateObservers(FormElementStateChange changeFlag)
		{
			if (this.mStateListeners != null)
			{
				// Works on a snapshot array, so a listener that registers or unregisters during
				// its callback does not break the loop.
				IFormElementStateListener[] observers = this.mStateListeners.ToArray();
				foreach (IFormElementStateListener observer in observers)
				{
					switch (changeFlag)
					{
						case FormElementStateChange.RequiredStateChanged:
							observer.OnChangeRequired(this);
							break;
						case FormElementStateChange.RuntimeDataChange:
							break;
						case FormElementStateChange.DataChanged:
							observer.OnDataChanged(this);
							break;
					}
				}
			}
		}

		/**
		 * Accept the given visitor, as required by the Visitor Pattern.
		 */
		public virtual void Accept(ITreeVisitor visitor)
		{
			visitor.Visit(this);
			if (this.mChildren != null)
			{
				foreach (TreeElement node in this.mChildren)
				{
					node.Accept(visitor);
				}
			}
		}

		#region Attribute support.

		public virtual int GetAttributeCount()
		{
			if (this.m_apAttrs != null)
			{
				return this.m_apAttrs.Count;
			}
			return 0;
		}

		/// <summary>
		/// Indexes straight into the attribute list, so it throws when the node has no attributes
		/// or the index is out of range; the same holds for the two methods below.
		/// </summary>
		public virtual string GetAttributeNamespace(int index)
		{
			return this.m_apAttrs[index].mNamespace;
		}

		public virtual string GetAttributeName(int index)
		{
			return this.m_apAttrs[index].Name;
		}

		public virtual string GetAttributeValue(int index)
		{
			return this.m_apAttrs[index].GetValue().Uncast().GetString();
		}
		#endregion

		/// <summary>
		/// Returns the first attribute whose namespace and name both match, or null when there are
		/// none.
		/// </summary>
		public virtual TreeElement GetAttribute(string _namespace, string name)
		{
			if (this.m_apAttrs == null)
				return null;

			return this.m_apAttrs.FirstOrDefault(apAtt =>
				apAtt.mNamespace == _namespace && apAtt.Name == name);
		}

		private string GetNamespace(TreeElement attribute)
		{
			return attribute.mNamespace;
		}

		public virtual string GetAttributeValue(string _namespace, string name)
		{
			TreeElement te = GetAttribute(_namespace, name);
			return te == null ? null : te.GetValue().Uncast().GetString();
		}

		/// <summary>
		/// An existing attribute with the same namespace and name is removed and the new one is
		/// appended, so replacing an attribute moves it to the end of the list.
		/// </summary>
		public virtual void SetAttribute(string _namespace, string name, string value)
		{
			var newa = ConstructAttributeXElement(_namespace, name);

			newa.SetValue(new StringData(value));


			if (m_apAttrs == null)
			{
				m_apAttrs = new List<TreeElement>();
			}
			else
			{
				foreach (TreeElement apAtt in m_apAttrs)
				{
					if (apAtt.mNamespace == _namespace && apAtt.Name == name)
					{
						m_apAttrs.Remove(apAtt);
						break;
					}
				}
			}
			m_apAttrs.Add(newa);
			AlertStateObservers(FormElementStateChange.RuntimeDataChange);
		}

		/// <summary>
		/// Produces one "name:namespace:value" string per attribute, in list order.
		/// </summary>
		public virtual List<string> GetSingleStringAttributeList()
		{
			List<String> attributes = new List<string>();

			for (int i = 0; i < GetAttributeCount(); i++)
			{
				String val = GetAttributeName(i) + ":" + m_apAttrs[i].mNamespace + ":"
					+ GetAttributeValue(i);
				attributes.Add(val);
			}

			return attributes;
		}

		public virtual void SetAttributesFromSingleStringList(List<string> attStrings)
		{
			for (int i = 0; i < attStrings.Count; i++)
			{
				AddSingleAttribute(i, attStrings);
			}
		}

		private void AddSingleAttribute(int index, List<string> attStrings)
		{
			List<String> portions = new List<string>();

			// The split is capped at three parts, so colons inside the value survive:
			// "lang:ns:a:b" gives name "lang", namespace "ns" and value "a:b". A string with fewer
			// than two colons leaves too few parts, and the indexing below fails.
			foreach (String s in attStrings[index].Split(new[] { ':' }, 3))
			{
				portions.Add(s);
			}


			SetAttribute(portions[1], portions[0], portions[2]);
		}

		/// <summary>
		/// The read order must match WriteExternal exactly; the index is read only when a child
		/// list was read, just as it is written only when one exists.
		/// </summary>
		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf)
		{
			this.mName = ExtUtil.ReadString(dataIn);
			this.mMult = ExtUtil.ReadNumeric(dataIn);
			this.mDataType = ExtUtil.ReadNumeric(dataIn);
			this.mRequired = ExtUtil.ReadBool(dataIn);
			this.mRepeatable = ExtUtil.ReadBool(dataIn);
			this.mRelevant = ExtUtil.ReadBool(dataIn);
			this.mEnabled = ExtUtil.ReadBool(dataIn);
			this.mChildren = (ObservableCollection<TreeElement>)ExtUtil.ReadNullable(dataIn, 
				pf, typeof(ObservableCollection<TreeElement>));

			if (this.mChildren != null) this.mIndexedChildren = 
				(RangeIndex<TreeElement>)ExtUtil.ReadNullable(dataIn, pf, typeof(RangeIndex<TreeElement>));

			this.mAbsoluteBlank = ExtUtil.ReadBool(dataIn);
			this.m_apAttrs = (List<TreeElement>)ExtUtil.ReadNullable(dataIn, 
				pf, typeof(List<TreeElement>));
			this.mPreloadHandler = ExtUtil.ReadString(dataIn);
		}

		public virtual void WriteExternal(BinaryWriter dataOut)
		{
			ExtUtil.WriteData(this.mName, dataOut);
			ExtUtil.WriteNumeric(this.mMult, dataOut);
			ExtUtil.WriteNumeric(this.mDataType, dataOut);
			ExtUtil.WriteData(this.mRequired, dataOut);
			ExtUtil.WriteData(this.mRepeatable, dataOut);
			ExtUtil.WriteData(this.mRelevant, dataOut);
			ExtUtil.WriteData(this.mEnabled, dataOut);
			ExtUtil.WriteNullable(this.mChildren, dataOut);
			if (this.mChildren != null) ExtUtil.WriteNullable(this.mIndexedChildren, dataOut);
			ExtUtil.WriteData(this.mAbsoluteBlank, dataOut);
			ExtUtil.WriteNullable(this.m_apAttrs, dataOut);
			ExtUtil.WriteString(this.mPreloadHandler, dataOut);
		}

		/// <summary>
		/// For a non-leaf incoming node, each incoming child is resolved against this node: first
		/// the same-named template child, then the attribute for attribute entries, or the child
		/// with the incoming multiplicity inside that template for positive multiplicities. An
		/// unresolved child throws, and the index is refreshed after each child. For a leaf, only a
		/// non-null value is copied, and any failure is rethrown with this node's path.
		/// </summary>
		public virtual void Populate(TreeElement incoming, FormDef f)
		{
			if (!incoming.IsLeaf())
			{
				if (this.mChildren != null) EnsureRangeIndexEnabled();
				for (IEnumerator<TreeElement> en = incoming.mChildren.GetEnumerator(); en.MoveNext();)
				{
					TreeElement tc = en.Current;

					TreeElement node = this.GetChild(tc.Name, TreeReference.INDEX_TEMPLATE);

					if (tc.mMult == TreeReference.INDEX_ATTRIBUTE)
					{
						node = this.GetAttribute(tc.mNamespace, tc.Name);
					}
					else if (tc.mMult > 0 && node != null)
					{
						node = node.GetChild(tc.Name, tc.mMult);
					}


					if (node == null)
						throw new Exception("testuser: null node");



					node.Populate(tc, f);


					EnsureRangeIndexEnabled();
					mIndexedChildren.Refresh();

				}
			}
			else
			{
				if (incoming.GetValue() != null)
				{
					try
					{
						this.SetValue(incoming.GetValue());
					}
					catch (Exception e)
					{
						throw new Exception("EXCEPTION while populating TreeElement [" + this.GetRef().ToString(true) + "] "
							+ e.Message);
					}
				}
			}
		}

		public virtual void PopulateTemplate(TreeElement incoming, FormDef f)
		{
			if (!incoming.IsLeaf())
			{
				// A leaf receiving a structured node is inflated: the form's child with this name
				// is deep-copied without templates, its template is added here, and the incoming
				// data is populated into that.
				if (this.IsLeaf())
				{
					//Need to inflate our ref node.
					TreeElement templRef = (TreeElement)f.GetChild(this.mName, 0);
					//avoid modifying incoming!
					TreeElement origRef = (TreeElement)templRef.DeepCopy(false);

					TreeElement refAdd = origRef.GetTemplate();
					this.AddChild(refAdd);
					refAdd.Populate(incoming, f);
				}
				else
				{
					//sub-nodes
					for (IEnumerator<TreeElement> en = incoming.mChildren.GetEnumerator(); en.MoveNext();)
					{
						TreeElement tc = en.Current;
						TreeElement child = this.GetChild(tc.Name, TreeReference.INDEX_TEMPLATE);

						if (tc.mMult == TreeReference.INDEX_ATTRIBUTE)
						{
							child = this.GetAttribute(tc.mNamespace, tc.Name);
						}
						else if (tc.mMult > TreeReference.INDEX_UNBOUND && child != null)
						{
							child = child.GetChild(tc.Name, tc.mMult);
						}
						child.PopulateTemplate(tc, f);
					}
				}
			}
		}

		/// <summary>
		/// Collects the node and its ancestors but not the parentless root, then appends them from
		/// the top down to an absolute reference. For root &gt; data &gt; item (multiplicity 2)
		/// &gt; name, this gives /data/item/name with multiplicities 0, 2 and 0, assuming data and
		/// name carry 0.
		/// </summary>
		public virtual TreeReference GetRef()
		{
			//we just need the refs
			List<TreeElement> everyone = new List<TreeElement>();

			//build backwards
			TreeElement line = this;
			while (line.mParent != null)
			{
				everyone.Add(line);
				line = line.mParent;
			}

			TreeReference reference = TreeReference.RootRef();

			for (int i = everyone.Count - 1; i >= 0; --i)
			{
				TreeElement t = everyone[i];
				reference.Add(t.Name, t.Multiplicity);
			}

			return reference;
		}

		/// <summary>
		/// Counts parent hops, so the root is at depth 0.
		/// </summary>
		public virtual int GetDepth()
		{
			int x = 0;

			TreeElement line = this;
			while (line.mParent != null)
			{
				line = line.mParent;
				x += 1;
			}

			return x;
		}

		public virtual string GetPreloadHandler()
		{
			return this.mPreloadHandler;
		}

		public virtual Constraint GetConstraint()
		{
			return mConstraint;
		}

		public virtual void SetPreloadHandler(string preloadHandler)
		{
			mPreloadHandler = preloadHandler;
		}

		public virtual void SetConstraint(Constraint constraint)
		{
			mConstraint = constraint;
		}

		public InvalidMessage InvalidMessage
		{
			get { return invalidMessage; }
			set { invalidMessage = value; }
		}

		public virtual string GetPreloadParams()
		{
			return this.mPreloadParams;
		}

		public virtual void SetPreloadParams(string preloadParams)
		{
			this.mPreloadParams = preloadParams;
		}

		/// <summary>
		/// Allowed only on a detached node; once the node has a parent, its multiplicity is
		/// assigned by AddChild, and this call throws.
		/// </summary>
		public virtual void SetMult(int multiplicity)
		{
			if (this.Parent != null)
			{
				throw new Exception("Cannot set multiplicity on node with a parent!");
			}
			this.mMult = multiplicity;
		}


		public virtual IAnswerData GetValue()
		{
			return mValue;
		}

		/**
		 * Return the value of this question as a String, or
		 * else null.
		 */
		public string DisplayValue
		{
			get
			{
				IAnswerData data = this.GetValue();

				if (data != null && data.Value != null)
				{
					return data.ToString();

				}

				return null;
			}
		}

		/** 
		 * Convenience method to avoid munging the group status directly
		 */
		public List<TreeElement> PopulatedChildren
		{
			get
			{
				var populatedChildren = new List<TreeElement>();

				foreach (var te in this.mChildren ?? Enumerable.Empty<TreeElement>())
				{
					if ((te.mMult != TreeReference.INDEX_TEMPLATE) && !te.mAbsoluteBlank)
					{
						populatedChildren.Add(te);
					}
				}

				return populatedChildren;
			} 
		}
	}

	#endregion
}
