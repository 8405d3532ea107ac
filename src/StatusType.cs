/// <summary>
/// Lists eight status kinds; NeedRest, valued zero, is the default.
/// </summary>
public enum StatusType
{
    NeedRest,
    Tired,
    Hangover,
    Bleeding,
    Stunned,
    Starvation,
    Energized,
    Blessed
}
