using System.Collections.Generic;
using System.IO;
using TorriTia.Core;
using TorriTia.Core.Util;
using TorriTia.Core.Util.Externalizable;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Instance;
using TorriTia.Xpath.Expr;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath
{
    /// <summary>
    /// An IConditionExpr is a conditional expression that depends
    /// on the *current context*.  It is passed in a form
    /// instance, and an element within that form instance to
    /// use for a reference context.
    /// 
    /// Conditional expressions with context can be used for many
    /// things, such as calculated fields, and show-when
    /// constraints.
    /// </summary>
    public class XPathConditional {
        /** Internal
        * parsed representation of this conditional. */
        private XPathExpression expr;

        /** Internal expression string used
        * for serialization. */
        private string xpath_string;

        private bool repeatFuncEvaluated;

        /// <summary>
        /// The setter is private, so only this class assigns the value and every caller can only
        /// read it.
        /// </summary>
        public bool ContainsRepeatFunc {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return default(bool);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathConditional(string xpath)  {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathConditional(XPathExpression expr)  {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathConditional()  {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object EvalRaw(FormInstance model, EvaluationContext evalContext) {
            return default(object);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool Eval(FormInstance model, EvaluationContext evalContext) {
            return default(bool);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string EvalReadable(FormInstance model, EvaluationContext evalContext) {
            return default(string);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual List<TreeReference> EvalNodeset(FormInstance model, EvaluationContext evalContext) {
            return default(List<TreeReference>);
        }

        /// <summary>
        /// The null default is compiled into each caller's call site. Changing it only takes effect
        /// where callers are recompiled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual List<TreeReference> GetTriggersRecurse(TreeReference contextRef = null) {
            return default(List<TreeReference>);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectTriggers(XPathExpression expr, List<TreeReference> trigs, TreeReference contextRef) {
        }

        /// <summary>
        /// Overriding Equals changes how List.Contains, IndexOf and dictionary lookups treat
        /// XPathConditional instances.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object o) {
            return default(bool);
        }

        /// <summary>
        /// Read fields in the same order and with the same BinaryReader calls that WriteExternal
        /// writes them. The binary stream carries no field names to realign on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
        }

        /// <summary>
        /// Any change in what is written here has to be mirrored in ReadExternal, or data written
        /// earlier will be read into the wrong fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void WriteExternal(BinaryWriter dataOut) {
        }

        /// <summary>
        /// Debugger displays, string concatenation and interpolation all go through this override.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() {
            return default(string);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual List<object> Pivot(FormInstance model, EvaluationContext evalContext) {
            return default(List<object>);
        }
    }
}
