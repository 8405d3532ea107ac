using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Serializable run record: plain counters and dictionaries, written out by SaveLoad separately
/// from the player's state.
/// </summary>
[Serializable]
public class EventsData
{
    //Data about level
    public int seed;
    public int finalScore; //Score gathered in a run
    /// <summary>
    /// Bought items are not added here; only recycle value of picked items plus gold from chests
    /// and enemies counts.
    /// </summary>
    public int TotalPickedValue => totalPickedItemsValue + goldFromChests + goldFromEnemies;//Total value gathered from gold, items found and items bought
    public List<int> heroValuePerLevel = new List<int>() ;//Hero's value of inventory, gold and equipped items on current level
    public List<int> valueGatheredPerLevel = new List<int>();

    /// <summary>
    /// Sum of money, equipped and carried item values; computed at floor completion and at game
    /// over.
    /// </summary>
    public int CalculatePlayerValue(Player player)
    {
        int value = 0;
        value += player.inventory.Money;
        value += player.inventory.EquipmentValue;
        value += player.inventory.InventoryValue;
        return value;
    }
    /// <summary>
    /// Throws if no value was recorded yet; OnGameOver always adds one, so read it only after that.
    /// </summary>
    public int FinalHeroValue
    {
        get
        {
            return heroValuePerLevel[heroValuePerLevel.Count - 1];
        }
    }
    public bool isDailyChallenge;
    public Difficulty difficulty;
    public HeroType heroType;
    public int totalPickedItemsValue; //score gathered from recycle price of all items picked
    public int goldFromEnemies;
    public int goldFromChests;
    public int maxFloorReached; //Max floor achieved in a run
    /// <summary>
    /// Starts at 1 so the opening turn counts before any OnTurnMade call.
    /// </summary>
    public int turnsMade = 1; //Turns made, everything taking place between new beings entering room
    public int turnsMadeTired;
    public int turnsMadeStarving;
    public int currentLevelNum;
    public bool isDescended;
    
    //How many times player was on a certain floor after descending from LOWER floor (meaning player did not finish floor)
    //This is used to count how many timeis player was fleeing
    public int timesDescended;
    /// <summary>
    /// Summed on every read; an empty dictionary gives 0.
    /// </summary>
    public int GoldSpentInShop
    {
        get
        {
            int gold = 0;
            foreach (var pair in goldSpentInShopPerItemType)
            {
                gold += pair.Value;
            }
            return gold;
        }
    }
    /// <summary>
    /// Keyed by the item type's name as text, so a renamed type starts a new entry.
    /// </summary>
    public Dictionary<string, int> goldSpentInShopPerItemType = new Dictionary<string, int>(); //How much was spent in shop on each item type. 

    //Events for Combat
    public int enemiesKilledInBattle; //Amount of enemies killed in battle (counts once even if killed by multiple threats)
    public int enemiesKilledByChapel;
    public int EnemiesKilledTotal => enemiesKilledByChapel + enemiesKilledInBattle;
    /// <summary>
    /// Reset to 0 by OnExitBattle, so it counts skills within one battle only.
    /// </summary>
    public int skillsUsedInBattle = new int(); //How many times skills were used in near combat, to juge 'active combat'
    public bool isInBattle;//Is player in combat
    public bool usedSwitch;
    public bool usedRetreat;
    public int AvoidedBattles => retreatFromBattleNum + roarsOnEnemyNum;
    public int retreatFromBattleNum;  //How many times retreating was successfull
    public int roarsOnEnemyNum; //How many times roar was successfull
    /// <summary>
    /// Indexed by (int)TargetType; three slots, so a TargetType value of 3 or more throws in
    /// OnAttack.
    /// </summary>
    public int[] totalAttacks = new int[3]; //Total number of attacks made
    public int[] succesfullHits = new int[3]; //Successfull hits = hits, which damage wasn't absorbed completely
    public int[] hitsDamage = new int[3]; //Damage from non absorbed hits
    public Dictionary<string, int> turnsWithSpecificWeapon = new Dictionary<string, int>(); //How much time player spent with each weapon
    public Dictionary<string, int> turnsWithSpecificArmor = new Dictionary<string, int>(); //How much time player spend with each armor

