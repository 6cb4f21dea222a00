/*
 * Represents one XPath function call: a function name plus argument expressions, and the static
 * helper routines that individual functions are run through. Assigning arguments through the
 * constructor or the Args setter runs ProcessArgs, which replaces the first initialised path
 * argument with a literal reference. Eval first offers the call to VonceInterposer, then evaluates
 * every argument and dispatches on the name. The dispatch order is indexed-repeat, exported table
 * entries, pack, property, user-defined functions, and finally the shared function table.
 * ConditionNode is rebuilt on every Eval. The name and arguments are persisted through
 * WriteExternal and ReadExternal, which must keep the same field order.
 */
using TorriTia.Xpath.Expr.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using TorriTia.Core.Util.Externalizable;
using System.Linq;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Instance;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Utils;
using TorriTia.Xpath;
using System.Text;
using Synotec;
using Synotec.Common;

using NLog;
using System.Web;

#region XPathFuncExpr

namespace TorriTia.Xpath.Expr {
    /// <summary>
    /// An expression referencing one of the predefined XPath
    /// functions. See the XPath spec for more information.
    /// </summary>
    public partial class XPathFuncExpr : XPathExpression {
        /// <summary>
        /// The name of the function to reference. Used during
        /// eval to look up separate actions for each function.
        /// </summary>
        private string fnName;

        /// <summary>
        /// Expressions for the arguments to this function.
        /// </summary>
        private XPathExpression[] args;

        /// <summary>
        /// Name-keyed path expressions exposed through InnerArgs; neither Eval nor
        /// WriteExternal/ReadExternal touches it, so its contents are not persisted with the
        /// expression.
        /// </summary>
        private Dictionary<string, XPathPathExpr> innerArgs;

        /// <summary>
        /// Replaced by a fresh RowFormula at the start of every Eval, then filled with one child
        /// per evaluated argument; the child is null whenever that argument did not evaluate to a
        /// RowFormula.
        /// </summary>
        private RowFormula _ConditionNode;
        private RowFormula ConditionNode
        {
            get
            {
                return _ConditionNode;
            }
            set
            {
                _ConditionNode = value;
            }
        }

        /// <summary>
        /// Used as the lookup key for every dispatch in Eval, and by DatePortion as the date unit.
        /// Setting it does not re-run ProcessArgs.
        /// </summary>
        public String FnName {
            get {
                return fnName;
            }
            set {
                this.fnName = value;
            }
        }

        /// <summary>
        /// The setter runs ProcessArgs, which swaps in a new array, so the getter can return
        /// different objects than those just assigned.
        /// </summary>
        public XPathExpression[] Args {
            get {
                return args;
            }
            set {
                this.args = value;

                // Set
                this.ProcessArgs();
            }
        }

        public Dictionary<string, XPathPathExpr> InnerArgs {
            get {
                return innerArgs;
            }
            set {
                this.innerArgs = value;
            }
        }

        private bool _IsRepeatFunc;
        public Boolean IsRepeatFunc
        {
            get
            {
                return _IsRepeatFunc;
            }

            private set
            {
                this._IsRepeatFunc = value;
            }
        }

        private bool _IsRepeatFieldObservingFunc;
        public Boolean IsRepeatFieldObservingFunc
        {
            get
            {
                return _IsRepeatFieldObservingFunc;
            }

            private set
            {
                this._IsRepeatFieldObservingFunc = value;
            }
        }

        // Default constructor to handle serialisation
        public XPathFuncExpr()
        {
        }

        /// <summary>
        /// Only the local part of the qualified name is kept, so any prefix is dropped. args must
        /// not be null, because ProcessArgs reads its Length.
        /// </summary>
        public XPathFuncExpr(XPathQName id, XPathExpression[] args) {
            this.fnName = id.getLocalPart();
            this.args = args;

            // Set
            this.ProcessArgs();
        }

        /// <summary>
        /// Builds a replacement argument array in one pass. The first XPathPathExpr whose init flag
        /// is true becomes a literal holding its reference text, and noPredId then blocks any later
        /// conversion. A function-call argument met before such a path makes the method throw at
        /// once. For example, [path(init), g(x)] yields [literal, g(x)], while [g(x), path] throws
        /// on the first argument. All other arguments are copied as they are.
        /// </summary>
        private void ProcessArgs()
        {
            String noPredId = null;
            XPathExpression[] expressionArray = new XPathExpression[args.Length];
            bool foundFunctionWithPredicate = false;

            for (int i = 0; i < args.Length; i++)
            {
                // We're doing this check on the simple expression
                if (noPredId == null && args[i] is XPathPathExpr && ((XPathPathExpr)args[i]).init == true)
                {
                    // Marks this call as having had one path argument turned into a literal
                    // reference string.
                    turnIntoNestedNodeset = true;
                    // ToString(true) gives the text form of the path's reference; that text, not
                    // the path expression, is what the slot evaluates to from now on.
                    noPredId = ((XPathPathExpr)args[i]).getRef().ToString(true);
                    expressionArray[i] = new XPathLiteralExpr(noPredId);
                }

                else if (noPredId == null && args[i] is XPathFuncExpr)
                {
                    // i.e. one or more prediction function in-lined within the dependent function
                    foundFunctionWithPredicate = true;
                }

                else if (args[i] is XPathLiteralExpr)
                {
                    expressionArray[i] = args[i];
                }
                else
                {
                    expressionArray[i] = args[i];
                }

                if (foundFunctionWithPredicate == true)
                {
                    throw new XPathTypeMismatchException("Calculate pre-requesite functions not supported for nested statements");
                }
            }

            // The original path expression for the converted slot is discarded here. WriteExternal
            // therefore persists the literal, not the path.
            args = expressionArray;
        }

        /// <summary>
        /// Renders a once call as just its first argument, so once(x) prints as x and fails if
        /// there are no arguments. Every other function prints as name(a, b, ...) using each
        /// argument's own ToString.
        /// </summary>
        public override string ToString() {
            String sb;
            if ("once".Equals(fnName)) {
                sb = "";
                sb += args[0].ToString();
            } else {
                sb = "";
                sb += fnName;
                sb += '(';
                for (int i = 0; i < args.Length; ++i) {
                    if (i > 0) {
                        sb += ", ";
                    }
                    sb += args[i].ToString();
                }
                sb += ')';
            }
            return sb.ToString();
        }

