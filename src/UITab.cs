/*
 * Binds a toggle to a content object, so the content is active exactly while the toggle is on.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class UITab : MonoBehaviour {
    Toggle toggle;

    [SerializeField]
    GameObject content;

    void Start() {
        toggle = GetComponent<Toggle>();
        // Clears earlier runtime listeners so this handler is added only once.
        toggle.onValueChanged.RemoveAllListeners();
        toggle.onValueChanged.AddListener(OnValueChanged);
    }

    public void OnValueChanged(bool value) {
        content.SetActive(value);
    }
}
