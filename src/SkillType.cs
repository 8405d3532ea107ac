/// <summary>
/// Lists the skill kinds; None comes first, so it is the default.
/// </summary>
public enum SkillType
{
    None,
    Attack,
    Roar,
    Retreat,
    Switch,
    Punch,
    Bleed,
    Fast,
    Undead,
    Mine,
    Trader,
    Discoverer
}
