// Stands in for the native pop-up plugin's one-button message dialog.
using System;

public class MobileNativeMessage
{
    /// <summary>The dialog on screen, or null; creating a dialog opens it.</summary>
    public static MobileNativeMessage Current { get; internal set; }

    public readonly string Title, Message, Button;
    public event Action OnComplete;

    public MobileNativeMessage(string title, string message, string ok)
    {
        Title = title;
        Message = message;
        Button = ok;
        Current = this;
    }

    /// <summary>Presses the button: the dialog closes, then OnComplete fires.</summary>
    public void Press()
    {
        Current = null;
        OnComplete?.Invoke();
    }
}
