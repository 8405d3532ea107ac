/*
 * Static helpers and extension methods: they convert between Direction, Cell and Vector2 offsets,
 * pick random room types either uniformly or by weight, resize pools of scene objects, read and
 * write PlayerPrefs with defaults, and format plain and localized strings. The class has no
 * fields, so the methods share no state of their own and can be called in any order. The only
 * state they touch belongs to Unity: PlayerPrefs, the global random generator and scene objects.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using I2.Loc;

public static class Utility
{
    /// <summary>
    /// The larger axis decides: x picks Right or Left and y picks Up or Down. On a tie y wins, so
    /// (2,2) gives Up and (0,0) gives Down.
    /// </summary>
    public static Direction ToDirection(this Cell target)
    {
        if (Mathf.Abs(target.x) > Mathf.Abs(target.y))
        {
            if (target.x > 0)
                return Direction.Right;
            return Direction.Left;
        }
        if (target.y > 0)
            return Direction.Up;
        return Direction.Down;
    }

    /// <summary>
    /// Returns the unit vector for each of the four directions, with y pointing up. Any other
    /// Direction value falls through to zero.
    /// </summary>
    public static Vector2 DirectionToVector(Direction direction)
    {
        if (direction == Direction.Down)
            return new Vector2(0f, -1f);
        if (direction == Direction.Up)
            return new Vector2(0f, 1f);
        if (direction == Direction.Left)
            return new Vector2(-1f, 0f);
        if (direction == Direction.Right)
            return new Vector2(1f, 0f);
        return Vector2.zero;
    }

    /// <summary>
    /// Uses the same mapping as DirectionToVector but returns an integer Cell, so Right gives (1,0)
    /// and an unlisted value gives (0,0).
    /// </summary>
    public static Cell DirectionToCell(Direction direction)
    {
        if (direction == Direction.Down)
            return new Cell(0, -1);
        if (direction == Direction.Up)
            return new Cell(0, 1);
        if (direction == Direction.Left)
            return new Cell(-1, 0);
        if (direction == Direction.Right)
            return new Cell(1, 0);
        return new Cell(0, 0);
    }

    public static bool IsDirectionVertical(this Direction direction)
    {
        if (direction == Direction.Down || direction == Direction.Up)
            return true;
        return false;
    }

    /// <summary>
    /// Right and any value not listed above both fall through to Left.
    /// </summary>
    public static Direction InvertDirection(Direction direction)
    {
        if (direction == Direction.Down)
            return Direction.Up;
        if (direction == Direction.Up)
            return Direction.Down;
        if (direction == Direction.Left)
            return Direction.Right;
        return Direction.Left;
    }

    /// <summary>
    /// Draws uniformly from every RoomType value not in exceptionRooms, and Unknown is always
    /// excluded. At least one other value must remain allowed, because an empty candidate list
    /// leaves no valid index.
    /// </summary>
    public static RoomType RandomRoom(List<RoomType> exceptionRooms = null)
    {
        List<RoomType> allRooms = new List<RoomType>();
        // A copy, so Unknown is not added to the caller's own list.
        exceptionRooms = exceptionRooms == null ? new List<RoomType>() : new List<RoomType>(exceptionRooms);
        exceptionRooms.Add(RoomType.Unknown);
        foreach (RoomType roomType in System.Enum.GetValues(typeof(RoomType)))
        {
            if (!exceptionRooms.Contains(roomType))
                allRooms.Add(roomType);
        }

        // The integer overload of Random.Range excludes its upper bound, so each index from 0 to
        // Count-1 is equally likely.
        return allRooms[Random.Range(0, allRooms.Count)];
    }

    /// <summary>
    /// Makes a weighted pick. Each allowed entry's probability, truncated to int, is its share of
    /// the total. If no entry is allowed, both loops skip everything and the method returns
    /// Unknown.
    /// </summary>
    public static RoomType RandomRoom(List<RoomProbability> roomProbabilities, List<RoomType> exceptionRooms = null)
    {
        int totalSum = 0;
        foreach (RoomProbability roomProbability in roomProbabilities)
        {
            if (exceptionRooms == null || !exceptionRooms.Contains(roomProbability.roomType))
                totalSum += (int)roomProbability.probability;
        }

        // The upper bound is exclusive, so random lies in 0..totalSum-1.
        int random = Random.Range(0, totalSum);
        foreach (RoomProbability roomProbability in roomProbabilities)
        {
            if (exceptionRooms == null || !exceptionRooms.Contains(roomProbability.roomType))
            {
                // Example: weights A=3 and B=5 give a total of 8. Values 0-2 return A. Values 3-7
                // fail for A, drop by 3 to 0-4, and then fall under B's 5.
                if (random < roomProbability.probability)
                    return roomProbability.roomType;
                random -= (int)roomProbability.probability;
            }
        }

        return RoomType.Unknown;
    }

    /// <summary>
    /// Sorts a copy so the caller's list keeps its order. With an even count it averages the two
    /// middle values using integer division, so {1,2,3,4} gives (3+2)/2 = 2. The list needs at
    /// least one value.
    /// </summary>
    public static int MedianValue(List<int> values)
    {
        List<int> sortedValues = new List<int>(values);
        sortedValues.Sort();
        int count = sortedValues.Count;

        if (count % 2 == 0)
            return (sortedValues[count / 2] + sortedValues[count / 2 - 1]) / 2;
        return sortedValues[count / 2];
    }

    /// <summary>
    /// Assigns the layer to this transform, then recurses depth-first into every descendant, so the
    /// whole hierarchy ends up on the named layer.
    /// </summary>
    public static void ChangeLayersRecursively(this Transform trans, string name)
    {
        trans.gameObject.layer = LayerMask.NameToLayer(name);
        foreach (Transform child in trans)
        {
            child.ChangeLayersRecursively(name);
        }
    }

    /// <summary>
    /// Resizes a pool so exactly newLength items are active. First it reactivates every item, then
    /// it instantiates prefab copies for any shortfall, then it deactivates the surplus. The pool
    /// never shrinks. Example: with 5 items and newLength 3, nothing is created and items 3 and 4
    /// are hidden. With 2 items and newLength 4, two copies are added. The prefab must carry a T
    /// component.
    /// </summary>
    public static void NormalizeItemsPool<T>(ref List<T> pool, GameObject prefab, Transform parent, int newLength) where T : MonoBehaviour
    {
        foreach (T item in pool)
        {
            item.gameObject.SetActive(true);
        }

        int currentPoolSize = pool.Count;
        for (int i = 0; i < newLength - currentPoolSize; i++)
        {
            T item = Object.Instantiate(prefab).GetComponent<T>();
            item.transform.SetParent(parent, false);
            pool.Add(item);
        }

        currentPoolSize = pool.Count;
        // Deactivates indices newLength through Count-1; when the pool has just grown, this loop
        // does not run.
        for (int i = 0; i < currentPoolSize - newLength; i++)
        {
            pool[i + newLength].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same resizing as the prefab overload, but each new item is a bare GameObject with a
    /// SpriteRenderer. T must therefore be a component such an object carries, for example
    /// SpriteRenderer or Transform.
    /// </summary>
    public static void NormalizeItemsPool<T>(ref List<T> pool, Transform parent, int newLength) where T : Component
    {
        foreach (T item in pool)
        {
            item.gameObject.SetActive(true);
        }

        int currentPoolSize = pool.Count;
        for (int i = 0; i < newLength - currentPoolSize; i++)
        {
            GameObject rendererObject = new GameObject();
            rendererObject.AddComponent<SpriteRenderer>();
            T item = rendererObject.GetComponent<T>();
            item.transform.SetParent(parent, false);
            pool.Add(item);
        }

        currentPoolSize = pool.Count;
        for (int i = 0; i < currentPoolSize - newLength; i++)
        {
            pool[i + newLength].gameObject.SetActive(false);
        }
    }

    #region Playerprefs
    public static string GetStringPlayerPrefs(string key, string defaultValue = "")
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }
        else
        {
            return PlayerPrefs.GetString(key);
        }
    }

    public static void SetStringPlayerPrefs(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static int GetIntPlayerPrefs(string key, int defaultValue = 0)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }
        else
        {
            return PlayerPrefs.GetInt(key);
        }
    }

    public static void SetIntPlayerPrefs(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    /// <summary>
    /// The bool is stored as an int. Any positive value reads as true, and zero or a negative value
    /// reads as false.
    /// </summary>
    public static bool GetBoolPlayerPrefs(string key, bool defaultValueTrue = false)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return (defaultValueTrue) ? true : false;
        }
        else
        {
            return (PlayerPrefs.GetInt(key) > 0) ? true : false;
        }
    }

    public static void SetBoolPlayerPrefs(string key, bool value)
    {
        PlayerPrefs.SetInt(key, (value) ? 1 : 0);
    }
    #endregion

    /// <summary>
    /// Replaces each character except ' ' with '?', so "ab c" becomes "?? ?". Tabs and other
    /// whitespace also become '?'. A null or empty input is returned unchanged.
    /// </summary>
    public static string ToQuestions(this string inputString)
    {
        if (string.IsNullOrEmpty(inputString))
            return inputString;

        string returnString = "";
        for (int i = 0; i < inputString.Length; i++)
        {
            if (inputString[i] != ' ')
                returnString += "?";
            else
                returnString += " ";
        }

        return returnString;
    }

    /// <summary>
    /// A missing or empty translation writes the key wrapped in percent signs into the field.
    /// Arguments are taken strictly in order, so arg2 is ignored when arg1 is null and arg3 is
    /// ignored when arg2 is null.
    /// </summary>
    public static void SetText(this Text textField, string key, string arg1 = null, string arg2 = null, string arg3 = null)
    {
        string text = LocalizationManager.GetTranslation(key);
        if (text == null || text == "")
        {
            textField.text = "%" + key + "%";
            return;
        }

        if (arg1 != null)
        {
            if (arg2 == null)
                text = string.Format(text, arg1);
            else if (arg3 == null)
                text = string.Format(text, arg1, arg2);
            else
                text = string.Format(text, arg1, arg2, arg3);
        }

        textField.text = text;
    }

    /// <summary>
    /// Keeps at most the first maxLength characters. A null or empty input is returned unchanged.
    /// </summary>
    public static string Truncate(this string value, int maxLength)
    {
        if (string.IsNullOrEmpty(value))
            return value;
        return value.Length <= maxLength ? value : value.Substring(0, maxLength);
    }

    /// <summary>
    /// Returns the index of the element with the smallest absolute difference. Because the
    /// comparison is strict, ties keep the earlier index: {1,4,6} with toNumber 5 gives distances
    /// 4,1,1 and returns 1. An empty list returns 0.
    /// </summary>
    public static int FindClosestNumberIndexInList(this List<float> list, float toNumber)
    {
        float distance = float.MaxValue;
        int closestIndex = 0;
        int i = 0;
        foreach (float number in list)
        {
            float currentDistance = Mathf.Abs(number - toNumber);
            if (currentDistance < distance)
            {
                distance = currentDistance;
                closestIndex = i;
            }
            i++;
        }

        return closestIndex;
    }

    /// <summary>
    /// Indexes with the result of FindClosestNumberIndexInList, so the list must not be empty.
    /// </summary>
    public static float FindClosestNumberInList(this List<float> list, float toNumber)
    {
        return list[list.FindClosestNumberIndexInList(toNumber)];
    }
}
