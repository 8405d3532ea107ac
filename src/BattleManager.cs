using UnityEngine;
using System;

/// <summary>
/// Runs one battle between the player and one enemy. A turn runs pre-turn, then action, then
/// SwitchTurn, each step timed through actionQueue, and progress is saved in BattleData.
/// </summary>
public class BattleManager : MonoBehaviour, ISerializable
{
    [SerializeField]
    private BattleUI battleUI;
    private bool forceBattleStart = false;
    private bool isPlayerTurn = false;
    private bool preTurnIsMade = false;

    [HideInInspector]
    public bool isItemUsed = false;
    [HideInInspector]
    public Enemy enemy;
    private Player player;

    [SerializeField]
    private ActionQueue actionQueue;
    [SerializeField]
    SoundEntity battleSound;

    protected BattleData data = new BattleData();

    public IData GetState()
    {
        return data;
    }

    /// <summary>
    /// A restored battle sets forceBattleStart, so the next StartBattle keeps the restored turn
    /// instead of resetting. Player and enemy are not stored here and must come from StartBattle.
    /// </summary>
    public void SetState(IData _data)
    {
        data = (BattleData)_data;
        if (data.battleIsStarted)
        {
            forceBattleStart = true;
        }
        isPlayerTurn = data.playerTurn;
        preTurnIsMade = data.preTurnIsMade;
        isItemUsed = data.isItemUsed;
        IsBattleActive = data.battleIsStarted;
    }

    /// <summary>
    /// playerTurn is not copied here. It is written into data directly whenever the turn changes.
    /// </summary>
    public void CreateSnapshot()
    {
        data.battleIsStarted = IsBattleActive;
        data.preTurnIsMade = preTurnIsMade;
        data.isItemUsed = isItemUsed;
    }

    public bool IsBattleActive { get; private set; }

    /// <summary>
    /// Starts battle.
    /// Moves the players to the center of the room.
    /// Makes room camera focus on them. 
    /// </summary>
    /// <param name="player">The player character</param>
    /// <param name="enemy">The enemy character</param>
    public void StartBattle(Player player, Character enemy)
    {
        // Returns before any state changes, so dead or non-hostile characters never start a
        // battle.
        if(enemy.IsDead || !enemy.IsHostile) // checks if enemy is already dead or is a quest enemy
        {
            return;
        }
        player.LocationRoom.ToggleActionBar(false);
        SoundManager.Play(battleSound);
        // A fresh start during an active battle resets it first. A restore keeps the active flag
        // set by SetState.
        if (IsBattleActive && !forceBattleStart) // is currently in battle for some reason
        {
            ResetBattle();
        }
        if (!forceBattleStart) // if the game is not restored from snapshot
        {
            player.RemoveStatus(StatusType.Stunned);
            player.characterVisuals.ResetToIdle();
            enemy.RemoveStatus(StatusType.Stunned);
            enemy.characterVisuals.ResetToIdle();
            UIManager.Instance.ClearConsole(ConsoleType.Battle);
            UIManager.Instance.WriteConsole(ConsoleType.Battle, "CONSOLE_MESSAGE_BATTLE_STARTED");
            GameManager.Instance.eventsTracker.OnEnterBattle(); // battle event triggered here
        }
        // The enemy passed in must be an Enemy, or this cast throws.
        this.enemy = (Enemy)enemy;
        this.player = player;
        // x 20 is the local battle spot. MoveCharactersBack returns both to x 0.
        iTween.MoveTo(player.gameObject, iTween.Hash("easetype", iTween.EaseType.easeInOutExpo, "x", 20, "time", 0.7f, "islocal", true)); // moves player to center of the room
        iTween.MoveTo(this.enemy.gameObject, iTween.Hash("easetype", iTween.EaseType.easeInOutExpo, "x", 20, "time", 0.7f, "islocal", true)); // moves enemy to center of the room
        battleUI.Init();
        ToggleControls(false);
        IsBattleActive = true;
        // Drops actions still queued from earlier play before the new battle queues its own.
        actionQueue.Stop();
        UIManager.Instance.levelCamera.BattleLock(player.LocationRoom.location, delegate () // locking camera on the battle
        {
            InitUI();
            actionQueue.Add(PostStartBattle, 0.7f); // post start happens 0.7 seconds after the camera is locked
        }, true);
    }

