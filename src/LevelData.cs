/*
 * Saved layout of one level: its number, start and exit cells, rooms and connections.
 */
using System.Collections.Generic;


[System.Serializable]
public class LevelData : IData
{
    public int number;
    public Cell startCell; // Start cell in the level
    public Cell exitCell; // Exit cell from the level
    public List<RoomData> rooms = new List<RoomData>();
    public List<ConnectionData> connections = new List<ConnectionData>();

    public float GetLevelDiscoveredSize()
    {
        float size = rooms.Count;
        float discoverSize = 0;
        foreach (var room in rooms)
        {
            if (room.isVisible && room.type!=RoomType.None)
            {
                discoverSize++;
            }
        }
        // Visible rooms whose type is not None are divided by all rooms, None ones included. For
        // example, 3 of 10 gives 0.3. An empty room list gives 0/0, which is NaN in float.
        return discoverSize/size;
    }
}
