/// <summary>
/// Serializable link between two room cells, with flags for direction, visibility and locking.
/// </summary>
[System.Serializable]
public class ConnectionData : IData
{
    public Cell from;
    public Cell to;
    public bool isBilateral;
    public bool isVisible;
    public bool isLocked;
    public bool isBlock;
    public bool isLockable;
}
