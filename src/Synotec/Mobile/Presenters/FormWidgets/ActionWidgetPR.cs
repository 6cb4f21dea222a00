using Synotec.Mobile.Main;
using Synotec.Mobile.Presenters.FormPages;
using Synotec.Mobile.UI;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using System;
using System.Linq;
namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Presenter for a field whose answer is a form event raised by tapping a button. It returns no
    /// answer data.
    /// </summary>
    public class ActionWidgetPR : FormWidgetPresenter<ActionVWidget>, IGetsExternalData
    {
        protected override void InitialiseView()
        {

            base.InitialiseView();

            var sp = VStack.AddChildView(new VStackPanel(_v as IIdable));
            sp.AddHandlers(ButtonTapped);
        }

        #region IGetsExternalData
        /// <summary>
        /// The setter ignores writes, so this widget always reports that it is waiting and always
        /// triggers.
        /// </summary>
        public bool IsWaitingForData { get => true; set { } }
        public string ResultValue { get => null; }
        public bool AlwaysTrigger { get => true; }
        #endregion

        protected override bool DisplaySmall { get => true; }

        protected bool ResultVisible(VVisualElement v)
        {
            return true;
        }

        public string ButtonText(int position)
        {
            var evts = _v.EventSet;
            return evts[position];
        }

        public bool ButtonVisible(int position)
        {
            var evts = _v.EventSet;
            // Positions at or beyond the event count are hidden. When no events are populated,
            // every defined position shows.
            if (evts.Count <= position)
                return false;
            else
                return _v.PopulatedEvents.Count == 0 || _v.PopulatedEvents.Contains(position);
        }

        public void ButtonTapped(VVisualElement v)
        {
            // The tapped view's tag holds the event position as text, and int.Parse throws if it
            // is not numeric.
            var idx = int.Parse((v as IIdable).ViewTag);
            VFormMain.RaiseFormElementChange(_v, FormElementStateChange.ValueChanged, idx.ToString());

        }


        void HandleExternalResult(string result)
        {
            
        }

        public override void ClearAnswer()
        {
        }
        public override IAnswerData GetAnswer()
        {
            return null;
        }

        private string ResultText(VLabel a)
        {
            return null;
        }

        private bool ResultControlVisible(VControl a)
        {
            return true;
        }

    }
}
