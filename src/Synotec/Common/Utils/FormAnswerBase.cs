/*
 * Represents one answer in a form, which can hold child answers of the same derived type through
 * the self-referencing generic parameter. Helpers sort an answer into file or image answers,
 * reserved internal fields, and leaf answers. CanGenerallyDisplay uses those checks to decide
 * whether an answer is shown. GetAnswerText renders the value: time types go through the supplied
 * IDateTimeFormatter, select types join their chosen child values, and other types return Value
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synotec.Common.Utils
{
    public partial class FormAnswerBase<TAnswer> where TAnswer : FormAnswerBase<TAnswer>
    {
        public string Name { get; set; }
        public FormElementType Type { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// When true, GetAnswerText returns null. When hidden answers are not shown,
        /// CanGenerallyDisplay hides any answer where this has a value, so false hides the answer
        /// just as true does.
        /// </summary>
        public bool? Irrelevant { get; set; }
        public bool? IsPersonalData { get; set; }

        /// <summary>
        /// Null marks a leaf answer (see IsUsableField). For select types it holds the options
        /// whose values GetMultipleAnswerText joins.
        /// </summary>
        public List<TAnswer> Answers { get; set; }

        #region Methods
        public bool IsFileAnswer()
        {
            return FormElementType.File == this.Type || FormElementType.Image == this.Type;
        }
        public bool IsInternal()
        {
            // These five reserved names are never displayed by CanGenerallyDisplay.
            return this.Name == "_id" || this.Name == "_language" || this.Name == "_version"
                || this.Name == "_extra_id" || this.Name == "_extra_version";
        }
        public bool IsUsableField()
        {
            return this.Answers == null;
        }

        public bool CanGenerallyDisplay(bool showHiddens, bool showGroups)
        {
            if (this.IsInternal())
                return false;

            // With showHiddens set, showGroups decides whether answers with children pass.
            // Otherwise Irrelevant must also be null. For example, a leaf with Irrelevant=false
            // passes only when showHiddens is true.
            return showHiddens ? (showGroups ? true : this.IsUsableField()) :
                    (!this.IsInternal() && (showGroups ? true : this.IsUsableField()) && !this.Irrelevant.HasValue);
        }

        public bool HasValue()
        {
            return this.Value != null;
        }

        public string GetAnswerText(IDateTimeFormatter dateTimeFormatter)
        {
            // The checks run in order: irrelevant gives null, a missing Value gives "", and only
            // then does the type choose how the text is built.
            if (this.Irrelevant == true)
            {
                return null;
            }

            var stypes = FormElementTypeUtility.FormSelectAllTypes;

            var timeTypes = FormElementTypeUtility.TimeTypes;

            if (HasValue())
            {
                if (timeTypes.Contains(this.Type))
                {
                    return dateTimeFormatter.UpdateDateText(this.Value, this.Type, false);
                }
                else
                {
                    // A select answer still needs a non-null Value to reach this branch, even
                    // though its text comes from Answers rather than Value.
                    return stypes.Contains(this.Type)
                        ? GetMultipleAnswerText(this.Answers)
                        : this.Value;
                }
            }

            return "";
        }
        
        /// <summary>
        /// The address stored in Value (as GeoAddress.ToDataString writes it); null without a value.
        /// </summary>
        public GeoAddress GetGeoAddress()
        {
            return GeoAddress.FromDataString(this.Value);
        }
        /// <summary>
        /// The position stored in Value ("lat lon altitude accuracy"); null without a value.
        /// </summary>
        public GeoPosition GetGeoPosition()
        {
            return this.HasValue() ? new GeoPosition(this.Value) : null;
        }

        /// <summary>
        /// The values of the chosen child answers (relevant and with a value), joined by ", ".
        /// </summary>
        protected static string GetMultipleAnswerText(List<TAnswer> answers)
        {
            if (answers == null)
                return "";
            // For example, children "Red", "Blue" and an irrelevant "Green" give "Red, Blue". A
            // child with a null Value is skipped, so no empty entry appears.
            return string.Join(", ", answers.Where(a => a.Irrelevant != true && a.HasValue()).Select(a => a.Value));
        }

        public string GetFileName()
        {
            return null;
        }
        public string GetFileGeo()
        {
            return null;
        }

        public string GetTaskId()
        {
            return null;
        }
        #endregion
    }
}
