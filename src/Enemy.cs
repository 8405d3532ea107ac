/*
 * Concrete hostile character whose final stats are the base plus skill and status bonuses, with
 * the weapon and target flags ignored. State persists through an EnemyData object: CreateSnapshot
 * copies the live fields into it, and SetState reads them back and re-places the enemy through
 * Init. The Health setter handles defeat by granting gold, logging and calling Die. Die grants
 * experience and destroys the object once the death animation ends. Rooms are told of arrivals and
 * departures in Move, and TryMove spends a game turn.
 */
using System;
using UnityEngine;

public class Enemy : Character
{
    /// <summary>
    /// Returned by GetState; it is current only after CreateSnapshot.
    /// </summary>
    protected EnemyData data = new EnemyData();

    public EnemyInventory inventory = new EnemyInventory();

    [SerializeField]
    private float experienceReward = 1;
    [SerializeField]
    private float goldReward;

    public FloatLevelProperties levelProbabilityModifiers;

    [SerializeField]
    private AIType[] aiTypes;

    public EnemyStat stat;

    public override IData GetState()
    {
        return data;
    }

    public override void SetState(IData _data)
    {
        data = (EnemyData)_data;

        inventory.SetState(data.inventory);

        // Init runs without a stat reset. PreviousRoom is assigned afterwards because Init's Move
        // overwrites it with the old LocationRoom.
        Init(GameManager.Instance.CurrentLevel.GetRoom(data.currentRoomLocation), data.roomOrientation);

        PreviousRoom = GameManager.Instance.CurrentLevel.GetRoom(data.previousRoomLocation);

        damage = data.damage;
        evasion = data.evasion;
        maxHealth = data.maxHealth;
        accuracy = data.accuracy;
        critMultiplier = data.critMultiplier;
        defence = data.defence;
        critChance = data.critChance;

        // Stats are copied first so the clamp uses the restored maxHealth. The old statuses are
        // still in place here and are replaced just below.
        Health = data.health;

        InitSkills();

        statuses.Clear();

        foreach(StatusData statusData in data.statuses)
        {
            statuses.Add(Spawner.Instance.ConstructStatus(statusData, this));
        }
    }

    public override void CreateSnapshot()
    {
        data.currentRoomLocation = LocationRoom.location;
        
        // Without a previous room, the earlier saved location is kept.
        if(PreviousRoom != null)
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

        inventory.CreateSnapshot();
        data.inventory = (InventoryData)inventory.GetState();

        data.statuses.Clear();

        foreach (CharacterStatus status in statuses)
        {
            status.CreateSnapshot();
            data.statuses.Add((StatusData)status.GetState());
        }
    }

    protected override void OnClick()
    {
        // Clicks count only during battle, where they queue a basic attack.
        if (GameManager.Instance.IsInBattle)
        {
            InputController.Instance.RegisterOnClickAction(() => GameManager.Instance.TryPerformAction(SkillType.Attack));
        }
    }

    /// <summary>
    /// Scales base maxHealth by difficulty, truncated to int: 50 becomes 40 on Casual and 60 on
    /// Extreme. SetState later copies maxHealth from saved data, which replaces this value.
    /// </summary>
    void Awake()
    {
        if (GameManager.Instance.Difficulty == Difficulty.Casual)
        {
            maxHealth = (int)(0.8f * maxHealth);
        }
        else if (GameManager.Instance.Difficulty == Difficulty.Extreme)
        {
            maxHealth = (int)(1.2f * maxHealth);
        }
    }

    public override float Health
    {
        get
        {
            return health;
        }
        set
        {
            // Clamped to the stat-adjusted maximum. The assignment that first leaves health at or
            // below 0 grants the rewards and calls Die; later ones on the dead enemy do not.
            health = Mathf.Clamp(value, 0, MaxHealth);

            if (health <= 0 && !IsDead)
            {
                // Float Random.Range includes both ends, so goldReward 10 gives 8 to 12 after
                // truncation, and 0 gives 0.
                int gold = (int)UnityEngine.Random.Range(0.8f * goldReward, 1.2f * goldReward);

                GameManager.Instance.ActivePlayer.inventory.GiveMoney(gold);
                GameManager.Instance.eventsTracker.OnGetGoldFromEnemy(gold);

                // The level console message and the gold sound wait 1.5 seconds; the battle
                // console message is shown at once.
                UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_DEFEATED_ENEMY", new string[] { I2.Loc.LocalizationManager.GetTranslation(NameLanguageKey, true, 0, true), 
                    ExperienceReward.ToString(), gold.ToString() }, ConsoleMessageType.Regular), 1.5f);

                GameManager.Instance.DelayFunction(() => SoundManager.Play(GameManager.Instance.goldSound), 1.5f);

                UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage("CONSOLE_MESSAGE_DEFEATED_ENEMY", 
                    new string[] { I2.Loc.LocalizationManager.GetTranslation(NameLanguageKey, true, 0, true), ExperienceReward.ToString(), gold.ToString() }, ConsoleMessageType.Regular), 0);

                GameManager.Instance.eventsTracker.OnKilledEnemy();

                Die();
            }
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

    public override float Damage
    {
        get
        {
            return GetStat(StatType.Damage);
        }
    }

    public override float Evasion
    {
        get
        {
            return GetStat(StatType.Evasion);
        }
    }

    public override float Defence
    {
        get
        {
            return GetStat(StatType.Defence);
        }
    }

    public override float CritChance
    {
        get
        {
            return GetStat(StatType.CritChance);
        }
    }

    public override float CritMultiplier
    {
        get
        {
            return GetStat(StatType.CritMultiplier);
        }
    }

    public override float Accuracy
    {
        get
        {
            return GetStat(StatType.Accuracy);
        }
    }
    public override bool IsHostile
    {
        get
        {
            return true;
        }
    }

    public override float GetStat(StatType type, bool includeSkillsBonus = true, bool includeWeaponBonus = true, bool includeStatusBonus = true, bool includeTargetBonus = false)
    {
        // Skill bonuses are computed on the base, and status bonuses on base plus skills. Base 10,
        // skill +5 and status multiplier 2 give 15, then 30.
        float result = GetBaseStat(type);

        if (includeSkillsBonus)
        {
            result += GetSkillsBonus(result, type);
        }

        if (includeStatusBonus)
        {
            result += GetStatusBonus(result, type);
        }

        return result;
    }

    /// <summary>
    /// Regeneration is 0.5% of MaxHealth per level turn, clamped by the Health setter; MaxHealth
    /// 200 heals 1. It applies even in battle, when the base method skips statuses.
    /// </summary>
    protected override void OnLevelTurn()
    {
        if (IsDead)
        {
            return;
        }

        base.OnLevelTurn();

        Health += 0.005f * MaxHealth;
    }

    public float ExperienceReward
    {
        get
        {
            return experienceReward;
        }
    }

    public float GoldReward
    {
        get
        {
            return goldReward;
        }
    }

    /// <summary>
    /// Uses raw fields with no bonuses, and critChance as a percentage. Damage 10, crit 20 and
    /// multiplier 2 give dps 10*(1+0.2*1)=12. turnsToKill divides maxHealth by the player's
    /// per-turn damage after this enemy's defence and evasion.
    /// </summary>
    public void CalculateStats()
    {
        stat.dps = damage * (1 + critChance / 100 * (critMultiplier - 1));
        stat.turnsToKill = maxHealth / ((stat.playerStat.Dps - defence) * (100 - evasion) / 100);
        stat.damagePerLife = (damage - stat.playerStat.defence) * (1 + critChance / 100 * (critMultiplier - 1)) * stat.turnsToKill * ((100 - stat.playerStat.evasion) / 100);
    }

    /// <summary>
    /// A retreat check comes first. Then each AI type in array order may pick an item, but only if
    /// none was used this battle; picking one returns None with selectedCard set. Otherwise that
    /// type may pick a skill. The first non-None choice wins, and Attack is the fallback.
    /// </summary>
    public SkillType DecideAction(Character opponent, bool isItemUsedInBattle, out Card selectedCard)
    {
        selectedCard = null;

        if (AI.MonkRetreat(this, opponent) == SkillType.Retreat)
        {
            return SkillType.Retreat;
        }

        foreach (AIType aiType in aiTypes)
        {
            if(!isItemUsedInBattle)
            {
                selectedCard = AI.DecideItem(aiType, this, opponent);

                if (selectedCard != null)
                {
                    return SkillType.None;
                }
            }

            SkillType action = AI.DecideAction(aiType, this, opponent);

            if (action != SkillType.None)
            {
                return action;
            }
        }

        return SkillType.Attack;
    }

    public override void Die()
    {
        base.Die();

        // Experience is granted only after the death animation completes, and the GameObject is
        // destroyed then.
        characterVisuals.ShowDeath(delegate
        {
            GameManager.Instance.ActivePlayer.Experience += ExperienceReward;
            Destroy(gameObject);
        });
    }

    public override void Init(Room targetRoom, Direction orientation, bool resetStats = false)
    {
        base.Init(targetRoom, orientation, resetStats);

        if (resetStats)
        {
            foreach (ActiveSkill activeSkill in activeSkills)
            {
                // The int overload of Random.Range excludes its upper bound, so the +1 makes
                // cooldowns run from 0 to CoolDown.
                activeSkill.CurrentCoolDown = UnityEngine.Random.Range(0, activeSkill.CoolDown + 1);
            }

            Health = MaxHealth;
        }
    }

    /// <summary>
    /// targetRoom must be non-null, since EnemyEnter is always called on it.
    /// </summary>
    public override void Move(Room targetRoom, bool forcePosition)
    {
        base.Move(targetRoom, forcePosition);

        if(PreviousRoom != null)
        {
            PreviousRoom.EnemyExit();
        }

        targetRoom.EnemyEnter(this);
    }

    public override bool TryMove(Room targetRoom, bool forcePosition)
    {
        // Occupied rooms are refused before the base checks; a successful move also makes a game
        // turn.
        if (targetRoom == null || targetRoom.HasCharacter)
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
}

/// <summary>
/// Holds CalculateStats results measured against playerStat.
/// </summary>
[Serializable]
public class EnemyStat
{
    public AttackerStat playerStat;
    public float dps;
    public float turnsToKill;
    public float damagePerLife;
}
