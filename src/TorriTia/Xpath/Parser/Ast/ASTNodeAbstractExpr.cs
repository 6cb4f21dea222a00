using System.Collections.Generic;
using TorriTia.Xpath.Expr;

namespace TorriTia.Xpath.Parser.Ast
{
    /// <summary>
    /// A parse tree node for an expression: the expression built from its tokens.
    /// </summary>
    public class ASTNodeAbstractExpr : ASTNode
    {
        public List<object> content = new List<object>();

        internal XPathExpression expr;

        public ASTNodeAbstractExpr()
        {
        }

        public ASTNodeAbstractExpr(XPathExpression expr)
        {
            this.expr = expr;
            content.Add(expr);
        }

        public override List<object> GetChildren()
        {
            return content;
        }

        public override XPathExpression Build()
        {
            return expr;
        }
    }

    /// <summary>
    /// One step of a location path in the parse tree.
    /// </summary>
    public class ASTNodePathStep : ASTNode
    {
        internal XPathStep step;

        public ASTNodePathStep(XPathStep step)
        {
            this.step = step;
        }

        public override List<object> GetChildren()
        {
            return new List<object>(step.predicates);
        }

        public override XPathExpression Build()
        {
            return new XPathPathExpr(XPathPathExpr.INIT_CONTEXT_RELATIVE, new[] { step });
        }
    }

    /// <summary>
    /// A filter expression (a value with predicates) in the parse tree.
    /// </summary>
    public class ASTNodeFilterExpr : ASTNode
    {
        internal XPathFilterExpr filter;

        public ASTNodeFilterExpr(XPathFilterExpr filter)
        {
            this.filter = filter;
        }

        public override List<object> GetChildren()
        {
            return new List<object> { filter.x };
        }

        public override XPathExpression Build()
        {
            return filter;
        }
    }
}
