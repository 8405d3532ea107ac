/*
 * Draws a bar chart from pooled DiagramElement bars under this transform, one bar per value. Each
 * bar's height is scaled against the largest value, up to maxHeight. The int overloads color bars
 * by yellow saturation. The room overload sorts bars from largest to smallest and takes each bar's
 * color from the roulette sector. The optional holder is shown only when there is data to plot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIDiagram : MonoBehaviour
{
	[SerializeField] private int maxHeight;
	[SerializeField] private GameObject holder;

	private List<DiagramElement> diagramElements = new List<DiagramElement>();

	/// <summary>
	/// Bars scale to the largest value: with max 10 and maxHeight 200, a value of 5 gives height
	/// 100 and half the yellow saturation. max starts at 1, so all-zero values give empty bars.
	/// </summary>
	public void Init(int[] values, string[] columnNames = null, string valuesPostfix = "")
	{
		if (holder != null)
		{
			holder.SetActive(values.Length > 0);
		}

		Utility.NormalizeItemsPool<DiagramElement>(ref diagramElements, PrefabManager.Instance.diagramElementPrefab, transform, values.Length);
		int max = 1;
		int k;

		for (int j = 0; j < values.Length; j++)
		{
			max = Mathf.Max(max, values[j]);
		}

		k = 0;

		foreach (var value in values)
		{
			Color col = Color.yellow;

			Color.RGBToHSV(col, out float h, out float s, out float v);

			// Saturation falls with the value, so the largest bar is full yellow and a zero value
			// comes out white.
			s *= (float)value / max;

			col = Color.HSVToRGB(h, s, v);

			// Without columnNames, captions are 1-based positions. When columnNames is given, it
			// needs at least values.Length entries.
			diagramElements[k].Init((int)(maxHeight * ((float)value / max)), col, value + valuesPostfix, columnNames == null ? (k + 1).ToString() : columnNames[k]);

			k++;
		}
	}

	public void Init(List<int> values)
	{
		if (holder != null)
		{
			holder.SetActive(values.Count > 0);
		}

		Utility.NormalizeItemsPool<DiagramElement>(ref diagramElements, PrefabManager.Instance.diagramElementPrefab, transform, values.Count);
		int max = 1;
		int k;

		foreach (var v in values)
		{
			max = Mathf.Max(max, v);
		}

		k = 0;

		foreach (var value in values)
		{
			Color col = Color.yellow;

			Color.RGBToHSV(col, out float h, out float s, out float v);

			s *= (float)value / max;

			col = Color.HSVToRGB(h, s, v);

			// Unlike the array overload, labels here have no postfix, and captions come from the
			// 1-based position through UIManager.ToRoman.
			diagramElements[k].Init((int)(maxHeight * ((float)value / max)), col, value.ToString(), UIManager.ToRoman(k + 1));

			k++;
		}
	}

	public void Init(Dictionary<RoomType, float> rooms)
	{
		if (holder != null)
		{
			holder.SetActive(rooms.Count > 0);
		}

		Utility.NormalizeItemsPool<DiagramElement>(ref diagramElements, PrefabManager.Instance.diagramElementPrefab, transform, rooms.Count);

		int i = 0;
		float total = 0;
		// Heights are relative to the largest room value: with maxHeight 200, rooms valued 6 and 3
		// get bars of 200 and 100.
		float maxVal = 0;

		var sorted = from pair in rooms
					 orderby pair.Value descending
					 select pair;

		foreach (var pair in rooms)
		{
			maxVal = Mathf.Max(maxVal, pair.Value);
			total += pair.Value;
		}

		foreach (var pair in sorted)
		{
			// Bars run in descending order of value. Labels show at most two decimals, and room
			// captions use the uppercased RoomType name as the translation key.
			diagramElements[i].Init((int)(maxHeight * (pair.Value / maxVal)), GameManager.Instance.roulette.GetSectorInfo(pair.Key).color, pair.Value.ToString("0.##"), LocalizationManager.GetTranslation(pair.Key.ToString().ToUpper()));

			i++;
		}
	}
}
