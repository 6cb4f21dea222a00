using System.Collections.Generic;
using TorriTia.Xpath.Expr;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser.Ast
{
    /// <summary>
    /// One step of a location path: an axis, the name tested (null for any) and predicates.
    /// </summary>
    public class ASTNodePathStep : ASTNode {
        public int axis;
        public string name;
        public List<ASTNodePredicate> predicates = new List<ASTNodePredicate>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ASTNodePathStep(int axis, string name) {
            this.axis = axis;
            this.name = name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<object> GetChildren() {
            return new List<object>(predicates);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathStep BuildStep() {
            XPathStep step = new XPathStep(axis, name);
            step.predicates = predicates.ConvertAll(p => p.Build()).ToArray();
            return step;
        }

        /// <summary>
        /// A step on its own is the relative path of that step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override XPathExpression Build() {
            return new XPathPathExpr(XPathPathExpr.INIT_CONTEXT_RELATIVE, new[] { BuildStep() });
        }
    }
}
