/*
 * Lists one row per VideoRewardCfg id, with rows claimed in order by watching a rewarded video.
 * OnAdd builds the rows from a prefab and names each Item_<index> so the click handler can recover
 * its row, and OnShow rescales amounts by CarRating and refreshes text and state. The claim index
 * in the player archive splits rows into claimed, current and locked, and CheckTime sends it back
 * to 0 once 05:00 on the day after the last claim has passed. A finished ad grants the row's
 * scaled reward and advances the index.
 */
using System;
using System.Collections.Generic;
using Base;
using DG.Tweening;
using static Game;
using UnityEngine;
using UnityEngine.UI;

public class UIVideoRewardPanel : UIPanel
{
	public static int ID = 1161202677;

	#region

	private Text _txLocTitle;

	private Transform _tfContent;
	private GameObject _objItemPrefab;

	private List<Text> _txItemTitleList;
	private List<GameObject> _objItemBtGetList;
	private List<UICurrencyWidget> _cwItemList;
	private List<GameObject> _objItemStatusList;

	#endregion

	#region

	private PlayerData playerData;
	private LocalData localData;

	private bool _canSignOn;
	private DateTime _nextSignOnTime;

	private int _onBtGetIndex;

	#endregion

	public UIVideoRewardPanel() : base(ID, "UIVideoRewardPanel")
	{

	}

	/// <summary>
	/// True only while a row is still unclaimed and either of the two rewarded video placements is
	/// ready.
	/// </summary>
	public bool CanGet()
	{
		var ret = false;

		if (playerData == null)
			playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);

