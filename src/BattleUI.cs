/*
 * In-battle HUD. Init builds one SkillButton per active skill of the player from a pooled list and
 * binds the battle inventory to that player. UpdateData refreshes the inventory, the skill
 * buttons, the grid width and both fighters' stats and health bars. ToggleButtons locks or unlocks
 * all player input in one step: skills, battle items and the backpack. Several of these rules read
 * GameManager.IsItemUsedInBattle, so items stay locked once one has been used this battle. Show
 * and Hide also switch UIManager's strips on and off.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class BattleUI : UIScreen, IAdaptiveUI
{
    [SerializeField] private GameMenuPopup gameMenuPopup;
    [SerializeField] private Transform buttonsHolder;
    [SerializeField] private UIInventory battleItemsInventory;
    [SerializeField] private Button backpackButton;
    [SerializeField] private Image backpackImage;
    [SerializeField] private Color backpackColor;
    [SerializeField] private GridLayoutGroup buttonsGridLayout;

    private bool isButtonsInteractable;

    private List<SkillButton> buttons = new List<SkillButton>();

    protected override void Update()
    {
        // Cancel opens the game menu only when no popup is open, so Escape does not stack a menu
        // on top of a dialog.
        if ((UIPopup.activePopupsNum == 0) && (Input.GetButtonDown("Cancel")))
        {
            gameMenuPopup.Show();
        }
    }


    public override ScreenType GetScreenType()
    {
        return ScreenType.Battle;
    }

    public override void UpdateLanguage()
    {
        
    }

    public override void UpdateData()
    {
        battleItemsInventory.UpdateInventory(false);
        // Items are usable only while the backpack button is enabled and no item has been used yet
        // in this battle.
        battleItemsInventory.Interactable = backpackButton.interactable && !GameManager.Instance.IsItemUsedInBattle;

        UpdateButtons();
        UpdateScreenOrientation();

        GameManager.Instance.ActivePlayer.characterVisuals.UpdateStatsPopup();
        GameManager.Instance.ActiveEnemy.characterVisuals.UpdateStatsPopup();


        GameManager.Instance.ActivePlayer.characterVisuals.UpdateHealthBar(true);
        GameManager.Instance.ActiveEnemy.characterVisuals.UpdateHealthBar(true);
    }

    public void SwitchToLandscape()
    {
        UpdateScreenOrientation();
    }

    public void SwitchToPortrait()
    {
        UpdateScreenOrientation();
    }

    public override void Show(bool isFading = false)
    {
        base.Show(isFading);
        UIManager.Instance.ToggleStrips(true, true);
    }

    public override void Hide(bool isFading = false)
    {
        base.Hide(isFading);
        UIManager.Instance.ToggleStrips(false, true);
    }

    private void UpdateScreenOrientation()
    {
        // Column count is the canvas width divided by one cell plus its spacing, truncated.
        // Example: 1080 / (200 + 40) = 4.5, which gives 4 columns. Both orientation callbacks
        // reuse this, because the canvas width is what changes.
        buttonsGridLayout.constraintCount = (int)(UIManager.Instance.CanvasResolution.x / (buttonsGridLayout.cellSize.x + buttonsGridLayout.spacing.x));
    }

    public void Init()
    {
        battleItemsInventory.SetOwner(GameManager.Instance.ActivePlayer.inventory);

        // Sizes the button pool to the number of active skills, so the loop below can index
        // buttons[i] for every skill.
        Utility.NormalizeItemsPool(ref buttons, PrefabManager.Instance.activeSkillButtonPrefab, buttonsHolder, GameManager.Instance.ActivePlayer.GetActiveSkills().Count);

        int i = 0;
        foreach (var skill in GameManager.Instance.ActivePlayer.GetActiveSkills())
        {
            buttons[i].Init(skill);
            i++;
        }

        // List.Reverse changes only the order of this list, not the children under buttonsHolder.
        // ToggleButtons and UpdateButtons then walk the buttons in reverse skill order.
        buttons.Reverse();
    }

    public bool IsButtonsInteractable => isButtonsInteractable;

    public void ToggleButtons(bool active)
    {
        isButtonsInteractable = active;

        foreach (SkillButton button in buttons)
        {
            button.Interactable = active;
        }
        // Same item rule as in UpdateData. Turning input on does not re-enable items once one has
        // been used this battle.
        battleItemsInventory.Interactable = active && !GameManager.Instance.IsItemUsedInBattle;
        backpackButton.interactable = active && !battleItemsInventory.IsEmpty();

        if (active && !battleItemsInventory.IsEmpty())
        {
            // The backpack is tinted manually, because its image does not follow the button's
            // disabled state. The custom colour shows only when it is usable.
            backpackImage.color = backpackColor;
        } 
        else
        {
            backpackImage.color = backpackButton.colors.disabledColor;
        }
    }

    private void UpdateButtons()
    {
        // Keeps the backpack as the first cell of the grid.
        backpackButton.transform.SetAsFirstSibling();

        foreach (SkillButton button in buttons)
        {
            // Only active buttons are refreshed. Pooled buttons beyond the skill count can be
            // inactive.
            if (button.gameObject.activeSelf)
            {
                button.Refresh();
            }
        }
    }
}
