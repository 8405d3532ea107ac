/*
 * Keeps a level's grid of rooms, changes it while the game runs, and copies it into a LevelData
 * for saving. GenerateRoom instantiates a room prefab under the level holder, links it to its four
 * neighbours, fills its interior, stores it in gameMap and can add blocking connections past the
 * grid edge. ReplaceRoom swaps a room in place for one of another type and moves its connections
 * over; the overload without a type rolls one from the description's probabilities. Expand
 * enlarges the grid and shifts rooms, connection cells, start and exit cells and every child of
 * the level holder. GetState only returns what CreateSnapshot or SetState last put into data.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level : ISerializable
{
    private LevelDescription levelDescription;
    private int number;

    public Cell startCell;
    public Cell exitCell;

    /// <summary>
    /// Indexed [x, y] by cell; a null entry means there is no room in that cell.
    /// </summary>
    private Room[,] gameMap;

    public IData GetState()
    {
        // Returns the stored data as it is; nothing is read from the rooms here, so call
        // CreateSnapshot first to get current state.
        return data;
    }

    public void SetState(IData _data)
    {
        // Only the data object is replaced; the room grid, cells and number are not rebuilt from
        // it here.
        data = (LevelData)_data;
    }

    /// <summary>
    /// Connections are shared by both rooms they join, so uniqueConnections keeps each one to a single saved
    /// entry.
    /// </summary>
    public void CreateSnapshot()
    {
        data.startCell = startCell;
        data.exitCell = exitCell;

        List<RoomConnection> uniqueConnections = new List<RoomConnection>();

        data.number = Number;

        // The lists are cleared first so that repeated snapshots replace the saved rooms and
        // connections instead of appending to them.
        data.rooms.Clear();
        data.connections.Clear();

        foreach (Room room in gameMap)
        {
            if (room != null)
            {
                foreach (RoomConnection connection in room.roomConnections)
                {
                    if (uniqueConnections.Contains(connection) == false)
                    {
                        uniqueConnections.Add(connection);
                    }
                }
                // Each room snapshots itself before its state is read, so the added RoomData
                // reflects the room right now.
                room.CreateSnapshot();
                data.rooms.Add((RoomData)(room.GetState()));
            }
        }
        // Connections are snapshotted after all rooms, one time each, in the order they were first
        // found.
        foreach (RoomConnection connection in uniqueConnections)
        {
            connection.CreateSnapshot();
            data.connections.Add((ConnectionData)(connection.GetState()));
        }
    }

    public int Number
    {
        get { return number; }
    }

    public LevelDescription Description
    {
        get
        {
            return levelDescription;
        }
    }

    public int RoomCount
    {
        get
        {
            // Counts only non-null cells, so a freshly built map gives 0 until rooms are
            // generated.
            int count = 0;
            foreach (Room room in gameMap)
            {
                if (room != null)
                {
                    count++;
                }
            }
            return count;
        }
    }

    public Vector2 Size
    {
        get
        {
            // Size is in cells, not world units: a map made as new Room[5, 4] gives (5, 4).
            return new Vector2(gameMap.GetLength(0), gameMap.GetLength(1));
        }
    }

    public Room GetRoom(Cell location)
    {
        // Out-of-range cells give null instead of throwing, so callers can probe a neighbour such
        // as position + (-1, 0) at the grid edge.
        if (location.x < 0 || location.y < 0 || location.x >= gameMap.GetLength(0) || location.y >= gameMap.GetLength(1))
        {
            return null;
        }

        return gameMap[location.x, location.y];
    }

    public List<Room> GetRooms(RoomType type, bool onlyVisible)
    {
        List<Room> rooms = new List<Room>();
        // Enumerating a 2D array visits every y for x = 0 first, then x = 1, so the result follows
        // that order.
        foreach (Room room in gameMap)
        {
            if (room != null && room.Type == type)
            {
                // With onlyVisible false, hidden rooms of the type are included as well.
                if (onlyVisible == false || room.IsVisible == true)
                {
                    rooms.Add(room);
                }
            }
        }
        return rooms;
    }

    public Room GetRoom(int x, int y)
    {
        if (x < 0 || y < 0 || x >= gameMap.GetLength(0) || y >= gameMap.GetLength(1))
        {
            return null;
        }

        return gameMap[x, y];
    }

    private void ReplaceRoomInMap(Room targetRoom, Room replacementRoom)
    {
        for (int x = 0; x < gameMap.GetLength(0); x++)
        {
            for (int y = 0; y < gameMap.GetLength(1); y++)
            {
                // Rooms are matched by reference and only the first match is replaced; if the room
                // is not in the map nothing changes.
                if (gameMap[x, y] == targetRoom)
                {
                    gameMap[x, y] = replacementRoom;
                    return;
                }
            }
        }
    }

    public void ToggleUnknownRoomActionBars(bool isOn)
    {
        if (isOn == true)
        {
            // With the Discoverer skill every visible unknown room shows its action bar; otherwise
            // only rooms that the player's current room is connected to show it, and the rest are
            // switched off.
            if (GameManager.Instance.ActivePlayer.HasSkill(SkillType.Discoverer) == true)
            {
                foreach (Room room in GetRooms(RoomType.Unknown, true))
                {
                    room.ToggleActionBar(true);
                }
            }
            else
            {
                foreach (Room room in GetRooms(RoomType.Unknown, true))
                {
                    if (GameManager.Instance.ActivePlayer.LocationRoom.IsConnected(room, false, false, true) == true)
                    {
                        room.ToggleActionBar(true);
                    }
                    else
                    {
                        room.ToggleActionBar(false);
                    }
                }
            }
        }
        else
        {
            // Switching off covers hidden unknown rooms too, not just visible ones.
            foreach (Room room in GetRooms(RoomType.Unknown, false))
            {
                room.ToggleActionBar(false);
            }
        }
    }

    public Room ReplaceRoom(RoomType type, Cell targetRoom, Item[] specialItems = null, bool makeVisible = true, bool generateEnemy = true, bool generateItems = true, bool generateBounds = true, bool isStartRoom = false, bool isExitRoom = false)
    {
        return ReplaceRoom(type, GetRoom(targetRoom), specialItems, makeVisible, generateEnemy, generateItems, generateBounds, isStartRoom, isExitRoom);
    }

    public Room ReplaceRoom(Room targetRoom, Item[] specialItems = null, bool makeVisible = true, bool generateEnemy = true, bool generateItems = true, bool generateBounds = true, bool isStartRoom = false, bool isExitRoom = false)
    {
        RoomType randomType = RoomType.Unknown;
        // Random.Range with int arguments excludes the maximum, so this gives 0.0 to 99.9 in steps
        // of 0.1. The loop walks the probabilities cumulatively: with 50, 30, 20 and 62.5, 62.5 is
        // not below 50 and leaves 12.5, which is below 30, so the second type is chosen. If the
        // probabilities add up to less than the roll, the type stays Unknown.
        float targetValue = Random.Range(0, 1000) / 10.0f;
        foreach (RoomProbability probability in Description.baseRoomProbabilities)
        {
            if (targetValue < probability.probability)
            {
                randomType = probability.roomType;
                break;
            }
            else
            {
                targetValue -= probability.probability;
            }
        }

        return ReplaceRoom(randomType, targetRoom, specialItems, makeVisible, generateEnemy, generateItems, generateBounds, isStartRoom, isExitRoom);
    }

    public Room ReplaceRoom(RoomType type, Room targetRoom, Item[] specialItems = null, bool makeVisible = true, bool generateEnemy = true, bool generateItems = true, bool generateBounds = true, bool isStartRoom = false, bool isExitRoom = false)
    {
        // When the type already matches, the existing room is returned untouched and the other
        // arguments have no effect.
        if (targetRoom.Type == type)
        {
            return targetRoom;
        }

        // GenerateRoom already stores the new room in gameMap at the old room's location.
        Room newRoom = GenerateRoom(type, targetRoom.location, specialItems, generateEnemy, generateItems, generateBounds, isStartRoom, isExitRoom);

        // Each connection is repointed at whichever end was the old room; when FromRoom is not the
        // old room, ToRoom is taken to be.
        foreach (RoomConnection rc in targetRoom.roomConnections)
        {
            if (rc.FromRoom == targetRoom)
            {
                rc.FromRoom = newRoom;
            }
            else
            {
                rc.ToRoom = newRoom;
            }
        }
        // The new room takes over the old room's list object itself, replacing any list it was
        // given while it was generated.
        newRoom.roomConnections = targetRoom.roomConnections;

        newRoom.IsVisible = makeVisible;
        if (makeVisible == true)
        {
            newRoom.RevealAnimation();
        }

        // The GameObject is captured before the map is updated, and Object.Destroy removes it only
        // at the end of the frame.
        GameObject targetRoomObject = targetRoom.gameObject;

        ReplaceRoomInMap(targetRoom, newRoom);

        Object.Destroy(targetRoomObject);

        return newRoom;
    }

    protected LevelData data = new LevelData();

    private Level() { }

    /// <summary>
    /// The grid size is given explicitly here; the other constructor takes it from the description.
    /// </summary>
    public Level(Cell startCell, Cell exitCell, int dimensionX, int dimensionY, int levelNumber, LevelDescription levelDescription)
    {
        this.startCell = startCell;
        this.exitCell = exitCell;
        gameMap = new Room[dimensionX, dimensionY];
        number = levelNumber;
        this.levelDescription = levelDescription;
    }

    public Level(Cell startCell, Cell exitCell, int levelNumber, LevelDescription levelDescription)
    {
        this.startCell = startCell;
        this.exitCell = exitCell;
        gameMap = new Room[levelDescription.dimensionX, levelDescription.dimensionY];
        number = levelNumber;
        this.levelDescription = levelDescription;
    }

    public void RevealLevel(bool fullReveal = false)
    {
        if (fullReveal == true)
        {
            foreach (Room room in gameMap)
            {
                if (room != null)
                {
                    room.IsVisible = true;
                }
            }
        }
        else
        {
            List<Room> possibleReveals = new List<Room>();
            int numOfRooms = 0;
            foreach (Room room in gameMap)
            {
                if (room != null)
                {
                    numOfRooms++;
                    if (room.IsVisible == false)
                    {
                        possibleReveals.Add(room);
                    }
                }
            }
            // Integer division; the count is a third of all rooms but at least 10, capped by how
            // many are hidden. With 45 rooms and 20 hidden: max(10, 15) = 15, min(20, 15) = 15.
            // With 12 rooms and 4 hidden: max(10, 4) = 10, min(4, 10) = 4.
            int numOfRoomsToReveal = Mathf.Min(possibleReveals.Count, Mathf.Max(10, numOfRooms / 3));
            for (int i = 0; i < numOfRoomsToReveal; i++)
            {
                // Each chosen room is removed from the list, so no room is picked twice.
                int randomRoomIndex = Random.Range(0, possibleReveals.Count);
                possibleReveals[randomRoomIndex].IsVisible = true;
                possibleReveals.RemoveAt(randomRoomIndex);
            }
        }
    }

    private RoomConnection GenerateConnection(Room from, Room to, bool isBilateral = true, bool isLocked = false, bool isLockable = false)
    {
        // An existing connection between the pair, in either direction, is returned as it is, so
        // the flags of a repeat call are ignored.
        foreach (RoomConnection rc in from.roomConnections)
        {
            if ((rc.FromRoom == from && rc.ToRoom == to) || (rc.FromRoom == to && rc.ToRoom == from))
            {
                return rc;
            }
        }

        RoomConnection newConnection = Object.Instantiate(PrefabManager.Instance.roomConnectionPrefab.gameObject, GameManager.Instance.levelGenerator.levelHolder.transform).GetComponent<RoomConnection>();
        // Placed midway between the two rooms' world positions.
        newConnection.transform.position = (from.transform.position + to.transform.position) / 2;
        newConnection.FromRoom = from;
        newConnection.ToRoom = to;
        newConnection.IsBilateral = isBilateral;
        newConnection.IsLocked = isLocked;
        newConnection.IsLockable = isLockable;

        // The same connection goes into both rooms' lists, which is why CreateSnapshot and Expand
        // deduplicate.
        from.roomConnections.Add(newConnection);
        to.roomConnections.Add(newConnection);

        if (isLockable == true)
        {
            // The lever is set up in the from room only.
            from.InitLever(newConnection, isLocked);
        }

        return newConnection;
    }

    public RoomConnection GenerateConnection(Cell from, Cell to, bool isBilateral = true, bool isLocked = false, bool isLockable = false, bool isBlock = false)
    {
        // Blocking connections ignore isBilateral, isLocked and isLockable. A target cell outside
        // the grid or without a room gets a connection that knows only its cell.
        if (isBlock == true)
        {
            Room toRoom = GetRoom(to);
            if (toRoom == null)
            {
                return GenerateBlockingConnection(GetRoom(from), to);
            }
            return GenerateBlockingConnection(GetRoom(from), toRoom);
        }
        return GenerateConnection(GetRoom(from), GetRoom(to), isBilateral, isLocked, isLockable);
    }

    private RoomConnection GenerateBlockingConnection(Room fromRoom, Cell toLocation)
    {
        foreach (RoomConnection rc in fromRoom.roomConnections)
        {
            // Matched by cell instead of by room, since no room exists on the far side.
            if ((rc.FromLocation == fromRoom.location && rc.ToLocation == toLocation) || (rc.FromLocation == toLocation && rc.ToLocation == fromRoom.location))
            {
                return rc;
            }
        }

        RoomConnection newConnection = Object.Instantiate(PrefabManager.Instance.roomConnectionPrefab.gameObject, GameManager.Instance.levelGenerator.levelHolder.transform).GetComponent<RoomConnection>();
        // Position comes from the cell coordinates and room step sizes, because there is no room
        // transform on the far side to average with.
        newConnection.transform.position = new Vector3((fromRoom.location.x + toLocation.x) * LevelGenerator.ROOM_STEP_X / 2, (fromRoom.location.y + toLocation.y) * LevelGenerator.ROOM_STEP_Y / 2);
        newConnection.FromRoom = fromRoom;
        newConnection.ToLocation = toLocation;
        newConnection.IsBlock = true;

        // Only the from room holds this connection.
        fromRoom.roomConnections.Add(newConnection);

        return newConnection;
    }

    private RoomConnection GenerateBlockingConnection(Room fromRoom, Room toRoom)
    {
        foreach (RoomConnection rc in fromRoom.roomConnections)
        {
            if ((rc.FromRoom == fromRoom && rc.ToRoom == toRoom) || (rc.FromRoom == toRoom && rc.ToRoom == fromRoom))
            {
                return rc;
            }
        }

        RoomConnection newConnection = Object.Instantiate(PrefabManager.Instance.roomConnectionPrefab.gameObject, GameManager.Instance.levelGenerator.levelHolder.transform).GetComponent<RoomConnection>();
        newConnection.transform.position = (fromRoom.transform.position + toRoom.transform.position) / 2;
        newConnection.FromRoom = fromRoom;
        newConnection.ToRoom = toRoom;
        newConnection.IsBlock = true;

        fromRoom.roomConnections.Add(newConnection);
        toRoom.roomConnections.Add(newConnection);

        return newConnection;
    }

    public static Room GeneratePlaceholderRoom(RoomType type, int levelNumber, Item[] specialItems = null, bool generateEnemy = true, bool generateItems = true)
    {
        // A placeholder room is not parented, given a location or stored in the map, and uses the
        // level number passed in instead of a Level's Number.
        Room newRoom = Object.Instantiate(PrefabManager.Instance.GetPrefab(type));
        newRoom.IsPlaceholder = true;
        newRoom.GenerateInterior(levelNumber, specialItems, generateEnemy, generateItems);
        newRoom.IsVisible = true;
        return newRoom;
    }

    public Room GenerateRoom(RoomType type, Cell position, Item[] specialItems = null, bool generateEnemy = true, bool generateItems = true, bool generateBounds = true, bool isStartRoom = false, bool isExitRoom = false)
    {
        Room newRoom = Object.Instantiate(PrefabManager.Instance.GetPrefab(type));
        ((RoomData)newRoom.GetState()).type = type;
        // Parented to the level holder and placed at cell times step size, so Expand's shift of
        // the holder's children moves it too.
        newRoom.transform.SetParent(GameManager.Instance.levelGenerator.levelHolder.transform);
        newRoom.transform.localPosition = new Vector3(position.x * LevelGenerator.ROOM_STEP_X, position.y * LevelGenerator.ROOM_STEP_Y);
        newRoom.location = position;

        // A neighbour outside the grid or in an empty cell is passed as null.
        newRoom.AdjustConnection(GetRoom(position + new Cell(1, 0)));
        newRoom.AdjustConnection(GetRoom(position + new Cell(-1, 0)));
        newRoom.AdjustConnection(GetRoom(position + new Cell(0, 1)));
        newRoom.AdjustConnection(GetRoom(position + new Cell(0, -1)));

        newRoom.GenerateInterior(Number, specialItems, generateEnemy, generateItems, isStartRoom, isExitRoom);

        // Rooms with a turn action are subscribed to the game's per-turn event here.
        if (newRoom.GetOnTurnAction() != null)
        {
            GameManager.Instance.onLevelTurnWasMade += newRoom.GetOnTurnAction();
        }

        // Any room already in this cell is overwritten in the map but not destroyed here.
        gameMap[position.x, position.y] = newRoom;

        if (generateBounds == true)
        {
            // A room on the grid edge gets a blocking connection pointing outward; a corner room
            // gets two, and on a 1x1 grid the room gets all four. The outside cell has no room, so
            // these are cell-based connections.
            if (position.x == 0)
            {
                GenerateConnection(position, position + new Cell(-1, 0), false, false, false, true);
            }
            if (position.y == 0)
            {
                GenerateConnection(position, position + new Cell(0, -1), false, false, false, true);
            }
            if (position.x == gameMap.GetLength(0) - 1)
            {
                GenerateConnection(position, position + new Cell(1, 0), false, false, false, true);
            }
            if (position.y == gameMap.GetLength(1) - 1)
            {
                GenerateConnection(position, position + new Cell(0, 1), false, false, false, true);
            }
        }

        return newRoom;
    }

    public void StartRoomAnimations()
    {
        foreach (Room room in gameMap)
        {
            if (room != null)
            {
                room.ToggleUnknownAnimation(true);
            }
        }
    }

    /// <summary>
    /// The new size comes from the current map, so repeated expansions add up as the room shifts
    /// do.
    /// </summary>
    public void Expand(int left, int bottom, int right, int top)
    {
        //shift rooms
        Room[,] newGameMap = new Room[gameMap.GetLength(0) + left + right, gameMap.GetLength(1) + bottom + top];
        // Only left and bottom move rooms; right and top just enlarge the array. On a 5x5 map,
        // Expand(1, 0, 2, 0) gives 8x5, and a room at (0, 3) moves to (1, 3).
        foreach (Room room in gameMap)
        {
            if (room != null)
            {
                room.location = room.location + new Cell(left, bottom);
                newGameMap[room.location.x, room.location.y] = room;
            }
        }

        //shift connections
        if (left > 0 || bottom > 0)
        {
            // Cell coordinates only change when the origin moves, and shared connections are
            // collected once so none is shifted twice.
            List<RoomConnection> uniqueConnections = new List<RoomConnection>();

            foreach (Room room in gameMap)
            {
                if (room != null)
                {
                    foreach (RoomConnection rc in room.roomConnections)
                    {
                        if (uniqueConnections.Contains(rc) == false)
                        {
                            uniqueConnections.Add(rc);
                        }
                    }
                }
            }
            foreach (RoomConnection rc in uniqueConnections)
            {
                // Both ends are shifted, including the outside cell of edge-blocking connections.
                rc.FromLocation = rc.FromLocation + new Cell(left, bottom);
                rc.ToLocation = rc.ToLocation + new Cell(left, bottom);
            }

            startCell += new Cell(left, bottom);
            exitCell += new Cell(left, bottom);
        }

        //shift room holder
        int childCount = GameManager.Instance.levelGenerator.levelHolder.transform.childCount;
        // Every child of the level holder is moved, which includes the rooms and connections this
        // class parents there.
        for (int i = 0; i < childCount; i++)
        {
            GameManager.Instance.levelGenerator.levelHolder.transform.GetChild(i).transform.localPosition += new Vector3(left * LevelGenerator.ROOM_STEP_X, bottom * LevelGenerator.ROOM_STEP_Y);
        }

        //expand camera
        UIManager.Instance.levelCamera.ExpandBounds(left, bottom);

        // The map is swapped last, so GetRoom still reads the old grid during the steps above.
        gameMap = newGameMap;
    }

    public void Expand(int value)
    {
        Expand(value, value, value, value);
    }

    public void RemoveRedundantEnemies()
    {
        foreach (Room room in gameMap)
        {
            if (room != null && room.Type == RoomType.Chapel)
            {
                // For each chapel, enemies in rooms returned by GetConnectedRooms are removed with
                // DestroyImmediate, which acts at once instead of at the end of the frame.
                List<Room> connectedRooms = room.GetConnectedRooms(true, false, false);
                foreach (Room connectedRoom in connectedRooms)
                {
                    if (connectedRoom.HasEnemy == true)
                    {
                        Object.DestroyImmediate(connectedRoom.RoomCharacter.gameObject);
                    }
                }
            }
        }
    }

    public Room GetRandomHiddenRoom()
    {
        List<Room> candidates = new List<Room>();
        foreach (Room room in gameMap)
        {
            if (room != null && room.IsVisible == false)
            {
                candidates.Add(room);
            }
        }
        // Hidden rooms are preferred; only when none is left does the search fall back to visible
        // rooms.
        if (candidates.Count > 0)
        {
            return candidates[Random.Range(0, candidates.Count)];
        }

        foreach (Room room in gameMap)
        {
            if (room != null && room.Type != RoomType.Start && room.HasEnemy == false)
            {
                candidates.Add(room);
            }
        }

        // The list is still empty here, so it holds only rooms that are not the start and have no
        // enemy. If none qualify, indexing the empty list throws.
        return candidates[Random.Range(0, candidates.Count)];
    }
}
