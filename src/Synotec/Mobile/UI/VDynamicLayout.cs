/*
 * Keeps an ordered, typed list of child elements and mirrors changes in that list to the native
 * view. Adding a child or setting one by index first calls the child's UpdatePath with this
 * layout, so the child's Parent is set before it is stored. Edits made while the layout is
 * attached set _childrenChanged. The next UpdateUI call clears that flag, updates every child and
 * may send native the children's path hash codes by position. UpdatePath and Detach on the layout
 * pass on to every child in the list.
 */
using Synotec.Mobile.UI.Native;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Synotec.Mobile.UI
{
    public class VDynamicLayout<T> : VLayout, IEnumerable<T> where T : VElement
    {
        protected List<T> _children;

        /// <summary>
        /// Set by Add, AddRange, Remove and Clear only while attached, and by the indexer setter
        /// always; UpdateUI resets it before it updates the children.
        /// </summary>
        protected bool _childrenChanged = false;

        public VDynamicLayout()
        {
            _children = new List<T>();
        }

        public VDynamicLayout(int capacity)
        {
            _children = new List<T>(capacity);
        }

        /// <summary>
        /// Chaining to this() creates the list before Name is set.
        /// </summary>
        public VDynamicLayout(string name) : this()
        {
            Name = name;
        }

        /// <summary>
        /// The children, in order; the same list Add and Remove change.
        /// </summary>
        new public List<T> Children
        {
            get
            {
                return _children;
            }
        }

        /// <summary>
        /// Gives the child type at runtime, so a VTabLayout reports typeof(VButton).
        /// </summary>
        public System.Type ChildrenType
        {
            get
            {
                return typeof(T);
            }
        }

        public T this[int index]
        {
            get
            {
                return _children[index];
            }
            set
            {
                // UpdatePath runs before the store, so an out-of-range index throws from the list
                // after value has already been re-parented.
                value.UpdatePath(this);
                _children[index] = value;
                _childrenChanged = true;
            }
        }

        new public int Count
        {
            get
            {
                return _children.Count;
            }
        }

        public void Add(T child)
        {
            child.UpdatePath(this);
            _children.Add(child);
            if (IsAttached)
                _childrenChanged = true;
        }

        public void AddRange(IEnumerable<T> children)
        {
            foreach (var child in children)
            {
                child.UpdatePath(this);
                _children.Add(child);
            }
            if (IsAttached)
                _childrenChanged = true;
        }

        public void Remove(T child)
        {
            // Uses the list's default equality, and only the first match is removed. A child that
            // is not present changes nothing and leaves the flag as it is.
            int index = IndexOf(child);
            if (index != -1)
            {
                _children.RemoveAt(index);
                if (IsAttached)
                    _childrenChanged = true;
            }
        }

        public void Clear()
        {
            // The flag is set while attached even if the list was already empty.
            _children.Clear();

            if (IsAttached)
                _childrenChanged = true;
        }

        public new IEnumerator<T> GetEnumerator()
        {
            return _children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _children.GetEnumerator();
        }

        public int IndexOf(T item)
        {
            return _children.IndexOf(item);
        }

        /// <summary>
        /// Stays null until set. The only invocation is through OnChildrenChanged.
        /// </summary>
        private Action<VDynamicLayout<T>> callback;

        public Action<VDynamicLayout<T>> ChildrenChanged
        {
            get
            {
                return callback;
            }
            set
            {
                callback = value;
            }
        }

        public void OnChildrenChanged()
        {
            if (callback != null)
                callback.Invoke(this);
        }

        public new bool IsReadOnly { get { return true; } }

        public override bool UpdateUI()
        {
            base.UpdateUI();

            // Nothing is sent to native unless a change was flagged since the last call.
            if (_childrenChanged)
            {
                _childrenChanged = false;
                var args = new PropertyUpdateArg()
                {
                    hashCode = UIPath.HashCode,
                    parameters = new Dictionary<string, string>()
                };

                // Becomes true if any child was unattached before its own UpdateUI ran, or is a
                // VLayout. With three attached non-layout children it stays false, the flag is
                // consumed and native gets no call.
                bool childrenRootUpdate = false;
                Children.ForEach(child =>
                {
                    if (child.IsAttached == false)
                    {
                        childrenRootUpdate = true;
                    }
                    child.UpdateUI();

                    // Checked after the child's UpdateUI, on the child's runtime type.
                    if (typeof(VLayout).IsInstanceOfType(child))
                    {
                        childrenRootUpdate = true;
                    }
                });

                if (childrenRootUpdate)
                {
                    // update root children
                    for (int i = 0; i < Children.Count; ++i)
                    {
                        // Keys are positions as text, so two children give "0" and "1", each
                        // mapped to that child's path hash code.
                        args.parameters[i.ToString()] = PropertyUpdateArg.CreatePropertyUpdateValue(PropertyUpdateType.Normal, Children[i].UIPath.HashCode);
                    }
                    NativeScriptingManager.Instance.InvokeNativeMethod(NativeMethods.ViewElement_UpdateDynamicChildren, args);
                    System.Diagnostics.Debug.WriteLine("Screen Changed");
                }                
            }
            return true;
        }

        /// <summary>
        /// The base call sets this layout's Parent and path first, and only then is each child
        /// re-parented to this layout.
        /// </summary>
        public override void UpdatePath(VElement parent)
        {
            base.UpdatePath(parent);
            foreach (var child in _children)
                child.UpdatePath(this);
        }

        /// <summary>
        /// DetachAll in the base only walks collections typed exactly IEnumerable&lt;VElement&gt;,
        /// which skips the List&lt;T&gt; behind Children, so the list is detached here.
        /// </summary>
        public override void Detach()
        {
            base.Detach();
            foreach (var child in _children)
                child.Detach();
        }
    }
}