    //Room events
    public Dictionary<RoomType, float> roomsPickNumber = new Dictionary<RoomType, float>();
    public Dictionary<RoomType, float> roomsRolledNumber = new Dictionary<RoomType, float>();
    public Dictionary<RoomType, float> expectedRolledRoomsNumber = new Dictionary<RoomType, float>();
    /// <summary>
    /// Each float count is truncated to int before summing; counts only ever grow by whole numbers,
    /// so nothing is lost.
    /// </summary>
    public int RevealedRoomsNumber
    {
        get
        {
            int count = 0;
            foreach (KeyValuePair<RoomType, float> pair in roomsRolledNumber)
            {
                count +=((int)pair.Value);
            }
            foreach (KeyValuePair<RoomType, float> pair in roomsUnlockedWithCardNumber)
            {
                count += ((int)pair.Value);
            }
            return count;
        }
    }
    public int RolledRoomsNumber
    {
        get
        {
            int count = 0;
            foreach (KeyValuePair<RoomType, float> pair in roomsRolledNumber)
            {
                count += ((int)pair.Value);
            }
            return count;
        }
    }

    public Dictionary<RoomType, float> roomsUnlockedWithCardNumber = new Dictionary<RoomType, float>();
    public int rolledDesiredRoomNum;
    public RoomType selectedRoom;
    /// <summary>
    /// Holds the list passed in, not a copy; OnRouletteRolledRoom reads it and throws if no pick
    /// came first.
    /// </summary>
    public List<RoomProbability> selectedRoomsProbability; //Room probabilities while selected room type
    public int hadRestNum;
    public int roomsMined;
    public int plantsGathered;
    public int foodConsumed;
    public int gainedSP;
}

[Serializable]
public class EventsDataContainer:IComparable
{
    public DateTime date;
    public string eventsDataName; //Name with which we can load the data that is stored separately
    
    //Need to create a data container because we need to store player data as well. 
    private EventsData data;
    public PlayerData playerData;
    public HeroType character;
    public Difficulty difficulty;
    public bool isDailyChallenge;
    public int score;
    
    /// <summary>
    /// Parameterless constructor left for deserialization.
    /// </summary>
    private EventsDataContainer()
    {
    }

    public EventsDataContainer(EventsData data, PlayerData playerData)
    {
        // Marks the stored copy so it is treated as score data rather than a live player.
        playerData.isDummy = true; //Player data is loaded for score purposes. 
        this.playerData = playerData;
        date = DateTime.UtcNow;
        this.character = data.heroType;
        this.difficulty = data.difficulty;
        this.isDailyChallenge = data.isDailyChallenge;
        this.score = data.finalScore;
        // The run record goes to its own save and only its returned name is kept here, so this
        // container stays small.
        eventsDataName = SaveLoad.Save(data);
    }

    public void DeleteData()
    {
        SaveLoad.DeleteEventsData(eventsDataName);
    }

    /// <summary>
    /// Loaded lazily on first access, so listing containers by score does not read every run file.
    /// </summary>
    public EventsData Data
    {
        get
        {
            //First load data if it does not exist yet.
            if (data == null)
            {
                data = SaveLoad.LoadEvents(eventsDataName);
            }
            return data;
        }
    }

    /// <summary>
    /// Ascending order: lower score first, ties broken by older date first; an argument of another
    /// type throws on the cast.
    /// </summary>
    public int CompareTo(object obj)
    {
        EventsDataContainer target = (EventsDataContainer)obj;
        //First by the score - more is higher.
        if (this.score > target.score)
        {
            return 1;
        }
        if (this.score < target.score)
        {
            return -1;
        }
        //Then by date - why not. 
        return date.CompareTo(target.date);
    }
}

//Keeps track of all events that are important to keep for statistics
[Serializable]
public class EventsTracker
{
    #region Serialization
    private EventsData eventsData;
    private EventsTracker()
    {
    }

    public EventsData Data
    {
        get
        {
            return eventsData;
        }
    }

