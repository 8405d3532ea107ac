/// <summary>
/// One entry of GameManager.PlayerLevelBonuses per hero level: the experience that reaches it from
/// the level below, and the skill points it grants.
/// </summary>
[System.Serializable]
public class PlayerLevel
{
    public float experience;
    public int skillPoints;
}
