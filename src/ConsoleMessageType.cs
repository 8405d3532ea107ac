/// <summary>
/// Message styles, passed to ConsoleMessage and to UIRow.Init.
/// </summary>
public enum ConsoleMessageType
{
    Regular,
    Positive,
    Negative,
    Player,
    Monster
}
