/*
 * Base class for turn-based active skills. Each skill pairs shared ActiveSkillInfo data with a
 * 1-based level, and that level indexes the per-level cooldown and success chance. TryExecute only
 * reports whether the skill is ready: either its cooldown has run out or it has no cooldown.
 * Execute then arms the cooldown and rolls for success against SuccessChance, which subclasses may
 * override.
 */
using UnityEngine;


public abstract class ActiveSkill
{
    public ActiveSkillInfo info;
    public int skillLevel;
    protected int currentCoolDown; // Expiring turns
    
    public int CurrentCoolDown {
        get { return currentCoolDown; }
        set { currentCoolDown = Mathf.Max(value, 0); }
    }



    public int CoolDown
    {
        get { return info.skillLevels[skillLevel - 1].coolDown; }
    }

    public float SkillChance
    {
        get { return info.skillLevels[skillLevel - 1].successChance; }
    }

    public SkillType SkillType
    {
        get { return info.type; }
    }

    
    public virtual bool Execute(Character executor, Character target)
    {
        // The cooldown is armed before the roll, so a failed attempt still costs the full
        // cooldown.
        currentCoolDown = CoolDown+1;
        // Random.Range with int arguments returns 0..99, so a chance of 100 always succeeds and a
        // chance of 0 never does.
        bool isSuccess = Random.Range(0, 100) < SuccessChance(executor, target);
        if (isSuccess && info.type != SkillType.Attack && executor.IsPlayer)
        {
            GameManager.Instance.eventsTracker.OnUseActiveSkill();
        }
        return isSuccess;
    }
    

    public virtual float SuccessChance(Character executor, Character target)
    {
        // With evasion applied: chance 80, target Evasion 20 and accuracy 100 give 80 * (100 - 20
        // / 1) / 100 = 64. Accuracy 200 halves the evasion term and gives 72. The result is
        // clamped to 0..100.
        return Mathf.Clamp(info.isAffectedByEvasion ? SkillChance * ((100f - target.Evasion / (executor.GetStat(StatType.Accuracy, true, info.isAffectedByWeaponAccuracy, true) / 100f)) / 100f) : SkillChance, 0f, 100f);
    }

    protected ActiveSkill()
    {
    }

    public ActiveSkill(ActiveSkillInfo skillInfo, int level)
    {
        info = skillInfo;
        skillLevel = level;
    }

    public virtual bool TryExecute(Character executor, Character target, out string errorMessage)
    {
        errorMessage = string.Empty;
        return currentCoolDown == 0 || CoolDown == 0;
    }
}
