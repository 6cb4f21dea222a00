/*
 * Turns a flat run of operands and operator tokens of one precedence level into a left-nested
 * expression tree. GetChildren rebuilds the interleaved sequence for the parser's passes, and
 * Build folds the operands from the left through Join.
 */
using System.Collections.Generic;
using TorriTia.Xpath.Expr;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser.Ast
{
    /// <summary>
    /// Operands joined by operators of one precedence level: ops[i] (a token type) joins
    /// exprs[i + 1] to all before it, from left to right.
    /// </summary>
    public class ASTNodeBinaryOp : ASTNode {
        public List<ASTNodeAbstractExpr> exprs = new List<ASTNodeAbstractExpr>();
        /// <summary>
        /// Holds one fewer entry than exprs once the node is complete.
        /// </summary>
        public List<int> ops = new List<int>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<object> GetChildren() {
            List<object> children = new List<object>();
            // For three operands this gives [e0, op0, e1, op1, e2], with each operator rebuilt as
            // a Token from its type code.
            for (int i = 0; i < exprs.Count; i++) {
                if (i > 0) {
                    children.Add(new Token(ops[i - 1]));
                }
                children.Add(exprs[i]);
            }
            return children;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override XPathExpression Build() {
            XPathExpression x = exprs[0].Build();
            // Folding from the left makes a - b - c become (a - b) - c rather than a - (b - c).
            for (int i = 0; i < ops.Count; i++) {
                x = Join(ops[i], x, exprs[i + 1].Build());
            }
            return x;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XPathExpression Join(int op, XPathExpression a, XPathExpression b) {
            switch (op) {
                case Token.Or: return new XPathBoolExpr(XPathBoolExpr.OR, a, b);
                case Token.And: return new XPathBoolExpr(XPathBoolExpr.AND, a, b);
                // Equality and inequality share XPathEqExpr, and the flag is true for =.
                case Token.Eq: return new XPathEqExpr(true, a, b);
                case Token.Neq: return new XPathEqExpr(false, a, b);
                case Token.Lt: return new XPathCmpExpr(XPathCmpExpr.LT, a, b);
                case Token.Gt: return new XPathCmpExpr(XPathCmpExpr.GT, a, b);
                case Token.Lte: return new XPathCmpExpr(XPathCmpExpr.LTE, a, b);
                case Token.Gte: return new XPathCmpExpr(XPathCmpExpr.GTE, a, b);
                case Token.Plus: return new XPathArithExpr(XPathArithExpr.ADD, a, b);
                case Token.Minus: return new XPathArithExpr(XPathArithExpr.SUBTRACT, a, b);
                case Token.Mult: return new XPathArithExpr(XPathArithExpr.MULTIPLY, a, b);
                case Token.Div: return new XPathArithExpr(XPathArithExpr.DIVIDE, a, b);
                case Token.Mod: return new XPathArithExpr(XPathArithExpr.MODULO, a, b);
                case Token.Union: return new XPathUnionExpr(a, b);
                // Operator tokens not listed above are reported as a syntax error.
                default: throw new XPathSyntaxException("unknown operator " + new Token(op));
            }
        }
    }
}
