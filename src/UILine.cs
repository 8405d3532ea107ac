/*
 * Draws one straight segment of a connector as a rect of fixed thickness, placed by its centre and
 * stretched along one axis, whose image colour shows its state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILine : MonoBehaviour {
	[SerializeField] RectTransform rectTransform;
	[SerializeField] Image imageRenderer;

	[SerializeField] int width;
	
	public void Init(Vector2 center, float length, bool isVertical) {
		rectTransform.position = center;

		if (isVertical) {
			// A vertical line is width wide and length tall; a horizontal line swaps the two.
			rectTransform.sizeDelta = new Vector2(width, length);
		} else {
			rectTransform.sizeDelta = new Vector2(length, width);
		}
	}

	public void Learn(Color color) {
		imageRenderer.color = color;
	}

	public void Select() {
		// Selection uses one fixed light grey rather than a passed colour.
		imageRenderer.color = new Color(0.64705882352f, 0.64705882352f, 0.64705882352f);
	}

	public void Deselect(Color color) {
		imageRenderer.color = color;
	}
}
