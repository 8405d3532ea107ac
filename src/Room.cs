using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of a level: its type, the passages to its neighbours, the items in its floor and wall
/// slots and at most one character besides the player. A click on it walks the player in or, for
/// an unknown room, opens the roulette; entering a room with an enemy starts the battle.
/// </summary>
public class Room : MonoBehaviour, ISerializable
{
    [SerializeField]
    private RoomType type;

    public FloatLevelProperties enemyProbability;

    [SerializeField]
    private Transform[] floorSlots = new Transform[0];
    [SerializeField]
    private Transform[] wallSlots = new Transform[0];

    [SerializeField]
    private SpriteRenderer[] spriteRenderers = new SpriteRenderer[0];
    [SerializeField]
    private Sprite[] spriteVariations = new Sprite[0];
    [SerializeField]
    private bool isInvertable;

    [SerializeField]
    private GameObject hiddenCover;
    [SerializeField]
    private SpriteMask spriteMask;
    [SerializeField]
    private Animator animator;

    public Cell location;
    public bool isRevealedWithCard;
    public List<RoomConnection> roomConnections = new List<RoomConnection>();

    private List<Item> items = new List<Item>();
    private Character roomCharacter;
    private RoomActionsBar actionsBar;
    private List<RoomStat> stats = new List<RoomStat>();
    private bool isVisible;
    private int spriteNum;
    private bool isInverted;

    protected RoomData data = new RoomData();

    public IData GetState()
    {
        return data;
    }

    /// <summary>
    /// The occupant comes back before the items, so a restored enemy does not spring the traps
    /// again. Items are subscribed to the level turn here, because GenerateRoom found none yet.
    /// </summary>
    public void SetState(IData _data)
    {
        data = (RoomData)_data;
        location = data.location;
        isRevealedWithCard = data.isRevealedWithCard;
        spriteNum = data.spriteNum;
        isInverted = data.isInverted;
        UpdateSprites();
        IsVisible = data.isVisible;

        if (data.character != null)
        {
            SpawnCharacter(PrefabManager.Instance.GetPrefab(data.character.prefabName).GetComponent<Character>()).SetState(data.character);
        }

        foreach (ItemData itemData in data.items)
        {
            Item item = SpawnItem(PrefabManager.Instance.GetPrefab(itemData.prefabName).GetComponent<Item>());
            item.SetState(itemData);
            if (item.IsTurnBased)
            {
                GameManager.Instance.onLevelTurnWasMade += item.OnLevelTurn;
            }
        }

        UpdateStatuses();
    }

    /// <summary>
    /// Items and the occupant do not write their prefab names, so the room does. A dying enemy is
    /// left out: restored at 0 health it would pay its reward again.
    /// </summary>
    public void CreateSnapshot()
    {
        data.type = type;
        data.location = location;
        data.isVisible = isVisible;
        data.isRevealedWithCard = isRevealedWithCard;
        data.spriteNum = spriteNum;
        data.isInverted = isInverted;

        data.items.Clear();
        foreach (Item item in items)
        {
            if (item != null)
            {
                item.CreateSnapshot();
                ItemData itemData = (ItemData)item.GetState();
                itemData.prefabName = item.name;
                data.items.Add(itemData);
            }
        }

        data.character = null;
        if (HasCharacter && !roomCharacter.IsDead)
        {
            roomCharacter.CreateSnapshot();
            data.character = (CharacterData)roomCharacter.GetState();
            data.character.prefabName = roomCharacter.name;
        }
    }

    void Awake()
    {
        if (spriteVariations.Length > 1)
        {
            spriteNum = Random.Range(0, spriteVariations.Length);
        }
        if (isInvertable && Random.Range(0, 2) == 0)
        {
            isInverted = true;
        }
        UpdateSprites();
        hiddenCover.SetActive(!isVisible);
    }

