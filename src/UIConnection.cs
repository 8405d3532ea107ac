/*
 * Draws a connector between two points out of line prefabs and recolours it as the linked skill
 * changes state. Learn is sticky until ResetConnection, so Deselect restores the learned colour
 * instead of the default one.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UIConnection : MonoBehaviour {
	[SerializeField] private GameObject linePrefab;

	List<UILine> lines = new List<UILine>();

	bool isLearned;

	public void Generate(Vector2 from, Vector2 to) {
		if (from.x == to.x) {
			// Points in one column get a single vertical line, centred between them, spanning the
			// full height gap.
			GenerateLine((from + to) / 2, Mathf.Abs(from.y - to.y), true);
		} else {
			// Otherwise it draws an elbow. For example, from (0,0) to (100,200) it makes a
			// vertical line at (0,50) and a horizontal line at (50,100), both of length 100, and a
			// vertical line at (100,150) of length 100.
			GenerateLine(new Vector2(from.x, from.y + (to.y - from.y) / 4), Mathf.Abs((from.y - to.y) / 2), true);
			GenerateLine(new Vector2((from.x + to.x) / 2, (from.y + to.y) / 2), Mathf.Abs(from.x - to.x), false);
			GenerateLine(new Vector2(to.x, to.y - (to.y - from.y) / 4), Mathf.Abs((from.y - to.y) / 2), true);
		}
	}

	private void GenerateLine(Vector2 center, float length, bool isVertical) {
		// The line is parented while keeping its world position, because Init places it by world
		// position.
		UILine line = Instantiate(linePrefab, transform, true).GetComponent<UILine>();
		line.Init(center, length, isVertical);
		lines.Add(line);
	}

	public void Learn(Color color) {
		isLearned = true;

		// Moving to last sibling draws this connector above the others; an unlearned connector
		// goes back beneath them when deselected.
		transform.SetAsLastSibling();

		foreach (UILine line in lines) {
			line.Learn(color);
		}
	}

	public void Select() {
		transform.SetAsLastSibling();

		foreach (UILine line in lines) {
			line.Select();
		}
	}

	public void Deselect(Color learnColor, Color deselectColor) {
		if (isLearned) {
			foreach (UILine line in lines) {
				line.Learn(learnColor);
			}
		} else {
			transform.SetAsFirstSibling();

			foreach (UILine line in lines) {
				line.Deselect(deselectColor);
			}
		}
	}

	public void ResetConnection(Color deselectColor) {
		isLearned = false;

		foreach (UILine line in lines) {
			line.Deselect(deselectColor);
		}
	}
}
