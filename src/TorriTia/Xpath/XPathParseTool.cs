/*
 * Turns XPath text into an expression: ParseXPath lexes the whole string and then parses the
 * tokens, letting XPathSyntaxException or XPathUnsupportedException escape on bad input. The class
 * also keeps a static list of the fully qualified names of the expression classes, filled once by
 * the static constructor.
 */
using System.Collections.Generic;
using TorriTia.Core;
using TorriTia.Core.Model;
using TorriTia.Xpath.Expr;
using TorriTia.Xpath.Parser;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath
{
    public class XPathParseTool
    {
        /** List of registered XPath expression classes. */
        public static string[] xpathClasses;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XPathExpression ParseXPath(string xpath) {
            // Lexing covers the whole string before parsing begins, so a bad character throws
            // before any parsing error could.
            return TorriTia.Xpath.Parser.Parser.Parse(Lexer.Lex(xpath));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathParseTool()  {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static XPathParseTool() {
            // Twelve names, all in the TorriTia.Xpath.Expr namespace.
            xpathClasses = new string[] {
                "TorriTia.Xpath.Expr.XPathArithExpr",
                "TorriTia.Xpath.Expr.XPathBoolExpr",
                "TorriTia.Xpath.Expr.XPathCmpExpr",
                "TorriTia.Xpath.Expr.XPathEqExpr",
                "TorriTia.Xpath.Expr.XPathFilterExpr",
                "TorriTia.Xpath.Expr.XPathFuncExpr",
                "TorriTia.Xpath.Expr.XPathNumericLiteral",
                "TorriTia.Xpath.Expr.XPathNumNegExpr",
                "TorriTia.Xpath.Expr.XPathPathExpr",
                "TorriTia.Xpath.Expr.XPathStringLiteral",
                "TorriTia.Xpath.Expr.XPathUnionExpr",
                "TorriTia.Xpath.Expr.XPathVariableReference"
            };
        }
    }
}
