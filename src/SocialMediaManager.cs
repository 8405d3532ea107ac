/*
 * Opens web pages through the platform's URL handler: either any given link, or fixed Facebook and
 * Twitter pages.
 */
using UnityEngine;

public class SocialMediaManager : MonoBehaviour
{
    public void ShowUrl(string link)
    {
        Application.OpenURL(link);
    }
    public void ShowFB()
    {
        Application.OpenURL("https://www.facebook.com/examplestudio");
    }
    public void ShowTwitter()
    {
        Application.OpenURL("https://twitter.com/examplestudio");
    }
}