    public void ToggleControls(bool active)
    {
        battleUI.ToggleButtons(active);
    }

    private void InitUI() // inits battle UI at the start of battle
    {
        UIManager.Instance.SetScreen(ScreenType.Battle, true); // switch screens in main
        if (!forceBattleStart) // from initial start
        {
            // Fast decides who opens. If exactly one side has it, that side starts. If both or
            // neither do, it is a coin flip.
            if (player.HasSkill(SkillType.Fast) && enemy.HasSkill(SkillType.Fast) || !player.HasSkill(SkillType.Fast) && !enemy.HasSkill(SkillType.Fast)) // either both or none have fast and because of them the turn is random
            {
                // The integer Range excludes 2, so this is 0 or 1, 50% each.
                isPlayerTurn = UnityEngine.Random.Range(0, 2) == 0 ? true : false;
            }
            else if (player.HasSkill(SkillType.Fast)) // or fast is only by the player
            {
                isPlayerTurn = true;
            }
            else
            {
                isPlayerTurn = false;
            }
            UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage("CONSOLE_MESSAGE_START_TURN", new string[] {I2.Loc.LocalizationManager.GetTranslation(isPlayerTurn ? player.NameLanguageKey : enemy.NameLanguageKey)}, isPlayerTurn ? ConsoleMessageType.Positive: ConsoleMessageType.Negative));
        }
        enemy.characterVisuals.UpdateHealthBar(false); // update enemy bar
        player.characterVisuals.UpdateHealthBar(false); // update player bar
        enemy.characterVisuals.ToggleVisuals(true, true); // make enemy visible
        enemy.characterVisuals.SetTarget(player.Target); // set enemy target to the player
        player.characterVisuals.ToggleVisuals(true, true); // make player visible
        ToggleControls(false);
    }

    private void PostStartBattle()
    {
        // Cleared here, so the restore path applies only to the first start after SetState.
        forceBattleStart = false;
        if (isPlayerTurn)
        {
            // When preTurnIsMade is true, the saved turn already applied its bleed and other turn
            // effects. Running the pre-turn again would apply them twice.
            if (!preTurnIsMade) // if game loaded without snapshot
            {
                PrePlayerTurn();
            }
            else
            {
                ToggleControls(true); // This case happens when game is loaded from player turn snapshot
            }
        }
        else
        {
            enemy.characterVisuals.ToggleTargetPopup(false, true);
            ToggleControls(false);
            if (!preTurnIsMade) // if game loaded without snapshot
            {
                PreEnemyTurn();
            }
            else
            {
                Debug.Log("2: post start battle");
                PerformEnemyAction(); // This case happens when game is loaded from enemy turn snapsho (enemy does not use the item)
            }
        }
    }

    private void PerformEnemyAction() // decides on the action and executes it
    {
        Card selectedCard;
        if (enemy.IsDead)
        {
            return;
        }
        // If an item is picked, it is used first. The skill is then decided again with isItemUsed
        // true, so at most one item is used per turn.
        SkillType selectedSkill = enemy.DecideAction(player, isItemUsed, out selectedCard);
        if (selectedCard != null)
        {
            actionQueue.Add(delegate()
            {
                EnemyUseConsumable(selectedCard);
            }, 0f, 1.2f);

            actionQueue.Add(delegate()
            {
                enemy.PerformSkill(enemy.DecideAction(player, true, out selectedCard), player);
            }, 0f, Spawner.Instance.GetActiveSkillInfo(enemy.DecideAction(player, true, out _)).TotalTime);
            actionQueue.Add(delegate() // change character for next turn
            {
                data.playerTurn = true;
                preTurnIsMade = false;
            });
        }
        else
        {
            actionQueue.Add(delegate()
            {
                enemy.PerformSkill(selectedSkill, player);
            }, 0f, Spawner.Instance.GetActiveSkillInfo(selectedSkill).TotalTime);
            actionQueue.Add(delegate() // change character for next turn
            {
                data.playerTurn = true;
                preTurnIsMade = false;
            });
        }
        // This check runs before the queued skill does. SwitchTurn checks again, so a death caused
        // by that skill still ends the battle.
        if (!TryEndBattle()) // if battle was ended, turn does not switch
        {
            actionQueue.Add(SwitchTurn);
        }
    }

    private void EnemyUseConsumable(Card selectedCard)
    {
        // The card is removed and the item counted only when ConsumableAction reports success.
        if (Spawner.ConsumableAction((selectedCard.cardInfo as ConsumableCardInfo), enemy, true))
        {
            enemy.inventory.RemoveCard(selectedCard);
            isItemUsed = true;
        }
        UIManager.Instance.UpdateScreen(ScreenType.Battle);
        ToggleControls(false);
    }


    /// <summary>
    /// Used if the player has control of the turn
    /// Executes the chosen skill against the enemy
    /// </summary>
    public void PerformPlayerAction(SkillType skillType)
    {
        // Ignores clicks out of turn or while buttons are disabled. ToggleControls(false) below
        // disables them, which blocks a second action.
        if (!isPlayerTurn || !battleUI.IsButtonsInteractable)
        {
            return;
        }
        enemy.characterVisuals.ToggleTargetPopup(false, true); // turning off the target popup when player executes action
        player.PerformSkill(skillType, enemy);
        ToggleControls(false);
        // Set at once, so a snapshot taken during the action's animation resumes at the enemy's
        // pre-turn.
        data.playerTurn = false;
        preTurnIsMade = false;
        if (!TryEndBattle())
        {
            // The turn switches only after the skill's TotalTime, so its animation can finish.
            actionQueue.Add(SwitchTurn, Spawner.Instance.GetActiveSkillInfo(skillType).TotalTime);
        }
    }

    /// <summary>
    /// Method to execute upon the beginning of a player turn.
    /// Shows corresponding UI, sets the state, etc.
    /// </summary>
    private void PrePlayerTurn()
    {
        data.playerTurn = true;
        // Resetting each turn limits item use to one per turn.
        isItemUsed = false;
        enemy.characterVisuals.ToggleTargetPopup(true, true); // turning on the target popup when player's turn starts
        float actionLength;
        // Stun is read before OnBattleTurn, so the skip depends on the status at turn start,
        // whatever OnBattleTurn changes.
        bool hasBeenStunned = player.HasStatus(StatusType.Stunned);
        player.OnBattleTurn(out actionLength); // processing the special facts of the character's turn (poison, burn, bleed)
        player.characterVisuals.UpdateStatsPopup();
        if (!TryEndBattle())
        {
            if (hasBeenStunned) // Skipping player turn if he has been stunned last turn
            {
                UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage("CONSOLE_MESSAGE_SKIP_TURN", new string[] {I2.Loc.LocalizationManager.GetTranslation(player.NameLanguageKey)}, ConsoleMessageType.Negative));
                actionQueue.Add(delegate() // show skip prompt
                {
                    player.characterVisuals.ShowMessage(I2.Loc.LocalizationManager.GetTranslation("SKIP"));
                }, actionLength, 1f);
                actionQueue.Add(delegate() // change character for next turn
                {
                    SwitchTurn();
                });
            }
            else
            {
                actionQueue.Add(delegate() // after the special fact is processed and displayed, should show action bar
                {
                    ToggleControls(true);
                }, actionLength);
            }
        }
        // Set after queueing unless the battle ended (ResetBattle cleared it for the next battle),
        // and cleared again when the action is made.
        preTurnIsMade = IsBattleActive; // prevents turns being prepared again if game is saved and restored while the battle still ongooing
    }

    /// <summary>
    /// Method to execute upon the beginning of an enemy turn.
    /// Shows corresponding UI, sets the state, etc.
    /// </summary>
    private void PreEnemyTurn()
    {
        data.playerTurn = false;
        isItemUsed = false;
        float actionLength;
        bool hasBeenStunned = enemy.HasStatus(StatusType.Stunned);
        enemy.OnBattleTurn(out actionLength); // processing the special facts of the character's turn (poison, burn, bleed)
        enemy.characterVisuals.UpdateStatsPopup();
        if (!TryEndBattle())
        {
            if (hasBeenStunned) // Skipping enemy turn if he has been stunned last turn
            {
                UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage("CONSOLE_MESSAGE_SKIP_TURN", new string[] { I2.Loc.LocalizationManager.GetTranslation(enemy.NameLanguageKey) }, ConsoleMessageType.Positive));
                actionQueue.Add(delegate() // show skip prompt
                {
                    enemy.characterVisuals.ShowMessage(I2.Loc.LocalizationManager.GetTranslation("SKIP"), true);
                }, actionLength, 1f);
                actionQueue.Add(delegate() // change character for next turn
                {
                    SwitchTurn();
                });
            }
            else
            {
                actionQueue.Add(PerformEnemyAction, actionLength);
            }
        }
        preTurnIsMade = IsBattleActive; // prevents turns being prepared again if game is saved and restored while the battle still ongooing
    }

    /// <summary>
    /// Switches character for the next turn.
    /// Refreshes the state for the next turn.
    /// </summary>
    private void SwitchTurn()
    {
        // Stops a new turn from starting once someone has died or the two are no longer in the
        // same room.
        if (!TryEndBattle())
        {
            if (isPlayerTurn)
            {
                isPlayerTurn = false;
                PreEnemyTurn();
            }
            else
            {
                isPlayerTurn = true;
                PrePlayerTurn();
            }
        }
    }

    /// <summary>
    /// Tries to end the battle if the battle conditions are met.
    /// </summary>
    private bool TryEndBattle()
    {
        // Being in different rooms also ends the battle, for example after Retreat or Switch moves
        // someone out.
        if (enemy.IsDead || player.IsDead || player.LocationRoom != enemy.LocationRoom)
        {
            EndBattle();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ends battle.
    /// Moves the characters back towards themselves.
    /// Unlocks the camera.
    /// </summary>
    private void EndBattle()
    {
        // Movement stays locked until 0.7 s after MoveCharactersBack starts. After the player dies
        // it stays locked.
        GameManager.Instance.ActivePlayer.lockMovement = true;
        GameManager.Instance.eventsTracker.OnExitBattle();
        if (IsBattleActive)
        {
            ResetBattle();
        }
        if (player.IsDead) // if player is dead (battle end condition was that player is dead)
        {
            // On player death the camera stays locked and the battle screen stays up.
            return; // leave end battle prompt for the player
        }
        actionQueue.Add(MoveCharactersBack, 1f);
        UIManager.Instance.levelCamera.BattleUnlock();
        UIManager.Instance.levelCamera.FocusOn(player.LocationRoom.location, true);
        player.characterVisuals.ToggleVisuals(false, true);
        UIManager.Instance.SetScreen(ScreenType.GameLevel, true);
        player.LocationRoom.ToggleActionBar(true);
    }

    private void MoveCharactersBack()
    {
        // Only living characters not already at x 0 are moved back.
        if (!player.IsDead && player.transform.localPosition.x != 0f)
        {
            iTween.MoveTo(player.gameObject, iTween.Hash("easetype", iTween.EaseType.easeInOutExpo, "x", 0, "time", 0.7f, "islocal", true));
        }
        if (!enemy.IsDead && enemy.transform.localPosition.x != 0f)
        {
            iTween.MoveTo(enemy.gameObject, iTween.Hash("easetype", iTween.EaseType.easeInOutExpo, "x", 0, "time", 0.7f, "islocal", true));
        }
        GameManager.Instance.DelayFunction(delegate ()
        {
            GameManager.Instance.ActivePlayer.lockMovement = false;
        }, 0.7f);
        
    }

    /// <summary>
    /// The player and enemy references are kept. Only the enemy's visuals are hidden.
    /// </summary>
    private void ResetBattle() // resetting battle to start situation
    {
        IsBattleActive = false;
        isPlayerTurn = false;
        data.playerTurn = false;
        preTurnIsMade = false;
        isItemUsed = false;
        if (enemy != null)
        {
            enemy.characterVisuals.ToggleVisuals(false, true);
        }
    }
}
