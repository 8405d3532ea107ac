using UnityEngine;

/// <summary>
/// Contains AI decision making algorithms.
/// </summary>
public static class AI
{
    /// <summary>
    /// Decides an action for the AI enemy.
    /// If the "Punch and Stab" AI is chosen, the beast tries to stun the target with "Punch".
    /// If the "Punch And Stab" AI is chosen and the target is already stunned, the beast tries to make target bleed with "Bleed".
    /// If the "Retreat" AI is chosen, the beast retreats when its health is low and the target's health is not.
    /// If the "Roar and Switch" AI is chosen, the beast tries to roar at or switch with a neighbouring enemy.
    /// </summary>
    /// <param name="aiType">The AI to be used</param>
    /// <param name="executor">The executor of the action</param>
    /// <param name="target">The target of the action</param>
    public static SkillType DecideAction(AIType aiType, Enemy executor, Character target)
    {
        // AI types without a case here, Heal included, pick no skill.
        switch (aiType)
        {
            case AIType.PunchAndStab:
                return PunchAndStab(executor, target);
            case AIType.Retreat:
                return Retreat(executor, target);
            case AIType.RoarAndSwitch:
                return RoarAndSwitch(executor, target);
            default:
                return SkillType.None;
        }
    }

    /// <summary>
    /// Only the Heal AI uses items. Every other type returns null, so the enemy acts without a
    /// consumable.
    /// </summary>
    public static Card DecideItem(AIType aiType, Enemy executor, Character target)
    {
        switch (aiType)
        {
            case AIType.Heal:
                return Heal(executor, target);
            default:
                return null;
        }
    }

    private static Card Heal(Enemy executor, Character target)
    {
        // The potion is checked first, below 30% health (e.g. 29 of 100). The bandage is
        // considered only if no potion was taken, either because health is high enough or because
        // none is in the inventory.
        if (executor.Health < executor.MaxHealth * 0.3f)
        {
            Card card = executor.inventory.GetCard("healingpoison");
            if (card != null)
            {
                return card;
            }
        }
        if (executor.HasStatus(StatusType.Bleeding))
        {
            Card card = executor.inventory.GetCard("bandage");
            if (card != null)
            {
                return card;
            }
        }
        return null;
    }

    /// <summary>
    /// A skill is chosen only when TryExecute returns true, and its error text is discarded.
    /// </summary>
    private static SkillType PunchAndStab(Enemy executor, Character target)
    {
        string error;
        // Punch is skipped on a target that is already stunned, so this AI moves on to Bleed
        // instead of stunning again.
        if (executor.HasSkill(SkillType.Punch) && !target.HasStatus(StatusType.Stunned) &&
            executor.GetActiveSkill(SkillType.Punch).TryExecute(executor, target, out error))
        {
            return SkillType.Punch;
        }
        if (executor.HasSkill(SkillType.Bleed) && !target.HasStatus(StatusType.Bleeding) &&
            executor.GetActiveSkill(SkillType.Bleed).TryExecute(executor, target, out error))
        {
            return SkillType.Bleed;
        }
        return SkillType.None;
    }

    private static SkillType Retreat(Enemy executor, Character target)
    {
        string error;
        // Retreats only while below 20% of its own health and the target is above 30% of theirs.
        if (executor.HasSkill(SkillType.Retreat) &&
            (executor.Health / executor.MaxHealth) < 0.2f &&
            (target.Health / target.MaxHealth) > 0.3f &&
            executor.GetActiveSkill(SkillType.Retreat).TryExecute(executor, target, out error))
        {
            return SkillType.Retreat;
        }
        return SkillType.None;
    }

    /// <summary>
    /// The target must be a Player. Otherwise the "as" cast gives null and reading Type throws.
    /// </summary>
    public static SkillType MonkRetreat(Enemy executor, Character target)
    {
        string error;
        if (executor.HasSkill(SkillType.Undead) &&
            (target as Player).Type == HeroType.Monk &&
            executor.HasSkill(SkillType.Retreat) &&
            executor.GetActiveSkill(SkillType.Retreat).TryExecute(executor, target, out error))
        {
            return SkillType.Retreat;
        }
        return SkillType.None;
    }

    private static SkillType RoarAndSwitch(Enemy executor, Character target)
    {
        string error;
        // Looks at the room in front of the target: its cell plus its facing direction. GetRoom
        // can return null, which is checked below.
        Room room = GameManager.Instance.CurrentLevel.GetRoom(target.LocationRoom.location + Utility.DirectionToCell(target.RoomOrientation));
        // Roar is used only if that room holds an enemy that cannot roar itself.
        if (room != null && executor.HasSkill(SkillType.Roar) && room.HasEnemy && !room.RoomCharacter.HasSkill(SkillType.Roar) &&
            executor.GetActiveSkill(SkillType.Roar).TryExecute(executor, target, out error))
        {
            return SkillType.Roar;
        }
        // Switch is tried only when there is no enemy in front of the target. If an enemy stands
        // there but Roar failed, nothing is chosen.
        if (room == null || !room.HasEnemy)
        {
            room = GameManager.Instance.CurrentLevel.GetRoom(executor.LocationRoom.location + Utility.DirectionToCell(executor.RoomOrientation));
            // The switch partner is in front of the executor, and that room must be connected to
            // the executor's room.
            if (room != null && executor.LocationRoom.IsConnected(room, false, false, false) && executor.HasSkill(SkillType.Switch) && room.HasEnemy && !room.RoomCharacter.HasSkill(SkillType.Roar) &&
                executor.GetActiveSkill(SkillType.Switch).TryExecute(executor, target, out error))
            {
                return SkillType.Switch;
            }
        }
        return SkillType.None;
    }
}
