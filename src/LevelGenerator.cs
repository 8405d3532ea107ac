/*
 * Builds a level's room grid, either from saved room data or by generating it from a seed, and
 * tiles a random sprite background behind it. Generation runs in a fixed order: pick start and
 * exit cells in opposite corner regions and lay a main path between them. It then adds an optional
 * second main path and branch paths, extra vertical links, structures from the description's
 * probability list, blocking connections, then cave and random rooms, and finally expands the
 * grid. Routes are cell lists made of L-shaped runs from StraightCells, and GeneratePath turns
 * them into rooms and bilateral connections. Both routines seed UnityEngine.Random with the seed
 * divided by the level number and restore the previous global state afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Serialized fields supply the background sprite sets and the transform that parents the
/// background tiles. The renderer pool is a field, so the same list is passed by reference to
/// NormalizeItemsPool on every call.
/// </summary>
public class LevelGenerator : MonoBehaviour
{
    /// <summary>
    /// World distance per grid cell on each axis, used to turn a level size in cells into
    /// background extents; a 10 by 6 level spans 2500 by 900 units before the margin.
    /// </summary>
    public const int ROOM_STEP_X = 250;
    public const int ROOM_STEP_Y = 150;

    /// <summary>
    /// Passed to Expand at the end of generation; LoadLevel adds twice this to each stored
    /// dimension, so a description of 10 by 8 gives a 14 by 12 loaded level.
    /// </summary>
    private const int LEVEL_EXPAND_VALUE = 2;

    [HideInInspector]
    public GameObject levelHolder;
    /// <summary>
    /// GenerateBackground takes its tile pitch from the first common sprite, so both arrays must be
    /// non-empty and all tiles are spaced by that one sprite's size.
    /// </summary>
    [SerializeField] private Sprite[] backgroundSprites, rareBackgroundSprites;
    [SerializeField] private Transform backgroundHolder;
    private List<SpriteRenderer> backgroundRenderers = new();


    /// <summary>
    /// Covers the level area plus a 1500 unit margin on every side with a grid of tiles whose
    /// sprites come from a sequence seeded here. The prior global random state is restored at the
    /// end, so the caller's sequence continues unchanged.
    /// </summary>
    private void GenerateBackground(Vector2 size, int seed)
    {
        Random.State state = Random.state;
        Random.InitState(seed);
        Vector2 backgroundSpriteSize = backgroundSprites[0].rect.size;
        Vector2 minPos = new Vector2(-1500f, -1500f),
            maxPos = new Vector2(size.x * ROOM_STEP_X + 1500f, size.y * ROOM_STEP_Y + 1500f);
        // Tile bounds reach one extra tile past each side. With a 500 wide sprite at scale 1,
        // minPos.x of -1500 gives -3 - 1 = -4, and a level 10 cells wide gives (2500 + 1500) / 500
        // + 1 = 9, so 14 columns.
        Cell startCell = new Cell(
            (int)(minPos.x / (backgroundSpriteSize.x * backgroundHolder.localScale.x) - 1f),
            (int)(minPos.y / (backgroundSpriteSize.y * backgroundHolder.localScale.y)) - 1);
        Cell endCell = new Cell(
            (int)(maxPos.x / (backgroundSpriteSize.x * backgroundHolder.localScale.x) + 1f),
            (int)(maxPos.y / (backgroundSpriteSize.y * backgroundHolder.localScale.y)) + 1);
        // One renderer is requested per tile, columns times rows; index then counts down from the
        // last tile slot to 0.
        Utility.NormalizeItemsPool(ref backgroundRenderers, backgroundHolder, (endCell.x - startCell.x + 1) * (endCell.y - startCell.y + 1));
        int index = (endCell.x - startCell.x + 1) * (endCell.y - startCell.y + 1) - 1;
        // Only active renderers take a slot, and the loop stops once slot 0 is filled, so any
        // active renderers past that count keep their previous sprite and position.
        foreach (SpriteRenderer backgroundRenderer in backgroundRenderers)
        {
            if (backgroundRenderer.gameObject.activeSelf)
            {
                // Range(0, 4) returns 0 to 3, so on average one tile in four shows a rare sprite.
                if (Random.Range(0, 4) == 0)
                    backgroundRenderer.sprite = rareBackgroundSprites[Random.Range(0, rareBackgroundSprites.Length)];
                else
                    backgroundRenderer.sprite = backgroundSprites[Random.Range(0, backgroundSprites.Length)];
                // A fixed order of -50 puts tiles behind renderers with a higher order in the same
                // sorting layer.
                backgroundRenderer.sortingOrder = -50;
                // A slot maps to column index / rows and row index % rows, offset by the start
                // tile; with 14 rows, index 30 is column 2, row 2 from the corner. Positions use
                // the unscaled sprite size because they are local to backgroundHolder, whose scale
                // stretches them to the scaled extents computed above.
                backgroundRenderer.transform.localPosition = new Vector3((index / (endCell.y - startCell.y + 1) + startCell.x) * backgroundSpriteSize.x,
                    (index % (endCell.y - startCell.y + 1) + startCell.y) * backgroundSpriteSize.y);
                index--;
                if (index < 0)
                    break;
            }
        }
        Random.state = state;
    }
    
    /// <summary>
    /// Rebuilds a level from saved data: the level is made with the stored start and exit cells and
    /// the expanded dimensions, each saved room is placed at its stored location, and the
    /// background is seeded as in GenerateLevel.
    /// </summary>
    public Level LoadLevel(LevelData levelData, LevelDescription levelDescription, int seed)
    {
        // Same seed derivation as GenerateLevel, e.g. seed 1000 on level 3 becomes 333, so the
        // background draws from the same seeded sequence as when the level was generated.
        seed /= levelData.number;
        Level level = new Level(levelData.startCell, levelData.exitCell, levelDescription.dimensionX + LEVEL_EXPAND_VALUE * 2, levelDescription.dimensionY + LEVEL_EXPAND_VALUE * 2, levelData.number, levelDescription);
        foreach (RoomData roomData in levelData.rooms)
            level.GenerateRoom(roomData.type, roomData.location, null, false, false, true, false, false);
        GenerateBackground(level.Size, seed);
        return level;
    }

    /// <summary>
    /// Seeds the global generator with seed / levelNumber and builds the layout. GenerateBackground
    /// then reseeds with the same value, so the background depends only on the seed, the level
    /// number and the final size, not on how many random values the layout used.
    /// </summary>
    public Level GenerateLevel(int levelNumber, LevelDescription levelDescription, int seed)
    {
        seed /= levelNumber;
        // Saved here and restored at the end so generation leaves random sequences used elsewhere
        // undisturbed.
        Random.State state = Random.state;
        Random.InitState(seed);
        Level level = GenerateLevel(levelNumber, levelDescription);
        GenerateBackground(level.Size, seed);
        Random.state = state;
        return level;
    }

    /// <summary>
    /// Missing cells become Unknown rooms, existing rooms are reused, and each cell is joined to
    /// the previous one by a bilateral connection. Paths from ConnectCells can list the same cell
    /// twice in a row; the location check skips these instead of linking a room to itself.
    /// </summary>
    private void GeneratePath(Path path, Level level)
    {
        Room previousRoom = null;
        foreach(Cell cell in path.cells)
        {
            if(level.GetRoom(cell) == null)
                level.GenerateRoom(RoomType.Unknown, cell, null, true, true, false, false, false);
            if(previousRoom != null && previousRoom.location != cell)
                level.GenerateConnection(previousRoom.location, cell, true, false, false, false);
            // Read back after creation so the next step connects from the room actually at this
            // cell, whether it was just created or already existed.
            previousRoom = level.GetRoom(cell);
        }
    }

    /// <summary>
    /// Lays a branch path, then links both of its ends one-way down to the cell below. Branch paths
    /// start and end one row above cells of existing paths, so this ties the branch back onto them.
    /// </summary>
    private void GenerateAdditionalPath(Path path, Level level)
    {
        GeneratePath(path, level);
        level.GenerateConnection(path.cells[0], new Cell(path.cells[0].x, path.cells[0].y - 1), false, false, false, false);
        level.GenerateConnection(path.cells[^1], new Cell(path.cells[^1].x, path.cells[^1].y - 1), false, false, false, false);
    }
    
    private Level GenerateLevel(int levelNumber, LevelDescription levelDescription)
    {
        // Start candidates lie in the outer thirds of both axes, i.e. the four corner blocks; for
        // a dimension of 10, (10 - 1) / 3 = 3 and 9 * 2 / 3 = 6, so columns 0 to 3 and 6 to 9
        // qualify.
        List<Cell> cells = new List<Cell>();
        for (int i = 0; i < levelDescription.dimensionX; i++)
            for(int j = 0; j < levelDescription.dimensionY; j++)
                if((i <= (levelDescription.dimensionX - 1) / 3f || i >= (levelDescription.dimensionX - 1) * 2f / 3f) && (j <= (levelDescription.dimensionY - 1) / 3f || j >= (levelDescription.dimensionY - 1) * 2f / 3f))
                    cells.Add(new Cell(i, j));
        Cell startCell = cells[Random.Range(0, cells.Count)];
        // Drops candidates closer to the start than half the grid diagonal. On a 10 by 10 grid the
        // squared limit is 200 * 0.25 = 50, so exits lie at least about 7.1 cells away, which
        // removes the start's whole corner block.
        for (int i = cells.Count - 1; i >= 0; i--)
            if ((cells[i] - startCell).SqrMagnitude < (levelDescription.dimensionX * levelDescription.dimensionX + levelDescription.dimensionY * levelDescription.dimensionY) * 0.25f)
                cells.Remove(cells[i]);
        Cell exitCell = cells[Random.Range(0, cells.Count)];
        // Region for the main path's random bends. It begins one cell before the lower corner of
        // start and exit, clamped at 0, and spans the larger of their span plus two and two thirds
        // of the grid, capped at the grid size minus one. For a 10 by 10 grid with start (1,2) and
        // exit (8,9) this is x 0, y 1, size 9 by 9.
        Rect harmonicPathBounds = new Rect(
            new Vector2(Mathf.Max(0, Mathf.Min(startCell.x, exitCell.x) - 1), Mathf.Max(0, Mathf.Min(startCell.y, exitCell.y) - 1)),    
            new Vector2(Mathf.Min(Mathf.Max(Mathf.Abs(startCell.x - exitCell.x) + 2, (int)(levelDescription.dimensionX / 1.5f)), levelDescription.dimensionX - 1),
            Mathf.Min(Mathf.Max(Mathf.Abs(startCell.y - exitCell.y) + 2, (int)(levelDescription.dimensionY / 1.5f)), levelDescription.dimensionY - 1)));
        // Shifts the region back inside when it overruns the grid. In the example yMax 10 gives y
        // = 1 - (10 - 10 + 1) = 0, so rows 0 to 8 can be drawn, since Random.Range excludes the
        // upper bound.
        if (harmonicPathBounds.yMax >= levelDescription.dimensionY)
            harmonicPathBounds.y -= harmonicPathBounds.yMax - levelDescription.dimensionY + 1;
        if (harmonicPathBounds.xMax >= levelDescription.dimensionX)
            harmonicPathBounds.x -= harmonicPathBounds.xMax - levelDescription.dimensionX + 1;
        Path mainPath = HarmonicPath(startCell, exitCell, harmonicPathBounds);
        // Start and exit are re-picked from the first and last sixth of the main path, so they lie
        // on it but not necessarily at its ends; with 18 cells the start index is 0 to 3 and the
        // exit index 14 to 17.
        startCell = mainPath.cells[Random.Range(0, 1 + mainPath.cells.Count / 6)];
        exitCell = mainPath.cells[Random.Range(mainPath.cells.Count - 1 - mainPath.cells.Count / 6, mainPath.cells.Count)];
        Level level = new Level(startCell, exitCell, levelNumber, levelDescription);
        GeneratePath(mainPath, level);
        Path additionalMainPath = null;
        if (levelDescription.additionalMainPath)
        {
            // A second route over the whole grid between the same start and exit, whose waypoints
            // avoid the rows the main path occupies.
            additionalMainPath = RandomPath(startCell, exitCell, new Rect(Vector2.zero, new Vector2(levelDescription.dimensionX, levelDescription.dimensionY)), mainPath);
            GeneratePath(additionalMainPath, level);
        }
        List<Path> shortPaths = new List<Path>();
        // Each pass collects path cells that have an empty cell above and pairs a random one with
        // a cell from the nearer part of the list. It routes a branch one row above both, then
        // keeps that branch's cells so a later branch can start from it.
        if (levelDescription.additionalPathsNum > 0)
        {
            List<Cell> pathBiasCells = new List<Cell>();
            for (int i = 0; i < levelDescription.additionalPathsNum; i++)
            {
                // Top-row cells are skipped because their upper neighbour would lie outside the
                // grid.
                foreach (Cell mainPathCell in mainPath.cells)
                    if (mainPathCell.y < levelDescription.dimensionY - 1 && level.GetRoom(mainPathCell.x, mainPathCell.y + 1) is null)
                        pathBiasCells.Add(mainPathCell);
                if (additionalMainPath != null)
                    foreach (Cell additionalMainPathCell in additionalMainPath.cells)
                        if (additionalMainPathCell.y < levelDescription.dimensionY - 1 && level.GetRoom(additionalMainPathCell.x, additionalMainPathCell.y + 1) is null)
                            pathBiasCells.Add(additionalMainPathCell);
                // Deduplicated because main, second and earlier branch paths can share cells;
                // fewer than two candidates ends all further branches.
                pathBiasCells = new HashSet<Cell>(pathBiasCells).ToList();
                if (pathBiasCells.Count < 2)
                    break;
                Cell randomCell1 = pathBiasCells[Random.Range(0, pathBiasCells.Count)];
                pathBiasCells.Remove(randomCell1);
                // Sorting by distance to the first cell and drawing from indices count / 4 to
                // count / 3 picks a partner that is neither the nearest nor far away; with 12
                // candidates left the index is 3 or 4.
                pathBiasCells.Sort((Cell a, Cell b) => (a - randomCell1).SqrMagnitude.CompareTo((b - randomCell1).SqrMagnitude));
                Cell randomCell2 = pathBiasCells[Random.Range(pathBiasCells.Count / 4, pathBiasCells.Count / 3 + 1)];
                // Both ends move up one row onto the empty cells. If this L-shaped route touches
                // any existing room, ends included, the other bend order is used and kept without
                // a second check.
                Path shortPath = new Path(StraightCells(randomCell1 + new Cell(0, 1), randomCell2 + new Cell(0, 1), false));
                if (shortPath.IsIntersecting(level, false, false))
                    shortPath = new Path(StraightCells(randomCell1 + new Cell(0, 1), randomCell2 + new Cell(0, 1), false, true));
                shortPaths.Add(shortPath);
                GenerateAdditionalPath(shortPath, level);
                // Only this branch's cells carry into the next pass, where the main and second
                // path cells are gathered again on top of them.
                pathBiasCells.Clear();
                foreach (Cell shortPathCell in shortPath.cells)
                    if(shortPathCell.y < levelDescription.dimensionY - 1 && level.GetRoom(shortPathCell.x, shortPathCell.y + 1) is null)
                        pathBiasCells.Add(shortPathCell);
            }
        }
        // Collects path cells whose upper neighbour is a room that IsConnected, with all flags
        // false, reports as unconnected. It then links up to shortPathsNum of them from the room
        // above down to the path cell.
        if (levelDescription.shortPathsNum > 0)
        {
            List<Cell> pathBiasCells = new List<Cell>();
            for (int i = 0; i < mainPath.cells.Count; i++)
            {
                Cell specificCell = mainPath.cells[i];
                if (specificCell.y + 1 < levelDescription.dimensionY && !(level.GetRoom(specificCell.x, specificCell.y + 1) is null) &&
                    !level.GetRoom(specificCell.x, specificCell.y + 1).IsConnected(level.GetRoom(specificCell), false, false, false))
                    pathBiasCells.Add(specificCell);
            }
            if(additionalMainPath != null)
            {
                for (int i = 0; i < additionalMainPath.cells.Count; i++)
                {
                    Cell specificCell = additionalMainPath.cells[i];
                    if (specificCell.y + 1 < levelDescription.dimensionY && !(level.GetRoom(specificCell.x, specificCell.y + 1) is null) &&
                        !level.GetRoom(specificCell.x, specificCell.y + 1).IsConnected(level.GetRoom(specificCell), false, false, false))
                        pathBiasCells.Add(specificCell);
                }
            }
            pathBiasCells = new HashSet<Cell>(pathBiasCells).ToList();
            for (int i = 0; i < levelDescription.shortPathsNum; i++)
            {
                if (pathBiasCells.Count == 0)
                    break;
                Cell randomCell1 = pathBiasCells[Random.Range(0, pathBiasCells.Count)];
                // Range(0, 2) is 0 or 1, so the link is one-way downward or bilateral with equal
                // chance; removing the cell means each is linked at most once.
                level.GenerateConnection(randomCell1 + new Cell(0, 1), randomCell1, Random.Range(0, 2) == 0 ? false : true, false, false, false);
                pathBiasCells.Remove(randomCell1);
            }
        }
        // Start and exit rooms are set after all paths exist, so they replace the Unknown rooms
        // there; the start gets an entry item only from level 2 on.
        level.ReplaceRoom(levelDescription.StartRoomType, startCell, levelNumber > 1 ? new Item[] { PrefabManager.Instance.enterItemPrefab } : null, false, false, true, false, true, false);
        level.ReplaceRoom(levelDescription.ExitRoomType, exitCell, new Item[] { PrefabManager.Instance.exitItemPrefab }, false, true, true, false, false, true);
        List<Cell> generatedStructCells = new List<Cell>();
        List<Cell> structPositionBiasCells = new List<Cell>(), inlineStructPositionBiasCells = new List<Cell>();
        // Entries are handled in list order, so an entry allowed on generated structures can only
        // attach to structures placed by earlier entries or by earlier copies of itself.
        foreach (LevelDescription.LevelStructProbability levelStructProbability in levelDescription.structProbabilities)
        {
            // Quantity is minQuantity plus one per successful trial out of maxQuantity -
            // minQuantity, each succeeding with probability percent; min 1, max 4 at 50 gives 1 to
            // 4, 2.5 on average.
            int levelStructQuantity = levelStructProbability.minQuantity;
            for (int i = 0; i < levelStructProbability.maxQuantity - levelStructProbability.minQuantity; i++)
                if (Random.Range(0, 100) < levelStructProbability.probability)
                    levelStructQuantity++;
            for (int i = 0; i < levelStructQuantity; i++)
            {
                // Anchors come from the sources the entry allows, deduplicated. Every fit TryFit
                // reports for any anchor goes into one pool and one is drawn uniformly; when
                // nothing fits, this copy is skipped.
                List<Cell> fitCells = new List<Cell>();
                if (levelStructProbability.isOnMainPath)
                    fitCells.AddRange(mainPath.cells);
                if (levelStructProbability.isOnAdditionalPath && additionalMainPath != null)
                    fitCells.AddRange(additionalMainPath.cells);
                if (levelStructProbability.isOnShortPaths)
                    foreach (Path shortPath in shortPaths)
                        fitCells.AddRange(shortPath.cells);
                if (levelStructProbability.isOnGeneratedStructs)
                    fitCells.AddRange(generatedStructCells);
                fitCells = new HashSet<Cell>(fitCells).ToList();
                List<StructPosition> fitStructPositions = new List<StructPosition>();
                foreach (Cell fitCell in fitCells)
                    fitStructPositions.AddRange(levelStructProbability.levelStructInfo.TryFit(fitCell, level, levelStructProbability.levelStructInfo.isInline ? inlineStructPositionBiasCells : structPositionBiasCells));
                if (fitStructPositions.Count > 0)
                {
                    StructPosition selectedStructPosition = fitStructPositions[Random.Range(0, fitStructPositions.Count)];
                    SpawnStruct(levelStructProbability.levelStructInfo, selectedStructPosition, level);
                    // A placed non-inline structure adds all its cells as anchors for later
                    // isOnGeneratedStructs entries and as room candidates. Its cells join the
                    // non-inline list unless allowAlignStructsOnTop is set, and only its Unknown
                    // cells join the inline list unless allowInlineStructsOnTop is set.
                    if (!levelStructProbability.levelStructInfo.isInline)
                    {
                        foreach (RoomData roomData in levelStructProbability.levelStructInfo.structVariations[selectedStructPosition.variationIndex].rooms)
                        {
                            LevelStructInfo.LevelStruct levelStruct = levelStructProbability.levelStructInfo.structVariations[selectedStructPosition.variationIndex];
                            // Local cells are mirrored by the chosen orientation and then offset
                            // by the anchor, the same mapping SpawnStruct uses, so recorded cells
                            // match the placed rooms.
                            generatedStructCells.Add(levelStruct.InvertLocalCell(roomData.location, selectedStructPosition.isInvertedHorizontal, selectedStructPosition.isInvertedVertical) + selectedStructPosition.location);
                        }
                        if (!levelStructProbability.levelStructInfo.allowAlignStructsOnTop)
                            foreach (RoomData roomData in levelStructProbability.levelStructInfo.structVariations[selectedStructPosition.variationIndex].rooms)
                            {
                                LevelStructInfo.LevelStruct levelStruct = levelStructProbability.levelStructInfo.structVariations[selectedStructPosition.variationIndex];
                                structPositionBiasCells.Add(levelStruct.InvertLocalCell(roomData.location, selectedStructPosition.isInvertedHorizontal, selectedStructPosition.isInvertedVertical) + selectedStructPosition.location);
                            }
                        if (!levelStructProbability.levelStructInfo.allowInlineStructsOnTop)
                            foreach (RoomData roomData in levelStructProbability.levelStructInfo.structVariations[selectedStructPosition.variationIndex].rooms)
                                if (roomData.type == RoomType.Unknown)
                                {
                                    LevelStructInfo.LevelStruct levelStruct = levelStructProbability.levelStructInfo.structVariations[selectedStructPosition.variationIndex];
                                    inlineStructPositionBiasCells.Add(levelStruct.InvertLocalCell(roomData.location, selectedStructPosition.isInvertedHorizontal, selectedStructPosition.isInvertedVertical) + selectedStructPosition.location);
                                }
                    }
                    else
                    {
                        // An inline structure adds no anchors, and when a list applies it records
                        // all of its cells there, not only the Unknown ones.
                        if (!levelStructProbability.levelStructInfo.allowAlignStructsOnTop)
                            foreach (RoomData roomData in levelStructProbability.levelStructInfo.structVariations[selectedStructPosition.variationIndex].rooms)
                            {
                                LevelStructInfo.LevelStruct levelStruct = levelStructProbability.levelStructInfo.structVariations[selectedStructPosition.variationIndex];
                                structPositionBiasCells.Add(levelStruct.InvertLocalCell(roomData.location, selectedStructPosition.isInvertedHorizontal, selectedStructPosition.isInvertedVertical) + selectedStructPosition.location);
                            }
                        if (!levelStructProbability.levelStructInfo.allowInlineStructsOnTop)
                            foreach (RoomData roomData in levelStructProbability.levelStructInfo.structVariations[selectedStructPosition.variationIndex].rooms)
                            {
                                LevelStructInfo.LevelStruct levelStruct = levelStructProbability.levelStructInfo.structVariations[selectedStructPosition.variationIndex];
                                inlineStructPositionBiasCells.Add(levelStruct.InvertLocalCell(roomData.location, selectedStructPosition.isInvertedHorizontal, selectedStructPosition.isInvertedVertical) + selectedStructPosition.location);
                            }
                    }
                }
            }
        }
        // Gathers cells along every path whose neighbour in a direction has no room or, for up and
        // right, is not connected as IsConnected with all flags set reports. Up to
        // blockConnectionsNum of them then become one-way blocking connections.
        if (levelDescription.blockConnectionsNum > 0)
        {
            List<Cell> blockConnectionsFromToUpDirection = new List<Cell>(),
            blockConnectionsFromToRightDirection = new List<Cell>(),
            blockConnectionsFromToBottomDirection = new List<Cell>(),
            blockConnectionsFromToLeftDirection = new List<Cell>();
            for (int i = 0; i < mainPath.cells.Count; i++)
            {
                Cell pathCell = mainPath.cells[i];
                TryAddUpRightBlockingConnectionCell(pathCell, levelDescription, level, ref blockConnectionsFromToUpDirection, ref blockConnectionsFromToRightDirection);
                TryAddBottomLeftBlockingConnectionCell(pathCell, level, ref blockConnectionsFromToBottomDirection, ref blockConnectionsFromToLeftDirection);
            }
            if (additionalMainPath != null)
            {
                for (int i = 0; i < additionalMainPath.cells.Count; i++)
                {
                    Cell pathCell = additionalMainPath.cells[i];
                    TryAddUpRightBlockingConnectionCell(pathCell, levelDescription, level, ref blockConnectionsFromToUpDirection, ref blockConnectionsFromToRightDirection);
                    TryAddBottomLeftBlockingConnectionCell(pathCell, level, ref blockConnectionsFromToBottomDirection, ref blockConnectionsFromToLeftDirection);
                }
            }
            foreach (Path path in shortPaths)
                for (int i = 0; i < path.cells.Count; i++)
                {
                    Cell pathCell = path.cells[i];
                    TryAddUpRightBlockingConnectionCell(pathCell, levelDescription, level, ref blockConnectionsFromToUpDirection, ref blockConnectionsFromToRightDirection);
                    TryAddBottomLeftBlockingConnectionCell(pathCell, level, ref blockConnectionsFromToBottomDirection, ref blockConnectionsFromToLeftDirection);
                }
            // Deduplicated because paths overlap; a cell can still appear once in each direction
            // list.
            blockConnectionsFromToUpDirection = new HashSet<Cell>(blockConnectionsFromToUpDirection).ToList();
            blockConnectionsFromToRightDirection = new HashSet<Cell>(blockConnectionsFromToRightDirection).ToList();
            blockConnectionsFromToBottomDirection = new HashSet<Cell>(blockConnectionsFromToBottomDirection).ToList();
            blockConnectionsFromToLeftDirection = new HashSet<Cell>(blockConnectionsFromToLeftDirection).ToList();
            int upConnectionsCount = blockConnectionsFromToUpDirection.Count, rightConnectionsCount = blockConnectionsFromToRightDirection.Count,
            bottomConnectionsCount = blockConnectionsFromToBottomDirection.Count, leftConnectionsCount = blockConnectionsFromToLeftDirection.Count;
            for (int i = 0; i < levelDescription.blockConnectionsNum; i++)
            {
                if (upConnectionsCount + rightConnectionsCount + bottomConnectionsCount + leftConnectionsCount == 0)
                    break;
                // One draw over the four lists laid end to end picks a direction in proportion to
                // list size; with counts 3, 2, 1, 4 a draw of 6 passes 3, then 2, then 1, and
                // takes left index 0.
                int random = Random.Range(0, upConnectionsCount + rightConnectionsCount + bottomConnectionsCount + leftConnectionsCount);
                if (random < upConnectionsCount)
                {
                    Cell randomCell = blockConnectionsFromToUpDirection[random];
                    level.GenerateConnection(randomCell, randomCell + new Cell(0, 1), false, false, false, true);
                    // Removing the cell and lowering its count keeps the combined range in step
                    // with the lists, so each cell and direction is blocked at most once.
                    blockConnectionsFromToUpDirection.Remove(randomCell);
                    upConnectionsCount--;
                }
                else if (random - upConnectionsCount < rightConnectionsCount)
                {
                    Cell randomCell = blockConnectionsFromToRightDirection[random - upConnectionsCount];
                    level.GenerateConnection(randomCell, randomCell + new Cell(1, 0), false, false, false, true);
                    blockConnectionsFromToRightDirection.Remove(randomCell);
                    rightConnectionsCount--;
                }
                else if (random - upConnectionsCount - rightConnectionsCount < bottomConnectionsCount)
                {
                    Cell randomCell = blockConnectionsFromToBottomDirection[random - upConnectionsCount - rightConnectionsCount];
                    level.GenerateConnection(randomCell, randomCell + new Cell(0, -1), false, false, false, true);
                    blockConnectionsFromToBottomDirection.Remove(randomCell);
                    bottomConnectionsCount--;
                }
                else
                {
                    Cell randomCell = blockConnectionsFromToLeftDirection[random - upConnectionsCount - rightConnectionsCount - bottomConnectionsCount];
                    level.GenerateConnection(randomCell, randomCell + new Cell(-1, 0), false, false, false, true);
                    blockConnectionsFromToLeftDirection.Remove(randomCell);
                    leftConnectionsCount--;
                }
            }
        }
        // Candidates are Unknown rooms on any path or placed structure that are not in
        // inlineStructPositionBiasCells. The type check leaves start, exit and typed structure
        // rooms alone.
        List<Cell> spawnCaveRoomCells = new List<Cell>();
        foreach (Cell mainPathCell in mainPath.cells)
            if (level.GetRoom(mainPathCell).Type == RoomType.Unknown && !inlineStructPositionBiasCells.Contains(mainPathCell))
                spawnCaveRoomCells.Add(mainPathCell);
        if (additionalMainPath != null)
            foreach (Cell additionalMainPathCell in additionalMainPath.cells)
                if (level.GetRoom(additionalMainPathCell).Type == RoomType.Unknown && !inlineStructPositionBiasCells.Contains(additionalMainPathCell))
                    spawnCaveRoomCells.Add(additionalMainPathCell);
        foreach (Path shortPath in shortPaths)
            foreach (Cell shortPathCell in shortPath.cells)
                if (level.GetRoom(shortPathCell).Type == RoomType.Unknown && !inlineStructPositionBiasCells.Contains(shortPathCell))
                    spawnCaveRoomCells.Add(shortPathCell);
        foreach (Cell structCell in generatedStructCells)
            if (level.GetRoom(structCell).Type == RoomType.Unknown && !inlineStructPositionBiasCells.Contains(structCell))
                spawnCaveRoomCells.Add(structCell);
        spawnCaveRoomCells = new HashSet<Cell>(spawnCaveRoomCells).ToList();
        if (levelDescription.spawnCavesInBigLevels)
        {
            // Writes the room count into the shared description, then turns only the excess over
            // medianRoomQuantity into caves. For example, 40 rooms against a median of 30 with 25
            // candidates gives 10 caves; at or below the median gives none.
            levelDescription.currentRoomQuantity = level.RoomCount;
            int pathBiasRoomQuantity = Mathf.Min(spawnCaveRoomCells.Count, levelDescription.currentRoomQuantity - levelDescription.medianRoomQuantity);
            if (pathBiasRoomQuantity > 0)
                for (int i = 0; i < pathBiasRoomQuantity; i++)
                {
                    int index = Random.Range(0, spawnCaveRoomCells.Count);
                    level.ReplaceRoom(RoomType.Cave, spawnCaveRoomCells[index], null, false, true, true, false, false);
                    spawnCaveRoomCells.RemoveAt(index);
                }
        }
        // A share of the candidates left after caves, rounded down; 17 left at 30 percent gives 5
        // rooms. Their types come from the pregenerated table when overloadRoomProbabilities is
        // set and otherwise from the base table.
        int generatedBiasRoomQuantity = (spawnCaveRoomCells.Count * levelDescription.generatedRoomsPercentage / 100);
        for (int i = 0; i < generatedBiasRoomQuantity; i++)
        {
            int index = Random.Range(0, spawnCaveRoomCells.Count);
            level.ReplaceRoom(Utility.RandomRoom(levelDescription.overloadRoomProbabilities ? levelDescription.pregeneratedRoomProbabilities : levelDescription.baseRoomProbabilities), spawnCaveRoomCells[index], null, false, true, true, false, false);
            spawnCaveRoomCells.RemoveAt(index);
        }
        // Runs once every room type is final; the grid is expanded last, so all bounds checks
        // above use the unexpanded dimensions.
        level.RemoveRedundantEnemies();
        level.Expand(LEVEL_EXPAND_VALUE);
        return level;
    }

    /// <summary>
    /// Marks a cell for an upward or rightward block when that neighbour is inside the unexpanded
    /// grid and either has no room or is not connected to this cell.
    /// </summary>
    private void TryAddUpRightBlockingConnectionCell(Cell cellInPath, LevelDescription levelDescription, Level level, 
        ref List<Cell> blockConnectionsFromToUpDirection, ref List<Cell> blockConnectionsFromToRightDirection)
    {
        if (cellInPath.y + 1 < levelDescription.dimensionY)
            if (level.GetRoom(cellInPath.x, cellInPath.y + 1) == null || 
                !level.GetRoom(cellInPath.x, cellInPath.y + 1).IsConnected(level.GetRoom(cellInPath), true, true, true))
                blockConnectionsFromToUpDirection.Add(cellInPath);
        if (cellInPath.x + 1 < levelDescription.dimensionX)
            if (level.GetRoom(cellInPath.x + 1, cellInPath.y) == null ||
                !level.GetRoom(cellInPath.x + 1, cellInPath.y).IsConnected(level.GetRoom(cellInPath), true, true, true))
                blockConnectionsFromToRightDirection.Add(cellInPath);
    }

    /// <summary>
    /// Needs only the lower bound of 0 and marks a direction only when the neighbour has no room,
    /// so an occupied bottom or left neighbour is never chosen here, connected or not.
    /// </summary>
    private void TryAddBottomLeftBlockingConnectionCell(Cell cellInPath, Level level,
        ref List<Cell> blockConnectionsFromToBottomDirection, ref List<Cell> blockConnectionsFromToLeftDirection)
    {
        if (cellInPath.y - 1 >= 0)
            if (level.GetRoom(cellInPath.x, cellInPath.y - 1) == null)
                blockConnectionsFromToBottomDirection.Add(cellInPath);
        if (cellInPath.x - 1 >= 0)
            if (level.GetRoom(cellInPath.x - 1, cellInPath.y) == null)
                blockConnectionsFromToLeftDirection.Add(cellInPath);
    }

    /// <summary>
    /// Places one variation at a fitted position: items are looked up by prefab name and each room
    /// cell is mirrored and offset. Inline structures replace rooms already on the grid, while
    /// others create new rooms and then add the variation's inner and exit connections with their
    /// stored flags.
    /// </summary>
    private void SpawnStruct(LevelStructInfo structInfo, StructPosition structPosition, Level level)
    {
        LevelStructInfo.LevelStruct levelStruct = structInfo.structVariations[structPosition.variationIndex];
        foreach (RoomData roomData in levelStruct.rooms)
        {
            List<Item> items = new List<Item>();
            foreach (ItemData itemData in roomData.items)
                items.Add(PrefabManager.Instance.GetPrefab(itemData.prefabName).GetComponent<Item>());
            Cell invertedCell = levelStruct.InvertLocalCell(roomData.location, structPosition.isInvertedHorizontal, structPosition.isInvertedVertical);
            if (structInfo.isInline)
                level.ReplaceRoom(roomData.type, structPosition.location + invertedCell, items.ToArray(), false, true, true, false, false);
            else
                level.GenerateRoom(roomData.type, invertedCell + structPosition.location, items.ToArray(), true, true, false, false, false);
        }
        if (!structInfo.isInline)
        {
            foreach (ConnectionData connectionData in levelStruct.connections)
            {
                Cell invertedFrom = levelStruct.InvertLocalCell(connectionData.from, structPosition.isInvertedHorizontal, structPosition.isInvertedVertical),
                    invertedTo = levelStruct.InvertLocalCell(connectionData.to, structPosition.isInvertedHorizontal, structPosition.isInvertedVertical);
                level.GenerateConnection(structPosition.location + invertedFrom, structPosition.location + invertedTo,
                    connectionData.isBilateral, connectionData.isLocked, connectionData.isLockable, connectionData.isBlock);
            }
            foreach (ConnectionData connectionData in levelStruct.exitConnections)
            {
                Cell invertedFrom = levelStruct.InvertLocalCell(connectionData.from, structPosition.isInvertedHorizontal, structPosition.isInvertedVertical),
                    invertedTo = levelStruct.InvertLocalCell(connectionData.to, structPosition.isInvertedHorizontal, structPosition.isInvertedVertical);
                level.GenerateConnection(structPosition.location + invertedFrom, structPosition.location + invertedTo,
                    connectionData.isBilateral, connectionData.isLocked, connectionData.isLockable, connectionData.isBlock);
            }
        }
    }

    /// <summary>
    /// Joins sorted cells by L-shaped runs, each leaving out its end so the next run supplies it.
    /// The first pair is cells[0] with itself, which yields just cells[0], and the next run starts
    /// with it again. A run along a shared row or column still reaches its end, so GeneratePath
    /// meets and skips such repeats.
    /// </summary>
    private Path ConnectCells(List<Cell> cells)
    {
        Path result = new Path();
        Cell previousCell = cells[0];
        foreach (Cell cell in cells)
        {
            result.cells.AddRange(StraightCells(previousCell, cell, true));
            previousCell = cell;
        }
        result.cells.Add(cells[^1]);
        return result;
    }

    /// <summary>
    /// Walks from start to exit through random waypoints, always heading to the nearest remaining
    /// one by an L-shaped run. One waypoint is consumed per step and the exit is among them, so the
    /// loop ends at the latest when the list runs out.
    /// </summary>
    private Path RandomPath(Cell start, Cell exit, Rect bounds, Path avoidedPath = null)
    {
        Path result = new Path();

        List<Cell> pathBiasCells = new List<Cell>();
        // About one waypoint per eight cells of the bounds; a 10 by 10 area gives 12.
        int pathBiasNum = (int)((bounds.xMax - bounds.xMin) * (bounds.yMax - bounds.yMin) / 8);
        List<int> availableYCells = new List<int>();
        for (int i = (int)bounds.yMin; i < (int)bounds.yMax; i++)
            availableYCells.Add(i);
        // Waypoint rows avoid every row the avoided path touches. If fewer than two remain, the
        // full row range is added back with the start and exit rows each removed once.
        if(avoidedPath != null)
        {
            foreach (Cell cell in avoidedPath.cells)
                availableYCells.Remove(cell.y);
            if(availableYCells.Count < 2)
            {
                for (int i = (int)bounds.yMin; i < (int)bounds.yMax; i++)
                    availableYCells.Add(i);
                availableYCells.Remove(start.y);
                availableYCells.Remove(exit.y);
            }
        }
        for (int i = 0; i < pathBiasNum; i++)
            pathBiasCells.Add(new Cell(Random.Range((int)bounds.xMin, (int)bounds.xMax), availableYCells[Random.Range(0, availableYCells.Count)]));
        pathBiasCells.Add(exit);

        Cell currentPoint = start;
        while (currentPoint != exit)
        {
            // Nearest by squared distance from the current point; the chosen waypoint is then
            // removed so it is not revisited.
            pathBiasCells.Sort((Cell a, Cell b) => (a - currentPoint).SqrMagnitude.CompareTo((b - currentPoint).SqrMagnitude));
            result.cells.AddRange(StraightCells(currentPoint, pathBiasCells[0], true));
            currentPoint = pathBiasCells[0];
            pathBiasCells.Remove(currentPoint);
        }

        // Runs exclude their end cell, so the exit is appended here.
        result.cells.Add(exit);
        return result;
    }
    
    /// <summary>
    /// Produces a route that advances steadily along the axis of greater separation, with bends at
    /// distinct coordinates strictly between start and exit and random cross coordinates within
    /// bounds. The bends are sorted from start to exit and joined.
    /// </summary>
    private Path HarmonicPath(Cell start, Cell exit, Rect bounds)
    {
        // True when the vertical span is larger, so bends spread over y. Start (1,1) and exit
        // (8,3) give false and 7 / 3 + 1 = 3 bends at distinct x from 2 to 7.
        bool isStraightX = Mathf.Abs(start.x - exit.x) < Mathf.Abs(start.y - exit.y);
        List<Cell> cells = new List<Cell>();
        int cellNum = ((isStraightX ? Mathf.Abs(start.y - exit.y) : Mathf.Abs(start.x - exit.x)) / 3) + 1;
        if (isStraightX)
        {
            List<int> availableCells = new List<int>();
            // Only coordinates strictly between the ends are offered, each at most once, so a
            // short span makes fewer bends than cellNum; a span of 1 offers none.
            for (int i = start.y < exit.y ? start.y + 1 : exit.y + 1; i < (start.y > exit.y ? start.y : exit.y); i++)
                availableCells.Add(i);
            for (int i = 0; i < cellNum; i++)
            {
                if (availableCells.Count == 0)
                    break;
                int random = availableCells[Random.Range(0, availableCells.Count)];
                availableCells.Remove(random);
                cells.Add(new Cell(Random.Range((int)bounds.xMin, (int)bounds.xMax), random));
            }
        }
        else
        {
            List<int> availableCells = new List<int>();
            for (int i = start.x < exit.x ? start.x + 1 : exit.x + 1; i < (start.x > exit.x ? start.x : exit.x); i++)
                availableCells.Add(i);
            for (int i = 0; i < cellNum; i++)
            {
                if (availableCells.Count == 0)
                    break;
                int random = availableCells[Random.Range(0, availableCells.Count)];
                availableCells.Remove(random);
                cells.Add(new Cell(random, Random.Range((int)bounds.yMin, (int)bounds.yMax)));
            }
        }
        cells.Add(start);
        cells.Add(exit);
        // Sorting follows the start-to-exit direction; since bend coordinates are distinct and
        // strictly inside, start sorts first and exit last.
        if(isStraightX)
            cells.Sort((Cell a, Cell b) => (start.y <= exit.y ? 1 : -1) * a.y.CompareTo(b.y));
        else
            cells.Sort((Cell a, Cell b) => (start.x <= exit.x ? 1 : -1) * a.x.CompareTo(b.x));
        return ConnectCells(cells);
    }

    /// <summary>
    /// Returns an L-shaped route that runs first along the axis of greater separation, horizontal
    /// on ties or the other axis when invert is set, then along the remaining axis at the exit's
    /// row or column. From (0,0) to (2,3) it gives (0,0),(0,1),(0,2),(0,3),(1,3),(2,3).
    /// excludeExitCell trims only the second leg, so cells sharing a row or column still include
    /// the exit.
    /// </summary>
    private List<Cell> StraightCells(Cell start, Cell exit, bool excludeExitCell = false, bool invert = false)
    {
        bool isStraightX;
        if (invert)
            isStraightX = Mathf.Abs(start.x - exit.x) >= Mathf.Abs(start.y - exit.y);
        else
            isStraightX = Mathf.Abs(start.x - exit.x) < Mathf.Abs(start.y - exit.y);
        List<Cell> result = new List<Cell>();
        if (!isStraightX)
        {
            if (start.x < exit.x)
                for (int i = 0; start.x + i <= exit.x; i++)
                    result.Add(new Cell(start.x + i, start.y));
            else
                for (int i = 0; start.x - i >= exit.x; i++)
                    result.Add(new Cell(start.x - i, start.y));
            if (excludeExitCell)
            {
                if (start.y < exit.y)
                    for (int i = 1; start.y + i < exit.y; i++)
                        result.Add(new Cell(exit.x, start.y + i));
                else
                    for (int i = 1; start.y - i > exit.y; i++)
                        result.Add(new Cell(exit.x, start.y - i));
            }
            else
            {
                if (start.y < exit.y)
                    for (int i = 1; start.y + i <= exit.y; i++)
                        result.Add(new Cell(exit.x, start.y + i));
                else
                    for (int i = 1; start.y - i >= exit.y; i++)
                        result.Add(new Cell(exit.x, start.y - i));
            }
        }
        else
        {
            if (start.y < exit.y)
                for (int i = 0; start.y + i <= exit.y; i++)
                    result.Add(new Cell(start.x, start.y + i));
            else
                for (int i = 0; start.y - i >= exit.y; i++)
                    result.Add(new Cell(start.x, start.y - i));
            if (excludeExitCell)
            {
                if (start.x < exit.x)
                    for (int i = 1; start.x + i < exit.x; i++)
                        result.Add(new Cell(start.x + i, exit.y));
                else
                    for (int i = 1; start.x - i > exit.x; i++)
                        result.Add(new Cell(start.x - i, exit.y));
            }
            else
            {
                if (start.x < exit.x)
                    for (int i = 1; start.x + i <= exit.x; i++)
                        result.Add(new Cell(start.x + i, exit.y));
                else
                    for (int i = 1; start.x - i >= exit.x; i++)
                        result.Add(new Cell(start.x - i, exit.y));
            }
        }
        return result;
    }


    /// <summary>
    /// Ordered cell list of a route; cells may repeat, and the constructor keeps the caller's list
    /// reference, so changes through either are visible to both.
    /// </summary>
    public class Path
    {
        public List<Cell> cells = new List<Cell>();


        public Path() { }

        public Path(List<Cell> cells)
        {
            this.cells = cells;
        }

        public bool HasCell(Cell comparedCell)
        {
            foreach (Cell cell in cells)
                if (cell == comparedCell)
                    return true;
            return false;
        }

        /// <summary>
        /// True when any cell, optionally skipping the first and last, already holds a room. Take
        /// with a negative count yields nothing, so a one-cell path with both ends excluded never
        /// intersects.
        /// </summary>
        public bool IsIntersecting(Level level, bool excludeStart = true, bool excludeFinish = true)
        {
            if (excludeStart & excludeFinish)
            {
                foreach (Cell cell in cells.Skip(1).Take(cells.Count - 2))
                    if (level.GetRoom(cell) != null)
                        return true;
            }
            else if (excludeStart)
            {
                foreach (Cell cell in cells.Skip(1))
                    if (level.GetRoom(cell) != null)
                        return true;
            }
            else if (excludeFinish)
            {
                foreach (Cell cell in cells.Take(cells.Count - 1))
                    if (level.GetRoom(cell) != null)
                        return true;
            }
            else
            {
                foreach (Cell cell in cells)
                    if (level.GetRoom(cell) != null)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Same check against another path's cells, comparing every pair, so its cost grows with
        /// the product of both lengths.
        /// </summary>
        public bool IsIntersecting(Path path, bool excludeStart = true, bool excludeFinish = true)
        {
            if (excludeStart & excludeFinish)
            {
                foreach (Cell cell in cells.Skip(1).Take(cells.Count - 2))
                    foreach (Cell pathCell in path.cells)
                        if (pathCell == cell)
                            return true;
            }
            else if (excludeStart)
            {
                foreach (Cell cell in cells.Skip(1))
                    foreach (Cell pathCell in path.cells)
                        if (pathCell == cell)
                            return true;
            }
            else if (excludeFinish)
            {
                foreach (Cell cell in cells.Take(cells.Count - 1))
                    foreach (Cell pathCell in path.cells)
                        if (pathCell == cell)
                            return true;
            }
            else
            {
                foreach (Cell cell in cells)
                    foreach (Cell pathCell in path.cells)
                        if (pathCell == cell)
                            return true;
            }
            return false;
        }
    }
}