        /// <summary>
        /// Two calls are equal when their names match and their argument arrays have the same
        /// length and pairwise-equal elements, with nulls equal only to nulls. A null args array
        /// equals only another null array.
        /// </summary>
        public override bool Equals(Object o) {
            if (this == o) {
                return true;
            }

            if (o is XPathFuncExpr) {

                XPathFuncExpr xpfe = (XPathFuncExpr)o;
                if ((fnName == null ? xpfe.fnName != null : !fnName.Equals(xpfe.fnName))) {
                    return false;
                }
                if (args == null) {
                    return xpfe.args == null;
                } else {
                    if (xpfe.args == null || args.Length != xpfe.args.Length) {
                        return false;
                    }
                    for (int i = 0; i < args.Length; ++i) {
                        if ((args[i] == null ? xpfe.args[i] != null : !args[i].Equals(xpfe.args[i]))) {
                            return false;
                        }
                    }
                    return true;
                }

            } else {
                return false;
            }
        }

        /// <summary>
        /// Reads in the same order WriteExternal writes: name first, then the expression list. args
        /// is assigned directly without running ProcessArgs, because the stored arguments were
        /// already processed before they were written.
        /// </summary>
        public override void ReadExternal(BinaryReader dataIn, PrototypeFactory pf) {
            fnName = ExtUtil.ReadString(dataIn);
            List<XPathExpression> expressions = (List<XPathExpression>)ExtUtil.Read(dataIn, new ExtWrapList(typeof(XPathExpression)), pf);
            args = new XPathExpression[expressions.Count];
            int index = 0;
            foreach (Object o in expressions) {
                args[index] = (XPathExpression)o;
                index++;
            }
        }

        public override void WriteExternal(BinaryWriter dataOut) {
            ExtUtil.WriteString(dataOut, fnName);
            // Only the name and the processed arguments are written. innerArgs, ConditionNode and
            // the repeat flags are not stored.
            ExtUtil.Write(dataOut, new ExtWrapList((new List<XPathExpression>(args))));
        }

        // MAIN ENTRY POINT
        public override Object Eval(FormInstance model, EvaluationContext evalContext) {

            // The logger comes from the parse options of the context, so every failure logged here
            // goes through that context's logger.
            Logger _log = evalContext.parseOptions.Logger;

            ConditionNode = new RowFormula();

            // Runs before any argument is evaluated. When Item1 is true, Item2 is returned as the
            // result and the rest of Eval is skipped.
            var vonce = VonceInterposer(evalContext);
            if (vonce.Item1) return vonce.Item2;

            object[] argVals = new Object[args.Length];
            try {
                for (int i = 0; i < argVals.Length; ++i) {
                    // Despite its name, this flag is false only for boolean-from-string. In that
                    // case arguments use the caller's context and null results stay null. For
                    // every other function except invalidate-at-context, coalesce and once,
                    // arguments are evaluated in an unnamed repeat context.
                    bool noEvalPathExprs = !"boolean-from-string".Equals(fnName);
                    var tmpEc = noEvalPathExprs ? "invalidate-at-context".Equals(fnName) || "coalesce".Equals(fnName) || "once".Equals(fnName)
                        ? evalContext
                        : evalContext.asUnnamedRepeatContext()
                        : evalContext;

                    if (args[i] is XPathPathExpr) {
                        XPathPathExpr path = (XPathPathExpr)args[i];
                        // The flag is set on the shared argument object itself, so it stays set
                        // after this call returns.
                        if ("unpack".Equals(fnName)) {
                            path.unpackIsPredicateMode = true;
                        }
                    }

                    object tmpArg = args[i].Eval(model, tmpEc);
			        if (tmpArg == null) {
				        // A null argument becomes NaN for sqrt and an empty string for every other
				        // function except boolean-from-string, which receives the null unchanged.
				        argVals[i] = noEvalPathExprs ? ("sqrt".Equals(fnName) ? (object) Double.NaN : (object) "") : tmpArg;
			        } else {
				        argVals[i] = tmpArg;
                    }
                    ConditionNode.Children.Add(tmpArg as RowFormula);
                }

                // Casts the first argument expression itself, not its value, to a handler and
                // hands it all evaluated argument values.
                if ("indexed-repeat".Equals(fnName)) {
                    return ((IFunctionHandler) args[0]).Eval(argVals, evalContext);
                }

                // Functions whose exported entry is "1" are dispatched here with the original
                // context. This means they are handled before the pack, property and user-defined
                // checks.
                if ("1".Equals(XpathFunctionTable.getInstance().exported[fnName])) {
                    return ((IFunctionHandler) XpathFunctionTable.getInstance()[fnName]).Eval(argVals, evalContext);         
                }

                // pack always yields an empty string, but only after all of its arguments have
                // been evaluated.
                if ("pack".Equals(fnName)) {
                    return "";
                }

                if ("property".Equals(fnName)) {
                    return evalContext.getProperty((String)argVals[0]);
                }

            } catch (Exception e) {
                _log.Error(e, "Error evaluating function [{0}], {1}", fnName, e.Message);
                throw;
            }

            // A user-defined function takes precedence over a table entry of the same name, but
            // not over an exported entry handled above.
            bool userFunction = evalContext.isUserDefined(fnName);

            if (userFunction) {
                return evalContext.call(fnName, argVals);
            }
        
            if (XpathFunctionTable.getInstance()[fnName] != null) {
                var handler = XpathFunctionTable.getInstance()[fnName];

                object ret;

                // External data readers get the original context and may return null. Ordinary
                // handlers get asContextRef(), and a null from them is turned into a type-mismatch
                // exception.
                if (handler is IExternalDataReader) {
                    return ((IExternalDataReader) handler).Eval(argVals, evalContext);
                }

                ret = ((IFunctionHandler) handler).Eval(argVals, evalContext.asContextRef());
                if (ret == null) {
                    throw new XPathTypeMismatchException("null return value");
                }
                return ret;

            }

            // Reached when the name is neither user-defined nor present in the function table.
            throw new XPathException("This insance of function " + fnName + " is used incorrectly or not implemented");
        }

