/*
 * Implements consumable item effects as ConsumableAction subclasses; each names the ConsumableType
 * it handles and applies its effect to the executing Character in Execute. Execute returns false
 * only when the effect cannot be applied: the ladder cannot be installed, seeds lack soil, light
 * or floor space, or a torch lacks wall space. Most actions first write a localized console line
 * with the character's name and the item title, typed as player or monster. Several close the
 * level-screen popups after changing the level.
 */
using I2.Loc;
using System;
using UnityEngine;

public class ActionPotionAction : ConsumableAction {
    public override ConsumableType ActionType => ConsumableType.ActionPotion;

    public override bool Execute(Character executor) {
        // The message key takes two arguments: the character's translated name and the translated
        // title of the card registered for this ActionType.
        UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_CHARACTER_USED_ITEM", new string[] {
            LocalizationManager.GetTranslation(executor.NameLanguageKey),
            LocalizationManager.GetTranslation(Spawner.Instance.GetCardInfo(ActionType).TitleLanguageKey) },
            executor.IsPlayer ? ConsoleMessageType.Player : ConsoleMessageType.Monster));

        // Clears Hangover, the status AlcoholAction adds, and resets active skills, then redraws
        // the battle screen so the refreshed skills show.
        executor.RemoveStatus(StatusType.Hangover);
        executor.ResetActiveSkills();
        UIManager.Instance.UpdateScreen(ScreenType.Battle);
        return true;
    }
}

public class AlcoholAction : ConsumableAction {
    public override ConsumableType ActionType => ConsumableType.Alcohol;

    public override bool Execute(Character executor) {
        UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_CHARACTER_USED_ITEM", new string[] {
            LocalizationManager.GetTranslation(executor.NameLanguageKey),
            LocalizationManager.GetTranslation(Spawner.Instance.GetCardInfo(ActionType).TitleLanguageKey) },
            executor.IsPlayer ? ConsoleMessageType.Player : ConsoleMessageType.Monster));

        // For the player, the camera focuses on the room before the teleport and again on the new
        // room after it.
        if (executor.IsPlayer) {
            UIManager.Instance.levelCamera.FocusOn(executor.LocationRoom.location);
        }

        executor.AddStatus(StatusType.Hangover);

        // Movement stays locked for 1.4, the same length as the vignette and twirl effects below.
        // The teleport at 0.8 falls inside the lock, so the character cannot walk off before it
        // happens.
        executor.lockMovement = true;

        GameManager.Instance.DelayFunction(() => { executor.lockMovement = false; }, 1.4f);

        GameManager.Instance.DelayFunction(() => {
            GameManager.Instance.TeleportToRandomRoom(executor);

            if (executor.IsPlayer) {
                UIManager.Instance.levelCamera.FocusOn(executor.LocationRoom.location);
            }
        }, 0.8f);

        GameManager.Instance.UnlockAchievement("what");

        UIManager.Instance.HidePopups(ScreenType.GameLevel);
        UIManager.Instance.levelCamera.VignetteAnimation(1.4f, 1f);
        UIManager.Instance.levelCamera.TwirlAnimation(1.4f);
        return true;
    }
}

public class BandageAction : ConsumableAction {
    public override ConsumableType ActionType => ConsumableType.Bandage;

    public override bool Execute(Character executor) {
        UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_CHARACTER_USED_ITEM", new string[] {
            LocalizationManager.GetTranslation(executor.NameLanguageKey),
            LocalizationManager.GetTranslation(Spawner.Instance.GetCardInfo(ActionType).TitleLanguageKey) },
            executor.IsPlayer ? ConsoleMessageType.Player : ConsoleMessageType.Monster));

        executor.RemoveStatus(StatusType.Bleeding);
        // A flat 5 health; any cap is left to the Health setter.
        executor.Health += 5f;
        return true;
    }
}

public class BerriesAction : ConsumableAction {
    public override ConsumableType ActionType => ConsumableType.Berries;

    public override bool Execute(Character executor) {
        // Only players have Hunger. For any other character nothing changes and no console line is
        // written, but the result is still true.
        if (executor.IsPlayer) {
            (executor as Player).Hunger += 15f;

            GameManager.Instance.eventsTracker.OnFoodConsumed();
        }
        return true;
    }
}

public class BlessedPotionAction : ConsumableAction {
    public override ConsumableType ActionType => ConsumableType.BlessingPotion;

    public override bool Execute(Character executor) {
        UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_CHARACTER_USED_ITEM", new string[] {
            LocalizationManager.GetTranslation(executor.NameLanguageKey),
            LocalizationManager.GetTranslation(Spawner.Instance.GetCardInfo(ActionType).TitleLanguageKey) },
            executor.IsPlayer ? ConsoleMessageType.Player : ConsoleMessageType.Monster));

        executor.AddStatus(StatusType.Blessed);
        return true;
    }
}

/// <summary>
/// Base contract for every item effect: ActionType ties the action to its card, and Execute reports
/// whether the effect was applied.
/// </summary>
public abstract class ConsumableAction {
    public abstract ConsumableType ActionType { get; }

    public abstract bool Execute(Character executor);
}

public class EnergyDrinkAction : ConsumableAction {
    public override ConsumableType ActionType => ConsumableType.EnergyDrink;

