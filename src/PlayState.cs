/*
 * Runs one match from loading to teardown. Enter queues load tasks on a fresh TaskManager: the
 * level scene, then a preload and a create task for the user's car and for four opponents with
 * random models and paint, then NPC setup. Update ticks these tasks and shows their average
 * progress. Once the level exists, its spawn points go to the create tasks; once the last car task
 * is done, NPC setup completes and its callback builds camera, rules and HUD and starts a
 * countdown that frees the cars. Update then drives rules and NPCs, freezing all when the
 * settlement dialog shows, and Exit tears everything down.
 */
using System.Collections.Generic;
using UnityEngine;
using Base;

//对局状态: 加载关卡和车辆, 倒计时后开始, 结束后由结算界面返回菜单
public class PlayState : State
{
    public static int ID = 652270002;

    public Character CpUser;
    public List<Character> OtherPlayers = new List<Character>();
    /// <summary>
    /// Number of NPC cars passed to SpawnCarForPlayer for the user when loading ends; zero or less
    /// spawns none, and nothing in this class sets it.
    /// </summary>
    public int AttachCount;
    public GameRule gameRule;
    public CPlayerCamera PlayerCamera = new CPlayerCamera();

    /// <summary>
    /// Sizes the opponent loop in Enter, the spawn-point lookup and the modulo in spawn assignment,
    /// so the level needs children DP_Players/0 to DP_Players/4.
    /// </summary>
    private const int PlayerCount = 5;
    /// <summary>
    /// Count of DP_NPCs children, 0 to 3, copied into Game.App.DpNPCs.
    /// </summary>
    private const int NPCPointCount = 4;

    private TaskManager _taskMgr;
    /// <summary>
    /// Every queued task in queue order; it feeds the progress average and the spawn assignment,
    /// which walks the CreateCarTasks in this order.
    /// </summary>
    private List<Task> _loadTasks = new List<Task>();
    /// <summary>
    /// Create task of the last car queued; Update waits on it before running NPC setup.
    /// </summary>
    private CreateCarTask _lastCarTask;
    private InitNPCTask _initNPCTask;
    private Transform _tfLevel;
    private string _levelName;

    private PlayerData playerData;
    private LocalData localData;
    private ProgressData progressData;
    private UIHUDPanel hudPanel;
    private GameObject _settlementDlg;

    public PlayState() : base(ID)
    {
    }

    public override void Enter()
    {
        // Data models and the HUD panel are looked up on the first Enter only and reused by later
        // matches.
        if (playerData == null)
        {
            playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);
            localData = (LocalData)Framework.Model.GetData(LocalData.ID);
            progressData = (ProgressData)Framework.Model.GetData(ProgressData.ID);
            hudPanel = (UIHUDPanel)Game.UIPanelMgr.GetPanel(UIHUDPanel.ID);
        }

        // Reset at each Enter so a new match does not see the cars or rules of the previous one.
        CpUser = null;
        OtherPlayers.Clear();
        gameRule = null;

        Game.UIPanelMgr.ShowPanel(UILoadingPanel.ID);
        RefreshProgress(0f);

        // A fresh manager per match; Exit and the NPC callback set it to null, and that is what
        // stops Update from ticking tasks and reporting progress.
        _taskMgr = new TaskManager();
        _loadTasks.Clear();

        // The scene name must also be the name of its root object, which PlayState_OnLevelCreated
        // finds with GameObject.Find.
        _levelName = Game.App.GameModePrefix + GlobalSetting.DefaultMode;
        CreateSceneTask sceneTask = new CreateSceneTask();
        sceneTask.SceneName = _levelName;
        sceneTask.SceneCreatedEvent = PlayState_OnLevelCreated;
        AddLoadTask(sceneTask);

