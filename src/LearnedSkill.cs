/*
 * Pairs a skill type with its level; the one-argument constructor starts the skill at level 1.
 */
using System;

[System.Serializable]
public class LearnedSkill
{
    public SkillType type;
    public int level;
    
    public LearnedSkill(SkillType type)
    {
        this.type = type;
        level = 1;
    }

    public LearnedSkill(SkillType type, int level)
    {
        this.type = type;
        this.level = level;
    }
}
