/*
 * Builds the high-score table from saved records. Each record gets a hidden Player spawned from
 * its prefab name and restored from its player data. Records with event data also fill a row,
 * whose view button passes that data and the player to the callback. Records without event data
 * are removed from recordsData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class HighScoresTable : MonoBehaviour
{
	[SerializeField] private HighScoresRow prefab;

	private List<HighScoresRow> rows = new List<HighScoresRow>();
	private List<Player> playerDummies = new List<Player>();

	private RecordsData recordsData;

	public void Init(RecordsData recordsData, UnityEngine.Events.UnityAction<EventsData, Player> onClickAction)
	{
		Utility.NormalizeItemsPool<HighScoresRow>(ref rows, prefab.gameObject, transform, recordsData.data.Count);

		// Dummies from the previous Init are destroyed so that repeated calls don't pile up hidden
		// players.
		foreach (var player in playerDummies)
		{
			Destroy(player.gameObject);
		}

		playerDummies.Clear();

		int rowIndex = 0;
		List<EventsDataContainer> toDelete = new List<EventsDataContainer>();

		foreach (var data in recordsData.data)
		{
			// A stored prefab name of "Player" loads the "Monk" prefab instead.
			var player = Instantiate(PrefabManager.Instance.GetPrefab(data.playerData.prefabName == "Player" ? "Monk" : data.playerData.prefabName), transform).GetComponent<Player>();
			playerDummies.Add(player);
			player.SetState(data.playerData);
			player.gameObject.SetActive(false);

			if (data.Data != null)
			{
				// Rows are filled only for records with Data, so rowIndex can trail the record index. The
				// second pool resize drops the rows left unused.
				rows[rowIndex].Init(data, rowIndex, () => onClickAction(data.Data, player));
				rowIndex++;
			}
			else
			{
				toDelete.Add(data);
			}
		}

		// Records are removed only after the loop over recordsData.data has finished.
		foreach (var data in toDelete)
		{
			recordsData.RemoveData(data);
		}

		Utility.NormalizeItemsPool<HighScoresRow>(ref rows, prefab.gameObject, transform, recordsData.data.Count);
	}
}
