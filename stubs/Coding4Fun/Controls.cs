// Stand-in for the Coding4Fun phone controls: RoundButton and the MessagePrompt and AboutPrompt
// popups, which stay open on the phone's screen until the user dismisses them.
using System;
using System.Windows.Controls;
using WindowsPhone.Stubs;

namespace Coding4Fun.Phone.Controls
{
    public class RoundButton : Button
    {
    }

    public enum PopUpResult
    {
        Cancelled,
        Ok
    }

    /// <summary>
    /// These arguments are empty in this stub, unlike Coding4Fun's, which carry the popup's result,
    /// so handlers here cannot tell OK from Cancel.
    /// </summary>
    public class PopUpEventArgs<T, TPopUpResult> : EventArgs
    {
    }

    public abstract class PopUp<T> : Control
    {
        public event EventHandler<PopUpEventArgs<T, PopUpResult>> Completed;

        public void Show()
        {
            Handset.OpenPopup(this, () => Completed?.Invoke(this, new PopUpEventArgs<T, PopUpResult>()));
        }
    }

    public class MessagePrompt : PopUp<string>
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public override string ToString()
        {
            return Title + ": " + Message;
        }
    }

    public class AboutPrompt : PopUp<object>
    {
        public string Title { get; set; }

        public string VersionNumber { get; set; }

        public object Footer { get; set; }

        public object Body { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, version {1}: {2} {3}", Title, VersionNumber, (Body as TextBlock)?.Text ?? Body, Footer);
        }
    }
}
