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
            return default(XPathExpression);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ASTNode BuildParseTree(List<object> tokens) {
            return default(ASTNode);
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
            return default(bool);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ASTNodePathStep ParseStep(ASTNodeAbstractExpr n) {
            return default(ASTNodePathStep);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ASTNodeFilterExpr ParseFilterExpr(ASTNodeAbstractExpr n) {
            return default(ASTNodeFilterExpr);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void VerifyBaseExpr(ASTNode node) {
        }

        /// <summary>
        /// Takes an untyped list, so the element at i has to be converted to int by this helper.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int VectInt(List<object> v,int i)  {
            return default(int);
        }

        private sealed class ParenNodeFactory : SubNodeFactory {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public ParenNodeFactory() {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override ASTNode NewNode(ASTNodeAbstractExpr node) {
                return null;
            }
        }

        private sealed class BracketNodeFactory : SubNodeFactory {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public BracketNodeFactory() {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override ASTNode NewNode(ASTNodeAbstractExpr node) {
                return null;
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
