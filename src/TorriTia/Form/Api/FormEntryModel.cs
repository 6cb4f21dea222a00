/*
 * Tracks a current position in a FormDef and answers questions about the element at that position
 * or at any given index: entry type, prompts, captions, read-only and relevance state, and
 * compound children. Most members resolve an index to a TreeElement through Form.GetChild and read
 * one property from it, and each parameterless member forwards CurrentIndex to its index-taking
 * twin. SetQuestionIndex moves the position and replaces the form's evaluation context in the same
 * step. IncrementIndex walks forward through indices and drives both the caption hierarchy and the
 * compound-index scan. The read-only flag fixed at construction overrides every element's own
 * read-only state.
 */
namespace TorriTia.Form.Api
{
    using System.Collections.Generic;
    using TorriTia.Core.Model;
    using TorriTia.Core.Model.Condition;
    using TorriTia.Core.Model.Data;
    using TorriTia.Core.Model.Instance;
    using TorriTia.Core.Model.Util;
    using TorriTia.Core.Util;

    public partial class FormEntryModel
    {
        /// <summary>
        /// Holds one of the RepeatStructure constants and is exposed unchanged through
        /// RepeatStructure.
        /// </summary>
        private int repeatStructure;
        /// <summary>
        /// When true, IsIndexReadonly reports true for every index without looking at the element.
        /// </summary>
        private bool readOnlyMode;
        public const int RepeatStructureLinear = 1;
        public const int RepeatStructureNonLinear = 2;

        /// <summary>
        /// Passes 2 as the repeat structure, which equals RepeatStructureNonLinear.
        /// </summary>
        public FormEntryModel(FormDef form, bool isReadOnlyMode) : this(form, 2, isReadOnlyMode)
        {
        }

        public FormEntryModel(FormDef form, int repeatStructure, bool isReadOnlyMode)
        {
            this.Form = form;
            this.repeatStructure = repeatStructure;
            this.readOnlyMode = isReadOnlyMode;
            // Until SetQuestionIndex is called, Event, QuestionPrompt and the other
            // current-position members refer to the beginning-of-form index.
            this.CurrentIndex = FormIndex.CreateBeginningOfFormIndex();
        }

        public virtual int GetEvent(FormIndex index)
        {
            // The event code is the element's form entry type; IsIndexCompoundContainer compares
            // the same value with 1.
            return this.GetTreeElement(index).GetFormEntryType();
        }

        protected internal TreeElement GetTreeElement(FormIndex index)
        {
            return this.Form.GetChild(index);
        }

        public int Event
        {
            get
            {
                return this.GetEvent(this.CurrentIndex);
            }
        }

        public string FormTitle
        {
            get
            {
                return (string) this.Form.Title;
            }
        }

        public FormEntryPrompt GetQuestionPrompt(FormIndex index)
        {
            // The force flag comes from IsIndexReadonly, so model-wide read-only mode makes the
            // prompt read-only even for an editable element.
            return new FormEntryPrompt(this.Form, index, this.IsIndexReadonly(index));
        }

        public FormEntryPrompt QuestionPrompt
        {
            get
            {
                return this.GetQuestionPrompt(this.CurrentIndex);
            }
        }

        public FormEntryCaption GetCaptionPrompt(FormIndex index)
        {
            return new FormEntryCaption(this.Form, index);
        }

        public FormEntryCaption CaptionPrompt
        {
            get
            {
                return this.GetCaptionPrompt(this.CurrentIndex);
            }
        }

        public string[] Languages
        {
            get
            {
                // Languages, and Language below, are read from and written to the form's
                // localizer.
                return this.Form.Locate().getLanguages();
            }
        }

        public int CompletedRelevantQuestionCount
        {
            get
            {
                return 0;                
            }
        }
        
        public int TotalRelevantQuestionCount
        {
            get
            {
                return 0;
            }
        }


        public int NumQuestions
        {
            get
            {
                return -1;
            }
        }



        public FormIndex CurrentIndex { get; private set; }

        public string Language
        {
            get
            {
                return this.Form.Locate().getLocale();
            }
            set
            {
                this.Form.Locate().setLocale(value);
            }
        }


        public void SetQuestionIndex(FormIndex index)
        {
            this.CurrentIndex = index;
            // The evaluation context is rebuilt with a null first argument and the index's
            // TargetForm, so expressions evaluated on Form afterwards follow the new position.
            this.Form.setEvaluationContext(new EvaluationContext(null, index.TargetForm));
        }

        public FormDef Form { get; private set; }

