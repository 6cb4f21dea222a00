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

        private bool containsRepeatFunc;

        /// <summary>
        /// Computed on first read and cached for later reads.
        /// </summary>
        public bool ContainsRepeatFunc {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                if (!repeatFuncEvaluated) {
                    // Assigning through the private setter also marks the result as computed, so
                    // the search runs once; a null expression counts as having none.
                    ContainsRepeatFunc = expr != null && HasRepeatFunc(expr);
                }
                return repeatFuncEvaluated && containsRepeatFunc;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set {
                containsRepeatFunc = value;
                repeatFuncEvaluated = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathConditional(string xpath)  {
            this.xpath_string = xpath;
            // Parsing happens here, so text the lexer or parser rejects throws its XPathException
            // subtype out of the constructor.
            this.expr = XPathParseTool.ParseXPath(xpath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathConditional(XPathExpression expr)  {
            this.expr = expr;
            // The text is the expression's ToString, and that is what ToString and WriteExternal
            // return.
            this.xpath_string = expr.ToString();
        }

        /// <summary>
        /// Leaves the expression and text null until ReadExternal sets them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathConditional()  {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object EvalRaw(FormInstance model, EvaluationContext evalContext) {
            // Passes the evaluation result through XPathExpression.UnpackValue.
            return XPathExpression.UnpackValue(expr.Eval(model, evalContext));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool Eval(FormInstance model, EvaluationContext evalContext) {
            return XPathExpression.ToBool(expr.Eval(model, evalContext));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string EvalReadable(FormInstance model, EvaluationContext evalContext) {
            return XPathExpression.ToStr(expr.Eval(model, evalContext));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual List<TreeReference> EvalNodeset(FormInstance model, EvaluationContext evalContext) {
            // Only a node-set result is accepted; any other result throws
            // XPathTypeMismatchException naming the source text.
            XPathNodeset ns = expr.Eval(model, evalContext) as XPathNodeset;
            if (ns == null) {
                throw new XPathTypeMismatchException("expression is not a node-set: " + xpath_string);
            }
            return ns.Nodes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual List<TreeReference> GetTriggersRecurse(TreeReference contextRef = null) {
            List<TreeReference> trigs = new List<TreeReference>();
            CollectTriggers(expr, trigs, contextRef);
            return trigs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectTriggers(XPathExpression expr, List<TreeReference> trigs, TreeReference contextRef) {
            if (expr is XPathPathExpr) {
                XPathPathExpr path = (XPathPathExpr)expr;
                // A path that starts from a filter expression contributes no reference of its own;
                // only its step predicates are searched below.
                if (path.initContext != XPathPathExpr.INIT_CONTEXT_EXPR) {
                    TreeReference r = path.getRef();
                    // Absolute references are kept as they are; relative ones are contextualized
                    // against contextRef.Clone() when a context is given.
                    if (!r.IsAbsolute() && contextRef != null) {
                        r = r.Contextualize(contextRef.Clone());
                    }
                    // Duplicates are dropped and the first appearance keeps its place, so "/data/x
                    // + /data/x" yields one entry.
                    if (r != null && !trigs.Contains(r)) {
                        trigs.Add(r);
                    }
                }
                // Predicates are searched too, so "a[b = 1]" yields the references for a and for
                // b.
                foreach (XPathStep step in path.steps) {
                    foreach (XPathExpression p in step.predicates) {
                        CollectTriggers(p, trigs, contextRef);
                    }
                }
            } else if (expr is XPathBinaryOpExpr) {
                CollectTriggers(((XPathBinaryOpExpr)expr).a, trigs, contextRef);
                CollectTriggers(((XPathBinaryOpExpr)expr).b, trigs, contextRef);
            } else if (expr is XPathNumNegExpr) {
                CollectTriggers(((XPathNumNegExpr)expr).a, trigs, contextRef);
            } else if (expr is XPathFilterExpr) {
                CollectTriggers(((XPathFilterExpr)expr).x, trigs, contextRef);
            } else if (expr is XPathFuncExpr && ((XPathFuncExpr)expr).Args != null) {
                foreach (XPathExpression a in ((XPathFuncExpr)expr).Args) {
                    CollectTriggers(a, trigs, contextRef);
                }
            }
        }

        /// <summary>
        /// Searches only function arguments and both sides of binary operators; any other
        /// expression counts as having no repeat function.
        /// </summary>
        private static bool HasRepeatFunc(XPathExpression e) {
            if (e is XPathFuncExpr) {
                XPathFuncExpr f = (XPathFuncExpr)e;
                if (f.IsRepeatFunc) return true;
                // A call with null Args is read as having none.
                foreach (XPathExpression a in f.Args ?? new XPathExpression[0]) {
                    if (HasRepeatFunc(a)) return true;
                }
                return false;
            }
            if (e is XPathBinaryOpExpr) {
                return HasRepeatFunc(((XPathBinaryOpExpr)e).a) || HasRepeatFunc(((XPathBinaryOpExpr)e).b);
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object o) {
            XPathConditional other = o as XPathConditional;
            // Two conditionals are equal when their parsed expressions are equal, or when both
            // have none.
            return other != null && (expr == null ? other.expr == null : expr.Equals(other.expr));
        }

        public override int GetHashCode() {
            return xpath_string == null ? 0 : xpath_string.GetHashCode();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
            xpath_string = ExtUtil.ReadString(dataIn);
            // Rebuilds the expression from the text, the only thing WriteExternal stores.
            expr = XPathParseTool.ParseXPath(xpath_string);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void WriteExternal(BinaryWriter dataOut) {
            ExtUtil.WriteString(dataOut, xpath_string);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() {
            return xpath_string;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual List<object> Pivot(FormInstance model, EvaluationContext evalContext) {
            List<object> pivots = new List<object>();
            // When the expression records no pivots, the single result becomes the only entry, so
            // the returned list is never empty.
            object result = expr.Pivot(model, evalContext, pivots, null);
            if (pivots.Count == 0) {
                pivots.Add(result);
            }
            return pivots;
        }
    }
}
