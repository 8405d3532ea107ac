using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The room wheel: one Sector per room type of the floor, sized by its odds. Picking a room type
/// moves the player's luck onto it; the spin then turns the wheel and reveals the selected room as
/// the rolled type.
/// </summary>
public class Roulette : MonoBehaviour {
	[Serializable]
	public class SectorInfo {
		public RoomType type;
		public Color color;
		public Sprite image;
	}

	[SerializeField] private List<SectorInfo> sectorsInfo;
	[SerializeField] private RouletteUI rouletteUI;
	// The turning part of the wheel; at rotation 0 the pointer marks the start of the first sector.
	[SerializeField] private Transform wheel;
	[SerializeField] private Transform roomBarsHolder;
	[SerializeField] private float spinTime = 3f;
	[SerializeField] private int spinTurns = 4;

	/// <summary>
	/// The room of the current roll, read by the rolled-room popup. Set beforehand, it forces the
	/// result; it is cleared once the rolled room is revealed.
	/// </summary>
	public static RoomType rolledRoom = RoomType.Unknown;

	private List<Sector> sectors = new List<Sector>();
	private List<RoomProbability> probabilities = new List<RoomProbability>();
	private RoomType pickedRoom;
	private float wheelAngle;
	private bool isRolling;

	/// <summary>
	/// Luck from room cards, spent by the next roll. It is kept with the player so it is saved.
	/// </summary>
	public float CardsBonusLuck {
		get { return GameManager.Instance.ActivePlayer.BonusCardsLuck; }
		set { GameManager.Instance.ActivePlayer.BonusCardsLuck = value; }
	}

	public SectorInfo GetSectorInfo(RoomType type) {
		return sectorsInfo.Find(info => info.type == type);
	}

	/// <summary>
	/// Rebuilds the wheel and the room bars from the floor's odds. With a picked type (not Unknown)
	/// the player's luck, in percentage points, moves to that type from the others in proportion;
	/// the roll waits for StartRoll, so a room card may be used first.
	/// </summary>
	public void Generate(RoomType picked) {
		if (isRolling) {
			return;
		}
		pickedRoom = picked;
		Player player = GameManager.Instance.ActivePlayer;
		float baseLuck = player.GetStat(StatType.Luck);
		float extraLuck = CardsBonusLuck;
		rouletteUI.UpdateLuck(baseLuck, extraLuck);

		// A new list each time: the events tracker keeps the one it is given.
		probabilities = new List<RoomProbability>();
		foreach (RoomProbability rp in GameManager.Instance.CurrentLevel.Description.baseRoomProbabilities) {
			if (rp.probability > 0) {
				probabilities.Add(new RoomProbability(rp.roomType, rp.probability));
			}
		}
		float total = 0;
		foreach (RoomProbability rp in probabilities) {
			total += rp.probability;
		}
		float[] deltas = new float[probabilities.Count];
		RoomProbability pickedProbability = probabilities.Find(rp => rp.roomType == picked);
		if (pickedProbability != null) {
			float others = total - pickedProbability.probability;
			float bonus = Mathf.Clamp(baseLuck + extraLuck, -pickedProbability.probability, others);
			for (int i = 0; i < probabilities.Count; i++) {
				deltas[i] = probabilities[i] == pickedProbability ? bonus : -bonus * probabilities[i].probability / others;
				probabilities[i].probability += deltas[i];
			}
		}

		SetWheelAngle(0f);
		foreach (Sector sector in sectors) {
			sector.ToggleHighlight(false);
			sector.Clear();
		}
		Utility.NormalizeItemsPool(ref sectors, PrefabManager.Instance.sectorPrefab.gameObject, wheel, probabilities.Count);
		Utility.NormalizeItemsPool(ref rouletteUI.roomBars, PrefabManager.Instance.roomBarPrefab, roomBarsHolder, probabilities.Count);
		float offset = 0;
		for (int i = 0; i < probabilities.Count; i++) {
			SectorInfo info = GetSectorInfo(probabilities[i].roomType);
			float percent = probabilities[i].probability / total * 100f;
			sectors[i].Init(percent * 3.6f, offset, info.color, info.image, deltas[i] / total * 100f);
			rouletteUI.roomBars[i].Init(info, percent, player.inventory.GetCard(info.type), rouletteUI.roomDescriptionUI);
			offset += percent * 3.6f;
		}

		if (picked != RoomType.Unknown) {
			GameManager.Instance.eventsTracker.OnRoulettePickedRoom(picked, probabilities);
		}
	}

