/*
 * Base behaviour shared by placed items: each one picks a random sprite variation and facing when
 * created and records the turn it spawned, then saves and restores these through its ItemData.
 * Player entry and exit toggle whether the player can reach the item and start or stop its looping
 * sound, and OnEnable resumes that sound. Virtual flags and hooks let subclasses declare what kind
 * of item they are and react to turns or enemies, while RoomProbability supplies spawn odds per
 * room type and level.
 */
using UnityEngine;

[System.Serializable]
public struct ItemProbability
{
    public RoomType roomType;
    public int minNum;
    public int maxNum;
    public int probability;

    /// <summary>
    /// All counts and odds are zero; this is the value RoomProbability returns for a room type with
    /// no listed entry.
    /// </summary>
    public ItemProbability(RoomType roomType)
    {
        this.roomType = roomType;
        minNum = 0;
        maxNum = 0;
        probability = 0;
    }
}

public class Item : MonoBehaviour, ISerializable
{
    [SerializeField]
    ItemProbabilityLevelProperties probability;
    [SerializeField]
    protected AudioSource audioSource;
    [SerializeField]
    SoundEntity loopingSound;
    /// <summary>
    /// Remembers that the player is inside, so OnEnable can restart the loop after the object is
    /// re-enabled.
    /// </summary>
    bool isPlayingLoopingSound;

    public bool putByPlayer;
    public Item[] excludedItems;
    public ItemHolderType itemHolder;
    public bool isInvertable;
    public bool isBlockingWall;
    public bool isBlockingDecoration;
    public bool onlyInSafeRoom;
    public bool noSpawnInStartRoom;
    public bool noSpawnInExitRoom;

    [SerializeField]
    protected SpriteRenderer[] spriteRenderers;
    [SerializeField]
    protected Sprite[] spriteVariations;
    int spriteNum;

    protected int spawnTurnNum;

    /// <summary>
    /// Holds the saved state; isInverted is written straight into it in Awake rather than in
    /// CreateSnapshot.
    /// </summary>
    protected ItemData data = new ItemData();

    public virtual IData GetState()
    {
        return data;
    }

    public virtual void SetState(IData _data)
    {
        data = (ItemData)_data;
        spriteNum = data.spriteNum;
        spawnTurnNum = data.spawnTurnNum;
        putByPlayer = data.putByPlayer;
        // Unlike Awake, this also applies a single variation; spriteNum must index into the array.
        if (spriteVariations != null && spriteVariations.Length > 0)
        {
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                spriteRenderer.sprite = spriteVariations[spriteNum];
            }
        }
        foreach (var spriteRenderer in spriteRenderers)
        {
            spriteRenderer.flipX = data.isInverted;
        }
    }

    public virtual void CreateSnapshot()
    {
        data.putByPlayer = putByPlayer;
        data.spriteNum = spriteNum;
        data.spawnTurnNum = spawnTurnNum;
    }

    void Awake()
    {
        // With only one variation there is nothing to choose, so the sprite set in the scene
        // stays.
        if (spriteVariations != null && spriteVariations.Length > 1)
        {
            spriteNum = Random.Range(0, spriteVariations.Length);
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                spriteRenderer.sprite = spriteVariations[spriteNum];
            }
        }
        // Random.Range with int bounds excludes the upper one, so this is a 50% chance of
        // mirroring.
        if (isInvertable && Random.Range(0, 2) == 0)
        {
            data.isInverted = true;
            foreach (var spriteRenderer in spriteRenderers)
            {
                spriteRenderer.flipX = true;
            }
        }
        spawnTurnNum = GameManager.Instance.TurnNumber;
    }

    void OnEnable()
    {
        if (isPlayingLoopingSound)
        {
            SoundManager.PlayLooping(audioSource, loopingSound);
        }
    }

    public bool IsLight
    {
        get
        {
            return isLight;
        }
    }

    public virtual bool IsLootable
    {
        get
        {
            return false;
        }
    }

    public virtual bool IsFood
    {
        get
        {
            return false;
        }
    }

    public virtual bool IsActive
    {
        get
        {
            return false;
        }
    }

    public virtual bool IsTurnBased
    {
        get
        {
            return false;
        }
    }

    [SerializeField]
    protected bool isLight;

    public virtual void OnLevelTurn()
    {
    }

    public virtual void EnemyEnter(Enemy enemy)
    {
    }

    protected bool accessibleByPlayer;
    public virtual void PlayerEnter(Player player)
    {
        // Reachability is one of the conditions ActiveItem checks before it makes an item glow.
        accessibleByPlayer = true;
        if (audioSource != null)
        {
            isPlayingLoopingSound = true;
            SoundManager.PlayLooping(audioSource, loopingSound);
        }
    }

    public virtual void PlayerExit(Player player)
    {
        accessibleByPlayer = false;
        if (audioSource != null)
        {
            isPlayingLoopingSound = false;
            audioSource.Stop();
        }
    }

    public ItemProbability RoomProbability(RoomType roomType, int levelNumber)
    {
        // The first entry for the room type in this level's list wins; later duplicates are
        // ignored.
        foreach (ItemProbability item in probability.GetProperty(levelNumber))
        {
            if (item.roomType == roomType)
            {
                return item;
            }
        }
        return new ItemProbability(roomType);
    }

    public void ToggleGrayscale(bool isOn)
    {
        foreach (var spriteRenderer in spriteRenderers)
        {
            spriteRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
        }
    }
}
