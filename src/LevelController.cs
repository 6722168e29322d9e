/*
 * Runs a Klondike-layout solitaire board: it deals cards into seven tableau columns, a stock, a
 * waste and four foundations, turns pointer input into CardAction records, and plays them out with
 * DOTween animations. Player moves are pushed onto an undo stack, then run through RunCardAction,
 * which updates score, move count and the clock, checks for a win and tracks whether any hint move
 * is left. UndoCardAction reverses an action popped from that stack. Flags such as isAnimating,
 * isDragging, isAutoCompleting and isShowingDialog gate Update, so input, automatic hints and bar
 * hiding pause during animations and dialogs. Around this game loop the class opens and closes
 * panels, plays audio, reports analytics, and loads and shows ads at points in the game's
 * lifecycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using IxriTra;

/// <summary>
/// Awake publishes this component's GameObject through the static level field.
/// </summary>
public class LevelController : MonoBehaviour
{
	[Header("Prefabs & GameObjects")]
	public GameObject cardPrefab;

	public GameObject highlightPrefab;

	public GameObject magicWandPrefab;

	public Text scoreText;

	public Text timeText;

	public Text gameModeText;

	public GameObject reuseSlot;

	public GameObject arrowUp;

	public GameObject bottomBar;

	public GameObject magicbutton;

	public GameObject netErrorDlg;

	public GameObject titlePrefab;

	public GameObject howToPlayPrefab;

	public GameObject autoCollectButton;

	public GameObject floatingVideoButton;

	[Header("Panels")]
	public GameObject autoCompletePanel;

	public GameObject gameOverPanel;

	public GameObject optionsPanel;

	public GameObject playMenuPanel;

	public GameObject themePanel;

	public GameObject newGameADPanel_Full;

	public GameObject maskPanel;

	public GameObject magicstorePanel;

	public GameObject loadingPanel;

	public GameObject titlePanel;

	public GameObject gameModePanel;

	public GameObject loseDialogPanel;

	public GameObject pausePanel;

	[Header("Audios")]
	public AudioClip[] scoreAudioClips;

	public AudioSource scoreAudio;

	public AudioSource collectAudio;

	public AudioSource crownEarnedAudio;

	public AudioSource popAudio;

	public AudioSource closeAudio;

	public AudioSource switchAudio;

	public AudioSource dingAudio;

	public AudioSource dateSelAudio;

	public AudioSource hintAudio;

	public AudioSource stockclickAudio;

	[Header("Particle System")]
	public ParticleSystem boomParticleSystem;

	public ParticleSystem autoParticleSystem;

	[Header("ADs")]
	public Button newGameCallToAction_Full;

	public Button newGameActionButton_Full;

	public Button newGameIconButton_Full;

	public Button menuADActionButton;

	public GameObject newGameImpression;

	public GameObject menuADImpressiomPrefab;

	/// <summary>
	/// Full card extents in world units. CardIntersect treats two cards as overlapping when their
	/// centres differ by less than these, and CardContainsPoint uses half of them (0.72 and 1.09)
	/// for point hits.
	/// </summary>
	private const float CARD_WIDTH = 1.44f;

	private const float CARD_HEIGHT = 2.18f;

	private const float CARD_HIGHLIGHT_HEIGHT = 2.48f;

	/// <summary>
	/// Vertical step below a face-down tableau card. GetCardPosition uses REVEALED_PILE_SPACE_V
	/// below face-up cards, so hidden cards overlap twice as tightly.
	/// </summary>
	private const float PILE_SPACE_V = 0.34f;

	private const float PILE_SPACE_H = 0.085f;

	private const float REVEALED_PILE_SPACE_V = 0.68f;

	/// <summary>
	/// Horizontal distance between foundation slots. Slot i sits at foundationPos.x + 1.54 * i, so
	/// slot 3 is at -4.56 + 4.62 = 0.06.
	/// </summary>
	private const float FOUNDATION_SPACE = 1.54f;

	/// <summary>
	/// Horizontal step of the waste fan. The top three waste cards sit at wastePosition, +0.64 and
	/// +1.28; the last offset is twice this value.
	/// </summary>
	private const float WASTE_SPACE = 0.64f;

	/// <summary>
	/// Y of the first card in every tableau column. HandleTouchUpdate also treats a tap below it
	/// that hits no card or bar control as a request to toggle the bottom bar.
	/// </summary>
	private const float PILE_START_Y = 4.58f;

	/// <summary>
	/// While a banner is loaded, taps at or below this y do not toggle the bottom bar.
	/// </summary>
	private const float BANNER_TOP = -8.17f;

	/// <summary>
	/// Sorting-order base that lifts held, hinted or flying cards above pile cards. The i-th card
	/// of a held run gets DRAG_ORDER + i.
	/// </summary>
	private const int DRAG_ORDER = 100;

	/// <summary>
	/// Base sorting order for stock cards, so stock card k uses order 30 + k.
	/// </summary>
	private const int STOCK_ORDER = 30;

	/// <summary>
	/// Tween length for a normal move. AUTO_ACTION_DURATION replaces it during auto-complete and is
	/// also the delay between auto-complete steps.
	/// </summary>
	private const float ACTION_DURATION = 0.2f;

	private const float AUTO_ACTION_DURATION = 0.1f;

	/// <summary>
	/// Local y of the bottom bar while it is shown. SwitchBottomBar moves it to -1062 when hidden,
	/// and MAGIC_BUTTON_X likewise pairs with 641.
	/// </summary>
	private const float BOTTOM_BAR_Y = -876f;

	private const float MAGIC_BUTTON_X = 441f;

	/// <summary>
	/// Seconds after a reset before the next automatic hint. ShowHint and ResetAutoHintTime combine
	/// it with AUTO_HINT_COUNT into short bursts of hints.
	/// </summary>
	private const float AUTO_HINT_INTERVAL = 15f;

	/// <summary>
	/// Seconds without a reset after which Update hides the bottom bar. Each
	/// ResetAutoHideBottomTime call pushes this deadline out again.
	/// </summary>
	private const float AUTO_HIDE_BOTTOM_INTERVAL = 10f;

	private const float AUTO_HINT_COUNT = 2f;

	private const float ANIMATION_DURATION = 0.2f;

	private const float FLOATINGVIDEO_BUTTON_X = -415f;

	/// <summary>
	/// Every card of the current deal in dealing order. InitializeCards deals the tableau and then
	/// the stock from it, and a retry or quick replay deals the same list again.
	/// </summary>
	private List<Card> cards;

	/// <summary>
	/// Undo history. Player, magic and stock actions are pushed before RunCardAction runs them, and
	/// OnUndoClick pops and reverses the newest. Auto-complete steps are never pushed.
	/// </summary>
	private Stack<CardAction> actions;

	/// <summary>
	/// Seven columns. Index 0 of each list is the deepest card, and the last element is the top
	/// card that others can be played on.
	/// </summary>
	private List<Card>[] tableauStacks;

	/// <summary>
	/// Stock pile. Index 0 is the next card PopStockStack draws, and undoing a draw reinserts cards
	/// at the front.
	/// </summary>
	private List<Card> stockCards;

	/// <summary>
	/// Waste pile. The last element is the playable top card, and the last three cards are fanned
	/// on screen.
	/// </summary>
	private List<Card> wasteCards;

	/// <summary>
	/// Four foundation piles. A deal is won when each one holds 13 cards.
	/// </summary>
	private Stack<Card>[] foundationStacks;

	private int totalScore;

	/// <summary>
	/// Elapsed play seconds. Update advances it only while isTimeTicking is set, and the first
	/// action of a deal sets that flag.
	/// </summary>
	private float time;

	private int moves;

	/// <summary>
	/// Number of times the waste has been turned back into the stock in this deal.
	/// ReuseWasteEnabled compares it with the Vegas limit, and the flip-card ad logic uses it to
	/// tell the first pass from the second.
	/// </summary>
	private int reuseStockTimes;

	private GameMode gameMode;

	private bool isDragging;

	/// <summary>
	/// Set at pickup when the card left beneath the held run is face-down. The resulting action
	/// then becomes MoveAndReveal, which flips that card.
	/// </summary>
	private bool revealAfterMoving;

	private List<Card> draggingCards;

	/// <summary>
	/// Origin position minus the pointer at pickup. It is added to the pointer each frame, so the
	/// card stays attached at the point where it was grabbed.
	/// </summary>
	private Vector3 draggingOffset;

	private Vector3 originPosition;

	/// <summary>
	/// Where the held cards came from. For the tableau it holds row and column; for the waste, the
	/// former index with column 0; for a foundation, the count left beneath and the slot.
	/// </summary>
	private CardIndex draggingCardIndex;

	private CardPlaceType draggingOriginType;

	/// <summary>
	/// Time of the pickup. A release within 0.2 seconds with little movement counts as a tap.
	/// </summary>
	private float mouseDownTime;

	private float autoHideBottomTime;

	private float nextAutoHintTime;

	private float lastCollectTime;

	private int lastCollectAudioIndex;

	/// <summary>
	/// Hints shown since the last ResetAutoHintTime. A burst ends once this reaches
	/// AUTO_HINT_COUNT.
	/// </summary>
	private int autoHintCount;

	private bool isTimeTicking;

	private bool isAnimating;

	private bool isPlayingGame;

	private bool isAutoCompleting;

	private bool isShowingDialog;

	private bool isPresentingScene;

	/// <summary>
	/// Whether the auto-collect button was already offered in this deal. Only the first offer
	/// preloads the win ad and logs analytics.
	/// </summary>
	private bool autoDialongShown;

	private bool isShowingHint;

	private bool isMagicAnimating;

	/// <summary>
	/// Consecutive actions after which no hint move exists. Once it exceeds the combined stock and
	/// waste count, cycling the stock no longer helps, and the hint code treats the deal as lost.
	/// </summary>
	private int stockHintCount;

	/// <summary>
	/// True while the quit dialog opened by Escape is up, so a second Escape dismisses it.
	/// </summary>
	private bool dialogCancellable;

	private bool bottomBarHidden;

	private bool isSwitchingBar;

	/// <summary>
	/// RunCardAction sets this before dispatching. Steps that should not count as a move clear it:
	/// a foundation-to-foundation move, a tap with stock and waste both empty, or a recycle that is
	/// not allowed.
	/// </summary>
	private bool shouldAddMoves;

	private bool lastGameWin;

	/// <summary>
	/// Tracks the draw-three confirmation. That dialog uses autoCompletePanel without setting
	/// isShowingDialog, and this flag lets Escape close it.
	/// </summary>
	private bool draw3DialogOpen;

	private bool isTapTitleShowed;

	/// <summary>
	/// Saved by ShowPausePanel and restored by HidePausePanel, together with
	/// beforePauseIsTimeTicking.
	/// </summary>
	private bool beforePauseIsPlayingGame;

	private bool beforePauseIsTimeTicking;

	/// <summary>
	/// Whether networkTime holds a server timestamp. When it does not, OpenMagicStore fetches one
	/// before opening.
	/// </summary>
	private bool getTime;

	private DateTime networkTime;

	private AudioSource errorAudio;

	private AudioSource shuffleAudio;

	private AudioSource moveAudio;

	private AudioSource undoAudio;

	private AudioSource victoryAudio;

	private AudioSource bgAudio;

	/// <summary>
	/// Skips the new-game ad during the next animated deal. Start sets it before the first deal and
	/// ShowGameWinAD sets it after a win ad; a deal clears it when it reaches its ad callback.
	/// </summary>
	private bool ignoreNextNewGameAD;

	/// <summary>
	/// Set when no new-game ad was ready at mid-deal, so the deal's final callback tries again.
	/// </summary>
	private bool shouldShowNewGameADOnEnd;

	private bool shouldShowResumeAD;

	/// <summary>
	/// GameObject of the running controller, assigned in Awake.
	/// </summary>
	public static GameObject level;

	/// <summary>
	/// Starts true and is set again whenever an ad is shown or clicked. The next return to the
	/// foreground then clears it instead of calling ShowResumeAD.
	/// </summary>
	private bool ignoreNextResumeAD = true;

	private MultiBannerAD multiBannerAD;

	private bool isRefreshingBannerAD;

	private bool isBannerADLoaded;

	/// <summary>
	/// Seconds between banner switches. LoadBanner takes the value from the config, with a minimum
	/// of 10.
	/// </summary>
	private long bannerRefreshInterval = 120L;

	private NativeAD menuAD;

	private GameObject menuADImpression;

	private bool isLoadingMenuAD;

	/// <summary>
	/// Times the current menu ad has been shown. HidePlayMenu reloads the ad once this exceeds two.
	/// </summary>
	private int menuADShownCount;

	private MultiInterstitialAD flipCardAD;

	private bool isLoadingFlipCardAD;

	/// <summary>
	/// Stock size at which the flip-card ad shows during the second stock pass. It is picked at
	/// random during the first pass.
	/// </summary>
	private int showFlipCardIndex;

	private MultiInterstitialAD quitGameAD;

	private bool isLoadingQuitAD;

	/// <summary>
	/// Per-deal counters for analytics, reset by InitializeCards. The first increment of the stock,
	/// tap and drag counters sends a first-action event.
	/// </summary>
	private int tapStockCount;

	private int tapCardCount;

	private int dragCardCount;

	private int hintCount;

	private int undoCount;

	private DateTime resumeTime = DateTime.Now;

	private ChallengeInfo challengeInfo;

	/// <summary>
	/// World position of foundation slot 0. The waste and stock positions share its y.
	/// </summary>
	private Vector3 foundationPos = new Vector3(-4.56f, 6.91f);

	private Vector3 wastePosition = new Vector3(1.72f, 6.91f);

	private Vector3 stockPosition = new Vector3(4.56f, 6.91f);

	/// <summary>
	/// Makes the first automatic hint of this controller's lifetime arrive after 3 seconds instead
	/// of AUTO_HINT_INTERVAL. Nothing sets it back to true.
	/// </summary>
	private bool isFirstHint = true;

	/// <summary>
	/// Reset every deal. The first time ShowHint finds no moves, it shakes the magic button instead
	/// of reporting a loss.
	/// </summary>
	private bool showMagicHintBeforeLose = true;

	private GameObject howToPlayPanel;

	/// <summary>
	/// True while a deal accepts card input and automatic hints. It is false until the deal
	/// animation ends, and during pause, during auto-complete and after a win.
	/// </summary>
	public bool IsPlayingGame
	{
		get
		{
			return isPlayingGame;
		}
		set
		{
			isPlayingGame = value;
		}
	}

	private void Awake()
	{
		level = base.gameObject;
		UserActiveInfo.Launch();
		ThemeManager.Instance.LoadThemeResource();
		// Each tagged object must exist with an AudioSource when Awake runs; otherwise the chained
		// GetComponent call throws.
		errorAudio = GameObject.FindGameObjectWithTag("AudioError").GetComponent<AudioSource>();
		shuffleAudio = GameObject.FindGameObjectWithTag("AudioShuffle").GetComponent<AudioSource>();
		moveAudio = GameObject.FindGameObjectWithTag("AudioMove").GetComponent<AudioSource>();
		undoAudio = GameObject.FindGameObjectWithTag("AudioUndo").GetComponent<AudioSource>();
		victoryAudio = GameObject.FindGameObjectWithTag("AudioVictory").GetComponent<AudioSource>();
		bgAudio = GameObject.FindGameObjectWithTag("AudioBg").GetComponent<AudioSource>();
	}

	private void Start()
	{
		MusicOptionChange();
		// gameState stays null for a daily-challenge launch. A fresh deal is then made under the
		// default mode while the Daily scene opens on top of it.
		GameState gameState = null;
		if (IsDailyChallengePush())
		{
			AnalyticsHelper.ReportPDEvent("push", "daily_challenge", "launch");
			AnalyticsHelper.TrackUserBehavior("game", "push_launch");
			OpenDailyChallenge();
		}
		else
		{
			AnalyticsHelper.TrackUserBehavior("game", "normal_launch");
			gameState = GameState.LoadState();
		}
		// A saved game keeps its own mode. Otherwise the scoring option picks Vegas or Winning.
		if (gameState != null)
		{
			gameMode = gameState.gameMode;
		}
		else if (GameOptions.options.IsVegasScore())
		{
			gameMode = GameMode.Vegas;
		}
		else
		{
			gameMode = GameMode.Winning;
		}
		string deck = null;
		// First launch uses a fixed deck. InitializeCards ignores that deck when a saved state
		// exists, because a restored state takes precedence.
		if (UserActiveInfo.IsFirstLaunch())
		{
			deck = "41K39493J48364313223K4913421Q1K14492116181T1T222J1Q251J224T372426313K28212Q3147374T443625352J3Q433718454";
		}
		InitializeCards(false, gameState, deck);
		// Set before GenerateCards, so the opening deal's mid-deal callback skips the new-game ad.
		ignoreNextNewGameAD = true;
		// Only a fresh deal is animated; a restored game is placed at once.
		GenerateCards(gameState == null);
		GameSession.currentSession.totalCount = 1;
		gameModeText.text = GetGameModeText(gameMode);
		ADBehavior.instance.SetADClickCallback(delegate
		{
			ignoreNextResumeAD = true;
		});
		GetNetworkTime();
		LoadBanner();
		LoadNewGameAD();
	}

	private void OnDestroy()
	{
		// Removes the ad click callback registered in Start.
		ADBehavior.instance.SetADClickCallback(null);
	}

	private void Update()
	{
		// While another scene is presented or the loading panel is up, nothing runs here: no
		// Escape handling, input, clock or automatic behaviour.
		if (isPresentingScene)
		{
			return;
		}
		if (loadingPanel.activeSelf)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnEscape();
		}
		// Card input is blocked during animations, auto-complete and dialogs.
		if (!isAnimating && !isAutoCompleting && !isShowingDialog)
		{
			HandleTouchUpdate();
		}
		if (isTimeTicking)
		{
			SetTime(time + Time.deltaTime);
		}
		// An automatic hint fires once Time.time passes nextAutoHintTime while the player is idle
		// and not holding cards. ShowHint then sets the next deadline.
		if (IsPlayingGame && !isShowingDialog && !isAutoCompleting && !isAnimating && !isDragging && !isShowingHint && nextAutoHintTime < Time.time)
		{
			AutoShowHint();
		}
		// The bar hides once autoHideBottomTime passes. Unlike the hint, this is not blocked while
		// cards are held.
		if (IsPlayingGame && !isShowingDialog && !isAutoCompleting && !isAnimating && autoHideBottomTime < Time.time)
		{
			AutoHideBottomBar();
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Going to the background saves the game. Coming back either uses up the ignore flag (also
		// when the play menu is open) or asks for a resume ad.
		if (pauseStatus)
		{
			SaveGame();
		}
		else if (ignoreNextResumeAD || playMenuPanel.activeSelf)
		{
			ignoreNextResumeAD = false;
			shouldShowResumeAD = false;
		}
		else
		{
			ShowResumeAD();
		}
		// Either way, the bottom bar gets a fresh auto-hide window.
		ResetAutoHideBottomTime();
	}

	private void OnDailyChallenge(string message)
	{
		if (isShowingDialog || isAutoCompleting)
		{
			return;
		}
		OpenDailyChallenge();
	}

	private bool IsDailyChallengePush()
	{
		// Only on Android is the launching activity asked, through a static Java method, whether a
		// challenge push started the app. Other platforms return false.
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.puzzlegame.card.solitaireseasons.UnityPlayerActivity");
			if (androidJavaClass != null)
			{
				return androidJavaClass.CallStatic<bool>("isDailyChallenge", new object[0]);
			}
		}
		return false;
	}

	private void SaveGame()
	{
		// The session is saved even while the board is mid-move.
		GameSession.SaveCurrentSession();
		// While cards are held, they are out of their pile lists, so no board state is written
		// then. The same skip applies during animation and auto-complete, leaving the last saved
		// state in place.
		if (isAnimating || isDragging || isAutoCompleting)
		{
			return;
		}
		bool allTableausEmpty = true;
		foreach (List<Card> list in tableauStacks)
		{
			if (list.Count > 0)
			{
				allTableausEmpty = false;
				break;
			}
		}
		// With every tableau column empty, a null state is saved instead of a board.
		if (allTableausEmpty)
		{
			GameState.SaveGameState(null);
		}
		else
		{
			GameState.SaveGameState(new GameState
			{
				cards = cards,
				actions = actions,
				tableauStacks = tableauStacks,
				stockCards = stockCards,
				wasteCards = wasteCards,
				foundationStacks = foundationStacks,
				time = time,
				score = totalScore,
				moves = moves,
				reuseStockTimes = reuseStockTimes,
				gameMode = gameMode,
				challengeInfo = challengeInfo
			});
		}
	}

	public void SetIsShowingDialog(bool value)
	{
		isShowingDialog = value;
		// Closing a dialog restarts the auto-hide countdown, so the bar does not hide the moment
		// the dialog disappears.
		if (!value)
		{
			ResetAutoHideBottomTime();
		}
	}

	public bool GetIsShowingDialog()
	{
		return isShowingDialog;
	}

	public void PlaySelectAudio()
	{
		if (!(dateSelAudio == null) && !GameOptions.options.soundOff)
		{
			dateSelAudio.Play();
		}
	}

	public void PlayPopAudio()
	{
		if (!(popAudio == null) && !GameOptions.options.soundOff)
		{
			popAudio.Play();
		}
	}

	public void PlayCloseAudio()
	{
		if (!(closeAudio == null) && !GameOptions.options.soundOff)
		{
			closeAudio.Play();
		}
	}

	public void PlayPanelAnim(GameObject panel)
	{
		if (!(panel == null))
		{
			panel.SetActive(true);
			// Reads the panel's resting y, moves the panel to -1640 with x forced to 0, then
			// tweens it back up over 0.3 seconds.
			float y = panel.transform.localPosition.y;
			panel.transform.localPosition = new Vector3(0f, -1640f);
			panel.transform.DOLocalMoveY(y, 0.3f).SetEase(Ease.OutCirc);
		}
	}

	public void PlayAutoParticleSystem()
	{
		autoParticleSystem.Play();
	}

	public void ShowFloatingVideoButton()
	{
		if (floatingVideoButton.activeSelf)
		{
			// Snaps the button off-screen and transparent at once. It then slides and fades back
			// in over 0.2 seconds, but only while the bottom bar is shown.
			floatingVideoButton.transform.DOLocalMoveX(-735f, 0f);
			floatingVideoButton.GetComponent<Image>().DOFade(0f, 0f);
			if (!bottomBarHidden)
			{
				floatingVideoButton.transform.DOLocalMoveX(FLOATINGVIDEO_BUTTON_X, 0.2f);
				floatingVideoButton.GetComponent<Image>().DOFade(1f, 0.2f);
			}
		}
	}

	public void OnFloatingVideoButtonClick()
	{
		// With no ad views left, or a video still loading, the button is only dismissed. Otherwise
		// the video plays if one is loaded, and the button is dismissed afterwards.
		if (Magic.magic.CanLookADTime <= 0 || Magic.magic.isVideoAdLoading)
		{
			Magic.magic.CloseVideoButtonAndHighLight();
			return;
		}
		if (isAutoCompleting || bottomBarHidden)
		{
			return;
		}
		if (RewardVideoAD.IsLoaded())
		{
			RewardVideoAD.ShowVideoAD();
			AnalyticsHelper.ReportPDEvent("magic_store", "floating_video", string.Empty);
		}
		Magic.magic.CloseVideoButtonAndHighLight();
	}

	public void OnTopPauseButtonClick()
	{
		ShowPausePanel();
		AnalyticsHelper.ReportPDEvent("ui_bar", "button_pause", "pause");
	}

	public void OnTopMagicButtonClick()
	{
		AnalyticsHelper.ReportPDEvent("ui_bar", "button_magic_top", "open_store");
		OpenMagicStore();
	}

	public void OnPlayMenuClick()
	{
		if (!isAutoCompleting)
		{
			SetIsShowingDialog(true);
			if (menuADImpression != null)
			{
				menuADImpression.SetActive(true);
			}
			playMenuPanel.SetActive(true);
			playMenuPanel.SendMessage("ShowMenu");
			// A still-valid cached menu ad is shown and counted. A stale ad that is not loading is
			// disposed and replaced by a new load, and the count restarts.
			if (menuAD != null && menuAD.IsValid())
			{
				playMenuPanel.SendMessage("ShowMenuAD", menuAD);
				menuADShownCount++;
			}
			else
			{
				if (menuAD != null && !isLoadingMenuAD)
				{
					menuAD.Dispose();
					menuAD = null;
					ReloadMenuAD();
				}
				menuADShownCount = 0;
			}
			AnalyticsHelper.ReportPDEvent("ui_bar", "button_new", string.Empty);
			if (!(popAudio == null) && !GameOptions.options.soundOff)
			{
				popAudio.Play();
			}
			// Opening the menu also preloads the new-game ad.
			LoadNewGameAD();
			ResetAutoHideBottomTime();
		}
	}

	public void HidePlayMenu()
	{
		playMenuPanel.SendMessage("HideMenu");
		SetIsShowingDialog(false);
		// An invalid ad that is not loading is dropped. A reload follows when no valid ad remains
		// or the current one has been shown more than twice; ReloadMenuAD does nothing while a
		// load is running.
		if (menuAD != null && !isLoadingMenuAD && !menuAD.IsValid())
		{
			menuAD.Dispose();
			menuAD = null;
		}
		if (menuAD == null || !menuAD.IsValid())
		{
			ReloadMenuAD();
		}
		else if (menuADShownCount > 2)
		{
			ReloadMenuAD();
		}
		if (!(closeAudio == null) && !GameOptions.options.soundOff)
		{
			closeAudio.Play();
		}
	}

	public void OnMenuDailyClick()
	{
		HidePlayMenu();
		// The Daily scene opens over the board, so the bar is hidden first. DailyChallengeClosed
		// brings it back.
		if (!bottomBarHidden)
		{
			SwitchBottomBar();
		}
		OpenDailyChallenge();
		AnalyticsHelper.ReportPDEvent("ui_play_menu", "daily_challenge", string.Empty);
		AnalyticsHelper.TrackUserBehavior("game", "menu_daily");
	}

	public void OnMenuNewClick()
	{
		HidePlayMenu();
		// Each menu deal records the abandoned game at its current move count before restarting.
		GameSession.currentSession.RestartAtMoves(moves);
		AnalyticsHelper.ReportPDEvent("play_give_up", GetAnalyticsPlayDealName(), string.Empty);
		// A standard new deal turns Vegas scoring off and saves that option.
		if (GameOptions.options.IsVegasScore())
		{
			GameOptions.options.SetScoreStandard();
			GameOptions.Save();
		}
		RestartGame(GameMode.Winning, false, "MenuNew");
		AnalyticsHelper.ReportPDEvent("ui_play_menu", "new_deal", string.Empty);
		AnalyticsHelper.TrackUserBehavior("game", "menu_new");
	}

	public void OnMenuRandomClick()
	{
		HidePlayMenu();
		GameSession.currentSession.RestartAtMoves(moves);
		AnalyticsHelper.ReportPDEvent("play_give_up", GetAnalyticsPlayDealName(), string.Empty);
		// Random deals keep the current scoring: with Vegas scoring on, the deal is a Vegas deal.
		if (GameOptions.options.IsVegasScore())
		{
			RestartGame(GameMode.Vegas, false, "MenuRandom");
		}
		else
		{
			RestartGame(GameMode.Random, false, "MenuRandom");
		}
		AnalyticsHelper.ReportPDEvent("ui_play_menu", "random_deal", string.Empty);
		AnalyticsHelper.TrackUserBehavior("game", "menu_random");
	}

	public void OnMenuVegasClick()
	{
		HidePlayMenu();
		GameSession.currentSession.RestartAtMoves(moves);
		AnalyticsHelper.ReportPDEvent("play_give_up", GetAnalyticsPlayDealName(), string.Empty);
		if (!GameOptions.options.IsVegasScore())
		{
			GameOptions.options.SetScoreVegas();
			GameOptions.Save();
		}
		RestartGame(GameMode.Vegas, false, "MenuVegas");
		AnalyticsHelper.ReportPDEvent("ui_play_menu", "vegas", "on");
	}

	public void OnMenuReplayClick()
	{
		HidePlayMenu();
		GameSession.currentSession.RestartAtMoves(moves);
		AnalyticsHelper.ReportPDEvent("play_give_up", GetAnalyticsPlayDealName(), moves.ToString());
		// retry=true deals the same card order again in the current mode.
		RestartGame(gameMode, true, "MenuReplay");
		AnalyticsHelper.ReportPDEvent("ui_play_menu", "replay_deal", string.Empty);
		AnalyticsHelper.TrackUserBehavior("game", "menu_replay");
	}

	public void OnMenuQuickClick()
	{
		HidePlayMenu();
		GameSession.currentSession.RestartAtMoves(moves);
		AnalyticsHelper.ReportPDEvent("play_give_up", GetAnalyticsPlayDealName(), moves.ToString());
		// Quick mode with retry builds its starting state from the current deck.
		RestartGame(GameMode.Quick, true, "MenuQuick");
		AnalyticsHelper.ReportPDEvent("ui_play_menu", "quick_deal", string.Empty);
		AnalyticsHelper.TrackUserBehavior("game", "menu_quick");
	}

	public void OnMenuShareClick()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.puzzlegame.card.solitaireseasons.UnityPlayerActivity");
			if (androidJavaClass != null)
			{
				androidJavaClass.CallStatic("shareApp");
				AnalyticsHelper.ReportPDEvent("ui_play_menu", "share_app", string.Empty);
			}
		}
	}

	public void GetNetworkTime()
	{
		// Caches a server timestamp for the magic store. On failure nothing changes and getTime
		// stays false, so OpenMagicStore requests the time again.
		StartCoroutine(HTTPClient.Timestamp(delegate(TimeModel model)
		{
			if (model != null && model.code == 0 && model.data != null && model.data.ts > 0)
			{
				networkTime = CalendarHelper.GetLocalDateTime(model.data.ts);
				getTime = true;
			}
		}));
	}

	public void OpenDailyChallenge()
	{
		// Without today's date, the server time is fetched first behind the mask and the loading
		// panel. On failure the error dialog takes over the mask, and any finished challenge
		// waiting to be handed over is cleared.
		if (!DailyChallengeInfo.instance.HasToday())
		{
			MaskFadeIn();
			loadingPanel.SetActive(true);
			StartCoroutine(HTTPClient.Timestamp(delegate(TimeModel model)
			{
				loadingPanel.SetActive(false);
				if (model != null && model.code == 0 && model.data != null && model.data.ts > 0)
				{
					MaskFadeOut();
					AnalyticsHelper.TrackUserBehavior("daily", "load_ts_success");
					DailyChallengeInfo.instance.today = CalendarHelper.GetLocalDateTime(model.data.ts);
					SceneManager.LoadSceneAsync("Daily", LoadSceneMode.Additive);
					// Update stays stopped until DailyChallengeClosed or PlayDailyChallenge clears
					// this flag.
					isPresentingScene = true;
				}
				else
				{
					ShowNetErrorDialog();
					DailyChallengeInfo.instance.winningChallenge = null;
				}
			}));
		}
		else
		{
			SceneManager.LoadSceneAsync("Daily", LoadSceneMode.Additive);
			isPresentingScene = true;
		}
	}

	public void OnOptionsClick()
	{
		if (!isAutoCompleting)
		{
			ShowOptions();
			AnalyticsHelper.ReportPDEvent("ui_bar", "button_options", string.Empty);
			AnalyticsHelper.TrackUserBehavior("game", "click_options");
			if (!(popAudio == null) && !GameOptions.options.soundOff)
			{
				popAudio.Play();
			}
			ResetAutoHideBottomTime();
		}
	}

	public void OnOptionsGetMagicClick()
	{
		optionsPanel.SetActive(false);
		OpenMagicStore();
		AnalyticsHelper.ReportPDEvent("ui_options", "magic_store", string.Empty);
	}

	public void OnThemeClick()
	{
		if (!isAutoCompleting)
		{
			SetIsShowingDialog(true);
			MaskFadeIn();
			themePanel.SetActive(true);
			PlayPanelAnim(themePanel.transform.Find("ThemeDialog").gameObject);
			AnalyticsHelper.ReportPDEvent("ui_bar", "button_theme", string.Empty);
			if (!(popAudio == null) && !GameOptions.options.soundOff)
			{
				popAudio.Play();
			}
			ResetAutoHideBottomTime();
		}
	}

	public void OnMagicUseClick()
	{
		if (isMagicAnimating || bottomBarHidden)
		{
			return;
		}
		// With magic available, a charge is spent only if UseMagic found a move. With no move, or
		// no magic left, the store opens instead.
		if (Magic.magic.magicNum != 0)
		{
			if (UseMagic())
			{
				Magic.magic.UseMagic();
				AnalyticsHelper.ReportPDEvent("ui_bar", "button_magic", "use_magic");
			}
			else
			{
				OpenMagicStore();
				AnalyticsHelper.ReportPDEvent("ui_bar", "button_magic", "open_store");
			}
		}
		else
		{
			OpenMagicStore();
			AnalyticsHelper.ReportPDEvent("ui_bar", "button_magic", "open_store");
		}
		ResetAutoHideBottomTime();
	}

	public void ShowPausePanel()
	{
		if (!isAutoCompleting)
		{
			// The flag is set directly, bypassing SetIsShowingDialog. Playing and clock state are
			// saved so that HidePausePanel can restore them exactly.
			isShowingDialog = true;
			beforePauseIsPlayingGame = IsPlayingGame;
			IsPlayingGame = false;
			beforePauseIsTimeTicking = isTimeTicking;
			isTimeTicking = false;
			MaskFadeIn();
			pausePanel.SetActive(true);
		}
	}

	public void HidePausePanel()
	{
		isShowingDialog = false;
		IsPlayingGame = beforePauseIsPlayingGame;
		isTimeTicking = beforePauseIsTimeTicking;
		MaskFadeOut();
		pausePanel.SetActive(false);
	}

	public void OpenMagicStore()
	{
		if (isAutoCompleting)
		{
			return;
		}
		MaskFadeIn();
		// A cached server time skips the request. Otherwise the store opens only after a
		// successful fetch; a failure shows the error dialog under the mask that is already faded
		// in.
		if (getTime)
		{
			Magic.magic.MagicStoreInit(networkTime);
			OpenMagicPanel();
			if (!(popAudio == null) && !GameOptions.options.soundOff)
			{
				popAudio.Play();
			}
			return;
		}
		loadingPanel.SetActive(true);
		StartCoroutine(HTTPClient.Timestamp(delegate(TimeModel model)
		{
			loadingPanel.SetActive(false);
			if (model != null && model.code == 0 && model.data != null && model.data.ts > 0)
			{
				networkTime = CalendarHelper.GetLocalDateTime(model.data.ts);
				getTime = true;
				Magic.magic.MagicStoreInit(networkTime);
				OpenMagicPanel();
				if (!(popAudio == null) && !GameOptions.options.soundOff)
				{
					popAudio.Play();
				}
			}
			else
			{
				ShowNetErrorDialog();
			}
		}));
	}

	public void ShowTitle(string text)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(titlePrefab, titlePanel.transform);
		gameObject.transform.Find("TitleText").GetComponent<Text>().text = text;
		// The title stays for 2 seconds, fades out over 0.5 seconds, then destroys itself.
		gameObject.transform.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).SetDelay(2f)
			.OnComplete(delegate
			{
				UnityEngine.Object.Destroy(gameObject);
			});
	}

	public void ShowTapTitle()
	{
		// Shown at most once per controller, and only on first launch to a player who has not yet
		// tapped a card. RunCardAction calls this when the move count reaches 5.
		if (UserActiveInfo.IsFirstLaunch() && tapCardCount == 0 && !isTapTitleShowed)
		{
			isTapTitleShowed = true;
			GameObject gameObject = UnityEngine.Object.Instantiate(titlePrefab, titlePanel.transform);
			gameObject.transform.GetComponent<CanvasGroup>().DOFade(0f, 0f);
			gameObject.transform.Find("TitleText").GetComponent<Text>().text = LanguageManager.Instance.Get("teaching_tap");
			// Fades in over 0.25 seconds, stays for 10 seconds, fades out over 0.5 seconds, then
			// is destroyed.
			gameObject.transform.GetComponent<CanvasGroup>().DOFade(1f, 0.25f).OnComplete(delegate
			{
				gameObject.transform.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).SetDelay(10f)
					.OnComplete(delegate
					{
						UnityEngine.Object.Destroy(gameObject);
					});
			});
			AnalyticsHelper.ReportPDEvent("user_behavior", "tap_tip", string.Empty);
		}
	}

	private void OpenMagicPanel()
	{
		SetIsShowingDialog(true);
		magicstorePanel.SetActive(true);
		PlayPanelAnim(magicstorePanel.transform.Find("MagicStoreDialog").gameObject);
	}

	private void ShowNetErrorDialog()
	{
		SetIsShowingDialog(true);
		// Pops in from near-zero scale to 1.1 in 0.1 seconds, then settles at 1 over 0.2 seconds.
		netErrorDlg.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		netErrorDlg.SetActive(true);
		netErrorDlg.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f).OnComplete(delegate
		{
			netErrorDlg.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
		});
	}

	public void HideNetErrorDialog()
	{
		netErrorDlg.SetActive(false);
		MaskFadeOut();
		SetIsShowingDialog(false);
	}

	public void OnHintClick()
	{
		// A manual hint passes false, so unlike automatic hints it may open the lose dialog.
		if (!isAnimating && !isShowingDialog && !isAutoCompleting && !IsComplete() && !isMagicAnimating)
		{
			ShowHint(false);
			hintCount++;
			AnalyticsHelper.ReportPDEvent("ui_bar", "button_hint", string.Empty);
			AnalyticsHelper.TrackUserBehavior("game", "click_hint");
			if (!(hintAudio == null) && !GameOptions.options.soundOff)
			{
				hintAudio.Play();
			}
			ResetAutoHideBottomTime();
		}
	}

	public void OnUndoClick()
	{
		// Undo is refused during auto-complete, after the deal is complete, while the wand
		// animates, while cards are held, and when the history is empty.
		if (!isAutoCompleting && !IsComplete() && !isMagicAnimating && !isDragging && actions.Count != 0)
		{
			CardAction action = actions.Pop();
			UndoCardAction(action);
			undoCount++;
			AnalyticsHelper.ReportPDEvent("ui_bar", "button_undo", string.Empty);
			AnalyticsHelper.TrackUserBehavior("game", "click_undo");
			if (!(undoAudio == null) && !GameOptions.options.soundOff)
			{
				undoAudio.Play();
			}
			ResetAutoHideBottomTime();
		}
	}

	public void OnGameOverDoneClick()
	{
		gameOverPanel.SendMessage("HidePanel");
		SetIsShowingDialog(false);
		// For a daily challenge, the finished challenge is handed to DailyChallengeInfo before the
		// Daily scene reopens. Other modes go to the play menu.
		if (gameMode == GameMode.DailyChallenge)
		{
			DailyChallengeInfo.instance.winningChallenge = challengeInfo;
			OpenDailyChallenge();
		}
		else
		{
			OnPlayMenuClick();
		}
		AnalyticsHelper.TrackUserBehavior("game", "click_done");
	}

	public void OnGameOverRetry()
	{
		SetIsShowingDialog(false);
		gameOverPanel.SendMessage("HidePanel");
		// Replays the same deck in the same mode.
		RestartGame(gameMode, true, "GameWin");
	}

	public void HideThemePanel()
	{
		MaskFadeOut();
		themePanel.SetActive(false);
		SetIsShowingDialog(false);
		if (!(closeAudio == null) && !GameOptions.options.soundOff)
		{
			closeAudio.Play();
		}
	}

	public void HideMagicStorePanel()
	{
		MaskFadeOut();
		magicstorePanel.SetActive(false);
		SetIsShowingDialog(false);
		if (!(closeAudio == null) && !GameOptions.options.soundOff)
		{
			closeAudio.Play();
		}
	}

	public void HideOptions()
	{
		MaskFadeOut();
		optionsPanel.SetActive(false);
		SetIsShowingDialog(false);
		if (!(closeAudio == null) && !GameOptions.options.soundOff)
		{
			closeAudio.Play();
		}
	}

	public void ShowHowToPlayPanel()
	{
		// Instantiates the help panel beside the options panel. HideHowToPlayPanel destroys it.
		howToPlayPanel = UnityEngine.Object.Instantiate(howToPlayPrefab, optionsPanel.transform.parent);
	}

	public void HideHowToPlayPanel()
	{
		UnityEngine.Object.Destroy(howToPlayPanel);
		howToPlayPanel = null;
		MaskFadeOut();
		SetIsShowingDialog(false);
	}

	public void OnShareClick()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.puzzlegame.card.solitaireseasons.UnityPlayerActivity");
			if (androidJavaClass != null)
			{
				androidJavaClass.CallStatic("shareApp");
				AnalyticsHelper.ReportPDEvent("ui_options", "share_app", string.Empty);
			}
		}
	}

	public void UpdateCards()
	{
		// Sends each card's data to its GameObject again, refreshing every card view in place.
		foreach (Card card in cards)
		{
			card.obj.SendMessage("SetCard", card);
		}
	}

	public void NewGameNativeADDidHide()
	{
		newGameImpression.SetActive(false);
		MaskFadeOut();
		SetIsShowingDialog(false);
	}

	public void DailyChallengeClosed()
	{
		// Clears the scene flag so Update resumes, and shows the bottom bar again if it was
		// hidden.
		isPresentingScene = false;
		if (bottomBarHidden)
		{
			SwitchBottomBar();
		}
	}

	public void PlayDailyChallenge(ChallengeInfo info)
	{
		DailyChallengeClosed();
		// challengeInfo must be set before RestartGame, because RestartGame deals
		// challengeInfo.deck in daily mode.
		challengeInfo = info;
		RestartGame(GameMode.DailyChallenge, false, "PlayDailyChallenge");
	}

	public void StoreClosed()
	{
		isPresentingScene = false;
		if (bottomBarHidden)
		{
			SwitchBottomBar();
		}
	}

	public void StatisticsPanelClosed()
	{
		isPresentingScene = false;
		if (bottomBarHidden)
		{
			SwitchBottomBar();
		}
	}

	public void PlayCrownEarnedAudio()
	{
		if (!(crownEarnedAudio == null) && !GameOptions.options.soundOff)
		{
			crownEarnedAudio.Play();
		}
	}

	public void PlayDingAudio()
	{
		if (!(dingAudio == null) && !GameOptions.options.soundOff)
		{
			dingAudio.Play();
		}
	}

	public void PlayDateSelAudio()
	{
		if (!(dateSelAudio == null) && !GameOptions.options.soundOff)
		{
			dateSelAudio.Play();
		}
	}

	private void PlayScoreAudio()
	{
		// Needs at least ten clips, since the clip index can climb to 9.
		if (!(scoreAudio == null) && scoreAudioClips != null && scoreAudioClips.Length >= 10 && !GameOptions.options.soundOff)
		{
			int clipIndex = 0;
			// Collections less than 8 seconds apart climb one clip each, capped at index 9; a
			// longer gap restarts at 0. For example, collections at 1 s, 3 s and 12 s play clips
			// 0, 1 and 0.
			if (lastCollectTime > 0f && Time.time - lastCollectTime < 8f)
			{
				clipIndex = Mathf.Min(lastCollectAudioIndex + 1, 9);
			}
			else
			{
				clipIndex = 0;
			}
			scoreAudio.PlayOneShot(scoreAudioClips[clipIndex]);
			lastCollectTime = Time.time;
			lastCollectAudioIndex = clipIndex;
		}
	}

	private void MusicOptionChange()
	{
		// Starts or stops the background loop to match the music option, touching it only when its
		// playing state differs.
		if (GameOptions.options.musicOff)
		{
			if (bgAudio.isPlaying)
			{
				bgAudio.Stop();
			}
		}
		else if (!bgAudio.isPlaying)
		{
			bgAudio.Play();
		}
	}

	public void MaskFadeIn()
	{
		// Only an inactive mask is faded in, from alpha 0 to 1 over 0.3 seconds, after any tween
		// on it is killed.
		if (!maskPanel.activeSelf)
		{
			maskPanel.GetComponent<CanvasGroup>().DOKill();
			maskPanel.GetComponent<CanvasGroup>().alpha = 0f;
			maskPanel.SetActive(true);
			maskPanel.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
		}
	}

	public void MaskFadeOut()
	{
		if (maskPanel.activeSelf)
		{
			// A running fade is killed and alpha set to full before fading out over 0.1 seconds.
			// The mask is deactivated only when that fade completes.
			maskPanel.GetComponent<CanvasGroup>().DOKill();
			maskPanel.GetComponent<CanvasGroup>().alpha = 1f;
			maskPanel.GetComponent<CanvasGroup>().DOFade(0f, 0.1f).OnComplete(delegate
			{
				maskPanel.SetActive(false);
			});
		}
	}

	private void OptionsChanged(bool scoreTypeChanged)
	{
		// Only a change of scoring type restarts the game: the current game is recorded as
		// abandoned and a deal in the matching mode begins.
		if (scoreTypeChanged)
		{
			HideOptions();
			GameSession.currentSession.RestartAtMoves(moves);
			AnalyticsHelper.ReportPDEvent("play_give_up", GetAnalyticsPlayDealName(), string.Empty);
			if (GameOptions.options.IsVegasScore())
			{
				RestartGame(GameMode.Vegas, false, "OptionChanged");
			}
			else
			{
				RestartGame(GameMode.Winning, false, "OptionChanged");
			}
		}
	}

	private void OnEscape()
	{
		if (isPresentingScene)
		{
			return;
		}
		// Escape closes the topmost known panel, checked in this order: draw-three dialog,
		// options, play menu, theme, magic store.
		if (autoCompletePanel.activeSelf && draw3DialogOpen)
		{
			autoCompletePanel.SetActive(false);
			draw3DialogOpen = false;
			return;
		}
		if (optionsPanel.activeSelf && isShowingDialog)
		{
			HideOptions();
			return;
		}
		if (playMenuPanel.activeSelf && isShowingDialog)
		{
			HidePlayMenu();
			return;
		}
		if (themePanel.activeSelf && isShowingDialog)
		{
			HideThemePanel();
			return;
		}
		if (magicstorePanel.activeSelf && isShowingDialog)
		{
			HideMagicStorePanel();
			return;
		}
		// During auto-complete, nothing below reacts.
		if (isAutoCompleting)
		{
			return;
		}
		DialogAction action = new DialogAction(delegate
		{
			MaskFadeOut();
			autoCompletePanel.SetActive(false);
			SetIsShowingDialog(false);
			dialogCancellable = false;
		});
		// A second Escape dismisses the quit dialog. With any other dialog open, Escape does
		// nothing; otherwise the quit dialog opens and the quit ad starts loading.
		if (dialogCancellable && autoCompletePanel.activeSelf)
		{
			action.Invoke();
		}
		else if (!isShowingDialog)
		{
			string title = LanguageManager.Instance.Get("dlg_quit_game");
			string message = LanguageManager.Instance.Get("dlg_quit_game_or_not");
			ShowDialog(title, message, action, OnQuitGameConfirm);
			dialogCancellable = true;
			LoadQuitAD();
		}
	}

	private void OnQuitGameConfirm()
	{
		MaskFadeOut();
		autoCompletePanel.SetActive(false);
		SetIsShowingDialog(false);
		dialogCancellable = false;
		// The game is saved before quitting. If a quit ad is ready, the app quits when that ad
		// closes; otherwise it quits immediately.
		SaveGame();
		if (ShowQuitAD())
		{
			AnalyticsHelper.ReportPDEvent("ui_quit", "show_ad", "quit");
		}
		else
		{
			Application.Quit();
		}
	}

	private bool UseMagic()
	{
		// PlayStrategy picks the move. Pushing it makes the magic move undoable, and returning
		// false tells the caller that no charge should be spent.
		CardAction magicMoveAction = PlayStrategy.GetMagicMoveAction(tableauStacks, stockCards, wasteCards, foundationStacks);
		if (magicMoveAction != null)
		{
			actions.Push(magicMoveAction);
			RunCardAction(magicMoveAction);
			return true;
		}
		return false;
	}

	private void ShowOptions()
	{
		SetIsShowingDialog(true);
		MaskFadeIn();
		optionsPanel.SetActive(true);
		PlayPanelAnim(optionsPanel.transform.Find("DialogImage").gameObject);
	}

	/// <summary>
	/// Plays the deal by itself. Each step runs the hint move, or a stock draw when there is none,
	/// and repeats 0.1 seconds later until the deal is won or judged lost. Held cards are put back
	/// first.
	/// </summary>
	private void ShowHintDebug()
	{
		if (isShowingHint)
		{
			return;
		}
		isShowingHint = true;
		if (draggingCards != null)
		{
			PutBackDraggingCards(false);
			draggingCards = null;
		}
		CardAction cardAction = GetHintAction();
		if (cardAction == null)
		{
			if (stockHintCount > stockCards.Count + wasteCards.Count || (stockCards.Count == 0 && !ReuseWasteEnabled()))
			{
				ShowLose();
				return;
			}
			cardAction = new CardAction(CardActionType.UseStock, 1);
		}
		actions.Push(cardAction);
		RunCardAction(cardAction);
		if (!ShowGameOverIfWin())
		{
			StartCoroutine(DelayShowHintDebug());
		}
	}

	private IEnumerator DelayShowHintDebug()
	{
		yield return new WaitForSeconds(0.1f);
		isShowingHint = false;
		ShowHintDebug();
	}

	private void AutoShowHint()
	{
		if (!GameOptions.options.autoHintOff)
		{
			ShowHint(true);
		}
	}

	private void AutoHideBottomBar()
	{
		// Update calls this once the auto-hide deadline passes. Hiding plays no sound.
		if (!bottomBarHidden)
		{
			SwitchBottomBar(false);
		}
	}

	private void ResetAutoHintTime()
	{
		// The first automatic hint of the controller comes 3 seconds after a reset, later ones
		// after AUTO_HINT_INTERVAL. The burst count restarts either way.
		if (isFirstHint)
		{
			nextAutoHintTime = Time.time + 3f;
			isFirstHint = false;
		}
		else
		{
			nextAutoHintTime = Time.time + AUTO_HINT_INTERVAL;
		}
		autoHintCount = 0;
	}

	private void ResetAutoHideBottomTime()
	{
		autoHideBottomTime = Time.time + AUTO_HIDE_BOTTOM_INTERVAL;
	}

	private void ShowHint(bool ignoreLose)
	{
		// isShowingHint is cleared by the hint animation's end callback, so only one hint plays at
		// a time.
		if (isShowingHint)
		{
			return;
		}
		isShowingHint = true;
		CardAction hintAction = GetHintAction();
		if (hintAction != null)
		{
			ShowCardActionHint(hintAction);
		}
		else if (stockHintCount > stockCards.Count + wasteCards.Count || (stockCards.Count == 0 && !ReuseWasteEnabled()))
		{
			isShowingHint = false;
			if (showMagicHintBeforeLose)
			{
				showMagicHintBeforeLose = false;
				ShakeMagicButton();
			}
			else if (!ignoreLose)
			{
				ShowLose();
			}
		}
		else
		{
			// Otherwise the hint is to draw from the stock.
			ShowCardActionHint(new CardAction(CardActionType.UseStock, 1));
		}
		// Hints come in bursts. Below AUTO_HINT_COUNT the next one follows 2 seconds later; after
		// the second, the full interval applies. With hints at T and T+2, the next one is due at
		// T+17.
		autoHintCount++;
		if (autoHintCount >= AUTO_HINT_COUNT)
		{
			ResetAutoHintTime();
		}
		else
		{
			nextAutoHintTime = Time.time + 2f;
		}
	}

	private void ShakeMagicButton()
	{
		// Scales the button through 1.25, 0.85, 1.2 and 0.9 back to 1 in chained tweens lasting
		// 0.9 seconds in total.
		magicbutton.transform.DOScale(Vector3.one * 1.25f, 0.2f).OnComplete(delegate
		{
			magicbutton.transform.DOScale(Vector3.one * 0.85f, 0.2f).OnComplete(delegate
			{
				magicbutton.transform.DOScale(Vector3.one * 1.2f, 0.2f).OnComplete(delegate
				{
					magicbutton.transform.DOScale(Vector3.one * 0.9f, 0.2f).OnComplete(delegate
					{
						magicbutton.transform.DOScale(Vector3.one, 0.1f);
					});
				});
			});
		});
	}

	private void ShowGameOver()
	{
		SetIsShowingDialog(true);
		autoCollectButton.SetActive(false);
		gameOverPanel.SetActive(true);
		string value = LanguageManager.Instance.Get("dlg_done");
		gameOverPanel.SendMessage("SetNewDealButtonText", value);
		gameOverPanel.SendMessage("ShowPanel");
		int dealScore = totalScore;
		int timeBonus = 0;
		// Vegas shows a fixed deal score of 208 with no time bonus. Other modes add 700000 divided
		// by whole seconds once at least 30 seconds have passed: 350 s gives 2000, and 29 s gives
		// nothing.
		if (gameMode == GameMode.Vegas)
		{
			dealScore = 208;
		}
		else if (time >= 30f)
		{
			timeBonus = 700000 / (int)time;
		}
		GameResult result = new GameResult(dealScore, time, moves, timeBonus, gameMode == GameMode.Vegas);
		gameOverPanel.SendMessage("SetResult", result);
		SetScore(dealScore + timeBonus);
		// The first solve of a challenge date grants two magic charges and stores the record.
		// Solving today's challenge also saves its date under last_challenge_date.
		if (gameMode == GameMode.DailyChallenge && challengeInfo != null)
		{
			LocalDailyRecord localDailyRecord = new LocalDailyRecord();
			localDailyRecord.deck = challengeInfo.deck;
			localDailyRecord.id = challengeInfo.id;
			localDailyRecord.score = dealScore;
			localDailyRecord.time = (int)time;
			localDailyRecord.moves = moves;
			string challengeDate = challengeInfo.dateTime.ToString("yyyy-MM-dd");
			if (!DailyRecord.instance.IsDateSolved(challengeDate))
			{
				Magic.magic.AddMagic(2);
				Magic.magic.UpdateMagicNumText();
				AnalyticsHelper.ReportPDEvent("get_magic", "challenge", string.Empty);
				DailyRecord.instance.SetDateSolved(challengeDate, localDailyRecord);
				DailyRecord.Save();
			}
			if (challengeInfo.dateTime == DailyChallengeInfo.instance.today)
			{
				PlayerPrefs.SetString("last_challenge_date", challengeDate);
			}
		}
		PlatformUtility.RecordGameWinForRating();
		AnalyticsHelper.ReportPDEvent("play_win", GetAnalyticsPlayDealName(), string.Empty);
		string eventLabel = "win_time(" + time + "),moves(" + moves + "),tap(" + tapCardCount + "),drag(" + dragCardCount + ")";
		AnalyticsHelper.TrackUserBehavior("game", eventLabel);
		if (!(victoryAudio == null) && !GameOptions.options.soundOff)
		{
			victoryAudio.Play();
		}
	}

	private void GameOverDidShow()
	{
		// Shows the rating prompt if one is due; otherwise it shows the win ad.
		if (!PlatformUtility.ShowRatingIfNecessary())
		{
			ShowGameWinAD();
		}
	}

	private void ShowAutoComplete()
	{
		autoCollectButton.SetActive(true);
		PlayPopAudio();
		PlayAutoParticleSystem();
		// Only the first offer in a deal preloads the win ad and logs analytics.
		if (!autoDialongShown)
		{
			autoDialongShown = true;
			LoadGameWinAD();
			AnalyticsHelper.ReportPDEvent("ui_auto_button", "show", string.Empty);
		}
	}

	public void OnAutoCollectButtonClick()
	{
		if (!(collectAudio == null) && !GameOptions.options.soundOff)
		{
			collectAudio.Play();
		}
		// Auto-complete starts and the button is hidden so it cannot be pressed twice.
		AutoComplete();
		autoCollectButton.SetActive(false);
		AnalyticsHelper.ReportPDEvent("ui_auto_button", "click", string.Empty);
	}

	private void ShowLose()
	{
		// Preloads the next new-game ad, opens the lose dialog and counts the loss in the session.
		LoadNewGameAD();
		ShowLoseDialog();
		GameSession.currentSession.loseCount++;
		AnalyticsHelper.ReportPDEvent("play_lose", GetAnalyticsPlayDealName(), string.Empty);
		string eventLabel = "lose_time(" + time + "),moves(" + moves + "),tap(" + tapCardCount + "),drag(" + dragCardCount + ")";
		AnalyticsHelper.TrackUserBehavior("game", eventLabel);
	}

	private void ShowDialog(string title, string message, DialogAction noAction, DialogAction yesAction, string noText = null, string yesText = null)
	{
		// Reuses autoCompletePanel as a generic yes/no dialog, with missing texts defaulting to
		// the localized No and Yes. The close action only clears the flags and hides the panel;
		// any mask handling is left to the actions the caller passes in.
		if (noText == null)
		{
			noText = LanguageManager.Instance.Get("dlg_no");
		}
		if (yesText == null)
		{
			yesText = LanguageManager.Instance.Get("dlg_yes");
		}
		DialogAction closeAction = new DialogAction(delegate
		{
			SetIsShowingDialog(false);
			dialogCancellable = false;
			autoCompletePanel.SetActive(false);
		});
		SetIsShowingDialog(true);
		autoCompletePanel.SetActive(true);
		autoCompletePanel.SendMessage("SetTitle", title);
		autoCompletePanel.SendMessage("SetMessage", message);
		autoCompletePanel.SendMessage("SetNegtiveAction", noAction);
		autoCompletePanel.SendMessage("SetPositiveAction", yesAction);
		autoCompletePanel.SendMessage("SetNegtiveText", noText);
		autoCompletePanel.SendMessage("SetPositiveText", yesText);
		autoCompletePanel.SendMessage("SetCloseAction", closeAction);
	}

	private void ShowLoseDialog()
	{
		string magicText = LanguageManager.Instance.Get("continue");
		string newDealText = LanguageManager.Instance.Get("dlg_new_deal");
		string replayText = LanguageManager.Instance.Get("dlg_replay");
		string message = LanguageManager.Instance.Get("dlg_no_moves") + ". " + LanguageManager.Instance.Get("dlg_no_moves_message");
		string title = LanguageManager.Instance.Get("app_name");
		DialogAction magicAction = new DialogAction(delegate
		{
			// When no magic is left, the mask stays, because OnMagicUseClick then opens the store,
			// which keeps using it.
			if (Magic.magic.magicNum != 0)
			{
				MaskFadeOut();
			}
			loseDialogPanel.SetActive(false);
			SetIsShowingDialog(false);
			OnMagicUseClick();
			AnalyticsHelper.ReportPDEvent("ui_lose", "magic", string.Empty);
		});
		DialogAction yesAction = new DialogAction(delegate
		{
			MaskFadeOut();
			loseDialogPanel.SetActive(false);
			SetIsShowingDialog(false);
			// A new deal keeps the mode; a daily challenge goes back to the Daily scene instead.
			if (gameMode == GameMode.DailyChallenge)
			{
				OpenDailyChallenge();
			}
			else
			{
				RestartGame(gameMode, false, "loseDialog");
			}
			AnalyticsHelper.ReportPDEvent("ui_lose", "newgame", string.Empty);
		});
		DialogAction noAction = new DialogAction(delegate
		{
			MaskFadeOut();
			loseDialogPanel.SetActive(false);
			SetIsShowingDialog(false);
			// Replay deals the same cards again.
			RestartGame(gameMode, true, "loseDialog");
			AnalyticsHelper.ReportPDEvent("ui_lose", "replay", string.Empty);
		});
		DialogAction closeAction = new DialogAction(delegate
		{
			MaskFadeOut();
			SetIsShowingDialog(false);
			loseDialogPanel.SetActive(false);
		});
		SetIsShowingDialog(true);
		loseDialogPanel.SetActive(true);
		loseDialogPanel.SendMessage("SetTitle", title);
		loseDialogPanel.SendMessage("SetMessage", message);
		loseDialogPanel.SendMessage("SetNegtiveAction", noAction);
		loseDialogPanel.SendMessage("SetPositiveAction", yesAction);
		loseDialogPanel.SendMessage("SetMagicAction", magicAction);
		loseDialogPanel.SendMessage("SetCloseAction", closeAction);
		loseDialogPanel.SendMessage("SetNegtiveText", replayText);
		loseDialogPanel.SendMessage("SetPositiveText", newDealText);
		loseDialogPanel.SendMessage("SetMagicText", magicText);
	}

	public void ShowDraw3Dialog()
	{
		string noText = LanguageManager.Instance.Get("dlg_no");
		string yesText = LanguageManager.Instance.Get("dlg_yes");
		string title = LanguageManager.Instance.Get("app_name");
		string message = LanguageManager.Instance.Get("dlg_draw3_message");
		// Confirming starts a Vegas deal, notifies the options dialog, and refreshes the reuse
		// slot for the new recycling limit.
		DialogAction yesAction = new DialogAction(delegate
		{
			draw3DialogOpen = false;
			RestartGame(GameMode.Vegas, false, "Draw3");
			GameOptionsDialog.gameoptionsdialog.SendMessage("Draw3Change");
			reuseSlot.SendMessage("SetEnabled", ReuseWasteEnabled());
			autoCompletePanel.SetActive(false);
			HideOptions();
		});
		DialogAction noAction = new DialogAction(delegate
		{
			draw3DialogOpen = false;
			autoCompletePanel.SetActive(false);
		});
		draw3DialogOpen = true;
		autoCompletePanel.SetActive(true);
		autoCompletePanel.SendMessage("SetTitle", title);
		autoCompletePanel.SendMessage("SetMessage", message);
		autoCompletePanel.SendMessage("SetNegtiveAction", noAction);
		autoCompletePanel.SendMessage("SetPositiveAction", yesAction);
		autoCompletePanel.SendMessage("SetNegtiveText", noText);
		autoCompletePanel.SendMessage("SetPositiveText", yesText);
		autoCompletePanel.SendMessage("SetCloseAction", noAction);
	}

	private void SwitchBottomBar(bool playSound = true)
	{
		// Calls made during the 0.2-second slide are ignored. isSwitchingBar clears when the bar
		// tween completes.
		if (isSwitchingBar)
		{
			return;
		}
		isSwitchingBar = true;
		bottomBarHidden = !bottomBarHidden;
		// Hidden: bar to -1062, arrow to -9.26, magic button out to x 641, and game-mode panel to
		// x -750, the last two faded out. Showing the bar reverses all of these.
		float barY = bottomBarHidden ? -1062f : BOTTOM_BAR_Y;
		bottomBar.transform.DOLocalMoveY(barY, ANIMATION_DURATION).OnComplete(delegate
		{
			isSwitchingBar = false;
		});
		float arrowY = bottomBarHidden ? -9.26f : -10.26f;
		arrowUp.transform.DOLocalMoveY(arrowY, ANIMATION_DURATION);
		float magicButtonX = bottomBarHidden ? 641f : MAGIC_BUTTON_X;
		int magicButtonAlpha = bottomBarHidden ? 0 : 1;
		magicbutton.transform.DOLocalMoveX(magicButtonX, ANIMATION_DURATION);
		magicbutton.GetComponent<CanvasGroup>().DOFade(magicButtonAlpha, ANIMATION_DURATION);
		float gameModePanelX = bottomBarHidden ? -750 : -415;
		int gameModePanelAlpha = bottomBarHidden ? 0 : 1;
		gameModePanel.transform.DOLocalMoveX(gameModePanelX, ANIMATION_DURATION);
		gameModePanel.GetComponent<CanvasGroup>().DOFade(gameModePanelAlpha, ANIMATION_DURATION);
		// The banner is shown while the bar is hidden and hidden while the bar is shown.
		if (bottomBarHidden)
		{
			ShowBannerAdmob();
			AnalyticsHelper.TrackUserBehavior("game", "show_bar");
		}
		else
		{
			HideBannerAdmob();
			AnalyticsHelper.TrackUserBehavior("game", "hide_bar");
		}
		if (playSound && !(switchAudio == null) && !GameOptions.options.soundOff)
		{
			switchAudio.Play();
		}
		// Toggling also restarts the auto-hide countdown.
		ResetAutoHideBottomTime();
	}

	private void RestartGame(GameMode gamemode, bool retry, string eventTrigger)
	{
		gameMode = gamemode;
		gameModeText.text = GetGameModeText(gamemode);
		// Old card objects are destroyed, but the Card data is kept so a retry can deal the same
		// order.
		if (cards != null)
		{
			foreach (Card card in cards)
			{
				card.revealed = false;
				UnityEngine.Object.Destroy(card.obj);
				card.obj = null;
			}
		}
		autoCollectButton.SetActive(false);
		// Computed before the cards are rebuilt, because choosing a solvable deck depends on
		// whether the last game was won.
		lastGameWin = CheckIfWin();
		// A game abandoned after at least one move is counted. Every tenth such game, and the
		// fifth, also logs an app event.
		if (!lastGameWin && moves > 0)
		{
			GameRecord gameRecord = GameRecord.record;
			gameRecord.totalGames++;
			gameRecord.totalGamesTrue++;
			if (gameRecord.totalGamesTrue % 10 == 0)
			{
				AppEventsUtil.logDealEvent(gameRecord.totalGamesTrue.ToString());
			}
			if (gameRecord.totalGamesTrue == 5)
			{
				AppEventsUtil.logEvent("new_game");
			}
			GameRecord.SaveRecord();
		}
		if (gameMode == GameMode.DailyChallenge)
		{
			InitializeCards(false, null, challengeInfo.deck);
		}
		else if (gamemode == GameMode.Quick)
		{
			// Quick mode reuses the current deck on retry and otherwise takes a new solvable deck;
			// GameModeStrategy then builds the starting state from it.
			List<Card> cardsForTry = retry ? cards : Card.SovableCards(lastGameWin);
			GameState gameState = GameModeStrategy.GenerateQuickModeGameState(cardsForTry);
			InitializeCards(false, gameState);
		}
		else
		{
			InitializeCards(retry);
		}
		GenerateCards(true);
		GameSession.currentSession.totalCount++;
		if (GameSession.currentSession.totalCount == 3 && UserActiveInfo.IsFirstLaunch())
		{
			AppEventsUtil.logEvent("first_3_deals");
		}
	}

	private void InitializeCards(bool retry, GameState restoredState = null, string deck = null)
	{
		// A restored state is adopted as is, including its undo history; retry and deck are
		// ignored.
		if (restoredState != null)
		{
			cards = restoredState.cards;
			actions = restoredState.actions;
			tableauStacks = restoredState.tableauStacks;
			stockCards = restoredState.stockCards;
			wasteCards = restoredState.wasteCards;
			foundationStacks = restoredState.foundationStacks;
			totalScore = restoredState.score;
			time = restoredState.time;
			moves = restoredState.moves;
			reuseStockTimes = restoredState.reuseStockTimes;
			challengeInfo = restoredState.challengeInfo;
		}
		else
		{
			int cardIndex = 0;
			// A retry reuses the existing order. Otherwise an explicit deck is used first, then
			// random decks for Random and Vegas, then a solvable deck for the other modes.
			if (!retry || cards == null)
			{
				if (deck != null)
				{
					cards = Card.GetCardsFromDeck(deck);
				}
				else if (gameMode == GameMode.Random || gameMode == GameMode.Vegas)
				{
					cards = Card.RandomCards();
				}
				else
				{
					bool win = lastGameWin;
					cards = Card.SovableCards(win);
				}
			}
			actions = new Stack<CardAction>();
			tableauStacks = new List<Card>[7];
			for (int i = 0; i < 7; i++)
			{
				tableauStacks[i] = new List<Card>();
			}
			// Deals row by row: row j gives one card to each column from j to 6. Column k ends
			// with k+1 cards, and only its last card, dealt when k equals j, is face-up. That uses
			// 28 cards, and the rest become the stock in deck order.
			for (int j = 0; j < 7; j++)
			{
				for (int k = j; k < 7; k++)
				{
					Card card = cards[cardIndex];
					card.revealed = k == j;
					tableauStacks[k].Add(card);
					cardIndex++;
				}
			}
			stockCards = cards.GetRange(cardIndex, cards.Count - cardIndex);
			wasteCards = new List<Card>();
			foundationStacks = new Stack<Card>[4];
			for (int l = 0; l < 4; l++)
			{
				foundationStacks[l] = new Stack<Card>();
			}
			totalScore = 0;
			time = 0f;
			moves = 0;
			reuseStockTimes = 0;
		}
		tapStockCount = 0;
		tapCardCount = 0;
		dragCardCount = 0;
		hintCount = 0;
		undoCount = 0;
		// Play stays off until GenerateCards finishes placing the cards.
		IsPlayingGame = false;
		autoHideBottomTime = 0f;
		nextAutoHintTime = 0f;
		lastCollectTime = 0f;
		lastCollectAudioIndex = 0;
		showFlipCardIndex = 0;
		shouldShowNewGameADOnEnd = false;
		AnalyticsHelper.ReportPDEvent("play_start", GetAnalyticsPlayDealName(), string.Empty);
	}

	private string GetAnalyticsPlayDealName()
	{
		return gameMode.ToString();
	}

	private void GenerateCards(bool startNewDeal)
	{
		if (startNewDeal)
		{
			// Animated deal: each tableau card starts on the stock and flies to its slot in 0.067
			// seconds, one after another. The outer index is the row passed to GetCardPosition, so
			// cards land in dealing order, and 28 cards take about 1.9 seconds.
			Sequence s = DOTween.Sequence();
			for (int col = 0; col < 7; col++)
			{
				for (int k2 = col; k2 < 7; k2++)
				{
					List<Card> tableau = tableauStacks[k2];
					if (col < tableau.Count)
					{
						Card card = tableau[col];
						card.obj = SpawnCard(card, stockPosition);
						card.SetSortingOrder(col);
						s.Append(card.obj.transform.DOMove(GetCardPosition(col, k2), 0.067f));
						// When the face-up card of column 4 lands, the new-game ad is tried unless
						// it is being skipped. If none is ready, it is retried at the end of the
						// deal.
						if (col == k2 && col == 4)
						{
							s.AppendCallback(delegate
							{
								if (!ignoreNextNewGameAD)
								{
									if (!ShowNewGameAD())
									{
										shouldShowNewGameADOnEnd = true;
									}
								}
								ignoreNextNewGameAD = false;
							});
						}
					}
				}
			}
			// Play, hints and the auto-hide timer start only after the whole sequence has run.
			s.AppendCallback(delegate
			{
				isAnimating = false;
				IsPlayingGame = true;
				ResetAutoHintTime();
				ResetAutoHideBottomTime();
				if (shouldShowNewGameADOnEnd)
				{
					ShowNewGameAD();
					shouldShowNewGameADOnEnd = false;
				}
			});
			// Input stays blocked until the final callback clears this flag.
			isAnimating = true;
		}
		else
		{
			// Restored games place tableau cards directly at their slots.
			for (int i = 0; i < tableauStacks.Length; i++)
			{
				List<Card> list = tableauStacks[i];
				for (int j = 0; j < list.Count; j++)
				{
					Card card = list[j];
					card.obj = SpawnCard(card, GetCardPosition(j, i));
					card.SetSortingOrder(j);
				}
			}
			ignoreNextNewGameAD = false;
			IsPlayingGame = true;
			ResetAutoHintTime();
			ResetAutoHideBottomTime();
		}
		isAutoCompleting = false;
		autoDialongShown = false;
		isTimeTicking = false;
		isShowingHint = false;
		showMagicHintBeforeLose = true;
		// Stock, waste and foundation cards are placed without animation in both cases.
		for (int k = 0; k < stockCards.Count; k++)
		{
			Card card = stockCards[k];
			card.obj = SpawnCard(card, stockPosition);
			card.SetSortingOrder(STOCK_ORDER + k);
		}
		// Waste fan: with three or more cards, the top sits at +1.28 and the next at +0.64; with
		// two, the top sits at +0.64; all others stay at the base position.
		for (int l = 0; l < wasteCards.Count; l++)
		{
			Vector3 position = wastePosition;
			if (wasteCards.Count > 2 && l == wasteCards.Count - 1)
			{
				position += new Vector3(1.28f, 0f);
			}
			else if ((wasteCards.Count == 2 && l == 1) || (wasteCards.Count > 2 && l == wasteCards.Count - 2))
			{
				position += new Vector3(WASTE_SPACE, 0f);
			}
			Card card = wasteCards[l];
			card.obj = SpawnCard(card, position);
			card.SetSortingOrder(l);
		}
		for (int m = 0; m < foundationStacks.Length; m++)
		{
			Stack<Card> stack = foundationStacks[m];
			Vector3 position = new Vector3(foundationPos.x + FOUNDATION_SPACE * m, foundationPos.y);
			// A Stack enumerates from its top, so orders count down: with three cards the top gets
			// order 3 and the bottom order 1.
			int sortingOrder = stack.Count;
			foreach (Card card in stack)
			{
				card.obj = SpawnCard(card, position);
				card.SetSortingOrder(sortingOrder);
				sortingOrder--;
			}
		}
		isDragging = false;
		draggingCards = null;
		SetScore(totalScore);
		SetTime(time);
		SetMoves(moves);
		reuseSlot.SendMessage("SetEnabled", ReuseWasteEnabled());
		if (startNewDeal && !(shuffleAudio == null) && !GameOptions.options.soundOff)
		{
			shuffleAudio.Play();
		}
	}

	private bool IsComplete()
	{
		if (foundationStacks == null || foundationStacks.Length != 4)
		{
			return false;
		}
		for (int i = 0; i < 4; i++)
		{
			if (foundationStacks[i].Count != 13)
			{
				return false;
			}
		}
		return true;
	}

	private GameObject SpawnCard(Card card, Vector3 pos)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(cardPrefab, pos, Quaternion.identity);
		gameObject.SendMessage("SetCard", card);
		return gameObject;
	}

	private GameObject SpawnHighlight(Vector3 pos)
	{
		return UnityEngine.Object.Instantiate(highlightPrefab, pos, Quaternion.identity);
	}

	private void SetMoves(int moves)
	{
		this.moves = moves;
	}

	private void SetTime(float time)
	{
		this.time = time;
		// Shows whole minutes and two-digit seconds; for example, 125.7 s becomes 2:05.
		int seconds = (int)time;
		timeText.text = string.Format("{0}:{1:D2}", seconds / 60, seconds % 60);
	}

	private void SetScore(int score)
	{
		totalScore = score;
		int displayScore = score;
		// The Vegas display ignores the stored score and shows -52 plus 5 per foundation card, so
		// 20 cards show 48. totalScore still holds the value passed in.
		if (gameMode == GameMode.Vegas)
		{
			displayScore = -52;
			foreach (Stack<Card> stack in foundationStacks)
			{
				displayScore += stack.Count * 5;
			}
		}
		scoreText.text = $"{displayScore}";
	}

	private Vector3 GetStockCardPosition()
	{
		float x = 4.58f;
		float y = 8.410001f;
		return new Vector3(x, y);
	}

	/// <summary>
	/// Computes slot row of column col from the column's current cards: each card below the slot
	/// moves it down 0.68 if face-up or 0.34 if face-down. Only existing cards count, so row ==
	/// Count gives the spot just past the top card. With two hidden cards, row 2 of column 3 lies
	/// at x = -4.595 + 3 * 1.525 = -0.02, y = 4.58 - 0.68 = 3.90.
	/// </summary>
	private Vector3 GetCardPosition(int row, int col)
	{
		if (col >= tableauStacks.Length)
		{
			return Vector3.zero;
		}
		List<Card> list = tableauStacks[col];
		float firstColumnX = -4.5950003f;
		float y = PILE_START_Y;
		for (int i = 0; i < row && i < list.Count; i++)
		{
			Card card = list[i];
			y -= card.revealed ? REVEALED_PILE_SPACE_V : PILE_SPACE_V;
		}
		float x = firstColumnX + col * 1.5250001f;
		return new Vector3(x, y);
	}

	private Vector3 GetWasteTopPosition()
	{
		// Slot of the current top waste card: the base for one card, +0.64 for two, +1.28 for
		// three or more.
		Vector3 result = wastePosition;
		if (wasteCards.Count == 2)
		{
			result += new Vector3(WASTE_SPACE, 0f);
		}
		else if (wasteCards.Count >= 3)
		{
			result += new Vector3(1.28f, 0f);
		}
		return result;
	}

	private Vector3 GetFoundationCardsPosition(int index)
	{
		return new Vector3(foundationPos.x + FOUNDATION_SPACE * index, foundationPos.y);
	}

	private void HandleTouchUpdate()
	{
		Vector3 position = Input.mousePosition;
		// The pointer is converted to world coordinates once per frame.
		position = Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
		if (!IsPlayingGame)
		{
			// While no deal is in play, a press in the lower area only toggles the bar.
			if (Input.GetMouseButtonDown(0) && position.y < PILE_START_Y && (!isBannerADLoaded || position.y > BANNER_TOP) && !HitBottomBar(position))
			{
				SwitchBottomBar();
			}
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			if (HitStockCard(position))
			{
				// A stock tap counts when there is a card to draw or the waste can be recycled.
				if (stockCards.Count > 0 || (wasteCards.Count > 0 && ReuseWasteEnabled()))
				{
					CardAction cardAction = new CardAction(CardActionType.UseStock, 1);
					actions.Push(cardAction);
					RunCardAction(cardAction);
					tapStockCount++;
					if (tapStockCount == 1)
					{
						AnalyticsHelper.TrackUserBehavior("game", "action_first_stock");
						AnalyticsHelper.ReportPDEvent("play", "first_action", "stock");
					}
				}
			}
			else if (!isDragging)
			{
				CardIndex cardIndex = HitTableauCard(position);
				if (cardIndex != null)
				{
					Vector3 cardPosition = GetCardPosition(cardIndex.row, cardIndex.col);
					List<Card> list = tableauStacks[cardIndex.col];
					// Picking from a column lifts the touched card and every card above it out of
					// the pile list. They stay out until they are dropped or put back.
					draggingCards = list.GetRange(cardIndex.row, list.Count - cardIndex.row);
					list.RemoveRange(cardIndex.row, draggingCards.Count);
					for (int i = 0; i < draggingCards.Count; i++)
					{
						Card card = draggingCards[i];
						card.obj.SendMessage("AddSortingOrder", DRAG_ORDER + i);
					}
					isDragging = true;
					originPosition = cardPosition;
					draggingOffset = originPosition - position;
					draggingCardIndex = cardIndex;
					draggingOriginType = CardPlaceType.Tableau;
					// The move will reveal a card if the remaining column ends in a face-down
					// card.
					revealAfterMoving = list.Count > 0 && !list[list.Count - 1].revealed;
				}
				else if (HitWasteCard(position))
				{
					Vector3 wasteTopPosition = GetWasteTopPosition();
					Card wasteCard = wasteCards[wasteCards.Count - 1];
					wasteCards.RemoveAt(wasteCards.Count - 1);
					wasteCard.obj.SendMessage("AddSortingOrder", DRAG_ORDER);
					draggingCards = new List<Card>(1);
					draggingCards.Add(wasteCard);
					isDragging = true;
					originPosition = wasteTopPosition;
					draggingOffset = originPosition - position;
					// A waste pickup records the card's former index, which equals the count left
					// after removal.
					draggingCardIndex = new CardIndex(wasteCards.Count, 0);
					draggingOriginType = CardPlaceType.Waste;
					revealAfterMoving = false;
				}
				else
				{
					int? hitFoundation = HitFoundationCard(position);
					if (hitFoundation.HasValue)
					{
						int value = hitFoundation.Value;
						Stack<Card> stack = foundationStacks[value];
						if (stack.Count > 0)
						{
							Card foundationCard = stack.Pop();
							foundationCard.SetSortingOrder(DRAG_ORDER);
							draggingCards = new List<Card>(1);
							draggingCards.Add(foundationCard);
							isDragging = true;
							originPosition = GetFoundationCardsPosition(value);
							draggingOffset = originPosition - position;
							// A foundation pickup records the slot and the count left beneath.
							draggingCardIndex = new CardIndex(stack.Count, value);
							draggingOriginType = CardPlaceType.Foundation;
							revealAfterMoving = false;
						}
					}
					else if (position.y < PILE_START_Y && (!isBannerADLoaded || position.y > BANNER_TOP) && !HitBottomBar(position))
					{
						SwitchBottomBar();
					}
				}
				if (isDragging)
				{
					mouseDownTime = Time.time;
				}
			}
		}
		if (Input.GetMouseButtonUp(0) && isDragging)
		{
			CardAction cardAction = null;
			Vector3 dragDelta = draggingCards[0].obj.transform.position - originPosition;
			bool tapped = false;
			// A release within 0.2 seconds and under 0.1 units from the origin on both axes is a
			// tap, which ArrangeDraggingCardAction places automatically. Otherwise the drop
			// location decides the move.
			if (Time.time - mouseDownTime < 0.2f && Mathf.Abs(dragDelta.x) < 0.1f && Mathf.Abs(dragDelta.y) < 0.1f)
			{
				cardAction = ArrangeDraggingCardAction();
				tapped = true;
			}
			else
			{
				cardAction = DropCardAction();
			}
			// An invalid move plays the error sound and returns the cards, shaking them if the
			// move was a tap.
			if (cardAction == null)
			{
				if (!(errorAudio == null) && !GameOptions.options.soundOff)
				{
					errorAudio.Play();
				}
				PutBackDraggingCards(tapped);
			}
			if (cardAction != null)
			{
				if (tapped)
				{
					tapCardCount++;
					if (tapCardCount == 1)
					{
						AnalyticsHelper.TrackUserBehavior("game", "action_first_tap");
						AnalyticsHelper.ReportPDEvent("play", "first_action", "tap");
					}
				}
				else
				{
					dragCardCount++;
					if (dragCardCount == 1)
					{
						AnalyticsHelper.TrackUserBehavior("game", "action_first_dragdrop");
						AnalyticsHelper.ReportPDEvent("play", "first_action", "drag");
					}
				}
				actions.Push(cardAction);
				// The held list is passed so RunMoveAction moves these cards instead of taking
				// them from a pile again.
				RunCardAction(cardAction, draggingCards);
				CardDidMove();
			}
			isDragging = false;
			draggingCards = null;
			originPosition = Vector3.zero;
			mouseDownTime = 0f;
		}
		if (!Input.GetMouseButton(0) || !isDragging)
		{
			return;
		}
		// The held run follows the pointer, each card 0.68 below the one before, and is lifted
		// back above DRAG_ORDER if its order has dropped below it.
		Vector3 dragPosition = position + draggingOffset;
		if (draggingCards[0].GetSortingOrder() < DRAG_ORDER)
		{
			for (int j = 0; j < draggingCards.Count; j++)
			{
				Card card = draggingCards[j];
				card.obj.SendMessage("AddSortingOrder", DRAG_ORDER + j);
			}
		}
		for (int k = 0; k < draggingCards.Count; k++)
		{
			Card card = draggingCards[k];
			card.obj.transform.position = new Vector3(dragPosition.x, dragPosition.y - k * REVEALED_PILE_SPACE_V);
		}
	}

	private bool HitBottomBar(Vector3 pos)
	{
		// The bar band spans y -9.6 to -7.74. The magic button counts anywhere right of its left
		// edge and below its top, and sizeDelta / 200 serves as the half extent in world units.
		// Bar, magic and video areas count only while the bar is shown; the auto-collect button
		// counts whenever it is active.
		float barBottom = -9.6f;
		float barTop = barBottom + 1.86f;
		bool hitBar = pos.y < barTop && pos.y > barBottom;
		RectTransform rectTransform = magicbutton.transform as RectTransform;
		Vector3 magicPosition = Camera.main.ScreenToWorldPoint(rectTransform.position);
		float magicLeft = magicPosition.x - rectTransform.sizeDelta.x / 200f;
		float magicTop = magicPosition.y + rectTransform.sizeDelta.y / 200f;
		bool hitMagic = pos.x > magicLeft && pos.y < magicTop;
		bool hitVideo = false;
		if (floatingVideoButton.activeSelf)
		{
			RectTransform rectTransform2 = floatingVideoButton.transform as RectTransform;
			Vector3 videoPosition = Camera.main.ScreenToWorldPoint(rectTransform2.position);
			float videoLeft = videoPosition.x - rectTransform2.sizeDelta.x / 200f;
			float videoRight = videoPosition.x + rectTransform2.sizeDelta.x / 200f;
			float videoTop = videoPosition.y + rectTransform2.sizeDelta.y / 200f;
			float videoBottom = videoPosition.y - rectTransform2.sizeDelta.y / 200f;
			hitVideo = pos.x > videoLeft && pos.x < videoRight && pos.y < videoTop && pos.y > videoBottom;
		}
		bool hitAutoCollect = false;
		if (autoCollectButton.activeSelf)
		{
			RectTransform rectTransform3 = autoCollectButton.transform as RectTransform;
			Vector3 collectPosition = Camera.main.ScreenToWorldPoint(rectTransform3.position);
			float collectLeft = collectPosition.x - rectTransform3.sizeDelta.x / 200f;
			float collectRight = collectPosition.x + rectTransform3.sizeDelta.x / 200f;
			float collectTop = collectPosition.y + rectTransform3.sizeDelta.y / 200f;
			float collectBottom = collectPosition.y - rectTransform3.sizeDelta.y / 200f;
			hitAutoCollect = pos.x > collectLeft && pos.x < collectRight && pos.y < collectTop && pos.y > collectBottom;
		}
		if ((!bottomBarHidden && (hitBar || hitMagic || hitVideo)) || hitAutoCollect)
		{
			return true;
		}
		return false;
	}

	private int? HitFoundationCard(Vector3 pos)
	{
		// Returns the first foundation slot whose card area contains the point, or null.
		for (int i = 0; i < 4; i++)
		{
			float x = foundationPos.x + FOUNDATION_SPACE * i;
			if (CardContainsPoint(new Vector3(x, foundationPos.y), pos))
			{
				return i;
			}
		}
		return null;
	}

	private bool HitWasteCard(Vector3 pos)
	{
		// Only the top waste card can be hit, tested at its current on-screen position.
		if (wasteCards.Count == 0)
		{
			return false;
		}
		Card card = wasteCards[wasteCards.Count - 1];
		return CardContainsPoint(card.obj.transform.position, pos);
	}

	private bool HitStockCard(Vector3 pos)
	{
		return CardContainsPoint(stockPosition, pos);
	}

	private CardIndex HitTableauCard(Vector3 pos)
	{
		// Points above y 5.67 are never treated as tableau hits.
		if (pos.y > 5.67f)
		{
			return null;
		}
		int column = GetColumn(pos.x);
		if (column < 0 || column >= tableauStacks.Length)
		{
			return null;
		}
		List<Card> list = tableauStacks[column];
		// Scans from the top card down and stops at the first face-down card. Only face-up cards
		// can be picked, and where cards overlap the upper one wins.
		for (int row = list.Count - 1; row >= 0; row--)
		{
			Card card = list[row];
			Vector3 position = card.obj.transform.position;
			if (!card.revealed)
			{
				break;
			}
			if (Mathf.Abs(position.x - pos.x) < 0.72f && Mathf.Abs(position.y - pos.y) < 1.09f)
			{
				return new CardIndex(row, column);
			}
		}
		return null;
	}

	private void PopWasteStack(int count = 1)
	{
		// Undoes a stock draw by returning the top count waste cards face-down to the front of the
		// stock, in their existing order. Drawing s0, s1 and s2 appends them to the waste; popping
		// 3 reinserts s0, s1, s2 at index 0. Nothing happens with fewer than count waste cards.
		if (wasteCards.Count < count)
		{
			return;
		}
		float duration = isAutoCompleting ? AUTO_ACTION_DURATION : ACTION_DURATION;
		for (int i = 0; i < count; i++)
		{
			Card card = wasteCards[wasteCards.Count - 1 - i];
			card.obj.transform.DOMove(stockPosition, duration);
			card.FlipAndUnreveal();
		}
		List<Card> collection = wasteCards.GetRange(wasteCards.Count - count, count);
		wasteCards.RemoveRange(wasteCards.Count - count, count);
		stockCards.InsertRange(0, collection);
		WasteDidPop();
	}

	private void PopStockStack(int count = 1)
	{
		// Draws count cards from the front of the stock, revealing each and fanning it through
		// MoveToWaste. Nothing happens with fewer cards than count.
		if (stockCards.Count < count)
		{
			return;
		}
		for (int i = 0; i < count; i++)
		{
			Card card = stockCards[i];
			card.SetReveal(true);
			MoveToWaste(card);
		}
		stockCards.RemoveRange(0, count);
	}

	private void UndoReuseWasteCards(int leftCount = 0)
	{
		// Reverses a recycle while the waste is empty. All stock cards return to the waste
		// face-up: the last three are fanned through MoveToWaste and the rest stack at the base
		// position. The recycle count then drops by one.
		if (stockCards.Count > 2)
		{
			wasteCards = stockCards.GetRange(0, stockCards.Count - 3);
			for (int i = 0; i < wasteCards.Count; i++)
			{
				Card card = wasteCards[i];
				card.obj.transform.DOMove(wastePosition, ACTION_DURATION);
				card.SetReveal(true);
				card.SetSortingOrder(i);
			}
			stockCards[stockCards.Count - 3].SetReveal(true);
			MoveToWaste(stockCards[stockCards.Count - 3]);
		}
		if (stockCards.Count > 1)
		{
			stockCards[stockCards.Count - 2].SetReveal(true);
			MoveToWaste(stockCards[stockCards.Count - 2]);
		}
		if (stockCards.Count > 0)
		{
			stockCards[stockCards.Count - 1].SetReveal(true);
			MoveToWaste(stockCards[stockCards.Count - 1]);
		}
		stockCards.Clear();
		reuseStockTimes--;
		if (ReuseWasteEnabled())
		{
			reuseSlot.SendMessage("SetEnabled", true);
		}
	}

	private void ReuseWasteCards()
	{
		if (!ReuseWasteEnabled())
		{
			shouldAddMoves = false;
			return;
		}
		float duration = isAutoCompleting ? AUTO_ACTION_DURATION : ACTION_DURATION;
		for (int i = 0; i < wasteCards.Count; i++)
		{
			Card card = wasteCards[i];
			card.obj.transform.DOMove(stockPosition, duration);
			card.SetReveal(false);
		}
		// The waste list itself becomes the stock in the same order, so the card drawn first in
		// the last pass is drawn first again.
		stockCards = wasteCards;
		wasteCards = new List<Card>();
		reuseStockTimes++;
		if (!ReuseWasteEnabled())
		{
			reuseSlot.SendMessage("SetEnabled", false);
		}
	}

	private bool ReuseWasteEnabled()
	{
		// Non-Vegas modes recycle without limit. Vegas draw-one never recycles; Vegas draw-three
		// recycles twice, while reuseStockTimes is 0 or 1.
		if (gameMode == GameMode.Vegas)
		{
			if (GameOptions.options.draw3)
			{
				return reuseStockTimes < 2;
			}
			return false;
		}
		return true;
	}

	private string GetGameModeText(GameMode gamemode)
	{
		// Localized mode label. Quick uses a fixed text, and unknown modes fall back to the
		// Winning label.
		switch (gamemode)
		{
		case GameMode.Winning:
			return LanguageManager.Instance.Get("mode_winning");
		case GameMode.DailyChallenge:
			return LanguageManager.Instance.Get("mode_daily_challenge");
		case GameMode.Random:
			return LanguageManager.Instance.Get("mode_random");
		case GameMode.Vegas:
			return LanguageManager.Instance.Get("mode_vegas");
		case GameMode.Quick:
			return "QUICK";
		default:
			return LanguageManager.Instance.Get("mode_winning");
		}
	}

	private void WasteDidPop()
	{
		// After the top waste card leaves, the new top two slide to the middle and right slots.
		// With fewer than three cards left, they already sit there.
		if (wasteCards.Count >= 3)
		{
			Card middleCard = wasteCards[wasteCards.Count - 2];
			Card topCard = wasteCards[wasteCards.Count - 1];
			Vector3 middlePosition = new Vector3(wastePosition.x + WASTE_SPACE, wastePosition.y);
			Vector3 topPosition = new Vector3(wastePosition.x + 1.28f, wastePosition.y);
			float duration = isAutoCompleting ? AUTO_ACTION_DURATION : ACTION_DURATION;
			middleCard.obj.transform.DOMove(middlePosition, duration);
			topCard.obj.transform.DOMove(topPosition, duration);
		}
	}

	private void MoveToWaste(Card card)
	{
		// Puts a card on top of the waste fan. With 0, 1 or 2 cards already there it goes to slot
		// 0, 1 or 2; with three or more, the previous top two shift one slot left and the new card
		// takes the right slot. Its sorting order equals the count before adding.
		Vector3 firstPosition = wastePosition;
		Vector3 secondPosition = new Vector3(wastePosition.x + WASTE_SPACE, wastePosition.y);
		Vector3 thirdPosition = new Vector3(wastePosition.x + 1.28f, wastePosition.y);
		Vector3 endValue = firstPosition;
		float duration = isAutoCompleting ? AUTO_ACTION_DURATION : ACTION_DURATION;
		if (wasteCards.Count >= 3)
		{
			Card middleCard = wasteCards[wasteCards.Count - 2];
			Card topCard = wasteCards[wasteCards.Count - 1];
			middleCard.obj.transform.DOMove(firstPosition, duration);
			topCard.obj.transform.DOMove(secondPosition, duration);
			endValue = thirdPosition;
		}
		else if (wasteCards.Count == 2)
		{
			endValue = thirdPosition;
		}
		else if (wasteCards.Count == 1)
		{
			endValue = secondPosition;
		}
		card.obj.transform.DOMove(endValue, duration);
		card.SetSortingOrder(wasteCards.Count);
		wasteCards.Add(card);
	}

	private CardAction ArrangeDraggingCardAction()
	{
		// Finds a destination for a tapped card: a single card tries the foundations first, then
		// each other column from left to right. Returns null when nothing fits.
		CardPlaceType target = CardPlaceType.Tableau;
		CardIndex targetIndex = null;
		Card card = draggingCards[0];
		bool found = false;
		if (draggingCards.Count == 1)
		{
			for (int i = 0; i < foundationStacks.Length; i++)
			{
				Stack<Card> stack = foundationStacks[i];
				Card foundationTop = (stack.Count > 0) ? stack.Peek() : null;
				// An ace takes the first empty slot other than the one it was lifted from.
				if (foundationTop == null && card.IsAce())
				{
					if (draggingOriginType == CardPlaceType.Foundation && draggingCardIndex.col == i)
					{
						continue;
					}
					target = CardPlaceType.Foundation;
					targetIndex = new CardIndex(0, i);
					found = true;
					break;
				}
				// The first slot of the card's suit decides. It accepts only the next value, and
				// only from a non-foundation origin, and the scan stops there either way.
				if (foundationTop != null && foundationTop.suit == card.suit)
				{
					if (foundationTop.value + 1 == card.value && draggingOriginType != CardPlaceType.Foundation)
					{
						target = CardPlaceType.Foundation;
						targetIndex = new CardIndex(stack.Count, i);
						found = true;
					}
					break;
				}
			}
		}
		if (!found)
		{
			for (int j = 0; j < 7; j++)
			{
				if (draggingOriginType == CardPlaceType.Tableau && j == draggingCardIndex.col)
				{
					continue;
				}
				List<Card> list = tableauStacks[j];
				// Empty columns take only kings. Other columns need a top card of the opposite
				// colour and one value higher.
				if (list.Count == 0)
				{
					if (card.IsKing())
					{
						target = CardPlaceType.Tableau;
						targetIndex = new CardIndex(0, j);
						found = true;
						break;
					}
					continue;
				}
				Card tableauTop = list[list.Count - 1];
				if (tableauTop.IsBlack() != card.IsBlack() && tableauTop.value == card.value + 1)
				{
					target = CardPlaceType.Tableau;
					targetIndex = new CardIndex(list.Count, j);
					found = true;
					break;
				}
			}
		}
		if (found)
		{
			CardActionType type = revealAfterMoving ? CardActionType.MoveAndReveal : CardActionType.MoveCard;
			CardAction result = new CardAction(draggingOriginType, draggingCardIndex, target, targetIndex, type);
			return result;
		}
		return null;
	}

	private CardAction DropCardAction()
	{
		CardAction result = null;
		// Foundation overlap is checked first. Columns are considered only when no foundation
		// accepts the card.
		int? foundationMatch = DraggingMatchFoundation();
		int? tableauMatch = null;
		if (!foundationMatch.HasValue)
		{
			tableauMatch = DraggingMatchTableau();
		}
		CardPlaceType target = CardPlaceType.Tableau;
		CardIndex targetIndex = null;
		if (foundationMatch.HasValue)
		{
			int foundationCol = foundationMatch.Value;
			Stack<Card> stack = foundationStacks[foundationCol];
			target = CardPlaceType.Foundation;
			targetIndex = new CardIndex(stack.Count, foundationCol);
			CardActionType type = revealAfterMoving ? CardActionType.MoveAndReveal : CardActionType.MoveCard;
			result = new CardAction(draggingOriginType, draggingCardIndex, target, targetIndex, type);
		}
		else if (tableauMatch.HasValue)
		{
			int tableauCol = tableauMatch.Value;
			List<Card> list = tableauStacks[tableauCol];
			target = CardPlaceType.Tableau;
			targetIndex = new CardIndex(list.Count, tableauCol);
			CardActionType type = revealAfterMoving ? CardActionType.MoveAndReveal : CardActionType.MoveCard;
			result = new CardAction(draggingOriginType, draggingCardIndex, target, targetIndex, type);
		}
		return result;
	}

	private void PutBackDraggingCards(bool shake)
	{
		// Returns the held cards to their origin pile lists at once, then tweens them back.
		// Sorting order is restored as each tween ends, so cards stay above others in flight. A
		// shake wiggles 0.1 units each way in four 0.05-second steps. A foundation card's order is
		// its value.
		Vector3 dropPos = Vector3.zero;
		int baseOrder = 1;
		if (draggingOriginType == CardPlaceType.Tableau)
		{
			dropPos = originPosition;
			baseOrder = draggingCardIndex.row;
			tableauStacks[draggingCardIndex.col].AddRange(draggingCards);
		}
		else if (draggingOriginType == CardPlaceType.Waste)
		{
			dropPos = originPosition;
			baseOrder = wasteCards.Count;
			wasteCards.Add(draggingCards[0]);
		}
		else if (draggingOriginType == CardPlaceType.Foundation)
		{
			dropPos = originPosition;
			baseOrder = draggingCards[0].value;
			foundationStacks[draggingCardIndex.col].Push(draggingCards[0]);
		}
		for (int i = 0; i < draggingCards.Count; i++)
		{
			GameObject cardObj = draggingCards[i].obj;
			int order = baseOrder + i;
			float targetY = dropPos.y - REVEALED_PILE_SPACE_V * i;
			if (shake)
			{
				cardObj.transform.DOMove(new Vector3(dropPos.x + 0.1f, targetY), 0.05f).OnComplete(delegate
				{
					cardObj.transform.DOMove(new Vector3(dropPos.x - 0.1f, targetY), 0.05f).OnComplete(delegate
					{
						cardObj.transform.DOMove(new Vector3(dropPos.x + 0.1f, targetY), 0.05f).OnComplete(delegate
						{
							cardObj.transform.DOMove(new Vector3(dropPos.x, targetY), 0.05f).OnComplete(delegate
							{
								cardObj.SendMessage("SetSortingOrder", order);
							});
						});
					});
				});
			}
			else
			{
				cardObj.transform.DOMove(new Vector3(dropPos.x, targetY), ACTION_DURATION).OnComplete(delegate
				{
					cardObj.SendMessage("SetSortingOrder", order);
				});
			}
		}
	}

	private void UndoCardAction(CardAction action)
	{
		if (action.type == CardActionType.MoveCard || action.type == CardActionType.MoveAndReveal)
		{
			UndoMoveAction(action);
		}
		else if (action.type == CardActionType.UseStock)
		{
			UndoStockAction(action);
		}
		else if (action.type == CardActionType.MagicMove || action.type == CardActionType.MagicMoveAndReveal)
		{
			UndoMagicAction(action);
		}
		stockHintCount = 0;
		// If the undo hid a tableau card again, the auto-collect offer no longer applies and its
		// button is hidden.
		if (autoCollectButton.activeSelf)
		{
			bool allRevealed = true;
			foreach (List<Card> column in tableauStacks)
			{
				if (column.Count > 0 && !column[0].revealed)
				{
					allRevealed = false;
					break;
				}
			}
			if (!allRevealed)
			{
				autoCollectButton.SetActive(false);
			}
		}
		ResetAutoHintTime();
	}

	private void RunCardAction(CardAction action, List<Card> cardsToMove = null)
	{
		shouldAddMoves = true;
		// The clock starts with the first action of a deal.
		if (!isTimeTicking)
		{
			isTimeTicking = true;
		}
		if (action.type == CardActionType.MoveCard || action.type == CardActionType.MoveAndReveal)
		{
			RunMoveAction(action, cardsToMove);
			stockHintCount = 0;
		}
		else if (action.type == CardActionType.UseStock)
		{
			RunStockAction(action);
		}
		else if (action.type == CardActionType.MagicMove || action.type == CardActionType.MagicMoveAndReveal)
		{
			RunMagicAction(action);
			stockHintCount = 0;
		}
		// At move 5 the tap tip may appear; at move 50 the new-game ad is preloaded.
		if (shouldAddMoves)
		{
			SetMoves(moves + 1);
			if (moves == 50)
			{
				LoadNewGameAD();
			}
			if (moves == 5)
			{
				ShowTapTitle();
			}
		}
		if (!isAutoCompleting)
		{
			if (ShowGameOverIfWin())
			{
				return;
			}
			// Counts consecutive actions that leave no hint. Once the count exceeds stock plus
			// waste, the hint code would report a loss, so the new-game ad is preloaded. With 3
			// stock and 2 waste cards, the sixth such action triggers it.
			if (GetHintAction() == null)
			{
				stockHintCount++;
				if (stockHintCount > stockCards.Count + wasteCards.Count)
				{
					LoadNewGameAD();
				}
			}
			else
			{
				stockHintCount = 0;
			}
		}
		ResetAutoHintTime();
	}

	private void UndoMoveAction(CardAction action)
	{
		// Reverses RunMoveAction's scoring: -10 for undoing a foundation placement (unless it came
		// from a foundation), -5 for waste to column, +15 for foundation to column, and another -5
		// for a reveal. The card under the moved run is turned face-down again.
		Vector3 returnPos = Vector3.zero;
		int order = 0;
		int scoreChange = 0;
		List<Card> movedCards = null;
		if (action.target == CardPlaceType.Foundation)
		{
			movedCards = new List<Card>(1);
			movedCards.Add(foundationStacks[action.targetIndex.col].Pop());
			if (action.origin != CardPlaceType.Foundation)
			{
				scoreChange = -10;
				if (gameMode != GameMode.Vegas)
				{
					ScoreEffectShow.score.ShowScoreEffect(-10, GetFoundationCardsPosition(action.targetIndex.col), 0f);
				}
			}
		}
		else if (action.target == CardPlaceType.Tableau)
		{
			List<Card> targetColumn = tableauStacks[action.targetIndex.col];
			movedCards = targetColumn.GetRange(action.targetIndex.row, targetColumn.Count - action.targetIndex.row);
			targetColumn.RemoveRange(action.targetIndex.row, targetColumn.Count - action.targetIndex.row);
			if (action.origin == CardPlaceType.Waste)
			{
				scoreChange = -5;
				if (gameMode != GameMode.Vegas)
				{
					ScoreEffectShow.score.ShowScoreEffect(-5, GetCardPosition(action.targetIndex.row, action.targetIndex.col), 0f);
				}
			}
			else if (action.origin == CardPlaceType.Foundation)
			{
				scoreChange = 15;
				if (gameMode != GameMode.Vegas)
				{
					ScoreEffectShow.score.ShowScoreEffect(15, GetCardPosition(action.targetIndex.row, action.targetIndex.col), 0f);
				}
			}
		}
		if (action.type == CardActionType.MoveAndReveal)
		{
			scoreChange += -5;
			if (gameMode != GameMode.Vegas)
			{
				ScoreEffectShow.score.ShowScoreEffect(-5, GetCardPosition(action.originIndex.row, action.originIndex.col), 0.2f);
			}
		}
		if (scoreChange != 0)
		{
			SetScore(totalScore + scoreChange);
		}
		if (action.type == CardActionType.MoveAndReveal)
		{
			List<Card> originColumn = tableauStacks[action.originIndex.col];
			if (originColumn.Count > action.originIndex.row - 1)
			{
				Card card = originColumn[action.originIndex.row - 1];
				card.FlipAndUnreveal();
			}
		}
		// Waste cards go back onto the top of the fan through MoveToWaste, which sets their
		// position.
		if (action.origin == CardPlaceType.Waste)
		{
			MoveToWaste(movedCards[0]);
			return;
		}
		else if (action.origin == CardPlaceType.Foundation)
		{
			int col = action.originIndex.col;
			Stack<Card> stack = foundationStacks[col];
			returnPos = foundationPos + new Vector3(FOUNDATION_SPACE * col, 0f);
			order = stack.Count + 1;
			stack.Push(movedCards[0]);
		}
		else if (action.origin == CardPlaceType.Tableau)
		{
			List<Card> originColumn = tableauStacks[action.originIndex.col];
			returnPos = GetCardPosition(action.originIndex.row, action.originIndex.col);
			order = originColumn.Count;
			originColumn.AddRange(movedCards);
		}
		// For other origins, cards tween back to their origin slots and regain their order as each
		// one arrives.
		for (int i = 0; i < movedCards.Count; i++)
		{
			GameObject cardObj = movedCards[i].obj;
			int cardOrder = order + i;
			cardObj.transform.DOMove(new Vector3(returnPos.x, returnPos.y - REVEALED_PILE_SPACE_V * i), ACTION_DURATION).OnComplete(delegate
			{
				cardObj.SendMessage("SetSortingOrder", cardOrder);
			});
		}
	}

	private Card GetCardFromAction(CardPlaceType placeType, CardIndex cardIndex, bool remove)
	{
		Card result = null;
		// A foundation yields its top card whatever the row; other piles are indexed by row.
		if (placeType == CardPlaceType.Foundation)
		{
			Stack<Card> stack = foundationStacks[cardIndex.col];
			result = stack.Peek();
			if (remove)
			{
				stack.Pop();
			}
		}
		else if (placeType == CardPlaceType.Waste)
		{
			result = wasteCards[cardIndex.row];
			if (remove)
			{
				wasteCards.RemoveAt(cardIndex.row);
			}
		}
		else if (placeType == CardPlaceType.Tableau)
		{
			List<Card> column = tableauStacks[cardIndex.col];
			result = column[cardIndex.row];
			if (remove)
			{
				column.RemoveAt(cardIndex.row);
			}
		}
		else if (placeType == CardPlaceType.Stock)
		{
			result = stockCards[cardIndex.row];
			if (remove)
			{
				stockCards.RemoveAt(cardIndex.row);
			}
		}
		return result;
	}

	private List<Card> GetMovableCardsFromAction(CardAction action, bool remove)
	{
		// Returns the cards an action moves: the top card of a foundation, the card at the waste
		// index, or the tableau run from row to top. Nothing is removed unless remove is true.
		List<Card> result = null;
		if (action.origin == CardPlaceType.Foundation)
		{
			Stack<Card> stack = foundationStacks[action.originIndex.col];
			result = new List<Card>();
			result.Add(stack.Peek());
			if (remove)
			{
				stack.Pop();
			}
		}
		else if (action.origin == CardPlaceType.Waste)
		{
			result = new List<Card>();
			result.Add(wasteCards[action.originIndex.row]);
			if (remove)
			{
				wasteCards.RemoveAt(action.originIndex.row);
			}
		}
		else if (action.origin == CardPlaceType.Tableau)
		{
			List<Card> column = tableauStacks[action.originIndex.col];
			result = column.GetRange(action.originIndex.row, column.Count - action.originIndex.row);
			if (remove)
			{
				column.RemoveRange(action.originIndex.row, column.Count - action.originIndex.row);
			}
		}
		return result;
	}

	private void RunMagicAction(CardAction action)
	{
		// Pile data changes immediately and the animation only follows, so later logic already
		// sees the card on the foundation.
		Card card = GetCardFromAction(action.origin, action.originIndex, true);
		if (card == null)
		{
			return;
		}
		Stack<Card> stack = foundationStacks[action.targetIndex.col];
		stack.Push(card);
		int order = stack.Count;
		Vector3 pos = card.obj.transform.position - new Vector3(1f, 1f);
		GameObject wand = UnityEngine.Object.Instantiate(magicWandPrefab, pos, Quaternion.identity);
		// Blocks hints, undo and magic while the wand plays.
		isMagicAnimating = true;
		// Wand swing: snaps to -20°, returns to 0° in 0.15 s, then swings to -45° in 0.25 s. After
		// that the wand fades and is destroyed, while the card flies to its slot in 0.4 s and
		// scores 15 on arrival.
		wand.transform.DOLocalRotate(new Vector3(0f, 0f, -20f), 0f).OnComplete(delegate
		{
			wand.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.15f).OnComplete(delegate
			{
				wand.transform.DOLocalRotate(new Vector3(0f, 0f, -45f), 0.25f).OnComplete(delegate
				{
					wand.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0f, 0.2f).OnComplete(delegate
					{
						isMagicAnimating = false;
						UnityEngine.Object.Destroy(wand);
					});
					boomParticleSystem.transform.position = card.obj.transform.position;
					boomParticleSystem.GetComponent<Renderer>().sortingLayerName = "Particle";
					boomParticleSystem.Play();
					card.SetReveal(true);
					Vector3 endValue = foundationPos + new Vector3(FOUNDATION_SPACE * action.targetIndex.col, 0f);
					card.SetSortingOrder(DRAG_ORDER);
					card.obj.transform.DOMove(endValue, 0.4f).OnComplete(delegate
					{
						card.SetSortingOrder(order);
						if (gameMode != GameMode.Vegas)
						{
							ScoreEffectShow.score.ShowScoreEffect(15, GetFoundationCardsPosition(action.targetIndex.col), 0f);
						}
						SetScore(totalScore + 15);
					});
					AdjustActionOriginPile(action);
					PlayScoreAudio();
				});
			});
		});
	}

	private void UndoMagicAction(CardAction action)
	{
		// Pops the card off its foundation and reinserts it at its former index, if that index is
		// still in range.
		Card card = GetCardFromAction(action.target, action.targetIndex, true);
		if (card == null)
		{
			return;
		}
		Vector3 endValue = Vector3.zero;
		int order = 0;
		bool shouldUnrevealSelf = true;
		int row = action.originIndex.row;
		int col = action.originIndex.col;
		if (action.origin == CardPlaceType.Tableau)
		{
			List<Card> column = tableauStacks[col];
			if (row <= column.Count)
			{
				column.Insert(row, card);
			}
			endValue = GetCardPosition(row, col);
			order = row;
			// The card turns face-down again unless it is now the top of the column.
			shouldUnrevealSelf = row != column.Count - 1;
			if (action.type == CardActionType.MagicMoveAndReveal)
			{
				// For a reveal move, the card just below the top is hidden again.
				column[column.Count - 2].FlipAndUnreveal();
			}
		}
		else if (action.origin == CardPlaceType.Stock)
		{
			if (row <= stockCards.Count)
			{
				stockCards.Insert(row, card);
			}
			endValue = stockPosition;
			order = STOCK_ORDER + row;
		}
		else if (action.origin == CardPlaceType.Waste)
		{
			if (row <= wasteCards.Count)
			{
				wasteCards.Insert(row, card);
			}
			int wasteSlot = 0;
			// Slot in the waste fan: the top of three or more cards gets slot 2 and the next slot
			// 1; with exactly two cards, index 1 gets slot 1.
			if (wasteCards.Count > 2)
			{
				if (row == wasteCards.Count - 1)
				{
					wasteSlot = 2;
				}
				else if (row == wasteCards.Count - 2)
				{
					wasteSlot = 1;
				}
			}
			else if (wasteCards.Count == 2 && row == 1)
			{
				wasteSlot = 1;
			}
			endValue = new Vector3(wastePosition.x + WASTE_SPACE * wasteSlot, wastePosition.y);
			order = row;
			shouldUnrevealSelf = false;
		}
		// On arrival the score drops by 15 and the origin pile is laid out again.
		card.obj.transform.DOMove(endValue, ACTION_DURATION).OnComplete(delegate
		{
			card.SetSortingOrder(order);
			if (gameMode != GameMode.Vegas)
			{
				ScoreEffectShow.score.ShowScoreEffect(-15, GetFoundationCardsPosition(action.targetIndex.col), 0f);
			}
			SetScore(totalScore - 15);
			if (shouldUnrevealSelf)
			{
				card.SetReveal(false);
			}
			AdjustActionOriginPile(action);
		});
	}

	private void AdjustActionOriginPile(CardAction action)
	{
		// A column is repositioned and renumbered from its current cards, and its new top is
		// flipped up if hidden.
		if (action.origin == CardPlaceType.Tableau)
		{
			List<Card> column = tableauStacks[action.originIndex.col];
			for (int i = 0; i < column.Count; i++)
			{
				Card card = column[i];
				card.obj.transform.DOMove(GetCardPosition(i, action.originIndex.col), 0.1f);
				card.SetSortingOrder(i);
			}
			if (column.Count > 0)
			{
				Card topCard = column[column.Count - 1];
				if (!topCard.revealed)
				{
					topCard.FlipAndReveal();
				}
			}
		}
		else if (action.origin == CardPlaceType.Waste)
		{
			// The waste re-fans its last up to three cards; with one card it goes to the base,
			// with two they take base and middle. Cards from the taken index upward are then
			// renumbered.
			float duration = 0.1f;
			Vector3 middlePos = new Vector3(wastePosition.x + WASTE_SPACE, wastePosition.y);
			Vector3 rightPos = new Vector3(wastePosition.x + 1.28f, wastePosition.y);
			if (wasteCards.Count > 0)
			{
				Card leftCard = wasteCards[Math.Max(0, wasteCards.Count - 3)];
				leftCard.obj.transform.DOMove(wastePosition, duration);
				if (wasteCards.Count > 1)
				{
					Card middleCard = wasteCards[Math.Max(1, wasteCards.Count - 2)];
					middleCard.obj.transform.DOMove(middlePos, duration);
					if (wasteCards.Count > 2)
					{
						Card rightCard = wasteCards[wasteCards.Count - 1];
						rightCard.obj.transform.DOMove(rightPos, duration);
					}
				}
			}
			for (int j = action.originIndex.row; j < wasteCards.Count; j++)
			{
				wasteCards[j].SetSortingOrder(j);
			}
		}
	}

	private void RunMoveAction(CardAction action, List<Card> cardsToMove = null)
	{
		// Without held cards, as for auto-complete, the cards are taken from the origin now and
		// lifted for the flight.
		if (cardsToMove == null)
		{
			cardsToMove = GetMovableCardsFromAction(action, true);
			if (cardsToMove != null)
			{
				for (int i = 0; i < cardsToMove.Count; i++)
				{
					Card card = cardsToMove[i];
					card.SetSortingOrder(DRAG_ORDER + i);
				}
			}
		}
		float duration = isAutoCompleting ? AUTO_ACTION_DURATION : ACTION_DURATION;
		Vector3 targetPos = Vector3.zero;
		int order = 0;
		int scoreChange = 0;
		bool scoredOnFoundation = false;
		if (action.target == CardPlaceType.Foundation)
		{
			int col = action.targetIndex.col;
			Stack<Card> stack = foundationStacks[col];
			targetPos = foundationPos + new Vector3(FOUNDATION_SPACE * col, 0f);
			// The foundation order is the count before pushing plus one, which equals the new
			// count.
			order = stack.Count + 1;
			stack.Push(cardsToMove[0]);
			if (action.origin != CardPlaceType.Foundation)
			{
				scoreChange = 10;
				if (gameMode != GameMode.Vegas)
				{
					ScoreEffectShow.score.ShowScoreEffect(10, GetFoundationCardsPosition(action.targetIndex.col), duration);
				}
				scoredOnFoundation = true;
			}
			else
			{
				// Moving between foundations neither scores nor counts as a move.
				shouldAddMoves = false;
			}
		}
		else if (action.target == CardPlaceType.Tableau)
		{
			List<Card> targetColumn = tableauStacks[action.targetIndex.col];
			targetPos = GetCardPosition(action.targetIndex.row, action.targetIndex.col);
			order = targetColumn.Count;
			targetColumn.AddRange(cardsToMove);
			if (action.origin == CardPlaceType.Foundation)
			{
				// Taking a card off a foundation costs 15, but never below zero: at a score of 9
				// the change is -9.
				scoreChange = (totalScore < 15) ? -totalScore : -15;
				if (gameMode != GameMode.Vegas)
				{
					ScoreEffectShow.score.ShowScoreEffect(scoreChange, GetCardPosition(action.targetIndex.row, action.targetIndex.col), duration);
				}
			}
			else if (action.origin == CardPlaceType.Waste)
			{
				scoreChange = 5;
				if (gameMode != GameMode.Vegas)
				{
					ScoreEffectShow.score.ShowScoreEffect(5, GetCardPosition(action.targetIndex.row, action.targetIndex.col), duration);
				}
			}
		}
		if (action.type == CardActionType.MoveAndReveal)
		{
			// Revealing the card left behind adds 5 more.
			scoreChange += 5;
			if (gameMode != GameMode.Vegas)
			{
				ScoreEffectShow.score.ShowScoreEffect(5, GetCardPosition(action.originIndex.row, action.originIndex.col), 0f);
			}
		}
		if (scoreChange != 0)
		{
			SetScore(totalScore + scoreChange);
		}
		for (int j = 0; j < cardsToMove.Count; j++)
		{
			GameObject cardObj = cardsToMove[j].obj;
			int cardOrder = order + j;
			cardObj.transform.DOMove(new Vector3(targetPos.x, targetPos.y - REVEALED_PILE_SPACE_V * j), duration).OnComplete(delegate
			{
				cardObj.SendMessage("SetSortingOrder", cardOrder);
			});
		}
		if (action.type == CardActionType.MoveAndReveal)
		{
			List<Card> originColumn = tableauStacks[action.originIndex.col];
			if (originColumn.Count > 0)
			{
				Card card = originColumn[originColumn.Count - 1];
				if (!card.revealed)
				{
					card.FlipAndReveal();
				}
			}
		}
		// With sound on, foundation scoring plays the rising score clip (except during
		// auto-complete), and other moves play the move sound.
		if (GameOptions.options.soundOff)
		{
			return;
		}
		if (scoredOnFoundation)
		{
			if (!isAutoCompleting)
			{
				PlayScoreAudio();
			}
		}
		else if (moveAudio != null)
		{
			moveAudio.Play();
		}
	}

	private void UndoStockAction(CardAction action)
	{
		// An empty waste means the stock action being undone was a recycle; otherwise the drawn
		// cards are returned.
		if (wasteCards.Count == 0)
		{
			UndoReuseWasteCards();
		}
		else if (wasteCards.Count > 0)
		{
			PopWasteStack(action.popCount);
		}
	}

	private void RunStockAction(CardAction action)
	{
		if (action.popCount == 0)
		{
		}
		else if (action.popCount == 1)
		{
			if (stockCards.Count > 0)
			{
				int drawCount = 1;
				if (GameOptions.options.draw3)
				{
					drawCount = Mathf.Min(3, stockCards.Count);
				}
				action.popCount = drawCount;
				PopStockStack(drawCount);
			}
			else if (wasteCards.Count > 0)
			{
				ReuseWasteCards();
			}
			else
			{
				shouldAddMoves = false;
			}
		}
		else
		{
			// Other counts come from NextMoveActions. A positive count draws that many cards; a
			// negative one returns that many top waste cards to the end of the stock. With 5 waste
			// cards and -2, indices 3 and 4 go back.
			int lastKeptIndex = wasteCards.Count - 1 + action.popCount;
			if (action.popCount < 0)
			{
				float duration = isAutoCompleting ? AUTO_ACTION_DURATION : ACTION_DURATION;
				for (int i = lastKeptIndex + 1; i < wasteCards.Count; i++)
				{
					Card card = wasteCards[i];
					card.obj.transform.DOMove(stockPosition, duration);
					card.SetReveal(false);
				}
				stockCards.AddRange(wasteCards.GetRange(lastKeptIndex + 1, -action.popCount));
				wasteCards.RemoveRange(lastKeptIndex + 1, -action.popCount);
			}
			else
			{
				PopStockStack(action.popCount);
			}
		}
		if (!isAutoCompleting)
		{
			// Flip-card ad: when the first pass leaves 6 stock cards, the ad is preloaded and a
			// target size is picked from 1 up to, but excluding, stock plus waste. During the
			// second pass it shows when the stock reaches that size, or comes within one of it in
			// draw-three mode.
			if (reuseStockTimes == 0 && stockCards.Count == 6)
			{
				LoadFlipCardAD();
				showFlipCardIndex = UnityEngine.Random.Range(1, stockCards.Count + wasteCards.Count);
			}
			if (reuseStockTimes == 1 && (stockCards.Count == showFlipCardIndex || (GameOptions.options.draw3 && showFlipCardIndex >= stockCards.Count - 1 && showFlipCardIndex <= stockCards.Count + 1)))
			{
				ShowFlipCardAD();
			}
		}
		if (stockclickAudio != null && !GameOptions.options.soundOff && !isAutoCompleting)
		{
			stockclickAudio.Play();
		}
	}

	private void ShowCardActionHint(CardAction action)
	{
		if (action.type == CardActionType.MoveCard || action.type == CardActionType.MoveAndReveal)
		{
			ShowMoveActionHint(action);
		}
		else if (action.type == CardActionType.UseStock)
		{
			ShowStockActionHint(action);
		}
	}

	private void ShowMoveActionHint(CardAction action)
	{
		// Animates copies, not the real cards. New card objects are spawned over the movable
		// cards, parented to the first so they travel together, and flown to the target with a
		// highlight.
		List<Card> movableCardsFromAction = GetMovableCardsFromAction(action, false);
		GameObject topCardObj = null;
		List<GameObject> cardObjs = new List<GameObject>();
		for (int i = 0; i < movableCardsFromAction.Count; i++)
		{
			Card card = movableCardsFromAction[i];
			GameObject cardObj = SpawnCard(card, card.obj.transform.position);
			cardObj.SendMessage("SetSortingOrder", DRAG_ORDER + i);
			if (i == 0)
			{
				topCardObj = cardObj;
			}
			else
			{
				cardObj.transform.SetParent(topCardObj.transform);
			}
			cardObjs.Add(cardObj);
		}
		Vector3 endValue = Vector3.zero;
		if (action.target == CardPlaceType.Foundation)
		{
			int col = action.targetIndex.col;
			endValue = foundationPos + new Vector3(FOUNDATION_SPACE * col, 0f);
		}
		else if (action.target == CardPlaceType.Tableau)
		{
			endValue = GetCardPosition(action.targetIndex.row, action.targetIndex.col);
		}
		if (topCardObj == null)
		{
			return;
		}
		GameObject highlight = SpawnHighlight(topCardObj.transform.position);
		highlight.transform.SetParent(topCardObj.transform);
		highlight.SendMessage("FadeIn", 0.2f);
		highlight.SendMessage("SetSortingOrder", DRAG_ORDER + movableCardsFromAction.Count);
		// The highlight stretches over the whole run: for 3 cards its height is 2.48 + 0.68 * 2 =
		// 3.84, shifted down by half the extra height, 0.68, so it stays centred on the run.
		float highlightHeight = CARD_HIGHLIGHT_HEIGHT + REVEALED_PILE_SPACE_V * (movableCardsFromAction.Count - 1);
		float highlightShift = (highlightHeight - CARD_HIGHLIGHT_HEIGHT) / 2f;
		highlight.transform.position = new Vector3(highlight.transform.position.x, highlight.transform.position.y - highlightShift);
		SpriteRenderer highlightRenderer = highlight.GetComponent<SpriteRenderer>();
		highlightRenderer.size = new Vector2(highlightRenderer.size.x, highlightHeight);
		float distanceX = Mathf.Abs(endValue.x - topCardObj.transform.position.x);
		// Horizontal trips longer than 2 units take 0.6 seconds; shorter ones take 0.4.
		float moveDuration = (distanceX > 2f) ? 0.6f : 0.4f;
		Sequence sequence = DOTween.Sequence();
		sequence.AppendInterval(0.1f);
		sequence.Append(topCardObj.transform.DOMove(endValue, moveDuration));
		sequence.AppendInterval(0.1f);
		sequence.AppendCallback(delegate
		{
			highlight.SendMessage("FadeAway", 0.3f);
			foreach (GameObject cardObj in cardObjs)
			{
				if (cardObj == topCardObj)
				{
					cardObj.SendMessage("FadeAndDestroy", 0.4f);
				}
				else
				{
					cardObj.SendMessage("FadeAway", 0.35f);
				}
			}
			// Clearing isShowingHint here lets the next hint start.
			isShowingHint = false;
		});
	}

	private void ShowStockActionHint(CardAction action)
	{
		GameObject highlight = SpawnHighlight(stockPosition);
		highlight.SendMessage("SetSortingOrder", 102);
		// With an empty stock, only the stock spot shines. Otherwise a placeholder card with a
		// highlight moves to the next waste slot, min(waste count, 2).
		if (stockCards.Count == 0)
		{
			highlight.SendMessage("ShineAndDestroy");
			isShowingHint = false;
			return;
		}
		GameObject cardObj = SpawnCard(new Card(CardSuit.Spade, 1, false), stockPosition);
		cardObj.SendMessage("SetSortingOrder", 101);
		highlight.transform.SetParent(cardObj.transform);
		int wasteSlot = (wasteCards.Count <= 2) ? wasteCards.Count : 2;
		Vector3 endValue = new Vector3(wastePosition.x + WASTE_SPACE * wasteSlot, wastePosition.y);
		highlight.SendMessage("FadeIn", 0.15f);
		cardObj.transform.DOMove(endValue, 0.4f).OnComplete(delegate
		{
			highlight.SendMessage("FadeAway", 0.3f);
			cardObj.SendMessage("FadeAndDestroy", 0.4f);
			isShowingHint = false;
		});
	}

	private CardAction GetHintAction()
	{
		return PlayStrategy.GetNextHintAction(tableauStacks, stockCards, wasteCards, foundationStacks);
	}

	private int? DraggingMatchFoundation()
	{
		// Only a single card can drop on a foundation, and only where its area overlaps a slot. A
		// slot with the same suit and one value lower is returned at once.
		if (draggingCards.Count != 1)
		{
			return null;
		}
		Card card = draggingCards[0];
		Vector3 position = card.obj.transform.position;
		bool isAce = card.IsAce();
		int? result = null;
		for (int i = 0; i < 4; i++)
		{
			float foundationX = foundationPos.x + FOUNDATION_SPACE * i;
			if (!CardIntersect(new Vector3(foundationX, foundationPos.y), position))
			{
				continue;
			}
			if (foundationStacks[i].Count > 0)
			{
				Card topCard = foundationStacks[i].Peek();
				if (topCard.suit == card.suit && topCard.value + 1 == card.value && draggingOriginType != CardPlaceType.Foundation)
				{
					return i;
				}
			}
			else if (isAce)
			{
				if (!result.HasValue)
				{
					result = i;
					continue;
				}
				float firstEmptyX = foundationPos.x + FOUNDATION_SPACE * result.Value;
				if (foundationX - position.x > position.x - firstEmptyX)
				{
					return result;
				}
				return i;
			}
		}
		return result;
	}

	private int? DraggingMatchTableau()
	{
		Card card = draggingCards[0];
		Vector3 position = card.obj.transform.position;
		// Tests the columns under the card's left and right edges (±0.72), skipping the column it
		// came from. If both accept, the smaller horizontal distance wins, and a tie goes to the
		// left column.
		int leftColumn = GetColumn(position.x - 0.72f);
		int rightColumn = GetColumn(position.x + 0.72f);
		float? leftDistance = null;
		if (draggingOriginType != CardPlaceType.Tableau || draggingCardIndex.col != leftColumn)
		{
			leftDistance = DistanceMatchTableauColumn(card, leftColumn);
		}
		float? rightDistance = null;
		if (leftColumn != rightColumn && (draggingOriginType != CardPlaceType.Tableau || draggingCardIndex.col != rightColumn))
		{
			rightDistance = DistanceMatchTableauColumn(card, rightColumn);
		}
		if (leftDistance.HasValue && rightDistance.HasValue)
		{
			if (leftDistance.Value > rightDistance.Value)
			{
				leftDistance = null;
			}
			else
			{
				rightDistance = null;
			}
		}
		if (leftDistance.HasValue)
		{
			return leftColumn;
		}
		if (rightDistance.HasValue)
		{
			return rightColumn;
		}
		return null;
	}

	private float? DistanceMatchTableauColumn(Card card, int col)
	{
		// Measures against the column's top card, or its first slot if the column is empty. A
		// distance is returned only when the card overlaps that point and PlayStrategy allows
		// appending, with null passed as the top of an empty column.
		if (col >= 0 && col < tableauStacks.Length)
		{
			Vector3 position = card.obj.transform.position;
			List<Card> pile = tableauStacks[col];
			Card lastCard = null;
			Vector3 top;
			if (pile.Count > 0)
			{
				lastCard = pile[pile.Count - 1];
				top = lastCard.obj.transform.position;
			}
			else
			{
				lastCard = null;
				top = GetCardPosition(0, col);
			}
			if (CardIntersect(top, position) && PlayStrategy.CanAppendCard(lastCard, card))
			{
				return Mathf.Abs(position.x - top.x);
			}
		}
		return null;
	}

	private void CardDidMove()
	{
		// A card taken from the waste leaves a gap, so the fan is re-laid.
		if (draggingOriginType == CardPlaceType.Waste)
		{
			WasteDidPop();
		}
		bool allFoundationsFull = true;
		foreach (Stack<Card> stack in foundationStacks)
		{
			if (stack.Count != 13)
			{
				allFoundationsFull = false;
				break;
			}
		}
		if (allFoundationsFull)
		{
			print("Win!!!");
			return;
		}
		if (isAutoCompleting)
		{
			return;
		}
		// Once every column's bottom card is face-up, no hidden cards remain and auto-complete is
		// offered.
		bool allRevealed = true;
		foreach (List<Card> list in tableauStacks)
		{
			if (list.Count > 0 && !list[0].revealed)
			{
				allRevealed = false;
				break;
			}
		}
		if (allRevealed && !autoCollectButton.activeSelf)
		{
			ShowAutoComplete();
		}
	}

	private void AutoComplete()
	{
		isAutoCompleting = true;
		IsPlayingGame = false;
		// This local list shadows the undo stack field. Actions run here go through RunCardAction
		// but are never pushed, so they cannot be undone.
		List<CardAction> actions = NextMoveActions();
		if (actions != null && actions.Count > 0)
		{
			// Each step runs 0.1 seconds after the previous one via a coroutine callback. When a
			// batch is used up, AutoComplete calls itself to plan the next batch.
			CardActionCallback callback = null;
			callback = delegate
			{
				actions.RemoveAt(0);
				if (actions.Count == 0)
				{
					AutoComplete();
				}
				else
				{
					StartCoroutine(RunCardActionWithCallback(actions[0], AUTO_ACTION_DURATION, callback));
				}
			};
			StartCoroutine(RunCardActionWithCallback(actions[0], AUTO_ACTION_DURATION, callback));
		}
		else
		{
			// When no further action is found, the run ends and the game checks for a win.
			isAutoCompleting = false;
			if (collectAudio != null)
			{
				collectAudio.Stop();
			}
			ShowGameOverIfWin();
		}
	}

	private bool ShowGameOverIfWin()
	{
		// On a win, the clock and play stop, and the game-over panel opens unless another dialog
		// is up. Each call that finds a win adds to the session win count.
		bool won = CheckIfWin();
		if (won)
		{
			GameSession.currentSession.winCount++;
			isTimeTicking = false;
			IsPlayingGame = false;
			if (!isShowingDialog)
			{
				ShowGameOver();
			}
		}
		return won;
	}

	private bool CheckIfWin()
	{
		bool result = true;
		foreach (Stack<Card> stack in foundationStacks)
		{
			if (stack.Count != 13)
			{
				result = false;
				break;
			}
		}
		return result;
	}

	private List<CardAction> NextMoveActions()
	{
		List<CardAction> moves = new List<CardAction>();
		// Picks the foundation slot that most needs a card: the first empty slot, which wants an
		// ace of any suit, or else the lowest pile, with earlier slots winning ties. Counts 5, 3,
		// 4, 3 pick slot 1, which needs a 4 of its suit.
		CardSuit? suitFix = null;
		CardIndex targetIndex = null;
		for (int i = 0; i < foundationStacks.Length; i++)
		{
			Stack<Card> stack = foundationStacks[i];
			if (stack.Count == 0)
			{
				targetIndex = new CardIndex(0, i);
				suitFix = null;
				break;
			}
			if (targetIndex == null)
			{
				targetIndex = new CardIndex(stack.Count, i);
				suitFix = stack.Peek().suit;
			}
			else if (stack.Count < targetIndex.row)
			{
				targetIndex.row = stack.Count;
				targetIndex.col = i;
				suitFix = stack.Peek().suit;
			}
		}
		int nextValue = targetIndex.row + 1;
		CardIndex originIndex = null;
		// Column tops are searched first, and a match there gives a single move.
		for (int j = 0; j < tableauStacks.Length; j++)
		{
			List<Card> pile = tableauStacks[j];
			if (pile.Count <= 0)
			{
				continue;
			}
			Card card = pile[pile.Count - 1];
			if (card.value == nextValue && (!suitFix.HasValue || card.suit == suitFix.Value))
			{
				originIndex = new CardIndex(pile.Count - 1, j);
				break;
			}
		}
		if (originIndex != null)
		{
			moves.Add(new CardAction(CardPlaceType.Tableau, originIndex, CardPlaceType.Foundation, targetIndex));
		}
		else
		{
			// Otherwise the card is looked for anywhere in the waste, then in the stock, indexed
			// as if the stock followed the waste.
			for (int k = 0; k < wasteCards.Count; k++)
			{
				Card wasteCard = wasteCards[k];
				if (wasteCard.value == nextValue && (!suitFix.HasValue || wasteCard.suit == suitFix.Value))
				{
					originIndex = new CardIndex(k, 0);
					break;
				}
			}
			for (int l = 0; originIndex == null && l < stockCards.Count; l++)
			{
				Card stockCard = stockCards[l];
				if (stockCard.value == nextValue && (!suitFix.HasValue || stockCard.suit == suitFix.Value))
				{
					originIndex = new CardIndex(wasteCards.Count + l, 0);
					break;
				}
			}
			if (originIndex != null)
			{
				// If the card is not the waste top, a stock action first makes it the top. With 4
				// waste cards, a target at waste index 1 gives -2 (return two cards), and a target
				// at stock index 2 (row 6) gives 3 draws.
				if (originIndex.row != wasteCards.Count - 1)
				{
					moves.Add(new CardAction(CardActionType.UseStock, originIndex.row - wasteCards.Count + 1));
				}
				moves.Add(new CardAction(CardPlaceType.Waste, originIndex, CardPlaceType.Foundation, targetIndex));
			}
		}
		// With every foundation full the wanted value is 14, nothing matches, and the empty list
		// ends auto-complete.
		return moves;
	}

	private IEnumerator RunCardActionWithCallback(CardAction action, float duration, CardActionCallback callback)
	{
		// Runs the action, waits for duration seconds, then invokes the callback.
		RunCardAction(action);
		yield return new WaitForSeconds(duration);
		if (callback != null)
		{
			callback();
		}
	}

	private bool CardIntersect(Vector3 p1, Vector3 p2)
	{
		// Two cards overlap when their centres are closer than a full card width and a full card
		// height.
		return Mathf.Abs(p1.x - p2.x) < CARD_WIDTH && Mathf.Abs(p1.y - p2.y) < CARD_HEIGHT;
	}

	private bool CardContainsPoint(Vector3 cardPos, Vector3 point)
	{
		return Mathf.Abs(point.x - cardPos.x) < 0.72f && Mathf.Abs(point.y - cardPos.y) < 1.09f;
	}

	private int GetColumn(float x)
	{
		float firstColumnLeft = -5.315f;
		// Divides the offset from the left edge -5.315 by the column pitch 1.525 and truncates: x
		// = 0 gives 3.49, so column 3. Callers reject results outside 0 to 6.
		return (int)((x - firstColumnLeft) / 1.5250001f);
	}

	private void LoadNewGameAD()
	{
		// Preloads the shared new-game ad cache when a config with ads is available.
		ADConfig config = ADControl.NewGameADConfig();
		if (config != null && config.ads != null)
		{
			CachableInterstitialAD.newgame.LoadAD(config, newGameImpression, new Button[3] { newGameCallToAction_Full, newGameActionButton_Full, newGameIconButton_Full });
		}
	}

	private bool ShowNewGameAD()
	{
		// Returns whether an ad was shown. A native ad opens in the full panel with the mask and
		// dialog state; an interstitial shows directly. Either way the next resume ad is skipped.
		InterstitialAD adToShow = CachableInterstitialAD.newgame.GetADToShow();
		if (adToShow != null)
		{
			ignoreNextResumeAD = true;
			if (adToShow.ADStyle == InterstitialADStyle.Interstial)
			{
				adToShow.Show();
			}
			else
			{
				newGameImpression.SetActive(true);
				MaskFadeIn();
				newGameADPanel_Full.SetActive(true);
				newGameADPanel_Full.SendMessage("ShowAD", adToShow.FBNativeAD);
				SetIsShowingDialog(true);
			}
			return true;
		}
		return false;
	}

	private void LoadBanner()
	{
		ADConfig config = ADControl.PlayBannerADConfig();
		// Loads the banner rotation once; after isBannerADLoaded is set, later calls do nothing.
		if (config != null && !isBannerADLoaded)
		{
			bannerRefreshInterval = Mathf.Max(10, config.display_interval);
			MultiBannerAD multiBannerAD = new MultiBannerAD(config);
			multiBannerAD.Load(base.gameObject);
			this.multiBannerAD = multiBannerAD;
			isBannerADLoaded = true;
		}
	}

	private void LoadBannerAdmob()
	{
		ADConfig config = ADControl.PlayBannerADConfig();
		if (config != null && !isBannerADLoaded)
		{
			BannerAD bannerAD = new BannerAD(config.ads[0]);
			bannerAD.loadedHandler = delegate
			{
				isBannerADLoaded = true;
				isRefreshingBannerAD = false;
				if (bottomBarHidden)
				{
					ShowBannerAdmob();
				}
			};
			bannerAD.failedHandler = delegate
			{
			};
			bannerAD.Load(base.gameObject);
		}
	}

	private void RefreshBannerAdmobIfNeeded()
	{
		// Keeps at most one refresh coroutine pending.
		if (!isRefreshingBannerAD)
		{
			isRefreshingBannerAD = true;
			StartCoroutine(RefreshBannerAdmob());
		}
	}

	private IEnumerator RefreshBannerAdmob()
	{
		// After the interval, the next banner replaces the current one and is shown again if the
		// bar is still hidden.
		yield return new WaitForSeconds(bannerRefreshInterval);
		isRefreshingBannerAD = false;
		if (multiBannerAD != null)
		{
			Debug.Log("Refreshing banner...");
			multiBannerAD.SwitchNext(base.gameObject);
			if (bottomBarHidden)
			{
				ShowBannerAdmob();
			}
		}
	}

	private void HideBannerAdmob()
	{
		if (multiBannerAD != null)
		{
			multiBannerAD.Hide();
		}
	}

	private void ShowBannerAdmob()
	{
		if (isBannerADLoaded && multiBannerAD != null)
		{
			multiBannerAD.Show();
			RefreshBannerAdmobIfNeeded();
			AnalyticsHelper.TrackUserBehavior("game", "ad_show_banner");
		}
	}

	private void ShowResumeAD()
	{
	}

	private void LoadGameWinAD()
	{
		ADConfig config = ADControl.GameWinADConfig();
		if (config != null && config.ads != null)
		{
			CachableInterstitialAD.win.LoadAD(config, base.gameObject);
		}
	}

	private void ShowGameWinAD()
	{
		InterstitialAD adToShow = CachableInterstitialAD.win.GetADToShow();
		if (adToShow != null)
		{
			ignoreNextResumeAD = true;
			// Also skips the new-game ad of the next deal.
			ignoreNextNewGameAD = true;
			if (adToShow.ADStyle == InterstitialADStyle.Interstial)
			{
				adToShow.Show();
			}
		}
	}

	private IEnumerator IgnoreResumeADTimeOut()
	{
		yield return new WaitForSeconds(5f);
		shouldShowResumeAD = false;
	}

	private void ReloadMenuAD()
	{
		// Destroys the old ad's impression object and starts a new load, unless a load is already
		// running.
		if (!isLoadingMenuAD)
		{
			if (menuADImpression != null)
			{
				UnityEngine.Object.DestroyObject(menuADImpression);
				menuADImpression = null;
			}
			LoadMenuAD();
		}
	}

	private void LoadMenuAD()
	{
		string menuKey = ADControl.PlayMenuKey();
		if (menuKey == null || isLoadingMenuAD)
		{
			return;
		}
		Debug.Log("menuAD is loading...");
		// Each load creates its impression object before loading. On success, a previous different
		// ad is disposed and the icon download starts; if the play menu is open, the ad is shown
		// at once with the count reset.
		isLoadingMenuAD = true;
		menuADImpression = UnityEngine.Object.Instantiate(menuADImpressiomPrefab);
		NativeAD nativeAD = new NativeAD(menuKey);
		nativeAD.OnADLoaded = delegate
		{
			isLoadingMenuAD = false;
			if (menuAD != null && menuAD != nativeAD)
			{
				menuAD.Dispose();
			}
			menuAD = nativeAD;
			Debug.Log("menuAD is loaded:" + nativeAD.Title());
			StartCoroutine(nativeAD.LoadIconImage(nativeAD.IconImageURL()));
			if (isShowingDialog && playMenuPanel.activeSelf)
			{
				playMenuPanel.SendMessage("ShowMenuAD", nativeAD);
				menuADShownCount = 0;
			}
		};
		nativeAD.OnADFailedToLoad = delegate
		{
			Debug.Log("menuAD load failed");
			isLoadingMenuAD = false;
		};
		nativeAD.OnADWillLogImpression = delegate
		{
			AnalyticsHelper.ReportPDOnImpression(menuKey, ADViewIDConstants.PlayMenu, 1);
		};
		nativeAD.LoadAD(menuADImpression, menuADActionButton);
	}

	private void LoadFlipCardAD()
	{
		ADConfig config = ADControl.FlipCardADConfig();
		// Loads only when no flip-card ad is held or loading. The loaded ad is kept until
		// ShowFlipCardAD uses it.
		if (config != null && !isLoadingFlipCardAD && flipCardAD == null)
		{
			isLoadingFlipCardAD = true;
			MultiInterstitialAD ad = new MultiInterstitialAD(config);
			ad.OnADLoaded = delegate
			{
				isLoadingFlipCardAD = false;
				flipCardAD = ad;
			};
			ad.OnADFailedToLoad = delegate
			{
				isLoadingFlipCardAD = false;
			};
			ad.LogViewID = 15;
			ad.LoadAD(base.gameObject);
		}
	}

	private void ShowFlipCardAD()
	{
		if (!isLoadingFlipCardAD && flipCardAD != null)
		{
			ignoreNextResumeAD = true;
			// Each loaded ad is shown once and then dropped, so another one must load.
			flipCardAD.ShowAD();
			flipCardAD = null;
		}
	}

	private void LoadQuitAD()
	{
		ADConfig config = ADControl.QuitGameADConfig();
		// A still-valid quit ad is reused. A new one quits the app when it is closed, so showing
		// it takes the place of the direct quit.
		if (config != null && (quitGameAD == null || !quitGameAD.IsValid()) && !isLoadingQuitAD)
		{
			isLoadingQuitAD = true;
			quitGameAD = new MultiInterstitialAD(config.ads, ADLoadType.Concurrency);
			quitGameAD.OnADClosed = delegate
			{
				Application.Quit();
			};
			quitGameAD.OnADLoaded = delegate
			{
				isLoadingQuitAD = false;
			};
			quitGameAD.OnADFailedToLoad = delegate
			{
				isLoadingQuitAD = false;
			};
			quitGameAD.LogViewID = 16;
			quitGameAD.LoadAD(base.gameObject);
		}
	}

	private bool ShowQuitAD()
	{
		if (quitGameAD != null && quitGameAD.IsValid())
		{
			// The reference is dropped after showing; the ad's close handler performs the quit.
			quitGameAD.ShowAD();
			quitGameAD = null;
			return true;
		}
		return false;
	}
}
