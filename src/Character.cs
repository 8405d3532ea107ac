/*
 * Abstract base for every unit that stands in a room, fights and carries skills and statuses. Base
 * stats are serialized fields; subclasses build final values in GetStat, using GetSkillsBonus and
 * GetStatusBonus, which apply flat modifiers before multipliers. The learnedSkills list is the
 * source of truth, and InitSkills rebuilds activeSkills from it. Init must run before the
 * character acts: it subscribes OnLevelTurn, sets up the visuals and places the character through
 * Move. Statuses are ticked per battle turn by OnBattleTurn and per level turn by OnLevelTurn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Character : MonoBehaviour, ISerializable
{
    [SerializeField]
    protected string nameLanguageKey;

    [SerializeField]
    protected List<LearnedSkill> learnedSkills = new List<LearnedSkill>();

    public SoundEntity bleedSound;
    public CharacterVisuals characterVisuals;

    public AudioSource audioSource;

    /// <summary>
    /// Both this and ID dereference nameLanguageKey, so a null key throws here.
    /// </summary>
    public string NameLanguageKey
    {
        get
        {
            return nameLanguageKey.ToUpper();
        }
    }

    public string ID
    {
        get
        {
            return nameLanguageKey;
        }
    }

    public string DescriptionLanguageKey
    {
        get
        {
            // For example, key "goblin" gives "DESCRIPTION_GOBLIN".
            return "DESCRIPTION_" + nameLanguageKey.ToUpper();
        }
    }

    public Room LocationRoom { get; protected set; }

    public Room PreviousRoom { get; protected set; }

    private Direction roomOrientation;

    /// <summary>
    /// The setter pushes the value to characterVisuals before storing it, so characterVisuals must
    /// be assigned before any orientation is set, including the one in Init.
    /// </summary>
    public Direction RoomOrientation
    {
        get
        {
            return roomOrientation;
        }

        set
        {
            characterVisuals.UpdateOrientation(value);
            roomOrientation = value;
        }
    }

    public bool lockMovement;

    /// <summary>
    /// Not serialized; subclasses set it through the Health property.
    /// </summary>
    protected float health;
    [SerializeField]
    protected float maxHealth;
    [SerializeField]
    protected float damage;
    [SerializeField]
    protected float defence;
    [SerializeField]
    protected float critChance;
    [SerializeField]
    protected float critMultiplier;
    [SerializeField]
    protected float evasion;
    [SerializeField]
    protected float accuracy;

    /// <summary>
    /// Built at runtime from learnedSkills by AddActiveSkill; it holds cooldown state that
    /// learnedSkills does not.
    /// </summary>
    protected List<ActiveSkill> activeSkills = new List<ActiveSkill>();
    protected List<CharacterStatus> statuses = new List<CharacterStatus>();

    public abstract IData GetState();

    public abstract void SetState(IData data);

    public abstract void CreateSnapshot();

    protected abstract void OnClick();

    /// <summary>
    /// Any StatType outside these seven yields 0, so GetStatBonus for such a type returns the whole
    /// GetStat value.
    /// </summary>
    public virtual float GetBaseStat(StatType type)
    {
        switch(type)
        {
            case StatType.MaxHealth:
                return maxHealth;
            case StatType.Damage:
                return damage;
            case StatType.Defence:
                return defence;
            case StatType.CritChance:
                return critChance;
            case StatType.CritMultiplier:
                return critMultiplier;
            case StatType.Evasion:
                return evasion;
            case StatType.Accuracy:
                return accuracy;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Unlisted stat types are ignored without effect.
    /// </summary>
    protected virtual void SetBaseStat(StatType type, float value)
    {
        switch(type)
        {
            case StatType.MaxHealth:
                maxHealth = value;
                break;
            case StatType.Damage:
                damage = value;
                break;
            case StatType.Defence:
                defence = value;
                break;
            case StatType.CritChance:
                critChance = value;
                break;
            case StatType.CritMultiplier:
                critMultiplier = value;
                break;
            case StatType.Evasion:
                evasion = value;
                break;
            case StatType.Accuracy:
                accuracy = value;
                break;
        }
    }

    public abstract float Health { get; set; }
    public abstract float MaxHealth { get; protected set; }
    public abstract float Damage { get; }
    public abstract float Defence { get; }
    public abstract float CritChance { get; }
    public abstract float CritMultiplier { get; }
    public abstract float Evasion { get; }
    public abstract float Accuracy { get; }

    public abstract float GetStat(StatType type,
        bool includeSkillsBonus = true,
        bool includeWeaponBonus = true,
        bool includeStatusBonus = true,
        bool includeTargetBonus = false);

    public abstract bool IsHostile { get; }

    /// <summary>
    /// Unlike GetStat, every flag defaults to false here, so callers switch on only the parts they
    /// want isolated. For example, with includeSkillsBonus true and the rest false, the result is
    /// only the skill contribution over the base.
    /// </summary>
    public float GetStatBonus(StatType type,
        bool includeSkillsBonus = false,
        bool includeWeaponBonus = false,
        bool includeStatusBonus = false,
        bool includeTargetBonus = false)
    {
        return GetStat(type, includeSkillsBonus, includeWeaponBonus, includeStatusBonus, includeTargetBonus) - GetBaseStat(type);
    }

    /// <summary>
    /// Flat modifiers are inserted at the front and multipliers appended, so all flat additions
    /// apply before any multiplier. Each multiplier scales the value plus the bonus so far. With
    /// value 10, flat +5 and multipliers 1.5 and 2: 5, then 5+15*0.5=12.5, then 12.5+22.5*1=35,
    /// giving a stat of 45 = (10+5)*1.5*2.
    /// </summary>
    protected float GetSkillsBonus(float value, StatType statType)
    {
        float result = 0;

        List<StatModifier> statModifiers = new List<StatModifier>();

	    foreach(LearnedSkill learnedSkill in learnedSkills)
	    {
            StatModifier modifier = Spawner.Instance.GetSkillInfo(learnedSkill.type).GetStatModifier(statType, learnedSkill.level);

	        // Modifiers whose statType differs from the one requested are skipped.
	        if (modifier != null && modifier.statType == statType)
            {
                if(!modifier.isMultiplier) {
                    statModifiers.Insert(0, modifier);
                } else {
                    statModifiers.Add(modifier);
                }
            }
	    }

        foreach(StatModifier statModifier in statModifiers)
        {
            if(statModifier.isMultiplier)
            {
                result += (value + result) * (statModifier.value - 1);
            }
            else
            {
                result += statModifier.value;
            }
        }

        return result;
    }

    /// <summary>
    /// Same ordering and compounding as GetSkillsBonus, using each status's modifier for statType.
    /// statValue is the value after any earlier bonuses, so multipliers here also scale those.
    /// </summary>
    protected float GetStatusBonus(float statValue, StatType statType)
    {
        float result = 0;

        List<StatModifier> statModifiers = new List<StatModifier>();

        foreach (CharacterStatus status in statuses)
        {
            StatModifier modifier = status.info.GetStatModifier(statType);

            if (modifier != null)
            {
                if(!modifier.isMultiplier) {
                    statModifiers.Insert(0, modifier);
                } else {
                    statModifiers.Add(modifier);
                }
            }
        }

        foreach(StatModifier statModifier in statModifiers)
        {
            if(statModifier.isMultiplier)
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

    /// <summary>
    /// Damage range is 80% to 120% of the full damage stat, minus defence, truncated to int and
    /// floored at 0. With damage 25 and defence 5: min (int)(20-5)=15, max (int)(30-5)=25.
    /// </summary>
    public int MinDamage(int opponentDefence = 0, bool includeTargetBonus = true)
    {
        return Mathf.Max((int)(GetStat(StatType.Damage, true, true, true, includeTargetBonus) * 0.8f - opponentDefence), 0);
    }

    public int MaxDamage(int opponentDefence = 0, bool includeTargetBonus = true)
    {
        return Mathf.Max((int)(GetStat(StatType.Damage, true, true, true, includeTargetBonus) * 1.2f - opponentDefence), 0);
    }

    /// <summary>
    /// Entry 0 of learnedSkills is treated as the basic attack. With includeAttack the live list is
    /// returned, so changes by the caller affect the character; otherwise a copy without the first
    /// entry is returned, and an empty list makes RemoveAt(0) throw.
    /// </summary>
    public List<LearnedSkill> GetSkills(bool includeAttack = false)
    {
        if (includeAttack)
        {
            return learnedSkills;
        }
        List<LearnedSkill> skillsList = new List<LearnedSkill>(learnedSkills);
        skillsList.RemoveAt(0);
        return skillsList;
    }

    /// <summary>
    /// A new list on each call. A status flagged both forBattle and forLevel appears here and in
    /// LevelStatuses.
    /// </summary>
    public List<CharacterStatus> BattleStatuses
    {
        get
        {
            List<CharacterStatus> result = new List<CharacterStatus>();

            foreach(CharacterStatus status in statuses)
            {
                if(status.info.forBattle)
                {
                    result.Add(status);
                }
            }

            return result;
        }
    }

    public List<CharacterStatus> LevelStatuses
    {
        get
        {
            List<CharacterStatus> result = new List<CharacterStatus>();

            foreach (CharacterStatus status in statuses)
            {
                if (status.info.forLevel)
                {
                    result.Add(status);
                }
            }

            return result;
        }
    }

    public virtual bool IsPlayer
    {
        get
        {
            return false;
        }
    }

    public bool IsDead { get; protected set; }

    public virtual void Die()
    {
        IsDead = true;
    }

    /// <summary>
    /// Subscribes to the level turn event once, however often Init is called on the same character.
    /// </summary>
    public virtual void Init(Room targetRoom, Direction orientation, bool resetStats = false)
    {
        // Only a reset rebuilds activeSkills from learnedSkills; otherwise existing active skills
        // and cooldowns are kept.
        if(resetStats)
        {
            InitSkills();
        }

        GameManager.Instance.onLevelTurnWasMade -= OnLevelTurn;
        GameManager.Instance.onLevelTurnWasMade += OnLevelTurn;

        IsDead = false;

        RoomOrientation = orientation;

        // Orientation is set before the visuals are initialised, so they start facing the given
        // direction.
        characterVisuals.Init(this);

        // Move records the current LocationRoom as PreviousRoom, so calling Init again on a placed
        // character counts as a move and can flip its orientation.
        Move(targetRoom, true);
    }

    /// <summary>
    /// Does no connectivity check; TryMove goes through IsMovePossible first. iTween.Stop cancels
    /// any tween still moving this object before the new room is taken.
    /// </summary>
    public virtual void Move(Room targetRoom, bool forcePosition)
    {
        PreviousRoom = LocationRoom;
        LocationRoom = targetRoom;

        iTween.Stop(gameObject);

        if(forcePosition)
        {
            transform.localPosition = Vector3.zero;
        }

        // Facing is set opposite to the horizontal step: a move to the right sets Left, a move to
        // the left sets Right. Other directions keep the current orientation. LocationRoom is
        // dereferenced here, so targetRoom must be non-null once a previous room exists.
        if(PreviousRoom != null)
        {
            Direction direction = (LocationRoom.location - PreviousRoom.location).ToDirection();

            if(direction == Direction.Right)
            {
                RoomOrientation = Direction.Left;
            }
            else if(direction == Direction.Left)
            {
                RoomOrientation = Direction.Right;
            }
        }
    }

    public virtual bool IsMovePossible(Room targetRoom)
    {
        // The null test comes first so the later checks never see a null room; LocationRoom must
        // already be set by Init.
        return targetRoom != null && targetRoom.Type != RoomType.Unknown &&
            LocationRoom.IsConnected(targetRoom) && !IsDead;
    }

    public virtual bool TryMove(Room targetRoom, bool forcePosition)
    {
        if (IsMovePossible(targetRoom))
        {
            Move(targetRoom, forcePosition);
            characterVisuals.ResetToIdle();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Health drops only after delay seconds, when the damage display finishes. IsDead is checked
    /// when the hit is scheduled, so hits queued before death still run their callbacks.
    /// </summary>
    public virtual void TakeDamage(int damage, float delay)
    {
        if (!IsDead)
        {
            GameManager.Instance.DelayFunction(delegate{
            characterVisuals.ShowDamage(damage, delegate
            {
                Health -= damage;
            });
            }, delay);
        }
    }

    /// <summary>
    /// The sum includes the battlePerformDelay of every status, even ones destroyed this turn.
    /// </summary>
    public void OnBattleTurn(out float visualsDelay)
    {
        visualsDelay = 0;

        foreach (ActiveSkill skill in activeSkills)
        {
            skill.CurrentCoolDown--;
        }

        bool isDestroyed;

        // Iterates backwards so RemoveAt does not shift unvisited entries.
        for (int index = statuses.Count - 1; index >= 0; index--)
        {
            visualsDelay += statuses[index].info.battlePerformDelay;

            statuses[index].OnBattleTurn(this, out isDestroyed);

            if (isDestroyed)
            {
                statuses.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// Runs only outside battle for a living character. Statuses not flagged forLevel are dropped
    /// on the first level turn, so battle-only statuses do not outlast the battle.
    /// </summary>
    protected virtual void OnLevelTurn()
    {
        if(!GameManager.Instance.IsInBattle)
        {
            if(!IsDead)
            {
                bool isDestroyed;

                for (int index = statuses.Count - 1; index >= 0; index--)
                {
                    if(!statuses[index].info.forLevel)
                    {
                        statuses.RemoveAt(index);
                        continue;
                    }

                    statuses[index].OnLevelTurn(this, out isDestroyed);

                    if (isDestroyed)
                    {
                        statuses.RemoveAt(index);
                    }
            	}
            }
        }
    }

    /// <summary>
    /// Returns the first match; AddStatus keeps at most one status per type.
    /// </summary>
    public CharacterStatus GetStatus(StatusType type)
    {
        foreach(CharacterStatus status in statuses)
        {
            if(status.info.type == type)
            {
                return status;
            }
        }

        return null;
    }

    public bool HasStatus(StatusType type)
    {
        foreach (CharacterStatus status in statuses)
        {
            if (status.info.type == type)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// An existing status of the same type is re-spawned rather than duplicated.
    /// </summary>
    public virtual void AddStatus(StatusType type)
    {
        foreach(CharacterStatus status in statuses)
        {
            if(status.info.type == type)
            {
                status.ReSpawn(this);
                return;
            }
        }

        statuses.Add(Spawner.Instance.ConstructStatus(type, this));
    }

    public virtual void AddStatus(StatusType type, int duration)
    {
        foreach (CharacterStatus status in statuses)
        {
            if (status.info.type == type)
            {
                status.ReSpawn(duration, this);
                return;
            }
        }

        statuses.Add(Spawner.Instance.ConstructStatus(type, duration, this));
    }

    /// <summary>
    /// Removing inside foreach is allowed only because the loop breaks straight after. Only the
    /// first match is removed.
    /// </summary>
    public virtual void RemoveStatus(StatusType type)
    {
        int index = 0;

        foreach (CharacterStatus status in statuses)
        {
            if (status.info.type == type)
            {
                statuses.RemoveAt(index);
                break;
            }
            ++index;
        }
    }

    /// <summary>
    /// Raises the level by one, or learns at level 1 if the skill is new.
    /// </summary>
    protected void LearnSkill(SkillType skillType)
    {
        LearnedSkill oldSkill = GetSkill(skillType);

        LearnSkill(skillType, Spawner.Instance.GetSkillInfo(skillType), oldSkill == null ? 1 : oldSkill.level + 1);
    }

    protected void LearnSkill(SkillType skillType, SkillInfo skillInfo)
    {
        LearnedSkill oldSkill = GetSkill(skillType);

        LearnSkill(skillType, skillInfo, oldSkill == null ? 1 : oldSkill.level + 1);
    }

    /// <summary>
    /// An existing entry only has its level overwritten and the method returns, so InitSkills can
    /// call this while iterating learnedSkills without changing the collection.
    /// </summary>
    protected void LearnSkill(SkillType skillType, SkillInfo skillInfo, int level)
    {
        AddActiveSkill(skillType, skillInfo, level);

        foreach (LearnedSkill learnedSkill in learnedSkills)
        {
            if (learnedSkill.type == skillType)
            {
                learnedSkill.level = level;
                return;
            }
        }

        learnedSkills.Add(new LearnedSkill(skillType, level));
    }

    private void AddActiveSkill(SkillType skillType, SkillInfo skillInfo, int level)
    {
        // Passive skills live only in learnedSkills; they act through GetSkillsBonus and
        // GetPassiveSkillsInfo.
        if(!skillInfo.IsSkillActive)
        {
            return;
        }

        foreach (ActiveSkill activeSkill in activeSkills)
        {
            if (activeSkill.SkillType == skillInfo.type)
            {
                activeSkill.skillLevel = level;
                return;
            }
        }

        // Any active SkillInfo is assumed to be an ActiveSkillInfo.
        activeSkills.Add(Spawner.ConstructActiveSkill((ActiveSkillInfo)skillInfo, level));
    }

    /// <summary>
    /// The loop does not break, so every active skill of this type executes. Both stat popups
    /// refresh 0.01s after PerformTime.
    /// </summary>
    public void PerformSkill(SkillType skillType, Character target)
    {
        foreach(ActiveSkill activeSkill in activeSkills)
        {
            if(activeSkill.SkillType == skillType)
            {
                GameManager.Instance.DelayFunction(() => characterVisuals.UpdateStatsPopup(), activeSkill.info.PerformTime + 0.01f);
                GameManager.Instance.DelayFunction(() => target.characterVisuals.UpdateStatsPopup(), activeSkill.info.PerformTime + 0.01f);

                activeSkill.Execute(this, target);
            }
        }
    }

    public ActiveSkill GetActiveSkill(SkillType type)
    {
        foreach (ActiveSkill skill in activeSkills)
        {
            if (skill.SkillType == type)
            {
                return skill;
            }
        }
        return null;
    }

    public void ResetActiveSkills()
    {
        foreach(ActiveSkill skill in activeSkills)
        {
            skill.CurrentCoolDown = 0;
        }
    }

    public List<ActiveSkill> GetActiveSkills()
    {
        return activeSkills;
    }

    /// <summary>
    /// With onlyBattle, passive skills that do not affect battle are left out.
    /// </summary>
    public virtual List<PassiveSkillInfo> GetPassiveSkillsInfo(bool onlyBattle = false)
    {
        List<PassiveSkillInfo> infos = new List<PassiveSkillInfo>();

        foreach (LearnedSkill learnedSkill in learnedSkills)
        {
            SkillInfo skillInfo = Spawner.Instance.GetSkillInfo(learnedSkill.type);

            if (!skillInfo.IsSkillActive)
            {
                if(onlyBattle && !skillInfo.IsAffectingBattle)
                {
                    continue;
                }
                infos.Add((PassiveSkillInfo)skillInfo);
            }
        }

        return infos;
    }

    public LearnedSkill GetSkill(SkillType skillType)
    {
        foreach (LearnedSkill learnedSkill in learnedSkills)
        {
            if (learnedSkill.type == skillType)
            {
                return learnedSkill;
            }
        }

        return null;
    }

    public virtual bool HasSkill(SkillType type)
    {
        foreach (LearnedSkill skill in learnedSkills)
        {
            if (skill.type == type)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Calls LearnSkill with each skill's stored level, so levels stay the same while active skills
    /// are recreated or updated.
    /// </summary>
    protected void InitSkills()
    {
        foreach(LearnedSkill learnedSkill in learnedSkills)
        {
            LearnSkill(learnedSkill.type, Spawner.Instance.GetSkillInfo(learnedSkill.type), learnedSkill.level);
        }
    }
}
