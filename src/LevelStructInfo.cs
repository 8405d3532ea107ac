/*
 * Describes a placeable room structure asset with several layout variations, and finds where each
 * variation can be stamped onto a generated level. TryFit aligns every variation to a given cell
 * in up to four orientations: as is, mirrored horizontally, mirrored vertically, or both, with the
 * mirrored ones tried only when the variation allows them. It returns each orientation that passes
 * IsLocationValid. Inline structures overlay existing default rooms and must match their
 * connections. Other structures (encounters) must land on empty cells, and each of their exit
 * connections must reach an existing room.
 */
using System.Collections.Generic;
using UnityEngine;


public struct StructPosition
{
    public int variationIndex;
    public Cell location;
    public bool isInvertedVertical;
    public bool isInvertedHorizontal;

    /// <summary>
    /// Parameters come horizontal first, then vertical, which is the reverse of the field order;
    /// TryFit passes them in that horizontal, vertical order.
    /// </summary>
    public StructPosition(int variationIndex, Cell location, bool isInvertedHorizontal, bool isInvertedVertical)
    {
        this.variationIndex = variationIndex;
        this.location = location;
        this.isInvertedVertical = isInvertedVertical;
        this.isInvertedHorizontal = isInvertedHorizontal;
    }
}


[CreateAssetMenu(menuName = "Structure data")]
public class LevelStructInfo: ScriptableObject
{
    public bool isInline; // if not inline - is an encounter
    public bool allowInlineStructsOnTop;
    public bool allowAlignStructsOnTop;
    public LevelStruct[] structVariations;


    /// <summary>
    /// Placement fails if any struct room, or any encounter exit cell, is in excludedCells. The
    /// result is empty when nothing fits, and it may hold several orientations of the same
    /// variation.
    /// </summary>
    public List<StructPosition> TryFit(Cell alignTo, Level level, List<Cell> excludedCells)
    {
        List<StructPosition> positions = new List<StructPosition>();
       
        for (int i = 0; i < structVariations.Length; i++)
        {
            // try noMirror variation
            Cell coordinate = structVariations[i].GetWorldCoordinate(alignTo, isInline, false, false);
            if (structVariations[i].IsLocationValid(coordinate, level, excludedCells, isInline, false, false))
            {
                positions.Add(new StructPosition(i, coordinate, false, false));
            }
            
            // try horizontal flip
            if (structVariations[i].isMirroredHorizontal)
            {
                coordinate = structVariations[i].GetWorldCoordinate(alignTo, isInline, true, false);
                if (structVariations[i].IsLocationValid(coordinate, level, excludedCells, isInline, true, false))
                {
                    positions.Add(new StructPosition(i, coordinate, true, false));
                }
            }
            
            // try vertical flip
            if (structVariations[i].isMirroredVertical)
            {
                coordinate = structVariations[i].GetWorldCoordinate(alignTo, isInline, false, true);
                if (structVariations[i].IsLocationValid(coordinate, level, excludedCells, isInline, false, true))
                {
                    positions.Add(new StructPosition(i, coordinate, false, true));
                }
            }
            
            // try horizontal&vertical flip
            if (structVariations[i].isMirroredVertical && structVariations[i].isMirroredHorizontal)
            {
                coordinate = structVariations[i].GetWorldCoordinate(alignTo, isInline, true, true);
                if (structVariations[i].IsLocationValid(coordinate, level, excludedCells, isInline, true, true))
                {
                    positions.Add(new StructPosition(i, coordinate, true, true));
                }
            }
        }
        return positions;
    }

    [System.Serializable]
    public class LevelStruct
    {
        public RoomData[] rooms;
        public ConnectionData[] connections;
        public ConnectionData[] exitConnections; // for encounter struct - represent exit connections
        public bool isMirroredHorizontal;
        public bool isMirroredVertical;

        /// <summary>
        /// Bounding size in local cells, computed lazily from the room locations on the first read
        /// and then cached.
        /// </summary>
        Vector2 size = Vector2.zero;

