/*
 * Fills a fixed set of leaderboard rows from a list of entries, showing at most 15 and hiding rows
 * with no entry.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab.ClientModels;
using System;

public class UITable : MonoBehaviour
{
    [SerializeField]
    UIRow[] rows;

    public void Init(List<PlayerLeaderboardEntry> leaderboard)
    {
        // Hiding every row first stops rows from a longer earlier list staying visible.
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i].Enabled = false;
        }

        // The rows array needs at least min(15, entry count) items. For example, 4 entries fill
        // rows 0 to 3.
        for (int i = 0; i < 15; i++)
        {
            if (i >= leaderboard.Count)
            {
                break;
            }

            // Position is zero-based, so position 0 shows as "1. " with the name cut to 16
            // characters.
            rows[i].Init(
                (leaderboard[i].Position + 1) + ". " + Utility.Truncate(leaderboard[i].DisplayName, 16),
                leaderboard[i].StatValue.ToString(),
                ConsoleMessageType.Regular,
                false
            );
            rows[i].Enabled = true;
        }
    }
}
