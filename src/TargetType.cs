/// <summary>
/// Exactly three values: EventsTracker indexes arrays of three by (int)TargetType.
/// </summary>
public enum TargetType
{
    Head,
    Body,
    Legs
}
