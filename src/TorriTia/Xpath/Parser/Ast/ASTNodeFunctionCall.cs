/*
 * Builds an XPathFuncExpr from the function's name, wrapped as an XPathQName, and its built
 * argument expressions.
 */
using System.Collections.Generic;
using TorriTia.Xpath.Expr;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser.Ast
{
    /// <summary>
    /// A function name and its arguments, each an ASTNodeAbstractExpr.
    /// </summary>
    public class ASTNodeFunctionCall : ASTNode {
        public string name;
        public List<object> args;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ASTNodeFunctionCall(string name, List<object> args) {
            this.name = name;
            this.args = args;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<object> GetChildren() {
            // Returns the same list, so a parser pass that rewrites the children also rewrites
            // args.
            return args;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override XPathExpression Build() {
            XPathExpression[] xargs = new XPathExpression[args.Count];
            // Arguments keep their order, so args[i] becomes xargs[i]. Each one must already be an
            // ASTNode.
            for (int i = 0; i < xargs.Length; i++) {
                xargs[i] = ((ASTNode)args[i]).Build();
            }
            return new XPathFuncExpr(new XPathQName(name), xargs);
        }
    }
}
