/*
 * Holds the bracketed expression, whose Build result is used unchanged as the predicate by the
 * filter or step that owns it.
 */
using System.Collections.Generic;
using TorriTia.Xpath.Expr;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser.Ast
{
    /// <summary>
    /// The expression between a pair of brackets.
    /// </summary>
    public class ASTNodePredicate : ASTNode {
        public ASTNodeAbstractExpr expr;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ASTNodePredicate(ASTNodeAbstractExpr expr) {
            this.expr = expr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<object> GetChildren() {
            // The single child lets the parser's passes reach and reduce the inner expression.
            return new List<object> { expr };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override XPathExpression Build() {
            return expr.Build();
        }
    }
}
