// Stand-in for Stan's Assets Mobile Native Popups (MNPopup): the phone's dialog. Show prints it and it stays open
// until the host or a test presses one of its buttons (Press) or closes it (Dismiss); until then nothing is called.
using System;
using System.Collections.Generic;

public class MNPopup
{
    /// <summary>Stand-in only: the dialogs shown and not answered yet.</summary>
    public static readonly List<MNPopup> OpenPopups = new List<MNPopup>();

    public readonly string Title;
    public readonly string Message;
    readonly List<KeyValuePair<string, Action>> m_actions = new List<KeyValuePair<string, Action>>();
    readonly List<Action> m_dismissListeners = new List<Action>();

    public MNPopup(string title, string message)
    {
        Title = title;
        Message = message;
    }

    public void AddAction(string title, Action callback) { m_actions.Add(new KeyValuePair<string, Action>(title, callback)); }

    public void AddDismissListener(Action callback) { m_dismissListeners.Add(callback); }

    public void Show()
    {
        string[] titles = m_actions.ConvertAll(a => a.Key).ToArray();
        Console.WriteLine("Dialog: " + Title + " - " + Message + " [" + string.Join("] [", titles) + "]");
        lock (OpenPopups) OpenPopups.Add(this);
    }

    /// <summary>Stand-in only: the player presses the button with this title.</summary>
    public void Press(string buttonTitle)
    {
        int index = m_actions.FindIndex(a => a.Key == buttonTitle);
        if (index < 0) throw new ArgumentException("The dialog has no button " + buttonTitle);
        lock (OpenPopups) OpenPopups.Remove(this);
        Console.WriteLine("Dialog: pressed " + buttonTitle);
        m_actions[index].Value?.Invoke();
    }

    /// <summary>Stand-in only: the player closes the dialog without pressing a button.</summary>
    public void Dismiss()
    {
        lock (OpenPopups) OpenPopups.Remove(this);
        Console.WriteLine("Dialog: dismissed");
        foreach (Action listener in m_dismissListeners) listener?.Invoke();
    }
}
