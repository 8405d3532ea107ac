/*
 * Holds the serialized generation settings for one level and turns them into an estimated
 * LevelStat. UpdateLevelStats builds MAX_STORED_ROOM_QUANTITIES test levels from these settings
 * and stores the median room count. CalculateStats splits that median across room types using the
 * configured percentages. It then weights room, item and enemy prefab data by those expected
 * counts. CalculateStats reads medianRoomQuantity, so UpdateLevelStats should run first; otherwise
 * the median keeps its serialized value. ValidateStats guards CalculateStats by rejecting
 * probability lists that do not add up to 100.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelDescription
{
    /// <summary>
    /// Per-struct spawn settings: a probability, a quantity range, and flags for which kinds of
    /// path the struct may appear on. This class never reads these fields.
    /// </summary>
    [Serializable]
    public class LevelStructProbability
    {
        public int probability;
        public int minQuantity = 0;
        public int maxQuantity = 0;
        public LevelStructInfo levelStructInfo = null;
        public bool isOnMainPath = false;
        public bool isOnAdditionalPath = false;
        public bool isOnShortPaths = false;
        public bool isOnGeneratedStructs = false;
    }

    /// <summary>
    /// This constant serves two roles. It is the number of test levels built in UpdateLevelStats,
    /// and it is the "100 percent" used when computing experienceFromRevealedRooms.
    /// </summary>
    public const int MAX_STORED_ROOM_QUANTITIES = 100;
    public const int MIN_STORED_ROOM_QUANTITIES = 20;

    /// <summary>
    /// Generated here means the StartRoomType getter picks a random type every time it is read.
    /// </summary>
    [SerializeField]
    RoomType startRoomType;
    [SerializeField]
    RoomType exitRoomType;
    public List<RoomProbability> baseRoomProbabilities;
    public int dimensionX;
    public int dimensionY;
    public bool additionalMainPath;
    public int additionalPathsNum = 0;
    public int shortPathsNum = 0;
    public int blockConnectionsNum = 0;
    public int generatedRoomsPercentage;
    public bool overloadRoomProbabilities= false;
    public List<RoomProbability> pregeneratedRoomProbabilities;
    public LevelStructProbability[] structProbabilities;
    public bool spawnCavesInBigLevels = false;

    public RoomType StartRoomType
    {
        // A fixed type is returned as is. A Generated type is drawn from baseRoomProbabilities
        // with Chapel, Prison, Library and Shop excluded, so two reads can return different types.
        get {
            if (startRoomType != RoomType.Generated)
                return startRoomType;
            List<RoomProbability> probabilities = baseRoomProbabilities;
            List<RoomType> exceptions = new List<RoomType>();
            exceptions.Add(RoomType.Chapel);
            exceptions.Add(RoomType.Prison);
            exceptions.Add(RoomType.Library);
            exceptions.Add(RoomType.Shop);
            return Utility.RandomRoom(probabilities, exceptions);
        }
    }

    public RoomType ExitRoomType
    {
        get
        {
            if (exitRoomType != RoomType.Generated)
                return exitRoomType;
            List<RoomProbability> probabilities = baseRoomProbabilities;
            List<RoomType> exceptions = new List<RoomType>();
            exceptions.Add(RoomType.Chapel);
            exceptions.Add(RoomType.Prison);
            exceptions.Add(RoomType.Library);
            exceptions.Add(RoomType.Shop);
            return Utility.RandomRoom(probabilities, exceptions);
        }
    }

    /// <summary>
    /// The probabilities are summed as floats and compared exactly to 100. For example, 40+35+25
    /// passes, while 40+35+20 logs an error and fails. The pregenerated list is only checked when
    /// overloadRoomProbabilities is set.
    /// </summary>
    public bool ValidateStats(int levelNum)
    {
        float roomProbabilitiesSum = 0;
        foreach (RoomProbability rp in baseRoomProbabilities)
        {
            roomProbabilitiesSum += rp.probability;
        }
        if (roomProbabilitiesSum != 100)
        {
            Debug.LogError("Base room probabilities: " + roomProbabilitiesSum + " != 100 on level " + levelNum);
            return false;
        }
        roomProbabilitiesSum = 0;
        if (overloadRoomProbabilities)
        {
            foreach (RoomProbability rp in pregeneratedRoomProbabilities)
            {
                roomProbabilitiesSum += rp.probability;
            }
            if (roomProbabilitiesSum != 100)
            {
                Debug.LogError("Pregenerated room probabilities: " + roomProbabilitiesSum + " != 100 on level " + levelNum);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns null when validation fails. All estimates are expected counts, so they are
    /// fractional: each room type carries a float quantity rather than a whole number of rooms.
    /// </summary>
    public LevelStat CalculateStats(int levelNum, AttackerStat playerStat)
    {
        if (!ValidateStats(levelNum))
            return null;

        LevelStat result = new LevelStat();

        result.playerStat = playerStat;

        result.levelSize = medianRoomQuantity;

        Dictionary<RoomType, float> roomTypeQuantities = new Dictionary<RoomType, float>();

        // Start and exit always count as one room each, even when both have the same type. That is
        // why medianRoomQuantity - 2 is used for the rest. A Generated type counts as a picked one.
        RoomType exitType = ExitRoomType;
        roomTypeQuantities.Add(StartRoomType, 1);
        if (roomTypeQuantities.ContainsKey(exitType))
            roomTypeQuantities[exitType]++;
        else
            roomTypeQuantities.Add(exitType, 1);
        int remainingRoomNum = medianRoomQuantity - 2;

        // This uses the full remaining count, before any pregenerated rooms are subtracted.
        // Example: medianRoomQuantity 22 leaves 20 rooms; with generatedRoomsPercentage 30, the
        // result is 20 × 0.7 × 5 = 70.
        result.experienceFromRevealedRooms = remainingRoomNum * ((MAX_STORED_ROOM_QUANTITIES - generatedRoomsPercentage) / 100f) * 5;

        if (overloadRoomProbabilities)
        {
            // The count is truncated. Continuing the example, 20 × 0.3 gives 6 pregenerated rooms,
            // and a probability of 50 assigns 3.0 of them to its type. The base probabilities then
            // split the remaining 14. Without the overload flag, all 20 rooms go to the base
            // probabilities.
            int generatedRoomsNum = (int)(remainingRoomNum * (generatedRoomsPercentage / 100f));
            foreach (RoomProbability prob in pregeneratedRoomProbabilities)
            {
                float roomNum = generatedRoomsNum * (prob.probability / 100f);
                if (roomTypeQuantities.ContainsKey(prob.roomType))
                    roomTypeQuantities[prob.roomType] += roomNum;
                else
                    roomTypeQuantities.Add(prob.roomType, roomNum);
            }
            remainingRoomNum -= generatedRoomsNum;
        }

        foreach (RoomProbability prob in baseRoomProbabilities)
        {
            float roomNum = remainingRoomNum * (prob.probability / 100f);
            if (roomTypeQuantities.ContainsKey(prob.roomType))
                roomTypeQuantities[prob.roomType] += roomNum;
            else
                roomTypeQuantities.Add(prob.roomType, roomNum);
        }

        result.lootNumber = new StrFloatDictionary();
        result.lootCategoryNumber = new StrFloatDictionary();

        // Each room prefab whose type has an expected count adds its per-room loot figures scaled
        // by that count. If several prefabs share a type, each one adds its full share.
        // CalculateStats is called on the prefab before GetStat reads the result.
        foreach (Room prefab in PrefabManager.Instance.roomPrefabs)
        {
            foreach (KeyValuePair<RoomType, float> container in roomTypeQuantities)
            {
                if (container.Key == prefab.Type) 
                {
                    prefab.CalculateStats();
                    RoomStat roomStat = prefab.GetStat(levelNum);
                    foreach (StrFloat str in roomStat.lootNumber.values)
                    {
                        result.lootNumber.AddToKey(str.key, str.value * container.Value);
                    }
                    foreach (StrFloat str in roomStat.lootCategoryNumber.values)
                    {
                        result.lootCategoryNumber.AddToKey(str.key, str.value * container.Value);
                    }
                }
            }
        }

        foreach (Item prefab in PrefabManager.Instance.itemPrefabs)
        {
            if (prefab.IsFood)
            {
                foreach (KeyValuePair<RoomType, float> container in roomTypeQuantities)
                {
                    ItemProbability prob = prefab.RoomProbability(container.Key, levelNum);
                    // The expected item count per room is minNum + (maxNum − minNum) ×
                    // probability/100. For example, min 1, max 3 and probability 50 gives 2, which
                    // is then multiplied by the room count.
                    result.foodFromRooms += (prob.minNum + (prob.maxNum - prob.minNum) * (prob.probability / 100f)) * container.Value;
                }
            }
            if (prefab.IsLootable)
            {
                foreach (KeyValuePair<RoomType, float> container in roomTypeQuantities)
                {
                    ItemProbability prob = prefab.RoomProbability(container.Key, levelNum);
                    // Lootable prefabs are cast to LootItem, so they must be LootItem instances.
                    // The expected count is also scaled by the item's value and by the (100 −
                    // SpawnLootChance) percent.
                    result.lootValue += (prob.minNum + (prob.maxNum - prob.minNum) * (prob.probability / 100f)) * container.Value * ((prefab as LootItem).GetStat(levelNum).lootValue) * ((100 - (prefab as LootItem).SpawnLootChance(levelNum)) * 0.01f);
                    result.goldFromRooms += (prob.minNum + (prob.maxNum - prob.minNum) * (prob.probability / 100f)) * container.Value * ((prefab as LootItem).GetStat(levelNum).goldValue) * ((100 - (prefab as LootItem).SpawnLootChance(levelNum)) * 0.01f);
                }
            }
        }

        foreach (KeyValuePair<RoomType, float> container in roomTypeQuantities)
        {
            // Each room type contributes its enemy probability percent times its expected number
            // of rooms.
            result.enemiesNum += PrefabManager.Instance.GetPrefab(container.Key).enemyProbability.GetProperty(levelNum) / 100f * container.Value;
        }

        float levelProbabilitySum = 0;

        // The sums are weighted by each enemy's level probability. Turns to kill is MaxHealth /
        // ((Dps − Defence) × hit chance); for example, health 30, Dps 8, Defence 2 and Evasion 50
        // gives 30 / (6 × 0.5) = 10. Damage per life multiplies the damage the player takes by a
        // crit factor, those turns, and the player's chance of being hit.
        foreach (Enemy prefab in PrefabManager.Instance.enemyPrefabs)
        {
            float prob = prefab.levelProbabilityModifiers.GetProperty(levelNum);
            result.enemyTurnsToKill += prob * (prefab.MaxHealth / ((result.playerStat.Dps - prefab.Defence) * ((100 - prefab.Evasion) / 100f) ));
            result.enemyDamagePerLife += prob * ((prefab.Damage - result.playerStat.defence) * 
                (1 + (prefab.CritChance / 100f) * (prefab.CritMultiplier - 1)) * 
                (prefab.MaxHealth / ((result.playerStat.Dps - prefab.Defence) * ((100 - prefab.Evasion) / 100f))) * ((100 - result.playerStat.evasion) / 100f));
            result.experienceFromEnemies += prob * prefab.ExperienceReward;
            result.goldFromEnemies += prob * prefab.GoldReward;
            levelProbabilitySum += prob;
        }

        // Dividing by the probability sum turns the weighted sums into per-enemy averages.
        // Multiplying by enemiesNum then gives level totals.
        result.experienceFromEnemies = result.enemiesNum * result.experienceFromEnemies / levelProbabilitySum;
        result.goldFromEnemies = result.enemiesNum * result.goldFromEnemies / levelProbabilitySum;

        result.enemyTurnsToKill = result.enemyTurnsToKill / levelProbabilitySum;
        result.enemyDamagePerLife = result.enemyDamagePerLife / levelProbabilitySum;

        // levelSize is the median room count, which includes the start and exit rooms.
        result.foodPerRoom = result.foodFromRooms / result.levelSize;

        result.totalExperience = result.experienceFromEnemies + result.experienceFromRevealedRooms;

        result.totalValue = result.goldFromEnemies + result.goldFromRooms + result.lootValue;

        return result;
    }


    /// <summary>
    /// Clears the previous samples and then builds each test level with this description. Only its
    /// room count is kept. currentRoomQuantity ends up holding the last level's count.
    /// </summary>
    public void UpdateLevelStats(int levelNumber)
    {
        previousRoomQuantities.Clear();

        currentRoomQuantity = 0;
        medianRoomQuantity = 0;
        
        for (int i = 0; i < MAX_STORED_ROOM_QUANTITIES; i++)
        {
            var level = GameManager.Instance.LoadTestLevel(levelNumber, 0, this, true);
            currentRoomQuantity = level.RoomCount;
            previousRoomQuantities.Add(currentRoomQuantity);
        }

        
        medianRoomQuantity = Utility.MedianValue(previousRoomQuantities);
    }

    /// <summary>
    /// These three fields are filled by UpdateLevelStats. medianRoomQuantity becomes levelSize in
    /// CalculateStats.
    /// </summary>
    public List<int> previousRoomQuantities;
    public int currentRoomQuantity;
    public int medianRoomQuantity;
}
