using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Scene hub of the interface: switches screens, shows the modal dialog, routes console lines,
/// applies settings and language, and places the mining and room-transform markers on the level.
/// </summary>
public class UIManager : MonoBehaviour, ISerializable {
	private static UIManager instance;

	public CameraBehavior levelCamera;
	public Camera rouletteCamera;
	public ActionQueue uiActionQueue;
	public GameObject fpsCounter;
	public LanguageList supportedLanguages;

	public SoundEntity recycleSound;
	public SoundEntity shopBuySound;
	public SoundEntity shopSellSound;
	public SoundEntity equipSound;

	[SerializeField] private List<UIScreen> screens;
	[SerializeField] private GameConsole[] consoles;
	[SerializeField] private SettingController[] settings;

	[SerializeField] private CanvasGroup uiCanvasGroup;
	[SerializeField] private GameObject strips;
	[SerializeField] private CanvasScaler canvasScaler;
	[SerializeField] private Vector2 referenceResolution = new Vector2(1920, 1080);
	[SerializeField] private float scaleUpFactor = 1.25f;
	// The low-pass filter on the music source (an AudioLowPassFilter in the scene).
	[SerializeField] private Behaviour musicLowPassFilter;

	[SerializeField] private CanvasGroup dialog;
	[SerializeField] private Text dialogQuestionText;
	[SerializeField] private Image dialogQuestionImage;
	[SerializeField] private Transform dialogContentHolder;
	[SerializeField] private Button[] dialogButtons;
	[SerializeField] private Text[] dialogButtonTexts;
	[SerializeField] private float dialogFadeTime = 0.3f;

	[SerializeField] private UICancelRoom miningMarkerPrefab;
	[SerializeField] private UITransformRoom transformMarkerPrefab;
	// Notes are the terms NOTE_1 .. NOTE_<notesNumber>.
	[SerializeField] private int notesNumber = 1;

	private UIScreen currentScreen;
	private ScreenType currentScreenType;
	private bool isUIEnabled = true;
	private UIData uiData = new UIData();
	private bool isDialogFadingOut;
	private bool isDialogOpen;
	private bool isMining;
	private List<UICancelRoom> miningMarkers = new List<UICancelRoom>();
	private List<UITransformRoom> transformMarkers = new List<UITransformRoom>();

