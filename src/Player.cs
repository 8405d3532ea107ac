using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hero. Stats are layered from base values, learned skills, equipment, statuses and the
/// chosen hit zone; experience raises levels that grant skill points; hunger and tiredness grow
/// with level turns; death ends the run.
/// </summary>
public class Player : Character
{
    protected PlayerData data = new PlayerData();

    public PlayerInventory inventory;

    [SerializeField]
    private HeroType type;

    public Sprite avatarImage;
    public Color avatarColor;
    public SoundEntity miningSound;

    [SerializeField]
    private float maxHunger = 100;
    [SerializeField]
    private float capacity;
    [SerializeField]
    private float luck;
    [SerializeField]
    private float maxRolls = 3;
    [SerializeField]
    private float specialRollsPerTurn = 0.05f;
    [SerializeField]
    private int turnsBeforeNeedRest = 100;
    [SerializeField]
    private int sleepTurns = 10;
    [SerializeField]
    private int sleepAndHealTurns = 20;
    [SerializeField]
    private float moveAnimationTime = 0.5f;

    // Aiming at the head trades accuracy for crits, aiming at the legs trades damage for accuracy.
    [SerializeField]
    private StatModifier[] headTargetModifiers = new StatModifier[] {
        new StatModifier { statType = StatType.Accuracy, isMultiplier = true, value = 0.6f },
        new StatModifier { statType = StatType.CritChance, value = 15 } };
    [SerializeField]
    private StatModifier[] legsTargetModifiers = new StatModifier[] {
        new StatModifier { statType = StatType.Accuracy, isMultiplier = true, value = 1.5f },
        new StatModifier { statType = StatType.Damage, isMultiplier = true, value = 0.8f } };

    private float experience;
    private int level = 1;
    private float hunger;
    private int skillPoints;
    private int lastSleepTurn;
    private bool isAlreadyDead;
    private float specialRolls;
    private TargetType target = TargetType.Body;
    private RoomType firstRolledRoom = RoomType.Unknown;

    public TargetType Target { get { return target; } set { target = value; } }

    public RoomType FirstRolledRoom { get { return firstRolledRoom; } set { firstRolledRoom = value; } }

    public float BonusCardsLuck { get; set; }

    void Awake()
    {
        // A copy restored while inactive (the high-score rows) is already set up.
        if (inventory != null)
            return;
        inventory = new PlayerInventory(OnInventoryChanged, this);
        health = maxHealth;
        hunger = maxHunger;
        specialRolls = maxRolls;
    }

    public override IData GetState()
    {
        return data;
    }

    /// <summary>
    /// Everything is restored before Init, because moving into the saved room may start a battle
    /// that reads stats, skills and equipment. A dummy (high scores, game over) is only filled in:
    /// it takes no room and no turns.
    /// </summary>
    public override void SetState(IData _data)
    {
        data = (PlayerData)_data;

        if (inventory == null) inventory = new PlayerInventory(OnInventoryChanged, this);
        inventory.SetState(data.inventory);

        damage = data.damage;
        evasion = data.evasion;
        maxHealth = data.maxHealth;
        accuracy = data.accuracy;
        critMultiplier = data.critMultiplier;
        defence = data.defence;
        critChance = data.critChance;
        health = data.health;

        experience = data.experience;
        level = data.level;
        luck = data.luck;
        capacity = data.capacity;
        hunger = data.hunger;
        skillPoints = data.skillPoints;
        specialRolls = data.specialRolls;
        maxRolls = data.maxRolls;
        BonusCardsLuck = data.bonusCardsLuck;
        lastSleepTurn = data.lastSleepTurn;
        isAlreadyDead = data.isAlreadyDead;

        learnedSkills = new List<LearnedSkill>(data.learnedSkills);
        activeSkills.Clear();
        InitSkills();

        for (int i = 0; i < learnedSkills.Count; i++)
        {
            ActiveSkill activeSkill = GetActiveSkill(learnedSkills[i].type);

            if (activeSkill != null)
            {
                activeSkill.CurrentCoolDown = data.learnedSkillsCooldown[i];
            }
        }

        statuses.Clear();

        foreach (StatusData statusData in data.statuses)
        {
            statuses.Add(Spawner.Instance.ConstructStatus(statusData, this));
        }

        if (data.isDummy)
        {
            return;
        }

        Init(GameManager.Instance.CurrentLevel.GetRoom(data.currentRoomLocation), data.roomOrientation);

        PreviousRoom = GameManager.Instance.CurrentLevel.GetRoom(data.previousRoomLocation);
        IsDead = isAlreadyDead;
    }

