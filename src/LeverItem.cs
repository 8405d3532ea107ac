/*
 * A lever bound to one room connection that flips between used and unused on each click, keeping
 * the connection locked while unused and unlocking it when used.
 */
using UnityEngine;

public class LeverItem : ActiveItem
{
    public bool IsBound
    {
        get
        {
            return connection != null;
        }
    }

    [SerializeField]
    protected Sprite normalImage;

    private RoomConnection connection;

    protected override bool MoveNeeded
    {
        get
        {
            return true;
        }
    }

    protected override void Use()
    {
        SoundManager.PlayOneShot(audioSource, OnUseSound);
        // Init must have set connection before this runs. Switching to used also reveals vision
        // around the connection's from-room, while switching back only relocks.
        isUsed = !isUsed;
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            spriteRenderer.sprite = isUsed ? usedImage : normalImage;
        }
        connection.IsLocked = !isUsed;
        if (isUsed)
        {
            connection.FromRoom.UnlockVisionAround();
        }
    }

    /// <summary>
    /// An unlocked connection makes the lever a used one, sprite and state alike.
    /// </summary>
    public void Init(RoomConnection connection, bool isLocked = true)
    {
        this.connection = connection;
        isUsed = !isLocked;
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            spriteRenderer.sprite = isLocked ? normalImage : usedImage;
        }
    }
}