    public override bool Execute(Character executor) {
        UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_CHARACTER_USED_ITEM", new string[] {
            LocalizationManager.GetTranslation(executor.NameLanguageKey),
            LocalizationManager.GetTranslation(Spawner.Instance.GetCardInfo(ActionType).TitleLanguageKey) },
            executor.IsPlayer ? ConsoleMessageType.Player : ConsoleMessageType.Monster));

        executor.AddStatus(StatusType.Energized);
        return true;
    }
}

public class HealingPotionAction : ConsumableAction {
    public override ConsumableType ActionType => ConsumableType.HealingPotion;

    public override bool Execute(Character executor) {
        UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_CHARACTER_USED_ITEM", new string[] {
            LocalizationManager.GetTranslation(executor.NameLanguageKey),
            LocalizationManager.GetTranslation(Spawner.Instance.GetCardInfo(ActionType).TitleLanguageKey) },
            executor.IsPlayer ? ConsoleMessageType.Player : ConsoleMessageType.Monster));

        // Heals half of maximum health: a max of 80 adds 40.
        executor.Health += (executor.MaxHealth / 2f);
        return true;
    }
}

public class LadderAction : ConsumableAction {
    public override ConsumableType ActionType => ConsumableType.Ladder;

    public override bool Execute(Character executor) {
        // The result of InstallLadder alone decides success; on failure a negative line is written
        // and nothing else changes.
        if (GameManager.Instance.InstallLadder()) {
            UIManager.Instance.WriteConsole(ConsoleType.Level, "CONSOLE_MESSAGE_PLACED_LADDER");

            UIManager.Instance.HidePopups(ScreenType.GameLevel);

            return true;
        }
        else {
            UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_CANT_PLACE_LADDER", null, ConsoleMessageType.Negative));
            return false;
        }
    }
}

public class MapAction : ConsumableAction {
    public override ConsumableType ActionType => ConsumableType.Map;

    public override bool Execute(Character executor) {
        UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_CHARACTER_USED_ITEM", new string[] {
            LocalizationManager.GetTranslation(executor.NameLanguageKey),
            LocalizationManager.GetTranslation(Spawner.Instance.GetCardInfo(ActionType).TitleLanguageKey) },
            executor.IsPlayer ? ConsoleMessageType.Player : ConsoleMessageType.Monster));

        GameManager.Instance.CurrentLevel.RevealLevel(false);


        // Closes the level-screen popups after the level is revealed.
        UIManager.Instance.HidePopups(ScreenType.GameLevel);
        return true;
    }
}

public class NoteAction : ConsumableAction {
    public override ConsumableType ActionType => ConsumableType.Note;

    public override bool Execute(Character executor) {
        // Shows a note with no console line and always succeeds.
        UIManager.Instance.ShowRandomNote();
        return true;
    }
}

public class SeedsAction : ConsumableAction {
    public override ConsumableType ActionType => ConsumableType.Seeds;

    public override bool Execute(Character executor) {
        // The checks run in order (cave room, lit room, free floor slot), and the first failure
        // returns false without placing anything. Failure lines use the opposite type from the
        // success line: Monster for a player, Player for a monster.
        if (executor.LocationRoom.Type != RoomType.Cave) {
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_NO_SOIL", null, executor.IsPlayer ? ConsoleMessageType.Monster : ConsoleMessageType.Player));
            return false;
        }

        if (!executor.LocationRoom.IsLighten) {
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_NOT_ENOUGH_LIGHT", null, executor.IsPlayer ? ConsoleMessageType.Monster : ConsoleMessageType.Player));
            return false;
        }

        if (executor.LocationRoom.FreeSlots(ItemHolderType.Floor) <= 0) {
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_CANT_PLACE_ITEM", null, executor.IsPlayer ? ConsoleMessageType.Monster : ConsoleMessageType.Player));
            return false;
        }

        // The seed becomes the Item component of the "plant" prefab, placed in the executor's
        // room.
        executor.LocationRoom.PlaceItem(PrefabManager.Instance.GetPrefab("plant").GetComponent<Item>());
        UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_PLACED_SEED", null, executor.IsPlayer ? ConsoleMessageType.Player : ConsoleMessageType.Monster));
        return true;
    }
}

public class TorchAction : ConsumableAction {
    public override ConsumableType ActionType => ConsumableType.Torch;

    public override bool Execute(Character executor) {
        if (executor.LocationRoom.FreeSlots(ItemHolderType.Wall) > 0) {
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_PLACED_TORCH", null, executor.IsPlayer ? ConsoleMessageType.Player : ConsoleMessageType.Monster));

            // This runs before the torch is placed, so the lit-room event fires only if the room
            // was not already lit.
            if (!executor.LocationRoom.IsLighten) {
                GameManager.Instance.eventsTracker.OnLitRoom();
            }

            executor.LocationRoom.PlaceItem(PrefabManager.Instance.GetPrefab("torch").GetComponent<Item>());

            UIManager.Instance.HidePopups(ScreenType.GameLevel);

            // Room statuses are refreshed after placement so they account for the new torch.
            executor.LocationRoom.UpdateStatuses();
            return true;
        }
        else {
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_CANT_PLACE_ITEM", null, executor.IsPlayer ? ConsoleMessageType.Monster : ConsoleMessageType.Player));
            return false;
        }
    }
}
