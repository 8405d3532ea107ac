/*
 * Asset describing a skill as per-level entries, each with an upgrade price, stat modifiers,
 * cooldown and success chance. Levels are 1-based: level n reads entry n-1, and the entry count is
 * the maximum level. Localisation keys come from the upper-cased id, and subclasses may override
 * the active and battle flags.
 */
using System;
using UnityEngine;



[CreateAssetMenu(menuName = "Skill data")]
public class SkillInfo : ScriptableObject
{
    [Serializable]
    public class SkillLevel
    {
        public int pointsPrice; // price for increasing skill level
        public StatModifier[] statModifiers;
        public int coolDown; // Even for passive skills
        public float successChance; // Even for passive skills
    }

    public string id;
    public SkillType type;
    public Sprite pic;
    public Color picColor;
    public SkillLevel[] skillLevels;


    public StatModifier GetStatModifier(StatType statType, int level)
    {
        // Returns the first modifier of the requested stat type, or null if that level has none.
        foreach (StatModifier m in skillLevels[level - 1].statModifiers)
        {
            if (m.statType == statType)
            {
                return m;
            }
        }
        return null;
    }

    public int MaxLevel
    {
        get { return skillLevels.Length; }
    }

    public int SkillPointsNeeded(int level)
    {
        if (level > skillLevels.Length)
        {
            // Past the last level, e.g. level 4 of 3, the price is int.MaxValue instead of an
            // index error.
            return int.MaxValue;
        }
        return skillLevels[level - 1].pointsPrice;
    }

    public string NameLanguageKey
    {
        get { return "SKILL_NAME_" + id.ToUpper(); }
    }

    public string DescriptionLanguageKey
    {
        get { return "SKILL_DESCRIPTION_" + id.ToUpper(); }
    }

    public string LevelDescriptionLanguageKey(int level)
    {
        return "SKILL_DESCRIPTION_" + id.ToUpper() + "_LEVEL" + level;
    }



    public virtual bool IsSkillActive
    {
        get { return false; }
    }

    public virtual bool IsAffectingBattle
    {
        get { return false; }
    }
}
