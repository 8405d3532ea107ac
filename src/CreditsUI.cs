/*
 * Credits screen that reports ScreenType.Credits and whose Quit returns the player to the main
 * menu.
 */
using UnityEngine;

public class CreditsUI : UIScreen
{
    public override ScreenType GetScreenType()
    {
        return ScreenType.Credits;
    }

    public override void UpdateData()
    {
        
    }

    public override void UpdateLanguage()
    {
        
    }

    public void Quit()
    {
        UIManager.Instance.SetScreen(ScreenType.MainMenu);
    }
}
