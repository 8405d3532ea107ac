/*
 * Drives the roulette screen on top of the shared screen show/hide logic. It sizes the roulette
 * camera and moves the roulette object to suit the screen orientation. It shows the active
 * player's special-roll count and luck, and locks its controls while a roll runs. UpdateData,
 * which the base Show calls, regenerates the roulette with an unknown room type and unlocks the
 * controls. ToggleControls locks or unlocks the back button, the special-roll toggle and the room
 * description together, and HighlightRolledRoom shows a popup for a fixed time before running a
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RouletteUI : UIScreen, IAdaptiveUI {
    [SerializeField] private RoomRolledPopup roomRolledPopup;
    [HideInInspector] public List<RoomBarUI> roomBars = new List<RoomBarUI>();

    public Text backButtonText;
    [SerializeField] private Text playerLuckText;
    [SerializeField] private Button rouletteBackButton;
    [SerializeField] private Toggle specialRollToggle;
    [SerializeField] private Text specialRollText;

    [SerializeField] private RectTransform panelTransform;

    [SerializeField] private GameObject rouletteObject;
    public RoomDescriptionUI roomDescriptionUI;

    /// <summary>
    /// Static, so its value is shared across all instances and is readable without a reference to
    /// this screen.
    /// </summary>
    public static RoomType pickedRoomType;

    public override ScreenType GetScreenType() {
        return ScreenType.Roulette;
    }

    public bool SpecialRoll {
        get {
            return specialRollToggle.isOn;
        }
    }

    public override void UpdateLanguage() {
        backButtonText.text = I2.Loc.LocalizationManager.GetTranslation("BACK");
        // The literal "x / x" stays on the second line until UpdateLuck writes the real roll
        // counts.
        specialRollText.text = I2.Loc.LocalizationManager.GetTranslation("LABEL_SPECIAL_ROLL") + "\nx / x";

        foreach (RoomBarUI bar in roomBars) {
            bar.UpdateLanguage();
        }
    }

    public void SwitchToLandscape() {
        // Anchors the panel to the right edge at full height with a top-right pivot, inset 30
        // units from that corner, with a bottom offset of 30; the roulette is then repositioned
        // for the new orientation.
        panelTransform.anchorMin = new Vector2(1, 0);
        panelTransform.anchorMax = new Vector2(1, 1);
        panelTransform.pivot = new Vector2(1, 1);
        panelTransform.anchoredPosition = new Vector3(-30, -30);
        panelTransform.offsetMin = new Vector2(panelTransform.offsetMin.x, 30);

        UpdateRoulette();
    }

    public void SwitchToPortrait() {
        // Anchors the panel to the horizontal centre over the bottom half, hanging from its top
        // pivot, with a bottom offset of 100.
        panelTransform.anchorMin = new Vector2(0.5f, 0);
        panelTransform.anchorMax = new Vector2(0.5f, 0.5f);
        panelTransform.pivot = new Vector2(0.5f, 1);
        panelTransform.anchoredPosition = new Vector3(0, 0);
        panelTransform.offsetMin = new Vector2(panelTransform.offsetMin.x, 100);

        UpdateRoulette();
    }

    public override void Show(bool isFading = false) {
        // Runs before base.Show so the camera and roulette object are placed for the current
        // orientation before the screen becomes visible.
        UpdateRoulette();

        base.Show(isFading);
    }

    public override void UpdateData() {
        // Cleared both before and after Generate, so any value written during generation does not
        // survive UpdateData.
        pickedRoomType = RoomType.Unknown;
        GameManager.Instance.roulette.Generate(RoomType.Unknown);
        ToggleControls(true);

        pickedRoomType = RoomType.Unknown;
    }

    private void OnEnable() {
        Init();
    }

    protected override void Update() {
        // Replaces the base Update without calling it, so Cancel goes through Back only when no
        // popup is open and the back button is interactable, which is never while ToggleControls
        // has locked the controls.
        if (UIPopup.activePopupsNum == 0 && Input.GetButtonDown("Cancel") && rouletteBackButton.interactable) {
            Back();
        }
    }

    public void Init() {
        specialRollToggle.isOn = false;
        roomDescriptionUI.Hide();
    }

    private void UpdateRoulette() {
        // Landscape (width greater than height) uses a size of 320 normalized to 16:9 and shifts
        // the roulette left by a normalized 210; portrait uses a fixed 550 and raises the roulette
        // to y 270.
        UIManager.Instance.rouletteCamera.orthographicSize = Screen.width > Screen.height ? UIManager.NormalizeCameraTo16x9Resolution(320) : 550;
        rouletteObject.transform.position = Screen.width > Screen.height ? new Vector3(UIManager.NormalizeCameraTo16x9Resolution(-210), 0) : new Vector3(0, 270);
    }

    public void Back() {
        UIManager.Instance.SetScreen(ScreenType.GameLevel);
    }

    /// <summary>
    /// Must be started as a coroutine: it fades the popup in, waits 1.2 seconds of scaled time,
    /// fades it out, then runs the optional callback.
    /// </summary>
    public IEnumerator HighlightRolledRoom(System.Action callback = null) {
        roomRolledPopup.Show(true);

        yield return new WaitForSeconds(1.2f);

        roomRolledPopup.Hide(true);

        callback?.Invoke();
    }

    public void HideRolledRoom() {
        // Hides the popup at once, without the fade used by HighlightRolledRoom.
        roomRolledPopup.Hide(false);
    }

    public void ToggleControls(bool active) {
        rouletteBackButton.interactable = active;
        // The toggle needs more than one special roll, so with exactly 1 it stays disabled even
        // when controls are active.
        specialRollToggle.interactable = active && GameManager.Instance.ActivePlayer.SpecialRolls > 1;

        // The description is locked exactly while the other controls are inactive.
        roomDescriptionUI.ToggleLock(!active);
    }

    public void UpdateLuck(float baseLuck, float extraLuck) {
        // SpecialRolls is truncated to an int for display, shown as "current / max" on the line
        // under the label.
        specialRollText.text = I2.Loc.LocalizationManager.GetTranslation("LABEL_SPECIAL_ROLL") + "\n" + (int)GameManager.Instance.ActivePlayer.SpecialRolls + " / " + GameManager.Instance.ActivePlayer.MaxRolls;
        // The total is shown first, and the extra part is added in parentheses only when it is
        // positive: base 10 and extra 5 give "15% (+5)", while extra 0 gives just "10%".
        playerLuckText.text = I2.Loc.LocalizationManager.GetTranslation("LUCK") + ": " + (baseLuck + extraLuck) + "%" + (extraLuck > 0 ? " (+" + extraLuck + ")" : "");

        // Unlike ToggleControls, this ignores the locked state, so the toggle's interactability
        // here follows only the roll count.
        specialRollToggle.interactable = GameManager.Instance.ActivePlayer.SpecialRolls > 1;
    }
}