        /// <summary>
        /// An empty string counts as null, so IsNull("") is true. Any other non-null value,
        /// including whitespace, is not null.
        /// </summary>
        public static bool IsNull(object o) {
            return o is String ? (String) o == "" : o == null;
        }

        /// <summary>
        /// Applies s2 as a regular expression to s1 through a match evaluator. When group 1
        /// captured text, that text is read as a 1-based index into the captures of group 3. For
        /// example, "2" returns the second capture of a repeated group 3. Otherwise the match is
        /// kept as it is.
        /// </summary>
        public static string Replace(object o1, object o2, object o3) {
            String s1 = (String)o1, s2 = (String)o2, s3 = (String)o3;

            MatchEvaluator eval;

            eval = delegate (Match match)
            {
                if(match.Groups[1].Length > 0)
                { 
                    // Convert.ToInt32 throws FormatException if group 1 holds non-digits, and the
                    // capture lookup throws when the index exceeds the number of group-3 captures.
                    int placeHolder = Convert.ToInt32(match.Groups[1].Captures[0].Value);
                    string result = match.Groups[3].Captures[placeHolder - 1].Value;
                    return result;
                }
                else
                {
                    return match.ToString();
                }
            };

            Regex rgx = new Regex(s2);

            String s4 = rgx.Replace(s1, eval);

            return s4;
        }

        /// <summary>
        /// True when any selected entry also occurs in the available set, compared with ==, and the
        /// first matching available entry has a non-null Value. For example, a selected entry
        /// present in the available set with a null Value does not count.
        /// </summary>
        public static bool In(object o1, object o2) {
            NodeSet selectedValues, availableValues;
            selectedValues = NormalizeNodesetParam(o1);
            availableValues = NormalizeNodesetParam(o2);

            return selectedValues.Any(x => availableValues.Select((value, index) => new { Object = value, Index = index}).Where(v => v.Object == x)
                .Select(s => s.Index).Take(1).Select(r => availableValues[r].Value).Any(p => p != null)); 
        }

        /// <summary>
        /// Gets the length of a string
        /// </summary>
        /// <param name="o">Object</param>
        /// <returns>Length of string as a double</returns>
        public static double StringLength(object o) {
            // The cast throws for any non-string. The result is the count of UTF-16 code units.
            String s = (String)o;

            return (Double) s.Length;
        }

        /// <summary>
        /// Doubles are true when non-zero, so NaN counts as true. Strings go through
        /// Convert.ToBoolean, which accepts only true/false in any case and throws FormatException
        /// for text like "yes". Null and all other types yield false.
        /// </summary>
        public static bool ToBoolean(Object o) {
            if (o is Boolean)
                return (Boolean)o;
            if (o is Double)
                return ((Double)o) != 0;
            if (o is String)
                return Convert.ToBoolean((String)o);

            return false;
        }
        /// <summary>
        /// Strings are parsed with the current culture and yield NaN when unparsable, so "abc"
        /// gives NaN. A null argument throws when GetType is called, and numeric types other than
        /// Double, such as Int32, throw NotSupportedException.
        /// </summary>
        public static Double ToNumeric(Object o) {
            if (o is String) {

                Double result;
                if (!Double.TryParse((String)o, out result))
                {
                    return Double.NaN;
                }

                return result;
            }
            if (o is Boolean)
                return ((Boolean)o == true ? 1.0 : 0.0);
            if (o is Double)
                return ((Double)o);

            throw new NotSupportedException("Type:" + o.GetType());
        }

        public static Double ToInt(Object o) {
            // Truncates toward zero, so -2.7 gives -2 and 2.7 gives 2; NaN stays NaN.
            return Math.Truncate(ToNumeric(o));
        }

        /// <summary>
        /// GeoPosition values render as their Geometry text. Everything else goes through string
        /// concatenation, so null becomes an empty string.
        /// </summary>
        public static String ToString(Object o) {
            if (o is Synotec.Common.GeoPosition) {
                return ((Synotec.Common.GeoPosition)o).Geometry;
            }
            return "" + o;
        }

        public static Object ToDate(object o, Object format = null) {
            // Blank or whitespace-only text maps to DateUtils.NA. Everything else is normalized
            // with the round mode and the optional format.
            if (o is String && ((String)o).Trim() == "") return TorriTia.Core.Utils.DateUtils.NA;
            return TorriTia.Core.Utils.DateUtils.Normalize(o, format, "round");
        }

        public static GeoPosition ToGeoPosition(object o) {
            return new GeoPosition((String)o);
        }

        /// <summary>
        /// Existing GeoAddress values pass through unchanged; anything else must be a string to
        /// parse.
        /// </summary>
        public static GeoAddress ToGeoAddress(Object o) {
            if (o is GeoAddress) {
                return (GeoAddress)o;
            }
            return GeoAddress.FromDataString((string) o);
        }

        /// <summary>
        /// A string yields one position per semicolon-separated piece, so "a;b" gives two. A
        /// trailing semicolon adds an empty piece that is still passed to GeoPosition. A single
        /// GeoPosition is wrapped in a list, and anything else, including null, throws
        /// ArgumentException.
        /// </summary>
        public static List<GeoPosition> ToGeoPositionList(Object o) {
            List<GeoPosition> list = new List<GeoPosition>();

            if (o is String) {
                String[] parts = ((String)o).Split(';');
                foreach (String s in parts) {
                    list.Add(new GeoPosition(s));
                }
            } else if (o is GeoPosition) {
                list.Add((GeoPosition)o);
            } else {
                throw new ArgumentException("Invalid argument for ToGeoPositionList");
            }

            return list;
        }

