/// <summary>
/// Serializable pairing of a room type with its probability value.
/// </summary>
[System.Serializable]
public class RoomProbability {
	public RoomType roomType;
	public float probability;

	public RoomProbability (RoomType type, float probability) {
		this.roomType = type;
		this.probability = probability;
	}
}
