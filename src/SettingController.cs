/*
 * Binds one UI control to a boolean stored in player prefs under a configured key and applies that
 * value to the matching game system. Awake wires a Toggle so that it writes its new value
 * directly. Any other selectable is treated as a Button that flips the stored value on each click,
 * and both routes then run the setting's effect. UpdateUI shows or hides the entry by the platform
 * and developer flags and syncs the toggle and the localized caption, and the public SettingAction
 * re-applies the stored value on demand.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingController : MonoBehaviour {
    [SerializeField] private string key;
    [SerializeField] private SettingType type;
    [SerializeField] private bool defaultValue;
    [SerializeField] private bool blockedOnMobile;
    [SerializeField] private bool blockedOnPC;
    [SerializeField] private bool devOnly;

    [SerializeField] private Text caption;
    [SerializeField] private Selectable selectable;

    public SettingType Type {
        get {
            return type;
        }
    }

    private void Awake() {
        // The else branch assumes the selectable is a Button when it is not a Toggle.
        Toggle toggle = selectable as Toggle;

        if (toggle != null) {
            // Clears runtime-added listeners before attaching this handler; listeners assigned in
            // the inspector are not removed by this call.
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(OnValueChange);
        } else {
            Button button = selectable as Button;

            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnValueSwitch);
        }
    }

    public bool SettingActive {
        get {
            // Settings blocked on this platform or developer-only always report inactive, whatever
            // value is stored.
            if (Application.isMobilePlatform ? blockedOnMobile : blockedOnPC) {
                return false;
            }
            if (devOnly) {
                return false;
            }

            // Falls back to defaultValue when nothing is stored under the key.
            return Utility.GetBoolPlayerPrefs(key, defaultValue);
        }
        private set {
            // Writes straight to prefs without checking the blocked or developer flags, so a
            // blocked setting still stores a value but keeps reading as false.
            Utility.SetBoolPlayerPrefs(key, value);
        }
    }

    public void UpdateUI() {
        // blockedOnMobile hides the entry on mobile, blockedOnPC elsewhere, devOnly everywhere.
        gameObject.SetActive(!(Application.isMobilePlatform ? blockedOnMobile : blockedOnPC));

        if (devOnly) {
            gameObject.SetActive(false);
        }

        Toggle toggle = selectable as Toggle;

        if (toggle != null) {
            // When this changes the toggle's state, onValueChanged fires and OnValueChange stores
            // the value and runs its effect.
            toggle.isOn = SettingActive;
        }
        if (caption != null) {
            // The caption key is built from the setting key, for example "music" becomes
            // "SETTINGS_MUSIC".
            Utility.SetText(caption, "SETTINGS_" + key.ToUpper());
        }
    }

    private void OnValueChange(bool value) {
        SettingActive = value;

        SettingAction(value);
    }

    private void OnValueSwitch() {
        // Flips the value as read through the getter, then reads it again: for a blocked setting
        // the getter gives false, so true is stored and the effect still receives false.
        SettingActive = !SettingActive;

        SettingAction(SettingActive);
    }

    public void SettingAction() {
        SettingAction(SettingActive);
    }

    private void SettingAction(bool active) {
        switch (type) {
            case SettingType.Blur:
                UIManager.Instance.levelCamera.ToggleBlur(active);
                break;
            case SettingType.Fps:
                UIManager.Instance.fpsCounter.SetActive(active);
                break;
            case SettingType.PowerSave:
                // Power save caps the target frame rate at 30; otherwise it is 60.
                Application.targetFrameRate = active ? 30 : 60;
                break;
            case SettingType.Sound:
                UIManager.Instance.ToggleSound(active);
                break;
            case SettingType.Music:
                UIManager.Instance.ToggleMusic(active);
                break;
            case SettingType.ScaleUI:
                UIManager.Instance.ScaleUpUI(active);
                break;
            case SettingType.ScreenMode:
                // Ignores the active value and always switches to landscape.
                UIManager.Instance.SwitchToLandscape();
                break;
        }
    }
}
