using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One floor: its number (its place in GameManager's list, from 1) and the descriptions a run may
/// build it from.
/// </summary>
[CreateAssetMenu(menuName = "Level data")]
public class LevelInfo : ScriptableObject
{
    public int number;
    [SerializeField] private List<LevelDescription> descriptions = new List<LevelDescription>();
    [SerializeField] private AttackerStat playerStat;
    public List<LevelStat> levelStats = new List<LevelStat>();

    /// <summary>
    /// The same seed always gives the same stored description, without changing the global Random
    /// sequence.
    /// </summary>
    public LevelDescription Description(int seed)
    {
        Random.State initState = Random.state;
        Random.InitState(seed + number);
        LevelDescription description = descriptions[Random.Range(0, descriptions.Count)];
        Random.state = initState;
        return description;
    }

    /// <summary>
    /// Measures each description's typical size on test levels, then its stats for playerStat.
    /// </summary>
    public void CalculateStats()
    {
        levelStats.Clear();
        foreach (LevelDescription description in descriptions)
        {
            description.UpdateLevelStats(number);
            levelStats.Add(description.CalculateStats(number, playerStat));
        }
    }
}