    /// <summary>
    /// Fills the same PlayerData in place: GameManager writes prefabName into it and the events
    /// tracker marks it as a dummy, so neither is touched here.
    /// </summary>
    public override void CreateSnapshot()
    {
        data.currentRoomLocation = LocationRoom.location;

        if (PreviousRoom != null)
        {
            data.previousRoomLocation = PreviousRoom.location;
        }

        data.roomOrientation = RoomOrientation;

        data.health = health;
        data.maxHealth = maxHealth;
        data.damage = damage;
        data.accuracy = accuracy;
        data.critMultiplier = critMultiplier;
        data.defence = defence;
        data.critChance = critChance;
        data.evasion = evasion;

        data.experience = experience;
        data.level = level;
        data.luck = luck;
        data.capacity = capacity;
        data.hunger = hunger;
        data.skillPoints = skillPoints;
        data.specialRolls = specialRolls;
        data.maxRolls = maxRolls;
        data.bonusCardsLuck = BonusCardsLuck;
        data.lastSleepTurn = lastSleepTurn;
        data.isAlreadyDead = isAlreadyDead;

        // Cooldowns run parallel to the learned skills; passive skills keep 0.
        data.learnedSkills = new LearnedSkill[learnedSkills.Count];
        data.learnedSkillsCooldown = new int[learnedSkills.Count];

        for (int i = 0; i < learnedSkills.Count; i++)
        {
            data.learnedSkills[i] = new LearnedSkill(learnedSkills[i].type, learnedSkills[i].level);
            ActiveSkill activeSkill = GetActiveSkill(learnedSkills[i].type);
            data.learnedSkillsCooldown[i] = activeSkill == null ? 0 : activeSkill.CurrentCoolDown;
        }

        inventory.CreateSnapshot();
        data.inventory = (InventoryData)inventory.GetState();

        data.statuses.Clear();

        foreach (CharacterStatus status in statuses)
        {
            status.CreateSnapshot();
            data.statuses.Add((StatusData)status.GetState());
        }
    }

    /// <summary>
    /// The hero takes no clicks of its own: rooms and items around it do.
    /// </summary>
    protected override void OnClick()
    {
    }

    public override float Health
    {
        get
        {
            return health;
        }
        set
        {
            // The first time health reaches 0 the hero dies; isAlreadyDead keeps later hits from
            // ending the run again.
            health = Mathf.Clamp(value, 0, MaxHealth);

            if (health <= 0 && !isAlreadyDead)
            {
                isAlreadyDead = true;
                Die();
            }

            UpdateUI();
        }
    }

    public override float MaxHealth
    {
        get
        {
            return GetStat(StatType.MaxHealth);
        }
        protected set
        {
            maxHealth = value;
        }
    }

    public override float Damage => GetStat(StatType.Damage);

    public override float Evasion => GetStat(StatType.Evasion);

    public override float Defence => GetStat(StatType.Defence);

    public override float CritChance => GetStat(StatType.CritChance);

    public override float CritMultiplier => GetStat(StatType.CritMultiplier);

    public override float Accuracy => GetStat(StatType.Accuracy);

    public float Capacity => GetStat(StatType.Capacity);

    public override bool IsHostile => false;

    public override bool IsPlayer => true;

    public override float GetBaseStat(StatType type)
    {
        switch (type)
        {
            case StatType.Luck:
                return luck;
            case StatType.Capacity:
                return capacity;
            default:
                return base.GetBaseStat(type);
        }
    }

