/*
 * Holds the managers as static properties and drives them from Core.Update, which the caller runs
 * once per frame. The static constructor builds a first set, so the properties are never null.
 * InitAsync clears the waits, replaces every manager, optionally initialises the script layer, and
 * stores a callback that the next Update fires after the managers have ticked once.
 */
using System;
using UnityEngine;

namespace Base
{
    public class CoreSetting
    {
        //常驻的根物体, 对象池默认放在它下面
        public GameObject RootObject;
        //是否启用Lua
        public bool ExecuteLua;
    }

    //核心: 各管理器, 每帧由Core.Update驱动
    public static class Core
    {
        private static Action _onInited;

        public static AssetManager AssetMgr { get; private set; }
        public static ADSManager ADSMgr { get; private set; }
        public static IAPManager IAPMgr { get; private set; }
        public static PoolManager PoolMgr { get; private set; }
        public static ScriptImpl ScriptImpl { get; private set; }

        static Core()
        {
            CreateManagers(null);
        }

        //重置所有管理器和等待, 下一次Update时完成并回调
        public static void InitAsync(CoreSetting setting, Action onCompleted)
        {
            Utility.ClearWaits();
            // Fresh managers mean anything registered on the old ones, such as ad or purchase
            // platforms and queued loads, is dropped.
            CreateManagers(null != setting.RootObject ? setting.RootObject.transform : null);

            if (setting.ExecuteLua)
            {
                ScriptImpl.Init();
            }

            // A second InitAsync before the next Update replaces this callback, and the first one
            // then never runs.
            _onInited = onCompleted;
        }

        public static void Update()
        {
            Utility.UpdateWaits();
            AssetMgr.Update();
            ADSMgr.Update();
            IAPMgr.Update();

            if (null != _onInited)
            {
                // Cleared before it is invoked, so it fires once, and an InitAsync called from
                // inside it leaves its new callback in place for the following Update.
                Action onInited = _onInited;
                _onInited = null;
                onInited();
            }
        }

        private static void CreateManagers(Transform root)
        {
            AssetMgr = new AssetManager();
            ADSMgr = new ADSManager();
            IAPMgr = new IAPManager();
            PoolMgr = new PoolManager(root);
            ScriptImpl = new ScriptImpl();
        }
    }
}