	/// <summary>
	/// The spin button: rolls for the picked room type; with none picked the wheel stays still.
	/// </summary>
	public void StartRoll() {
		if (!isRolling && pickedRoom != RoomType.Unknown) {
			StartCoroutine(Roll());
		}
	}

	/// <summary>
	/// The first result is recorded before the wheel turns, so quitting mid-roll reveals it. With
	/// the special roll on, a miss of the picked type spends one special roll on a second spin.
	/// </summary>
	IEnumerator Roll() {
		isRolling = true;
		rouletteUI.ToggleControls(false);
		Player player = GameManager.Instance.ActivePlayer;
		CardsBonusLuck = 0;

		float angle;
		RoomType result = RollRoom(out angle);
		player.FirstRolledRoom = result;
		GameManager.Instance.ForceRevealRoom = true;
		yield return Spin(angle);

		if (rouletteUI.SpecialRoll && result != pickedRoom && player.SpecialRolls >= 1) {
			player.SpecialRolls -= 1;
			result = RollRoom(out angle);
			yield return Spin(angle);
		}

		rolledRoom = result;
		HighlightRolledRoom(() => GameManager.Instance.UnlockSelectedRoom(result));
	}

	/// <summary>
	/// A uniform angle on the wheel picks the type by its share; the stop point is then placed
	/// inside that type's sector, away from its edges.
	/// </summary>
	RoomType RollRoom(out float angle) {
		float total = 0;
		foreach (RoomProbability rp in probabilities) {
			total += rp.probability;
		}
		int index = probabilities.Count - 1;
		float value = UnityEngine.Random.Range(0f, total);
		for (int i = 0; i < probabilities.Count; i++) {
			if (rolledRoom != RoomType.Unknown ? probabilities[i].roomType == rolledRoom : value < probabilities[i].probability) {
				index = i;
				break;
			}
			value -= probabilities[i].probability;
		}

		float start = 0;
		for (int i = 0; i < index; i++) {
			start += probabilities[i].probability / total * 360f;
		}
		angle = start + probabilities[index].probability / total * 360f * UnityEngine.Random.Range(0.1f, 0.9f);
		return probabilities[index].roomType;
	}

	/// <summary>
	/// Turns the wheel forward by whole turns plus what brings angle under the pointer, slowing
	/// down towards the end.
	/// </summary>
	IEnumerator Spin(float angle) {
		float from = wheelAngle;
		float to = from - from % 360f + 360f * spinTurns + angle;
		for (float time = 0; time < spinTime; time += Time.deltaTime) {
			float left = 1f - time / spinTime;
			SetWheelAngle(from + (to - from) * (1f - left * left * left));
			yield return null;
		}
		SetWheelAngle(to);
	}

	void SetWheelAngle(float angle) {
		wheelAngle = angle;
		wheel.localRotation = Quaternion.Euler(0f, 0f, angle);
	}

	/// <summary>
	/// Marks the rolled room's sector and shows the rolled-room popup, then runs callback.
	/// </summary>
	public void HighlightRolledRoom(Action callback) {
		isRolling = true;
		for (int i = 0; i < probabilities.Count; i++) {
			sectors[i].ToggleHighlight(probabilities[i].roomType == rolledRoom);
		}
		rouletteUI.StartCoroutine(rouletteUI.HighlightRolledRoom(() => {
			isRolling = false;
			rolledRoom = RoomType.Unknown;
			callback();
		}));
	}
}
