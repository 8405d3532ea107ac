using UnityEngine;

/// <summary>
/// A passage between two neighbouring rooms, or a wall toward a cell. Both ends keep their own
/// cells, so Level.Expand shifts them once after the rooms. A one-way passage leads only from
/// FromRoom to ToRoom, a locked one opens with its lever, and a block lets nobody through.
/// </summary>
public class RoomConnection : MonoBehaviour, ISerializable
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private Sprite passageSprite;
    [SerializeField]
    private Sprite oneWaySprite;
    [SerializeField]
    private Sprite lockedSprite;
    [SerializeField]
    private Sprite blockSprite;

    private Room fromRoom;
    private Room toRoom;

    protected ConnectionData data = new ConnectionData();

    public IData GetState()
    {
        return data;
    }

    public void SetState(IData _data)
    {
        data = (ConnectionData)_data;
        UpdateVisuals();
    }

    /// <summary>
    /// The ends and flags live in data already; only the visibility is worked out here.
    /// </summary>
    public void CreateSnapshot()
    {
        data.isVisible = IsVisible;
    }

    public Room FromRoom
    {
        get { return fromRoom; }
        set
        {
            fromRoom = value;
            FromLocation = value.location;
        }
    }

    public Room ToRoom
    {
        get { return toRoom; }
        set
        {
            toRoom = value;
            ToLocation = value.location;
        }
    }

    public Cell FromLocation
    {
        get { return data.from; }
        set
        {
            data.from = value;
            UpdateVisuals();
        }
    }

    public Cell ToLocation
    {
        get { return data.to; }
        set
        {
            data.to = value;
            UpdateVisuals();
        }
    }

    public bool IsBilateral
    {
        get { return data.isBilateral; }
        set
        {
            data.isBilateral = value;
            UpdateVisuals();
        }
    }

    public bool IsLocked
    {
        get { return data.isLocked; }
        set
        {
            data.isLocked = value;
            UpdateVisuals();
        }
    }

    public bool IsLockable
    {
        get { return data.isLockable; }
        set { data.isLockable = value; }
    }

    public bool IsBlock
    {
        get { return data.isBlock; }
        set
        {
            data.isBlock = value;
            UpdateVisuals();
        }
    }

    /// <summary>
    /// Seen as soon as one of the rooms it joins is seen.
    /// </summary>
    public bool IsVisible
    {
        get { return (fromRoom != null && fromRoom.IsVisible) || (toRoom != null && toRoom.IsVisible); }
    }

    /// <summary>
    /// Whether a character in the room "from" may pass. Each flag lifts one restriction: the
    /// direction of a one-way passage, a block, a lock.
    /// </summary>
    public bool IsPassable(Room from, bool ignoreDirection, bool ignoreBlock, bool ignoreLock)
    {
        return (ignoreBlock || !IsBlock) && (ignoreLock || !IsLocked) && (ignoreDirection || IsBilateral || fromRoom == from);
    }

    /// <summary>
    /// The sprite shows the kind of passage and is turned to point from FromLocation to
    /// ToLocation: 0 degrees to the right, 90 up.
    /// </summary>
    public void UpdateVisuals()
    {
        spriteRenderer.sprite = IsBlock ? blockSprite : IsLocked ? lockedSprite : IsBilateral ? passageSprite : oneWaySprite;
        spriteRenderer.enabled = IsVisible;
        Cell step = ToLocation - FromLocation;
        transform.localRotation = Quaternion.Euler(0f, 0f, step.x > 0 ? 0f : step.x < 0 ? 180f : step.y > 0 ? 90f : 270f);
    }
}
