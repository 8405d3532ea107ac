/*
 * Shows achievements as pooled UI rows. Init stores the list, sorted and then reversed, and
 * UpdateData resizes the row pool to the list's count and fills each row from the achievement at
 * the same index. UpdateData does nothing until Init has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementPopup : UIPopup
{
    [SerializeField] private AchievementUI achievementPrefab = null;
    [SerializeField] private Transform achievementsHolder = null;
    private List<Achievement> achievements = null;

    private List<AchievementUI> achievementsUI = new List<AchievementUI>();

    public override void UpdateData()
    {
        if (achievements == null)
        {
            return;
        }
        
        Utility.NormalizeItemsPool(
            ref achievementsUI, 
            achievementPrefab.gameObject, 
            achievementsHolder, 
            achievements.Count
            );

        int index = 0;
        foreach (var achievementUI in achievementsUI)
        {
            achievementUI.Init(achievements[index]);

            index++;
        }
    }

    public override void UpdateLanguage()
    {
        
    }

    public void Init(List<Achievement> achievements)
    {
        this.achievements = achievements;

        // Sorting and then reversing gives descending order; both act in place on the caller's
        // list, since only the reference is stored.
        this.achievements.Sort();
        this.achievements.Reverse();
    }
}
