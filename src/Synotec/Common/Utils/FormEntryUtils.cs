/*
 * Queries, cleans, renders and builds trees of form answers, where an answer's RepeatAnswers holds
 * one list of child answers per repeat instance. The finder, sanitising and rendering methods walk
 * that tree depth first through RepeatAnswers. ProcessXmlIntoAnswers turns answer XML into such a
 * tree. CreateXmlReader picks the decoding, and PopulateListForNode maps each child element to its
 * form element by data name and recurses into repeats. FixRepeatGroups then regroups the repeats
 * in the top-level list, so it has to run after population. GetProtectedDataFields reads a
 * finished tree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Synotec.PortableCommon;

namespace Synotec.Common.Utils
{
    public static class FormEntryUtils
    {
        /// <summary>
        /// Looks only at this level, not inside RepeatAnswers, and returns the first non-null
        /// answer whose data name is ordinally equal, or null.
        /// </summary>
        public static TAnswer FindAnswerByDataName<TAnswer>(
            this IEnumerable<TAnswer> answers, string dataname)
            where TAnswer : FormAnswerBase<TAnswer>
        {
            return answers.FirstOrDefault(a => a != null && a.ElementDataName == dataname);
        }

        /// <summary>
        /// Appends matches to result in depth-first preorder, so an answer comes before anything
        /// found in its repeat lists. Result is never cleared, so repeated calls accumulate and a
        /// caller needs a fresh list to get only this search's matches.
        /// </summary>
        public static void FindAllAnswersByDataName<TAnswer>(
            this IEnumerable<TAnswer> answers, string dataname, List<TAnswer> result)
            where TAnswer : FormAnswerBase<TAnswer>
        {
            foreach (var a in answers)
            {
                if (a == null)
                    continue;
                if (a.ElementDataName == dataname)
                    result.Add(a);
                if (a.RepeatAnswers != null && a.RepeatAnswers.Count > 0)
                {
                    foreach (var alist in a.RepeatAnswers)
                    {
                        alist.FindAllAnswersByDataName(dataname, result);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the tree the same way as FindAllAnswersByDataName, but pairs each match with the
        /// answer whose RepeatAnswers directly holds it. Top-level matches are paired with parent,
        /// which defaults to null. A match two repeats deep is paired with its immediate enclosing
        /// repeat answer, not the top one.
        /// </summary>
        public static void FindAllAnswersAndParentsByDataName<TAnswer>(
            this IEnumerable<TAnswer> answers, string dataname,
            List<(TAnswer, TAnswer)> result, TAnswer parent = default(TAnswer))
            where TAnswer : FormAnswerBase<TAnswer>
        {
            foreach (var a in answers)
            {
                if (a == null)
                    continue;
                if (a.ElementDataName == dataname)
                    result.Add((a, parent));
                if (a.RepeatAnswers != null && a.RepeatAnswers.Count > 0)
                {
                    foreach (var alist in a.RepeatAnswers)
                    {
                        alist.FindAllAnswersAndParentsByDataName(dataname, result, a);
                    }
                }
            }
        }

        /// <summary>
        /// Searches only under parent and never reads the receiver. It first checks the entries of
        /// every one of parent's repeat lists, and only if none matches does it descend. Null when
        /// parent is null or has no repeat lists.
        /// </summary>
        public static TAnswer FindAnswerWithin<TAnswer>(
            this IEnumerable<TAnswer> answers, string dataname, TAnswer parent)
            where TAnswer : FormAnswerBase<TAnswer>
        {
            if (parent == null || parent.RepeatAnswers == null || parent.RepeatAnswers.Count < 1)
                return null;

            foreach (var n in parent.RepeatAnswers)
            {
                var ans = n.FirstOrDefault(a => a != null && a.ElementDataName == dataname);
                if (ans != null)
                    return ans;
            }

            foreach (var n in parent.RepeatAnswers)
            {
                // The descent takes each list's first entry as the next parent, so only repeats
                // nested under that first entry are searched; a list whose first entry is null
                // gives null at the guard above.
                var ans = n.FindAnswerWithin(dataname, n.FirstOrDefault());
                if (ans != null)
                    return ans;
            }

            return null;
        }

        /// <summary>
        /// Returns the answer whose repeat lists directly hold a match, searching depth first. A
        /// match at this level returns null at once and ends the loop, so a top-level match has no
        /// parent and later siblings are not searched.
        /// </summary>
        public static TAnswer FindParentOfDataName<TAnswer>(
            this IEnumerable<TAnswer> answers, string dataname)
            where TAnswer : FormAnswerBase<TAnswer>
        {
            foreach (var a in answers)
            {
                if (a == null)
                    continue;
                if (a.ElementDataName == dataname)
                    return null;
                if (a.RepeatAnswers != null && a.RepeatAnswers.Count > 0)
                {
                    foreach (var alist in a.RepeatAnswers)
                    {
                        if (alist.FindAnswerByDataName(dataname) != null)
                            return a;
                        // A null here means either not found or found at that list's own level,
                        // and the FindAnswerByDataName check just above has already handled the
                        // second case.
                        var parent = alist.FindParentOfDataName(dataname);
                        if (parent != null)
                            return parent;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Rewrites in place the DataValue of each non-empty STRING FormAnswer through every regex
        /// in escapes, then recurses into repeat lists. Replacements apply in the dictionary's
        /// enumeration order, each on the output of the one before, so patterns whose outputs
        /// overlap can interact. A null escapes does nothing.
        /// </summary>
        public static void Sanitise<TAnswer>(this IEnumerable<TAnswer> answers, Dictionary<Regex, string> escapes)
            where TAnswer : FormAnswerBase<TAnswer>
        {
            if (escapes == null)
                return;

            foreach (var a in answers)
            {
                foreach (var item in escapes)
                {
                    // The emptiness check is redone for every pattern, so a replacement that
                    // empties the value stops the later patterns from running on it.
                    if (a is FormAnswer ans && ans.ElementType == FormElementType.STRING && string.IsNullOrEmpty(ans.DataValue) == false)
                    {
                        ans.DataValue = item.Key.Replace(ans.DataValue, item.Value);
                    }
                }

                if (a.RepeatAnswers != null && a.RepeatAnswers.Count > 0)
                {
                    foreach (var alist in a.RepeatAnswers)
                    {
                        alist.Sanitise(escapes);
                    }
                }
            }
        }

        /// <summary>
        /// Appends one entry per answer. A FormAnswer is written as 'Prompt: value', formatted by
        /// its element type. Any other answer is rendered by recursing into its repeat lists. Each
        /// answer not skipped ends with a newline.
        /// </summary>
        public static void ToPlainText<TAnswer>(this IEnumerable<TAnswer> answers, IDateTimeFormatter dateTimeFormatter, StringBuilder builder)
            where TAnswer : FormAnswerBase<TAnswer>
        {
            foreach (var ansb in answers)
            {
                if (ansb is FormAnswer a)
                {
                    // An empty value writes nothing at all, not even the trailing newline, because
                    // continue skips the append at the end of the loop.
                    if (string.IsNullOrEmpty(a.DataValue))
                        continue;

                    builder.Append(a.Prompt);
                    builder.Append(": ");
                    switch (a.ElementType)
                    {
                        case FormElementType.INT:
                        case FormElementType.DECIMAL:
                            builder.Append(a.DataValue);
                            // The unit follows with no space: value 12 with unit kg gives 12kg.
                            builder.Append(a.ElementUOM);
                            break;
                        case FormElementType.DATETIME:
                            // The stored text is read in the invariant culture and taken as UTC
                            // when it names no zone, then formatted by the supplied formatter;
                            // text DateTime.Parse cannot read throws FormatException.
                            builder.Append(dateTimeFormatter.FormatDateTimeForExport(DateTime.Parse(
                                a.DataValue,
                                CultureInfo.InvariantCulture,
                                DateTimeStyles.AssumeUniversal)));
                            break;
                        case FormElementType.SELECTONE:
                            builder.Append(a.ValueLabel);
                            break;
                        case FormElementType.SELECTMULTIPLE:
                            // The stored value holds the chosen values separated by spaces. Each
                            // is shown as its choice label, or raw when no choice matches, and
                            // they are joined by ', '. With choice 2 labelled Red and none for 5,
                            // '2 5' gives 'Red, 5'.
                            string[] values = a.DataValue.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < values.Length; i++)
                            {
                                string v = values[i];
                                var vl = a.ElementChoices.Find(c => c.Value == v);

                                builder.Append(vl != null ? vl.Label : v);
                                if ((i + 1) < values.Length)
                                    builder.Append(", ");
                            }
                            break;
                        case FormElementType.REPEAT:
                            // repeat should all be rendered by their member values
                            break;
                        default:
                            builder.Append(a.DataValue);
                            break;
                    }
                }
                else
                {
                    // A non-FormAnswer without repeat lists is skipped, with no newline.
                    if (ansb.RepeatAnswers == null || ansb.RepeatAnswers.Count < 1)
                        continue;

                    // A single instance is rendered inline without a heading. With several, each
                    // gets a heading numbered from 1 and a newline before its answers, such as
                    // 'Visits[2]: ' for prompt Visits.
                    if (ansb.RepeatAnswers?.Count == 1)
                    {
                        foreach (var alist in ansb.RepeatAnswers)
                        {
                            alist.ToPlainText(dateTimeFormatter, builder);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < ansb.RepeatAnswers.Count; i++)
                        {
                            builder.Append(ansb.ElementPrompt);
                            builder.Append("[");
                            builder.Append(i + 1);
                            builder.Append("]");
                            builder.Append(": ");
                            builder.Append("\n");

                            ansb.RepeatAnswers[i].ToPlainText(dateTimeFormatter, builder);
                        }
                    }
                }

                // After a repeat this adds an empty line, because its children already ended with
                // their own newlines.
                builder.Append("\n");
            }
        }

        /// <summary>
        /// For the types listed here, MakeAnswerForElement copies the raw text into DataValue. Any
        /// other type, including those IsFileElement names, gets an answer with no value.
        /// </summary>
        public static bool IsUsableField(this FormElementType elementType)
        {
            switch (elementType)
            {
                case FormElementType.STRING:
                case FormElementType.DATETIME:
                case FormElementType.DECIMAL:
                case FormElementType.SELECTMULTIPLE:
                case FormElementType.SELECTONE:
                case FormElementType.INT:
                case FormElementType.REPEAT:
                case FormElementType.NOTE:
                case FormElementType.GROUP:
                case FormElementType.BARCODE:
                case FormElementType.HIDDEN:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True for six attachment-style types, none of which is in IsUsableField's list.
        /// </summary>
        public static bool IsFileElement(this FormElementType elementType)
        {
            switch (elementType)
            {
                case FormElementType.PHOTO:
                case FormElementType.IMAGE:
                case FormElementType.SIGNATURE:
                case FormElementType.FILE:
                case FormElementType.AUDIO:
                case FormElementType.VIDEO:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Picks the decoding from the leading bytes. A leading '&lt;' uses the reader's default; a
        /// UTF-8 BOM or an FF FE mark is skipped; anything else uses the reader's default.
        /// An empty buffer throws IndexOutOfRangeException.
        /// </summary>
        private static TextReader CreateXmlReader(byte[] xmlBuffer)
        {
            // In ProcessXmlIntoAnswers the bytes come from Encoding.UTF8.GetBytes, so a string
            // starting with U+FEFF yields EF BB BF, which the first branch strips.
            if (xmlBuffer[0] != '<')
            {
                // UTF8
                if (xmlBuffer[0] == 0xEF &&
                    xmlBuffer[1] == 0xBB &&
                    xmlBuffer[2] == 0xBF)
                    return new StreamReader(new MemoryStream(xmlBuffer, 3, xmlBuffer.Length - 3));
                // UNI
                else if (xmlBuffer[0] == 0xFF && xmlBuffer[1] == 0xFE)
                    return new StreamReader(new MemoryStream(xmlBuffer, 2, xmlBuffer.Length - 2), Encoding.Unicode);
                else
                    return new StreamReader(new MemoryStream(xmlBuffer));
            }

            return new StreamReader(new MemoryStream(xmlBuffer));
        }

        /// <summary>
        /// The root element's children become the top-level answers. Whitespace-only values are
        /// dropped unless includeEmptyAnswers is set, and the repeats are then regrouped. Malformed
        /// XML makes XElement.Load throw, and empty text makes CreateXmlReader throw.
        /// </summary>
        public static List<TAnswer> ProcessXmlIntoAnswers<TAnswer>(
            List<FormElement> elements,
            string xmlAnswerData,
            bool includeEmptyAnswers = false)
            where TAnswer : FormAnswerBase<TAnswer>, new()
        {
            var result = new List<TAnswer>();

            using var xmlReader = CreateXmlReader(Encoding.UTF8.GetBytes(xmlAnswerData));
            var element = XElement.Load(xmlReader);

            result.PopulateListForNode(element, elements, includeEmptyAnswers);
            result.FixRepeatGroups(elements);

            return result;
        }

        /// <summary>
        /// Only element children are read; text and comments between them are ignored. A child
        /// whose name matches no form element is dropped together with its whole subtree.
        /// </summary>
        private static void PopulateListForNode<TAnswer>(this IList<TAnswer> that,
            XElement element,
            List<FormElement> formElements,
            bool includeEmptyAnswers = false)
            where TAnswer : FormAnswerBase<TAnswer>, new()
        {
            foreach (XNode e in element.Nodes())
            {
                if (e is XElement node)
                {
                    // node.Value is the concatenated text of the whole subtree. A repeat answer's
                    // DataValue therefore holds all its children's text run together, and that
                    // text decides whether the repeat passes the emptiness filter below.
                    var (answer, fe) = MakeAnswerForElement<TAnswer>(node.Name.LocalName, node.Value, formElements);
                    if (fe == null)
                        continue; // error logic

                    // manage repeat sections values
                    if (fe.ElementType == FormElementType.REPEAT)
                    {
                        // Each XML occurrence of a repeat yields one answer holding a single list
                        // of its own children. Several occurrences become several answers, which
                        // FixRepeatGroups merges later.
                        var ra = new List<TAnswer>();
                        ra.PopulateListForNode(node, formElements, includeEmptyAnswers);

                        if (answer == null)
                            answer = new TAnswer();

                        if (answer.RepeatAnswers == null)
                            answer.RepeatAnswers = new List<IList<TAnswer>>();
                        answer.RepeatAnswers.Add(ra);
                    }

                    // A repeat whose combined text is whitespace is dropped here with all its
                    // children unless includeEmptyAnswers is set.
                    if (answer != null && (includeEmptyAnswers || !string.IsNullOrWhiteSpace(answer.DataValue)))
                        that.Add(answer);
                }
            }
        }

        /// <summary>
        /// Takes the first form element whose data name equals the XML local name; none gives
        /// (null, null), which callers use to skip the node. Otherwise the answer gets that
        /// element's UUID and data name, and a value only for usable types.
        /// </summary>
        private static (TAnswer Answer, FormElement Element) MakeAnswerForElement<TAnswer>(
            string name,
            string value,
            List<FormElement> elements)
            where TAnswer : FormAnswerBase<TAnswer>, new()
        {
            var fe = elements.FirstOrDefault(e => e.ElementDataName == name);
            if (fe == null)
                return (null, null); // error logic

            var answer = new TAnswer
            {
                ElementUUID = fe.ElementUUID,
                ElementDataName = fe.ElementDataName
            };

            if (fe.IsUsableField())
            {
                answer.DataValue = value;
                // special RepeatAnswer case
                if (fe.ElementType == FormElementType.REPEAT)
                    answer.RepeatAnswers = new List<IList<TAnswer>>();
            }

            return (answer, fe);
        }

        /// <summary>
        /// Handles each REPEAT form element against the top-level answers with its data name. None
        /// found adds an answer holding one list with a single null, the empty marker. One found is
        /// moved to the end of the list. Several are removed and replaced at the end by one group
        /// answer holding all their repeat lists in order. Non-repeat answers keep their places.
        /// </summary>
        private static void FixRepeatGroups<TAnswer>(
            this List<TAnswer> answers,
            List<FormElement> elements)
            where TAnswer : FormAnswerBase<TAnswer>, new()
        {
            foreach (var n in elements.Where(e => e.ElementType == FormElementType.REPEAT))
            {
                // This list only detects the none case; the removal below collects the same
                // answers again, in list order.
                var ras = answers.Where(a => a.ElementDataName == n.ElementDataName).ToList();

                // manage empty repeats, fill with None
                if (ras.Count < 1)
                {
                    var ra = new TAnswer()
                    {
                        ElementUUID = n.ElementUUID,
                        ElementDataName = n.ElementDataName
                    };
                    var ira = new List<TAnswer>();
                    ira.Add(null); // Empty marker
                    ra.RepeatAnswers = new List<IList<TAnswer>>() { ira };
                    answers.Add(ra);
                    continue;
                }

                var process = new List<TAnswer>();
                // Pulls the matches out and collects them in one pass, keeping their order, so
                // they can be added back after the other answers.
                answers.RemoveAll(a =>
                {
                    if (a.ElementDataName != n.ElementDataName)
                        return false;

                    process.Add(a);

                    return true;
                });

                // sort out marker for empty repeats
                foreach (var ra in process.ToList())
                {
                    // An answer with no repeat lists gets the single-null marker list. Removing
                    // and re-adding moves it to the end of process, so marker answers follow the
                    // others in a group. The ToList copy above lets process change during the
                    // loop.
                    if (ra.RepeatAnswers == null)
                    {
                        process.Remove(ra);

                        var ira = new List<TAnswer>();
                        ira.Add(null); // Empty marker
                        ra.RepeatAnswers = new List<IList<TAnswer>>() { ira };
                        process.Add(ra);

                        continue;
                    }
                    // An answer already holding exactly the marker gets a fresh marker list and is
                    // moved to the end the same way.
                    if (ra.RepeatAnswers.Count == 1 &&
                        ra.RepeatAnswers[0] != null &&
                        ra.RepeatAnswers[0].Count == 1 &&
                        ra.RepeatAnswers[0][0] == null)
                    {
                        process.Remove(ra);
                        var ira = new List<TAnswer>();
                        ira.Add(null); // Empty marker
                        ra.RepeatAnswers = new List<IList<TAnswer>>() { ira };
                        process.Add(ra);
                    }
                }

                // A lone answer stays as it is, under its own data name, with no group wrapper.
                if (process.Count == 1)
                {
                    answers.Add(process.First());
                    continue;
                }

                // The group's data name is the repeat's data name with the character U+0001 in
                // front, so it equals no answer's plain name; the group gets no UUID.
                var repeatName = ((char)0x0001) + n.ElementDataName;
                var repeatGroup = new TAnswer { ElementDataName = repeatName };
                if (repeatGroup.RepeatAnswers == null)
                    repeatGroup.RepeatAnswers = new List<IList<TAnswer>>();

                foreach (var ra in process)
                {
                    if (ra.RepeatAnswers == null)
                        continue;

                    foreach (var repeats in ra.RepeatAnswers)
                    {
                        // A marker list's null, or an empty list, gets an answer from
                        // GetNextSafeRepeatAnswer with its repeat lists cleared, appended after
                        // the null, so [null] becomes [null, answer]. That answer, or an
                        // instance's existing first answer, gets ElementParent set to the answer
                        // the list came from.
                        var first = repeats.FirstOrDefault();
                        if (first == null)
                        {
                            first = repeats.GetNextSafeRepeatAnswer();
                            first.RepeatAnswers = null;
                            repeats.Add(first);
                        }
                        first.ElementParent = ra;

                        // The same list objects are shared between the original answers and the
                        // group.
                        repeatGroup.RepeatAnswers.Add(repeats);
                    }
                }

                answers.Add(repeatGroup);
            }
        }

        /// <summary>
        /// Collects, over the whole tree, the data name of each SELECTONE_EXT parent and the value
        /// of each answer whose ElementParent is such a parent. Names and values share one set, so
        /// duplicates collapse into one entry.
        /// </summary>
        public static HashSet<string> GetProtectedDataFields<TAnswer>(this List<TAnswer> answers)
            where TAnswer : FormAnswerBase<TAnswer>, new()
        {
            var protectedFields = new HashSet<string>();
            answers.CollectProtectedDataFields(protectedFields);

            return protectedFields;
        }

        private static void CollectProtectedDataFields<TAnswer>(this List<TAnswer> that, HashSet<string> protectedFields)
            where TAnswer : FormAnswerBase<TAnswer>, new()
        {
                foreach (var a in that)
                {
                    if (a == null)
                        continue;
                    // Only the ElementParent link is read here. A null DataValue adds null to the
                    // set, which HashSet allows.
                    if (a.ElementParent is FormAnswerBase<TAnswer> ea && ea.ElementType == FormElementType.SELECTONE_EXT)
                    {
                        protectedFields.Add(ea.ElementDataName);
                        protectedFields.Add(a.DataValue);
                    }

                    if (a.RepeatAnswers != null && a.RepeatAnswers.Count > 0)
                    {
                        foreach (var n in a.RepeatAnswers)
                        {
                            // Each instance list is copied because the recursion takes a List; the
                            // null marker inside a list is skipped by the guard above.
                            n.ToList().CollectProtectedDataFields(protectedFields);
                        }
                    }
                }
        }
    }
}
