/*
 * Drives the in-match HUD: a 3-2-1 start countdown, one HUD widget per player, floating
 * screen-space text, the kill score, a three-slot live ranking and the game-over prompt. OnAdd
 * caches every child reference by hierarchy path, so it must run before any other method touches
 * Begin, Control, Info or PromptPanel. OnShow then fetches the PlayState and main-menu panel,
 * which the score, rank, text projection and game-over colours read from. The _start flag is
 * raised when the countdown ends or play continues and lowered by Pause and Stop. ToggleAll shows
 * or hides the prompt, info and control groups together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Base;
using UnityStandardAssets.CrossPlatformInput;

public class UIHUDPanel : UIPanel
{
    public static int ID = 706736865;

    /// <summary>
    /// Gameplay flag: false until BeginCountdown finishes or Continue runs; Pause and Stop clear
    /// it.
    /// </summary>
    public bool _start = false;
    private PlayState playState;
    private UIMainMenuPanel mainMenuPanel;

    #region Controls

    /// <summary>
    /// References for the prompt layer, filled in OnAdd; PlayerHUDWidgetList owns the widgets that
    /// AddPlayerHUD creates and that RemovePlayerHUD and ClearAllPlayerHUD destroy.
    /// </summary>
    private CPromptPanel PromptPanel = new CPromptPanel();
    public class CPromptPanel
    {
        public GameObject Obj;
        public Animator AnimGameOver;
        public Image IgGameOverBg;
        public Text TxGameOverResult;
        public Transform TfHUDTextRoot;
        public GameObject GoHUDTextPrefab;
        public Transform PlayerHUD_TfRoot;
        public GameObject PlayerHUD_GoPrefab;
        public List<UIPlayerHUDWidget> PlayerHUDWidgetList = new List<UIPlayerHUDWidget>();
    }

    public CBegin Begin = new CBegin();
    public class CBegin
    {
        public Text Tx;
        public Animator Anim;
    }

    public CControl Control = new CControl();
    public class CControl
    {
        public GameObject Obj;
        public InputTouchDrag CpInputTouchDrag;
    }

    public CInfo Info = new CInfo();
    public class CInfo
    {
        public GameObject Obj;
        public Text TxCountdown;
        public Text TxKillDesc;
        public Text TxKillScore;
        /// <summary>
        /// Three parallel arrays with one entry per ranking slot; OnAdd sizes each to 3, which caps
        /// how many players RefreshRank shows.
        /// </summary>
        public Image[] IgRankNO;
        public Text[] TxRankNOScore;
        public Text[] TxRankNOName;
    }
    #endregion

    public UIHUDPanel() : base(ID, "UIHUDPanel")
    {

    }

    #region Public Methods

    /// <summary>
    /// Kept in a field so the last nested timer callback can reach it through the panel instance
    /// passed as async state.
    /// </summary>
    private System.Action _beginOnCompleted;
    /// <summary>
    /// Hides the HUD groups, then shows "3", "2" and "1", firing a Scale trigger for each and
    /// waiting time seconds between steps through three nested timers. After the third wait the
    /// groups return, _start is set and the callback fires, so with time = 1 it runs about 3
    /// seconds after the call. Each timer gets this panel as its state and casts it back from
    /// AsyncState.
    /// </summary>
    public void BeginCountdown(int count, float time,System.Action onCompleted)
    {
        _beginOnCompleted = onCompleted;
        ToggleAll(false);
        Begin.Anim.SetBool("Show", true);
        Begin.Anim.SetTrigger("Scale");
        Begin.Tx.text = "3";
        Utility.WaitForTime(time, ar =>
        {
            UIHUDPanel panel = (UIHUDPanel)ar.AsyncState;
            panel.Begin.Anim.SetTrigger("Scale");
            panel.Begin.Tx.text = "2";
            Utility.WaitForTime(time, ar1 =>
            {

                UIHUDPanel panel1 = (UIHUDPanel)ar1.AsyncState;
                panel1.Begin.Anim.SetTrigger("Scale");
                panel1.Begin.Tx.text = "1";
                Utility.WaitForTime(time, ar2 =>
                {
                    UIHUDPanel panel2 = (UIHUDPanel)ar2.AsyncState;
                    // ToggleAll(true) also clears the Begin "Show" bool and resets touch-drag
                    // input before play starts.
                    panel2.ToggleAll(true);
                    panel2.Begin.Anim.SetBool("Show", false);
                    panel2._start = true;
                    if (panel2._beginOnCompleted != null)
                    {
                        panel2._beginOnCompleted.Invoke();
                    }
                }, this);

            }, this);

        }, this);
    }

    /// <summary>
    /// Clones the hidden template and parents it under the HUD root with an identity local
    /// transform. It then binds the clone to the player and tracks it for later removal.
    /// </summary>
    public void AddPlayerHUD(GameRule.Player player)
    {
        GameObject go = Object.Instantiate(PromptPanel.PlayerHUD_GoPrefab);
        // "PlayerHUDPrefab(Clone)" for UID 12 becomes "PlayerHUDPrefab_12".
        go.name = go.name.Replace("(Clone)", "_" + player.Character.UID);
        go.transform.SetParent(PromptPanel.PlayerHUD_TfRoot);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;
        go.SetActive(true);
        UIPlayerHUDWidget hud = go.GetComponent<UIPlayerHUDWidget>();
        hud.Init(player);

        PromptPanel.PlayerHUDWidgetList.Add(hud);
    }

    /// <summary>
    /// Destroys every tracked widget whose player UID matches, so duplicates are all removed; a UID
    /// of 0 is ignored.
    /// </summary>
    public void RemovePlayerHUD(int uid)
    {
        if (uid == 0)
            return;
        // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
        for (int i = PromptPanel.PlayerHUDWidgetList.Count-1; i >= 0; --i)
        {
            if(PromptPanel.PlayerHUDWidgetList[i].Player.UID == uid)
            {
                GameObject.Destroy(PromptPanel.PlayerHUDWidgetList[i].gameObject);
                PromptPanel.PlayerHUDWidgetList.RemoveAt(i);
            }
        }
    }
    public void ClearAllPlayerHUD()
    {
        for (int i = PromptPanel.PlayerHUDWidgetList.Count-1; i >= 0; --i)
        {
            GameObject.Destroy(PromptPanel.PlayerHUDWidgetList[i].gameObject);
            PromptPanel.PlayerHUDWidgetList.RemoveAt(i);
        }
    }

    /// <summary>
    /// Fires the "On" trigger on every call. Only when on is true does it set the result text and
    /// background colour for the over type, with colours looked up by name in the main menu's
    /// game-over colour list. Types not listed keep the previous text and colour.
    /// </summary>
    public void TogglePromptGameOver(bool on, GameRule.OverType type)
    {
        PromptPanel.AnimGameOver.SetTrigger("On");
        if (on)
        {
            switch (type)
            {
                case GameRule.OverType.Kill:
                    PromptPanel.TxGameOverResult.text = LocalizationCfg.GetContent(8014); 
                    PromptPanel.IgGameOverBg.color = mainMenuPanel.ColorList_GameOver.GetColor("Victory");
                    break;
                case GameRule.OverType.BeKilled:
                    PromptPanel.TxGameOverResult.text = LocalizationCfg.GetContent(8015);
                    PromptPanel.IgGameOverBg.color = mainMenuPanel.ColorList_GameOver.GetColor("Failed");
                    break;
                case GameRule.OverType.TimeOut:
                    PromptPanel.TxGameOverResult.text = LocalizationCfg.GetContent(8013); 
                    PromptPanel.IgGameOverBg.color = mainMenuPanel.ColorList_GameOver.GetColor("Finished");
                    break;
            }
        }
    }

    /// <summary>
    /// Projects a world point through the player camera. If it lands inside the screen rectangle,
    /// takes a widget from the pool created in OnAdd and initialises it under the HUD-text root at
    /// that screen position.
    /// </summary>
    public void ShowHUDText(Vector3 point, string content, Color clrText)
    {
        Vector3 screenIconPos = playState.PlayerCamera.CpMainCamera.WorldToScreenPoint(point);
        
        // Points that project outside 0..Screen.width or 0..Screen.height are dropped; the depth
        // value is not checked.
        if (screenIconPos.x < 0 || screenIconPos.x > Screen.width || screenIconPos.y < 0 || screenIconPos.y > Screen.height)
            return;
        GameObject go = Core.PoolMgr.GetObjectFromPool("HUDText_DText");     
        UIHUDTextWidget widget = go.GetComponent<UIHUDTextWidget>();
        widget.Init(PromptPanel.TfHUDTextRoot, screenIconPos, content, clrText);
    }

    public void RefreshScore()
    {
        Info.TxKillScore.text = playState.gameRule.KillValue.ToString();
    }
    /// <summary>
    /// Fills ranking slots from gameRule.Players in list order, so the list must already be sorted
    /// (Update calls Rank first). Slots beyond the player count keep what they showed before, and
    /// killed players get an empty score instead of their Force value.
    /// </summary>
    public void RefreshRank()
    {
        if (playState == null)
            return;
        for (int i = 0; i < Info.IgRankNO.Length; ++i)
        {
            if (i < playState.gameRule.Players.Count)
            {
                Info.IgRankNO[i].color = playState.gameRule.Players[i].Character.Setting.PaintColor;
                Info.TxRankNOScore[i].text = playState.gameRule.Players[i].BeKilled ? string.Empty : playState.gameRule.Players[i].Character.Force.ToString();
                Info.TxRankNOName[i].text = playState.gameRule.Players[i].Nickname;
            }
        }
    }

    /// <summary>
    /// Hides the groups and clears the flag; Continue restores both and also clears Begin "Show",
    /// so a countdown caption left visible is hidden.
    /// </summary>
    public void Pause()
    {
        _start = false;
        ToggleAll(false);
    }
    public void Continue()
    {
        _start = true;
        ToggleAll(true);
        Begin.Anim.SetBool("Show", false);
    }

    /// <summary>
    /// Only clears the flag; visibility is left as it is.
    /// </summary>
    public void Stop()
    {
        _start = false;
    }
    #endregion

    /// <summary>
    /// Both branches clear Begin's "Show" bool. Only the on branch resets the touch-drag control,
    /// so input held before hiding does not carry over.
    /// </summary>
    public void ToggleAll(bool on)
    {
        if (on)
        {
            Begin.Anim.SetBool("Show", false);
            PromptPanel.Obj.SetActive(true);
            Info.Obj.SetActive(true);
            Control.Obj.SetActive(true);
            Control.CpInputTouchDrag.Reset();
        }
        else
        {
            Begin.Anim.SetBool("Show", false);
            PromptPanel.Obj.SetActive(false);
            Info.Obj.SetActive(false);
            Control.Obj.SetActive(false);
        }
    }

    #region Panel Methods

    public override List<int> ObserveDataIDs()
    {
        List<int> observeDataIDList = new List<int>();
        observeDataIDList.Add(LocalData.ID);

        return observeDataIDList;
    }

    /// <summary>
    /// Ignores notifications while hidden; LocalData changes are routed by NotifyOptionsSubType,
    /// and both audio subtypes share RefreshAudio.
    /// </summary>
    public override void OnNotified(int dataID)
    {
        if (!IsShowing)
        {
            return;
        }

        if (dataID == LocalData.ID)
        {
            LocalData localData = (LocalData)Framework.Model.GetData(LocalData.ID);
            switch (localData.NotifyOptionsSubType)
            {
                case LocalData.OptionsSubType.Language://语言
                    RefreshLanguage();
                    break;
                case LocalData.OptionsSubType.AudioTotal://音效
                case LocalData.OptionsSubType.AudioSFX:
                    RefreshAudio();
                    break;
            }
        }
    }

    /// <summary>
    /// Resolves all references by fixed child paths under PanelObj; a missing node makes Find
    /// return null and the GetComponent call here throws. Also registers the floating-text template
    /// as the "HUDText_DText" pool with a count of 4, which ShowHUDText draws from.
    /// </summary>
    protected override void OnAdd()
    {
        //Begin
        Begin.Tx = PanelObj.Find("Begin/Text").GetComponent<Text>();
        Begin.Anim = PanelObj.Find("Begin").GetComponent<Animator>();

        //Control

        Control.Obj = PanelObj.Find("Control").gameObject;
        Control.CpInputTouchDrag = PanelObj.Find("Control/Type0").GetComponent<InputTouchDrag>();

        //PromptPanel
        PromptPanel.Obj = PanelObj.Find("PromptPanel").gameObject;
        PromptPanel.AnimGameOver = PanelObj.Find("PromptPanel/GameOver").GetComponent<Animator>();
        PromptPanel.IgGameOverBg = PanelObj.Find("PromptPanel/GameOver/Image-Bg").GetComponent<Image>();
        PromptPanel.TxGameOverResult = PanelObj.Find("PromptPanel/GameOver/Text-Result").GetComponent<Text>();
        PromptPanel.TfHUDTextRoot = PanelObj.Find("PromptPanel/HUDText");
        PromptPanel.GoHUDTextPrefab = PanelObj.Find("PromptPanel/HUDText/DTextPrefab").gameObject;
        PromptPanel.PlayerHUD_TfRoot = PanelObj.Find("PromptPanel/PlayerHUD");
        PromptPanel.PlayerHUD_GoPrefab = PanelObj.Find("PromptPanel/PlayerHUD/PlayerHUDPrefab").gameObject;
        Core.PoolMgr.CreatePoolFromObj("HUDText_DText", PromptPanel.GoHUDTextPrefab, 4, null);

        //Info
        Info.Obj = PanelObj.Find("Info").gameObject;
        Info.TxCountdown = PanelObj.Find("Info/Countdown/Text-Value").GetComponent<Text>();
        Info.TxKillDesc = PanelObj.Find("Info/Kill/Text-Desc").GetComponent<Text>();
        Info.TxKillScore = PanelObj.Find("Info/Kill/Text-Score").GetComponent<Text>();
        Info.IgRankNO = new Image[3];
        Info.IgRankNO[0] = PanelObj.Find("Info/Rank/Player_NO.1/Image-NO").GetComponent<Image>();
        Info.IgRankNO[1] = PanelObj.Find("Info/Rank/Player_NO.2/Image-NO").GetComponent<Image>();
        Info.IgRankNO[2] = PanelObj.Find("Info/Rank/Player_NO.3/Image-NO").GetComponent<Image>();
        Info.TxRankNOScore = new Text[3];
        Info.TxRankNOScore[0] = PanelObj.Find("Info/Rank/Player_NO.1/Text-Score").GetComponent<Text>();
        Info.TxRankNOScore[1] = PanelObj.Find("Info/Rank/Player_NO.2/Text-Score").GetComponent<Text>();
        Info.TxRankNOScore[2] = PanelObj.Find("Info/Rank/Player_NO.3/Text-Score").GetComponent<Text>();
        Info.TxRankNOName = new Text[3];
        Info.TxRankNOName[0] = PanelObj.Find("Info/Rank/Player_NO.1/Text-Name").GetComponent<Text>();
        Info.TxRankNOName[1] = PanelObj.Find("Info/Rank/Player_NO.2/Text-Name").GetComponent<Text>();
        Info.TxRankNOName[2] = PanelObj.Find("Info/Rank/Player_NO.3/Text-Name").GetComponent<Text>();

        

    }



    /// <summary>
    /// Fetches the shared game objects once and reuses them on later showings. Then refreshes text,
    /// score and ranking and registers touch input, which OnHide unregisters.
    /// </summary>
    protected override void OnShow()
    {

        if (playState == null)
            playState = (PlayState)Game.App.GetState(PlayState.ID);
        if (mainMenuPanel == null)
            mainMenuPanel = (UIMainMenuPanel)Game.UIPanelMgr.GetPanel(UIMainMenuPanel.ID);
        RefreshLanguage();
        Control.CpInputTouchDrag.Register();
        RefreshScore();
        RefreshRank();
    }

    protected override void OnHide()
    {
        Control.CpInputTouchDrag.UnRegister();
    }

    /// <summary>
    /// The countdown text updates every frame. Re-ranking and the ranking refresh run when
    /// Time.frameCount is a multiple of 100, about every 1.7 s at 60 fps.
    /// </summary>
    public override void Update()
    {
        Info.TxCountdown.text = string.Empty + Utility.GetFormatTime_FromSeconds(playState.gameRule.Countdown);
        if (Time.frameCount % 100 == 0 && playState != null)
        {
            playState.gameRule.Rank(playState.gameRule.Players);
            RefreshRank();
        }
    }
    #endregion

    #region Local Methods
    private void RefreshLanguage()
    {
        Info.TxKillDesc.text = LocalizationCfg.GetContent(8014);
    }

    private void RefreshAudio()
    {

    }


    #endregion
}
