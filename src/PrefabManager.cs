/*
 * Central registry of prefab references that other code reaches through the static Instance, which
 * is found lazily. Lookups scan the lists by name, room type, hero type or enemy level and return
 * null when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabManager : MonoBehaviour {
	[HideInInspector]
	public List<Room> roomPrefabs = new List<Room>();
	[HideInInspector]
	public List<Item> itemPrefabs = new List<Item>();

	public ActiveItem enterItemPrefab;
	public ActiveItem exitItemPrefab;
	public List<Player> playerPrefabs;
	public Enemy[] enemyPrefabs;
	public Shopkeeper shopKeeperPrefab;
	public RoomConnection roomConnectionPrefab;
	public Sector sectorPrefab;
	public VisualsText visualsTextPrefab;

	public GameObject uiRowPrefab;
	public GameObject skillImagePrefab;
	public GameObject connectionPrefab;
	public GameObject statsPopupPrefab;
	public GameObject targetPopupPrefab;
	public GameObject activeSkillButtonPrefab;
	public GameObject statusPicPrefab;
	public GameObject battleItemPrefab;
	public GameObject roomBarPrefab;
	public GameObject roomActionsPrefab;
	public GameObject modalDialogPrefab;
	public GameObject diagramElementPrefab;

	private static PrefabManager instance = null;
	/// <summary>
	/// Searches the scene on first access and caches the result; if none is found it stays null and
	/// the next access searches again.
	/// </summary>
	public static PrefabManager Instance {
		get {
			if (instance == null)
				instance = UnityEngine.Object.FindObjectOfType<PrefabManager>();
			return instance;
		}
	}

	/// <summary>
	/// Rooms, items, players and enemies are checked before the single prefabs, so the first name
	/// match in that order wins.
	/// </summary>
	public GameObject GetPrefab (string prefabName) {
		foreach (var prefab in roomPrefabs)
		{
			if (prefab.name == prefabName)
				return prefab.gameObject;
		}
		foreach (var prefab in itemPrefabs)
		{
			if (prefab.name == prefabName)
				return prefab.gameObject;
		}
		foreach (var prefab in playerPrefabs)
		{
			if (prefab.name == prefabName)
				return prefab.gameObject;
		}
		foreach (var prefab in enemyPrefabs)
		{
			if (prefab.name == prefabName)
				return prefab.gameObject;
		}

		if (roomConnectionPrefab.name == prefabName)
			return roomConnectionPrefab.gameObject;

		if (sectorPrefab.name == prefabName)
			return sectorPrefab.gameObject;

		if (enterItemPrefab.name == prefabName)
			return enterItemPrefab.gameObject;

		if (exitItemPrefab.name == prefabName)
			return exitItemPrefab.gameObject;

		if (shopKeeperPrefab.name == prefabName)
			return shopKeeperPrefab.gameObject;

		if (visualsTextPrefab.name == prefabName)
			return visualsTextPrefab.gameObject;

		return null;
	}

	public Room GetPrefab (RoomType roomType) {
		foreach (var prefab in roomPrefabs)
		{
			if (prefab.GetComponent<Room>().Type == roomType)
				return prefab;
		}

		return null;
	}

	/// <summary>
	/// Returns the first player prefab whose Type matches.
	/// </summary>
	public Player GetHero (HeroType heroType) {
		foreach (var player in playerPrefabs)
		{
			if (player.Type == heroType)
				return player;
		}

		return null;
	}

	/// <summary>
	/// Keeps, in array order, enemies whose probability modifier for this level is above zero.
	/// </summary>
	public List<Enemy> GetEnemyPrefabs (int levelNum) {
		List<Enemy> enemies = new List<Enemy>();

		foreach (var enemy in enemyPrefabs)
		{
			if (enemy.levelProbabilityModifiers.GetProperty(levelNum) > 0f)
				enemies.Add(enemy);
		}

		return enemies;
	}
}
