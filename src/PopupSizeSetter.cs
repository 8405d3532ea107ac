/*
 * Sets the LayoutElement's minimum height to the tallest sizeDelta.y among this object's
 * RectTransforms, itself and inactive children included, on Awake and whenever UpdateSize is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class PopupSizeSetter : MonoBehaviour {

	LayoutElement layout = null;
	RectTransform[] childTransforms = null;

	void Awake () {
		UpdateSize();
	}

	public void UpdateSize () {
		if (layout == null) {
			layout = GetComponent<LayoutElement>();
		}
		float minHeight = 0f;
		childTransforms = GetComponentsInChildren<RectTransform>(true);
		foreach (RectTransform rect in childTransforms) {
			minHeight = Mathf.Max(minHeight, rect.sizeDelta.y);
		}
		layout.minHeight = minHeight;
	}
}