    /// <summary>
    /// Each layer scales the value reached by the layers before it: skills, then equipment, then
    /// statuses, then the hit zone.
    /// </summary>
    public override float GetStat(StatType type, bool includeSkillsBonus = true, bool includeWeaponBonus = true, bool includeStatusBonus = true, bool includeTargetBonus = false)
    {
        float result = GetBaseStat(type);

        if (includeSkillsBonus)
        {
            result += GetSkillsBonus(result, type);
        }

        if (includeWeaponBonus)
        {
            result += inventory.GetEquipmentBonus(result, type);
        }

        if (includeStatusBonus)
        {
            result += GetStatusBonus(result, type);
        }

        if (includeTargetBonus)
        {
            result += GetTargetBonus(result, type);
        }

        return result;
    }

    /// <summary>
    /// Same ordering rule as the other bonuses: flat modifiers first, then multipliers.
    /// </summary>
    private float GetTargetBonus(float statValue, StatType statType)
    {
        float result = 0;

        StatModifier[] modifiers = Target == TargetType.Head ? headTargetModifiers : Target == TargetType.Legs ? legsTargetModifiers : new StatModifier[0];
        List<StatModifier> statModifiers = new List<StatModifier>();

        foreach (StatModifier modifier in modifiers)
        {
            if (modifier.statType == statType)
            {
                if (!modifier.isMultiplier) {
                    statModifiers.Insert(0, modifier);
                } else {
                    statModifiers.Add(modifier);
                }
            }
        }

        foreach (StatModifier statModifier in statModifiers)
        {
            if (statModifier.isMultiplier)
            {
                result += (statValue + result) * (statModifier.value - 1);
            }
            else
            {
                result += statModifier.value;
            }
        }

        return result;
    }

    public HeroType Type => type;

    /// <summary>
    /// Kept in PlayerPrefs by hero type, so the prefab that a purchase unlocks and the copies on
    /// the new-game screen read the same value.
    /// </summary>
    public bool IsHeroUnlocked
    {
        get
        {
            return Utility.GetBoolPlayerPrefs("HERO_UNLOCKED_" + type.ToString().ToUpper(), false);
        }
        set
        {
            Utility.SetBoolPlayerPrefs("HERO_UNLOCKED_" + type.ToString().ToUpper(), value);
        }
    }

    #region Progress

    public int Level => level;

    /// <summary>
    /// One PlayerLevel entry per hero level, the first being the starting level.
    /// </summary>
    public int MaxLevel => GameManager.Instance.PlayerLevelBonuses.Length;

    /// <summary>
    /// Experience needed to reach this level from the one below it.
    /// </summary>
    public float LevelExperience(int level)
    {
        return GameManager.Instance.PlayerLevelBonuses[level - 1].experience;
    }

    /// <summary>
    /// Experience counts within the current level. Each threshold passed raises the level, takes
    /// off its experience and grants that level's skill points. Example: thresholds 10 and 20,
    /// at level 1 with 5, adding 30 reaches level 3 with 5 left.
    /// </summary>
    public float Experience
    {
        get
        {
            return experience;
        }
        set
        {
            experience = value;

            while (level < MaxLevel && experience >= LevelExperience(level + 1))
            {
                experience -= LevelExperience(level + 1);
                level++;

                int points = GameManager.Instance.PlayerLevelBonuses[level - 1].skillPoints;
                skillPoints += points;
                GameManager.Instance.eventsTracker.OnGainSP(points);

                UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_LEVEL_UP", new string[] { level.ToString(), points.ToString() }, ConsoleMessageType.Positive));
            }

            UpdateUI();
        }
    }

    public int SkillPoints
    {
        get
        {
            return skillPoints;
        }
        set
        {
            skillPoints = value;
            UpdateUI();
        }
    }

