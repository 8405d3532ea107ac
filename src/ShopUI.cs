/*
 * Shows the active player's inventory beside the inventory held in the static shopInventory, with
 * a highlight view bound to the same shop inventory. UpdateData, which the base Show calls, sets
 * the owners and refreshes all three views, so shopInventory has to be set before the screen is
 * shown; Back clears it. Orientation changes swap the layout group on the content object.
 * Landscape places the player and shop panels side by side and portrait stacks them, each switch
 * also adjusting spacing, padding and preferred sizes of the child panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopUI : UIScreen, IAdaptiveUI {
    /// <summary>
    /// Static and set from outside; it is null after Back until something assigns it again.
    /// </summary>
    public static ShopInventory shopInventory;

    [SerializeField] private UIInventory playerInventoryUI;
    [SerializeField] private UIInventory shopInventoryUI;
    [SerializeField] private UIInventory highlightInventoryUI;

    [SerializeField] private Text backButtonText;
    [SerializeField] private Text youText;
    [SerializeField] private Text shopText;

    [SerializeField] private Text bestOfferText;

    [SerializeField] private GameObject contentGameObject;

    [SerializeField] private LayoutElement playerContent;
    [SerializeField] private VerticalLayoutGroup playerPanel;
    [SerializeField] private HorizontalLayoutGroup playerPanelLayoutGroup;
    [SerializeField] private VerticalLayoutGroup shopContent;
    [SerializeField] private LayoutElement playerPanelElement;

    private VerticalLayoutGroup verticalLayoutGroup;
    private HorizontalLayoutGroup horizontalLayoutGroup;

    public void SwitchToLandscape() {
        if (verticalLayoutGroup != null) {
            // Removed immediately rather than with Destroy, so the old layout group is already
            // gone when the other kind is added to the same object.
            DestroyImmediate(verticalLayoutGroup);
        }

        // The group and its panel settings are applied only when the group is created, so repeated
        // calls for the same orientation change nothing.
        if (horizontalLayoutGroup == null) {
            horizontalLayoutGroup = contentGameObject.AddComponent<HorizontalLayoutGroup>();

            horizontalLayoutGroup.childAlignment = TextAnchor.UpperCenter;
            horizontalLayoutGroup.spacing = 35;
            // Children are stretched to the full height, while their widths are left to the
            // children themselves.
            horizontalLayoutGroup.childForceExpandHeight = true;
            horizontalLayoutGroup.childControlHeight = true;
            horizontalLayoutGroup.childForceExpandWidth = false;
            horizontalLayoutGroup.childControlWidth = false;

            playerPanelLayoutGroup.spacing = 35;

            shopContent.padding.bottom = 0;
            // The 110-unit bottom padding moves from the shop content to the player panel here;
            // portrait moves it back.
            playerPanel.padding.bottom = 110;

            playerPanelElement.preferredWidth = 380;
        }
    }

    public void SwitchToPortrait() {
        if (horizontalLayoutGroup != null) {
            DestroyImmediate(horizontalLayoutGroup);
        }

        if (verticalLayoutGroup == null) {
            verticalLayoutGroup = contentGameObject.AddComponent<VerticalLayoutGroup>();

            verticalLayoutGroup.spacing = 10;
            verticalLayoutGroup.childAlignment = TextAnchor.UpperCenter;
            verticalLayoutGroup.childForceExpandHeight = true;
            verticalLayoutGroup.childControlHeight = true;
            verticalLayoutGroup.childForceExpandWidth = false;
            verticalLayoutGroup.childControlWidth = false;

            verticalLayoutGroup.spacing = 10;

            // Only portrait sets this 600 height, and landscape leaves it as it is.
            playerContent.preferredHeight = 600;
            playerPanel.padding.bottom = 0;
            playerPanelElement.preferredWidth = 400;

            shopContent.padding.bottom = 110;

            playerPanelLayoutGroup.spacing = 10;
        }
    }

    public override ScreenType GetScreenType() {
        return ScreenType.Shop;
    }

    public override void UpdateData() {
        shopInventoryUI.SetOwner(shopInventory);
        playerInventoryUI.SetOwner(GameManager.Instance.ActivePlayer.inventory);
        // The highlight view shares the shop inventory rather than the player's.
        highlightInventoryUI.SetOwner(shopInventory);

        playerInventoryUI.UpdateInventory(false);
        shopInventoryUI.UpdateInventory(false);
        highlightInventoryUI.UpdateInventory(false);

        Utility.SetText(youText, GameManager.Instance.ActivePlayer.NameLanguageKey);
    }

    public override void UpdateLanguage() {
        playerInventoryUI.UpdateLanguage();
        shopInventoryUI.UpdateLanguage();
        highlightInventoryUI.UpdateLanguage();

        backButtonText.text = I2.Loc.LocalizationManager.GetTranslation("BACK");

        // Guarded because language updates can run with no active player, unlike UpdateData, which
        // reads the player directly.
        if (GameManager.Instance.ActivePlayer != null) {
            Utility.SetText(youText, GameManager.Instance.ActivePlayer.NameLanguageKey);
        }

        shopText.text = I2.Loc.LocalizationManager.GetTranslation("SHOP");
        bestOfferText.text = I2.Loc.LocalizationManager.GetTranslation("SHOP_BEST_OFFER");
    }

    public void Back() {
        // Cleared before switching screens, so the next shop visit has to supply a new inventory.
        shopInventory = null;
        UIManager.Instance.SetScreen(ScreenType.GameLevel);
    }
}
