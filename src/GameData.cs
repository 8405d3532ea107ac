/*
 * Root save record for a run: level index, seed, turn count, difficulty, and nested player,
 * battle, UI, tracker and per-level data. The public constructor sets only the difficulty, the
 * seed and a new events tracker built from the player's type. The other fields stay at their
 * defaults until they are assigned elsewhere.
 */
using System.Collections.Generic;


[System.Serializable]
public class GameData: IData
{
    public int currentLevel;
    public int seed;
    public int turnNumber;
    public Difficulty difficulty;
    public PlayerData player;
    public BattleData battleData;
    public UIData uiData;
    public EventsTracker eventsTracker;
    public List<LevelData> levelsData = new List<LevelData>();

    private GameData()
    {
        
    }
    
    public GameData(Difficulty difficulty, Player player, int seed, bool isDailyChallenge)
    {
        this.difficulty = difficulty;
        this.seed = seed;
        eventsTracker = new EventsTracker(player.Type, difficulty, isDailyChallenge,seed);
    }
}