        /// <summary>
        /// Adds the index's own caption when it is a relevant, non-empty leaf that is not a
        /// compound child, then walks forward from the next index while it stays in the form,
        /// adding each index that passes the compound-group test below.
        /// </summary>
        public FormEntryCaption[] GetCaptionHierarchy(FormIndex index)
        {
            FormIndex iIndex = this.IncrementIndex(index);
            TreeElement element = this.Form.GetChild(index);
            TreeElement element2 = this.Form.GetChild(iIndex);
            List<FormEntryCaption> list = new List<FormEntryCaption>();
            if (((!element.IsEmpty() && (element.GetNumChildren() == 0)) && (this.IndexIsInRelevantGroup(index) && this.IsIndexRelevant(index))) && !this.IsIndexCompoundXElement(index))
            {
                list.Add(this.GetCaptionPrompt(index));
            }
            FormIndex index3 = iIndex;
            // index4 only mirrors index3, so the loop stops when IncrementIndex returns null or
            // the index leaves the form.
            for (FormIndex index4 = index3; (index4 != null) && index3.IsInForm; index4 = index3)
            {
                TreeElement element3 = this.Form.GetChild(index3);
                if (element3 == null)
                {
                    // When no element exists at index3, the main instance root stands in so the
                    // property reads below have an element to use.
                    element3 = this.Form.MainInstance.Root;
                }
                // Inside the loop only index3 changes: the tests on index, element2 and the
                // parameterless compound-container check give the same answer on every pass, so
                // they either allow or block every candidate at once.
                if (((((element3.Multiplicity != -1) || (element3.GetNumChildren() <= 0)) && this.IsIndexInCompoundGroup(index3)) && (!this.IsIndexCompoundXElement(index3) && !this.IsIndexCompoundContainer(index3))) && ((!this.IsIndexCompoundContainer() && (this.IndexIsInRelevantGroup(index) && this.IsIndexRelevant(index))) && ((element2.Multiplicity == -1) || !element2.IsRelevant())))
                {
                    list.Add(this.GetCaptionPrompt(index3));
                }
                index3 = this.IncrementIndex(index3);
            }
            FormEntryCaption[] captionArrayAllowNull = list.ToArray();
            if (captionArrayAllowNull.Length == 0)
            {
                // An empty hierarchy is returned as null rather than as an empty array, so callers
                // must check for null.
                return null;
            }
            return captionArrayAllowNull;
        }

        public FormEntryCaption[] CaptionHierarchy
        {
            get
            {
                return this.GetCaptionHierarchy(this.CurrentIndex);
            }
        }

        public bool IsIndexReadonly(FormIndex index)
        {
            if (this.readOnlyMode)
            {
                return true;
            }
            TreeElement element = this.Form.GetChild(index);
            if (element != null)
            {
                return element.IsReadOnly();
            }
            // An index that resolves to no element is treated as read-only.
            return true;
        }

        public bool IsIndexReadonly()
        {
            return this.IsIndexReadonly(this.CurrentIndex);
        }

        public bool IsIndexRelevant(FormIndex index)
        {
            return this.Form.GetChild(index).IsRelevant();
        }

        public bool IsIndexRelevant()
        {
            return this.IsIndexRelevant(this.CurrentIndex);
        }

        public bool IsIndexCompoundContainer(FormIndex index)
        {
            TreeElement element = this.Form.GetChild(index);
            // Multiplicity -1 marks a compound child, as in IsIndexCompoundXElement; such an
            // element counts as a container only if its entry type is also 1.
            if (element.Multiplicity == -1)
            {
                return (element.GetFormEntryType() == 1);
            }
            return false;
        }

        public bool IsIndexCompoundXElement(FormIndex index)
        {
            return (this.Form.GetChild(index).Multiplicity == -1);
        }

        public FormIndex[] CompoundIndices
        {
            get
            {
                return this.GetCompoundIndices(this.CurrentIndex);
            }
        }

        public FormIndex[] GetCompoundIndices(FormIndex container)
        {
            List<FormIndex> list = new List<FormIndex>();
            // A null container scans from the beginning of the form; otherwise the scan starts at
            // the container's beginning of scope.
            FormIndex next = container == null ? FormIndex.CreateBeginningOfFormIndex() : container.BeginningOfScope;
            // Keeps the indices whose element has multiplicity -1, in walk order: children with
            // multiplicities -1, 0 and -1 yield the first and the third.
            while ((null != next) && next.IsInScope(container))
            {
                TreeElement element = this.Form.GetChild(next);
                if (element.Multiplicity == -1)
                {
                    list.Add(next);
                }
                next = this.IncrementIndex(next, false);
            }
            // Copies the collected indices into an array of exactly the same length and order.
            FormIndex[] indexArray = new FormIndex[list.Count];
            int num = 0;
            foreach (FormIndex index3 in list)
            {
                indexArray[num++] = index3;
            }
            return indexArray;
        }

        public int RepeatStructure
        {
            get
            {
                return this.repeatStructure;
            }
        }

        public FormIndex IncrementIndex(FormIndex index)
        {
            return this.IncrementIndex(index, true);
        }

        private bool IsInNewRepeat(FormElementBase element)
        {
            // The answer comes from the parent's NewRepeat flag, not from the element itself.
            return element.Parent.NewRepeat;
        }
    }
}
