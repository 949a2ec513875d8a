/*
 * Shows a daily sign-in reward list and lets the player claim the reward that is due. OnAdd builds
 * one row per DailyRewardCfg entry once. On show, or when player data changes while showing,
 * RefreshData asks CanSignOn whether a claim is due and shows the claim and double buttons on the
 * row at SignOnTimes.Count - 1. CanSignOn also stores the next 05:00 unlock time, which Update
 * turns into per-row countdowns once a second. Claiming, directly or after a rewarded video,
 * records a sign-on time, grants the row's currency and hides the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Base;
using static Base.Core;

public class UIDailyRewardPanel : UIPanel
{
    public UIDailyRewardPanel() : base(ID, "UIDailyRewardPanel")
    {

    }

    /// <summary>
    /// 检查是否已到了签到时间
    /// </summary>
    /// <returns></returns>
    public bool CanSignOn()
    {
        // playerData is cached lazily here as well as in OnShow, because RefreshData can reach
        // this method from OnNotified or the deferred refresh.
        if (playerData == null)
        {
            playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);
        }

        List<int> idList = DailyRewardCfg.GetIDs();

        //没有任何数据
        if (playerData.Archive.SignOnTimes.Count == 0)
        {
            // With no history, a sign-on one day back is recorded, so the first row becomes
            // claimable from 05:00 today and Count - 1 equals the number of real claims (0 here).
            playerData.SignOn(DateTime.Now.AddDays(-1));
        }
        //异常情况, 记录时间超过签到次数, 重置
        else if (playerData.Archive.SignOnTimes.Count > idList.Count)
        {
            // When there are more records than reward rows, the history restarts with a single
            // entry stamped now, so nothing is claimable until 05:00 tomorrow.
            playerData.Archive.SignOnTimes = new List<long>();
            playerData.SignOn(DateTime.Now);
        }

        var lastTime = playerData.GetLastSignOnTime();
        DateTime now = DateTime.Now;
        // The unlock time is 05:00 on the day after the last sign-on. For example, a last sign-on
        // at 22:10 gives 05:00 the next morning.
        _nextSignOnTime = GetNextSignOnTime(lastTime, 5);

        var span = now - _nextSignOnTime;
        var canSignOn = false;

        // days is how far now is past the unlock time. Below 0 means too early, 0 up to 1 means
        // claimable, and above 1 means a whole window was missed.
        var days = span.TotalHours / 24;
        if (days < 0)
        {
            //太早, 明天再来
        }
        else if (days >= 0 && days < 1)
        {
            //时间吻合, 可以签到
            canSignOn = true;

            //刷新下一次签到时间
            int signIndex = playerData.Archive.SignOnTimes.Count - 1;
            // While a claimable row has a later row, the stored unlock time moves on one more day,
            // so UpdateCountDown counts toward the following unlock.
            if (signIndex >= 0 && signIndex < _objItemBtGetList.Count - 1)
            {
                _nextSignOnTime = GetNextSignOnTime(_nextSignOnTime, 5);
            }
        }
        else if (days > 1)
        {
            //异常情况, 只能重置了
            playerData.Archive.SignOnTimes = new List<long>();
            // A missed day clears the history back to the fresh state. The UI refresh waits one
            // frame, and the panel comes back through the callback's AsyncState.
            playerData.SignOn(DateTime.Now.AddDays(-1));
            Utility.WaitForFrames(1, (ar) => {
                var panel = (UIDailyRewardPanel)ar.AsyncState;
                panel.RefreshData();
            }, this);
        }

        return canSignOn;
    }

    #region 事件监听

    /// <summary>
    /// The panel is notified of changes to the local options data and the player data.
    /// </summary>
    public override List<int> ObserveDataIDs()
    {
        List<int> dataIDs = new List<int>();
        dataIDs.Add(LocalData.ID);
        dataIDs.Add(PlayerData.ID);
        return dataIDs;
    }

    public override void OnNotified(int dataID)
    {
        // Notifications that arrive while the panel is hidden are dropped, and OnShow refreshes
        // everything anyway.
        if (!IsShowing)
        {
            return;
        }

        if (dataID == LocalData.ID)
        {
            var data = (LocalData)Framework.Model.GetData(LocalData.ID);
            // Of the option changes, only a language switch needs work here.
            var type = data.NotifyOptionsSubType;

            switch (type)
            {
                case LocalData.OptionsSubType.Language:
                    RefreshLanguage();
                    break;
            }
        }
        else if (dataID == PlayerData.ID)
        {
            RefreshData();
        }
    }

    #endregion


    #region 编辑器定义

    [SerializeField]
    UnityEngine.UI.Text _txLocTitle;
    [SerializeField]
    Transform _tfContent;
    [SerializeField]
    GameObject _objItemPrefab;
    /// <summary>
    /// These six lists are parallel: index i in each belongs to the row named "Item_i" and to
    /// DailyRewardCfg.GetIDs()[i], and they stay filled as long as the panel exists.
    /// </summary>
    List<UnityEngine.UI.Text> _txItemTitleList;
    List<GameObject> _objItemBtGetList;
    List<GameObject> _objItemBtDoubleList;
    List<GameObject> _objItemWaitList;
    List<UnityEngine.UI.Text> _txItemWaitList;
    List<GameObject> _objItemStatusList;
    #endregion

    /// <summary>
    /// 当面板被创建后调用。对于每一个面板，这个方法只会被调用一次。
    /// </summary>
    protected override void OnAdd()
    {
        _txLocTitle = PanelObj.Find("RewardDlg/Frame/Title/Text").GetComponent<UnityEngine.UI.Text>();
        _tfContent = PanelObj.Find("RewardDlg/Frame/Content/Scroll View/Viewport/Content");
        _objItemPrefab = PanelObj.Find("RewardDlg/Frame/Content/Item_Prefab").gameObject;

        //清理
        for(int i = 0; i < _tfContent.childCount; ++i)
        {
            // Object.Destroy takes effect at the end of the frame, so childCount stays fixed while
            // this index loop runs.
            UnityEngine.Object.Destroy(_tfContent.GetChild(i).gameObject);
        }
        
        _txItemTitleList = new List<UnityEngine.UI.Text>();
        _objItemBtGetList = new List<GameObject>();
        _objItemBtDoubleList = new List<GameObject>();
        _objItemWaitList = new List<GameObject>();
        _txItemWaitList = new List<UnityEngine.UI.Text>();
        _objItemStatusList = new List<GameObject>();

        //添加项
        var idList = DailyRewardCfg.GetIDs();
        // Rows are created in GetIDs order. The "Item_" + i name is later parsed back into the
        // config index by the button handlers.
        for(int i = 0; i < idList.Count; ++i)
        {
            var cfg = DailyRewardCfg.GetCfg(idList[i]);

            var obj = UnityEngine.Object.Instantiate(_objItemPrefab);
            obj.name = "Item_" + i;
            obj.transform.SetParent(_tfContent);

            obj.gameObject.SetActive(true);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.identity;


            var txItemTitle = obj.transform.Find("Title/Text").GetComponent<UnityEngine.UI.Text>();
            _txItemTitleList.Add(txItemTitle);
            
            var widget = new UICurrencyWidget();
            widget.Init(obj.transform.Find("Content/Currencies/Currency"));
            widget.Refresh((int)cfg[(int)DailyRewardCfg.Key.RewardType], (int)cfg[(int)DailyRewardCfg.Key.RewardCount]);


            var btGet = obj.transform.Find("Result/Button-Get");
            // UIEventListener hands the clicked button's Transform to the handler, which climbs
            // two parents to reach the row and its index.
            UIEventListener.GetButton(btGet.GetComponent<Button>()).onClickEvent += UIDailyRewardPanel_OnBtGet;
            _objItemBtGetList.Add(btGet.gameObject);

            var btDouble = obj.transform.Find("Result/Button-Double");
            UIEventListener.GetButton(btDouble.GetComponent<Button>()).onClickEvent += UIDailyRewardPanel_OnBtDouble;
            _objItemBtDoubleList.Add(btDouble.gameObject);

            var wait = obj.transform.Find("Result/WaitTime");
            _objItemWaitList.Add(wait.gameObject);

            var txWait = obj.transform.Find("Result/WaitTime/Text").GetComponent<UnityEngine.UI.Text>();
            _txItemWaitList.Add(txWait);

            _objItemStatusList.Add(obj.transform.Find("Result/Status").gameObject);
        }
       
        
        // The title back button and the dialog-level back button both just hide the panel.
        PanelObj.Find("RewardDlg/Frame/Title/BT_Back").GetComponent<Button>().onClick.AddListener(UIDailyRewardPanel_OnBtBack);
        PanelObj.Find("RewardDlg/BT_Back").GetComponent<Button>().onClick.AddListener(UIDailyRewardPanel_OnBtBack);
    }

    /// <summary>
    /// 当面板从隐藏变为显示状态，并且移动到指定位置之后调用。
    /// </summary>
    protected override void OnShow()
    {
        // These lookups are cached on the first show. OnHide relies on mainMenuPanel being set
        // here.
        if (playerData == null)
        {
            playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);
        }
        if (mainMenuPanel == null)
        {
            mainMenuPanel = (UIMainMenuPanel)Game.UIPanelMgr.GetPanel(UIMainMenuPanel.ID);
        }

        RefreshLanguage();

        RefreshData();
    }

    protected override void OnHide()
    {
        // The main menu is asked to refresh its messages, presumably because the sign-on state may
        // have changed.
        mainMenuPanel.RefreshMsg();
    }

    private void RefreshLanguage()
    {
        _txLocTitle.text = LocalizationCfg.GetContent(9000);

        var idList = DailyRewardCfg.GetIDs();
        for (int i = 0; i < _txItemTitleList.Count; ++i)
        {
            // idList[i] lines up with row i because OnAdd built the rows from the same list in the
            // same order.
            var cfg = DailyRewardCfg.GetCfg(idList[i]);

            var title = LocalizationCfg.GetContent(9001);
            // The localized title is a format string filled with the config ID of the row.
            _txItemTitleList[i].text = string.Format(title, cfg[(int)DailyRewardCfg.Key.ID]);
        }

        for (int i = 0; i < _objItemBtGetList.Count; ++i)
        {
            _objItemBtGetList[i].transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = LocalizationCfg.GetContent(9002);
        }

        for (int i = 0; i < _objItemBtDoubleList.Count; ++i)
        {
            _objItemBtDoubleList[i].transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = LocalizationCfg.GetContent(9004);
        }

        for (int i = 0; i < _objItemStatusList.Count; ++i)
        {
            _objItemStatusList[i].transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = LocalizationCfg.GetContent(9005);
        }
    }

    /// <summary>
    /// 刷新数据
    /// </summary>
    private void RefreshData()
    {
        // Every row's controls start hidden, so only the state chosen below is visible.
        // UpdateCountDown then adds the claimed marks and wait timers.
        for(int i = 0; i < _objItemBtGetList.Count; ++i)
        {
            _objItemBtGetList[i].SetActive(false);
            _objItemBtDoubleList[i].SetActive(false);
            _objItemWaitList[i].SetActive(false);
            _objItemStatusList[i].SetActive(false);
        }

        // CanSignOn may rewrite the history, so signIndex must be read after this call.
        _canSignOn = CanSignOn();

        //状态已领取签到次数
        int signIndex = playerData.Archive.SignOnTimes.Count - 1;
        // signIndex is the row currently due. For example, after two real claims the list holds
        // three entries and row 2 is due.
        if (signIndex >= 0 && signIndex < _objItemBtGetList.Count)
        {
            //可以签到
            if (_canSignOn)
            {
                _objItemBtGetList[signIndex].SetActive(true);
                _objItemBtDoubleList[signIndex].SetActive(true);

                var btDouble = _objItemBtDoubleList[signIndex].transform.GetComponent<Button>();
                //判断广告是否ready
                if (ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo_ID)
                    || ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo1_ID)
                    )
                {
                    btDouble.interactable = true;
                }
                else
                {
                    btDouble.interactable = false;
                }

                _objItemWaitList[signIndex].SetActive(false);

                // The next row, if any, shows the pending status text instead of a timer.
                if (signIndex < _objItemBtGetList.Count - 1)
                {
                    //明天还可以领取, 显示尚未领取
                    _objItemStatusList[signIndex+1].SetActive(true);
                    _objItemStatusList[signIndex+1].transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = LocalizationCfg.GetContent(9005);

                    
                    _objItemWaitList[signIndex+1].SetActive(false);
                } 
            }
            else
            {
                // When it is too early, the row that is due shows the pending status rather than
                // buttons.
                _objItemStatusList[signIndex].SetActive(true);
                _objItemStatusList[signIndex].transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = LocalizationCfg.GetContent(9005);
            }
        }
    }

    public override void Update()
    {
        // Whole seconds since startup are compared so the countdown text is rebuilt once per
        // second. The -1 start value forces an update on the first frame.
        var t = Mathf.FloorToInt(Time.realtimeSinceStartup);
        if (t != _countDownSecond)
        {
            _countDownSecond = t;
            UpdateCountDown();
        }
    }

    private int _countDownSecond = -1;

    /// <summary>
    /// 每秒更新倒计时
    /// </summary>
    private void UpdateCountDown()
    {
        DateTime now = DateTime.Now;

        var wait = _nextSignOnTime - now;
        // Hours include whole days, so a wait of 1 day 3 h reads as 27 hours.
        var h = wait.Days * 24 + wait.Hours;
        var m = wait.Minutes;
        var s = wait.Seconds;

        //状态已领取签到次数
        int signIndex = playerData.Archive.SignOnTimes.Count - 1;
        for (int i = 0; i < _objItemBtGetList.Count; ++i)
        {
            // Rows before the due one get the claimed status. The due row itself is left as
            // RefreshData set it.
            if(i < signIndex)
            {
                _objItemStatusList[i].SetActive(true);
                _objItemStatusList[i].transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = LocalizationCfg.GetContent(9003);
            }
            else if(i > signIndex)
            {
                // The timer is hidden on a row that already shows a status, which is the row right
                // after the due one when a claim is possible.
                _objItemWaitList[i].SetActive(!_objItemStatusList[i].activeSelf);
                if(_canSignOn)
                {
                    // When a claim is possible, the unlock time was already advanced a day, so the
                    // offset is one day less. For example, with signIndex 2, row 4 shows h, and
                    // row 5 shows h + 24.
                    var showH = h + (i - signIndex - 2) * 24;
                    _txItemWaitList[i].text = string.Format("{0:00} : {1:00} : {2:00}", showH, m, s);
                }
                else
                {
                    var showH = h + (i - signIndex - 1) * 24;
                    _txItemWaitList[i].text = string.Format("{0:00} : {1:00} : {2:00}", showH, m, s);
                }
            }
        }
    }

    void UIDailyRewardPanel_OnBtGet(Transform tf)
    {
        var name = tf.parent.parent.name;//自定义名称
        // The index is the text after the underscore in the row's "Item_i" name.
        name = name.Substring(name.IndexOf('_') + 1);
        var index = int.Parse(name);

        // The sign-on is recorded before the reward is granted. Both changes go through
        // PlayerData, which is an observed data ID.
        playerData.SignOn(DateTime.Now);

        var idList = DailyRewardCfg.GetIDs();
        var cfg = DailyRewardCfg.GetCfg(idList[index]);
        playerData.ChangeCurrency((int)cfg[(int)DailyRewardCfg.Key.RewardType], (int)cfg[(int)DailyRewardCfg.Key.RewardCount]);

        Game.UIPanelMgr.HidePanel(UIDailyRewardPanel.ID);
    }

    /// <summary>
    /// This field holds the row index across the asynchronous ad callback, which receives only a
    /// result code.
    /// </summary>
    private int _onBtDoubleIndex;
    void UIDailyRewardPanel_OnBtDouble(Transform tf)
    {
        var name = tf.parent.parent.name;//自定义名称
        name = name.Substring(name.IndexOf('_') + 1);
        var index = int.Parse(name);
        _onBtDoubleIndex = index;
        // The primary rewarded-video placement is tried first, then the second one. If neither is
        // ready, the click does nothing.
        if (ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo_ID))
        {
            ADSMgr.PlayRewardedVideoAd(GlobalSetting.ADS_RewardedVideo_ID, (result) =>
            {
                OnPlayRewardedVideoAd(result);
            });
        }
        else if (ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo1_ID))
        {
            ADSMgr.PlayRewardedVideoAd(GlobalSetting.ADS_RewardedVideo1_ID, (result) =>
            {
                OnPlayRewardedVideoAd(result);
            });
        }
    }
    /// <summary>
    /// 返回是否正常播放
    /// </summary>
    /// <param name="result">0 完成 1 未完成</param>
    void OnPlayRewardedVideoAd(int result)
    {
        // The sign-on and the base reward are granted whatever the result. Only a result of 0
        // doubles the count.
        playerData.SignOn(DateTime.Now);

        var idList = DailyRewardCfg.GetIDs();
        var cfg = DailyRewardCfg.GetCfg(idList[_onBtDoubleIndex]);

        var count = (int)cfg[(int)DailyRewardCfg.Key.RewardCount];
        if(result == 0)
        {
            count *= 2;
        }
        playerData.ChangeCurrency((int)cfg[(int)DailyRewardCfg.Key.RewardType], count);

        Game.UIPanelMgr.HidePanel(UIDailyRewardPanel.ID);
    }

    DateTime GetNextSignOnTime(DateTime signOnTime, int hour)
    {
        var nextSignOnTime = signOnTime;
        nextSignOnTime = nextSignOnTime.AddDays(1);
        // The hour, minute, second and millisecond of the next day are each subtracted away to
        // land exactly on the given hour. For example, 22:37:15.250 becomes 05:00:00.000 of the
        // following day.
        nextSignOnTime = nextSignOnTime.AddHours(hour - nextSignOnTime.Hour);
        nextSignOnTime = nextSignOnTime.AddMinutes(-nextSignOnTime.Minute);
        nextSignOnTime = nextSignOnTime.AddSeconds(-nextSignOnTime.Second);
        nextSignOnTime = nextSignOnTime.AddMilliseconds(-nextSignOnTime.Millisecond);
        return nextSignOnTime;
    }


    void UIDailyRewardPanel_OnBtBack()
    {
        Game.UIPanelMgr.HidePanel(UIDailyRewardPanel.ID);
    }

    /// <summary>
    /// playerData is shared by every method here. _canSignOn is written by RefreshData and read by
    /// UpdateCountDown. _nextSignOnTime is written only by CanSignOn.
    /// </summary>
    PlayerData playerData;
    UIMainMenuPanel mainMenuPanel;
    bool _canSignOn;
    DateTime _nextSignOnTime;
    public static int ID = 1030669386;
}