    /// <summary>
    /// Succeeds only with enough points for the skill's next level and its parent learned; then
    /// the points are spent and the skill learned or raised by one level.
    /// </summary>
    public bool LearnSkill(UISkill uiSkill)
    {
        LearnedSkill learnedSkill = GetSkill(uiSkill.SkillType);
        int pointsNeeded = uiSkill.skillInfo.SkillPointsNeeded(learnedSkill == null ? 1 : learnedSkill.level + 1);

        if (skillPoints < pointsNeeded || (uiSkill.parentSkill != null && !HasSkill(uiSkill.parentSkill.SkillType)))
        {
            return false;
        }

        skillPoints -= pointsNeeded;
        LearnSkill(uiSkill.SkillType, uiSkill.skillInfo);
        UpdateUI();

        return true;
    }

    #endregion

    #region Needs

    public float MaxHunger => maxHunger;

    /// <summary>
    /// Kept within 0 and MaxHunger. At 0 the hero starves until it eats again. Food beyond a full
    /// stomach heals the Fatty instead.
    /// </summary>
    public float Hunger
    {
        get
        {
            return hunger;
        }
        set
        {
            if (type == HeroType.Fatty && value > maxHunger)
            {
                Health += value - maxHunger;
            }

            hunger = Mathf.Clamp(value, 0, maxHunger);

            if (hunger <= 0)
            {
                if (!HasStatus(StatusType.Starvation))
                {
                    AddStatus(StatusType.Starvation);
                }
            }
            else if (HasStatus(StatusType.Starvation))
            {
                RemoveStatus(StatusType.Starvation);
            }

            UpdateUI();
        }
    }

    public float SpecialRolls { get { return specialRolls; } set { specialRolls = value; } }

    public float MaxRolls => maxRolls;

    public void Sleep()
    {
        Rest(sleepTurns);
    }

    public void SleepAndHeal()
    {
        Rest(sleepAndHealTurns);

        if (!IsDead)
        {
            Health = MaxHealth;
        }
    }

    /// <summary>
    /// Time passes turn by turn (hunger falls, statuses tick), then tiredness is gone.
    /// </summary>
    private void Rest(int turns)
    {
        for (int i = 0; i < turns && !IsDead; i++)
        {
            GameManager.Instance.MakeTurn();
        }

        RemoveStatus(StatusType.NeedRest);
        RemoveStatus(StatusType.Tired);
        RemoveStatus(StatusType.Hangover);

        lastSleepTurn = GameManager.Instance.TurnNumber;
        GameManager.Instance.eventsTracker.OnHadSleep();

        UpdateUI();
    }

    #endregion

    /// <summary>
    /// Outside battle each level turn costs food, and a long time without sleep brings NeedRest,
    /// which later turns into Tired. Special rolls slowly come back.
    /// </summary>
    protected override void OnLevelTurn()
    {
        if (IsDead)
        {
            return;
        }

        base.OnLevelTurn();

        GameManager.Instance.eventsTracker.OnTurnMade(this);

        if (IsDead || GameManager.Instance.IsInBattle)
        {
            return;
        }

        Hunger -= GameManager.Instance.FoodConsumption;

        if (GameManager.Instance.TurnNumber - lastSleepTurn >= turnsBeforeNeedRest && !HasStatus(StatusType.NeedRest)
            && !HasStatus(StatusType.Tired) && !HasStatus(StatusType.Energized))
        {
            AddStatus(StatusType.NeedRest);
        }

        specialRolls = Mathf.Min(maxRolls, specialRolls + specialRollsPerTurn);

        UpdateUI();
    }

    public override void Init(Room targetRoom, Direction orientation, bool resetStats = false)
    {
        base.Init(targetRoom, orientation, resetStats);

        if (resetStats)
        {
            isAlreadyDead = false;
            hunger = maxHunger;
            specialRolls = maxRolls;
            lastSleepTurn = GameManager.Instance.TurnNumber;
            Health = MaxHealth;
        }

        UpdateEquipment();
    }