        //玩家自己: 当前车辆存档
        CarArchive carArchive;
        // The user's car comes from the save: the archive of the asset ID marked current.
        playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out carArchive);
        CharacterSetting userSetting = CarCfg.GetPlayerSetting(carArchive);
        // Main for the user's car; the opponents below get Player.
        userSetting.ControlType = CharacterSetting.CharacterControlType.Main;
        AddLoadTask(new PreloadCarTask(userSetting.AssetName));
        // Queued before any opponent, so it is the first CreateCarTask and takes the randomly
        // picked spawn point.
        AddCarTask(userSetting, PlayState_OnUserCreated);

        //其他玩家: 随机车辆
        List<int> assetIDs = CarCfg.GetAssetIDs();
        // Starts at 1 because slot 0 is the user, leaving PlayerCount - 1 = 4 opponents.
        for (int i = 1; i < PlayerCount; i++)
        {
            CarArchive otherArchive = new CarArchive();
            // Integer Random.Range excludes its upper bound, so any index of assetIDs can come
            // out; the list must not be empty.
            otherArchive.AssetID = assetIDs[Random.Range(0, assetIDs.Count)];
            var paints = (List<Color>)CarCfg.GetCfg(otherArchive.AssetID)[(int)CarCfg.Key.PaintColor];
            // The paint index is picked among that model's configured colours, e.g. 0 to 5 when
            // six are listed.
            otherArchive.PaintColorIndex = Random.Range(0, paints.Count);
            CharacterSetting setting = CarCfg.GetPlayerSetting(otherArchive);
            setting.ControlType = CharacterSetting.CharacterControlType.Player;
            AddLoadTask(new PreloadCarTask(setting.AssetName));
            // Overwritten on each pass, so it ends as the fourth opponent's task.
            _lastCarTask = AddCarTask(setting, PlayState_OnOtherPlayerCreated);
        }

        _initNPCTask = new InitNPCTask();
        _initNPCTask.NPCInitedCallbackEvent = PlayState_OnNPCInited;
        AddLoadTask(_initNPCTask);

        _taskMgr.Start();
    }

    public override void Exit()
    {
        // Nulled first so Update stops ticking a load that is still running when the match is
        // left.
        _taskMgr = null;
        _initNPCTask = null;
        _lastCarTask = null;

        // gameRule is still null when the match is left before loading finished.
        if (gameRule != null)
        {
            gameRule.Stop();
            gameRule.UnInit();
        }
        hudPanel.ClearAllPlayerHUD();

        // NPCs are paused and uninitialised before CharacterManager destroys every character.
        NPCManager.Instance.Pause();
        NPCManager.Instance.UnInit();
        CharacterManager.Instance.DestroyAll();
        CpUser = null;
        OtherPlayers.Clear();

        if (PlayerCamera.Obj != null)
        {
            PlayerCamera.Cp.StartPlay = false;
            PlayerCamera.Cp.SetTarget(null);
            PlayerCamera.Obj.SetActive(false);
            PlayerCamera.UnInit();
        }

        if (_tfLevel != null)
        {
            // The level root is removed through its own task, started here and not kept.
            new DestroySceneTask(_tfLevel).Start();
            _tfLevel = null;
        }
        // The grid graph belonged to the level just destroyed.
        Game.App.CpGridGraph = null;
    }

    public override void Update()
    {
        if (_taskMgr != null)
        {
            _taskMgr.Update();

            //车辆全部生成后初始化NPC
            if (_initNPCTask != null && _lastCarTask.Request.IsDone && !_initNPCTask.Request.IsDone)
            {
                // NPCManager is initialised before OnCompleted, so the NPC callback can already
                // spawn cars for the user.
                NPCManager.Instance.Init();
                _initNPCTask.OnCompleted();
            }

            // Checked again because PlayState_OnNPCInited clears _taskMgr and may have run in the
            // steps above; progress then stays at the 1 that it set.
            if (_taskMgr != null)
            {
                float progress = 0f;
                for (int i = 0; i < _loadTasks.Count; i++)
                {
                    // Average over all tasks: 12 queued with 6 finished and the rest at 0 gives
                    // 0.5. The count is at least 1 because the scene task is always queued.
                    progress += _loadTasks[i].Request.Progress;
                }
                RefreshProgress(progress / _loadTasks.Count);
            }
        }

        if (gameRule != null)
        {
            // From loading onward, NPCManager idles every frame, and the rules too once they
            // exist.
            gameRule.OnIdle();
        }
        NPCManager.Instance.OnIdle();

        //结算时对局停下: 排名和奖励不再变
        if (_settlementDlg != null && _settlementDlg.activeSelf)
        {
            // Cleared so this pause runs only once per match; the next match reassigns it when
            // loading ends.
            _settlementDlg = null;
            NPCManager.Instance.Pause();
            List<Character> characters = CharacterManager.Instance.Characters;
            for (int i = 0; i < characters.Count; i++)
            {
                characters[i].Pause();
            }
        }
    }

    public override void OnRefreshGraphic()
    {
        if (PlayerCamera.CpMainCamera != null)
        {
            PlayerCamera.RefreshGraphic(localData.Archive.GraphicsQuality);
        }
    }

    //同一车型只预载一次
    private void AddLoadTask(Task task)
    {
        // A task already in the list (by Equals) is neither counted again in the progress average
        // nor handed to the manager a second time.
        if (_loadTasks.Contains(task))
            return;
        _loadTasks.Add(task);
        _taskMgr.AddTask(task);
    }

    private CreateCarTask AddCarTask(CharacterSetting setting, System.Action<int> onCreated)
    {
        CreateCarTask task = new CreateCarTask();
        task.Setting = setting;
        task.CreatedEvent = onCreated;
        AddLoadTask(task);
        return task;
    }

    private void RefreshProgress(float progress)
    {
        // Writes the loading fraction, 0 to 1, to ProgressData and notifies it.
        progressData.ProgressValue = progress;
        progressData.Notify();
    }

    //关卡中按名称查找的物体: 网格图、玩家出生点、交通出生点
    private void PlayState_OnLevelCreated(string sceneName)
    {
        // GameObject.Find returns null when no active object has this name, and .transform then
        // throws.
        _tfLevel = GameObject.Find(_levelName).transform;

        Game.App.CpGridGraph = _tfLevel.GetComponent<GridGraph>();
        Game.App.CpGridGraph.Init();

        Game.App.DpPlayers.Clear();
        for (int i = 0; i < PlayerCount; i++)
        {
            // Transform.Find gives null for a missing child, and that null is then stored in the
            // list.
            Game.App.DpPlayers.Add(_tfLevel.Find("DP_Players/" + i));
        }
        Game.App.DpNPCs.Clear();
        for (int i = 0; i < NPCPointCount; i++)
        {
            Game.App.DpNPCs.Add(_tfLevel.Find("DP_NPCs/" + i));
        }

        //玩家自己的出生点, 其余依次分给其他玩家
        Game.App.CurrentDpPlayerIndex = Random.Range(0, PlayerCount);
        // Car tasks take consecutive points modulo PlayerCount from the random start: start 3
        // gives the user point 3 and the opponents 4, 0, 1 and 2, so no two of the five cars share
        // a point.
        int next = Game.App.CurrentDpPlayerIndex;
        for (int i = 0; i < _loadTasks.Count; i++)
        {
            CreateCarTask carTask = _loadTasks[i] as CreateCarTask;
            if (carTask != null)
            {
                Transform dp = Game.App.DpPlayers[next % PlayerCount];
                carTask.Position = dp.position;
                carTask.Rotation = dp.rotation;
                next++;
            }
        }
    }

    private void PlayState_OnUserCreated(int uid)
    {
        CpUser = CharacterManager.Instance.GetCharacter(uid);
        CpUser.ChangeColor(CpUser.Setting.PaintColor);
    }

    private void PlayState_OnOtherPlayerCreated(int uid)
    {
        Character character = CharacterManager.Instance.GetCharacter(uid);
        character.ChangeColor(character.Setting.PaintColor);
        // Opponents are kept in creation order; the countdown callback enables their control.
        OtherPlayers.Add(character);
    }

    private void PlayState_OnNPCInited()
    {
        // Loading is over; nulling these stops Update's task and progress handling.
        _taskMgr = null;
        _initNPCTask = null;
        _lastCarTask = null;

        if (AttachCount > 0)
        {
            NPCManager.Instance.SpawnCarForPlayer(CpUser, AttachCount);
        }

        // The camera follows the user's car; OnRefreshGraphic right after applies the stored
        // graphics quality to it.
        PlayerCamera.Init(CpUser);
        PlayerCamera.Cp.StartPlay = true;
        OnRefreshGraphic();

        // The rules are set up now but only started by Play when the countdown ends.
        gameRule = new GameRule();
        gameRule.Init();

        // Set to 1 directly because Update no longer averages once _taskMgr is null.
        RefreshProgress(1f);
        Game.UIPanelMgr.HidePanel(UILoadingPanel.ID);
        Game.UIPanelMgr.ShowPanel(UIHUDPanel.ID);
        Game.UIPanelMgr.ShowPanel(UIHUDPopupPanel.ID);
        //结算窗口在结束时才显示
        _settlementDlg = Game.UIPanelMgr.PanelRoot.Find("UIHUDPopupPanel/SettlementDlg").gameObject;
        // Hidden until the match ends; Update watches for it to become active again.
        _settlementDlg.SetActive(false);

        // Control goes to the user and every opponent only in this callback, after the countdown,
        // together with starting the rules and NPC traffic.
        hudPanel.BeginCountdown(3, 1f, () =>
        {
            gameRule.Play();
            NPCManager.Instance.Start();

            CpUser.CanControl = true;
            for (int i = 0; i < OtherPlayers.Count; i++)
            {
                OtherPlayers[i].CanControl = true;
            }
        });
    }
}
