using System.Collections.Generic;
using TorriTia.Xpath.Expr;
using TorriTia.Xpath.Parser;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser.Ast
{
    /// <summary>
    /// Abstract base class for all nodes in Parse Tree.
    /// </summary>
    public abstract class ASTNode {
        /** Indent level for printing. */
        internal int indent;

        /**
        * Returns list of child nodes for this node.
        *
        * @return child nodes
        */
        public abstract List<object> GetChildren();

        /**
        * Builds XPathExpression from ASTNode and its descendants.
        *
        * @return expression built from parse tree.
        */
        public abstract XPathExpression Build();

        /// <summary>
        /// Indentation depends on the internal indent field, which subclasses and other code in
        /// this assembly can change between prints.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrintIndented(string s) {
            System.Console.WriteLine(new string(' ', indent * 2) + s);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Print() {
            PrintIndented(GetType().Name);
            indent++;
            foreach (object o in GetChildren()) {
                Print(o);
            }
            indent--;
        }

        /// <summary>
        /// Virtual, so subclasses can change how a single child object is printed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Print(object o) {
            ASTNode node = o as ASTNode;
            if (node != null) {
                node.indent = indent;
                node.Print();
            } else {
                PrintIndented(o == null ? "null" : o.ToString());
            }
        }
    }
}
