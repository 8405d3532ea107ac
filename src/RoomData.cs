/*
 * Saved room state: grid cell, type, items, optional occupant, visibility and sprite variant.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class RoomData : IData
{
    public Cell location;
    public bool isRevealedWithCard;
    public RoomType type;
    public List<ItemData> items = new List<ItemData>();
    public CharacterData character;

    // events
    public bool isVisible;
    
    // sprites
    public bool isInverted;
    public int spriteNum;
}
