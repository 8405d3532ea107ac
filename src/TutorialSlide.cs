/*
 * A tutorial step configured in the inspector. Its progress lives in player prefs under keys built
 * from its id, so completion and action counts survive restarts. A slide starts either by its
 * slide number on its screen or by a start event. It counts occurrences of its exit event and
 * marks itself complete once the count reaches the required number. The callback set by Init fires
 * when it first becomes complete.
 */
using UnityEngine;
using I2.Loc;
#pragma warning disable 0649

[System.Serializable]
public class TutorialSlide
{
    public bool MirrorPosition { get { return mirrorPosition; } }
    public bool HasNoExit { get { return hasNoExit; } }
    public bool IsSequential { get { return !executedByEvent; } }
    public ScreenType ScreenType { get { return screen; } }
    public int ActionsNumberToComplete { get { return actionNumberToComplete; } }
    public int ActionsNumberMade
    {
        get
        {
            return Utility.GetIntPlayerPrefs("TUTORIAL_ACTIONS_NUMBER_" + id.ToUpper());
        }
        set
        {
            // Completion is set before the count is stored. With actionNumberToComplete 3, the
            // third exit event completes the slide.
            if (value >= actionNumberToComplete) Completed = true;
            Utility.SetIntPlayerPrefs("TUTORIAL_ACTIONS_NUMBER_" + id.ToUpper(), value);
        }
    }
    public bool Completed
    {
        get
        {
            return Utility.GetBoolPlayerPrefs("TUTORIAL_COMPLETE_" + id.ToUpper());
        }
        set
        {
            // The callback fires only on the change from not completed to completed, so setting
            // true again does not repeat it. Init must have been called first.
            if(value && !Completed) onCompleteCallback.Invoke(this); 
            Utility.SetBoolPlayerPrefs("TUTORIAL_COMPLETE_" + id.ToUpper(), value);
        }
    }
    public string SlideText { get { return LocalizationManager.GetTranslation("TUTORIAL_SLIDE_" + id.ToUpper()); } }

    [SerializeField]
    private string id;
    [SerializeField]
    private bool mirrorPosition;
    [SerializeField]
    private ScreenType screen;

    [SerializeField]
    private int slideNumber;

    [SerializeField]
    private bool executedByEvent;
    [SerializeField]
    private TutorialEvent startEvent;

    [SerializeField]
    private bool hasNoExit;
    [SerializeField]
    private TutorialEvent exitEvent;

    [SerializeField]
    private int actionNumberToComplete;

    private System.Action<TutorialSlide> onCompleteCallback;

    public void Init(System.Action<TutorialSlide> onCompleteCallback)
    {
        this.onCompleteCallback = onCompleteCallback;
    }
    public void EventOccurs(TutorialEvent tutorialEvent)
    {
        // Completed slides stop counting events.
        if (Completed) return;

        if (tutorialEvent == exitEvent)
        {
            ActionsNumberMade++;
        }
    }
    public bool TryStart(TutorialEvent tutorialEvent, ScreenType screenType)
    {
        // Event slides start only while not completed; the screen argument is not checked.
        if (!executedByEvent || Completed) return false;
        return tutorialEvent == startEvent;
    }
    public bool TryStart(int slideNumber, ScreenType screenType)
    {
        // Sequential slides match on number and screen alone. Skipping completed ones is left to
        // the caller.
        if (executedByEvent) return false;
        return this.slideNumber == slideNumber && screenType == screen;
    }

}
