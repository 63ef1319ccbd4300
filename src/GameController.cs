/*
 * Runs one race in the game scene. Awake picks a day or night location, applies its lighting, and
 * ties UI panel fades and Time.timeScale to isGameRuning. Start then waits for the location scene
 * to load and for every item spawner to finish. It takes the player's vehicle from the spawned
 * objects, wires the score, drift and timer displays, and starts a one-second countdown; reaching
 * zero calls WinGame. Win and lose add a reward to money and open a popup, and leaving the scene
 * saves, unhooks the static events and fades out first. Without initialised SaverGameData,
 * saver-dependent steps fall back to inspector values or are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using OneLine;
using UniRx;
using UniRx.Async;
using Unity.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

//Contains gameplay's logic. Respond for completing and loseng level. Settins values of variables in this class can be useful for debugging.
public class GameController : Singleton<GameController>
{
    private LocalGameData localGameData;
    /// <summary>
    /// Stays null when SaverGameData is not initialised; the methods below check it before using
    /// it.
    /// </summary>
    private SaverGameData saverGameData;

    private CanvasUI canvasUI;
    /// <summary>
    /// Seconds used both for fading in at Init and fading out in LoadScene.
    /// </summary>
    private float fadeDuration = 0.5f;

    [Separator("Panels")]
    [SerializeField] private GameObject popupPause;
    [SerializeField] private GameObject popupRateUs;

    [SerializeField] private GameObject popupWin;
    [SerializeField] private GameObject popupLose;

    [Space(5)]
    [SerializeField] private List<CanvasGroup> panels;

    /// <summary>
    /// Rebuilt by OnValidate from this object's active direct children that have an ItemSpawner.
    /// </summary>
    [SerializeField] private List<ItemSpawner> itemSpawners;

    /// <summary>
    /// True means playing: Awake subscriptions set Time.timeScale to 1 and show the panels; false
    /// freezes time and hides them.
    /// </summary>
    public BoolReactiveProperty isGameRuning = new BoolReactiveProperty(false);

    [Space(10)]
    [Separator("Gamplay Setings")]
    [SerializeField] private IntReactiveProperty money = new IntReactiveProperty(0);
    /// <summary>
    /// Set to the player's score by WinGame and to localGameData.reward by LoseGame.
    /// </summary>
    [NonSerialized] public int rewardInMatch = 0;

    //Location settings: skybox, ambientSkyColor and fogColor.
    [Separator("Settings Location: skybox | ambientSkyColor | fogColor")]
    [SerializeField]
    [OneLine]
    [HideLabel]
    private List<SettingsTypeLocation> settingsTypeLocation;

    //Time for race.
    [Space(10)]
    [SerializeField] private int timeRace = 90;

    private enum TypeLocation
    {
        Day, Night,
        /// <summary>
        /// Only an upper bound for Random.Range in Awake, which then yields Day (0) or Night (1).
        /// </summary>
        Count
    }
    //Type of location for setings light mode etc.
    [Space(10)]
    [SerializeField] private TypeLocation typeLocation = TypeLocation.Day;

    [Serializable]
    private struct SettingsTypeLocation
    {
        public TypeLocation typeLocation;
        public Material skybox;
        public Color ambientSkyColor;
        public Color fogColor;
    }

    [SerializeField] private DriftCam cam;
    [SerializeField] private VehicleController player;

    protected override void Awake()
    {
        SaverGameData.sceneState = SaverGameData.SceneState.Game;
        
        Application.targetFrameRate = 300;

        localGameData = LocalGameData.Instance;

        canvasUI = CanvasUI.Instance;

        base.Awake();
        if (SaverGameData.IsInited)
        {
            saverGameData = SaverGameData.Instance;
            money = saverGameData.gameData.money;
        }

        // Activates the first root object carrying LocationType and deactivates all of its direct
        // children.
        var _location = SceneManager.GetActiveScene().GetRootGameObjects().ToList().OfComponent<LocationType>().FirstOrDefault();
        if (_location)
        {
            _location.gameObject.SetActive(true);
            _location.gameObject.Children().ForEach(x => x.SetActive(false));
        }

        // A zero-length fade hides the panels at once; SetUpdate(true) runs tweens on unscaled
        // time, so they still play while timeScale is 0.
        panels.ForEach(x => x.DOFade(0, 0).SetUpdate(true));
        // Each change calls ChangeVisiblePanels once per panel in the list; each call kills the
        // running tweens first, so only the last call's fades remain.
        isGameRuning.Subscribe(x => panels.ForEach(panel =>
        {
            ChangeVisiblePanels(x);
        })).AddTo(this);
        
        
        // Static events; LoadScene removes both handlers before the scene is left.
        LocationType.OnWinLevel += CheatWinLevel;
        BtnRateApp.OnCallRateAppPopup += OpenRateAppPopup;

        isGameRuning.Subscribe(x => { Time.timeScale = x ? 1f : 0f; }).AddTo(this);

        // With saved data the location is random; otherwise the inspector value is kept.
        typeLocation = SaverGameData.IsInited
            ? (TypeLocation)UnityEngine.Random.Range(0, (int)TypeLocation.Count)
            : typeLocation;
        // If no entry matches, FirstOrDefault gives a default struct: no skybox and all-zero
        // colours.
        var settings = settingsTypeLocation.Where(x => x.typeLocation == typeLocation).FirstOrDefault();
        SetRenderSettings(settings);

        isGameRuning.Value = false;
    }

    [EasyButtons.Button]
    void DebugSwichDayNight()
    {
        typeLocation = typeLocation == TypeLocation.Day ? TypeLocation.Night : TypeLocation.Day;
        var settings = settingsTypeLocation.Where(x => x.typeLocation == typeLocation).FirstOrDefault();
        SetRenderSettings(settings);
    }

    private void SetRenderSettings(SettingsTypeLocation settings)
    {
        RenderSettings.skybox = settings.skybox;
        RenderSettings.ambientSkyColor = settings.ambientSkyColor;
        RenderSettings.fogColor = settings.fogColor;
    }

    public void ChangeVisiblePanels(bool isShow)
    {
        panels.ForEach(panel =>
        {
            panel.DOKill();
            // Raycasts are blocked off during every fade and re-enabled only once a panel has
            // fully shown, so hidden panels never catch input.
            panel.DOFade(isShow ? 1f : 0f, 0.5f).SetUpdate(true).OnStart(()=> panel.blocksRaycasts = false).OnComplete(()=> panel.blocksRaycasts = isShow);
        });
    }

    //Methos for giving money to player.
    internal void AddMoney(int value)
    {
        money.Value += value;
        SoundMng.Instance.PlaySound(SoundMng.SoundType.Buy, 0.5f);
    }

    //Start initializing level and creating player's vehicle.
    async void Start()
    {
        // Init must wait until the location scene is present.
        await LoadLocation();

        Init();
    }

    async UniTask LoadLocation()
    {
        LoadingIndicatorBar loadingBar = null;
        if (SaverGameData.IsInited)
        {
            // The bar is parented under the saver object and shows the scene load's progress.
            loadingBar = Instantiate(localGameData.loadingBar.gameObject, saverGameData.transform).GetComponent<LoadingIndicatorBar>();
            loadingBar.Title = "CREATING WORLD";

            var locationScene =
                typeLocation == TypeLocation.Day
                    ? LocalGameData.ScenesType.Location00
                    : LocalGameData.ScenesType.Location01;
            // Day loads Location00 and Night loads Location01, additively, so this scene stays
            // loaded.
            await SceneManager.LoadSceneAsync(localGameData.GetSceneNameOf(locationScene), LoadSceneMode.Additive)
                .ConfigureAwait(new Progress<float>(x => { loadingBar.Set(x); }));
        }
        // The loading bar is destroyed one frame later; Where skips this when no bar was made.
        Observable.NextFrame(FrameCountType.Update)
            .Where(a => loadingBar).Subscribe(a => { Destroy(loadingBar.gameObject); });
    }

    async void Init()
    {
        //Waiting spawning items on local.
        await SetupItems();

        // With a saver, the game starts after the fade-in; otherwise it starts immediately.
        if (saverGameData)
            saverGameData.Fader(false, fadeDuration, () =>
            {
                SoundMng.Instance.PlayMusic(SoundMng.MusicType.Game);
                StartGame();
            });
        else StartGame();
    }

    async UniTask SetupItems()
    {
        var completer = new List<IObservable<Unit>>();
        itemSpawners.ForEach(x => { completer.Add(x.StartSpawn()); });
        // Waits until as many values as there are spawners have arrived across all spawner
        // streams; with three spawners emitting once each, it resumes after the third value.
        await completer.ToObservable().SelectMany(x => x).Buffer(completer.Count).Take(1).ToUniTask();

        // At least one spawned object must carry VehicleController; the first one found becomes
        // the player.
        var _racers = itemSpawners.SelectMany(x => x.outSpawner);
        player = _racers.Where(x => x.GetComponent<VehicleController>())
            .Select(x => x.GetComponent<VehicleController>()).FirstOrDefault();

        if (saverGameData)
        {
            // The stats come from the saved vehicle at index currentVehicle.
            var vehicle = saverGameData.gameData.vehicles[saverGameData.gameData.currentVehicle.Value];
            player.Init(cam, vehicle.speed, vehicle.handling, vehicle.acceleration, vehicle.braking);
        }
        else
        {
            player.Init(cam);
        }

        player.collectedPointsDrift.Subscribe(x => canvasUI.collectCounter.Set(x)).AddTo(this);
        // StartWith(0, 0) plus Pairwise yields (previous, current) pairs for the counter's
        // animation; if score starts at 5, the pairs are (0,0), then (0,5).
        player.score.StartWith(0, 0).Pairwise().Subscribe(x => { canvasUI.scoreCounter.AnimateSet(x); }).AddTo(this);

        // The delay runs on unscaled time (true), so it fires even while the game is still paused.
        DOVirtual.DelayedCall(0.25f, () => { player.Rcc._wheelTypeChoise = RCC_CarControllerV3.WheelType.FWD; }, true);

        //Player leverages, zoomables etc. Local saving.
        if (saverGameData && RCC_Settings.Instance.controllerType == RCC_Settings.ControllerType.Mobile)
            saverGameData.gameData.ObserveEveryValueChanged(x => x.mobileControlType).Subscribe(x =>
            {
                switch (x)
                {
                    case LocalGameData.MobileControlType.Touch:
                        RCC_Settings.Instance.useAccelerometerForSteering = false;
                        RCC_Settings.Instance.useSteeringWheelForSteering = false;
                        break;
                    case LocalGameData.MobileControlType.Tilt:
                        RCC_Settings.Instance.useAccelerometerForSteering = true;
                        RCC_Settings.Instance.useSteeringWheelForSteering = false;
                        break;
                    case LocalGameData.MobileControlType.Wheel:
                        RCC_Settings.Instance.useAccelerometerForSteering = false;
                        RCC_Settings.Instance.useSteeringWheelForSteering = true;
                        break;
                }
            }).AddTo(this);

        SetupWinLoseAction();
    }

    private void SetupWinLoseAction()
    {
        var warningSeconds = 10;
        // Polls timeRace every frame; Publish().RefCount() shares that one poll between all
        // subscribers below.
        var timeLeft = this.ObserveEveryValueChanged(x => x.timeRace).Publish().RefCount();
        var warningOn = timeLeft.Where(x => x <= warningSeconds).Select(_ => true);
        var warningOff = timeLeft.Where(x => x > warningSeconds).Select(_ => false);

        // Emits only when crossing the threshold: going from 11 to 10 switches blinking on, and
        // any rise above 10 switches it off.
        var isWarningTime = warningOn.Merge(warningOff)
            .DistinctUntilChanged();

        isWarningTime.Subscribe(x =>
        {
            canvasUI.timeCounter.ColorBlink = x;
        }).AddTo(this);

        timeLeft.Subscribe(x => canvasUI.timeCounter.SetAsTime(x)).AddTo(this);

        // Running out of time ends the race as a win, once only.
        timeLeft.Where(x => x == 0).Take(1).Subscribe(x =>
        {
            WinGame();
        }).AddTo(this);

        // Set after the subscriptions; the per-frame poll reports the new value.
        timeRace = SaverGameData.IsInited ? localGameData.timeForRace : timeRace;
        // Ticks every second after a one-second wait, stops once timeRace reaches 0, and skips
        // ticks while the game is paused.
        Observable.Timer(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1))
            .TakeWhile(_ => timeRace > 0).Where(_ => isGameRuning.Value).Subscribe(_ => { timeRace--; }).AddTo(this);

    }

    public void StartGame()
    {
        isGameRuning.Value = true;

        player.Rcc.StartEngine();
        player.HeadLightsOn = typeLocation == TypeLocation.Night;
    }

    //Save variables.
    public void SaveGameState()
    {
        // Does nothing without a saver.
        saverGameData?.SaveData();
    }

    internal  void WinGame()
    {
        // The reward and popup follow five unscaled seconds later, using the score at that moment.
        player.Stop();
        DOVirtual.DelayedCall(5, () =>
        {
            SoundMng.Instance.PlaySound(SoundMng.SoundType.Win, 1f);
            rewardInMatch = player.score.Value;
            money.Value += rewardInMatch;
            OpenPopup(popupWin);
        }, true);
    }

    internal void LoseGame()
    {
        rewardInMatch = localGameData.reward;
        money.Value += rewardInMatch;
        OpenPopup(popupLose);
    }

    public void OpenPopupPause()
    {
        SoundMng.Instance.PlayBtnClick();
        OpenPopup(popupPause);
    }
    
    void OpenRateAppPopup(string _url, string _email = "")
    {
        RateUsPopup.SetParams(_url, _email);
        OpenPopup(popupRateUs);
    }
    
    public GameObject OpenPopup(GameObject go)
    {
        var tmpGO = Instantiate(go);
        tmpGO.SetActive(true);
        // Parented to the saver object if present, else to the canvas; false keeps the prefab's
        // local layout.
        tmpGO.transform.SetParent(saverGameData ? saverGameData.transform : canvasUI.transform, false);
        // The popup prefab must have a component implementing IAbstractPopup.
        tmpGO.GetComponent<IAbstractPopup>().Open();

        return tmpGO;
    }

    public void LoadMenu(bool goInShop = false)
    {
        // Scene changes need the saver; without it these methods do nothing.
        if (!saverGameData) return;
        saverGameData.goInShop = goInShop;
        LoadScene(localGameData.GetSceneNameOf(LocalGameData.ScenesType.Menu));
    }

    public void LoadNext()
    {
        if (!saverGameData) return;
        // Next and Restart both reload the game scene and differ only in this isReplay flag.
        saverGameData.isReplay = false;
        LoadScene(localGameData.GetSceneNameOf(LocalGameData.ScenesType.Game));
    }

    public void LoadRestart()
    {
        if (!saverGameData) return;
        saverGameData.isReplay = true;
        LoadScene(localGameData.GetSceneNameOf(LocalGameData.ScenesType.Game));
    }

    //Loading current or new scene with fade.
    void LoadScene(string nameScene)
    {
        SaveGameState();
        // Detaches from the static events so this controller is not called after its scene is
        // gone.
        LocationType.OnWinLevel -= CheatWinLevel;
        BtnRateApp.OnCallRateAppPopup -= OpenRateAppPopup;
        saverGameData.Fader(true, fadeDuration, () =>
        {
            SoundMng.Instance.Kill();
            // Restores time before the single-mode load, since a pause may have left timeScale at
            // 0.
            Time.timeScale = 1f;
            SceneManager.LoadSceneAsync(nameScene);
        });
    }

    /// <summary>
    /// Handler for LocationType.OnWinLevel.
    /// </summary>
    void CheatWinLevel()
    {
        WinGame();
    }

    void OnValidate()
    {
        // Inactive children are left out of the spawner list.
        itemSpawners = gameObject.Children().OfComponent<ItemSpawner>().Where(x => x.gameObject.activeSelf).ToList();

        if (!cam)
        {
            // The camera is searched for only when none is assigned.
            cam = SceneManager.GetActiveScene().GetRootGameObjects().ToList().OfComponent<DriftCam>().FirstOrDefault();
        }
    }
}
