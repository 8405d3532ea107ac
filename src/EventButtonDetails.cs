using UnityEngine.Events;

/// <summary>
/// A dialog button: its caption and what it does besides closing the dialog (null: only closes).
/// </summary>
public class EventButtonDetails
{
    public string buttonTitle;
    public UnityAction action;

    public EventButtonDetails(string buttonTitle, UnityAction action = null)
    {
        this.buttonTitle = buttonTitle;
        this.action = action;
    }
}
