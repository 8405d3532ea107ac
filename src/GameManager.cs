/*
 * Runs one session of the dungeon game as a single scene-wide object reached through Instance:
 * starting, continuing, saving and ending runs, moving between floors and handing player commands
 * to the level, player and battle manager. All run state lives in one GameData object.
 * CreateSnapshot copies the live player, battle, level and UI state into it, SaveGame writes it
 * out, and SetState rebuilds the scene from it. Floors come from levelsInfo, where list index is
 * floor number minus one. A floor is generated once and its data kept in gameData.levelsData, so
 * returning to it reloads that data. Each player action ends in MakeTurn, which raises the
 * per-floor turn event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;
using PlayFab;
using PlayFab.ClientModels;
using System;

/// <summary>
/// Its numeric values 0, 1 and 2 index recordsData, so the order of the members matters for stored
/// records.
/// </summary>
public enum Difficulty
{
    Casual,
    Regular,
    Extreme
}

public class GameManager : MonoBehaviour, ISerializable
{
    #region Static data

    /// <summary>
    /// Ordered floor definitions: entry i describes floor i + 1, and the count is MaxLevel.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private List<LevelInfo> levelsInfo = new List<LevelInfo>();

    #endregion

    /// <summary>
    /// The whole saveable run, replaced on each new game or load and filled by CreateSnapshot
    /// before every save.
    /// </summary>
    protected GameData gameData = null;

    #region Variables
    public LevelGenerator levelGenerator = null;
    [SerializeField]
    private Button googlePlayGamesButton;
    [SerializeField]
    private AchievementManager achievementManager;

    [SerializeField]
    private BattleManager battleManager;
    [SerializeField]
    private SkillsPopup skillsPopup;

    [SerializeField]
    private FloatLevelProperties inflationLevel;

    public Roulette roulette;

    /// <summary>
    /// When set, OnApplicationQuit reveals the selected room with the player's first roulette
    /// result before saving, and UnlockSelectedRoom clears it.
    /// </summary>
    private bool forceRevealRoom; // False by default

    [SerializeField]
    private Sprite[] goldSprites;
    
    [SerializeField]
    private SoundEntity ambientSound;
    public SoundEntity holyPowerSound;
    [SerializeField]
    public SoundEntity gameOverSound;
    [SerializeField]
    private SoundEntity victorySound;
    public SoundEntity goldSound;
    public SoundEntity learnSkillSound;

    public Material colorfulMaterial;
    public Material grayscaleMaterial;

    [SerializeField]
    private PlayerLevel[] playerLevels;


    [SerializeField]
    private SoundEntity alarmSound;

    private Player player = null;

    public System.Action onLevelTurnWasMade;

    public GameObject levelScene = null;

    public AudioSource sfxSource = null;
    public AudioSource musicSource = null;
    public AudioSource ambientSource = null;
    public AudioSource uiSource = null;

    [SerializeField]
    protected SoundEntity backgroundMusic;

    [SerializeField]
    private LevelInfo testLevelInfo;

    /// <summary>
    /// True between the start or continue of a run and StopGame; SaveGame writes nothing while it
    /// is false.
    /// </summary>
    private bool isPlaying = false;

    private bool isDailyChallenge;

    /// <summary>
    /// Set to null before a new run, so LoadLevel(int) does not save the old run into the new
    /// GameData.
    /// </summary>
    private Level currentLevel;

    /// <summary>
    /// Filled lazily by the Instance getter.
    /// </summary>
    static GameManager instance = null;

    /// <summary>
    /// One cache slot per Difficulty value, filled on first use by Records.
    /// </summary>
    private RecordsData[] recordsData = new RecordsData[3]; 

    /// <summary>
    /// The room chosen by SelectRoom or UnlockRoom, which ContinueUnlockSelectedRoom later
    /// replaces.
    /// </summary>
    private Room selectedRoom;

    /// <summary>
    /// Holds the score across the asynchronous cloud script call, because OnDailyChallengeRequest
    /// only receives the call result.
    /// </summary>
    private int dailyChallengeScore;

    /// <summary>
    /// Only the most recently started delayed playlist is kept, and that is the one
    /// StopDelayMusicPlaylist can cancel.
    /// </summary>
    private Coroutine musicCoroutine;
    #endregion

    public IData GetState()
    {
        return gameData;
    }

    /// <summary>
    /// gameData must be assigned before LoadLevel, because LoadLevel(int) looks up the saved floor
    /// in gameData.levelsData. The player is created after the level exists, so player.SetState can
    /// find its location room, and the camera is focused last.
    /// </summary>
    public void SetState(IData _data)
    {
        gameData = (GameData)_data;
        TurnNumber = gameData.turnNumber;
        Difficulty = gameData.difficulty;

        // Destory old stuff
        if (player != null)
            Destroy(player.gameObject);

        // Load and setup new stuff
        LoadLevel(gameData.currentLevel);
        battleManager.SetState(gameData.battleData);
        player = Instantiate(PrefabManager.Instance.GetPrefab(gameData.player.prefabName == "Player" ? "Monk" : gameData.player.prefabName)).GetComponent<Player>(); // Legacy support
        player.SetState(gameData.player);
        UIManager.Instance.SetState(gameData.uiData);

        // Move camera accross the level
        UIManager.Instance.levelCamera.FocusOn(player.LocationRoom.location, false);
    }
    

    /// <summary>
    /// gameData.currentLevel stores only the floor number. SetState later uses it to pick the floor
    /// from levelsData.
    /// </summary>
    public void CreateSnapshot()
    {
        // Every sub-snapshot must be created before its GetState is read. battleData is read first,
        // but it is the battle manager's own data object, which battleManager.CreateSnapshot fills.
        gameData.currentLevel = CurrentLevel.Number;
        gameData.turnNumber = TurnNumber;
        ActivePlayer.CreateSnapshot();
        gameData.battleData = (BattleData)battleManager.GetState();
        gameData.player = (PlayerData)ActivePlayer.GetState();
        battleManager.CreateSnapshot();
        CurrentLevel.CreateSnapshot();
        UIManager.Instance.CreateSnapshot();
        gameData.uiData = (UIData)UIManager.Instance.GetState();
    }

    private void Awake()
    {
        PlayFabSettings.TitleId = "YOUR_PLAYFAB_TITLE_ID";
        Application.targetFrameRate = 60;
        IAPManager = new IAPManager();
    }
    private void Update()
    {
        
    }

	/// <summary>
	/// Runs the pending reveal first, so the saved snapshot contains the revealed room. A daily
	/// challenge is never written to disk. If it is still running, its current score is submitted
	/// instead.
	/// </summary>
	private void OnApplicationQuit()
    {
        if(forceRevealRoom)
            UnlockSelectedRoom(ActivePlayer.FirstRolledRoom);

        if (!isDailyChallenge)
        {
            SaveGame();
        }

        if (isDailyChallenge)
        {
            if (isPlaying)
                FinalizeDailyChallenge(GetScore());
        }
    }

    #region Properties
    public PlayerLevel[] PlayerLevelBonuses
    {
        get { return playerLevels; }
    }

    public bool ForceRevealRoom
    {
        set { forceRevealRoom = value; }
    }

    public Player ActivePlayer
    {
        get { return player; }
    }

    public Enemy ActiveEnemy
    {
        get { return battleManager.enemy; }
    }
        
    public EventsTracker eventsTracker
    {
        get { return gameData != null ? gameData.eventsTracker : null; }
    }    

    /// <summary>
    /// A multiplier by difficulty: Casual 0.75, Regular 1 and Extreme 1.25.
    /// </summary>
    public float FoodConsumption
    {
        get
        {
            if(Difficulty == Difficulty.Casual)
                return 0.75f;
            if(Difficulty == Difficulty.Extreme)
                return 1.25f;
             return 1f;
        }
    }

    /// <summary>
    /// Pausing, for example when the app goes to the background on mobile, saves through the same
    /// isPlaying check as quitting.
    /// </summary>
    private void OnApplicationPause()
    {
        SaveGame();     
    }

    public IAPManager IAPManager { get; private set; }

    public bool IsFullVersion
    {
        get { return true; }
        set { Utility.SetBoolPlayerPrefs("FULL_VERSION", value); }
    }

    #endregion

    public void CalculateLevelsStats()
    {
        // Calculate configuration of each level
        foreach (LevelInfo info in levelsInfo)
        {
            info.CalculateStats();
        }
    }

    /// <summary>
    /// Floor numbers start at 1 and levelsInfo is indexed from 0, so index CurrentLevel.Number is
    /// the next floor. On floor 3 that is levelsInfo[3], which is floor 4. It returns null with no
    /// level loaded or on the last floor.
    /// </summary>
    public LevelDescription NextLevelDescription
    {
        get
        {
            if (CurrentLevel != null && CurrentLevel.Number != MaxLevel)
                return levelsInfo[CurrentLevel.Number].Description(gameData.seed);

            return null;
        }
    }
    public int Seed
    {
        get { return gameData.seed; }
    }

    public Level CurrentLevel
    {
        get { return currentLevel; }
    }

    public int MaxLevel { get { return levelsInfo.Count; } }  

    public int TurnNumber
    {
        get; private set;
    }

    public Difficulty Difficulty
    {
        get; set;
    }

    /// <summary>
    /// Looks the scene up with FindObjectOfType only while the cache is null, so after the first
    /// hit every call returns the cached object.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if(instance == null)
                instance = FindObjectOfType<GameManager>();

            return instance;
        }
    }

    /// <summary>
    /// Selection is ignored during a battle. Otherwise the room is remembered and the roulette
    /// screen opens; its result comes back through UnlockSelectedRoom.
    /// </summary>
    public void SelectRoom(Room room)
    {
        if(IsInBattle)
        {
            return;
        }

        selectedRoom = room;
        UIManager.Instance.SetScreen(ScreenType.Roulette);
    }

    /// <summary>
    /// 0 to 8 gold uses sprite 0, 9 to 29 uses sprite 1, and 30 or more uses sprite 2. For example,
    /// 12 gold gives goldSprites[1]. Negative amounts also fall into the first case.
    /// </summary>
    public Sprite GetGoldSprite(int goldAmount)
    {
        if(goldAmount < 9)
        {
            return goldSprites[0];
        }
        else
        {
            if(goldAmount < 30)
                return goldSprites[1];
            return goldSprites[2];
        }
    }

    public bool IsInBattle
    {
        get { return battleManager.IsBattleActive; }
    }

    public void StartBattle(Character enemy)
    {
        battleManager.StartBattle(ActivePlayer, enemy);
    }

    // Returns true when item is used in battle
    public bool IsItemUsedInBattle
    {
        get { return battleManager.isItemUsed; }
    }

    public bool IsDailyChallenge
    {
        get { return isDailyChallenge; }
    }

    public float CurrentInflation(int levelNum)
    {
        return inflationLevel.GetProperty(levelNum);
    }

    /// <summary>
    /// Marks the item as used and locks the battle controls, then unlocks them 1.2 seconds later
    /// through a DelayFunction coroutine.
    /// </summary>
    public void OnUseItemInBattle()
    {
        battleManager.isItemUsed = true;
        battleManager.ToggleControls(false);
        DelayFunction(() => battleManager.ToggleControls(true), 1.2f); // Cooldown
    }

    /// <summary>
    /// The flag must be set before the private StartNewGame, which uses it to choose the save slot
    /// to delete and to build GameData. Daily runs always use Regular difficulty.
    /// </summary>
    public void StartDailyChallenge(int seed, string heroId)
    {
        isDailyChallenge = true;
        Difficulty = Difficulty.Regular;
        StartNewGame(seed, heroId);
    }

    /// <summary>
    /// The roulette or card event is recorded first. Clearing forceRevealRoom and FirstRolledRoom
    /// stops OnApplicationQuit from revealing the same room again.
    /// </summary>
    public void UnlockSelectedRoom(RoomType type, bool revealedWithCard = false)
    {
        if (revealedWithCard)
            eventsTracker.OnRevealRoomWithCard(type);
        else
            eventsTracker.OnRouletteRolledRoom(type);

        forceRevealRoom = false;
        ActivePlayer.FirstRolledRoom = RoomType.Unknown;
        UIManager.Instance.SetScreen(ScreenType.GameLevel);
        ContinueUnlockSelectedRoom(type, revealedWithCard);
    }
    
    void ContinueUnlockSelectedRoom(RoomType type, bool revealedWithCard)
    {        
        // The fifth argument is true for roulette reveals and for shops, and false for card
        // reveals of any other room type.
        Room newRoom = CurrentLevel.ReplaceRoom(type, selectedRoom, null, true, !revealedWithCard || type == RoomType.Shop, true, true, false, false);

        newRoom.isRevealedWithCard = revealedWithCard;
        // A room card from the room's action bar turns the hero's own room: the hero goes with it.
        if (player.LocationRoom == selectedRoom)
            player.Move(newRoom, true);

        // The 5 shown in the message matches the 5 experience granted on the next line, so change
        // both together.
        UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_ROOM_REVEALED", new string[2] { LocalizationManager.GetTranslation(type.ToString().ToUpper()), 5f.ToString() }, ConsoleMessageType.Regular));
        player.Experience += 5f;
        MakeTurn();
    }

    /// <summary>
    /// The card path: the given room becomes the selected one and the reveal is recorded as a card
    /// reveal.
    /// </summary>
    public void UnlockRoom(Room room, RoomType type)
    {
        selectedRoom = room;
        UnlockSelectedRoom(type, true);
    }

    /// <summary>
    /// Clears every turn subscriber, so nothing from the old floor reacts to MakeTurn. It then
    /// swaps the level holder for a fresh empty "Level" object under levelScene.
    /// </summary>
    void DestroyCurrentLevel()
    {
        onLevelTurnWasMade = null;
        Destroy(levelGenerator.levelHolder);
        GameObject holder = new GameObject("Level");
        holder.transform.SetParent(levelScene.transform);
        levelGenerator.levelHolder = holder;
    }

    public Level LoadTestLevel(int number = 5, int seed = 0, LevelDescription customTestLevel = null, bool spawnPlayer = true)
    {
        // Destroy player if needed
        if (player != null)
            Destroy(player.gameObject);

        // Create player
        if (spawnPlayer)
        {
            // Test levels always spawn prefab index 3, and save it under that prefab's name.
            player = Instantiate(PrefabManager.Instance.playerPrefabs[3].gameObject).GetComponent<Player>();
            ((PlayerData)player.GetState()).prefabName = PrefabManager.Instance.playerPrefabs[3].name; // Is legacy, since prefab name was not stored in monk data
        }

        // A seed of 0 means a random seed. Random.Range with int bounds excludes int.MaxValue.
        int levelSeed = seed == 0 ? UnityEngine.Random.Range(int.MinValue, int.MaxValue) : seed;
        currentLevel = null;

        DestroyCurrentLevel();
        UIManager.Instance.levelCamera.ResetBounds();

        // Load level
        currentLevel = levelGenerator.GenerateLevel(number,
            customTestLevel == null ? testLevelInfo.Description(levelSeed) : customTestLevel, levelSeed);

        // Player exist so spawn him
        if (spawnPlayer)
        {
            UIManager.Instance.UpdateScreen(ScreenType.GameLevel);

            player.Init(CurrentLevel.GetRoom(CurrentLevel.startCell), Direction.Left, true);
            UIManager.Instance.SetScreen(ScreenType.GameLevel, true);
        }
        else
        {
            UIManager.Instance.levelCamera.FocusOn(CurrentLevel.startCell, false);
        }

        return CurrentLevel;
    }

    // Resurrecting means moving a player to another new room
    public void Resurrect(Player player)
    {
        // Resurrection goes to a random hidden room. A room still of Unknown type is first
        // replaced through ReplaceRoom, and any enemy in it is destroyed at once, so the player
        // does not arrive into a fight.
        Room randomRoom = CurrentLevel.GetRandomHiddenRoom();

        if (randomRoom.Type == RoomType.Unknown)
            randomRoom = CurrentLevel.ReplaceRoom(randomRoom, null, true, false, true, true, false, false);

        if (randomRoom.HasEnemy)
            DestroyImmediate(randomRoom.RoomCharacter.gameObject);

        player.Move(randomRoom, true);
    }

    /// <summary>
    /// Reuses the hero prefab name stored in the current run. The public overload also clears the
    /// daily challenge flag.
    /// </summary>
    public void RestartGame()
    {
        StartNewGame(gameData.player.prefabName);
    }

    /// <summary>
    /// The random seed drives both level generation and ambient clip choice through gameData.seed.
    /// </summary>
    public void StartNewGame(string prefabId)
    {
        isDailyChallenge = false;
        StartNewGame(UnityEngine.Random.Range(int.MinValue, int.MaxValue), prefabId);
    }

    /// <summary>
    /// The steps run in order: reset pools, delete the old save for this mode, replace the player,
    /// build GameData with the current Difficulty, generate floor 1, place the player and give
    /// Hangover. The level reveal and intro animation wait for the slide screen callback.
    /// </summary>
    private void StartNewGame(int seed, string heroId)
    {
        // Reset pool
        backgroundMusic.Reset();
        skillsPopup.ResetSkills();

        // Delete old save
        SaveLoad.Delete(isDailyChallenge);
        // Remove previous game stuff
        if (player != null)
            Destroy(player.gameObject);

        // Create player
        TurnNumber = 1;
        player = Instantiate(PrefabManager.Instance.GetPrefab(heroId)).GetComponent<Player>();
        ((PlayerData)player.GetState()).prefabName = PrefabManager.Instance.GetPrefab(heroId).name; // Is legacy, since prefab name was not stored in monk data
        
            
        // The GameData gets the new player and seed, so LoadLevel below finds no saved floors and
        // generates floor 1.
        gameData = new GameData(Difficulty, player, seed, isDailyChallenge);

        // Null previous level, so it will be regenerated
        currentLevel = null;

        LoadLevel(1);


        player.Init(CurrentLevel.GetRoom(CurrentLevel.startCell), Direction.Left, true);
        player.AddStatus(StatusType.Hangover);

        // Set pristine battle data
        battleManager.SetState(new BattleData());

        // Play intro and start game
        UIManager.Instance.SlideScreen.Show("SLIDE_WAKE_UP", ScreenType.GameLevel, true, () =>
        {
            currentLevel.RevealLevel(true);
            UIManager.Instance.levelCamera.FocusOn(ActivePlayer.LocationRoom.location, false);
            StartCoroutine(AnimateStartGame());
        }, alarmSound);

        UIManager.Instance.SetScreen(ScreenType.TextSlide);

        // Set after setup, so nothing above can trigger a save of the half-built run through
        // SaveGame.
        isPlaying = true;

        UIManager.Instance.levelCamera.SetNormalZoom();

        UIManager.Instance.ClearConsole(ConsoleType.Level);
        UIManager.Instance.WriteConsole(ConsoleType.Level, "CONSOLE_MESSAGE_INTRO", 0.0f);
    }

    /// <summary>
    /// The camera first shows the exit for about 2.3 s and then the start for about 1.5 s. The full
    /// intro takes about 5.8 s, and player movement stays locked throughout.
    /// </summary>
    IEnumerator AnimateStartGame()
    {
        SoundManager.Play(ambientSound, ambientSound.Clip(gameData.seed));

        ActivePlayer.lockMovement = true;
        // Animating wake up
        UIManager.Instance.ToggleStrips(true, true); // HACK: Force toggle, because UI is still not visible
        // The UI state is read before it is hidden, so the end of the intro restores whatever it
        // was.
        bool enableUI = UIManager.Instance.IsUIEnabled;
        var camera = UIManager.Instance.levelCamera;
        camera.SetZoomSize(80, false, true);
        camera.ToggleCircleAnimation(true);
        UIManager.Instance.ToggleUI(false);

        yield return new WaitForSeconds(1.5f);

        camera.ToggleCircleAnimation(false);
        camera.MoveTo(currentLevel.exitCell, iTween.EaseType.easeInOutCubic, 1, 1, null, true, false);

        yield return new WaitForSeconds(2.3f);

        camera.MoveTo(currentLevel.startCell, iTween.EaseType.easeInOutCubic, 1, 1, null, true, true); // Startcell

        yield return new WaitForSeconds(1.5f);

        camera.SetZoomSize(200, true, true, 0.5f);
        UIManager.Instance.ToggleStrips(false, true);

        yield return new WaitForSeconds(0.5f);

        UIManager.Instance.ToggleUI(enableUI);

        ActivePlayer.lockMovement = false;
    }

    /// <summary>
    /// Rooms get their saved state first, then connections are rebuilt from their saved flags and
    /// given their state, and the level state is applied last. The rooms must exist before the
    /// connections between them are regenerated.
    /// </summary>
    public Level LoadLevel(LevelData levelData, LevelDescription levelDescription)
    {
        DestroyCurrentLevel();
        currentLevel = levelGenerator.LoadLevel(levelData, levelDescription, gameData.seed);

        // Load rooms data
        foreach (RoomData roomData in levelData.rooms)
        {
            CurrentLevel.GetRoom(roomData.location).SetState(roomData);           
        }

        foreach (ConnectionData connectionData in levelData.connections)
        {
            CurrentLevel.GenerateConnection(connectionData.from, connectionData.to, connectionData.isBilateral, connectionData.isLocked, connectionData.isLockable, connectionData.isBlock).SetState(connectionData);
        }

        CurrentLevel.SetState(levelData);

        return CurrentLevel;
    }

    /// <summary>
    /// levelNumber runs from 1 to MaxLevel and is used as levelsInfo[levelNumber - 1]. The current
    /// run is saved before switching, but not on a fresh start, where currentLevel is null.
    /// </summary>
    void LoadLevel(int levelNumber)
    {
        if (CurrentLevel != null)
        {
            SaveGame();
        }

        UIManager.Instance.levelCamera.ResetBounds();

        // We load loaded game level
        foreach (LevelData data in gameData.levelsData)
        {
            if (data.number == levelNumber)
            {
                // A floor already visited is rebuilt from its saved data with the same seed-based
                // description, so it looks as it was left.
                LoadLevel(data, levelsInfo[levelNumber - 1].Description(gameData.seed));
                UIManager.Instance.UpdateScreen(ScreenType.GameLevel);
                return;
            }

        }

        DestroyCurrentLevel();

        // We generate new level
        currentLevel = levelGenerator.GenerateLevel(levelsInfo[levelNumber - 1].number, levelsInfo[levelNumber - 1].Description(gameData.seed), gameData.seed);
        // A new floor's state object is appended to levelsData. The append order is the order
        // floors were first visited, which GetScore relies on.
        gameData.levelsData.Add((LevelData)CurrentLevel.GetState());

        UIManager.Instance.UpdateScreen(ScreenType.GameLevel);
    }

    public void LoadCustomLevel(int levelNum)
    {
        // The description gets its own random seed, separate from the level seed, so layouts vary
        // even for a fixed seed. The player is then placed again at the start cell with false as
        // the third argument.
        LoadTestLevel(levelNum, 0, levelsInfo[levelNum - 1].Description(UnityEngine.Random.Range(0, int.MaxValue)));
        player.Init(CurrentLevel.GetRoom(CurrentLevel.startCell), Direction.Left, false);
    }

    public void LoadCustomLevel(int levelNum, int seed)
    {        
        LoadTestLevel(levelNum, seed, levelsInfo[levelNum - 1].Description(UnityEngine.Random.Range(0, int.MaxValue)));
        player.Init(CurrentLevel.GetRoom(CurrentLevel.startCell), Direction.Left, false);
    }

    public bool IsAchievementUnlocked(string id)
    {
        return achievementManager.IsAchievementUnlocked(id);
    }

    public void UnlockAchievement(string id)
    {
        achievementManager.UnlockAchievement(id);
    }

    /// <summary>
    /// Achievements trigger when arriving on floors 2, 6 and 10.
    /// </summary>
    public void NextLevel()
    {
        TutorialManager.Instance.OnTutorialEvent(TutorialEvent.ProceedToNextLevel);

        // Unlock achievements for reaching levels
        if (CurrentLevel.Number + 1 == 2)
            UnlockAchievement("helloworld");
        if (CurrentLevel.Number + 1 == 6)
            UnlockAchievement("explorer");
        if (CurrentLevel.Number + 1 == 10)
            UnlockAchievement("lategame");

        // Damage backpack for storage used
        if (player.inventory.GetEquipment(EquipmentType.Backpack)[0] != null)
        {
            // The damage is the share of the backpack's capacity stat in use. With a capacity stat
            // of 10 and 4 items, free is 6, so the damage is (10 - 6) / 10 = 0.4. An empty
            // backpack takes no damage.
            float free = player.inventory.BackpackCapacity - player.inventory.BackpackItemsCount();
            float max = ((EquipmentCardInfo)player.inventory.GetEquipment(EquipmentType.Backpack)[0].cardInfo).GetStatModifier(StatType.Capacity).value;
            if (free < max)
                player.DamageEquipment(EquipmentType.Backpack, (max - free) / max);
        }

        // The backpack is always emptied on going up, whether or not it took damage.
        player.inventory.EmptyBackpack();

        LoadLevel(CurrentLevel.Number + 1);

        player.Init(CurrentLevel.GetRoom(CurrentLevel.startCell), Direction.Left, false);

        UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_FLOOR_UP", new string[1] { "" + CurrentLevel.Number }, ConsoleMessageType.Regular));
        MakeTurn();

        eventsTracker.OnReachedFloor(currentLevel,ActivePlayer);

    }

    /// <summary>
    /// Going down places the player at the lower floor's exit cell, the cell NextLevel left from.
    /// </summary>
    public void PreviousLevel()
    {
        LoadLevel(CurrentLevel.Number - 1);
        player.Init(CurrentLevel.GetRoom(CurrentLevel.exitCell), Direction.Left, false);
        UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_FLOOR_DOWN", new string[1] { "" + CurrentLevel.Number }, ConsoleMessageType.Regular));
        MakeTurn();

        eventsTracker.OnReachedFloor(currentLevel,ActivePlayer);
    }

    /// <summary>
    /// Victory records a fixed score of 100 and submits 100 for a daily challenge, instead of using
    /// GetScore.
    /// </summary>
    public void Victory()
    {
        if (eventsTracker.Data.difficulty == Difficulty.Casual)
            UnlockAchievement("victory1");
        else if (eventsTracker.Data.difficulty == Difficulty.Extreme)
            UnlockAchievement("victory3");
        else
            UnlockAchievement("victory2");

        SaveRecord(eventsTracker.OnGameOver(100, player), eventsTracker.Data.difficulty);

        SoundManager.Play(victorySound);
        SaveLoad.Delete(isDailyChallenge);
        UIManager.Instance.SetScreen(ScreenType.GameOver, true);

        if (isDailyChallenge)
        {
            FinalizeDailyChallenge(100);
        }

        StopGame();
    }
    
    /// <summary>
    /// Loaded from storage once per difficulty and then served from recordsData. A missing record
    /// or a failed load yields an empty RecordsData for that difficulty.
    /// </summary>
    public RecordsData Records(Difficulty difficulty)
    {
        
        if (recordsData[(int)difficulty] == null)
        {

            if (SaveLoad.RecordExists(difficulty))
            {
                RecordsData tempRecords = SaveLoad.LoadRecords(difficulty);
                if (tempRecords == null)
                {
                    recordsData[(int)difficulty] = new RecordsData(difficulty);
                }
                else
                {
                    recordsData[(int)difficulty] = tempRecords;
                }
            }
            else
            {
                recordsData[(int)difficulty] = new RecordsData(difficulty);
            }
        }

        return recordsData[(int)difficulty];
    }

    void SaveRecord(EventsDataContainer dataContainer, Difficulty difficulty)
    {
        Records(difficulty).Add(dataContainer);
    }

    /// <summary>
    /// Once cleared, SaveGame, OnApplicationQuit and OnApplicationPause write nothing for the ended
    /// run.
    /// </summary>
    public void StopGame()
    {
        isPlaying = false;
        isDailyChallenge = false;
    }

    /// <summary>
    /// The save for this mode is deleted, so Continue cannot resume a lost run. GetScore runs again
    /// for the daily submission and takes a fresh snapshot each time.
    /// </summary>
    public void GameOver()
    {
        var data = eventsTracker.OnGameOver(GetScore(), player);
        UIManager.Instance.SetScreen(ScreenType.GameOver, true);
        SaveRecord(data, eventsTracker.Data.difficulty);
        SaveLoad.Delete(isDailyChallenge);
        if (isDailyChallenge)
        {
            FinalizeDailyChallenge(GetScore());
        }
        StopGame();
    }

    /// <summary>
    /// Asks the cloud script first. The score is posted only from its callback, and no error
    /// callback is given for this call.
    /// </summary>
    public void FinalizeDailyChallenge(int score)
    {
        dailyChallengeScore = score;
        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
        {
            FunctionName = "isDailyChallengeAvailable"
                           
        }, OnDailyChallengeRequest, null);
    }

    void OnDailyChallengeRequest(ExecuteCloudScriptResult result)
    {
        object messageValue;
        ((PlayFab.Json.JsonObject)result.FunctionResult).TryGetValue("messageValue", out messageValue);
        // Only a reply of exactly "false" leads to a post. The same score is then sent to both the
        // daily and the global statistic, and failures are only logged.
        if (messageValue.ToString() == "false")
        {

            var request = new UpdatePlayerStatisticsRequest();
            request.Statistics = new List<StatisticUpdate>();

            request.Statistics.Add(new StatisticUpdate
            {
                StatisticName = "Daily challenge",
                Value = dailyChallengeScore

            });

            request.Statistics.Add(new StatisticUpdate
            {
                StatisticName = "Global leaderboard",
                Value = dailyChallengeScore

            });
            PlayFabClientAPI.UpdatePlayerStatistics(request,
                (UpdatePlayerStatisticsResult statisticsResult) =>
                {
                },
                (PlayFabError error) =>
                {
                    Debug.Log(error);
                });

        }
    }



    /// <summary>
    /// Score = 99 × (floors visited − 1 + discovered size of the last visited floor) / MaxLevel,
    /// cut to an int. With 3 floors visited, nothing discovered on the last one and MaxLevel 10, 99
    /// × 2 / 10 = 19.8 gives 19. It snapshots first, so the discovered size is current.
    /// </summary>
    public int GetScore()
    {
        // Create snapshot will level discovered part
        CreateSnapshot();
        return (int)(99 * (gameData.levelsData.Count - 1 + gameData.levelsData[gameData.levelsData.Count - 1].GetLevelDiscoveredSize()) / MaxLevel);
    }

    /// <summary>
    /// Always loads the regular save slot; daily challenges are never resumed. The ambient clip is
    /// chosen from the loaded seed, so it matches the original run.
    /// </summary>
    public void ContinueGame()
    {
        isDailyChallenge = false;
        skillsPopup.ResetSkills();
        SetState(SaveLoad.Load(false));
        SoundManager.Play(ambientSound, ambientSound.Clip(gameData.seed)); // Play ambient sound
        UIManager.Instance.SetScreen(ScreenType.GameLevel, true);
        isPlaying = true;

        UIManager.Instance.levelCamera.SetNormalZoom();
    }
    
    /// <summary>
    /// Snapshot first, so the file holds the live state, then save to the daily or regular slot.
    /// </summary>
    public void SaveGame()
    {
        if (isPlaying)
        {
            CreateSnapshot();
            SaveLoad.Save(gameData, isDailyChallenge);
        }
    }


    /// <summary>
    /// The counter rises even when no one is subscribed. Subscribers are the handlers added since
    /// the last DestroyCurrentLevel.
    /// </summary>
    public void MakeTurn()
    {

        TurnNumber++;
        if (onLevelTurnWasMade != null)
        {
            onLevelTurnWasMade();
        }
    }

    /// <summary>
    /// A dead player cannot pass a turn: no message is written and no turn happens.
    /// </summary>
    public void Wait()
    {
        if(!ActivePlayer.IsDead)
        {
            UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_WAIT"));
            MakeTurn();
        }
    }

    public void TryPerformAction(SkillType type)
    {
        battleManager.PerformPlayerAction(type);
    }

    /// <summary>
    /// Checked in order. Hunger of 25 or less refuses sleep. Full health with none of NeedRest,
    /// Tired or Hangover also refuses. Full health with one of those offers only Rest. Below full
    /// health without NeedRest or Tired offers only Rest and heal. Otherwise both are offered, for
    /// example when hurt and Tired.
    /// </summary>
    public void TrySleep()
    {
        if (player.Hunger <= 25.0f)
        {
            UIManager.Instance.ShowDialog(new ModalDialogDetails(LocalizationManager.GetTranslation("MESSAGE_TOO_HUNGRY_TO_SLEEP"), new EventButtonDetails(LocalizationManager.GetTranslation("CONTINUE"))));
            return;
        }

        if (player.MaxHealth == player.Health && !ActivePlayer.HasStatus(StatusType.NeedRest)
            && !ActivePlayer.HasStatus(StatusType.Tired) && !ActivePlayer.HasStatus(StatusType.Hangover))
        {
            UIManager.Instance.ShowDialog(new ModalDialogDetails(LocalizationManager.GetTranslation("MESSAGE_DO_NOT_WANT_TO_SLEEP"), new EventButtonDetails(LocalizationManager.GetTranslation("CONTINUE"))));
            return;
        }

        if (player.MaxHealth == player.Health)
        {
            UIManager.Instance.ShowDialog(
                new ModalDialogDetails(LocalizationManager.GetTranslation("MESSAGE_SLEEP")
                    , new EventButtonDetails(LocalizationManager.GetTranslation("REST")
                    , new UnityAction(player.Sleep))
                    , new EventButtonDetails(LocalizationManager.GetTranslation("EXIT"))));
        
            return;
        }

        if (!ActivePlayer.HasStatus(StatusType.NeedRest) && !ActivePlayer.HasStatus(StatusType.Tired))
        {
            UIManager.Instance.ShowDialog(
                new ModalDialogDetails(LocalizationManager.GetTranslation("MESSAGE_SLEEP")
                    , new EventButtonDetails(LocalizationManager.GetTranslation("REST_AND_HEAL")
                    , new UnityAction(player.SleepAndHeal))
                    , new EventButtonDetails(LocalizationManager.GetTranslation("EXIT"))));
        }
        else
        {
            UIManager.Instance.ShowDialog(
                new ModalDialogDetails(LocalizationManager.GetTranslation("MESSAGE_SLEEP")
                , new EventButtonDetails(LocalizationManager.GetTranslation("REST")
                , new UnityAction(player.Sleep))
                , new EventButtonDetails(LocalizationManager.GetTranslation("REST_AND_HEAL")
                , new UnityAction(player.SleepAndHeal))
                , new EventButtonDetails(LocalizationManager.GetTranslation("EXIT"))));
        }
    }

    /// <summary>
    /// Returns each of the four neighbouring cells (+x, −x, +y, −y) that the current room has no
    /// connection to. Existing rooms are not excluded.
    /// </summary>
    public List<Cell> ValidMiningLocations()
    {
        List<Cell> locations = new List<Cell>();

        if (!ActivePlayer.LocationRoom.IsConnected(ActivePlayer.LocationRoom.location + new Cell(1, 0), true))
            locations.Add(ActivePlayer.LocationRoom.location + new Cell(1, 0));

        if (!ActivePlayer.LocationRoom.IsConnected(ActivePlayer.LocationRoom.location + new Cell(-1, 0), true))
            locations.Add(ActivePlayer.LocationRoom.location + new Cell(-1, 0));

        if (!ActivePlayer.LocationRoom.IsConnected(ActivePlayer.LocationRoom.location + new Cell(0, 1), true))
            locations.Add(ActivePlayer.LocationRoom.location + new Cell(0, 1));

        if (!ActivePlayer.LocationRoom.IsConnected(ActivePlayer.LocationRoom.location + new Cell(0, -1), true))
            locations.Add(ActivePlayer.LocationRoom.location + new Cell(0, -1));

        return locations;
    }

    /// <summary>
    /// With Discoverer, every Unknown room on the floor is a target. Otherwise only those connected
    /// to the player's room are.
    /// </summary>
    public List<Room> ValidRoomRevealLocations()
    {
        if (ActivePlayer.HasSkill(SkillType.Discoverer))
            return CurrentLevel.GetRooms(RoomType.Unknown, true);

        List<Room> locations = new List<Room>();

        foreach (Room room in CurrentLevel.GetRooms(RoomType.Unknown, true))
        {
            if(ActivePlayer.LocationRoom.IsConnected(room))
                locations.Add(room);
        }

        return locations;
    }

    /// <summary>
    /// Without Utility equipment mining does nothing: no event, no damage and no turn.
    /// </summary>
    public void Mine(Cell targetCell)
    {
        // Play sound for mine only if we are really going to break way
        if (!ActivePlayer.inventory.IsEquipped(EquipmentType.Utility))
            return;

        eventsTracker.OnRoomMined();
        SoundManager.PlayOneShot(ActivePlayer.audioSource, ActivePlayer.miningSound);
        // Each dig damages the utility item by 1.0, the same amount every time.
        ActivePlayer.DamageEquipment(EquipmentType.Utility, 1.0f);

        // Create room
        if (CurrentLevel.GetRoom(targetCell) == null)
            CurrentLevel.GenerateRoom(RoomType.Cave, targetCell);
        else if (!CurrentLevel.GetRoom(targetCell).IsVisible)
            UnlockAchievement("newpath");


        // Make connection between rooms, if NOT we have researched skill for more precise digging and target room is behind another vertical connection
        if (ActivePlayer.GetSkill(SkillType.Mine).level == 1 && (targetCell - ActivePlayer.LocationRoom.location).ToDirection().IsDirectionVertical())
        {
            // The one-way link always runs from the higher y cell to the lower. With the player at
            // (2,3) digging to (2,4), it goes from (2,4) to (2,3). InstallLadder can later make
            // such a link two-way.
            if (targetCell.y > ActivePlayer.LocationRoom.location.y)
                CurrentLevel.GenerateConnection(targetCell, ActivePlayer.LocationRoom.location, false);
            else
                CurrentLevel.GenerateConnection(ActivePlayer.LocationRoom.location, targetCell, false);
        }
        else
            CurrentLevel.GenerateConnection(ActivePlayer.LocationRoom.location, targetCell, true);

        // Reveal new locations
        ActivePlayer.LocationRoom.UnlockVisionAround(true);

        // A dig costs one turn, taken after the connection and vision are updated.
        MakeTurn();
    }

    /// <summary>
    /// Same steps as Resurrect, but for any Character.
    /// </summary>
    public void TeleportToRandomRoom(Character character)
    {
        Room randomRoom = CurrentLevel.GetRandomHiddenRoom();

        if (randomRoom.Type == RoomType.Unknown)
            randomRoom = CurrentLevel.ReplaceRoom(randomRoom, null, true, false, true, true, false, false);

        if (randomRoom.HasEnemy)
            DestroyImmediate(randomRoom.RoomCharacter.gameObject);

        character.Move(randomRoom, true);
    }

    /// <summary>
    /// Returns whether a ladder was placed.
    /// </summary>
    public bool InstallLadder()
    {
        RoomConnection connection = ActivePlayer.LocationRoom.GetConnection(ActivePlayer.LocationRoom.location + new Cell(0, 1));

        // A ladder can be placed only when the room has a hole above and the connection from that
        // cell leads into this room. Placing it makes the connection two-way and shows the room above.
        if (ActivePlayer.LocationRoom.HasHoleAbove() && connection.ToRoom == ActivePlayer.LocationRoom)
        {
            connection.IsBilateral = true;
            ActivePlayer.LocationRoom.UnlockVisionAround();
            eventsTracker.OnPutLadder(connection.FromRoom.Type);
            return true;
        }
        return false;
    }
    /// <summary>
    /// A delay of exactly 0 runs the function and callback at once, in the same call. Any other
    /// delay runs them after that many scaled seconds in a coroutine on this object.
    /// </summary>
    public void DelayFunction(System.Action function, float delay, System.Action callback = null)
    {
        if (delay == 0.0f)
        {
            function();
            if(callback != null)
                callback();
        }
        else
            StartCoroutine(DelayFunctionCoroutine(function, delay, callback));
    }

    /// <summary>
    /// A zero delay runs at once and leaves musicCoroutine unchanged. Otherwise the new handle
    /// replaces any earlier one.
    /// </summary>
    public void DelayMusicPlaylist(System.Action function, float delay)
    {
        if (delay == 0.0f)
        {
            function();
        }
        else
        {

            musicCoroutine = StartCoroutine(DelayMusicPlaylistCoroutine(function, delay));
        }
    }

    /// <summary>
    /// Stops only the latest stored playlist coroutine. The handle is kept, so calling this again
    /// stops the same coroutine again.
    /// </summary>
    public void StopDelayMusicPlaylist()
    {
        if (musicCoroutine != null)
        {
            StopCoroutine(musicCoroutine);
        }
    }

    IEnumerator DelayMusicPlaylistCoroutine(System.Action function, float delay)
    {

        yield return new WaitForSeconds(delay);
        function();       
    }

    IEnumerator DelayFunctionCoroutine(System.Action function, float delay, System.Action callback)
    {
        yield return new WaitForSeconds(delay);
        function();
        if(callback != null)
            callback();
    }

    /// <summary>
    /// Puts the callback off until the end of the current frame, after rendering, rather than by a
    /// time delay.
    /// </summary>
    public void DelayFunction(System.Action callback)
    {
        StartCoroutine(DelayFunctionCoroutine(callback));
    }

    IEnumerator DelayFunctionCoroutine(System.Action callback)
    {
        yield return new WaitForEndOfFrame();
        callback();
    }
}