		var list = VideoRewardCfg.GetIDs();
		if (playerData.Archive.VideoRewardIndex < list.Count)
			if (Core.ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo_ID) 
			    || Core.ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo1_ID))
				ret = true;

		return ret;
	}

	public override List<int> ObserveDataIDs()
	{
		var list = new List<int>();
		list.Add(LocalData.ID);
		return list;
	}

	public override void OnNotified(int dataID)
	{
		// A hidden panel skips the update; OnShow refreshes the language itself when the panel
		// next opens.
		if (!IsShowing)
			return;

		if (dataID == LocalData.ID)
			if (localData.NotifyOptionsSubType == LocalData.OptionsSubType.Language)
				RefreshLanguage();
	}

	protected override void OnAdd()
	{
		_txLocTitle = PanelObj.Find("RewardDlg/Frame/Title/Text").GetComponent<Text>();

		_tfContent = PanelObj.Find("RewardDlg/Frame/Content/Scroll View/Viewport/Content");
		_objItemPrefab = PanelObj.Find("RewardDlg/Frame/Content/Item_Prefab").gameObject;

		// Destroy takes effect at the end of the frame, so childCount stays fixed while this loop
		// walks it.
		for (int i = 0; i < _tfContent.childCount; i++)
			UnityEngine.Object.Destroy(_tfContent.GetChild(i).gameObject);

		_txItemTitleList = new List<Text>();
		_cwItemList = new List<UICurrencyWidget>();
		_objItemBtGetList = new List<GameObject>();
		_objItemStatusList = new List<GameObject>();

		var idList = VideoRewardCfg.GetIDs();
		for (int index = 0; index < idList.Count; index++)
		{
			var cfg = VideoRewardCfg.GetCfg(idList[index]);

			var go = GameObject.Instantiate(_objItemPrefab);
			go.name = "Item_" + index;
			go.transform.SetParent(_tfContent);
			go.gameObject.SetActive(true);
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;

			var txTitle = go.transform.Find("Title/Text").GetComponent<Text>();
			_txItemTitleList.Add(txTitle);

			var cwItem = new UICurrencyWidget();
			cwItem.Init(go.transform.Find("Content/Currencies/Currency"));
			cwItem.Refresh((int)cfg[(int)VideoRewardCfg.Key.RewardType], (int)cfg[(int)VideoRewardCfg.Key.RewardCount]);
			_cwItemList.Add(cwItem);

			var btGet = go.transform.Find("Result/Button-Get");
			UIEventListener.GetButton(btGet.GetComponent<Button>()).onClickEvent += UIVideoRewardPanel_OnBtGet;
			_objItemBtGetList.Add(btGet.gameObject);

			var objStatus = go.transform.Find("Result/Status").gameObject;
			_objItemStatusList.Add(objStatus);
		}

		var btBack = PanelObj.Find("RewardDlg/Frame/Title/BT_Back").GetComponent<Button>();
		btBack.onClick.AddListener(UIVideoRewardPanel_OnBtBack);

		var btBack2 = PanelObj.Find("RewardDlg/BT_Back").GetComponent<Button>();
		btBack2.onClick.AddListener(UIVideoRewardPanel_OnBtBack);
	}

	protected override void OnShow()
	{
		if (playerData == null)
			playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);

		if (localData == null)
			localData = (LocalData)Framework.Model.GetData(LocalData.ID);

		// A stored time of 0 counts as no claim yet. The call passes the current time and index 0,
		// and CheckTime reads the stored time back with DateTime.FromBinary.
		if (playerData.Archive.VideoRewardGetTime == 0)
			playerData.GetVideoReward(DateTime.Now, 0);

		var idList = VideoRewardCfg.GetIDs();
		// The loop is bounded by the rows built in OnAdd and indexes the id list at the same
		// positions, so the config must still hold at least that many ids.
		for (int index = 0; index < _cwItemList.Count; index++)
		{
			var cfg = VideoRewardCfg.GetCfg(idList[index]);
			// Amounts scale by the archive's CarRating and round down: 100 at rating 1.234 gives
			// 123.
			float count = Mathf.Floor((int) cfg[(int)VideoRewardCfg.Key.RewardCount] * (playerData.Archive.CarRating));
			
			_cwItemList[index].Refresh((int) cfg[(int)VideoRewardCfg.Key.RewardType], (int) count);
			
		}

		RefreshLanguage();
		RefreshData();
	}

	private void RefreshLanguage()
	{
		_txLocTitle.text = LocalizationCfg.GetContent(9010);

		var idList = VideoRewardCfg.GetIDs();
		for (int index = 0; index < _txItemTitleList.Count; index++)
		{
			var cfg = VideoRewardCfg.GetCfg(idList[index]);

			var str = LocalizationCfg.GetContent(9001);
			_txItemTitleList[index].text = string.Format(str, cfg[(int)VideoRewardCfg.Key.ID]);
		}

		for (int index = 0; index < _objItemBtGetList.Count; index++)
			_objItemBtGetList[index].transform.Find("Text").GetComponent<Text>().text = LocalizationCfg.GetContent(9002);

		for (int index = 0; index < _objItemStatusList.Count; index++)
			_objItemStatusList[index].transform.Find("Text").GetComponent<Text>().text = LocalizationCfg.GetContent(9005);
	}

	private void RefreshData()
	{
		for (int index = 0; index < _objItemBtGetList.Count; index++)
		{
			// Everything is hidden first, so each row ends up showing exactly one of its button or
			// its status.
			_objItemBtGetList[index].SetActive(false);
			_objItemStatusList[index].SetActive(false);
		}

		CheckTime();

		for (int index = 0; index < _objItemBtGetList.Count; index++)
		{
			// A row below the archive index is claimed and shows its status. At the index, the
			// button works only if an ad is ready; above it, the button shows but stays disabled.
			if (index == playerData.Archive.VideoRewardIndex)
			{
				_objItemBtGetList[index].SetActive(true);

				if (Core.ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo_ID)
				    || Core.ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo1_ID))
					_objItemBtGetList[index].GetComponent<Button>().interactable = true;
				else
					_objItemBtGetList[index].GetComponent<Button>().interactable = false;
			}
			else if (index > playerData.Archive.VideoRewardIndex)
			{
				_objItemBtGetList[index].SetActive(true);
				_objItemBtGetList[index].GetComponent<Button>().interactable = false;
			}
			else
			{
				_objItemStatusList[index].SetActive(true);
				_objItemStatusList[index].transform.Find("Text").GetComponent<Text>().text = LocalizationCfg.GetContent(9005);
			}
		}
	}

	private void CheckTime()
	{
		var idList = VideoRewardCfg.GetIDs();

		var lastSignOnTime = DateTime.FromBinary(playerData.Archive.VideoRewardGetTime);

		var curDayTime = DateTime.Now;
		var nextDayTime = GetNextSignOnTime(lastSignOnTime, 5);
		TimeSpan span = curDayTime - nextDayTime;

		// Any non-negative difference restarts the sequence at index 0 with the current time; only
		// the sign of the day count matters.
		var dayDiff = span.TotalHours / 24f;
		if (dayDiff < 0)
		    return;
		else if (dayDiff >= 0)
		    playerData.GetVideoReward(curDayTime, 0);
	}

	private void UIVideoRewardPanel_OnBtGet(UnityEngine.Transform tf)
	{
		// The button sits two levels under its row, so a click under Item_3 reads Item_3, keeps 3
		// and parses it.
		var name = tf.parent.parent.name;
		name = name.Substring(name.IndexOf('_') + 1);
		int index = int.Parse(name);

		// The row is kept in a field because the ad result arrives later through a callback.
		_onBtGetIndex = index;

		if (Core.ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo_ID))
		{
			Core.ADSMgr.PlayRewardedVideoAd(GlobalSetting.ADS_RewardedVideo_ID, result =>
			{
				OnPlayRewardedVideoAd(result);
			});
		}
		else if (Core.ADSMgr.IsRewardedVideoAdReady(GlobalSetting.ADS_RewardedVideo1_ID))
		{
			Core.ADSMgr.PlayRewardedVideoAd(GlobalSetting.ADS_RewardedVideo1_ID, result =>
			{
				OnPlayRewardedVideoAd(result);
			});
		}
	}

	private void OnPlayRewardedVideoAd(int result)
	{
		// Only result 0 grants a reward; any other result leaves the archive and the rows
		// unchanged.
		if (result == 0)
		{
			// Storing index + 1 moves the current row on, while the reward below still uses the
			// saved row.
			playerData.GetVideoReward(DateTime.Now, _onBtGetIndex + 1);

			var idList = VideoRewardCfg.GetIDs();
			var cfg = VideoRewardCfg.GetCfg(idList[_onBtGetIndex]);

			float count = Mathf.Floor((int) cfg[(int)VideoRewardCfg.Key.RewardCount] * (playerData.Archive.CarRating));
			
			playerData.ChangeCurrency((int)cfg[(int)VideoRewardCfg.Key.RewardType], (int)count);

			RefreshData();
		}
	}

	/// <summary>
	/// Adds a day, then sets the clock to the given hour and zeroes the minutes, seconds and
	/// milliseconds. A claim at 23:00 resets at 05:00 six hours later, while a claim at 03:00 waits
	/// until 05:00 the next day, 26 hours on.
	/// </summary>
	private DateTime GetNextSignOnTime(DateTime signOnTime, int hour)
	{
	    var nextTime = signOnTime;
	    nextTime = nextTime.AddDays(1);
	    nextTime = nextTime.AddHours(hour - nextTime.Hour);
	    nextTime = nextTime.AddMinutes(-nextTime.Minute);
	    nextTime = nextTime.AddSeconds(-nextTime.Second);
	    nextTime = nextTime.AddMilliseconds(-nextTime.Millisecond);
	    return nextTime;
	}

	private void UIVideoRewardPanel_OnBtBack()
	{
		UIPanelMgr.HidePanel(ID);
	}
}