        public static String ToFileUrl(XPathFuncExpr expr, Object[] vals, EvaluationContext ec) {

            // A double date is read as an Excel day serial and turned into seconds since the Unix
            // epoch. 25569 is the number of days from the Excel epoch to 1970-01-01, so 25570
            // becomes 86400. Note that this overwrites the caller's vals array.
            if (vals[0] is Double) {
                // handle Excel to .Net date error
                vals[0] = 24 * 60 * 60 * ((Double)vals[0] - 25569);
            }

            // The second value is converted to Int64 to look up the file name. The URL is built
            // from the fixed file-scheme prefix plus the path derived from the first value and
            // that name.
            String name = RosaUtil.getFileName(Convert.ToInt64(vals[1]));

            String fileUrl = "jr://file/" + RosaUtil.buildFilePath(Convert.ToInt64(vals[0]), name);

            return fileUrl;
        }

        // Call by ToJsonNodeset with singularIfSingleton = false
        // Call by ToJson with singularIfSingleton = true

        public static Object JsonPath(XPathFuncExpr expr, Object[] vals, bool singular) {
            // ToString never returns null, so in practice blank input is caught by the
            // trimmed-length check below and yields an empty node-set.
            Logger _log = XpathLogger;
            String xml = ToString(vals[0]);
            if (xml == null) {
                _log.Trace("Found empty text, returning empty node-set");
                return new XPathNodeset();
            }

            xml = xml.Trim();
            if (xml.Length == 0) {
                _log.Trace("Trimmed to empty text, returning empty node-set");
                return new XPathNodeset();
            }
            // A top-level JSON array is wrapped in an object so it converts under a single root.
            // For example, [1,2] becomes {results:{result:[1,2]}}.
            if (xml[0] == '[') {
                xml = "{results:{result:" + xml + "}}";
            }

            // Only text starting with { after trimming, including wrapped arrays, is treated as
            // JSON. Anything else falls through to XmlPath.
            if (xml.Length != 0 && xml[0] == '{') {
                _log.Trace("Looks like JSON, trying to parse");
                XmlDocument doc = FromJson(xml);

                XPathNavigator navigator = doc.CreateNavigator();
                XPathNavigator node1 = navigator.SelectSingleNode("//result_set");
                // In singular mode the path is always applied. Otherwise it is applied only when
                // there is no result_set element or its value is exactly "true"; any other value
                // yields an empty node-set.
                bool containsSingleNodeWithValueTrue = singular ? true : node1 == null ? true : node1.Value == "true";
                if (containsSingleNodeWithValueTrue) {
                    // The second value must be a string or null; a null or empty path skips the
                    // path rewriting and AdjustStructure.
                    String text = (String)vals[1];
                    MatchCollection matches = null;

                    if (!String.IsNullOrEmpty(text)) {
                        // Matches segments starting with a slash, optionally preceded by a
                        // question mark. Because .+ stops at a line break, multi-line text
                        // generally yields one match per line, and only then is the rewrite below
                        // applied.
                        var regex = new Regex(@"(?:\?)?(\/).+(?![a-zA-Z_\/]{2,})", RegexOptions.Multiline | RegexOptions.None);

                        matches = regex.Matches(text);

                        if (matches.Count > 1) {
                            var match0 = matches[0].ToString();
                            var leadingChar = Convert.ToInt32(Convert.ToChar(match0.Substring(0,1)));

                            // A first match starting with an ASCII letter is kept. Otherwise its
                            // first character is dropped and the rest bracketed, so "/a" becomes
                            // "[a]".
                            if (leadingChar >= 65 && leadingChar <= 90 || leadingChar >= 97 && leadingChar <= 122) {

                            } else {
                                match0 = "[" + match0.Substring(1) + "]";
                            }

                            for (Int32 i = 1; i < matches.Count; i++) {
                                var subsequentMatch = matches[i].ToString();
                                // Each later match not already bracketed after its first character
                                // is rewritten the same way. Then every textual occurrence of it
                                // inside the first match is replaced.
                                if (Convert.ToInt32(Convert.ToChar(subsequentMatch.Substring(1,1))) != 91) { // i.e. "["
                                    subsequentMatch = "[" + subsequentMatch.Substring(1) + "]";
                                }

                                match0 = match0.Replace(matches[i].ToString(), subsequentMatch);
                            }

                            text = match0;
                        }

                        // The path is forced to start with a slash and written back into vals, so
                        // the caller's array sees the rewritten path.
                        if (!text.StartsWith("/")) text = "/" + text;
                        vals[1] = text;

                        _log.Trace("Using jsonpath {0}", text);

                        doc = AdjustStructure(doc, ToString(vals[1]));
                    }
                    return getMatchingNodes(expr, doc);
                } else {
                    return new XPathNodeset();
                }
            }

            _log.Trace("Not JSON, falling back to XPath");
            return XmlPath(expr, vals, singular);
        }