	public static UIManager Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<UIManager>();
			}
			return instance;
		}
	}

	public static bool IsPointerOverUI {
		get { return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(); }
	}

	public static Vector3 MouseToWorldPosition {
		get { return Camera.main.ScreenToWorldPoint(Input.mousePosition); }
	}

	public ScreenType CurrentScreen {
		get { return currentScreenType; }
	}

	public bool CurrentScreenBlurred {
		get { return currentScreen != null && currentScreen.IsBlurred; }
	}

	public bool IsUIEnabled {
		get { return isUIEnabled; }
	}

	public SlideScreen SlideScreen {
		get { return (SlideScreen)GetScreen(ScreenType.TextSlide); }
	}

	/// <summary>
	/// The canvas size in UI units, as the scaler gives it for the current screen.
	/// </summary>
	public Vector2 CanvasResolution {
		get {
			Vector2 reference = canvasScaler.referenceResolution;
			float logScale = Mathf.Lerp((float)Math.Log(Screen.width / reference.x, 2), (float)Math.Log(Screen.height / reference.y, 2), canvasScaler.matchWidthOrHeight);
			return new Vector2(Screen.width, Screen.height) / (float)Math.Pow(2, logScale);
		}
	}

	private void Start() {
		foreach (SettingController setting in settings) {
			setting.UpdateUI();
			setting.SettingAction();
		}
		foreach (UIScreen screen in screens) {
			screen.Hide();
		}
		dialog.gameObject.SetActive(false);
		SetScreen(ScreenType.MainMenu, false);
	}

	#region Screens

	UIScreen GetScreen(ScreenType type) {
		return screens.Find(s => s.GetScreenType() == type);
	}

	/// <summary>
	/// CurrentScreen is set before Show, because Show reads CurrentScreenBlurred through the camera
	/// blur; the screen being shown is never hidden first.
	/// </summary>
	public void SetScreen(ScreenType type, bool isFading = true) {
		UIScreen screen = GetScreen(type);
		if (currentScreen != null && currentScreen != screen) {
			currentScreen.Hide(isFading);
		}
		if (type != ScreenType.GameLevel) {
			ToggleMining(false);
			ClearTransformMarkers();
		}
		currentScreen = screen;
		currentScreenType = type;
		screen.Show(isFading);
		TutorialManager.Instance.OnScreenChange(type);
	}

	// A hidden screen refreshes when it is shown (UIScreen.Show), so only a visible one is updated now.
	public void UpdateScreen(ScreenType type) {
		UIScreen screen = GetScreen(type);
		if (screen.gameObject.activeSelf)
			screen.UpdateData();
	}

	public void HidePopups(ScreenType type) {
		GetScreen(type).HidePopups();
	}

	public void ToggleUI(bool active) {
		isUIEnabled = active;
		uiCanvasGroup.alpha = active ? 1f : 0f;
		uiCanvasGroup.interactable = active;
		uiCanvasGroup.blocksRaycasts = active;
	}

	/// <summary>
	/// While the UI is hidden the strips change only when forced.
	/// </summary>
	public void ToggleStrips(bool active, bool force) {
		if (force || isUIEnabled) {
			strips.SetActive(active);
		}
	}

	#endregion

	#region Dialog

	/// <summary>
	/// A new dialog replaces an open one. Each button closes the dialog, then runs its action, so
	/// an action may open the next dialog.
	/// </summary>
	public void ShowDialog(ModalDialogDetails details) {
		ClearDialogContent();
		iTween.Stop(gameObject);
		// The open dialog counts as a popup, so screen shortcuts and Cancel wait for it.
		if (!isDialogOpen) {
			UIPopup.activePopupsNum++;
		}
		isDialogOpen = true;
		isDialogFadingOut = details.isFadingOut;

		dialogQuestionText.text = details.question;
		dialogQuestionImage.sprite = details.questionSprite;
		dialogQuestionImage.gameObject.SetActive(details.questionSprite != null);
		dialogContentHolder.gameObject.SetActive(details.contentObjects != null);
		if (details.contentObjects != null) {
			foreach (GameObject contentObject in details.contentObjects) {
				contentObject.transform.SetParent(dialogContentHolder, false);
			}
		}

		EventButtonDetails[] buttons = { details.button1Details, details.button2Details, details.button3Details };
		for (int i = 0; i < dialogButtons.Length; i++) {
			dialogButtons[i].gameObject.SetActive(buttons[i] != null);
			dialogButtons[i].onClick.RemoveAllListeners();
			if (buttons[i] == null) {
				continue;
			}
			dialogButtonTexts[i].text = buttons[i].buttonTitle;
			UnityEngine.Events.UnityAction action = buttons[i].action;
			dialogButtons[i].onClick.AddListener(() => {
				CloseDialog();
				if (action != null) {
					action();
				}
			});
		}

		dialog.interactable = true;
		dialog.gameObject.SetActive(true);
		if (details.isFadingIn) {
			dialog.alpha = 0f;
			iTween.ValueTo(gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutCubic, "from", 0f, "to", 1f, "time", dialogFadeTime, "onupdate", "UpdateDialogAlpha"));
		} else {
			dialog.alpha = 1f;
		}
	}

	void CloseDialog() {
		UIPopup.activePopupsNum--;
		isDialogOpen = false;
		if (isDialogFadingOut) {
			dialog.interactable = false;
			iTween.ValueTo(gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutCubic, "from", dialog.alpha, "to", 0f, "time", dialogFadeTime, "onupdate", "UpdateDialogAlpha", "oncomplete", "OnDialogFadeOut"));
		} else {
			OnDialogFadeOut();
		}
	}

	void OnDialogFadeOut() {
		ClearDialogContent();
		dialog.interactable = true;
		dialog.gameObject.SetActive(false);
	}

	void UpdateDialogAlpha(float alpha) {
		dialog.alpha = alpha;
	}

	void ClearDialogContent() {
		for (int i = dialogContentHolder.childCount - 1; i >= 0; i--) {
			Destroy(dialogContentHolder.GetChild(i).gameObject);
		}
	}

	public void ShowRandomNote() {
		ShowDialog(new ModalDialogDetails(LocalizationManager.GetTranslation("NOTE_" + UnityEngine.Random.Range(1, notesNumber + 1)),
			new EventButtonDetails(LocalizationManager.GetTranslation("CONTINUE"))));
	}

	#endregion

	#region Consoles

	GameConsole GetConsole(ConsoleType type) {
		return consoles.First(c => c.Type == type);
	}

	public void WriteConsole(ConsoleType type, ConsoleMessage message, float delay = 0f) {
		GetConsole(type).WriteMessage(message, delay);
	}

	public void WriteConsole(ConsoleType type, string messageKey, float delay = 0f) {
		WriteConsole(type, new ConsoleMessage(messageKey), delay);
	}

	/// <summary>
	/// Goes to the battle console on the battle screen and to the level console elsewhere.
	/// </summary>
	public void WriteConsole(ConsoleMessage message, float delay = 0f) {
		WriteConsole(currentScreenType == ScreenType.Battle ? ConsoleType.Battle : ConsoleType.Level, message, delay);
	}

	public void ClearConsole(ConsoleType type) {
		GetConsole(type).Clear();
	}

	#endregion

	#region State

	public IData GetState() {
		return uiData;
	}

	/// <summary>
	/// Row (int)ConsoleType holds that console's lines, oldest first; unused cells stay null.
	/// </summary>
	public void SetState(IData data) {
		uiData = (UIData)data;
		foreach (GameConsole console in consoles) {
			List<ConsoleMessage> messages = new List<ConsoleMessage>();
			for (int i = 0; i < uiData.consoleMessages.GetLength(1); i++) {
				if (uiData.consoleMessages[(int)console.Type, i] != null) {
					messages.Add(uiData.consoleMessages[(int)console.Type, i]);
				}
			}
			console.LoadData(messages);
		}
	}

	public void CreateSnapshot() {
		uiData.consoleMessages = new ConsoleMessage[Enum.GetValues(typeof(ConsoleType)).Length, GameConsole.MAX_LINES];
		foreach (GameConsole console in consoles) {
			for (int i = 0; i < console.Messages.Count && i < GameConsole.MAX_LINES; i++) {
				uiData.consoleMessages[(int)console.Type, i] = console.Messages[i];
			}
		}
	}

	#endregion

	#region Level markers

	public void ToggleMining() {
		ToggleMining(!isMining);
	}

	/// <summary>
	/// Puts a marker on each cell the player can dig to; a tap on one digs there and ends mining.
	/// </summary>
	public void ToggleMining(bool active) {
		isMining = active;
		// Markers go with the level holder when a floor is left, so some may be destroyed already.
		foreach (UICancelRoom marker in miningMarkers) {
			if (marker != null) {
				Destroy(marker.gameObject);
			}
		}
		miningMarkers.Clear();

		if (!active) {
			return;
		}
		ClearTransformMarkers();
		foreach (Cell cell in GameManager.Instance.ValidMiningLocations()) {
			UICancelRoom marker = Instantiate(miningMarkerPrefab, GameManager.Instance.levelGenerator.levelHolder.transform);
			marker.Init(cell, () => {
				ToggleMining(false);
				GameManager.Instance.Mine(cell);
			});
			miningMarkers.Add(marker);
		}
	}

	/// <summary>
	/// A room card placed from the inventory: a marker on every room it may reveal.
	/// </summary>
	public void ToggleRoomTransform(bool active, Card card) {
		ToggleRoomTransform(active, GameManager.Instance.ValidRoomRevealLocations(), card);
	}

	public void ToggleRoomTransform(bool active, Room room, Card card) {
		ToggleRoomTransform(active, new List<Room> { room }, card);
	}

	/// <summary>
	/// A tap on a marker spends the card and reveals that room as the card's room type.
	/// </summary>
	void ToggleRoomTransform(bool active, List<Room> rooms, Card card) {
		ClearTransformMarkers();
		if (!active) {
			return;
		}
		ToggleMining(false);
		foreach (Room room in rooms) {
			UITransformRoom marker = Instantiate(transformMarkerPrefab, GameManager.Instance.levelGenerator.levelHolder.transform);
			marker.Init(room.location, () => {
				ClearTransformMarkers();
				GameManager.Instance.ActivePlayer.inventory.RemoveCard(card);
				GameManager.Instance.UnlockRoom(room, ((RoomCardInfo)card.cardInfo).roomType);
			}, card.cardInfo.image);
			transformMarkers.Add(marker);
		}
	}

	void ClearTransformMarkers() {
		foreach (UITransformRoom marker in transformMarkers) {
			if (marker == null) {
				continue;
			}
			// Markers hide the sprite mask of the room below them; it comes back with the marker gone.
			Room room = GameManager.Instance.CurrentLevel.GetRoom(marker.Location);
			if (room != null) {
				room.ToggleSpriteMask(true);
			}
			Destroy(marker.gameObject);
		}
		transformMarkers.Clear();
	}

	#endregion

	#region Settings and language

	public bool IsSettingActive(SettingType type) {
		foreach (SettingController setting in settings) {
			if (setting.Type == type) {
				return setting.SettingActive;
			}
		}
		return false;
	}

	public void ToggleSound(bool active) {
		GameManager.Instance.sfxSource.mute = !active;
		GameManager.Instance.uiSource.mute = !active;
		GameManager.Instance.ambientSource.mute = !active;
	}

	public void ToggleMusic(bool active) {
		GameManager.Instance.musicSource.mute = !active;
	}

	public void ToggleLowpass(bool active) {
		musicLowPassFilter.enabled = active;
	}

	/// <summary>
	/// A smaller reference resolution makes every element of the canvas bigger.
	/// </summary>
	public void ScaleUpUI(bool active) {
		canvasScaler.referenceResolution = active ? referenceResolution / scaleUpFactor : referenceResolution;
	}

	public void SwitchToLandscape() {
		foreach (IAdaptiveUI adaptiveUI in screens.OfType<IAdaptiveUI>()) {
			adaptiveUI.SwitchToLandscape();
		}
	}

	/// <summary>
	/// Inactive parts are reached through the screens held here and this object's own children,
	/// the others through the active scene.
	/// </summary>
	public void UpdateLanguage(string languageCode) {
		LocalizationManager.CurrentLanguageCode = languageCode;

		// Hidden screens and popups too, so they show the new language when they open. A hidden stats
		// popup fills itself when shown, and a shopkeeper's (whose stats throw) never is.
		foreach (IMultilingual multilingual in FindObjectsOfType<MonoBehaviour>(true).Where(m => m.gameObject.activeInHierarchy || m as StatsPopup == null).OfType<IMultilingual>()) {
			multilingual.UpdateLanguage();
		}
		foreach (SettingController setting in settings) {
			setting.UpdateUI();
		}
	}

	#endregion

	#region Helpers

	public static string ToRoman(int number) {
		int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
		string result = "";
		for (int i = 0; i < values.Length; i++) {
			while (number >= values[i]) {
				result += numerals[i];
				number -= values[i];
			}
		}
		return result;
	}

	/// <summary>
	/// Sizes are given for a 1080 pixel high screen; the same share of pixels keeps them pixel perfect.
	/// </summary>
	public static float ScaleCameraSizeToFullHD(float size) {
		return size * Screen.height / 1080f;
	}

	/// <summary>
	/// Values are given for 16:9; a narrower screen widens them so the same width stays in view.
	/// </summary>
	public static float NormalizeCameraTo16x9Resolution(float value) {
		return value * (16f / 9f) / ((float)Screen.width / Screen.height);
	}

	/// <summary>
	/// Black text on light backgrounds, white on dark ones (by perceived brightness).
	/// </summary>
	public static Color AdjustTextColorToBackground(Color background) {
		return background.r * 0.299f + background.g * 0.587f + background.b * 0.114f > 0.5f ? new Color(0f, 0f, 0f) : Color.white;
	}

	#endregion
}