    /// <summary>
    /// The record is written to a separate file at game over because it can grow too large to sit
    /// beside PlayerData.
    /// </summary>
    public EventsTracker(HeroType heroType, Difficulty difficulty, bool isDailyChallenge, int seed)
    {
        //FIRST create events data file that stores all events (because it easily gets too large to store in PlayerPrefs as playerData
        //Then on score file we save separate PlayerData because it needs to calculate score. We reference events with eventsDataName
        
        eventsData = new EventsData();
        eventsData.heroType = heroType;
        eventsData.difficulty = difficulty;
        eventsData.isDailyChallenge = isDailyChallenge;
        eventsData.seed = seed;
    }
    #endregion
    public EventsDataContainer OnGameOver(int finalScore, Player player)
    {
        eventsData.finalScore = finalScore;
        // Adds the last floor's entry, so heroValuePerLevel ends with one entry per completed
        // floor plus the final one.
        eventsData.heroValuePerLevel.Add(eventsData.CalculatePlayerValue(player));

        int sum = 0;
        foreach (int value in eventsData.valueGatheredPerLevel)
        {
            sum += value;
        }
        // Value of the last floor is the run total minus earlier floors, e.g. total 500 with
        // floors 120 and 200 adds 180.
        eventsData.valueGatheredPerLevel.Add(eventsData.TotalPickedValue - sum);

        // Snapshot before taking the state so the score screen can show the equipment the hero
        // ended with.
        player.CreateSnapshot(); //This is for fixing score, hero remembers all equipment initially. When on starting screen, we wouldn't know what to display if we load PlayerData (on score screen)
        return new EventsDataContainer(eventsData, (PlayerData)player.GetState());
    }
    public void OnUseActiveSkill()
    {
        if (eventsData.isInBattle)
        {
            eventsData.skillsUsedInBattle++;
            // Unlocks on the third skill used in one battle, and again on every later one.
            if(eventsData.skillsUsedInBattle > 2)
            {
                GameManager.Instance.UnlockAchievement("activist");
            }
        }
    }
    public void OnGetGoldFromEnemy(int amount)
    {
        eventsData.goldFromEnemies += amount;
    }
    public void OnGetGoldFromChest(int amount)
    {
        eventsData.goldFromChests += amount;
    }
    public void OnPickUpItems(List<CardInfo> cardsInfo, int levelNum)
    {
        foreach(CardInfo card in cardsInfo)
        {
            OnPickUpItem(card, levelNum);
        }
    }
    /// <summary>
    /// levelNum is accepted but not used; only the recycle price is added.
    /// </summary>
    public void OnPickUpItem(CardInfo cardInfo, int levelNum)
    {
        eventsData.totalPickedItemsValue += cardInfo.recyclePrice;
    }

    public void OnTurnMade(Player player)
    {
        eventsData.turnsMade++;
        if (player.HasStatus(StatusType.Tired))
        {
            eventsData.turnsMadeTired++;
        }
        if (player.HasStatus(StatusType.Starvation))
        {
            eventsData.turnsMadeStarving++;
        }
        
        //Count how much time player spent with each weapon
        string weapon = player.inventory.GetEquipment(EquipmentType.Weapon)[0]?.cardInfo.id.ToString();
        if(!string.IsNullOrEmpty(weapon))
        {
            if(eventsData.turnsWithSpecificWeapon.ContainsKey(weapon))
            {
                eventsData.turnsWithSpecificWeapon[weapon]++;
            }
            else
            {
                eventsData.turnsWithSpecificWeapon.Add(weapon, 1);
            }
        }

        //Count how much time player spent with each armor
        string armor = player.inventory.GetEquipment(EquipmentType.Armor)[0]?.cardInfo.id.ToString();
        if (!string.IsNullOrEmpty(armor))
        {
            if (eventsData.turnsWithSpecificArmor.ContainsKey(armor))
            {
                eventsData.turnsWithSpecificArmor[armor]++;
            }
            else
            {
                eventsData.turnsWithSpecificArmor.Add(armor, 1);
            }
        }
    }
    public void OnReachedFloor(Level level, Player player)
    {
        // Set first, then cleared below once the player is back at or past the deepest floor.
        eventsData.isDescended = true;
        // A smaller number than the current floor means moving away from an unfinished floor.
        if (level.Number < eventsData.currentLevelNum)
        {
            //Reached floor from lower level. Since its lower level, it means we didn't comlete that floor, skip events
            eventsData.timesDescended++;
        }
        else if (level.Number > eventsData.maxFloorReached)
        {
            //Player fetched new floor. That means floor was completed. 
            //We need to calculate value per floor

            //first save how much value player had on end of this floor.
            eventsData.heroValuePerLevel.Add(eventsData.CalculatePlayerValue(player));

            //Next calculate how much value player gathered on this floor
            int sum = 0;
            foreach (int value in eventsData.valueGatheredPerLevel)
            {
                sum += value;
            }
            // Same difference as in OnGameOver: this floor's value is the running total minus all
            // earlier floor entries.
            eventsData.valueGatheredPerLevel.Add(eventsData.TotalPickedValue - sum);
        }
        //When player goes all the way back down, mark down so that we don't count future levels as times 'descended'
        if(level.Number >= eventsData.maxFloorReached)
        {
            eventsData.isDescended = false;
        }
        eventsData.currentLevelNum = level.Number;
        // maxFloorReached is updated after the comparisons above, which must see the previous
        // maximum.
        eventsData.maxFloorReached = Mathf.Max(eventsData.currentLevelNum, eventsData.maxFloorReached);
    }


    public void OnHadSleep()
    {
        eventsData.hadRestNum++;
        // Achievement only counts rests taken while back on a floor shallower than the deepest
        // reached.
        if(eventsData.isDescended)
        {
            //Rested when going deeper into mines
            GameManager.Instance.UnlockAchievement("safeplace");
        }
    }

    public void OnPutLadder(RoomType toRoom)
    {
        if(toRoom == RoomType.Treasury)
        {
            GameManager.Instance.UnlockAchievement("thatwassmart");
        }
    }

