/*
 * Serializable string-to-float map kept as a list of StrFloat pairs searched linearly. The +
 * operator merges two maps by summing values per key, and / scales every value.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StrFloatDictionary
{
    public List<StrFloat> values = new List<StrFloat>();
    
    public static StrFloatDictionary operator+(StrFloatDictionary a, StrFloatDictionary b)
    {
        StrFloatDictionary result = new StrFloatDictionary();

        // Example: {atk:2} + {atk:3, def:1} gives {atk:5, def:1}, with keys in first-seen order.
        foreach (StrFloat stat in a.values)
            result.AddToKey(stat.key, stat.value);

        foreach (StrFloat stat in b.values)
            result.AddToKey(stat.key, stat.value);

        return result;
    }

    public static StrFloatDictionary operator/(StrFloatDictionary a, float b)
    {
        StrFloatDictionary result = new StrFloatDictionary();

        // Dividing by zero yields infinity or NaN values rather than an exception.
        foreach (StrFloat stat in a.values)
            result.AddToKey(stat.key, stat.value / b);

        return result;
    }

    public bool KeyExists(string key)
    {
        foreach (StrFloat s in values)
            if (s.key == key)
                return true;
        
        return false;
    }
    
    public float GetValue(string key)
    {
        foreach (StrFloat s in values)
            if (s.key == key)
                return s.value;
        
        // A missing key reads as 0, the same as a stored 0; use KeyExists to tell them apart.
        return 0f;
    }
    
    public void AddToKey(string key, float value)
    {
        foreach (StrFloat s in values)
            if (s.key == key)
            {
                // StrFloat is a class, so this changes the stored entry in place.
                s.value += value;
                return;
            }
        
        values.Add(new StrFloat(key, value));
    }
    
    public void SetValue(string key, float value)
    {
        // Unlike AddToKey, a missing key is not added, so the call then does nothing.
        foreach (StrFloat s in values)
            if (s.key == key)
            {
                s.value = value;
            }
    }
}

[Serializable]
public class StrFloat
{
    public string key;
    public float value;
    
    public StrFloat(string key, float value)
    {
        this.key = key;
        this.value = value;
    }
}
