/*
 * Serializable snapshot of a character, shared by player, enemy and shopkeeper saves: prefab name,
 * room position and facing, combat stats and statuses.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class CharacterData : IData
{
    public string prefabName;
    public Cell currentRoomLocation;
    public Cell previousRoomLocation;
    public Direction roomOrientation;

    public float health;
    public float maxHealth;

    public float damage;
    public float evasion;
    public float accuracy;
    public float critMultiplier;
    public float critChance;
    public float defence;

    public List<StatusData> statuses = new List<StatusData>();
}