    public void OnLitRoom()
    {
        GameManager.Instance.UnlockAchievement("letshine");
    }

    public void OnRoomMined()
    {
        eventsData.roomsMined++;
    }
    public void OnGatherPlant()
    {
        eventsData.plantsGathered++;
    }

    public void OnFoodConsumed()
    {
        eventsData.foodConsumed++;
    }

    public void OnGainSP(int points)
    {
        eventsData.gainedSP += points; 
    }
    public void OnBoughtCardInShop(CardInfo card, int price)
    {
        if(eventsData.goldSpentInShopPerItemType.ContainsKey(card.Type.ToString()))
        {
            eventsData.goldSpentInShopPerItemType[card.Type.ToString()] += price;
        }
        else
        {
            eventsData.goldSpentInShopPerItemType.Add(card.Type.ToString(), price);
        }
    }

    public void OnEnterBattle()
    {
        eventsData.isInBattle = true;
    }
    public void OnExitBattle()
    {
        eventsData.isInBattle = false;
        eventsData.usedSwitch = false;
        eventsData.usedRetreat = false;
        // All per-battle flags are cleared here, so a retreat after exit cannot trigger the switch
        // achievement.
        eventsData.skillsUsedInBattle = 0;
    }
    public void OnKilledEnemy()
    {
        eventsData.enemiesKilledInBattle++;
    }
    public void OnKilledEnemyWithChapel()
    {
        eventsData.enemiesKilledByChapel++;
    }
    public void OnSuccessfulSwitch()
    {
        eventsData.usedSwitch = true;
    }
    public void OnRetreatFromBattle()
    {
        eventsData.usedRetreat = true;
        eventsData.retreatFromBattleNum++;
        // Requires a successful switch earlier in the same battle.
        if (eventsData.isInBattle && eventsData.usedSwitch)
        {
            GameManager.Instance.UnlockAchievement("peace");
        }
    }
    public void OnSuccessfulRoar()
    {
        eventsData.roarsOnEnemyNum++;
    }
    public void OnAttack(TargetType attackType, bool isSuccessful, int damage = 0)
    {
        // No bounds check; attackType must map to 0, 1 or 2.
        eventsData.totalAttacks[(int)attackType]++;
        if(isSuccessful)
        {
            eventsData.succesfullHits[(int)attackType]++;
        }
        // Damage is added even when isSuccessful is false, so callers pass 0 for absorbed hits.
        eventsData.hitsDamage[(int)attackType] += damage;
    }
    
    public void OnRoulettePickedRoom(RoomType selectedRoomType, List<RoomProbability> roomProbabilities)
    {
        eventsData.selectedRoomsProbability = roomProbabilities;
        eventsData.selectedRoom = selectedRoomType;
    }
    /// <summary>
    /// Must follow OnRoulettePickedRoom, which sets the selected room and the probability list used
    /// here.
    /// </summary>
    public void OnRouletteRolledRoom(RoomType roomType)
    {
        //First log the pick... easy

        if (eventsData.roomsPickNumber.ContainsKey(eventsData.selectedRoom))
        {
            eventsData.roomsPickNumber[eventsData.selectedRoom]++;
        }
        else
        {
            eventsData.roomsPickNumber.Add(eventsData.selectedRoom,1);
        }

        //Now, log how many times each room has been pick in general. 
        if (roomType == eventsData.selectedRoom)
        {
            eventsData.rolledDesiredRoomNum++;
        }

        if (eventsData.roomsRolledNumber.ContainsKey(roomType))
        {
            eventsData.roomsRolledNumber[roomType] += 1;
        }
        else
        {
            eventsData.roomsRolledNumber.Add(roomType, 1);
        }

        //But also log down expected number of times we should have rolled each room during this period
        foreach(RoomProbability prob in eventsData.selectedRoomsProbability)
        {
            if (eventsData.expectedRolledRoomsNumber.ContainsKey(prob.roomType))
            {
                // Probabilities are percentages; each roll adds each room's share, e.g. 25 adds
                // 0.25 expected rolls.
                eventsData.expectedRolledRoomsNumber[prob.roomType] += prob.probability/100f;
            }
            else
            {
                eventsData.expectedRolledRoomsNumber.Add(prob.roomType, prob.probability/ 100f);
            }
        }
        
    }

    public void OnRevealRoomWithCard(RoomType roomType)
    {
        if(eventsData.roomsUnlockedWithCardNumber.ContainsKey(roomType))
        {
            eventsData.roomsUnlockedWithCardNumber[roomType] += 1;
        }
        else
        {
            eventsData.roomsUnlockedWithCardNumber.Add(roomType, 1);
        }
    }
}