    private void UpdateSprites()
    {
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            if (spriteVariations.Length > 0)
            {
                spriteRenderer.sprite = spriteVariations[spriteNum];
            }
            spriteRenderer.flipX = isInverted;
        }
    }

    public RoomType Type
    {
        get { return type; }
    }

    /// <summary>
    /// Not on the map: clicks are ignored and it takes no camera bound.
    /// </summary>
    public bool IsPlaceholder { get; set; }

    /// <summary>
    /// A room that becomes visible widens the camera's explored bounds.
    /// </summary>
    public bool IsVisible
    {
        get { return isVisible; }
        set
        {
            isVisible = value;
            hiddenCover.SetActive(!value);
            foreach (RoomConnection connection in roomConnections)
            {
                connection.UpdateVisuals();
            }
            if (value && !IsPlaceholder)
            {
                UIManager.Instance.levelCamera.AddBound(location);
            }
        }
    }

    public bool IsLighten
    {
        get
        {
            foreach (Item item in items)
            {
                if (item != null && item.IsLight)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool HasCharacter
    {
        get { return roomCharacter != null; }
    }

    public bool HasEnemy
    {
        get { return HasCharacter && roomCharacter.IsHostile; }
    }

    public Character RoomCharacter
    {
        get { return roomCharacter; }
    }

    #region Passages

    public bool IsConnected(Room room)
    {
        return IsConnected(room, false, false, false);
    }

    /// <summary>
    /// Whether a passage leads from this room to the other. ignoreDirection also counts one-way
    /// passages that lead the other way, ignoreBlock walls, ignoreLock passages shut by a lever.
    /// </summary>
    public bool IsConnected(Room room, bool ignoreDirection, bool ignoreBlock, bool ignoreLock)
    {
        foreach (RoomConnection connection in roomConnections)
        {
            if (((connection.FromRoom == this && connection.ToRoom == room) || (connection.ToRoom == this && connection.FromRoom == room))
                && connection.IsPassable(this, ignoreDirection, ignoreBlock, ignoreLock))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// With anyConnection every passage or wall toward the cell counts, in either direction:
    /// mining is offered only where there is none.
    /// </summary>
    public bool IsConnected(Cell target, bool anyConnection = false)
    {
        RoomConnection connection = GetConnection(target);
        return connection != null && (anyConnection || connection.IsPassable(this, false, false, false));
    }

    public RoomConnection GetConnection(Cell target)
    {
        foreach (RoomConnection connection in roomConnections)
        {
            if ((connection.FromLocation == location && connection.ToLocation == target) || (connection.ToLocation == location && connection.FromLocation == target))
            {
                return connection;
            }
        }
        return null;
    }

    /// <summary>
    /// Rooms reached through this room's passages, with the same flags as IsConnected.
    /// </summary>
    public List<Room> GetConnectedRooms(bool ignoreDirection, bool ignoreBlock, bool ignoreLock)
    {
        List<Room> rooms = new List<Room>();
        foreach (RoomConnection connection in roomConnections)
        {
            Room room = connection.FromRoom == this ? connection.ToRoom : connection.FromRoom;
            if (room != null && !rooms.Contains(room) && connection.IsPassable(this, ignoreDirection, ignoreBlock, ignoreLock))
            {
                rooms.Add(room);
            }
        }
        return rooms;
    }

    /// <summary>
    /// A one-way passage dropping from the room above into this one, which a ladder can make
    /// two-way.
    /// </summary>
    public bool HasHoleAbove()
    {
        RoomConnection connection = GetConnection(location + new Cell(0, 1));
        return connection != null && !connection.IsBlock && !connection.IsBilateral && connection.ToRoom == this;
    }

    /// <summary>
    /// A wall the neighbour put toward this cell while it was empty is taken over, so both rooms
    /// hold it and no passage is dug through it.
    /// </summary>
    public void AdjustConnection(Room neighbour)
    {
        if (neighbour == null)
        {
            return;
        }
        foreach (RoomConnection connection in neighbour.roomConnections)
        {
            if (connection.ToRoom == null && connection.ToLocation == location)
            {
                connection.ToRoom = this;
                roomConnections.Add(connection);
            }
        }
    }

    /// <summary>
    /// Binds a free lever of this room to the connection, placing one when the room has none.
    /// </summary>
    public void InitLever(RoomConnection connection, bool isLocked)
    {
        foreach (Item item in items)
        {
            LeverItem lever = item as LeverItem;
            if (lever != null && !lever.IsBound)
            {
                lever.Init(connection, isLocked);
                return;
            }
        }
        ((LeverItem)SpawnItem(PrefabManager.Instance.itemPrefabs.Find(item => item as LeverItem != null))).Init(connection, isLocked);
    }

    #endregion

    #region Interior

    /// <summary>
    /// The character comes first, so items that want a safe room can see it. Special items always
    /// go in; the others by their odds for this room type and level while slots are free. A loot
    /// chest may come out empty.
    /// </summary>
    public void GenerateInterior(int levelNumber, Item[] specialItems, bool generateEnemy, bool generateItems, bool isStartRoom = false, bool isExitRoom = false)
    {
        if (generateEnemy)
        {
            GenerateCharacter(levelNumber);
        }

        if (specialItems != null)
        {
            foreach (Item prefab in specialItems)
            {
                GenerateItem(prefab, levelNumber);
            }
        }

        if (generateItems)
        {
            foreach (Item prefab in PrefabManager.Instance.itemPrefabs)
            {
                if ((prefab.noSpawnInStartRoom && isStartRoom) || (prefab.noSpawnInExitRoom && isExitRoom) || (prefab.onlyInSafeRoom && HasEnemy))
                {
                    continue;
                }
                // Each count above the minimum is added with the item's probability, as
                // LevelDescription.CalculateStats expects.
                ItemProbability probability = prefab.RoomProbability(type, levelNumber);
                int quantity = probability.minNum;
                for (int i = 0; i < probability.maxNum - probability.minNum; i++)
                {
                    if (Random.Range(0, 100) < probability.probability)
                    {
                        quantity++;
                    }
                }
                for (int i = 0; i < quantity && FreeSlots(prefab.itemHolder) > 0 && !IsExcluded(prefab); i++)
                {
                    GenerateItem(prefab, levelNumber);
                }
            }
        }

        UpdateStatuses();
    }

    /// <summary>
    /// A shop gets its keeper. Other rooms get an enemy with enemyProbability percent, picked among
    /// the level's enemies by their level weights.
    /// </summary>
    private void GenerateCharacter(int levelNumber)
    {
        if (type == RoomType.Shop)
        {
            ((Shopkeeper)SpawnCharacter(PrefabManager.Instance.shopKeeperPrefab)).Init(this, Direction.Left, levelNumber, true);
            return;
        }

        if (Random.Range(0, 100) >= enemyProbability.GetProperty(levelNumber))
        {
            return;
        }

        List<Enemy> enemies = PrefabManager.Instance.GetEnemyPrefabs(levelNumber);
        float totalWeight = 0f;
        foreach (Enemy enemy in enemies)
        {
            totalWeight += enemy.levelProbabilityModifiers.GetProperty(levelNumber);
        }

        float value = Random.Range(0f, totalWeight);
        foreach (Enemy enemy in enemies)
        {
            float weight = enemy.levelProbabilityModifiers.GetProperty(levelNumber);
            if (value <= weight)
            {
                SpawnCharacter(enemy).Init(this, Random.Range(0, 2) == 0 ? Direction.Left : Direction.Right, true);
                return;
            }
            value -= weight;
        }
    }

    private Character SpawnCharacter(Character prefab)
    {
        Character character = Instantiate(prefab, transform);
        character.name = prefab.name;
        roomCharacter = character;
        return character;
    }

    private void GenerateItem(Item prefab, int levelNumber)
    {
        Item item = SpawnItem(prefab);
        LootItem loot = item as LootItem;
        if (loot != null && Random.Range(0, 100) < loot.SpawnLootChance(levelNumber))
        {
            loot.EmptyItem();
        }
    }

    /// <summary>
    /// Goes into the first free slot of its holder type, or the middle of the room when none is
    /// free.
    /// </summary>
    private Item SpawnItem(Item prefab)
    {
        Transform holder = transform;
        foreach (Transform slot in Slots(prefab.itemHolder))
        {
            if (IsSlotFree(slot))
            {
                holder = slot;
                break;
            }
        }
        Item item = Instantiate(prefab, holder);
        item.name = prefab.name;
        items.Add(item);
        return item;
    }

    /// <summary>
    /// Two items exclude each other when either one lists the other.
    /// </summary>
    private bool IsExcluded(Item prefab)
    {
        foreach (Item item in items)
        {
            if (item != null && (Lists(prefab, item) || Lists(item, prefab)))
            {
                return true;
            }
        }
        return false;
    }

    private static bool Lists(Item item, Item other)
    {
        return item.excludedItems != null && System.Array.Exists(item.excludedItems, excluded => excluded.name == other.name);
    }

    private Transform[] Slots(ItemHolderType holderType)
    {
        return holderType == ItemHolderType.Wall ? wallSlots : floorSlots;
    }

    private bool IsSlotFree(Transform slot)
    {
        foreach (Item item in items)
        {
            if (item != null && item.transform.parent == slot)
            {
                return false;
            }
        }
        return true;
    }

    public int FreeSlots(ItemHolderType holderType)
    {
        int count = 0;
        foreach (Transform slot in Slots(holderType))
        {
            if (IsSlotFree(slot))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// An item the player puts here (a torch, a plant). The caller checks for a free slot first.
    /// </summary>
    public void PlaceItem(Item itemPrefab)
    {
        Item item = SpawnItem(itemPrefab);
        item.putByPlayer = true;
        if (item.IsTurnBased)
        {
            GameManager.Instance.onLevelTurnWasMade += item.OnLevelTurn;
        }
        if (GameManager.Instance.ActivePlayer.LocationRoom == this)
        {
            item.PlayerEnter(GameManager.Instance.ActivePlayer);
        }
    }

    public void RemoveItem(Item item)
    {
        items.Remove(item);
    }

    /// <summary>
    /// Turn-based items, or null when the room has none.
    /// </summary>
    public System.Action GetOnTurnAction()
    {
        System.Action action = null;
        foreach (Item item in items)
        {
            if (item.IsTurnBased)
            {
                action += item.OnLevelTurn;
            }
        }
        return action;
    }

    /// <summary>
    /// An unlit room shows its items and characters in grey; the action bar follows light and
    /// equipment changes.
    /// </summary>
    public void UpdateStatuses()
    {
        bool isDark = !IsLighten;
        foreach (Item item in items)
        {
            if (item != null)
            {
                item.ToggleGrayscale(isDark);
            }
        }
        if (HasCharacter)
        {
            roomCharacter.characterVisuals.ToggleGrayscale(isDark);
        }
        Player player = GameManager.Instance.ActivePlayer;
        if (player != null && player.LocationRoom == this)
        {
            player.characterVisuals.ToggleGrayscale(isDark);
        }
        UpdateActionBar();
    }

    #endregion

    #region Characters

    public void EnemyEnter(Enemy enemy)
    {
        roomCharacter = enemy;
        enemy.transform.SetParent(transform, false);
        foreach (Item item in items)
        {
            if (item != null)
            {
                item.EnemyEnter(enemy);
            }
        }
    }

    public void EnemyExit()
    {
        roomCharacter = null;
    }

    /// <summary>
    /// Called by Player.Move for the room entered: the room is seen with the rooms its passages
    /// lead to, its items notice the player, the camera follows (at once on a first entry), and
    /// an enemy here starts the battle (a saved battle resumes this way too); otherwise the room's
    /// action bar opens.
    /// </summary>
    public void PlayerEnter(Player player)
    {
        player.transform.SetParent(transform, false);
        IsVisible = true;
        foreach (Item item in items)
        {
            if (item != null)
            {
                item.PlayerEnter(player);
            }
        }
        UnlockVisionAround();
        UpdateStatuses();
        UIManager.Instance.levelCamera.FocusOn(location, player.PreviousRoom != null);

        if (HasEnemy)
        {
            GameManager.Instance.StartBattle(roomCharacter);
        }
        else
        {
            ToggleActionBar(true);
        }
    }

    /// <summary>
    /// Called by Player.Move for the room left.
    /// </summary>
    public void PlayerExit(Player player)
    {
        ToggleActionBar(false);
        foreach (Item item in items)
        {
            if (item != null)
            {
                item.PlayerExit(player);
            }
        }
    }

    /// <summary>
    /// The player and the occupant swap sides, so each one's room behind becomes the other's.
    /// </summary>
    public void SwitchCharacters()
    {
        Player player = GameManager.Instance.ActivePlayer;
        if (!HasCharacter || player.LocationRoom != this)
        {
            return;
        }
        Direction playerOrientation = player.RoomOrientation;
        player.RoomOrientation = roomCharacter.RoomOrientation;
        roomCharacter.RoomOrientation = playerOrientation;
    }

    #endregion

    #region Clicks

    private void OnClick()
    {
        if (!IsPlaceholder && !GameManager.Instance.IsInBattle)
        {
            InputController.Instance.RegisterOnClickAction(OnPlayerClick);
        }
    }

    /// <summary>
    /// A visible room is walked into when a passage leads there (Player.TryMove makes the turn).
    /// A visible unknown room that may be revealed from here opens the roulette.
    /// </summary>
    private void OnPlayerClick()
    {
        Player player = GameManager.Instance.ActivePlayer;
        if (player == null || player.IsDead || player.lockMovement || !isVisible || GameManager.Instance.IsInBattle ||
            UIManager.Instance.CurrentScreen != ScreenType.GameLevel)
        {
            return;
        }

        if (type == RoomType.Unknown)
        {
            if (GameManager.Instance.ValidRoomRevealLocations().Contains(this))
            {
                GameManager.Instance.SelectRoom(this);
            }
        }
        else
        {
            player.TryMove(this, false);
        }
    }

    #endregion

    #region Vision and looks

    /// <summary>
    /// Shows the rooms this room's open passages lead to; with ignoreDirection also those whose
    /// one-way passage leads here (a freshly dug hole above).
    /// </summary>
    public void UnlockVisionAround(bool ignoreDirection = false)
    {
        foreach (Room room in GetConnectedRooms(ignoreDirection, false, false))
        {
            room.IsVisible = true;
        }
    }

    /// <summary>
    /// A room revealed in play. A chapel's holy power kills the enemies in the rooms its open
    /// passages join.
    /// </summary>
    public void RevealAnimation()
    {
        animator.SetTrigger("reveal");
        if (type == RoomType.Chapel)
        {
            foreach (Room room in GetConnectedRooms(true, false, false))
            {
                if (room.HasEnemy && !room.RoomCharacter.IsDead)
                {
                    SoundManager.Play(GameManager.Instance.holyPowerSound);
                    GameManager.Instance.eventsTracker.OnKilledEnemyWithChapel();
                    room.RoomCharacter.Die();
                }
            }
        }
    }

    public void ToggleUnknownAnimation(bool isOn)
    {
        animator.SetBool("unknown", isOn);
    }

    public void ToggleSpriteMask(bool isOn)
    {
        spriteMask.enabled = isOn;
    }

    /// <summary>
    /// The bar is made from PrefabManager.roomActionsPrefab the first time it opens, and kept up to
    /// date every level turn while it is open.
    /// </summary>
    public void ToggleActionBar(bool isOn)
    {
        if (actionsBar == null)
        {
            if (!isOn)
            {
                return;
            }
            actionsBar = Instantiate(PrefabManager.Instance.roomActionsPrefab, transform).GetComponent<RoomActionsBar>();
        }

        actionsBar.Toggle(isOn);
        GameManager.Instance.onLevelTurnWasMade -= UpdateActionBar;
        if (isOn)
        {
            GameManager.Instance.onLevelTurnWasMade += UpdateActionBar;
            UpdateActionBar();
        }
    }

    private void UpdateActionBar()
    {
        if (actionsBar != null && actionsBar.gameObject.activeSelf)
        {
            actionsBar.UpdateData(GameManager.Instance.ActivePlayer, this);
        }
    }

    #endregion

    #region Statistics

    /// <summary>
    /// Expected loot of this room type on every level: each lootable item's expected count in the
    /// room times the share of non-empty chests times its loot per chest.
    /// </summary>
    public void CalculateStats()
    {
        stats.Clear();
        for (int levelNum = 1; levelNum <= GameManager.Instance.MaxLevel; levelNum++)
        {
            RoomStat stat = new RoomStat();
            foreach (Item prefab in PrefabManager.Instance.itemPrefabs)
            {
                if (prefab.IsLootable)
                {
                    LootItem lootItem = (LootItem)prefab;
                    ItemProbability probability = prefab.RoomProbability(type, levelNum);
                    float number = (probability.minNum + (probability.maxNum - probability.minNum) * (probability.probability / 100f)) *
                        ((100 - lootItem.SpawnLootChance(levelNum)) * 0.01f);
                    LootStat lootStat = lootItem.GetStat(levelNum);
                    foreach (StrFloat card in lootStat.lootItemsNumber.values)
                    {
                        stat.lootNumber.AddToKey(card.key, card.value * number);
                    }
                    foreach (StrFloat category in lootStat.lootCategoryNumber.values)
                    {
                        stat.lootCategoryNumber.AddToKey(category.key, category.value * number);
                    }
                }
            }
            stats.Add(stat);
        }
    }

    /// <summary>
    /// levelNum counts from 1; CalculateStats must have run.
    /// </summary>
    public RoomStat GetStat(int levelNum)
    {
        return stats[levelNum - 1];
    }

    #endregion
}
