/*
 * Holds one achievement's inspector data and stores its unlocked flag in player prefs.
 * Achievements sort with locked ones first, and hidden before visible within the same unlock
 * state.
 */
using System;
using UnityEngine;

[Serializable]
public class Achievement : IComparable
{
    [SerializeField]
    private string localId;
    [SerializeField]
    private Sprite image;
    [SerializeField]
    private string googleId;
    [SerializeField]
    private bool isHidden;

    public Sprite Pic { get { return image; } }
    public bool IsHidden { get { return isHidden; } }
    public string GoogleId { get { return googleId; } }
    public string Id { get { return localId; } }

    /// <summary>
    /// The prefs key is "ACHIEVEMENT" plus the upper-cased Id, so id "boss1" uses
    /// "ACHIEVEMENTBOSS1", and ids that differ only in case share one flag. An unset key reads as
    /// false.
    /// </summary>
    public bool IsUnlocked { set { Utility.SetBoolPlayerPrefs("ACHIEVEMENT" + (Id).ToUpper(), value); } get { return Utility.GetBoolPlayerPrefs("ACHIEVEMENT" + (Id).ToUpper(), false); } }

    /// <summary>
    /// Unlock state is checked first, so hidden or visible only decides order between two
    /// achievements that are both locked or both unlocked.
    /// </summary>
    public int CompareTo(object obj)
    {
        Achievement achievement = (Achievement)obj;
        if (!achievement.IsUnlocked && IsUnlocked)
        {
            return 1;
        }
        if (achievement.IsUnlocked && !IsUnlocked)
        {
            return -1;
        }
        if (!achievement.isHidden && isHidden)
        {
            return -1;
        }
        if (achievement.isHidden && !isHidden)
        {
            return 1;
        }
        return 0;
    }
}
