/*
 * Status effect asset: id, icon, duration range, where it applies and decays, and per-stat
 * modifiers.
 */
using UnityEngine;


[CreateAssetMenu(menuName = "Character status")]
public class StatusInfo : ScriptableObject
{
    public string id;
    public StatusType type;
    public Sprite pic;
    public Color picColor;
	public bool isPermanent;
	public int minDuration;
	public int maxDuration;
    public bool forLevel;
    public bool forBattle;
    public bool decayInLevel; // Decay outside of battle
    public bool decayInBattle;
    public float battlePerformDelay; // For performing effect not as soon as status appears ;)
    public StatModifier[] statModifiers;

    public StatModifier GetStatModifier(StatType statType)
    {
        // Returns the first modifier whose stat matches, or null if none does.
        foreach (StatModifier m in statModifiers)
        {
            if (m.statType == statType)
            {
                return m;
            }
        }
        return null;
    }

    public string NameLanguageKey
    {
        // Localization key built from the upper-cased id; for example, "poison" becomes
        // STATUS_NAME_POISON.
        get { return "STATUS_NAME_" + id.ToUpper(); }
    }
}