        public Vector2 Size
        {
            get
            {
                // Zero marks "not computed", so a struct with no rooms recomputes on every read
                // and stays zero. Example: rooms at (0,0) and (2,1) give a size of (3,2).
                if (size == Vector2.zero)
                {
                    foreach (var room in rooms)
                    {
                        size.x = Mathf.Max(size.x, room.location.x + 1);
                        size.y = Mathf.Max(size.y, room.location.y + 1);
                    }
                }
                return size;
            }
        }

        public Cell GetWorldCoordinate(Cell alignTo, bool isInline, bool invertHorizontal, bool invertVertical)
        {
            if (isInline)
            {
                // Inline structs put their first room, after mirroring, on alignTo. The returned
                // value is the world cell of local (0,0).
                return alignTo-InvertLocalCell(rooms[0].location, invertHorizontal, invertVertical);
            }
            // For encounters, the anchor is whichever end of the first exit connection lies
            // outside the struct's bounds. The returned origin puts that outside cell on alignTo.
            Cell localBorder = exitConnections[0].to.x<0 || exitConnections[0].to.y<0 || exitConnections[0].to.x>=Size.x ||
                               exitConnections[0].to.y >= Size.y
                ? exitConnections[0].to
                : exitConnections[0].from;
            return alignTo - InvertLocalCell(localBorder, invertHorizontal, invertVertical);
        }
 
        public Cell InvertLocalCell(Cell cell, bool invertHorizontal, bool invertVertical)
        {
            // Mirrors within the bounding box. With Size.x 3, x 0 maps to 2 and x 2 maps to 0; a
            // cell with no inversion is returned unchanged.
            return new Cell(invertHorizontal ? -cell.x + (int)Size.x - 1 : cell.x,
                invertVertical ? -cell.y + (int)Size.y - 1 : cell.y);
        }

        public bool IsLocationValid(Cell location, Level level, List<Cell> excludedCells, bool isInline,
            bool invertHorizontal, bool invertVertical)
        {
            foreach (var room in rooms)
            {
                Cell roomCell = location + InvertLocalCell(room.location, invertHorizontal, invertVertical);
                if (excludedCells.Contains(roomCell))
                {
                    return false;
                }
                // The level description's dimensions serve as the grid bounds.
                if (roomCell.x < 0 || roomCell.y < 0 || roomCell.x >= level.Description.dimensionX ||
                    roomCell.y >= level.Description.dimensionY)
                {
                    return false;
                }
                // Encounters need empty cells. Inline structs need an existing room of type
                // Default under every struct room.
                if ((!isInline && level.GetRoom(roomCell) != null) ||
                     (isInline && (level.GetRoom(roomCell) == null || level.GetRoom(roomCell).Type != RoomType.Default)))
                {
                    return false;
                }
            }

            // For inline structs, each template connection must already exist in the level with
            // the same direction. A one-way connection needs from→to present and to→from absent; a
            // bilateral one needs both.
            if (isInline)
            {
                foreach (var connection in connections)
                {   
                    Room from = level.GetRoom(location + InvertLocalCell(connection.from,invertHorizontal,invertVertical));
                    Room to = level.GetRoom(location + InvertLocalCell(connection.to,invertHorizontal,invertVertical));
                    if (!connection.isBilateral)
                    {
                        if (!from.IsConnected(to) || to.IsConnected(from))
                        {
                            return false;
                        }
                        
                    }

                    if (connection.isBilateral)
                    {
                        if (!from.IsConnected(to) || !to.IsConnected(from))
                        {
                            return false;
                        }
                    }
                }
            }

            else
            {
                foreach (var connection in exitConnections)
                {
                    // Uses the same outside-cell choice as GetWorldCoordinate, applied to each
                    // exit connection in turn.
                    Cell exitInlineCell = connection.to.x<0 || connection.to.y<0 || connection.to.x>=Size.x ||
                                          connection.to.y >= Size.y
                        ? connection.to
                        : connection.from;
                    exitInlineCell = InvertLocalCell(exitInlineCell, invertHorizontal,invertVertical)+location;
                    // Each exit's outside cell must hold a room and must not be excluded, so the
                    // encounter attaches to the existing map.
                    if (excludedCells.Contains(exitInlineCell) || level.GetRoom(exitInlineCell)== null) 
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
