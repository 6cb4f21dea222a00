/*
 * A page presenter owns a VPage and is set up by Initialise from an object array, then resumed,
 * released or exited. It shows alerts and info messages, keeps a busy state, handles app links,
 * and holds navigation parameters and its current data, page and entry.
 */
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
    public interface IPagePresenter
    {
        VPage VPage { get; }

        bool IsReady { get; }

        void Initialise(object[] parameters);

        void OnResume();

        void ShowAlert(string alertMessage);

        /// <summary>
        /// persistPastDetach is false when omitted.
        /// </summary>
        void ShowInfoMessage(string message, bool persistPastDetach = false);

        bool IsBusy { get; }

        /// <summary>
        /// forceUpdate and canBeUserCancelled are false when omitted.
        /// </summary>
        void SetBusy(bool isBusy, string busyMessage, bool forceUpdate = false, bool canBeUserCancelled = false);

        void UpdateBusy(string appendMessage);

        IContext Context { get; set; }

        void Release();

        bool OnIncomingAppLink(string url);

        /// <summary>
        /// Called by navigation when the screen is popped off its stack.
        /// </summary>
        void ExitScreen();

        object NavParameters { get; set; }

        object Data { get; }

        object CurrentPage { get; }

        object CurrentEntry { get; }

        bool IsExiting { get; set; }

        void ScreenRun(System.Action action);
    }
}
