/*
 * Builds the string path that identifies a view element inside the element tree. Each UIPath holds
 * its element plus how that element hangs off its parent: the property name and parent type name,
 * or a list name, child type and index. PathString walks upward through Owner, which is the UIPath
 * of the element's Parent, and joins one segment per level. Instances come only from the three
 * static factories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Synotec.Mobile.UI
{
    public class UIPath
    {
        /// <summary>
        /// The element this path describes. Owner climbs the tree through this element's Parent.
        /// </summary>
        private VElement sElement { get; set; }

        private string ScreenMappingTypeString { get; set; }

        private int MyIndex { get; set; }
        private string sPropertyName { get; set; }
        private string sPropertyType { get; set; }
        private bool ignoreEvents { get; set; }

        /// <summary>
        /// Set only by CreateIndexed. PathString then emits "[MyIndex]" for this level.
        /// </summary>
        private bool bIndexed { get; set; }

        /// <summary>
        /// Builds the leaf segment first, then adds one segment per owner, each placed in front of
        /// what came before. Example: a leaf with name "Name" and mapping type "T", under an owner
        /// at index 2 with name "Items" and type "List", under a root. The leaf gives "nNameT". The
        /// owner turns it into "[2]nItemsList/nNameT". The root adds "n". Reversed and joined, the
        /// result is "n[2]nItemsList/nNameT".
        /// </summary>
        public string PathString
        {
            get
            {
                StringBuilder builder;
                List<string> level;
                string state;
                var currenti = this;

                builder = new StringBuilder();
                level = new List<string>();
                // On the leaf, the index is inserted first and the name is inserted before it, so
                // the index ends up after the name. On owners, the order is reversed.
                if (currenti.bIndexed)
                    builder = builder.Insert(0, "[" + currenti.MyIndex + "]");

                builder = builder.Insert(0, @"n" + currenti.sPropertyName + currenti.sElement.ScreenMappingTypeString );
                currenti = currenti.Owner;

                while (currenti != null)
                {
                    // Only the leaf text is still in the builder on the first pass, because it is
                    // cleared after each level. The delimiter therefore separates just the leaf
                    // from its direct owner, and only when that owner has a property name.
                    if (currenti.sPropertyName != null && builder.Length > 0 && builder[0] != '/')
                    {
                        builder = builder.Insert(0, PATH_DELIM);
                    }

                    builder = builder.Insert(0, @"n" + currenti.sPropertyName + currenti.sPropertyType);

                    if (currenti.bIndexed == true)
                    {
                        if (currenti.Owner != null && currenti.Owner.bIndexed == true)
                        {
                            // An indexed level whose own owner is also indexed throws. The leaf's
                            // index is not checked against its owner.
                            throw new Exception("Indexed inside indexed is not supported.");
                        }

                        builder = builder.Insert(0, "[" + currenti.MyIndex + "]");
                    }

                    level.Add(builder.ToString());
                    builder.Clear();
                    currenti = currenti.Owner;
                }

                // Non-empty only when the leaf has no owner. In that case the leaf's own segment
                // is the whole path.
                if (builder.Length > 0)
                    level.Add(builder.ToString());

                level.Reverse();
                state = string.Join("", level);

                return state;
            }
        }
        /// <summary>
        /// The key events and state are recorded under: the hash of PathString.
        /// </summary>
        public int HashCode => PathString.GetHashCode();
        /// <summary>
        /// The parent type name for Create, the child type name for CreateIndexed, and null for a
        /// root.
        /// </summary>
        public string PathPropertyTypeString => sPropertyType;
        public string PathInstanceTypeString => sElement.GetType().Name;

        #region Path API
        /// <summary>
        /// Returns true if the view element hierachy provides no screen state in its UIPath
        /// This method should be used by all presentation layer implementors to control 
        /// whether any operation (event or otherwise) per element should be executed, ignored etc.
        /// </summary>
        public bool IgnoreEvents
        {
            // True only if every level up to the top has its ignore flag set. The first level
            // without the flag ends the walk with false.
            get
            {
                var currenti = this;

                while (currenti != null)
                {
                    if (currenti.ignoreEvents == false)
                    {
                        return false;
                    }
                    currenti = currenti.Owner;
                }
                return true;
            }
        }

        public override string ToString()
        {
            return PathString;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Private so that paths can only be built by the factories below.
        /// </summary>
        private UIPath() { }

        #region Static constructors
        /// <summary>
        /// A root has no property name, type or index. When it is an ancestor its segment is just
        /// "n", and it never gets a delimiter after it.
        /// </summary>
        public static UIPath CreateRoot(VElement rootElement)
        {
            var path = new UIPath();
            path.sElement = rootElement;
            
            return path;

        }

        /// <summary>
        /// The name comes from the reflected property and the type from the parent's runtime class
        /// name.
        /// </summary>
        public static UIPath Create(VElement element, VElement parent, PropertyInfo parentProperty)
        {
            var path = new UIPath();
            path.sElement = element;
            path.sPropertyName = parentProperty.Name;
            path.sPropertyType = parent.GetType().Name;
            return path;
        }

        /// <summary>
        /// The child type name is taken from whichever of the four dynamic containers the parent
        /// is. Any other parent throws before anything else is set.
        /// </summary>
        public static UIPath CreateIndexed<TParent>(TParent parentElement, int index, Type indexedType) where TParent : VElement
        {
            var path = new UIPath();

            path.MyIndex = index;
            path.bIndexed = true;
            if (parentElement is VDynamicList<VElement> d)
                path.sPropertyType = d.ChildrenType.Name;
            else if (parentElement is VDynamicDoubleList<VElement, VElement> d3)
                path.sPropertyType = d3.ChildrenType.Name;
            else if (parentElement is VDynamicFramelessList<VElement> d4)
                path.sPropertyType = d4.ChildrenType.Name;
            else if (parentElement is VDynamicLayout<VElement> d2)
                path.sPropertyType = d2.ChildrenType.Name;
            else
                throw new Exception("not keso ani toto funguje");

            // The first matching case supplies the list's ScreenMappingName as this level's name.
            // The default case reads the same member from the base element.
            switch ((VElement)parentElement)
            {
                case VDynamicList<VElement> dl:
                    path.sPropertyName = dl.ScreenMappingName;
                    break;

                case VDynamicDoubleList<VElement, VElement> dl:
                    path.sPropertyName = dl.ScreenMappingName;
                    break;

                case VDynamicFramelessList<VElement> dl:
                    path.sPropertyName = dl.ScreenMappingName;
                    break;

                case VDynamicLayout<VElement> dl:
                    path.sPropertyName = dl.ScreenMappingName;
                    break;

                default:
                    path.sPropertyName = parentElement.ScreenMappingName;
                    break;
            }

            // A missing name is only logged. The path is still built, and its segment then holds
            // just "n" and the type.
            if (string.IsNullOrEmpty(path.sPropertyName))
            {
                AppConfig.Logger?.Debug($"ERR: UiPath.CreateIndexed {parentElement}");
            }
            // The path's element is a fresh instance made by name, not the child itself. For an
            // abstract child type, the parent must be a VDynamicFramelessList, whose mapping name
            // is then used as the type name.
            path.sElement = indexedType.IsAbstract ? (VElement)TypeFactory.GetNewInstance((parentElement as VDynamicFramelessList<VElement>).ScreenMappingName) : (VElement)TypeFactory.GetNewInstance(indexedType.Name);

            return path;
        }
        
        #endregion

        #endregion

        /// <summary>
        /// If this value is changed also update all ViewBackends 
        /// Encapsulated String Based path delimiter character
        /// </summary>
        public const string PATH_DELIM = @"/";

        #region Propety shortcuts
        /// <summary>
        /// Null when the element or its parent is missing. That null is what ends the upward walks
        /// in PathString and IgnoreEvents.
        /// </summary>
        private UIPath Owner => sElement?.Parent?.UIPath;
        #endregion
    }
}
