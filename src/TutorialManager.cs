/*
 * Drives tutorial popups. Sequential slides are shown per screen in the order of a slide number
 * stored in player prefs, while event slides start when their event fires. Only one popup is shown
 * at a time. When the shown slide completes, its screen's stored number advances if the slide is
 * sequential, and the next slide for that screen is tried. Awake hands every slide the completion
 * callback, so it must run before any slide completes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;

public class TutorialManager : MonoBehaviour
{
    private static TutorialManager instance;

    [SerializeField]
    private TutorialSlide[] slides;
    [SerializeField]
    private TutorialPopup tutorialPopup;

    private TutorialSlide activeSlide;


    public static TutorialManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TutorialManager>();
            }

            return instance;
        }
    }

    private void Awake()
    {
        foreach(TutorialSlide slide in slides)
        {
            slide.Init(OnSlideComplete);
        }
    }

    private int GetSlideNumber(ScreenType screenType)
    {
        // Progress is stored per screen under a key built from the upper-cased screen name, so it
        // persists across sessions.
        return Utility.GetIntPlayerPrefs("TUTORIAL_SLIDE_NUMBER_" + screenType.ToString().ToUpper());
    }
    private void SetSlideNumber(int value, ScreenType screenType)
    {
        Utility.SetIntPlayerPrefs("TUTORIAL_SLIDE_NUMBER_" + screenType.ToString().ToUpper(), value);
    }

    public void OnScreenChange(ScreenType screenType)
    {
        if (tutorialPopup.IsActive) tutorialPopup.Hide();
        PlaySlide(screenType);
    }
    public void OnTutorialEvent(TutorialEvent tutorialEvent)
    {
        // An event opens a slide only when no popup is up. Every slide then counts the event, so a
        // slide whose start and exit events match counts its opening event too.
        if (!tutorialPopup.IsActive) PlaySlide(tutorialEvent, UIManager.Instance.CurrentScreen);

        foreach (TutorialSlide slide in slides)
        {
            slide.EventOccurs(tutorialEvent);
        }

        tutorialPopup.Refresh();
    }
    public void OnSkipActiveSlide()
    {
        // Marking the shown slide complete fires OnSlideComplete through its callback. This
        // requires a slide to be on screen.
        activeSlide.Completed = true;
    }

    private bool PlaySlide(ScreenType screenType)
    {
        if (tutorialPopup.IsActive) return false;

        // Loops so that completed sequential slides are skipped: each one found bumps the stored
        // number and the search restarts. With slides 0 and 1 already completed and 0 stored, two
        // passes raise it to 2 before slide 2 is shown.
        while (true)
        {
            bool sequence = false;
            foreach (TutorialSlide slide in slides)
            {
                if (slide.TryStart(GetSlideNumber(screenType), screenType))
                {
                    if (slide.Completed)
                    {
                        sequence = true;
                        SetSlideNumber(GetSlideNumber(slide.ScreenType) + 1, slide.ScreenType);

                        break;
                    }
                    else
                    {
                        activeSlide = slide;
                        tutorialPopup.Show(slide);
                        return true;
                    }
                }
            }
            // Stops when no slide matches the stored number, which means this screen's sequence is
            // finished.
            if(!sequence) return false;
        }
    }

    private bool PlaySlide(TutorialEvent tutorialEvent, ScreenType screenType)
    {
        if (tutorialPopup.IsActive) return false;

        foreach (TutorialSlide slide in slides)
        {
            if (slide.TryStart(tutorialEvent, screenType))
            {
                activeSlide = slide;
                tutorialPopup.Show(slide);
                return true;
            }
        }

        return false;
    }

    private void OnSlideComplete(TutorialSlide completedSlide)
    {
        // Completions of slides other than the shown one, such as those counted in the background,
        // do not hide the popup or advance anything here.
        if(activeSlide == completedSlide)
        {
            activeSlide = null;
            if(completedSlide.IsSequential) SetSlideNumber(GetSlideNumber(completedSlide.ScreenType) + 1, completedSlide.ScreenType);
            tutorialPopup.Hide();
            PlaySlide(completedSlide.ScreenType);
        }
    }

}
