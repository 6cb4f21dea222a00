/*
 * Turns the lexer's flat token list into an XPathExpression by rewriting a tree of
 * ASTNodeAbstractExpr stretches in successive passes. BuildParseTree puts every token into one
 * root stretch; each pass walks the tree recursively and replaces runs of content in place:
 * bracketed groups and predicates first, then function calls, then operators from loosest to
 * tightest, then path expressions from what remains, and last a check that every stretch holds
 * exactly one parsed node. Each pass relies on the shapes the earlier ones leave, so the order of
 * the calls carries the grammar. Parse then has the finished tree Build the expression. Syntax
 * errors surface as XPathSyntaxException and an unknown axis as XPathUnsupportedException.
 */
using System.Collections.Generic;
using TorriTia.Xpath.Expr;
using TorriTia.Xpath.Parser.Ast;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser
{
    public class Parser
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XPathExpression Parse(List<object> tokens) {
            ASTNode tree = BuildParseTree(tokens);
            // Build runs only on a tree that BuildParseTree has already checked; every malformed
            // input it detects has thrown by now.
            return tree.Build();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ASTNode BuildParseTree(List<object> tokens) {
            ASTNodeAbstractExpr root = new ASTNodeAbstractExpr();
            root.content.AddRange(tokens);
            // Parentheses come before brackets; a bracket pair inside parentheses stays in the
            // group and is replaced when the recursion reaches that group.
            ParseParens(root);
            ParsePredicates(root);
            // Function calls are found before operators so each argument is its own stretch by
            // then; otherwise "f(a, b + c)" would be split at '+' across the comma.
            ParseFuncCalls(root);
            ParseOperators(root);
            // Paths come after operators, so each one sees only what lies between operators.
            ParsePathExpr(root);
            VerifyBaseExpr(root);
            return root;
        }

        /// <summary>
        /// A name followed by a parenthesised group is a function call, unless the name is a node
        /// type test such as node() or text(). The group's parts between commas are its arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseFuncCalls(ASTNode n) {
            ASTNodeAbstractExpr x = n as ASTNodeAbstractExpr;
            if (x != null) {
                // i + 1 < Count leaves room for a group after the name. After a replacement the
                // list shrinks by one and the loop goes on with the next element.
                for (int i = 0; i + 1 < x.content.Count; i++) {
                    Token t = x.content[i] as Token;
                    ASTNodeAbstractExpr args = x.content[i + 1] as ASTNodeAbstractExpr;
                    // node and text followed by a group are left for ParseStep, which reads them
                    // as node tests.
                    if (t == null || t.type != Token.Qname || args == null || "node".Equals(t.val) || "text".Equals(t.val)) {
                        continue;
                    }
                    // An empty group has degree 0, and each comma adds one more: concat(a, b, c)
                    // has degree 3. "f(,)" gives degree 2 and then fails in ParseFuncArgs as an
                    // empty argument.
                    int degree = args.content.Count == 0 ? 0 : 1;
                    foreach (object o in args.content) {
                        if (o is Token && ((Token)o).type == Token.Comma) {
                            degree++;
                        }
                    }
                    // Has to run before the call node is built, because it replaces args.content
                    // with the argument stretches that ASTNodeFunctionCall then receives.
                    ParseFuncArgs(args, degree);
                    x.content[i] = new ASTNodeFunctionCall((string)t.val, args.content);
                    // Drops the group, which now lives inside the call node.
                    x.content.RemoveAt(i + 1);
                }
            }
            foreach (object o in n.GetChildren()) {
                if (o is ASTNode) {
                    ParseFuncCalls((ASTNode)o);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseParens(ASTNode n) {
            // Groups stay plain stretches, so in "(1 + 2) * 3" the group is a single operand when
            // '*' is split.
            ParseBalanced(n, new ParenNodeFactory(), Token.Lparen, Token.Rparen);
        }

        /// <summary>
        /// Splits the content of a function's parenthesised group at its commas into degree
        /// arguments, each an ASTNodeAbstractExpr, which become the group's content.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseFuncArgs(ASTNodeAbstractExpr node,int degree) {
            List<object> args = new List<object>(degree);
            ASTNodeAbstractExpr arg = new ASTNodeAbstractExpr();
            foreach (object o in node.content) {
                if (o is Token && ((Token)o).type == Token.Comma) {
                    args.Add(arg);
                    arg = new ASTNodeAbstractExpr();
                } else {
                    arg.content.Add(o);
                }
            }
            // The last argument has no trailing comma, so it is added after the loop; with degree
            // 0 the empty stretch is dropped and the call gets no arguments.
            if (degree > 0) {
                args.Add(arg);
            }
            foreach (ASTNodeAbstractExpr a in args) {
                // Catches "f(a,)", "f(,a)" and "f(a,,b)".
                if (a.content.Count == 0) {
                    throw new XPathSyntaxException("empty function argument");
                }
            }
            node.content = args;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParsePredicates(ASTNode n) {
            // Each bracket pair becomes an ASTNodePredicate that wraps its contents.
            ParseBalanced(n, new BracketNodeFactory(), Token.Lbrack, Token.Rbrack);
        }

        /// <summary>
        /// From the loosest binding to the tightest: or, and, equality, comparison, additive,
        /// multiplicative, unary minus, union.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseOperators(ASTNode n) {
            // Each call wraps a whole stretch at its operators before the tighter ones see the
            // parts: in "a or b and c" the Or pass gives [a] or [b and c], and the And pass then
            // splits only the second part, so and binds tighter.
            ParseBinaryOp(n, new int[] { Token.Or }, 1);
            ParseBinaryOp(n, new int[] { Token.And }, 1);
            ParseBinaryOp(n, new int[] { Token.Eq, Token.Neq }, 2);
            ParseBinaryOp(n, new int[] { Token.Lt, Token.Gt, Token.Lte, Token.Gte }, 4);
            ParseBinaryOp(n, new int[] { Token.Plus, Token.Minus }, 2);
            ParseBinaryOp(n, new int[] { Token.Mult, Token.Div, Token.Mod }, 3);
            // Unary minus comes before union, so for "-a | b" the Uminus pass wraps [a | b] whole
            // before the Union pass splits it.
            ParseUnaryOp(n, Token.Uminus);
            ParseBinaryOp(n, new int[] { Token.Union }, 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseBalanced(ASTNode n,SubNodeFactory convert,int leftArg,int rightArg) {
            ASTNodeAbstractExpr x = n as ASTNodeAbstractExpr;
            if (x != null) {
                for (int i = 0; i < x.content.Count; i++) {
                    Token t = x.content[i] as Token;
                    if (t == null) {
                        continue;
                    }
                    // A closing token reached outside any pair has no opener, so ")a(" fails here.
                    if (t.type == rightArg) {
                        throw new XPathSyntaxException("unbalanced " + t);
                    }
                    if (t.type != leftArg) {
                        continue;
                    }
                    // depth counts open pairs, so the scan stops at the closer that matches the
                    // opener at i.
                    int depth = 1;
                    int j = i + 1;
                    for (; j < x.content.Count; j++) {
                        Token u = x.content[j] as Token;
                        if (u != null && u.type == leftArg) {
                            depth++;
                        } else if (u != null && u.type == rightArg && --depth == 0) {
                            break;
                        }
                    }
                    // The string ended with the pair still open, as in "(a".
                    if (depth > 0) {
                        throw new XPathSyntaxException("unbalanced " + t);
                    }
                    ASTNodeAbstractExpr group = new ASTNodeAbstractExpr();
                    // For [(, a, (, b, ), )] at i = 0 the scan stops at j = 5. The group takes the
                    // four items at positions 1 to 4, RemoveRange drops positions 1 to 5 and the
                    // new node takes position 0. The inner pair stays in the group for the
                    // recursion below.
                    group.content.AddRange(x.content.GetRange(i + 1, j - i - 1));
                    x.content.RemoveRange(i + 1, j - i);
                    x.content[i] = convert.NewNode(group);
                }
            }
            // The recursion reaches the new groups, so nested pairs are replaced one level at a
            // time.
            foreach (object o in n.GetChildren()) {
                if (o is ASTNode) {
                    ParseBalanced((ASTNode)o, convert, leftArg, rightArg);
                }
            }
        }

        /// <summary>
        /// Splits each stretch at the operators whose token types are the first numConvs entries
        /// of convert, into one ASTNodeBinaryOp over the parts between them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseBinaryOp(ASTNode n,int[] convert,int numConvs) {
            ASTNodeAbstractExpr x = n as ASTNodeAbstractExpr;
            if (x != null) {
                ASTNodeBinaryOp op = new ASTNodeBinaryOp();
                ASTNodeAbstractExpr part = new ASTNodeAbstractExpr();
                foreach (object o in x.content) {
                    Token t = o as Token;
                    // Only the first numConvs entries of convert are searched.
                    if (t != null && System.Array.IndexOf(convert, t.type, 0, numConvs) >= 0) {
                        // All operators of one level in a stretch go into one node: "1 + 2 - 3"
                        // gives exprs [1], [2], [3] and ops [Plus, Minus].
                        op.exprs.Add(part);
                        op.ops.Add(t.type);
                        part = new ASTNodeAbstractExpr();
                    } else {
                        part.content.Add(o);
                    }
                }
                // A stretch with none of these operators is left as it was.
                if (op.ops.Count > 0) {
                    op.exprs.Add(part);
                    foreach (ASTNodeAbstractExpr e in op.exprs) {
                        // An operator at either end leaves an empty part: "1 +" and "+ 1" both
                        // throw here.
                        if (e.content.Count == 0) {
                            throw new XPathSyntaxException("missing operand of " + new Token(op.ops[0]));
                        }
                    }
                    x.content = new List<object> { op };
                }
            }
            foreach (object o in n.GetChildren()) {
                if (o is ASTNode) {
                    ParseBinaryOp((ASTNode)o, convert, numConvs);
                }
            }
        }

        /// <summary>
        /// A stretch that starts with the operator token of type convert is that operator applied
        /// to the rest.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseUnaryOp(ASTNode n,int convert) {
            ASTNodeAbstractExpr x = n as ASTNodeAbstractExpr;
            // Only a leading Uminus counts. The lexer makes '-' a Uminus only at the start or
            // after an operator, so in "1 * -2" the Mult pass leaves the stretch [Uminus, 2],
            // which is wrapped here.
            if (x != null && x.content.Count > 0 && x.content[0] is Token && ((Token)x.content[0]).type == convert) {
                if (x.content.Count == 1) {
                    // A lone "-" has no operand.
                    throw new XPathSyntaxException("missing operand of " + x.content[0]);
                }
                ASTNodeAbstractExpr operand = new ASTNodeAbstractExpr();
                operand.content.AddRange(x.content.GetRange(1, x.content.Count - 1));
                x.content = new List<object> { new ASTNodeUnaryOp(operand) };
            }
            foreach (object o in n.GetChildren()) {
                if (o is ASTNode) {
                    ParseUnaryOp((ASTNode)o, convert);
                }
            }
        }

        /// <summary>
        /// What is left between the operators is a path expression: steps, or a filter
        /// expression, joined by / and //.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParsePathExpr(ASTNode n) {
            // Children go first, so inner stretches are already paths or filters when this one is
            // split.
            foreach (object o in n.GetChildren()) {
                if (o is ASTNode) {
                    ParsePathExpr((ASTNode)o);
                }
            }
            ASTNodeAbstractExpr x = n as ASTNodeAbstractExpr;
            // An empty stretch is left for VerifyBaseExpr to report, and a stretch already holding
            // one node needs nothing more.
            if (x == null || x.content.Count == 0 || IsTerminal(x)) {
                return;
            }
            List<ASTNodeAbstractExpr> parts = new List<ASTNodeAbstractExpr>();
            List<int> seps = new List<int>();
            ASTNodeAbstractExpr part = new ASTNodeAbstractExpr();
            foreach (object o in x.content) {
                Token t = o as Token;
                if (t != null && (t.type == Token.Slash || t.type == Token.DblSlash)) {
                    parts.Add(part);
                    seps.Add(t.type);
                    part = new ASTNodeAbstractExpr();
                } else {
                    part.content.Add(o);
                }
            }
            // The final part is added after the loop, so there is always one more part than
            // separators.
            parts.Add(part);

            ASTNodeLocPath path;
            ASTNode result;
            // An empty first part means the text began with / or //, so the path starts at the
            // root.
            if (parts[0].content.Count == 0) {
                path = new ASTNodeLocPath(XPathPathExpr.INIT_CONTEXT_ROOT);
                if (parts.Count == 2 && seps[0] == Token.Slash && parts[1].content.Count == 0) {
                    // "/" alone: the root
                    x.content = new List<object> { path };
                    return;
                }
                result = path;
            } else {
                Token first = parts[0].content[0] as Token;
                // A first item that is not a token (a group, a function call or a predicate) or
                // that is a literal or variable starts a filter expression; ParseFilterExpr
                // rejects a predicate here.
                if (first == null || first.type == Token.Num || first.type == Token.Str || first.type == Token.Var) {
                    path = new ASTNodeLocPath(XPathPathExpr.INIT_CONTEXT_EXPR);
                    path.filter = ParseFilterExpr(parts[0]);
                    // With no further steps the filter alone stands for the stretch, so "$x[1]"
                    // becomes a filter and not a path.
                    result = parts.Count == 1 ? (ASTNode)path.filter : path;
                } else {
                    path = new ASTNodeLocPath(XPathPathExpr.INIT_CONTEXT_RELATIVE);
                    path.steps.Add(ParseStep(parts[0]));
                    result = path;
                }
            }
            for (int i = 1; i < parts.Count; i++) {
                // "a/" or "a//" ends with an empty part, and so does "//" alone.
                if (parts[i].content.Count == 0) {
                    throw new XPathSyntaxException("missing step after " + new Token(seps[i - 1]));
                }
                if (seps[i - 1] == Token.DblSlash) {
                    // '//' adds a descendant-or-self step with a null name before the next step:
                    // "a//b" gives the steps a, descendant-or-self, b, and "//b" gives a root path
                    // with descendant-or-self, b.
                    path.steps.Add(new ASTNodePathStep(XPathStep.AXIS_DESCENDANT_OR_SELF, null));
                }
                path.steps.Add(ParseStep(parts[i]));
            }
            x.content = new List<object> { result };
        }

        /// <summary>
        /// A stretch holding one node and nothing else is parsed: it stands for that node. A
        /// predicate stands for nothing on its own.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsTerminal(ASTNodeAbstractExpr n) {
            // ParsePathExpr uses it to skip finished stretches and VerifyBaseExpr uses it as the
            // final test.
            return n.content.Count == 1 && n.content[0] is ASTNode && !(n.content[0] is ASTNodePredicate);
        }

        /// <summary>
        /// One step: . or .., or an axis (@ or name::, child by default) with a node test, then
        /// its predicates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ASTNodePathStep ParseStep(ASTNodeAbstractExpr n) {
            List<object> c = n.content;
            Token t = c[0] as Token;
            // '.' and '..' take no node test or predicates, so ".[1]" is rejected.
            if (t != null && (t.type == Token.Dot || t.type == Token.DblDot)) {
                if (c.Count > 1) {
                    throw new XPathSyntaxException("unexpected " + c[1] + " after " + t);
                }
                return new ASTNodePathStep(t.type == Token.Dot ? XPathStep.AXIS_SELF : XPathStep.AXIS_PARENT, null);
            }
            int axis = XPathStep.AXIS_CHILD;
            int i = 0;
            if (t != null && t.type == Token.At) {
                axis = XPathStep.AXIS_ATTRIBUTE;
                i = 1;
            } else if (t != null && t.type == Token.Qname && c.Count > 1 && c[1] is Token && ((Token)c[1]).type == Token.DblColon) {
                switch ((string)t.val) {
                    case "child": axis = XPathStep.AXIS_CHILD; break;
                    case "attribute": axis = XPathStep.AXIS_ATTRIBUTE; break;
                    case "self": axis = XPathStep.AXIS_SELF; break;
                    case "parent": axis = XPathStep.AXIS_PARENT; break;
                    case "descendant-or-self": axis = XPathStep.AXIS_DESCENDANT_OR_SELF; break;
                    default: throw new XPathUnsupportedException("axis " + t.val);
                }
                i = 2;
            }
            // A node test must follow the axis: "@" or "child::" with nothing after it gives
            // "unexpected end".
            t = i < c.Count ? c[i] as Token : null;
            if (t == null || (t.type != Token.Qname && t.type != Token.Wildcard && t.type != Token.Nswildcard)) {
                throw new XPathSyntaxException("unexpected " + (i < c.Count ? c[i] : "end") + " in path step");
            }
            i++;
            // Only a Qname keeps its text; a wildcard or namespace wildcard test leaves the name
            // null.
            string name = t.type == Token.Qname ? (string)t.val : null;
            ASTNodeAbstractExpr parens = i < c.Count ? c[i] as ASTNodeAbstractExpr : null;
            if (parens != null && name != null && ("node".Equals(name) || "text".Equals(name))) {
                // node() or text(): any node
                if (parens.content.Count > 0) {
                    throw new XPathSyntaxException(name + "() takes no arguments");
                }
                name = null;
                i++;
            }
            ASTNodePathStep step = new ASTNodePathStep(axis, name);
            // Everything left has to be a predicate, kept in source order.
            for (; i < c.Count; i++) {
                ASTNodePredicate p = c[i] as ASTNodePredicate;
                if (p == null) {
                    throw new XPathSyntaxException("unexpected " + c[i] + " in path step");
                }
                step.predicates.Add(p);
            }
            return step;
        }

        /// <summary>
        /// A value (a number, string or variable, a parenthesised group or a function call) and
        /// its predicates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ASTNodeFilterExpr ParseFilterExpr(ASTNodeAbstractExpr n) {
            object first = n.content[0];
            Token t = first as Token;
            bool value = t != null && (t.type == Token.Num || t.type == Token.Str || t.type == Token.Var);
            // A value may be a literal, a variable, a parenthesised group or a call; anything
            // else, such as a leading predicate, is rejected.
            if (!(value || first is ASTNodeAbstractExpr || first is ASTNodeFunctionCall)) {
                throw new XPathSyntaxException("unexpected " + first);
            }
            ASTNodeFilterExpr filter = new ASTNodeFilterExpr(first);
            for (int i = 1; i < n.content.Count; i++) {
                ASTNodePredicate p = n.content[i] as ASTNodePredicate;
                if (p == null) {
                    throw new XPathSyntaxException("unexpected " + n.content[i] + " after " + first);
                }
                filter.predicates.Add(p);
            }
            return filter;
        }

        /// <summary>
        /// Every stretch left in the tree must hold exactly one parsed node: an empty one is an
        /// empty expression, group or predicate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void VerifyBaseExpr(ASTNode node) {
            // Runs after ParsePathExpr, when every well-formed stretch has been reduced to one
            // node, so any stretch still holding loose items or nothing fails here.
            ASTNodeAbstractExpr x = node as ASTNodeAbstractExpr;
            if (x != null && !IsTerminal(x)) {
                throw new XPathSyntaxException(x.content.Count == 0 ? "empty expression" : "unexpected " + x.content[0]);
            }
            foreach (object o in node.GetChildren()) {
                if (o is ASTNode) {
                    VerifyBaseExpr((ASTNode)o);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int VectInt(List<object> v,int i)  {
            // Unboxes element i; it throws InvalidCastException unless that element is a boxed
            // int.
            return (int)v[i];
        }

        private sealed class ParenNodeFactory : SubNodeFactory {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public ParenNodeFactory() {
            }

            /// <summary>
            /// A parenthesised group stays a stretch of its own, parsed as one expression or,
            /// after a function name, as the function's arguments.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override ASTNode NewNode(ASTNodeAbstractExpr node) {
                return node;
            }
        }

        private sealed class BracketNodeFactory : SubNodeFactory {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public BracketNodeFactory() {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override ASTNode NewNode(ASTNodeAbstractExpr node) {
                // Brackets become a predicate around the stretch, which IsTerminal and ParseStep
                // treat differently from a plain group.
                return new ASTNodePredicate(node);
            }
        }

        /// <summary>
        /// Lets ParseBalanced share one scan between groups and predicates; each subclass decides
        /// which node the inner stretch becomes.
        /// </summary>
        private abstract class SubNodeFactory {
            public abstract ASTNode NewNode(ASTNodeAbstractExpr node);

            [MethodImpl(MethodImplOptions.NoInlining)]
            protected SubNodeFactory() {
            }
        }
    }
}
