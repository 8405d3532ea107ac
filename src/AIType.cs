/// <summary>
/// AI behaviour kinds, told apart only by their names here.
/// </summary>
public enum AIType
{
    PunchAndStab,
    Retreat,
    RoarAndSwitch,
    Heal
}
