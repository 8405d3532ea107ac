/// <summary>
/// Serializable flags that record the progress of the current battle and turn.
/// </summary>
[System.Serializable]
public class BattleData : IData
{
    public bool battleIsStarted;
    public bool playerTurn; // or else
    public bool preTurnIsMade;
    public bool isItemUsed;
}
