/*
 * Unlocks achievements by id from a list set in the inspector and plays a highlight animation the
 * first time each one unlocks. It also opens a popup that lists every achievement.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    [SerializeField]
    private List<Achievement> achievements;
    [SerializeField]
    private AchievementPopup achievementPopup;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private AchievementUI achievementHighlight;

    private GooglePlayManager googlePlayManager;

    public void Init(GooglePlayManager googlePlayManager)
    {
        this.googlePlayManager = googlePlayManager;
    }

    /// <summary>
    /// Searches the list linearly for an exact Id match and stops at the first one. An id that is
    /// not in the list does nothing.
    /// </summary>
    public void UnlockAchievement(string id)
    {
        foreach (Achievement achievement in achievements)
        {
            if (achievement.Id == id)
            {
                // The highlight plays only on the locked-to-unlocked change. StopPlayback followed
                // by Play restarts the "play" state even if it is already running.
                if (!achievement.IsUnlocked)
                {
                    achievement.IsUnlocked = true;
                    achievementHighlight.Init(achievement);
                    animator.StopPlayback();
                    animator.Play("play");
                }
                achievement.IsUnlocked = true;
                return;
            }
        }
    }

    public void ShowAchievementsPopup()
    {
        ShowBuiltInAchievements();
    }

    private void ShowBuiltInAchievements()
    {
        achievementPopup.Init(achievements);
        achievementPopup.Show(false);
    }

    public bool IsAchievementUnlocked(string id)
    {
        foreach (Achievement achievement in achievements)
        {
            if (achievement.Id == id)
            {
                return achievement.IsUnlocked;
            }
        }
        // An unknown id counts as locked.
        return false;
    }
}
