/*
 * Drives the whole game from one state machine: Init finds scene objects under "Startup", starts
 * the framework, and only in the Game.Init callback loads configs, registers data models, restores
 * saved archives, adds UI panels and enters the menu state. Update and FixedUpdate forward each
 * tick to the current state and to Game, and Update also runs the frame-rate check that can lower
 * graphics quality. Pay is the single entry for spending currency: it stores the request in
 * fields, then either checks the balance or opens a purchase flow and reports the outcome through
 * the stored callback. The cached playerData, localData, carData and panel references are shared
 * by these paths and are filled during Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Base;

public class App : StateMachine
{
	//쉽게 찾아쓸수 있게 접근할수있는 물체 만들기
	public Transform TfStartup;

	//플레이어 캐릭터 글로벌로 접근
	public Transform DP_Player;

	//플레이어 캐릭터 글로벌로 접근
	public List<Transform> DpPlayers = new List<Transform>();

	public Transform DP_NPC;
	public GridGraph CpGridGraph;
	//이 키우고 있는 캐릭터가 몇번인지 즉 몇번째 색인지
	public int CurrentDpPlayerIndex;
	public List<Transform> DpNPCs = new List<Transform>();

	public Camera CpUICamera;
	public RectTransform TfCanvas;

	public AudioList GlobalAudioList;

	public Stats CpStats;

	public string GameModePrefix = "GameMode";


	private PlayerData playerData;

	private LocalData localData;

	private CarData carData;

	private UIStorePanel storePanel;

	private UICommonPanel commonPanel;

	/// <summary>
	/// The pending Pay request (_currencyType, _currencyCount, _onCompleted) is kept in fields so
	/// the async purchase callbacks can report it; a new Pay call before a callback fires replaces
	/// them.
	/// </summary>
	private int _currencyType;

	private int _currencyCount;

	private Action<bool, int, int> _onCompleted;

	//각 사지 범위 이내이면 값을 조절해주는 변수
	private int LowFPS = 25;
	private float LowFPSCD = 5.0f;
	/// <summary>
	/// Countdown in seconds of sustained low FPS; it starts at 2 but resets to LowFPSCD (5), so the
	/// first drop comes sooner than later ones.
	/// </summary>
	private float LowFPSDeltaTime = 2.0f;

	private int HighFPS = 35;
	private float HighFPSCD = 10.0f;
	private float HighFPSDeltaTime = 10.0f;

	/// <summary>
	/// Static gate checked first in AutoGraphicsQuality; while false the frame-rate check does
	/// nothing.
	/// </summary>
	public static bool StartAutoGraphicsQuality = false;

	/// <summary>
	/// These four static helpers only pass through to Utility, giving callers one place to load,
	/// save and (de)serialize archives.
	/// </summary>
	public static T LoadArchive<T>(string key)
	{
		return Utility.LoadData<T>(key);
	}

	public static void SaveArchive<T>(string key, T instance)
	{
		Utility.SaveData<T>(key, instance);
	}

	public static byte[] Serialize<T>(T instance)
	{
		return Utility.Serialize<T>(instance);
	}

	public static T UnSerialize<T>(byte[] bytes)
	{
		return Utility.UnSerialize<T>(bytes);
	}
	//그래픽 실행 볼륨 체크
	public void AutoGraphicsQuality()
	{
		if (!StartAutoGraphicsQuality)
		{
			return;
		}
		// Runs only while auto mode is on and quality is 1 to 3, so quality never goes below 0.
		// Example at quality 3 with a steady 20 FPS: after about 2 s it drops to 2, after 5 more
		// to 1, after 5 more to 0, then the check stops.
		if (localData.Archive.GraphicsAuto &&CpStats != null && localData.Archive.GraphicsQuality >= 0 && localData.Archive.GraphicsQuality <= 3 && localData.Archive.GraphicsQuality > 0)
		{
			if (CpStats.FPS < LowFPS)
			{
				LowFPSDeltaTime -= Time.deltaTime;
			}
			else
			{
				// Any frame at or above 25 FPS resets the countdown, so only an unbroken stretch
				// of low frames lowers quality.
				LowFPSDeltaTime = LowFPSCD;
			}

			if (LowFPSDeltaTime < 0)
			{
				localData.Archive.GraphicsQuality--;
				// RefreshGraphics applies the decremented quality, and the countdown is reset
				// afterwards so the next drop needs another full 5 s.
				localData.RefreshGraphics(localData.Archive.GraphicsQuality, localData.Archive.GraphicsAuto);
				OnRefreshGraphic();
				Debug.LogFormat("[App:AutoGraphicsQuality] GraphicsQuality Down : {0}", localData.Archive.GraphicsQuality);
				LowFPSDeltaTime = LowFPSCD;
			}
		}
	}

	public void Pay(int currencyType, int currencyCount, Action<bool, int, int> onCompleted)
	{
		_currencyType = currencyType;
		_currencyCount = currencyCount;
		_onCompleted = onCompleted;
		//입금 충전을 한단계 하나씩 충전 하고 코인을 입금후 입금 확인 창언제 기다려주는 것을 끝내주는 
		// 금이 부족시 또 돈을 내는 과정
		//돈이 부족한 사람들 관련
		if (_currencyType == 4)
		{
			if (commonPanel == null)
			{
				commonPanel = (UICommonPanel)Game.UIPanelMgr.GetPanel(UICommonPanel.ID);
			}

			// A waiting dialog covers the screen until the IAP callback hides it at the end of
			// that callback.
			commonPanel.ToggleWaitingDlg(true, LocalizationCfg.GetContent(4003));

			string skuID = (string)StoreCfg.GetCfg(_currencyCount)[4];

			Core.IAPMgr.Purchase(GlobalSetting.IAP_ID, skuID, (int responseCode, string skuID1) =>
			{
				if (responseCode == (int)CommonDefinition.EPURCHASE_RESPONSE.SUCCESS)
				{
				}
				else if (responseCode == (int)CommonDefinition.EPURCHASE_RESPONSE.USER_CANCELED || responseCode == (int)CommonDefinition.EPURCHASE_RESPONSE.RESULT_ERROR)
				{
					commonPanel.ShowMessageBoxDlg1((int ret) =>
					{
					return;
					}, string.Empty, LocalizationCfg.GetContent(4002), LocalizationCfg.GetContent(2001));
				}

				// Success is judged only by the response code; the same callback serves every
				// outcome.
				if (_onCompleted != null)
				{
					_onCompleted((responseCode == (int)CommonDefinition.EPURCHASE_RESPONSE.SUCCESS), _currencyType, _currencyCount);
				}

				commonPanel.ToggleWaitingDlg(false, string.Empty);

			});
		}
		else
		{
			int needCount = 0;
			// CheckCurrency returns whether the player can pay and gives the shortfall in
			// needCount, which sizes the store offer.
			bool ret = playerData.CheckCurrency(currencyType, currencyCount, out needCount);
			if (ret)
			{
				if (_onCompleted != null)
				{
					_onCompleted(true, _currencyType, _currencyCount);
				}
			}
			else
			{
				int storeCount = 0;
				string skuID = StoreCfg.GetSkuIDWithStoreCount(_currencyType, needCount, out storeCount);
				// An empty SKU means no store item covers the shortfall, so the request fails at
				// once without showing a dialog.
				if (skuID == string.Empty)
				{
					if (_onCompleted != null)
					{
						_onCompleted(false, _currencyType, _currencyCount);
					}
					return;
				}
				string content = LocalizationCfg.GetContent(4004);
				if (storePanel == null)
				{
					storePanel = (UIStorePanel)Game.UIPanelMgr.GetPanel(UIStorePanel.ID);
				}

				// storeCount from the lookup is not passed on; the dialog receives the shortfall
				// needCount instead.
				storePanel.ShowPurchaseDlg(content, _currencyType, needCount, skuID, (int result) =>
				{
					if (result == (int)CommonDefinition.EPURCHASE_RESPONSE.SUCCESS)
					{
						// The store panel is closed only on success, leaving it open after cancel
						// or failure.
						Game.UIPanelMgr.HidePanel(UIStorePanel.ID);
					}

					if (_onCompleted != null)
					{
						_onCompleted((result == (int)CommonDefinition.EPURCHASE_RESPONSE.SUCCESS), _currencyType, _currencyCount);
						// Clearing the callback here makes sure this request is reported only once
						// on the store-dialog path.
						_onCompleted = null;
					}

				});
			}
		}
	}
	//게임의 초기화 각각의 모델들을 초기화 시켜주는 과정 그 모델들을 통해서 기능들이 수행된다.
	public void Init()
	{
		TfStartup = GameObject.Find("Startup").transform;

		DP_Player = TfStartup.Find("DP_Player");
		DP_NPC = TfStartup.Find("DP_Area/Root/DP_NPC");

		CpUICamera = TfStartup.Find("GUIRoot/UICamera").GetComponent<Camera>();
		TfCanvas = TfStartup.Find("GUIRoot/Canvas").GetComponent<RectTransform>();


		GlobalAudioList = TfStartup.GetComponent<AudioList>();

		CpStats = TfStartup.GetComponent<Stats>();

		// Framework.Init must come before Game.Init, and all model, config and view setup waits
		// for the Game.Init callback.
		Framework.Init();

		Game.Init(() =>
		{

			// Order matters: InitArchive reads the data registered in InitModel and the CarCfg and
			// NicknameCfg tables loaded in InitCfg, and InitState enters the menu only after
			// panels are added in InitView.
			InitCfg();
			InitModel();
			InitController();
			InitArchive();
			InitView();
			InitState();
			if (playerData == null)
			{
				playerData = (PlayerData)(Framework.Model.GetData(PlayerData.ID));
			}

			if (carData == null)
			{
				carData = (CarData)(Framework.Model.GetData(CarData.ID));
			}

			if (localData == null)
			{
				localData = (LocalData)(Framework.Model.GetData(LocalData.ID));
			}

			// The store panel exists only after InitView, so it is cached here rather than
			// earlier.
			if (storePanel == null)
			{
				storePanel = (UIStorePanel)Game.UIPanelMgr.GetPanel(UIStorePanel.ID);
			}

		});
	}

	/// <summary>
	/// Runs every frame: the current state first, then Game, then the frame-rate check.
	/// </summary>
	public override void Update() //부모 클래스에 있어요
	{
		//캐릭터를 이동 조종 애니매니션 조종해주는 쓰임
		if (CurState != null)
		{
			CurState.Update();
		}
		Game.Update();
		//call 그래픽 볼륨 Auto
		AutoGraphicsQuality();
	}

	public override void FixedUpdate()
	{
		//움직임의 형식에 대해서 순차적으로 1틱당 순차적으로 떨어짐
		if (CurState != null)
		{
			CurState.FixedUpdate();
		}
		Game.FixedUpdate();
	}

	public override void OnDrawGizmos()
	{
		Game.OnDrawGizmos();
	}

	public override void OnGUI()
	{
		Game.OnGUI();
	}

	private void InitCfg()
	{
		//그것들을 다 호출만 하고 필요할때만 가져다씀 여러가지 텍스트들 사용 
		LocalizationCfg.Init();
		NicknameCfg.Init();
		CarCfg.Init();
		DailyRewardCfg.Init();
		VideoRewardCfg.Init();

		IDictionary<int, object> cfg = StoreCfg.GetCfg(GlobalSetting.RemoveAds_StoreID);
		// The remove-ads SKU is copied into GlobalSetting once at start, from column 4 of its
		// store row, the same column Pay reads.
		GlobalSetting.RemoveAds_SkuID = (string)cfg[4];
	}
	//초기에 only 한번만 카테고리(타입) 분류 하게해주는 것
	private void InitModel()
	{
		// Registration happens only once; InitArchive and Init then fetch these instances by ID
		// from Framework.Model.
		Framework.Model.RegisterData(new LocalData());
		Framework.Model.RegisterData(new ProgressData());
		Framework.Model.RegisterData(new PlayerData());
		Framework.Model.RegisterData(new CarData());
	}

	private void InitView()
	{
		Game.UIPanelMgr.AddPanel(new UILoadingPanel());
		Game.UIPanelMgr.AddPanel(new UICommonPanel());
		Game.UIPanelMgr.AddPanel(new UIMainMenuPanel());
		Game.UIPanelMgr.AddPanel(new UIGaragePanel());
		Game.UIPanelMgr.AddPanel(new UIStorePanel());
		Game.UIPanelMgr.AddPanel(new UIOptionsPanel());
		Game.UIPanelMgr.AddPanel(new UIHUDPanel());
		Game.UIPanelMgr.AddPanel(new UIHUDPopupPanel());
		Game.UIPanelMgr.AddPanel(new UIDailyRewardPanel());
		Game.UIPanelMgr.AddPanel(new UIVideoRewardPanel());

	}

	private void InitController()
	{

	}


	private void InitArchive()
	{
		if (playerData == null)
		{
			playerData = (PlayerData)(Framework.Model.GetData(PlayerData.ID));
		}

		if (localData == null)
		{
			localData = (LocalData)(Framework.Model.GetData(LocalData.ID));
		}

		if (carData == null)
		{
			carData = (CarData)(Framework.Model.GetData(CarData.ID));
		}

		localData.Archive = LoadArchive<LocalArchive>(localData.SaveKey);
		// With no saved local archive, the language comes from the system: any Chinese variant
		// maps to Simplified or Traditional, every other language to English.
		if (localData.Archive == null)
		{
			localData.Archive = new LocalArchive();
			switch (Tools.GetSystemLanguage())
			{
				case SystemLanguage.Chinese:
				case SystemLanguage.ChineseSimplified:
					LocalizationCfg.CurrentLanguage = LocalizationCfg.Key.Simplified_Chinese;
					localData.Archive.Language = LocalizationCfg.CurrentLanguage;
					break;
				case SystemLanguage.ChineseTraditional:
					LocalizationCfg.CurrentLanguage = LocalizationCfg.Key.Traditional_Chinese;
					localData.Archive.Language = LocalizationCfg.CurrentLanguage;
					break;
				default:
					LocalizationCfg.CurrentLanguage = LocalizationCfg.Key.English;
					localData.Archive.Language = LocalizationCfg.CurrentLanguage;
					break;
			}
		}
		else
		{
			LocalizationCfg.CurrentLanguage = localData.Archive.Language;
		}
		//init 초기화
		playerData.Archive = LoadArchive<PlayerArchive>(playerData.SaveKey);
		// A new player gets the first car asset from CarCfg; its paint list marks the first colour
		// with 1 and each remaining colour with 0, so four paints give [1,0,0,0].
		if (playerData.Archive == null)
		{
			playerData.Archive = new PlayerArchive();

			var assetIDs = CarCfg.GetAssetIDs();
			var carCfg = CarCfg.GetCfg(assetIDs[0]);

			var carArchive = new CarArchive();
			carArchive.AssetID = assetIDs[0];
			carArchive.PaintColorHads.Add(1);
			var paints = (List<Color>)carCfg[(int)CarCfg.Key.PaintColor];
			for (int i = 1; i < paints.Count; i++)
			{
				carArchive.PaintColorHads.Add(0);
			}
			playerData.RefreshCar(carArchive);

			playerData.Archive.Nickname = NicknameCfg.GetContent(1000);
		}

		if (carData.Archive == null)
		{
			// carData.Archive is filled by looking up the player's current car, so it depends on
			// the player archive set up just above.
			playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out carData.Archive);
		}

		// The default resolution is the screen size capped at 1080x1920 in portrait or 1920x1080
		// otherwise; a 1440x2960 portrait screen becomes 1080x1920.
		if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
		{
			LocalData.Resolution.QualityDefault.Width = Screen.width;
			if (LocalData.Resolution.QualityDefault.Width > 1080) //1080
			{
				LocalData.Resolution.QualityDefault.Width = 1080;
			}
			LocalData.Resolution.QualityDefault.Height = Screen.height;
			if (LocalData.Resolution.QualityDefault.Height > 1920) //1920
			{
				LocalData.Resolution.QualityDefault.Height = 1920;
			}
		}
		else
		{
			LocalData.Resolution.QualityDefault.Width = Screen.width;
			if (LocalData.Resolution.QualityDefault.Width > 1920)
			{
				LocalData.Resolution.QualityDefault.Width = 1920;
			}
			LocalData.Resolution.QualityDefault.Height = Screen.height;
			if (LocalData.Resolution.QualityDefault.Height > 1080)
			{
				LocalData.Resolution.QualityDefault.Height = 1080;
			}
		}
		if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
		{
			LocalData.Resolution.QualityDefault.Ratio = (float)Screen.height / Screen.width;
		}
		else
		{
			LocalData.Resolution.QualityDefault.Ratio = (float)Screen.width / Screen.height;
		}

		// Saved language, graphics and audio settings are applied only after both archives exist.
		localData.RefreshLanguage(localData.Archive.Language);

		localData.RefreshGraphics(localData.Archive.GraphicsQuality, localData.Archive.GraphicsAuto);

		localData.RefreshAudioTotal(localData.Archive.AudioTotalMute, localData.Archive.AudioTotalVolume);
		localData.RefreshAudioSFX(localData.Archive.AudioSFXMute, localData.Archive.AudioSFXVolume);
		localData.RefreshAudioMusic(localData.Archive.AudioMusicMute, localData.Archive.AudioMusicVolume);

		// Banner (320x50 at the bottom) and interstitial requests are turned on only while the
		// player still has ads; rewarded video is requested in every case.
		if (playerData.Archive.HasAds)
		{
			Core.ADSMgr.BannerPos = ADSManager.BannerAdPosition.Down;
			Core.ADSMgr.BannerWidth = 320;
			Core.ADSMgr.BannerHeight = 50;
			Core.ADSMgr.RequestBannerOn = true;
			Core.ADSMgr.RequestInterstitialOn = true;
		}
		else
		{
			Core.ADSMgr.RequestBannerOn = false;
			Core.ADSMgr.RequestInterstitialOn = false;
		}

		Core.ADSMgr.RequestRewardedVideoOn = true;

		Core.ADSMgr.StartRequest();
	}

	private void InitState()
	{
		RegisterState(new MenuState());
		RegisterState(new PlayState());

		// The menu is the starting state; PlayState is registered but entered only by a later
		// ChangeState.
		ChangeState(MenuState.ID);
	}
}
