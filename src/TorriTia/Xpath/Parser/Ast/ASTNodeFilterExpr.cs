/*
 * Turns a value token or a nested node, plus any bracketed predicates, into an expression. Build
 * returns the bare value when there are no predicates. BuildFilter always wraps the value in
 * XPathFilterExpr, which ASTNodeLocPath relies on.
 */
using System.Collections.Generic;
using TorriTia.Xpath.Expr;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser.Ast
{
    /// <summary>
    /// A value (a literal or variable token, a parenthesised expression or a function call) and
    /// the predicates that filter it.
    /// </summary>
    public class ASTNodeFilterExpr : ASTNode {
        /// <summary>
        /// Holds either a Token or an ASTNode. BuildValue tells them apart.
        /// </summary>
        public object x;
        public List<ASTNodePredicate> predicates = new List<ASTNodePredicate>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ASTNodeFilterExpr(object x) {
            this.x = x;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<object> GetChildren() {
            List<object> children = new List<object> { x };
            children.AddRange(predicates);
            return children;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathFilterExpr BuildFilter() {
            // Predicates are built and applied in their written order.
            return new XPathFilterExpr(BuildValue(), predicates.ConvertAll(p => p.Build()).ToArray());
        }

        /// <summary>
        /// Without predicates the value stands alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override XPathExpression Build() {
            return predicates.Count == 0 ? BuildValue() : BuildFilter();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XPathExpression BuildValue() {
            Token t = x as Token;
            if (t == null) {
                return ((ASTNode)x).Build();
            }
            // Any token type other than Num or Str is taken as a variable reference, and its val
            // is used as the name.
            switch (t.type) {
                case Token.Num: return new XPathNumericLiteral((double)t.val);
                case Token.Str: return new XPathStringLiteral((string)t.val);
                default: return new XPathVariableReference((string)t.val);
            }
        }
    }
}
