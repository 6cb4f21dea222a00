using System.Collections.Generic;
using TorriTia.Xpath.Expr;
using TorriTia.Xpath.Parser.Ast;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser
{
    /// <summary>
    /// Every member is static, so the parser keeps no state between calls.
    /// </summary>
    public class Parser
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XPathExpression Parse(List<object> tokens) {
            ASTNode tree = BuildParseTree(tokens);
            return tree.Build();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ASTNode BuildParseTree(List<object> tokens) {
            Cursor c = new Cursor(tokens);
            XPathExpression e = c.ParseExpr();
            if (!c.AtEnd) {
                throw new XPathSyntaxException("unexpected " + c.Peek() + " after expression");
            }
            ASTNodeAbstractExpr root = new ASTNodeAbstractExpr(e);
            VerifyBaseExpr(root);
            return root;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseFuncCalls(ASTNode n) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseParens(ASTNode n) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseFuncArgs(ASTNodeAbstractExpr node,int degree) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParsePredicates(ASTNode n) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseOperators(ASTNode n) {
        }

        /// <summary>
        /// The factory argument decides what node type each balanced group becomes.
        /// ParenNodeFactory and BracketNodeFactory are the two shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseBalanced(ASTNode n,SubNodeFactory convert,int leftArg,int rightArg) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseBinaryOp(ASTNode n,int[] convert,int numConvs) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseUnaryOp(ASTNode n,int convert) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParsePathExpr(ASTNode n) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsTerminal(ASTNodeAbstractExpr n) {
            // A single value token: a number, a string, a variable or a name.
            if (n.content.Count != 1 || !(n.content[0] is Token)) {
                return false;
            }
            int type = ((Token)n.content[0]).type;
            return type == Token.Num || type == Token.Str || type == Token.Var || type == Token.Qname;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ASTNodePathStep ParseStep(ASTNodeAbstractExpr n) {
            Cursor c = new Cursor(n.content);
            ASTNodePathStep step = new ASTNodePathStep(c.ParseStepTokens());
            if (!c.AtEnd) {
                throw new XPathSyntaxException("unexpected " + c.Peek() + " in path step");
            }
            return step;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ASTNodeFilterExpr ParseFilterExpr(ASTNodeAbstractExpr n) {
            Cursor c = new Cursor(n.content);
            XPathExpression primary = c.ParsePrimary();
            XPathFilterExpr filter = new XPathFilterExpr(primary, c.ParsePredicates().ToArray());
            if (!c.AtEnd) {
                throw new XPathSyntaxException("unexpected " + c.Peek() + " in filter expression");
            }
            return new ASTNodeFilterExpr(filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void VerifyBaseExpr(ASTNode node) {
            if (node.Build() == null) {
                throw new XPathSyntaxException("empty expression");
            }
        }

        /// <summary>
        /// Takes an untyped list, so the element at i has to be converted to int by this helper.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int VectInt(List<object> v,int i)  {
            return (int)v[i];
        }

        /// <summary>
        /// Reads the token list by recursive descent, one method per XPath precedence level.
        /// </summary>
        private sealed class Cursor {
            private readonly List<object> tokens;
            private int pos;

            public Cursor(List<object> tokens) {
                this.tokens = tokens;
            }

            public bool AtEnd {
                get { return pos >= tokens.Count; }
            }

            public Token Peek(int ahead = 0) {
                return pos + ahead < tokens.Count ? (Token)tokens[pos + ahead] : null;
            }

            private bool Is(int type, int ahead = 0) {
                Token t = Peek(ahead);
                return t != null && t.type == type;
            }

            private Token Next() {
                if (AtEnd) throw new XPathSyntaxException("unexpected end of expression");
                return (Token)tokens[pos++];
            }

            private void Expect(int type) {
                Token t = Next();
                if (t.type != type) throw new XPathSyntaxException("unexpected " + t);
            }

            public XPathExpression ParseExpr() {
                XPathExpression e = ParseAnd();
                while (Is(Token.Or)) { Next(); e = new XPathBoolExpr(XPathBoolExpr.OR, e, ParseAnd()); }
                return e;
            }

            private XPathExpression ParseAnd() {
                XPathExpression e = ParseEq();
                while (Is(Token.And)) { Next(); e = new XPathBoolExpr(XPathBoolExpr.AND, e, ParseEq()); }
                return e;
            }

            private XPathExpression ParseEq() {
                XPathExpression e = ParseRel();
                while (Is(Token.Eq) || Is(Token.Neq)) {
                    bool eq = Next().type == Token.Eq;
                    e = new XPathEqExpr(eq, e, ParseRel());
                }
                return e;
            }

            private XPathExpression ParseRel() {
                XPathExpression e = ParseAdd();
                while (Is(Token.Lt) || Is(Token.Gt) || Is(Token.Lte) || Is(Token.Gte)) {
                    int t = Next().type;
                    int op = t == Token.Lt ? XPathCmpExpr.LT : t == Token.Gt ? XPathCmpExpr.GT : t == Token.Lte ? XPathCmpExpr.LTE : XPathCmpExpr.GTE;
                    e = new XPathCmpExpr(op, e, ParseAdd());
                }
                return e;
            }

            private XPathExpression ParseAdd() {
                XPathExpression e = ParseMul();
                while (Is(Token.Plus) || Is(Token.Minus)) {
                    int op = Next().type == Token.Plus ? XPathArithExpr.ADD : XPathArithExpr.SUBTRACT;
                    e = new XPathArithExpr(op, e, ParseMul());
                }
                return e;
            }

            private XPathExpression ParseMul() {
                XPathExpression e = ParseUnary();
                while (Is(Token.Mult) || Is(Token.Div) || Is(Token.Mod)) {
                    int t = Next().type;
                    int op = t == Token.Mult ? XPathArithExpr.MULTIPLY : t == Token.Div ? XPathArithExpr.DIVIDE : XPathArithExpr.MODULO;
                    e = new XPathArithExpr(op, e, ParseUnary());
                }
                return e;
            }

            private XPathExpression ParseUnary() {
                if (Is(Token.Uminus) || Is(Token.Minus)) {
                    Next();
                    return new XPathNumNegExpr(ParseUnary());
                }
                XPathExpression e = ParsePath();
                while (Is(Token.Union)) { Next(); e = new XPathUnionExpr(e, ParsePath()); }
                return e;
            }

            private bool StartsFilterExpr() {
                Token t = Peek();
                if (t == null) return false;
                if (t.type == Token.Var || t.type == Token.Lparen || t.type == Token.Str || t.type == Token.Num) return true;
                return t.type == Token.Qname && Is(Token.Lparen, 1) && !IsNodeType((string)t.val);
            }

            private static bool IsNodeType(string name) {
                return name == "node" || name == "text";
            }

            private XPathExpression ParsePath() {
                if (StartsFilterExpr()) {
                    XPathExpression primary = ParsePrimary();
                    List<XPathExpression> preds = ParsePredicates();
                    XPathFilterExpr filter = new XPathFilterExpr(primary, preds.ToArray());
                    if (Is(Token.Slash) || Is(Token.DblSlash)) {
                        List<XPathStep> steps = new List<XPathStep>();
                        ParseRelativePath(steps, true);
                        return new XPathPathExpr(filter, steps.ToArray());
                    }
                    return preds.Count == 0 ? primary : filter;
                }
                if (Is(Token.Slash) || Is(Token.DblSlash)) {
                    List<XPathStep> steps = new List<XPathStep>();
                    bool bare = Is(Token.Slash) && !StartsStep(1);
                    if (bare) {
                        Next();
                    } else {
                        ParseRelativePath(steps, true);
                    }
                    return new XPathPathExpr(XPathPathExpr.INIT_CONTEXT_ROOT, steps.ToArray());
                }
                List<XPathStep> rel = new List<XPathStep>();
                ParseRelativePath(rel, false);
                return new XPathPathExpr(XPathPathExpr.INIT_CONTEXT_RELATIVE, rel.ToArray());
            }

            private bool StartsStep(int ahead) {
                Token t = Peek(ahead);
                if (t == null) return false;
                return t.type == Token.Qname || t.type == Token.Wildcard || t.type == Token.Nswildcard || t.type == Token.At
                    || t.type == Token.Dot || t.type == Token.DblDot;
            }

            private void ParseRelativePath(List<XPathStep> steps, bool leadingSeparator) {
                if (!leadingSeparator) {
                    steps.Add(ParseStepTokens());
                }
                while (Is(Token.Slash) || Is(Token.DblSlash)) {
                    if (Next().type == Token.DblSlash) {
                        steps.Add(new XPathStep(XPathStep.AXIS_DESCENDANT_OR_SELF, null));
                    }
                    steps.Add(ParseStepTokens());
                }
            }

            public XPathStep ParseStepTokens() {
                Token t = Next();
                XPathStep step;
                switch (t.type) {
                    case Token.Dot:
                        return new XPathStep(XPathStep.AXIS_SELF, null);
                    case Token.DblDot:
                        return new XPathStep(XPathStep.AXIS_PARENT, null);
                    case Token.At:
                        Token a = Next();
                        step = new XPathStep(XPathStep.AXIS_ATTRIBUTE, a.type == Token.Wildcard ? null : (string)a.val);
                        break;
                    case Token.Wildcard:
                        step = new XPathStep(XPathStep.AXIS_CHILD, null);
                        break;
                    case Token.Nswildcard:
                        step = new XPathStep(XPathStep.AXIS_CHILD, null);
                        break;
                    case Token.Qname:
                        string name = (string)t.val;
                        if (Is(Token.DblColon)) {
                            Next();
                            Token n = Next();
                            string test = n.type == Token.Wildcard ? null : (string)n.val;
                            int axis = name == "attribute" ? XPathStep.AXIS_ATTRIBUTE : name == "self" ? XPathStep.AXIS_SELF
                                : name == "parent" ? XPathStep.AXIS_PARENT : name == "descendant-or-self" ? XPathStep.AXIS_DESCENDANT_OR_SELF
                                : XPathStep.AXIS_CHILD;
                            step = new XPathStep(axis, test);
                        } else if (IsNodeType(name) && Is(Token.Lparen)) {
                            Next();
                            Expect(Token.Rparen);
                            step = new XPathStep(XPathStep.AXIS_CHILD, null);
                        } else {
                            step = new XPathStep(XPathStep.AXIS_CHILD, name);
                        }
                        break;
                    default:
                        throw new XPathSyntaxException("unexpected " + t + " in path");
                }
                step.predicates = ParsePredicates().ToArray();
                return step;
            }

            public List<XPathExpression> ParsePredicates() {
                List<XPathExpression> preds = new List<XPathExpression>();
                while (Is(Token.Lbrack)) {
                    Next();
                    preds.Add(ParseExpr());
                    Expect(Token.Rbrack);
                }
                return preds;
            }

            public XPathExpression ParsePrimary() {
                Token t = Next();
                switch (t.type) {
                    case Token.Var:
                        return new XPathVariableReference((string)t.val);
                    case Token.Str:
                        return new XPathStringLiteral((string)t.val);
                    case Token.Num:
                        return new XPathNumericLiteral((double)t.val);
                    case Token.Lparen:
                        XPathExpression e = ParseExpr();
                        Expect(Token.Rparen);
                        return e;
                    default:
                        Expect(Token.Lparen);
                        List<XPathExpression> args = new List<XPathExpression>();
                        if (!Is(Token.Rparen)) {
                            args.Add(ParseExpr());
                            while (Is(Token.Comma)) { Next(); args.Add(ParseExpr()); }
                        }
                        Expect(Token.Rparen);
                        return new XPathFuncExpr(new XPathQName((string)t.val), args.ToArray());
                }
            }
        }

        private sealed class ParenNodeFactory : SubNodeFactory {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public ParenNodeFactory() {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override ASTNode NewNode(ASTNodeAbstractExpr node) {
                // The tokens between the parentheses, as one expression.
                return BuildParseTree(node.content);
            }
        }

        private sealed class BracketNodeFactory : SubNodeFactory {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public BracketNodeFactory() {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override ASTNode NewNode(ASTNodeAbstractExpr node) {
                // The tokens between the brackets: a predicate, itself one expression.
                return BuildParseTree(node.content);
            }
        }

        /// <summary>
        /// Private and nested, with a protected constructor, so only classes declared inside Parser
        /// can derive from it.
        /// </summary>
        private abstract class SubNodeFactory {
            public abstract ASTNode NewNode(ASTNodeAbstractExpr node);

            [MethodImpl(MethodImplOptions.NoInlining)]
            protected SubNodeFactory() {
            }
        }
    }
}
