/*
 * Containers that hand out random cards and gold once when used, then show a dialog of what was
 * found. Use rolls loot for the current level, reports the full roll to the events tracker, keeps
 * at most four cards, adds them to the player's inventory and shows them as card objects in the
 * dialog. Gold goes to the player's money with a console line. EmptyItem marks the container spent
 * without giving anything.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class LootItem : ActiveItem
{
    [SerializeField]
    private LootInfo loot;
    [SerializeField]
    bool isFood;
    [SerializeField]
    FloatLevelProperties zeroLootChance;
    [SerializeField]
    protected SoundEntity OnLootSound;

    /// <summary>
    /// Returns the zeroLootChance value for the given level.
    /// </summary>
    public float SpawnLootChance(int levelNum) { return zeroLootChance.GetProperty(levelNum); }
    public override bool IsLootable
    {
        get
        {
            return true;
        }
    }

    public override bool IsFood
    {
        get
        {
            return isFood;
        }
    }

    public LootStat GetStat(int levelNum)
    {
        loot.CalculateStats();
        // Levels are numbered from 1, so level 1 reads index 0.
        return loot.lootStats[levelNum - 1];
    }

    public void EmptyItem()
    {
        isUsed = true;
        if (usedImage != null)
        {
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                spriteRenderer.sprite = usedImage;
            }
        }
    }

    protected override void Use()
    {
        // A spent container does nothing, even when it is clicked again.
        if (!isUsed)
        {
            TutorialManager.Instance.OnTutorialEvent(TutorialEvent.LootItem);
            base.Use();
            List<CardInfo> lootCards = loot.RandomLoot(GameManager.Instance.CurrentLevel.Number);
            GameManager.Instance.eventsTracker.OnPickUpItems(lootCards, GameManager.Instance.CurrentLevel.Number);
            // Removing from the front keeps the last four cards, so six cards lose the first two.
            // The tracker above still saw all six.
            if (lootCards.Count > 4)
            {
                lootCards.RemoveRange(0, lootCards.Count - 4);
            }
            int itemCount = lootCards.Count;
            int goldCount = loot.RandomGold(GameManager.Instance.CurrentLevel.Number);
            if (itemCount > 0 && audioSource != null && OnLootSound != null)
            {
                SoundManager.Play(OnLootSound);
            }
            if (goldCount > 0 && audioSource != null && OnLootSound != null)
            {
                SoundManager.Play(GameManager.Instance.goldSound);
            }
            // With neither cards nor gold no dialog appears, but the item is still spent.
            if (itemCount > 0 || goldCount > 0)
            {
                string text = LocalizationManager.GetTranslation("MESSAGE_FOUND");
                // Cards alone read as the found message plus the cards word; with gold as well, a
                // bold amount follows after a comma; gold alone gets only the bold amount.
                if (itemCount > 0)
                {
                    text += " " + LocalizationManager.GetTranslation("CARDS").ToLower();
                    if (goldCount > 0)
                    {
                        text += ", <b>" + goldCount + " " + LocalizationManager.GetTranslation("GOLD").ToLower() + "</b>";
                    }
                }
                else if (goldCount > 0)
                {
                    text += " <b>" + goldCount + " " + LocalizationManager.GetTranslation("GOLD").ToLower() + "</b>";
                }

                ModalDialogDetails modalDetails = new ModalDialogDetails(text, new EventButtonDetails(LocalizationManager.GetTranslation("CONTINUE")), false, true);
                if (itemCount > 0)
                {
                    modalDetails.contentObjects = new GameObject[itemCount];
                    for (int i = 0; i < itemCount; i++)
                    {
                        // Each card is added to the inventory first, and the card that call
                        // returns is what gets spawned for the dialog.
                        modalDetails.contentObjects[i] = Spawner.Instance.SpawnCard(GameManager.Instance.ActivePlayer.inventory.AddCard(lootCards[i]));
                    }
                }
                if (goldCount > 0)
                {
                    modalDetails.questionSprite = GameManager.Instance.GetGoldSprite(goldCount);
                    UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_FOUND_GOLD", new[] { goldCount.ToString() }, ConsoleMessageType.Regular));
                    GameManager.Instance.ActivePlayer.inventory.GiveMoney(goldCount);
                    GameManager.Instance.eventsTracker.OnGetGoldFromChest(goldCount);
                }
                UIManager.Instance.ShowDialog(modalDetails);
            }
        }
    }
}
