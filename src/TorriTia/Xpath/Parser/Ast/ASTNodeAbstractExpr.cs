using System.Collections.Generic;
using TorriTia.Xpath.Expr;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser.Ast
{
    /// <summary>
    /// A stretch of the expression: its tokens and the nodes the parser's passes have made of
    /// them. Once parsed it holds one node, the expression it stands for.
    /// </summary>
    public class ASTNodeAbstractExpr : ASTNode {
        public List<object> content = new List<object>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<object> GetChildren() {
            return content;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override XPathExpression Build() {
            if (content.Count != 1 || !(content[0] is ASTNode)) {
                throw new XPathSyntaxException("expression not parsed");
            }
            return ((ASTNode)content[0]).Build();
        }
    }
}
