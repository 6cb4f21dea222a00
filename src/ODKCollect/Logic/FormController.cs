using System;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Instance;
using TorriTia.Model.Xform;
using TorriTia.Form.Api;
using TorriTia.Model;
using TorriTia.Core.Util;
using TorriTia.Core.Model.Data.Helper;
using Exception = System.Exception;

namespace ODKCollect.Logic
{
	/// <summary>
	/// Wraps a FormEntryController and exposes navigation, answering, language and submission calls
	/// over one form.
	/// </summary>
	public class FormController
    {
		private TorriTia.Form.Api.FormEntryController mFormEntryController;
		/// <summary>
		/// Holds the designer revision separately from the wrapped entry controller.
		/// </summary>
		private int mXFormDesignerRev;

		/// <summary>
		/// Named values for the boolean group-stepping argument, so call sites do not pass a bare
		/// true or false.
		/// </summary>
		public const bool STEP_INTO_GROUP = true;
		public const bool STEP_OVER_GROUP = false;

        public int DesignerRev
        {
            get { return mXFormDesignerRev; }
            set { mXFormDesignerRev = value; }
        }

		private static readonly string Tag = "XFormController";

		/// <summary>
		/// Keeps the given entry controller. Besides it, this class holds only the designer
		/// revision field.
		/// </summary>
		public FormController(TorriTia.Form.Api.FormEntryController fec)
		{
			mFormEntryController = fec;
		}

		// Hozizontal index interactions (questions, groups)

		public virtual int Event
		{
            get { return GetEvent(FormIndex);  }
		}

		/// <summary>
		/// The entry controller's event, except at a repeat's template, where the user is asked
		/// whether to add a repeat.
		/// </summary>
		public virtual int GetEvent(FormIndex index)
		{
            if (index.IsRepeatJuncture)
            {
                return FormEntryController.EVENT_PROMPT_NEW_REPEAT;
            }
            return mFormEntryController.GetEvent(index);
		}

		public virtual bool IsIndexReadonly(FormIndex index)
		{
            return mFormEntryController.Model.IsIndexReadonly(index);
		}

		public bool IsIndexRelevant(FormIndex index)
		{
            return mFormEntryController.Model.IsIndexRelevant(index);
		}

		public virtual FormIndex FormIndex
		{
            get { return mFormEntryController.Model.CurrentIndex; }
		}

		public virtual String[] Languages
		{
            get { return mFormEntryController.Model.Languages; }
		}

		public virtual String FormTitle
		{
            get { return mFormEntryController.Model.FormTitle; }
		}
		
		public virtual String Language
		{
			get { return mFormEntryController.Language; }
			set { mFormEntryController.Language = value; }
		}

		public virtual FormEntryCaption[] CaptionHierarchy
		{
            get { return mFormEntryController.Model.CaptionHierarchy; }
		}
		
		public virtual FormEntryCaption GetCaptionPrompt(FormIndex index)
		{
            return mFormEntryController.Model.GetCaptionPrompt(index);
		}

		public virtual FormEntryCaption CaptionPrompt
		{
            get { return mFormEntryController.Model.CaptionPrompt; }
		}

