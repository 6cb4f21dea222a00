/*
 * Builds an XPathPathExpr from the steps and a starting point: either an INIT_CONTEXT_ constant
 * or, for INIT_CONTEXT_EXPR, a filter expression.
 */
using System.Collections.Generic;
using TorriTia.Xpath.Expr;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser.Ast
{
    /// <summary>
    /// A location path: absolute, relative, or following a filter expression.
    /// </summary>
    public class ASTNodeLocPath : ASTNode {
        /** One of XPathPathExpr's INIT_CONTEXT_ constants. */
        public int initContext;
        /** The filter expression the path starts from, for INIT_CONTEXT_EXPR. */
        public ASTNodeFilterExpr filter;
        public List<ASTNodePathStep> steps = new List<ASTNodePathStep>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ASTNodeLocPath(int initContext) {
            this.initContext = initContext;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<object> GetChildren() {
            List<object> children = new List<object>();
            // The filter child exists only for paths that start from an expression.
            if (filter != null) {
                children.Add(filter);
            }
            children.AddRange(steps);
            return children;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override XPathExpression Build() {
            XPathStep[] xsteps = steps.ConvertAll(s => s.BuildStep()).ToArray();
            // The filter is built with BuildFilter, not Build, so the path always starts from an
            // XPathFilterExpr even when there are no predicates.
            if (initContext == XPathPathExpr.INIT_CONTEXT_EXPR) {
                return new XPathPathExpr(filter.BuildFilter(), xsteps);
            }
            return new XPathPathExpr(initContext, xsteps);
        }
    }
}
