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
            get { return 0; }
            set { }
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
            get { return 0;  }
		}

		public virtual int GetEvent(FormIndex index)
		{
            return 0;
		}

		public virtual bool IsIndexReadonly(FormIndex index)
		{
            return true;
		}

		public bool IsIndexRelevant(FormIndex index)
		{
            return true;
		}

		public virtual FormIndex FormIndex
		{
            get { return null; }
		}

		public virtual String[] Languages
		{
            get { return null; }
		}

		public virtual String FormTitle
		{
            get { return null; }
		}
		
		public virtual String Language
		{
			get { return null; }
			set { }
		}

		public virtual FormEntryCaption[] CaptionHierarchy
		{
            get { return null; }
		}
		
		public virtual FormEntryCaption GetCaptionPrompt(FormIndex index)
		{
            return null;
		}

		public virtual FormEntryCaption CaptionPrompt
		{
            get { return null; }
		}

		public virtual bool PostProcessInstance()
		{
            return true;
		}

		public virtual FormInstance Instance
		{
			get { return null; }
		}
		
        private bool IsFieldListHost(FormIndex index)
        {
           return true;
        }

		public virtual bool GetIndexIsInFieldList(FormIndex index)
		{
            return true;
		}

		public virtual bool IndexIsInFieldList
		{
			get { return true; }
		}

		/// <summary>
		/// With forceSet left at its default of false, the answer goes through the normal path.
		/// Passing true requests a forced set.
		/// </summary>
		public virtual AnswerValidationResult AnswerQuestion(IAnswerData data, bool forceSet = false)
		{
			return null;
		}

		public virtual AnswerValidationResult AnswerQuestion(FormIndex index, IAnswerData data, bool forceSet = false)
		{
			return null;
		}

		public AnswerValidationResult ValidateAnswer(FormIndex index, IAnswerData data) {
			return null;
		}

        public virtual bool SaveAnswer(FormIndex index, IAnswerData data, bool forceSet = false)
        {
            return true;
        }

        public virtual bool SaveAnswer(IAnswerData data, bool forceSet = false)
        {
            return true;          
        }
        
        public virtual int StepToNextEvent(bool stepOverGroup)
        {
            return 0;          
        }

        public int StepOverGroup()
        {
            return 0;
        }

        public virtual int StepToPreviousEvent()
        {
            return 0;
        }

        public virtual int JumpToIndex(FormIndex index)
        {
            return 0;
        }

		/// <summary>
		/// Takes an explicit question index, unlike the overload without arguments.
		/// </summary>
		public virtual void NewRepeat(FormIndex questionIndex)
		{
        }

		public virtual void NewRepeat()
		{

		}

		public virtual void DeleteRepeat()
		{

		}

		/// <summary>
		/// The index is optional and defaults to null when the caller has none to pass.
		/// </summary>
		public virtual FormEntryPrompt[] GetQuestionPrompts(FormIndex currentIndex = null)
		{
            return null;
		}

		public virtual FormEntryPrompt GetQuestionPrompt(FormIndex index)
		{
            return null;
		}

		public virtual FormEntryPrompt QuestionPrompt
		{
            get { return null; }
		}

		public virtual FormEntryCaption[] GetGroupsForCurrentIndex()
		{
            return null;
		}

		public virtual bool CurrentPageIsRepeatableGroup
		{
            get { return true; }
		}

		public virtual int LastRepeatGroupRepeatCount
		{
            get { return 0; }
		}

		public virtual FormEntryCaption LastRepeatGroup
		{
            get { return null; }
		}

		public FormEntryCaption CurrentPage
		{
            get { return null; }
		}

		public FormEntryCaption LastGroup
		{
			get { return null; }
		}

		public virtual int LastRepeatCount
		{
            get { return 0; }
		}

		public virtual String LastGroupText
		{
            get { return null; }
		}

		public FormDef FormDef
		{
            get { return null; }
		}

		private XPathReference GetSubmissionDataReference()
        {
            return null;
        }

		public virtual bool IsSubmissionEntireForm
		{
            get { return true; }
		}

		public virtual String GetSubmissionXml(XFormSerializingVisitor visitor)
        {
            return null;
        }

        private TreeElement FindDepthFirst(TreeElement parent, String name)
        {
            return null;
        }
        
        public virtual InstanceMetadata GetSubmissionMetadata()
        {
            return null;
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
