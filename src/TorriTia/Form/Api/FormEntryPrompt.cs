/*
 * Presents the TreeElement at one form index as a prompt, extending FormEntryCaption with answer
 * value, data and control type, constraint text, and required and read-only state. The constructor
 * resolves the element once, and the properties read from it on each access. A static table,
 * filled once per type, maps answer data types to number formatters: decimals get no minimum
 * number of fraction digits, integers get no fraction digits and at most 18 integer digits. The
 * read-only force flag comes from the caller and is combined with the element's own state.
 */
namespace TorriTia.Form.Api
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Synotec.Common.Utils;
    using TorriTia.Core.Model;
    using TorriTia.Core.Model.Data;
    using TorriTia.Core.Model.Instance;

    public partial class FormEntryPrompt : FormEntryCaption
    {
        public const string DSWIDGET = "datasource";
        /// <summary>
        /// Bound to the element at the constructor's index; each state property reads it.
        /// </summary>
        internal TreeElement mTreeElement;
        internal bool dynamicChoicesPopulated;
        private bool forceReadonly;
        private NumberFormatter numberFormatter;
        /// <summary>
        /// Shared by all prompts and keyed by the IAnswerData implementation type.
        /// </summary>
        private static Dictionary<Type, NumberFormatter> numberFormatters;
        private FormElementBase parentElement;
        private CultureInfo displayCulture;
        private List<TreeElement> dependencyElements;
        private List<TreeElement> filterElements;
        private List<TreeElement> sourceElements;
        private List<TreeElement> targetElements;
        private FormIndex questionIndex;

        static FormEntryPrompt()
        {
            numberFormatters = new Dictionary<Type, NumberFormatter>();
            numberFormatters.Add(typeof(DecimalData), new NumberFormatter { MinFractionDigits = 0 });
            numberFormatters.Add(typeof(IntegerData), new NumberFormatter { MaxFractionDigits = 0, MaxIntegerDigits = 18 });
        }

        public FormEntryPrompt()
        {
        }

        public FormEntryPrompt(FormDef form, FormIndex index, bool forceReadonly) : base(form, index)
        {
            this.forceReadonly = forceReadonly;
            this.mTreeElement = form.GetChild(index);
        }

        /// <summary>
        /// Looks up the index of the element's parent by reference, then steps one level up from
        /// that index. Returns null when there is no parent, when that step reaches the beginning
        /// of the form, or when no element exists there; otherwise returns the element's
        /// single-type container view.
        /// </summary>
        public FormElementBase ParentTableOrGallery
        {
            get
            {
                if (this.mTreeElement.Parent == null)
                {
                    return null;
                }
                FormIndex index = this.form.GetFormIndexByReference(this.mTreeElement.Parent.GetRef());
                if (!index.parent().IsBeginningOfFormIndex)
                {
                    TreeElement child = this.form.GetChild(index.parent());
                    if (child != null)
                    {
                        return child.asSingleTypeFormContainer();
                    }
                }
                return null;
            }
        }

        public virtual int ControlType
        {
            get
            {
                return this.mTreeElement.GetControlType();
            }
        }

        public virtual int DataType
        {
            get
            {
                return this.mTreeElement.DataType;
            }
        }

        public CultureInfo DisplayCulture
        {
            get
            {
                return this.displayCulture;
            }
            set
            {
                this.displayCulture = value;
            }
        }

        public virtual IAnswerData AnswerValue
        {
            get
            {
                return this.mTreeElement.GetValue();
            }
        }

        public virtual string ConstraintText
        {
            get
            {
                // Passes null where GetConstraintText takes its optional argument.
                return this.GetConstraintText(null);
            }
        }

        public string EvalFormula(string formula)
        {
            return this.EvalFormula(formula, null);
        }

        public virtual bool IsRequired
        {
            get
            {
                return this.mTreeElement.Required;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                // IsReadOnlyIgnoreForce gives the element's own state without the forced flag.
                return (this.forceReadonly || this.IsReadOnlyIgnoreForce);
            }
        }

        public bool IsReadOnlyIgnoreForce
        {
            get
            {
                return this.mTreeElement.IsReadOnly();
            }
        }
    }
}
