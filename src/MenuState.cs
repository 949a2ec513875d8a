/*
 * Runs the menu. On Enter it loads player and local data once, rebuilds the car list, and queues
 * three tasks that run in order: create the scene, preload the current car's asset, then create a
 * display car. Update drives that queue; the scene callback keeps the scene root and orbit. The
 * car callback pauses the car, attaches the camera and shows the common and main menu panels. Exit
 * undoes all of this, and SwitchCarModel restyles the display car in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Base;

//菜单状态: 场景、展示车辆、镜头, 然后主菜单
public class MenuState : State
{
    public static int ID = 652270001;

    public enum Status
    {
        Menu,
        MainMenu,
        Garage,
    }

    public Status CurrentStatus = Status.Menu;

    /// <summary>
    /// One entry per car asset ID from CarCfg, in config order; CharacterIndex indexes into it.
    /// </summary>
    public List<CarArchiveObject> CharacterArchiveObjList = new List<CarArchiveObject>();
    public int CharacterIndex;
    /// <summary>
    /// Null until the car task completes, and again after Exit.
    /// </summary>
    public Character CpCharacter;

    public CPlayerCamera PlayerCamera = new CPlayerCamera();
    public SceneOrbit CpSceneOrbit;

    public string SceneName = "MenuScene";

    private TaskManager _taskMgr;
    private Transform _tfScene;
    private PlayerData playerData;
    private LocalData localData;

    /// <summary>
    /// Panels that Exit hides if they are still showing.
    /// </summary>
    private static readonly int[] MenuPanelIDs =
    {
        UICommonPanel.ID, UIMainMenuPanel.ID, UIGaragePanel.ID, UIStorePanel.ID, UIOptionsPanel.ID, UIDailyRewardPanel.ID, UIVideoRewardPanel.ID
    };

    public MenuState() : base(ID)
    {
    }

    public override void Enter()
    {
        if (playerData == null)
        {
            playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);
        }
        if (localData == null)
        {
            localData = (LocalData)Framework.Model.GetData(LocalData.ID);
        }

        CurrentStatus = Status.Menu;
        RefreshArchiveObjList();

        CarArchive carArchive;
        playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out carArchive);
        CharacterSetting setting = CarCfg.GetPlayerSetting(carArchive);
        // MAX leaves the display car without a controller.
        setting.ControlType = CharacterSetting.CharacterControlType.MAX;

        // A fresh queue is made on each Enter; the order matters, since each task starts only
        // after the one before it is done.
        _taskMgr = new TaskManager();

        CreateSceneTask sceneTask = new CreateSceneTask();
        sceneTask.SceneName = SceneName;
        sceneTask.SceneCreatedEvent = MenuState_OnSceneCreated;
        _taskMgr.AddTask(sceneTask);

        _taskMgr.AddTask(new PreloadCarTask(setting.AssetName));

        CreateCarTask carTask = new CreateCarTask();
        carTask.Setting = setting;
        carTask.CreatedEvent = MenuState_OnCarCreated;
        _taskMgr.AddTask(carTask);

        // Start runs the first Update now, so the scene task starts this frame.
        _taskMgr.Start();
    }

    public override void Exit()
    {
        for (int i = 0; i < MenuPanelIDs.Length; i++)
        {
            UIPanel panel = Game.UIPanelMgr.GetPanel(MenuPanelIDs[i]);
            if (panel != null && panel.IsShowing)
            {
                Game.UIPanelMgr.HidePanel(MenuPanelIDs[i]);
            }
        }

        // Unfinished tasks are no longer updated after this.
        _taskMgr = null;

        if (CpCharacter != null)
        {
            CharacterManager.Instance.DestroyCharacter(CpCharacter.UID);
            CpCharacter = null;
        }

        if (PlayerCamera.Obj != null)
        {
            PlayerCamera.Cp.SetTarget(null);
            PlayerCamera.Obj.SetActive(false);
            PlayerCamera.UnInit();
        }

        CpSceneOrbit = null;
        if (_tfScene != null)
        {
            // Only Start is called on this task; it is not queued or updated afterwards.
            new DestroySceneTask(_tfScene).Start();
            _tfScene = null;
        }
    }

    public override void Update()
    {
        if (_taskMgr != null)
        {
            _taskMgr.Update();
        }
    }

    public override void OnRefreshGraphic()
    {
        // The camera exists only after the car callback, so refreshes before that are skipped.
        if (PlayerCamera.CpMainCamera != null)
        {
            PlayerCamera.RefreshGraphic(localData.Archive.GraphicsQuality);
        }
    }

    //展示车辆换成此存档的车型和颜色
    public void SwitchCarModel(CarArchive carArchive, Action onCompleted)
    {
        // If no entry has this AssetID, CharacterIndex stays unchanged.
        for (int i = 0; i < CharacterArchiveObjList.Count; i++)
        {
            if (CharacterArchiveObjList[i].AssetID == carArchive.AssetID)
            {
                CharacterIndex = i;
                break;
            }
        }

        if (CpCharacter != null)
        {
            CharacterSetting setting = CarCfg.GetPlayerSetting(carArchive);
            // The setting fields are copied onto the live character instead of creating a new one,
            // and ChangeColor runs after ChangeModel so the color goes onto the new model.
            CpCharacter.ChangeModel(setting.AssetName);
            CpCharacter.Setting.PaintColor = setting.PaintColor;
            CpCharacter.Setting.Attribute.TopSpeed = setting.Attribute.TopSpeed;
            CpCharacter.Setting.Attribute.Count = setting.Attribute.Count;
            CpCharacter.ChangeColor(setting.PaintColor);
        }

        if (onCompleted != null)
        {
            // Runs synchronously, after the swap.
            onCompleted();
        }
    }

    public void RefreshCurrentCharacter()
    {
        // CharacterIndex must be within the list; the entry's indices and color are copied into a
        // throwaway archive.
        CarArchiveObject obj = CharacterArchiveObjList[CharacterIndex];
        CarArchive carArchive = new CarArchive();
        carArchive.AssetID = obj.AssetID;
        carArchive.CountIndex = obj.CountIndex;
        carArchive.TopSpeedIndex = obj.TopSpeedIndex;
        carArchive.PaintColorIndex = obj.PaintColorIndex;
        carArchive.PaintColor_r = obj.PaintColor_r;
        carArchive.PaintColor_g = obj.PaintColor_g;
        carArchive.PaintColor_b = obj.PaintColor_b;
        SwitchCarModel(carArchive, null);
    }

    //Car.csv每辆车一项, 已拥有的取自玩家存档
    private void RefreshArchiveObjList()
    {
        CharacterArchiveObjList.Clear();
        // Stays 0 when the current car is not in the config.
        CharacterIndex = 0;

        List<int> assetIDs = CarCfg.GetAssetIDs();
        for (int i = 0; i < assetIDs.Count; i++)
        {
            CarArchiveObject obj = new CarArchiveObject();
            obj.AssetID = assetIDs[i];
            obj.AssetName = (string)CarCfg.GetCfg(assetIDs[i])[(int)CarCfg.Key.AssetName];

            CarArchive carArchive;
            playerData.GetCarArchive(assetIDs[i], out carArchive);
            // Cars without an archive keep default indices and color channels.
            if (carArchive != null)
            {
                obj.CountIndex = carArchive.CountIndex;
                obj.TopSpeedIndex = carArchive.TopSpeedIndex;
                obj.PaintColorIndex = carArchive.PaintColorIndex;
                obj.PaintColor_r = carArchive.PaintColor_r;
                obj.PaintColor_g = carArchive.PaintColor_g;
                obj.PaintColor_b = carArchive.PaintColor_b;
            }

            if (assetIDs[i] == playerData.Archive.CurrentCarAssetID)
            {
                CharacterIndex = i;
            }
            CharacterArchiveObjList.Add(obj);
        }
    }

    private void MenuState_OnSceneCreated(string sceneName)
    {
        // Looks up the root object by SceneName, not by the callback argument, and expects it to
        // exist.
        _tfScene = GameObject.Find(SceneName).transform;
        CpSceneOrbit = _tfScene.GetComponentInChildren<SceneOrbit>();
    }

    private void MenuState_OnCarCreated(int uid)
    {
        CpCharacter = CharacterManager.Instance.GetCharacter(uid);
        //展示用: 不行驶
        CpCharacter.Pause();

        PlayerCamera.Init(CpCharacter);
        PlayerCamera.Cp.StartPlay = false;
        // Applies the graphics quality now that the camera exists.
        OnRefreshGraphic();

        //等待框和消息框所在的公共面板
        Game.UIPanelMgr.ShowPanel(UICommonPanel.ID);
        Game.UIPanelMgr.ShowPanel(UIMainMenuPanel.ID);
    }
}
