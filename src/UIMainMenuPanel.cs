/*
 * Main menu screen: OnAdd finds the child widgets and wires the buttons. OnShow then caches the
 * data models, game states and sibling panels it needs, fills texts from localization and the
 * player archive, loads the current car model and sets the menu camera. It observes LocalData and
 * PlayerData but ignores notifications while hidden. Buttons open the store, options, garage and
 * reward panels, or start play; the ad start first plays a rewarded video and grants AttachCount
 * 15. OnAdd must run before OnShow, and OnShow before anything that uses the cached states or
 * panels.
 */
using UnityEngine.UI;
using Base;
using static Base.Framework;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMainMenuPanel : UIPanel
{
    /// <summary>
    /// Panel identifier handed to the base constructor together with the panel name.
    /// </summary>
    public static int ID = 652268048;

    /// <summary>
    /// Assigned in OnAdd from the same GetComponent&lt;SpriteList&gt;() call as SpriteList_Item, so
    /// both fields hold the same component.
    /// </summary>
    public SpriteList SpriteList_Currency;
    //货币
    private UICurrencyWidget _cwCopper = new UICurrencyWidget();
    private UICurrencyWidget _cwSilver = new UICurrencyWidget();
    private UICurrencyWidget _cwGold = new UICurrencyWidget();
    public ColorList ColorList_GameOver;

    public SpriteList SpriteList_Item;

    public Text _txTitle;//标题
    public Text _txTopScore;
    public Text _txTopScoreValue;
    private Text _txPlayerLv;
    private Text _txPlayerExpValue;
    private Image _imPlayerExpValue;
    private InputField _ifNickname;

    private GameObject _objBottom;
    private Text _txLocOptions;
    private Text _txLocGarage;
    private Text _txLocStore;
    private Text _txLocBtStart;
    private GameObject _objBtDailyRewardMsg;
    private GameObject _objBtVideoRewardMsg;
    private GameObject _objBtNoADS;
    private GameObject _objBtStartADS;

    /// <summary>
    /// These references are null until the first OnShow fills them, so ToggleBottom, RefreshMsg and
    /// the button handlers depend on the panel having been shown once.
    /// </summary>
    private MenuState menuState;
    private PlayState playState;
    private UIStorePanel storePanel;
    private PlayerData playerData;
    private CarData carData;
    private UIDailyRewardPanel dailyRewardPanel;
    private UIVideoRewardPanel videoRewardPanel;

    public UIMainMenuPanel()
        : base(ID, "UIMainMenuPanel")
    {

    }

    //切换底部面板
    public void ToggleBottom(bool show)
    {
        // SetActive is called only when the active state would actually change.
        if (_objBottom.activeSelf != show)
        {
            _objBottom.SetActive(show);
        }
        // Showing the bottom bar also puts the menu state back to MainMenu; hiding it leaves the
        // status as it was.
        if (show)
        {
            menuState.CurrentStatus = MenuState.Status.MainMenu;
        }
    }

    public void RefreshMsg()
    {
        // The badges on the reward buttons follow whether a daily sign-on or a video reward is
        // available right now.
        _objBtDailyRewardMsg.SetActive(dailyRewardPanel.CanSignOn());
        _objBtVideoRewardMsg.SetActive(videoRewardPanel.CanGet());
    }

    /// <summary>
    /// Data IDs this panel subscribes to; OnNotified dispatches on exactly these two.
    /// </summary>
    public override List<int> ObserveDataIDs()
    {
        var ids = new List<int>();
        ids.Add(LocalData.ID);
        ids.Add(PlayerData.ID);

        return ids;
    }

    public override void OnNotified(int dataID)
    {
        // Updates that arrive while hidden are dropped, which is harmless because OnShow refreshes
        // language and player data itself.
        if (!IsShowing)
        {
            return;
        }

        if (dataID == LocalData.ID)
        {
            var localData = (LocalData)Model.GetData(LocalData.ID);
            // Only language and audio option changes are handled; other option subtypes are
            // ignored.
            switch (localData.NotifyOptionsSubType)
            {
                case LocalData.OptionsSubType.Language:
                    RefreshLanguage();
                    break;
                case LocalData.OptionsSubType.AudioTotal:
                case LocalData.OptionsSubType.AudioSFX:
                    RefreshAudio();
                    break;
            }
        }
        else if (dataID == PlayerData.ID)
        {
            RefreshPlayerData();
        }
    }

    private void RefreshLanguage()
    {
        _txTitle.text = LocalizationCfg.GetContent(1000);
        _txTopScore.text = LocalizationCfg.GetContent(2011);

        _txLocOptions.text = LocalizationCfg.GetContent(5000);
        _txLocGarage.text = LocalizationCfg.GetContent(3000);
        _txLocStore.text = LocalizationCfg.GetContent(4000);
        _txLocBtStart.text = LocalizationCfg.GetContent(2004);
    }

    private void RefreshAudio()
    {
    }

    protected override void OnAdd()
    {
        // GetComponent returns the first SpriteList on the panel root, so the currency and item
        // sprite lists are the same object.
        SpriteList_Currency = PanelObj.GetComponent<SpriteList>();
        ColorList_GameOver = PanelObj.GetComponent<ColorList>();
        SpriteList_Item = PanelObj.GetComponent<SpriteList>();

        _txTitle = PanelObj.Find("Top/Title/Text").GetComponent<Text>();
        _txTopScore = PanelObj.Find("Top/TopScore/Text").GetComponent<Text>();
        _txTopScoreValue = PanelObj.Find("Top/TopScore/Text-Value").GetComponent<Text>();
        _txPlayerLv = PanelObj.Find("Top/BT_Player/Level/TX_Value").GetComponent<Text>();
        _imPlayerExpValue = PanelObj.Find("Top/BT_Player/Exp/IM_Value").GetComponent<Image>();
        _txPlayerExpValue = PanelObj.Find("Top/BT_Player/Exp/TX_Value").GetComponent<Text>();
        _ifNickname = PanelObj.Find("Top/Nickname/InputField").GetComponent<InputField>();
        // The nickname is committed and saved only when editing ends, not on every keystroke.
        _ifNickname.onEndEdit.AddListener(OnPlayerNicknameEndEdit);
        _cwCopper.Init(PanelObj.Find("Top/Currency/Copper"));
        _cwSilver.Init(PanelObj.Find("Top/Currency/Silver"));
        _cwGold.Init(PanelObj.Find("Top/Currency/Gold"));

        _objBottom = PanelObj.Find("Bottom").gameObject;
        _txLocOptions = PanelObj.Find("Bottom/Menu/BT_Options/Text").GetComponent<Text>();
        _txLocGarage = PanelObj.Find("Bottom/Menu/BT_Garage/Text").GetComponent<Text>();
        _txLocStore = PanelObj.Find("Bottom/Menu/BT_Store/Text").GetComponent<Text>();
        _txLocBtStart = PanelObj.Find("Bottom/BT_Start/Text").GetComponent<Text>();

        _objBtDailyRewardMsg = PanelObj.Find("Bottom/Button-DailyReward/Msg").gameObject;
        _objBtVideoRewardMsg = PanelObj.Find("Bottom/Button-VideoReward/Msg").gameObject;
        _objBtNoADS = PanelObj.Find("Bottom/Button-NoADS").gameObject;
        _objBtStartADS = PanelObj.Find("Bottom/BT_StartADS").gameObject;

        PanelObj.Find("Top/BT_Player").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtPlayer);
        PanelObj.Find("Top/Currency/Copper").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtAddCopper);
        PanelObj.Find("Top/Currency/Silver").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtAddSilver);
        PanelObj.Find("Top/Currency/Gold").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtAddGold);

        PanelObj.Find("Bottom/BT_Start").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtStart);
        PanelObj.Find("Bottom/BT_StartADS").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtStartADS);
        PanelObj.Find("Bottom/Menu/BT_Options").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtOptions);
        PanelObj.Find("Bottom/Menu/BT_Garage").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtGarage);
        // The Store button reuses the copper handler, so it opens the store on the copper tab.
        PanelObj.Find("Bottom/Menu/BT_Store").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtAddCopper);
        PanelObj.Find("Bottom/Button-DailyReward").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtDailyReward);
        PanelObj.Find("Bottom/Button-VideoReward").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtVideoReward);
        PanelObj.Find("Bottom/Button-NoADS").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtNoADS);
    }

    private void RefreshBtADS()
    {
        // The remove-ads button appears only when the purchase service is initialized and the
        // archive still has ads enabled.
        if (Core.IAPMgr.IsInitialized(GlobalSetting.IAP_ID))
        {
            _objBtNoADS.SetActive(playerData.Archive.HasAds);
        }
        else
        {
            _objBtNoADS.SetActive(false);
        }

        // The ad start button is shown when either rewarded video unit is ready, matching the
        // fallback order in UIMainMenuPanel_OnBtStartADS.
        if (Core.ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo_ID)
        || Core.ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo1_ID))
        {
            _objBtStartADS.SetActive(true);
        }
        else
        {
            _objBtStartADS.SetActive(false);
        }
    }

    protected override void OnShow()
    {
        #region 获取子系统
        // Each dependency is looked up once, on the first show, and reused afterwards.
        if (playerData == null)
        {
            playerData = (PlayerData)Model.GetData(PlayerData.ID);
        }

        if (carData == null)
        {
            carData = (CarData)Model.GetData(CarData.ID);
        }

        if (menuState == null)
        {
            menuState = (MenuState)Game.App.GetState(MenuState.ID);
        }

        if (playState == null)
        {
            playState = (PlayState)Game.App.GetState(PlayState.ID);
        }

        if (storePanel == null)
        {
            storePanel = (UIStorePanel)Game.UIPanelMgr.GetPanel(UIStorePanel.ID);
        }

        if (dailyRewardPanel == null)
        {
            dailyRewardPanel = (UIDailyRewardPanel)Game.UIPanelMgr.GetPanel(UIDailyRewardPanel.ID);
        }

        if (videoRewardPanel == null)
        {
            videoRewardPanel = (UIVideoRewardPanel)Game.UIPanelMgr.GetPanel(UIVideoRewardPanel.ID);
        }
        #endregion

        RefreshLanguage();
        RefreshPlayerData();

        #region 切换车辆模型
        CarArchive carArchive = null;
        // The archive for the selected car is taken from the player data and passed to the car
        // data before the model is switched.
        playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out carArchive);
        carData.RefreshCar(carArchive);

        // After the model switch, if the selected paint is not owned (flag 0), the first owned
        // paint from index 1 up is selected. For example, with flags [1,0,1] and index 1, the loop
        // skips i=1 and picks i=2. If no later paint is owned, the index stays unchanged.
        menuState.SwitchCarModel(carData.Archive, () =>
        {
            if (carData.Archive.PaintColorHads[carData.Archive.PaintColorIndex] == 0)
            {
                for (int i = 1; i < carData.Archive.PaintColorHads.Count; ++i)
                {
                    if (carData.Archive.PaintColorHads[i] == 1)
                    {
                        carData.Archive.PaintColorIndex = i;

                        break;
                    }
                }
            }
        });
        #endregion

        // Routed through the notification handler, which refreshes the player data only while
        // IsShowing is true.
        OnNotified(PlayerData.ID);

        // Restores the bottom bar and the MainMenu status, then sets the target pivot and camera
        // values for the menu view.
        ToggleBottom(true);
        menuState.PlayerCamera.Cp.DesiredPivotPositionY = 2f;
        menuState.PlayerCamera.Cp.DesiredPivotRotationY = 315f;
        menuState.PlayerCamera.Cp.DesiredCameraPositionZ = -3f;
        menuState.PlayerCamera.Cp.DesiredCameraRotationX = 25f;

        RefreshMsg();
        RefreshBtADS();

        // Resets the bonus so a plain start carries none; only a completed rewarded video sets it
        // to 15 before starting.
        playState.AttachCount = 0;

        // The banner plays only for players who have not removed ads, and only when a banner is
        // loaded.
        if (playerData.Archive.HasAds && Core.ADSMgr.IsBannerAdReady(GlobalSetting.ADS_Banner_ID))
        {
            Core.ADSMgr.PlayBannerAd(GlobalSetting.ADS_Banner_ID);
        }
    }

    public override void Update()
    {
        // Update runs every frame, so the check holds during the whole second in which the floored
        // time is a multiple of 20. For example, every frame from 40.0 to 40.99 seconds refreshes,
        // and none from 41.0 to 59.99 does.
        var t = Mathf.FloorToInt(Time.realtimeSinceStartup);

        if (t % 20 == 0)
        {
            RefreshMsg();
            RefreshBtADS();
        }
    }

    private void RefreshPlayerData()
    {
        _txTopScoreValue.text = playerData.Archive.TopScore.ToString();
        _txPlayerLv.text = playerData.Archive.Lv.ToString();
        _txPlayerExpValue.text = playerData.Archive.Exp.ToString();
        _imPlayerExpValue.fillAmount = 0.3f;
        _ifNickname.text = playerData.Archive.Nickname;

        
        // The currency enum is cast to int as the type index the widget expects.
        _cwCopper.Refresh((int)CurrencyType.Copper, playerData.Archive.CurrencyCopper);
        _cwSilver.Refresh((int)CurrencyType.Silver, playerData.Archive.CurrencySilver);
        _cwGold.Refresh((int)CurrencyType.Gold, playerData.Archive.CurrencyGold);

        // Player data changes can change HasAds, so the ad buttons are re-evaluated along with the
        // rest.
        RefreshBtADS();
    }
    #region 按钮
    private void UIMainMenuPanel_OnBtPlayer()
    {

    }

    private void UIMainMenuPanel_OnBtAddCopper()
    {
        // If the store is already open, it is hidden first; then its type and currency tab are set
        // and it is shown again.
        if (storePanel.IsShowing)
        {
            Game.UIPanelMgr.HidePanel(UIStorePanel.ID);
        }
        storePanel.CurType = UIStorePanel.Type.StorePanel;
        storePanel.CurStoreType = (int)StoreUI.StoreType.Copper;
        Game.UIPanelMgr.ShowPanel(UIStorePanel.ID);
    }

    private void UIMainMenuPanel_OnBtAddSilver()
    {
        if (storePanel.IsShowing)
        {
            Game.UIPanelMgr.HidePanel(UIStorePanel.ID);
        }
        storePanel.CurType = UIStorePanel.Type.StorePanel;
        storePanel.CurStoreType = (int)StoreUI.StoreType.Silver;
        Game.UIPanelMgr.ShowPanel(UIStorePanel.ID);
    }

    private void UIMainMenuPanel_OnBtAddGold()
    {
        if (storePanel.IsShowing)
        {
            Game.UIPanelMgr.HidePanel(UIStorePanel.ID);
        }
        storePanel.CurType = UIStorePanel.Type.StorePanel;
        storePanel.CurStoreType = (int)StoreUI.StoreType.Gold;
        Game.UIPanelMgr.ShowPanel(UIStorePanel.ID);
    }

    private void UIMainMenuPanel_OnBtOptions()
    {
        Game.UIPanelMgr.ShowPanel(UIOptionsPanel.ID);
    }

    private void UIMainMenuPanel_OnBtGarage()
    {
        Game.UIPanelMgr.ShowPanel(UIGaragePanel.ID);
    }

    private void UIMainMenuPanel_OnBtNoADS()
    {
        // The waiting dialog stays up until the purchase callback runs.
        var commonPanel = (UICommonPanel)Game.UIPanelMgr.GetPanel(UICommonPanel.ID);
        commonPanel.ToggleWaitingDlg(true, LocalizationCfg.GetContent(4003));

        string currentSku = GlobalSetting.RemoveAds_SkuID;
        //1显示购买
        Core.IAPMgr.Purchase(GlobalSetting.IAP_ID, currentSku, (int responseCode, string skuID) =>
        {
            // Response 0 turns ads off in the player data. Codes 1 and 4 show a message box. Any
            // other code only closes the waiting dialog.
            if (responseCode == 0)
            {
                if (currentSku == GlobalSetting.RemoveAds_SkuID)
                {
                    playerData.ToggleADS(false);
                }
            }
            else if (responseCode == 1 || responseCode == 4)
            {
                commonPanel.ShowMessageBoxDlg1((ret) =>
                {
                }, string.Empty, LocalizationCfg.GetContent(4002), LocalizationCfg.GetContent(2001));
            }
            // Runs for every response code, so the waiting dialog is always closed when the
            // callback fires.
            commonPanel.ToggleWaitingDlg(false, string.Empty);
        });
    }

    private void UIMainMenuPanel_OnBtDailyReward()
    {
        Game.UIPanelMgr.ShowPanel(UIDailyRewardPanel.ID);
    }

    private void UIMainMenuPanel_OnBtVideoReward()
    {
        Game.UIPanelMgr.ShowPanel(UIVideoRewardPanel.ID);
    }

    private void UIMainMenuPanel_OnBtStart()
    {
        // All panels are hidden and the loading panel is shown before the switch to the play
        // state.
        Game.UIPanelMgr.HideAllPanel();
        Game.UIPanelMgr.ShowPanel(UILoadingPanel.ID);
        Game.App.ChangeState(PlayState.ID);
    }

    private void UIMainMenuPanel_OnBtStartADS()
    {
        // The first rewarded video unit is preferred and the second is the fallback. If neither is
        // ready, the click does nothing.
        if (Core.ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo_ID))
        {
            Core.ADSMgr.PlayRewardedVideoAd(GlobalSetting.ADS_RewardedVideo_ID, (int result) =>
            {
                // Only result 0 grants the bonus and starts the game. Any other result leaves the
                // player on the menu with AttachCount unchanged.
                if (result == 0)
                {
                    playState.AttachCount = 15;
                    UIMainMenuPanel_OnBtStart();
                }
            });
        }
        else if (Core.ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo1_ID))
        {
            Core.ADSMgr.PlayRewardedVideoAd(GlobalSetting.ADS_RewardedVideo1_ID, (int result) =>
            {
                if (result == 0)
                {
                    playState.AttachCount = 15;
                    UIMainMenuPanel_OnBtStart();
                }
            });
        }
    }
    #endregion

    private void OnPlayerNicknameEndEdit(string str)
    {
        // The archive is written to storage immediately under the player data's save key.
        playerData.Archive.Nickname = str;
        App.SaveArchive(playerData.SaveKey, playerData.Archive);
    }
}
