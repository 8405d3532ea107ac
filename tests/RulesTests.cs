/*
 * Checks three rules with xUnit: a weighted random room draw that skips excluded types, a records
 * list that keeps the best five scores and deletes the figures of runs it drops, and level
 * properties that resolve per-level overrides. Each test sets up its own state, and the records
 * test starts from a fresh data path.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

// Rules of the first commit's own files that the jobs rest on.
public class RulesTests
{
    [Fact]
    public void RandomRoomFollowsTheOddsAndNeverDrawsAnExcludedRoom()
    {
        // A fixed seed makes the 4000 draws repeatable, so the range check below gives the same
        // result on every run.
        UnityEngine.Random.InitState(7);
        var odds = new List<RoomProbability> {
            new RoomProbability(RoomType.Empty, 75), new RoomProbability(RoomType.Shop, 25), new RoomProbability(RoomType.Cave, 50) };
        // With Cave excluded, only the weights 75 and 25 remain, so Empty is expected in about
        // 4000 × 75/100 = 3000 draws; the range allows 200 either way.
        var counts = Enumerable.Range(0, 4000).Select(_ => Utility.RandomRoom(odds, new List<RoomType> { RoomType.Cave }))
            .GroupBy(t => t).ToDictionary(g => g.Key, g => g.Count());
        Assert.False(counts.ContainsKey(RoomType.Cave));
        Assert.InRange(counts[RoomType.Empty], 2800, 3200);
        // When every listed type is excluded there is nothing left to draw, and Unknown is the
        // result.
        Assert.Equal(RoomType.Unknown, Utility.RandomRoom(odds, new List<RoomType> { RoomType.Empty, RoomType.Shop, RoomType.Cave }));
    }

    [Fact]
    public void RecordsKeepTheFiveBestScoresHighestFirstAndDropTheRestFromDisk()
    {
        // A fresh path keeps records saved by earlier tests out of the list.
        Isolation.FreshDataPath();
        var records = new RecordsData(Difficulty.Regular);
        var entries = new List<EventsDataContainer>();
        foreach (int score in new[] { 40, 90, 10, 70, 100, 55 })
        {
            var entry = new EventsDataContainer(new EventsData { finalScore = score, difficulty = Difficulty.Regular }, new PlayerData());
            entries.Add(entry);
            records.Add(entry);
        }
        // Six scores go in and 10 is the lowest, so it is the one left out; the rest are held
        // highest first.
        Assert.Equal(new[] { 100, 90, 70, 55, 40 }, records.data.Select(d => d.score));
        Assert.Null(entries[2].Data);                       // the dropped run's figures are deleted
        Assert.Equal(90, entries[1].Data.finalScore);
        // Reading back from disk gives the same five, so Add also writes the records.
        Assert.Equal(new[] { 100, 90, 70, 55, 40 }, SaveLoad.LoadRecords(Difficulty.Regular).data.Select(d => d.score));
    }

    [Fact]
    public void LevelPropertiesTakeTheFirstOverrideNamingTheLevelElseTheDefault()
    {
        var inflation = Newtonsoft.Json.JsonConvert.DeserializeObject<FloatLevelProperties>(
            "{'defaultValue':1,'overrideProperties':[{'levelNums':[3,4],'value':1.5},{'levelNums':[4],'value':2}]}",
            new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver { IgnoreSerializableAttribute = false } });
        // Level 1 appears in no override and gets the default 1. Level 4 appears in both
        // overrides, and the first one wins, giving 1.5 rather than 2.
        Assert.Equal(1f, inflation.GetProperty(1));
        Assert.Equal(1.5f, inflation.GetProperty(4));
    }
}
