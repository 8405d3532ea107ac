/*
 * Sprite sets looked up by a string id, with a default set. The first override whose id equals the
 * key wins; otherwise the default is used.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StringObject
{
    public string id;
    public Sprite[] value;

    public bool HasID(string id)
    {
        return this.id == id;
    }
}

[System.Serializable]
public class StringSprites
{
    [SerializeField]
    private Sprite[] defaultValue;

    [SerializeField]
    private List<StringObject> overrideProperties;

    public Sprite[] GetSprites(string id)
    {
        foreach (StringObject overrideProperty in overrideProperties)
        {
            if (overrideProperty.HasID(id) == true)
            {
                // The whole array of the first matching override is returned, even when it is
                // empty.
                return overrideProperty.value;
            }
        }
        return defaultValue;
    }

    public Sprite GetSprite(string id, int spriteIndex = 0)
    {
        foreach (StringObject overrideProperty in overrideProperties)
        {
            if (overrideProperty.HasID(id) == true)
            {
                // When an override matches but has too few sprites, the result is null and the
                // default is not tried: an override with 1 sprite asked for index 2 gives null
                // even if the default has 3.
                if (overrideProperty.value.Length > spriteIndex)
                {
                    return overrideProperty.value[spriteIndex];
                }
                else
                {
                    return null;
                }
            }
        }
        // With no matching override, an index past the end of the default set gives null instead
        // of throwing.
        if (defaultValue.Length > spriteIndex)
        {
            return defaultValue[spriteIndex];
        }
        else
        {
            return null;
        }
    }
}
