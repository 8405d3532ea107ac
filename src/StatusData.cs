/// <summary>
/// Saved status on a character: the status id and its current duration.
/// </summary>
[System.Serializable]
public class StatusData: IData
{
	public string id;
	public int currentDuration;
	
}
