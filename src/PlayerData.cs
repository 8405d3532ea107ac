/// <summary>
/// Saved player state on top of the character data: progression, survival stats, learned skills
/// with their cooldowns, inventory, roll counters, last sleep turn and death flags.
/// </summary>
[System.Serializable]
public class PlayerData : CharacterData
{
    public bool isDummy; // For death scene
    public float experience;
    public int level;
    public float luck;
    public float capacity;
    public float hunger;
    public int skillPoints;
    public LearnedSkill[] learnedSkills;
    public int[] learnedSkillsCooldown;
    public InventoryData inventory;

    public float specialRolls;
    public float maxRolls;
    public float bonusCardsLuck;

	public int lastSleepTurn;
	
	public bool isAlreadyDead;
}
