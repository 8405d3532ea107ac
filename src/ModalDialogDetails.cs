/*
 * Carries the content of one modal dialog. The first constructor takes the question and up to
 * three buttons, leaving unused ones null and both fades off. The second takes a single button and
 * sets whether the dialog fades in and out. questionSprite and contentObjects are set on the
 * instance after it is built, as neither constructor takes them.
 */
using UnityEngine;

/// <summary>
/// What UIManager.ShowDialog shows: a question with an optional picture and objects below it, and
/// one to three buttons.
/// </summary>
public class ModalDialogDetails
{
    public string question;
    public Sprite questionSprite;
    public GameObject[] contentObjects;
    public EventButtonDetails button1Details;
    public EventButtonDetails button2Details;
    public EventButtonDetails button3Details;
    public bool isFadingIn;
    public bool isFadingOut;

    public ModalDialogDetails(string question, EventButtonDetails button1Details,
        EventButtonDetails button2Details = null, EventButtonDetails button3Details = null)
    {
        this.question = question;
        this.button1Details = button1Details;
        this.button2Details = button2Details;
        this.button3Details = button3Details;
    }

    public ModalDialogDetails(string question, EventButtonDetails button1Details, bool isFadingIn, bool isFadingOut)
    {
        this.question = question;
        this.button1Details = button1Details;
        this.isFadingIn = isFadingIn;
        this.isFadingOut = isFadingOut;
    }
}