		/// <summary>
		/// Fills the values due when the form is finished (an end time asked for by a preload)
		/// and evaluates the form once more. True when a value was filled.
		/// </summary>
		public virtual bool PostProcessInstance()
		{
            bool changed = false;
            foreach (TorriTia.Xform.Parse.DataBinding b in FormDef.Bindings)
            {
                if (b.Preload != "timestamp" || b.PreloadParams != "end")
                {
                    continue;
                }
                foreach (TreeReference r in Instance.ExpandReference(b.GenericRef))
                {
                    Instance.ResolveReference(r).SetValue(new StringData(DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
                    changed = true;
                }
            }
            FormDef.Recompute();
            return changed;
		}

		public virtual FormInstance Instance
		{
			get { return FormDef.MainInstance; }
		}
		
        /// <summary>
        /// A group shown as one page: appearance "field-list".
        /// </summary>
        private bool IsFieldListHost(FormIndex index)
        {
           GroupDef group = FormDef.GetChild(index) as GroupDef;
           return group != null && group.AppearanceAttr != null && group.AppearanceAttr.Contains("field-list");
        }

		/// <summary>
		/// Whether the index is a field-list group or lies in one.
		/// </summary>
		public virtual bool GetIndexIsInFieldList(FormIndex index)
		{
            return GetFieldListHost(index) != null;
		}

		private FormIndex GetFieldListHost(FormIndex index)
		{
            if (index == null || !index.IsInForm)
            {
                return null;
            }
            for (TreeElement e = FormDef.GetChild(index); e != null && e.Parent != null; e = e.Parent)
            {
                FormIndex at = FormDef.GetFormIndexByReference(e.GetRef());
                if (IsFieldListHost(at))
                {
                    return at;
                }
            }
            return null;
		}

		public virtual bool IndexIsInFieldList
		{
			get { return GetIndexIsInFieldList(FormIndex); }
		}

		/// <summary>
		/// With forceSet left at its default of false, the answer goes through the normal path.
		/// Passing true requests a forced set.
		/// </summary>
		public virtual AnswerValidationResult AnswerQuestion(IAnswerData data, bool forceSet = false)
		{
			return AnswerQuestion(FormIndex, data, forceSet);
		}

		/// <summary>
		/// A read-only question keeps its value and passes; otherwise the answer is checked and,
		/// unless it is a missing required answer, saved.
		/// </summary>
		public virtual AnswerValidationResult AnswerQuestion(FormIndex index, IAnswerData data, bool forceSet = false)
		{
			if (IsIndexReadonly(index))
			{
				return AnswerValidationResult.SuccessResult();
			}
			return mFormEntryController.AnswerQuestion(index, data, forceSet);
		}

		public AnswerValidationResult ValidateAnswer(FormIndex index, IAnswerData data) {
			return mFormEntryController.ValidateAnswer(index, data);
		}

        public virtual bool SaveAnswer(FormIndex index, IAnswerData data, bool forceSet = false)
        {
            if (IsIndexReadonly(index))
            {
                return true;
            }
            return mFormEntryController.SaveAnswer(index, data, forceSet);
        }

        public virtual bool SaveAnswer(IAnswerData data, bool forceSet = false)
        {
            return SaveAnswer(FormIndex, data, forceSet);
        }
        
        /// <summary>
        /// Steps to the next question, repeat prompt, field-list group or the end. With
        /// STEP_OVER_GROUP at a field-list group, the questions in it are passed over; with
        /// STEP_INTO_GROUP they are visited.
        /// </summary>
        public virtual int StepToNextEvent(bool stepOverGroup)
        {
            if (stepOverGroup == STEP_OVER_GROUP && IsFieldListHost(FormIndex))
            {
                return StepOverGroup();
            }
            int ev;
            do
            {
                FormIndex before = FormIndex;
                mFormEntryController.StepToNextEvent();
                if (FormIndex == before && !before.IsEndOfFormIndex)
                {
                    mFormEntryController.JumpToIndex(FormDef.Next(before, true));
                }
                ev = Event;
            } while ((ev == FormEntryController.EVENT_GROUP || ev == FormEntryController.EVENT_REPEAT) && !IsFieldListHost(FormIndex));
            return ev;
        }

        /// <summary>
        /// Jumps past everything in the group at the current index.
        /// </summary>
        public int StepOverGroup()
        {
            FormIndex group = FormIndex;
            FormIndex next = FormDef.Next(group, true);
            while (next.IsInForm && group.Reference != null && group.Reference.IsParentOf(next.Reference, true))
            {
                next = FormDef.Next(next, true);
            }
            return JumpToIndex(next);
        }

        /// <summary>
        /// Steps back to the previous question, repeat prompt or field-list group (a question in
        /// a field list gives its group), or the beginning.
        /// </summary>
        public virtual int StepToPreviousEvent()
        {
            int ev;
            do
            {
                FormIndex before = FormIndex;
                mFormEntryController.StepToPreviousEvent();
                if (FormIndex == before && !before.IsBeginningOfFormIndex)
                {
                    mFormEntryController.JumpToIndex(FormDef.Previous(before));
                }
                FormIndex host = GetFieldListHost(FormIndex);
                if (host != null && host != FormIndex)
                {
                    mFormEntryController.JumpToIndex(host);
                }
                ev = Event;
            } while ((ev == FormEntryController.EVENT_GROUP || ev == FormEntryController.EVENT_REPEAT) && !IsFieldListHost(FormIndex));
            return ev;
        }

        public virtual int JumpToIndex(FormIndex index)
        {
            mFormEntryController.JumpToIndex(index);
            return Event;
        }

		/// <summary>
		/// Takes an explicit question index, unlike the overload without arguments.
		/// </summary>
		public virtual void NewRepeat(FormIndex questionIndex)
		{
            mFormEntryController.NewRepeat(questionIndex);
        }

		/// <summary>
		/// Adds a repeat instance at the repeat prompt (or in a repeat) and moves into it.
		/// </summary>
		public virtual void NewRepeat()
		{
			NewRepeat(FormIndex.IsRepeatJuncture ? FormIndex : FormIndex.RepeatParent ?? FormIndex);
		}

		/// <summary>
		/// Deletes the repeat instance the index is in and moves to what follows it.
		/// </summary>
		public virtual void DeleteRepeat()
		{
			FormIndex repeat = FormIndex.RepeatParent;
			if (repeat == null)
			{
				return;
			}
			FormIndex before = FormDef.Previous(repeat);
			mFormEntryController.DeleteRepeat();
			mFormEntryController.JumpToIndex(FormDef.Next(before, true));
		}

		/// <summary>
		/// The index is optional and defaults to null when the caller has none to pass.
		/// The prompts at an index: the relevant questions of a field-list group, or the one
		/// question; none elsewhere.
		/// </summary>
		public virtual FormEntryPrompt[] GetQuestionPrompts(FormIndex currentIndex = null)
		{
            FormIndex index = currentIndex ?? FormIndex;
            System.Collections.Generic.List<FormEntryPrompt> prompts = new System.Collections.Generic.List<FormEntryPrompt>();
            TreeElement element = FormDef.GetChild(index);
            if (element is Question)
            {
                prompts.Add(GetQuestionPrompt(index));
            }
            else if (element is GroupDef)
            {
                foreach (FormIndex i in FormDef.GetIndices(true))
                {
                    if (index.Reference.IsParentOf(i.Reference, true) && FormDef.GetChild(i) is Question)
                    {
                        prompts.Add(GetQuestionPrompt(i));
                    }
                }
            }
            return prompts.ToArray();
		}

		public virtual FormEntryPrompt GetQuestionPrompt(FormIndex index)
		{
            return mFormEntryController.Model.GetQuestionPrompt(index);
		}

		public virtual FormEntryPrompt QuestionPrompt
		{
            get { return mFormEntryController.Model.QuestionPrompt; }
		}

		/// <summary>
		/// The captions of the groups holding the current question, outermost first; null when
		/// the index is not a question.
		/// </summary>
		public virtual FormEntryCaption[] GetGroupsForCurrentIndex()
		{
            TreeElement element = FormDef.GetChild(FormIndex);
            if (!(element is Question))
            {
                return null;
            }
            System.Collections.Generic.List<FormEntryCaption> groups = new System.Collections.Generic.List<FormEntryCaption>();
            for (TreeElement p = element.Parent; p != null; p = p.Parent)
            {
                if (p is GroupDef)
                {
                    groups.Insert(0, GetCaptionPrompt(FormDef.GetFormIndexByReference(p.GetRef())));
                }
            }
            return groups.ToArray();
		}

		public virtual bool CurrentPageIsRepeatableGroup
		{
            get
            {
                TreeElement element = FormDef.GetChild(FormIndex);
                return element is GroupDef && element.Repeatable;
            }
		}

		/// <summary>
		/// The position of the innermost repeat instance holding the index, or -1 outside repeats.
		/// </summary>
		public virtual int LastRepeatGroupRepeatCount
		{
            get
            {
                FormIndex repeat = FormIndex.RepeatParent;
                return repeat == null ? -1 : repeat.Reference.GetMultLast();
            }
		}

		public virtual FormEntryCaption LastRepeatGroup
		{
            get
            {
                FormIndex repeat = FormIndex.RepeatParent;
                return repeat == null ? null : GetCaptionPrompt(repeat);
            }
		}

		public FormEntryCaption CurrentPage
		{
            get { return GetCaptionPrompt(FormIndex); }
		}

		/// <summary>
		/// The caption of the innermost group holding the index, or null.
		/// </summary>
		public FormEntryCaption LastGroup
		{
			get
			{
				FormEntryCaption[] groups = GetGroupsForCurrentIndex();
				if (groups == null)
				{
					TreeElement element = FormDef.GetChild(FormIndex);
					return element is GroupDef ? GetCaptionPrompt(FormIndex) : null;
				}
				return groups.Length == 0 ? null : groups[groups.Length - 1];
			}
		}

		public virtual int LastRepeatCount
		{
            get { return LastRepeatGroupRepeatCount; }
		}

		public virtual String LastGroupText
		{
            get
            {
                FormEntryCaption group = LastGroup;
                return group == null ? null : group.QuestionText;
            }
		}

		public FormDef FormDef
		{
            get { return mFormEntryController.Model.Form; }
		}

		/// <summary>
		/// The part of the instance the form's submission sends: all of it unless the submission
		/// names a reference.
		/// </summary>
		private XPathReference GetSubmissionDataReference()
        {
            TorriTia.Xform.Parse.SubmissionProfile profile = FormDef.SubmissionProfile;
            if (profile != null && profile.Reference != null && profile.Reference.TreeRef != null)
            {
                return profile.Reference;
            }
            return new XPathReference(TreeReference.RootRef());
        }

		/// <summary>
		/// True when the submission sends the whole instance (the root or the data element).
		/// </summary>
		public virtual bool IsSubmissionEntireForm
		{
            get { return GetSubmissionDataReference().TreeRef.Size() <= 1; }
		}

		public virtual String GetSubmissionXml(XFormSerializingVisitor visitor)
        {
            return visitor.GetSubmissionXml(Instance, GetSubmissionDataReference());
        }

        private TreeElement FindDepthFirst(TreeElement parent, String name)
        {
            for (int i = 0; i < parent.GetNumChildren(); i++)
            {
                TreeElement child = parent.GetChildAt(i);
                if (child.Multiplicity == TreeReference.INDEX_TEMPLATE)
                {
                    continue;
                }
                if (child.Name == name)
                {
                    return child;
                }
                TreeElement found = FindDepthFirst(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
        
        /// <summary>
        /// The instance id kept in the instance's meta/instanceID, or null when it has none.
        /// </summary>
        public virtual InstanceMetadata GetSubmissionMetadata()
        {
            TreeElement meta = FindDepthFirst(Instance.Root, "meta");
            TreeElement id = meta == null ? null : FindDepthFirst(meta, "instanceID");
            string instanceId = id == null || id.GetValue() == null ? null : id.GetValue().Uncast().GetString();
            return new InstanceMetadata(instanceId);
        }
        
        /// <summary>
        /// Immutable result of GetSubmissionMetadata. The internal constructor means only this
        /// assembly can create one. instanceId is readonly and is assigned once, in the
        /// constructor.
        /// </summary>
        public sealed class InstanceMetadata
        {
            public readonly string instanceId;
            internal InstanceMetadata(string instanceId)
            {
                this.instanceId = instanceId;
            }
        }
    }
}
