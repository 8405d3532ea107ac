/*
 * Keeps the best record entries for one difficulty: Add appends an entry, reorders best-first,
 * trims to five while deleting dropped entries' data, then saves.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RecordsData
{
    public Difficulty difficulty;
    public List<EventsDataContainer> data = new List<EventsDataContainer>();
    public const int MAX_RECORDS_SIZE = 5;

    private RecordsData() { }
    public RecordsData(Difficulty difficulty)
    {
        this.difficulty = difficulty;
    }

    void Sort()
    {
        data.Sort();
        // Reversing the ascending sort gives descending order, so trimming from index five drops
        // the lowest entries.
        data.Reverse();
        if(data.Count > MAX_RECORDS_SIZE)
        {
            for(int i = MAX_RECORDS_SIZE; i < data.Count; i++)
            {
                // Runs before RemoveRange, while the dropped entries are still in the list.
                data[i].DeleteData();
            }
            data.RemoveRange(MAX_RECORDS_SIZE, data.Count - MAX_RECORDS_SIZE);
        }
    }

    public void Add(EventsDataContainer dataEntry)
    {
        data.Add(dataEntry);
        Sort();
        SaveLoad.Save(this);
    }

    public void RemoveData(EventsDataContainer data)
    {
        this.data.Remove(data);
    }
}