        /// <summary>
        /// Unlike JsonPath, text is not trimmed or checked for length before parsing.
        /// </summary>
        public static Object XmlPath(XPathFuncExpr expr, Object[] vals, bool singular) {
            String xml = ToString(vals[0]);
            if (xml == null) {
                return new XPathNodeset();
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the text are not fetched
            // during parsing.
            doc.XmlResolver = null;
            try {
                doc.LoadXml(xml);
            } catch (XmlException) {
                // Unparsable XML yields null in singular mode and an empty node-set otherwise.
                return singular ? (Object)null : new XPathNodeset();
            }

            XPathNavigator navigator = doc.CreateNavigator();
            XPathNavigator node = navigator.SelectSingleNode("//result_set");

            // Matching nodes are returned in singular mode, or when a result_set element has the
            // value "true"; otherwise an empty node-set is returned.
            return singular || (node != null && node.Value == "true") ? getMatchingNodes(expr, doc) : new XPathNodeset();
        }

        public static Boolean BoolNot(Object o) {
            // The cast throws for anything that is not a Boolean, including null.
            return !((Boolean)o);
        }

        /// <summary>
        /// Only a non-empty string can give true. The text loses every space, CR, LF and tab, then
        /// outer quotes, then is lowercased. For example, " 'False' " becomes false, and "nan" and
        /// "null" leave a non-bool value, so they give false. Any other non-empty text, such as "0"
        /// or "no", gives true.
        /// </summary>
        public static Boolean BoolStr(Object o) {

            object coalesced = Double.NaN;

            if (o is string && (string)o != "") {
                String strValue = (string)o;

                float result;
                bool isFloat = float.TryParse(strValue, out result);

                string cleanedUpString = string.Concat(strValue.Split(' ', '\r', '\n', '\t'))
                    .Trim().TrimStart('\'', '"').TrimEnd('\'', '"')
                    .ToLower(); // need to convert first to lower-case

                switch (cleanedUpString) {
                    case "nan":
                        coalesced = Double.NaN;
                        break;
                    case "true":
                        coalesced = true;
                        break;
                    case "false":
                        coalesced = false;
                        break;
                    case "null":
                        coalesced = TorriTia.Core.Utils.DateUtils.NA;
                        break;
                    default:
                        coalesced = isFloat ? true : strValue.Length > 0 ? true : false;
                        break;
                }
            }

            return coalesced is bool ? (bool)coalesced : false;
        }

        // builtin function substitute
        public static String DateStr(Object od, Object of)
        {
            // Strings are returned unchanged without formatting. A NaN date or the format PIVOT
            // gives an empty string. Any other non-double value throws on the cast.
            String format = (String)of;
            double date;
            if (od is String) {
                return (String)od;
            } else {
                date = (double)od;
                if (Double.IsNaN(date) || format == "PIVOT") {
                    return "";
                } else {
                    return DateUtils.FormatDate((double)od, (String)of);
                }
            }
        }

        public static DateTime DateAdd(object dateObj, object numObj, Object unitObj)
        {
            double date = (double) dateObj;
            // The amount is first turned into days for the lowercased unit, then added to the
            // numeric date in the date mode.
            double numDays = DateUtils.AdjustDatePartToDays((double)numObj, ((String)unitObj).ToLower());

            return DateUtils.DateAdd(numDays, date, "date");
            
        }

        public static DateTime DateToLocal(Object dateObj, EvaluationContext ec)
        {
            // The offset passed is always 0, and the context argument is not consulted.
            DateTime date = DateUtils.ToLocalDateTime((double)dateObj, 0);
            return date;
        }

        public static DateTime DateToUTC(Object dateObj, EvaluationContext ec)
        {
            // Same as DateToLocal but toward UTC, again with offset 0.
            DateTime date = DateUtils.ToUTCDateTime((double)dateObj, 0);
            return date;
        }

        public static double DateDiff(Object startDate, Object endDate, Object unitObj, Object excludeWeekends = null)
        {
            double start = (double) startDate;
            double end = (double) endDate;

            // The unit defaults to d when null. excludeWeekends defaults to false and, when given,
            // must be a boxed bool or the cast throws.
            return DateUtils.DateDiff(start, end, unitObj == null ? "d" : ((String)unitObj).ToLower(), (bool) (excludeWeekends == null ? false : excludeWeekends));
        }

        /// <summary>
        /// Returns the whole-day difference from a to b on calendar dates, ignoring times. It is
        /// positive when b is later, so Jan 1 to Jan 3 gives 2 and the reverse gives -2.
        /// </summary>
        private static int DateCompare(DateTime a, DateTime b)
        {
            var startDate = a < b ? a : b;
            var endDate = a == startDate ? b : a;

            int diffInDays = Convert.ToInt32((endDate.Date.Date - startDate.Date).TotalDays);
            int diffInDaysReverse = diffInDays * -1;

            if (startDate == a)
                return diffInDays;
            else
                return diffInDaysReverse;
        }

        public static double DatePortion(Object dateObj, XPathFuncExpr expr)
        {
            DateTime jan1st1970 = new DateTime(1970, 1, 1);
            var startDate = (double)dateObj;
			
            // The date is a day count from 1970-01-01. Convert.ToInt64 rounds to the nearest whole
            // day, with ties to even, so 1.5 becomes 2 and 2.5 becomes 2. Because the date
            // therefore always lands on midnight, hour, minute, second and millisecond always come
            // out as 0.
            DateTime dt = jan1st1970.AddDays(System.Convert.ToInt64(Double.Parse(startDate.ToString())));
            // The unit is the called function's own name, so this helper only works when
            // registered under names such as year or month. Unknown names return 0.
            string unitType = expr.FnName.ToLower();
            double returnValue = 0.0;

            if (unitType == "year" || unitType == "decade" || unitType == "century" || unitType == "millennium")
            {
                returnValue = (double)dt.Year;
                switch (unitType)
                {
                    case "year":
                        break;
                    case "decade":
                        // The decade is the year without its last digit, so 1987 gives 198.
                        double remainder = returnValue % 10.0f;
                        returnValue = (returnValue - remainder) / 10.0f;
                        break;
                    case "century":
                        remainder = returnValue % 100.0f;
                        // The century is the hundreds plus one, so 1987 gives 20 and 2000 gives
                        // 21.
                        returnValue = (returnValue - remainder) / 100.0f;

                        returnValue += 1;
                        break;
                    case "millennium":
                        remainder = returnValue % 1000.0f;
                        // The millennium is the thousands plus one, so 1987 gives 2 and 2000 gives
                        // 3.
                        returnValue = (returnValue - remainder) / 1000.0f;

                        returnValue += 1;
                        break;

                    default:
                        throw new ArgumentException(String.Format("Date-Part {0} is Invalid", unitType));
                }
            }
            else if (unitType == "month")
            {
                returnValue = (double)dt.Month;
            }
            // weeks have a significance in determining beginning/ending of month and year boundaries
            // All others are relative in nature to the date, week number is not easily decipherable without
            // appropriately scaled static reference(s)
            else if (unitType == "week")
            {
                // Steps back DayOfWeek+1 days before taking the ISO week, so a Sunday steps back 1
                // day and a Saturday steps back 7 days.
                int firstDayOfTheWeek = (int)dt.DayOfWeek + 1;
                DateTime firstDateOfTheWeek = dt.Subtract(new TimeSpan(firstDayOfTheWeek, 0, 0, 0));
                returnValue = (double)DateUtils.GetIso8601WeekOfYear(firstDateOfTheWeek);
            }
            else if (unitType == "day")
            {
                returnValue = (double)dt.DayOfYear;
            }
            else if (unitType == "dow")
            {
                // DayOfWeek numbering starts at Sunday = 0 and ends at Saturday = 6.
                returnValue = (double)dt.DayOfWeek;
            }
            else if (unitType == "hour")
            {
                returnValue = (double)dt.Hour;
            }
            else if (unitType == "minute")
            {
                returnValue = (double)dt.Minute;
            }
            else if (unitType == "second")
            {
                returnValue = (double)dt.Second;
            }
            else if (unitType == "millisecond")
            {
                returnValue = (double)dt.Millisecond;
            }

            return returnValue;
        }

        public static string NumberStr(Object numObj, Object formatObj, Object culture = null)
        {

            double dVal = (double)numObj;

            // NaN and either infinity render as an empty string.
            if (double.IsNaN(dVal) || double.IsNegativeInfinity(dVal) || double.IsPositiveInfinity(dVal))
                return "";

            String s = dVal.ToString();
            // Values whose default form uses a negative exponent, such as 1E-07, use N6, so they
            // show six decimals and 1E-07 becomes 0.000000.
            if (s.Contains("E-")) {
                // This means we've got something deep, so invoke the excel locale

                s = dVal.ToString("N6");
            } else {
                // this restores rounded beyond double precision: .NET issue
                s = dVal.ToString("###,###,###.########################");
            }
            return s;
        }

        public static Object IfThenElse(Object o1, Object o2, Object o3)
        {
            // Both branches have already been evaluated by Eval. Only the choice uses ToBoolean,
            // so a string condition other than true or false throws.
            return ToBoolean(o1) ? o2 : o3;
        }

        public static IList ToList(XPathFuncExpr n, Object[] v, EvaluationContext e, FormInstance m, String optionalDelimiter = null) {
            // The first value is split on the delimiter parameter, a space by default. The third
            // value is passed on only when more than two values are supplied.
            return VarReferenceSplitFilter.HandleEqualityExpression(ToString(v[0]), String.IsNullOrEmpty(optionalDelimiter) ? " " : optionalDelimiter, v.Length > 2 ? ToString(v[2]) : null);
        }

        private static Object Pick(XPathFuncExpr expr, object[] vals, EvaluationContext ec, FormInstance model) {
            // pick() requires an XPathEvaluationContext; any other context throws.
            if (!(ec is XPathEvaluationContext)) {
                throw new XPathException("pick() can only be used from an instance-based (boilerplate) XPath context");
            }

            return null;
        }

        private IList FilterChoices(IList choices, FormInstance m, EvaluationContext ec) {
            return choices;
        }

        public static XPathNodeset Val(Object val, FormInstance model, EvaluationContext ec) {
            // val must be an unevaluated expression and ec an XPathEvaluationContext. A result
            // whose value is not an XPathNodeset yields null.
            XPathExpression r = (XPathExpression)val;
            XPathEvaluationContext context = (XPathEvaluationContext)ec;

            EvaluationResult selvalue = (EvaluationResult)r.Eval(model, context);

            return selvalue.value as XPathNodeset;
        }

        public static Boolean MultiSelected(Object o1, Object o2) {
            NodeSet selectedValues;
            String result;

            selectedValues = (NodeSet)o1;
            result = (String)o2;
            // True when any entry's Value is a string equal to the expected text. Non-string
            // values never match.
            return selectedValues.Select(x => x.Value).Any(x => x as string == result);
        }

        /// <summary>
        /// Anything that is not a NodeSet counts as 0. Otherwise entries whose value converts to a
        /// non-empty string are counted, so values "a", "" and null give 1.
        /// </summary>
        public static Double CountSelected(Object o) {
            const Double emptyOrNaN = 0.0;

            if (!(o is NodeSet)) {
                return emptyOrNaN;
            }

            var content = ((NodeSet) o).Where(pair => pair != null && pair.Value != null && String.IsNullOrEmpty(Convert.ToString(pair.Value)) == false).ToArray();
            return Convert.ToDouble(content.Length);
        }

        public static String SelectedAt(Object o1, Object o2) {
            NodeSet selection = (NodeSet)o1;
            // The index is floored and zero-based, so 2.9 selects the third entry. ElementAt
            // throws when the index is out of range. The entry's Key is returned, not its Value.
            long i = (long)Math.Floor((double)o2);
            NodeSetEntry tmp = selection.ElementAt((int)i);
            return tmp != null ? tmp.Key : null;
        }

        public static Object RptPosition(Object[] vals, EvaluationContext evalContext) {
            // An argument of 2 returns the second value unchanged before any repeat data is read.
            if ((Double)vals[0] == 2) {
                return vals[1];
            }
            
            // Without qualified values the result is null. Otherwise each parent step's
            // multiplicity is recomputed from the child's ordinal through RptPrior, overwriting
            // the shared evaluation context as a side effect.
            if (evalContext.currentQualifiedValues != null) {
                int ix = evalContext.currentQualifiedValues.Length - 1; // zero-based
                while (ix > 0) {
                    int multSafeOrdinal = evalContext.currentQualifiedValues[ix].Multiplicity + 1;
                    // When multSafeOrdinal is 2, RptPrior returns the string form, which
                    // Convert.ToInt64 parses back to 2.
                    long parentOrdinal = Convert.ToInt64(RptPrior(new Object[] { (Double)multSafeOrdinal, multSafeOrdinal.ToString() }, null, evalContext));
                    int parentOrdinalSafe = multSafeOrdinal > parentOrdinal ? multSafeOrdinal : (int)parentOrdinal;
                    evalContext.currentQualifiedValues[ix - 1].Multiplicity = parentOrdinalSafe - 1;

                    ix--;
                }

                Int64 posn = evalContext.currentRepeatCount;
                // The innermost step is set from the current repeat count, so a count of 3 stores
                // multiplicity 2.
                evalContext.currentQualifiedValues[evalContext.currentQualifiedValues.Length - 1].Multiplicity = (int)(posn - 1);

                String locationMultiTwo = new StringBuilder().ToString();
                
                var p = 0;
                foreach (QuestionDef step in evalContext.currentQualifiedValues) {
                    int relatedMultiplicity = step.Multiplicity + 1;
                    // Builds a comma-separated list of 1-based ordinals from outer to inner, for
                    // example 1,2,3. An ordinal of 0 is written as 1.
                    locationMultiTwo += relatedMultiplicity == 0 ? 1 : relatedMultiplicity;
                    if (++p < evalContext.currentQualifiedValues.Length) {
                        locationMultiTwo += ",";
                    }
                }

                if (vals[0] is String) {
                    throw new XPathException("Invalid use of position() with parameter");
                }
                if ((Double)vals[0] == 2) {
                    return locationMultiTwo;
                }

                return posn;
            }
            return null;
        }

        private static double GetOrdinal(TreeReference reference) {
            return (double)(reference.Multiplicity + 1);
        }

        public static Object RptPrior(Object[] vals, FormInstance model, EvaluationContext ec) {

            // An argument of 2 returns the second value unchanged; otherwise QualifiedValues must
            // be set or the method throws.
            if ((Double)vals[0] == 2) {
                return vals[1];
            }
            if (ec.QualifiedValues != null) {
                // Rounds the ordinal with ties to even and looks, from the innermost reference
                // outward, for one whose 1-based ordinal equals ordinal-1. For example, 3 returns
                // the index of the innermost reference with multiplicity 1, or 3 if none has it.
                var ordinalInput = Convert.ToInt32(Math.Round((double)vals[0]));
                var retOrdinal = ordinalInput;
                var convertOrdinalToMulti = ordinalInput - 1;

                int ix = ec.QualifiedValues.Length - 1; // zero-based
                while (ix >= 0) {
                    var compareMultiplicity = GetOrdinal(ec.QualifiedValues[ix]);
                    if (compareMultiplicity == convertOrdinalToMulti) {
                        retOrdinal = ix;
                        break;
                    }
                    ix--;
                }

                return retOrdinal;
            }

            throw new XPathException("Unrecognised property " + vals[0]);
        }

        public static double RptCount(XPathNodeset nodeset, FormInstance model) {
            // A null node-set or one without cached nodes counts as 0; otherwise the count of
            // cached multiplicities is returned.
            return nodeset?.cachedNodes != null ? nodeset.cachedNodes.mult.Count :
                0;
        }

        public static IList RptListOfAnswers(XPathNodeset nodeset, FormInstance model, Boolean forceNumeric) {
            if (nodeset == null || nodeset.cachedNodes == null) return new List<Object>();

            // One answer per cached multiplicity in its stored order. References that do not
            // resolve contribute null entries.
            var listOfAnswers = nodeset.cachedNodes.mult.Select(multiplicity =>
            {
                TreeReference reference = nodeset.cachedNodes[multiplicity];
                return model.ResolveReference(reference)?.GetValue();
            }).ToList();

            return listOfAnswers;
        }

        public static Object DSAggregateFn(XPathFuncExpr expr, Object[] vals, EvaluationContext ec, FormInstance model) {
            // Positional values fill the parameter list: index 1 is the filter, 2 the column, 3
            // the parameters and 4 the result type. Each is set only when present.
            var nodeSet = expr.GetChildFunctionRefExpr(0);
            ParameterList pList = new ParameterList();

            pList.NodeSet = XPathFuncExpr.Val(vals[0], model, (XPathEvaluationContext) ec);
            pList.FunctionCalled = expr.FnName;
            if (nodeSet != null)
            {
                // The child reference's Id must be a TreeReference, or the double cast throws.
                pList.TreeReference = (TreeReference)(Object)nodeSet.Id;
                pList.DataType = ItemDataType.Default;
            }
            if (vals.Length > 1)
                pList.FilterExpression = XPathFuncExpr.ToString(vals[1]);
            if (vals.Length > 2)
                pList.Column = XPathFuncExpr.ToString(vals[2]);
            if (vals.Length > 3)
                pList.Parameters = XPathFuncExpr.ToString(vals[3]);
            if (vals.Length > 4)
                pList.ResultType = XPathFuncExpr.ToString(vals[4]);

            object result = null;

            try
            {
                result = new AggregateFunctionParserFactory().GetAggregateFunctionParser(pList.FunctionCalled)
                .Contract(pList).ImplementContract(model);
            }
            catch(System.IO.FileNotFoundException)
            {
                try
                {
                    result = new AggregateFunctionParserFactory().GetAggregateFunctionParser(pList.FunctionCalled)
                    .Contract(pList).ImplementContract(model);
                }
                catch(System.IO.FileNotFoundException)
                {
                    pList.FunctionCalled = expr.FnName;
                    result = new AggregateFunctionParserFactory().GetAggregateFunctionParser(pList.FunctionCalled)
                    .Contract(pList).ImplementContract(model);
                }
            }
            return result;
        }

        /// <summary>
        /// With a non-blank column name, values are read by name; otherwise they are read by index.
        /// Every branch parses values as doubles, so non-string or unparsable values become NaN.
        /// The result is a List&lt;double&gt;.
        /// </summary>
        private static Object ExtractColumnValues<TRow>(List<TRow> nodeList, String colName, int colIdx, ItemDataType colType) where TRow : RowData {

            if (colName != null && colName.Trim() != "") {
                switch (colType) {
                    default:
                        return nodeList
                        .Select(r => QuestionDataContractBase.Wrap(r, colName, ParameterList.DefaultValueWhenColumnNotFound))
                        .Select(p => { return Double.TryParse(p as String, out Double result) ? result : Double.NaN; }).ToList();
                    case ItemDataType.Geo:
                        return nodeList.Select(r => QuestionDataContractBase.Wrap(r, colName, ParameterList.DefaultValueWhenColumnNotFound))
                    .Select(p => { return Double.TryParse(p as String, out Double result) ? result : Double.NaN; }).ToList();
                    case ItemDataType.Hierarchy:
                        return nodeList.Select(r => QuestionDataContractBase.Wrap(r, colName, ParameterList.DefaultValueWhenColumnNotFound))
                    .Select(p => { return Double.TryParse(p as String, out Double result) ? result : Double.NaN; }).ToList();
                }
            }
            return nodeList.Select(r => QuestionDataContractBase.Wrap(r, colIdx, ParameterList.DefaultValueWhenColumnNotFound))
                    .Select(p => { return Double.TryParse(p as String, out Double result) ? result : Double.NaN; }).ToList();
        }

        public static String Join(Object oSep, Object[] argVals) {
            String separator;
            separator = (String)oSep;

            // The first two values are skipped, so values [x, y, "a", "b"] with "-" give "a-b".
            // Fewer than two values makes the array size negative and throws, and a null value
            // from index 2 on throws on ToString.
            String[] stringValues = new String[argVals.Length - 2];
            for (int i = 2; i < argVals.Length; i++) {
                stringValues[i - 2] = argVals[i].ToString();
            }

            return String.Join(separator, stringValues);
        }

        /// <summary>
        /// Both positions are 1-based and inclusive: the third value is an end position, not a
        /// length. For example, "abcdef" with 2 and 4 gives "bcd". A NaN start gives an empty
        /// string, a NaN end runs to the end, and out-of-range positions are clamped.
        /// </summary>
        public static String Substring(Object o1, Object o2, Object o3) {


            String s1;
            Double d1, d2;

            s1 = (String)o1;
            d1 = (Double)o2;
            d2 = (Double)o3;

            int x1 = (int)Math.Floor(d1);
            int x2 = (int)Math.Floor(d2);


            if (double.IsNaN(d1)) {
                return "";
            }
            if (double.IsNaN(d2)) {
                x2 = s1.Length;
            }

            if (x1 < 1) {
                x1 = 1;
            }
            if (x2 > s1.Length) {
                x2 = s1.Length;
            }

            if (x2 < x1) {
                return "";
            }

			if (x1 > s1.Length) {
				return "";
			}
			if (x2 > s1.Length) {
				x2 = s1.Length;
			}

            return s1.Substring(x1 - 1, x2 - x1 + 1);
        }

        public static String Substitute(Object o1, Object o2, Object o3) {
            String s1, s2, s3;

            s1 = (String)o1;
            s2 = (String)o2;
            s3 = (String)o3;
            // An empty search or replacement leaves the text unchanged, so this cannot delete
            // text. Otherwise every ordinal occurrence is replaced, so "a-b-c" with - and + gives
            // "a+b+c".
            if (s2.Length < 1 || s3.Length < 1)
                return s1;
            if (s1.Contains(s2)) {
                s1 = s1.Replace(s2, s3);
            }

            return s1;
        }

        /// <summary>
        /// Counts true factors and checks min &lt;= count &lt;= max inclusively. Each factor must
        /// be a boxed bool, and the bounds are rounded to whole numbers.
        /// </summary>
        public static Boolean Checklist(Object oMin, Object oMax, Object[] factors) {
            long min, max, cnt = 0;

            min = Convert.ToInt64(oMin);
            max = Convert.ToInt64(oMax);
            foreach (bool f in factors) {
                if (f)
                    cnt++;
            }
            return cnt >= min && cnt <= max;
        }

        public static Boolean ChecklistWeighted(Object oMin, Object oMax, Object[] flags, Object[] weights) {
            long min, max;
            Double totalWt;

            min = Convert.ToInt64(oMin);
            max = Convert.ToInt64(oMax);

            // Adds the weights of true flags and checks the total against inclusive bounds. For
            // example, flags [true, false, true] with weights [2, 5, 1.5] total 3.5, which passes
            // for 3..4. Unequal array lengths always give false.
            if (flags.Length == weights.Length) {
                totalWt = 0;
                for (int i = 0; i < flags.Length; i++) {
                    bool flag = Convert.ToBoolean(flags[i]);
                    Double wt = Convert.ToDouble(weights[i]);

                    if (flag == true) {
                        totalWt = totalWt + wt;
                    }
                }

                return totalWt >= min && totalWt <= max;
            } else {
                return false;
            }
        }

        public static Boolean RunRegex(Object o1, Object o2) {
            string s1 = (string)o1;
            string s2 = (string)o2;

            // The pattern is not anchored, so a match anywhere counts: "abc" with "b" is true.
            Boolean bResult = Regex.IsMatch(s1, s2);
            return bResult;
        }

        private static Object[] CopyOf(Object[] source, int length) {
            Object[] tmp = new Object[length];
            // The copy is padded with nulls or truncated to the requested length.
            Array.Copy(source, 0, tmp, 0, Math.Min(source.Length, tmp.Length));
            return tmp;
        }

        private static object[] CopyRange(object[] source, int start, int length) {
            Object[] tmp = new Object[length];
            // Copies what remains from start, up to length. A start past the end gives a negative
            // count, which Array.Copy rejects.
            Array.Copy(source, start, tmp, 0, Math.Min(source.Length - start, tmp.Length));
            return tmp;
        }

        private static long Subtract(long left, long right) {
            return left - right;
        }

        private static long DigitAt(long value, long divisor) {
            // Returns the decimal digit at the divisor's place, so DigitAt(4827, 100) is 8.
            // Negative values give negative digits.
            return value / divisor % 10;
        }

        public static Object Unpack(Object o) {
            // Eval sets unpackIsPredicateMode on path arguments of unpack calls. Calling this
            // handler directly always throws.
            throw new XPathTypeMismatchException("unpack() function is allowed in predicate expressions only");
        }

        public override Object Pivot(FormInstance model, EvaluationContext evalContext, List<Object> pivots, Object sentinal) {
            // Functions in the pivot set yield the marker string "pivot". All others defer to the
            // base pivot handling.
            if (!XpathFunctionTable.getInstance().pivot.Contains(fnName)) {
                return base.Pivot(model, evalContext, pivots, sentinal);
            }
            return "pivot";
        }

        public static Object ExcelFinancialFunction(XPathFuncExpr expr, Object[] vals) {

            return 0;
        }

    }
}
#endregion
