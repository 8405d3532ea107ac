using UnityEngine;


[System.Serializable]
public class CardData : IData
{
    public string id;
    /// <summary>
    /// Current durability, kept as a float.
    /// </summary>
    public float durability; // For equipment
    public int quantity; // For shop
}
