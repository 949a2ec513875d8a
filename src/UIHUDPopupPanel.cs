/*
 * Runs the end-of-match settlement dialog: it hides the HUD, runs the game rule's settlement,
 * lists up to ten ranked players with their rewards, marks a new top score and offers two
 * rewarded-video buttons. The user's payout is always RewardCount × _totalRewardRatio +
 * _extraReward. The double button sets the ratio to 2 and the extra button sets the bonus, and
 * both redraw the user's row with that formula. Leaving through either back button credits that
 * amount, saves a higher top score, may play an interstitial and switches to the menu state.
 * OnShow must run before ShowSettlementDlg because it fetches the player data, play state and
 * sibling panels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using Base;

public class UIHUDPopupPanel : UIPanel
{
    public static int ID = 704904430;
    /// <summary>
    /// Row of the local user in the dialog; set during ShowSettlementDlg and used by the ad
    /// callbacks and the payout.
    /// </summary>
    private int UserIndex = 0;
    /// <summary>
    /// Flat bonus added to the user's reward after a successful extra-reward ad; reset to 0 for
    /// each settlement.
    /// </summary>
    internal int _extraReward = 0;

    private PlayerData playerData;
    private PlayState playState;
    private UIHUDPanel hudPanel;
    private UIMainMenuPanel mainMenuPanel;
    #region Controls

    private CSettlementDlg SettlementDlg = new CSettlementDlg();
    public class CSettlementDlg
    {
        public GameObject Obj;
        public Text TxTitle;
        public Transform TfNewRecord;
        public Image[] IgRankNO;
        public Text[] TxRankNOName;
        public Text[] TxRankNOScore;
        public UICurrencyWidget[] CwRankNOReward;
        public GameObject ObjBtDoubleReward;
        public Text TxBtDoubleReward;
        public GameObject ObjBtExtraReward;
        public Text TxBtExtraReward;
        public UICurrencyWidget CwExtraReward;
        public int ExtraRewardCount;
    }

    /// <summary>
    /// Reward multiplier: 1 normally and 2 after a successful double-reward ad; reset for each
    /// settlement.
    /// </summary>
    internal int _totalRewardRatio = 1;
    #endregion

    public UIHUDPopupPanel() : base(ID, "UIHUDPopupPanel")
    {

    }

    #region Public Methods

    /// <summary>
    /// Expects at most ten players, the number of rows that OnAdd binds.
    /// </summary>
    public void ShowSettlementDlg(GameRule.OverType type)
    {
        hudPanel.ToggleAll(false);
        SettlementDlg.Obj.SetActive(true);
        //reset rewardRatio
        _totalRewardRatio = 1;
        //reset extraReward
        _extraReward = 0;

        if (type == GameRule.OverType.TimeOut)
        {
            SettlementDlg.TxTitle.text = LocalizationCfg.GetContent(8013);
        }
        else if (type == GameRule.OverType.BeKilled)
        {
            SettlementDlg.TxTitle.text = LocalizationCfg.GetContent(8015);
        }
        //双倍金币
        if (Core.ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo_ID))
        {
            SettlementDlg.ObjBtDoubleReward.SetActive(true);
        }
        else
        {
            SettlementDlg.ObjBtDoubleReward.SetActive(false);
        }

        //额外奖励 
        SettlementDlg.ExtraRewardCount = GlobalSetting.ExtraRewardCount;
        if (Core.ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo1_ID))
        {
            SettlementDlg.CwExtraReward.Refresh(GlobalSetting.ExtraRewardType,SettlementDlg.ExtraRewardCount);
            SettlementDlg.ObjBtExtraReward.SetActive(true);
        }
        else
        {
            SettlementDlg.ObjBtExtraReward.SetActive(false);
        }

        //执行结算
        playState.gameRule.Settlement();

        //成绩排名
        if(playState.gameRule.FinalScore > playerData.Archive.TopScore)
        {
            // FinalRank is 1-based: rank 3 moves the marker to the height of row index 2, and the
            // marker keeps its own x and z.
            SettlementDlg.TfNewRecord.gameObject.SetActive(true);
            SettlementDlg.TfNewRecord.position = new Vector3(SettlementDlg.TfNewRecord.position.x
                , SettlementDlg.TxRankNOName[playState.gameRule.FinalRank - 1].transform.parent.position.y
                ,SettlementDlg.TfNewRecord.position.z);
           
            
        }
        else
        {
            SettlementDlg.TfNewRecord.gameObject.SetActive(false);
        }
        // One row per player in list order; rows past the player count keep earlier content. Every
        // row gets the "Finished" colour except the user's, which gets "Victory" and sets
        // UserIndex.
        for (int i = 0; i < playState.gameRule.Players.Count; ++i)
        {
            SettlementDlg.IgRankNO[i].color = playState.gameRule.Players[i].Character.Setting.PaintColor;
            SettlementDlg.TxRankNOName[i].text = playState.gameRule.Players[i].Nickname;
            SettlementDlg.TxRankNOScore[i].text = playState.gameRule.Players[i].BeKilled ?
                "--" : playState.gameRule.Players[i].Character.Force.ToString();
            // The row first shows the base RewardCount; the ad handlers later redraw only the
            // user's row.
            SettlementDlg.CwRankNOReward[i].Refresh(GlobalSetting.RankNO1RewardType, playState.gameRule.Players[i].RewardCount);

            //user color
            Color userColor = mainMenuPanel.ColorList_GameOver.GetColor("Finished"); 
            if(playState.gameRule.Players[i].Character.UID == playState.CpUser.UID)
            {
                UserIndex = i;
                userColor = mainMenuPanel.ColorList_GameOver.GetColor("Victory");
            }

            Image img = SettlementDlg.TxRankNOScore[i].transform.parent.Find("Image-Icon").GetComponent<Image>();
            img.color = userColor;
            //need to sort score outline to first
            Outline[] outlines = SettlementDlg.TxRankNOScore[i].transform.GetComponents<Outline>();
            // Colours only the last Outline component on the score text.
            outlines[outlines.Length - 1].effectColor = userColor;
          
        }


        
    }



    /// <summary>
    /// Saves FinalScore only when it beats the stored top score, then plays an interstitial if the
    /// archive allows ads and one is ready.
    /// </summary>
    public void HideSettlementDlg()
    {
        SettlementDlg.Obj.SetActive(false);

        if (playerData.Archive.TopScore < playState.gameRule.FinalScore)
        {
            playerData.Archive.TopScore = playState.gameRule.FinalScore;
            App.SaveArchive(playerData.SaveKey, playerData.Archive);
        }
        if(playerData.Archive.HasAds && Core.ADSMgr.IsInterstitialAdReady(GlobalSetting.ADS_Interstitial_ID))
        {
            Core.ADSMgr.PlayInterstitialAd(GlobalSetting.ADS_Interstitial_ID);
        }
    }


    #endregion

    #region Panel Methods

    /// <summary>
    /// Empty list, so this panel receives no data notifications.
    /// </summary>
    public override List<int> ObserveDataIDs()
    {
        List<int> observeDataIDList = new List<int>();
        return observeDataIDList;
    }

    public override void OnNotified(int dataID)
    {
        if (!IsShowing)
        {
            return;
        }


    }

    /// <summary>
    /// Binds rows Player_NO.1 to Player_NO.10 into zero-based arrays (row i uses node i + 1) and
    /// wires the button listeners; both back buttons share one handler.
    /// </summary>
    protected override void OnAdd()
    {
        //结算窗口
        SettlementDlg.Obj = PanelObj.Find("SettlementDlg").gameObject;
        SettlementDlg.TxTitle = PanelObj.Find("SettlementDlg/Frame/Title/Text-Result").GetComponent<Text>();
        SettlementDlg.TfNewRecord = PanelObj.Find("SettlementDlg/Frame/Content/TX_NewRecord");
        SettlementDlg.IgRankNO = new Image[10];
        SettlementDlg.TxRankNOName = new Text[10];
        SettlementDlg.TxRankNOScore = new Text[10];
        SettlementDlg.CwRankNOReward = new UICurrencyWidget[10];
        for (int i = 0; i < 10; ++i)
        {
            string txtIgRankNO = string.Format("SettlementDlg/Frame/Content/Rank/Player_NO.{0}/Image-NO", i + 1);
            SettlementDlg.IgRankNO[i] = PanelObj.Find(txtIgRankNO).GetComponent<Image>();
            string txtTxRankNOName = string.Format("SettlementDlg/Frame/Content/Rank/Player_NO.{0}/Text-Name", i +1 );
            SettlementDlg.TxRankNOName[i] = PanelObj.Find(txtTxRankNOName).GetComponent<Text>();
            string txtTxRankNOScore = string.Format("SettlementDlg/Frame/Content/Rank/Player_NO.{0}/Text-Score", i + 1);
            SettlementDlg.TxRankNOScore[i] = PanelObj.Find(txtTxRankNOScore).GetComponent<Text>();
            string txtTxCrRankNOReward = string.Format("SettlementDlg/Frame/Content/Rank/Player_NO.{0}/Currency", i + 1);
            SettlementDlg.CwRankNOReward[i] = new UICurrencyWidget();
            SettlementDlg.CwRankNOReward[i].Init(PanelObj.Find(txtTxCrRankNOReward));
        }

        SettlementDlg.ObjBtDoubleReward = PanelObj.Find("SettlementDlg/Frame/BT_DoubleReward").gameObject;
        SettlementDlg.ObjBtDoubleReward.GetComponent<Button>().onClick.AddListener(UIHUDPopupPanel_OnSettlementDlgBtTotalRewardDouble);
        SettlementDlg.TxBtDoubleReward = PanelObj.Find("SettlementDlg/Frame/BT_DoubleReward/Text").GetComponent<Text>();

        SettlementDlg.ObjBtExtraReward = PanelObj.Find("SettlementDlg/BT_ExtraReward").gameObject;
        SettlementDlg.ObjBtExtraReward.GetComponent<Button>().onClick.AddListener(UIHUDPopupPanel_OnSettlementDlgBtExtraReward);
        SettlementDlg.TxBtExtraReward = PanelObj.Find("SettlementDlg/BT_ExtraReward/Text").GetComponent<Text>();
        SettlementDlg.CwExtraReward = new UICurrencyWidget();
        SettlementDlg.CwExtraReward.Init(PanelObj.Find("SettlementDlg/BT_ExtraReward/Currency"));

        PanelObj.Find("SettlementDlg/BT_Back").GetComponent<Button>().onClick.AddListener(UIHUDPopupPanel_OnSettlementDlgBtMenu);
        PanelObj.Find("SettlementDlg/Frame/Title/BT_Back").GetComponent<Button>().onClick.AddListener(UIHUDPopupPanel_OnSettlementDlgBtMenu);
    }





    protected override void OnShow()
    {
        if (playerData == null)
            playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);
        if (playState == null)
            playState = (PlayState)Game.App.GetState(PlayState.ID);
        if (hudPanel == null)
            hudPanel = (UIHUDPanel)Game.UIPanelMgr.GetPanel(UIHUDPanel.ID);
        if (mainMenuPanel == null)
            mainMenuPanel = (UIMainMenuPanel)Game.UIPanelMgr.GetPanel(UIMainMenuPanel.ID);
        RefreshLanguage();
    }

    #endregion

    #region Local Methods

    private void RefreshLanguage()
    {
        SettlementDlg.TxBtDoubleReward.text = LocalizationCfg.GetContent(8026);
        SettlementDlg.TxBtExtraReward.text = LocalizationCfg.GetContent(8028);
    }

    /// <summary>
    /// Plays the double-reward video; a result of 0 counts as success, sets the ratio to 2 and
    /// redraws the user's reward. For example, RewardCount 50 with an extra of 20 gives 50 × 2 + 20
    /// = 120. The button is hidden whatever the result, so the offer can be used once per
    /// settlement.
    /// </summary>
    private void UIHUDPopupPanel_OnSettlementDlgBtTotalRewardDouble()
    {
        Core.ADSMgr.PlayRewardedVideoAd(GlobalSetting.ADS_RewardedVideo_ID, result =>
        {
            UIHUDPopupPanel panel = (UIHUDPopupPanel)Game.UIPanelMgr.GetPanel(ID);
            if (result == 0)
            {
                panel._totalRewardRatio = 2;
                 panel.SettlementDlg.CwRankNOReward[panel.UserIndex].Refresh(GlobalSetting.ExtraRewardType
                     , playState.gameRule.Players[panel.UserIndex].RewardCount * panel._totalRewardRatio + panel._extraReward);
            }
            panel.SettlementDlg.ObjBtDoubleReward.SetActive(false);
        });
    }
    /// <summary>
    /// Same flow for the extra-reward video: success sets _extraReward to ExtraRewardCount and
    /// recomputes with the current ratio, so the total is the same whichever ad finishes first.
    /// </summary>
    private void UIHUDPopupPanel_OnSettlementDlgBtExtraReward()
    {
        Core.ADSMgr.PlayRewardedVideoAd(GlobalSetting.ADS_RewardedVideo1_ID, result =>
        {
            UIHUDPopupPanel panel = (UIHUDPopupPanel)Game.UIPanelMgr.GetPanel(ID);
            if (result == 0)
            {
                panel._extraReward = GlobalSetting.ExtraRewardCount;
                panel.SettlementDlg.CwRankNOReward[panel.UserIndex].Refresh(GlobalSetting.ExtraRewardType
                   , playState.gameRule.Players[panel.UserIndex].RewardCount * panel._totalRewardRatio + panel._extraReward);
            }
            panel.SettlementDlg.ObjBtExtraReward.SetActive(false);
        });
    }

    /// <summary>
    /// Credits the user's final reward once, then leaves; the amount uses the ratio and bonus set
    /// by any ads watched.
    /// </summary>
    private void UIHUDPopupPanel_OnSettlementDlgBtMenu()
    {
        playerData.ChangeCurrency(GlobalSetting.ExtraRewardType, playState.gameRule.Players[UserIndex].RewardCount * _totalRewardRatio+ _extraReward);
        UIHUDPopupPanel_OnBtMenu();
    }

    /// <summary>
    /// Hides the dialog and saves the score, stops the HUD, hides all panels, then changes to the
    /// menu state.
    /// </summary>
    private void UIHUDPopupPanel_OnBtMenu()
    {
        HideSettlementDlg();
        hudPanel.Stop();
        Game.UIPanelMgr.HideAllPanel();
        Game.App.ChangeState(MenuState.ID);
    }
    #endregion

}