    /// <summary>
    /// The room left and the room entered are told, as they are for enemies: the room entered takes
    /// the hero in and starts a battle when an enemy waits there.
    /// </summary>
    public override void Move(Room targetRoom, bool forcePosition)
    {
        base.Move(targetRoom, forcePosition);

        if (PreviousRoom != null)
        {
            PreviousRoom.PlayerExit(this);
        }

        targetRoom.PlayerEnter(this);
    }

    /// <summary>
    /// A move on the level is a turn, as it is for enemies. No move while movement is locked.
    /// </summary>
    public override bool TryMove(Room targetRoom, bool forcePosition)
    {
        if (lockMovement)
        {
            return false;
        }

        if (base.TryMove(targetRoom, forcePosition))
        {
            GameManager.Instance.MakeTurn();

            return true;
        }

        return false;
    }

    public override void Die()
    {
        base.Die();

        lockMovement = true;
        SoundManager.Play(GameManager.Instance.gameOverSound);

        characterVisuals.ShowDeath(() => GameManager.Instance.GameOver());
    }

    #region Equipment

    /// <summary>
    /// Wear on the equipped card of that type; a card that breaks leaves the hero's looks and
    /// stats.
    /// </summary>
    public void DamageEquipment(EquipmentType equipmentType, float modifier = 1)
    {
        if (inventory.DamageEquipment(equipmentType, modifier))
        {
            UpdateEquipment();
        }
    }

    /// <summary>
    /// Shows the equipped weapon and armour and keeps health within a maximum that equipment may
    /// have lowered.
    /// </summary>
    public void UpdateEquipment()
    {
        Card weapon = inventory.GetEquipment(EquipmentType.Weapon)[0];
        Card armor = inventory.GetEquipment(EquipmentType.Armor)[0];

        characterVisuals.EquipWeapon(weapon == null ? null : (EquipmentCardInfo)weapon.cardInfo);
        characterVisuals.EquipArmor(armor == null ? null : (EquipmentCardInfo)armor.cardInfo);

        health = Mathf.Min(health, MaxHealth);

        characterVisuals.UpdateStatsPopup();
        UpdateUI();
    }

    #endregion

    /// <summary>
    /// Walks to the item, uses it, then walks back to the middle of the room. Use is protected on
    /// ActiveItem, so it is reached by message, as clicks reach OnClick.
    /// </summary>
    public void MoveAnimation(ActiveItem item)
    {
        lockMovement = true;

        // Orientation names the side behind the hero, so it faces away from it.
        characterVisuals.UpdateOrientation(item.transform.position.x < transform.position.x ? Direction.Right : Direction.Left);
        iTween.MoveTo(gameObject, iTween.Hash("easetype", iTween.EaseType.easeInOutCubic, "x", item.transform.position.x, "time", moveAnimationTime));

        GameManager.Instance.DelayFunction(() =>
        {
            item.gameObject.SendMessage("Use");

            iTween.MoveTo(gameObject, iTween.Hash("easetype", iTween.EaseType.easeInOutCubic, "x", 0, "time", moveAnimationTime, "islocal", true));

            GameManager.Instance.DelayFunction(() =>
            {
                characterVisuals.UpdateOrientation(RoomOrientation);
                lockMovement = false;
            }, moveAnimationTime);
        }, moveAnimationTime);
    }

    /// <summary>
    /// The level screen and the room's action bar show what the inventory holds.
    /// </summary>
    private void OnInventoryChanged(Card card)
    {
        UpdateUI();

        if (GameManager.Instance.ActivePlayer == this && LocationRoom != null && !IsDead && !GameManager.Instance.IsInBattle)
        {
            LocationRoom.ToggleActionBar(true);
        }
    }

    /// <summary>
    /// Only the hero in play refreshes the level screen; dummies and the heroes shown on the
    /// new-game screen do not.
    /// </summary>
    private void UpdateUI()
    {
        if (GameManager.Instance.ActivePlayer == this && !data.isDummy)
        {
            UIManager.Instance.UpdateScreen(ScreenType.GameLevel);
        }
    }
}
