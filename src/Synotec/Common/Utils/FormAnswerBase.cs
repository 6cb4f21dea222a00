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

        public bool? Irrelevant { get; set; }
        public bool? IsPersonalData { get; set; }

        public List<TAnswer> Answers { get; set; }

        #region Methods
        public bool IsFileAnswer()
        {
            return FormElementType.File == this.Type || FormElementType.Photo == this.Type || FormElementType.PDF == this.Type;
        }
        public bool IsInternal()
        {
            // These names are never displayed by CanGenerallyDisplay.
            return this.Name == "_id" || this.Name == "_language" || this.Name == "_version"
                || this.Name == "_extra_id" || this.Name == "_extra_version";
        }
        public bool IsUsableField()
        {
            // An answer with a child list is a group, not a usable field.
            return this.Answers == null;
        }

        /// <summary>
        /// When hiddens are not shown, any Irrelevant value hides the answer, false included.
        /// </summary>
        public bool CanGenerallyDisplay(bool showHiddens, bool showGroups)
        {
            if (this.IsInternal())
                return false;

            return showHiddens ? (showGroups ? true : this.IsUsableField()) :
                    (!this.IsInternal() && (showGroups ? true : this.IsUsableField()) && !this.Irrelevant.HasValue);
        }

        public bool HasValue()
        {
            return this.Value != null;
        }

        public string GetAnswerText(IDateTimeFormatter dateTimeFormatter)
        {
            // Irrelevant answers return null rather than empty text, while answers without a value
            // return empty text.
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
                    // Select types build their text from the child answers, and only when Value
                    // itself is non-null.
                    return stypes.Contains(this.Type)
                        ? GetMultipleAnswerText(this.Answers)
                        : this.Value;
                }
            }

            return "";
        }
        
        public GeoAddress GetGeoAddress()
        {
            // Each part is Value with a suffix, so Value g1 gives route g1_route. All parts are
            // null unless IsLastAnswerInTemplate.
            return new GeoAddress
            {
                route = this.IsLastAnswerInTemplate() ? $"{this.Value}_route" : null,
                locality = this.IsLastAnswerInTemplate() ? $"{this.Value}_locality" : null,
                country = this.IsLastAnswerInTemplate() ? $"{this.Value}_country" : null,
                post_code = this.IsLastAnswerInTemplate() ? $"{this.Value}_post_code" : null
            };
        }
        public GeoPosition GetGeoPosition()
        {
            // Speed takes the raw Value, while the other parts add a suffix.
            return new GeoPosition
            {
                speed = this.IsLastAnswerInTemplate() ? this.Value : null,
                altitude = this.IsLastAnswerInTemplate() ? $"{this.Value}_alt" : null,
                altitude_accuracy = this.IsLastAnswerInTemplate() ? $"{this.Value}_alt_acc" : null,
                heading = this.IsLastAnswerInTemplate() ? $"{this.Value}_heading" : null,
                longitude = this.IsLastAnswerInTemplate() ? $"{this.Value}_long" : null,
                latitude = this.IsLastAnswerInTemplate() ? $"{this.Value}_lat" : null,
                accuracy = this.IsLastAnswerInTemplate() ? $"{this.Value}_acc" : null
            };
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
