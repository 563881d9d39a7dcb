/*
 * Contract for a popup that asks a yes-or-no question and delivers its answer as an Async result.
 */
using Fennelia.Utilities;

namespace SongsOfConquest.Client.Menu.Popup
{
    public interface IPopup
    {
        Async<PopupResult> AskQuestion(string title, string text, string yes, string no);
    }

    public struct PopupResult
    {
        public bool Success;
    }
}
