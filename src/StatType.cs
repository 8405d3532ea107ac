/// <summary>
/// Contiguous from 0: UICard colours stat tags by (int)StatType.
/// </summary>
public enum StatType
{
    MaxHealth,
    Damage,
    Defence,
    CritChance,
    CritMultiplier,
    Evasion,
    Accuracy,
    Luck,
    Capacity
}
