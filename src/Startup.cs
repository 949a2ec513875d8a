/*
 * Starts the core engine asynchronously. When it is ready, this registers ad and purchase
 * providers, using product ids and currency amounts read from the store config, then hands control
 * to Main.lua or the Main component. Core.Update runs every frame, but the task manager runs only
 * after Start creates it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Base;

public class Startup : MonoBehaviour
{
    float _time;
    TaskManager _taskMgr;

    public int FPSLimit = -1;
    public bool ExecuteLua = true;

    void Awake()
    {
        DontDestroyOnLoad(this);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;

        // A FPSLimit of zero or the default -1 leaves Unity's frame rate unchanged.
        if (FPSLimit > 0)
        {
            Application.targetFrameRate = FPSLimit;
        }
    }

    void Start()
    {
        Init();
        _taskMgr = new TaskManager();
    }

    void Update()
    {
        Core.Update();

        if (_taskMgr != null)
        {
            _taskMgr.Update();
        }
    }

    void Init()
    {
        CoreSetting setting = new CoreSetting();
        setting.RootObject = this.gameObject;
        setting.ExecuteLua = ExecuteLua;
        Core.InitAsync(setting, delegate()
        {
            OnAppInit();
        });
    }

    /// <summary>
    /// Income providers are registered before any game code starts, so Main.lua or Main can use
    /// them straight away.
    /// </summary>
    void OnAppInit()
    {
        InitIncome();

        if (ExecuteLua)
        {
            Core.ScriptImpl.DoFile("Main.lua");
            Core.ScriptImpl.CallFunction("Main");
        }
        else
        {
            gameObject.AddComponent<Main>();
        }
    }

    void InitIncome()
    {
        Core.ADSMgr.RegisterADS(new TestADS());
        Core.ADSMgr.RegisterADS(new AdMobADS());
        Core.ADSMgr.RegisterADS(new UnityADS());


        StoreCfg.Init();
        List<string> productIdList = new List<string>();
        List<int> currencyCountList = new List<int>();
        List<int> ids = StoreCfg.GetIDs();
        // Both lists are filled in the same order, so index i in each belongs to the same store
        // entry. The casts throw if fields 4 or 5 hold other types.
        for (int i = 0; i < ids.Count; i++)
        {
            IDictionary<int, object> storeCfg = StoreCfg.GetCfg(ids[i]);
            productIdList.Add((string)storeCfg[4]);
            currencyCountList.Add((int)storeCfg[5]);
        }
        Core.IAPMgr.RegisterIAP(new TestIAP(), productIdList, currencyCountList);
        Core.IAPMgr.RegisterIAP(new UnityIAP(), productIdList, currencyCountList);
    }

}
