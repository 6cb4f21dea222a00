/*
 * Builds an XPathNumNegExpr around the operand's expression.
 */
using System.Collections.Generic;
using TorriTia.Xpath.Expr;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser.Ast
{
    /// <summary>
    /// A unary minus and the expression it negates.
    /// </summary>
    public class ASTNodeUnaryOp : ASTNode {
        public ASTNodeAbstractExpr expr;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ASTNodeUnaryOp(ASTNodeAbstractExpr expr) {
            this.expr = expr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<object> GetChildren() {
            return new List<object> { expr };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override XPathExpression Build() {
            // A double minus makes two nested negations, so --x negates twice.
            return new XPathNumNegExpr(expr.Build());
        }
    }
}
