/*
 * Full-screen UI for the waiting-room ad offer. It fills its caption texts from localization keys
 * through Utility.SetText. It reports ScreenType.Ad, so UIManager can find it. Its back button
 * returns the player to the EndLevel screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdScreen : UIScreen
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text timerText;
    [SerializeField] private Text backButtonText;
    [SerializeField] private Text proceedButtonText;
    [SerializeField] private Text watchVideoButtonText;
    [SerializeField] private Text removeAdsButtonText;
    [SerializeField] private Button proceedButton;
    [SerializeField] private Button adsButton;

    public override ScreenType GetScreenType()
    {
        return ScreenType.Ad;
    }

    public override void UpdateData()
    {
        
    }

    public void Purchase()
    {
        
    }

    public void Back()
    {
        // Back always leads to the end-of-level screen, whichever screen opened this one.
        UIManager.Instance.SetScreen(ScreenType.EndLevel);
    }

    public override void UpdateLanguage()
    {
        // Every caption goes through Utility.SetText with a key. Adding a text field needs a
        // matching line here, or it keeps its editor text after a language switch.
        Utility.SetText(titleText, "TITLE_WAITING_ROOM");
        Utility.SetText(descriptionText, "DESCRIPTION_WAITING_ROOM");
        Utility.SetText(backButtonText, "BACK");
        Utility.SetText(proceedButtonText, "PROCEED");
        Utility.SetText(watchVideoButtonText, "WATCH_VIDEO");
        Utility.SetText(removeAdsButtonText, "REMOVE_ADS");
    }
}
