/*
 * Runs computer-driven traffic through a lazily created singleton and a TaskManager queue. Start
 * queues one wave: a random number of spawn tasks, each at the next traffic node in turn and each
 * followed by a countdown, and then a wave countdown whose callback queues the next wave. Waves
 * therefore chain for as long as the queue is advanced. OnIdle advances the queue only while
 * _starting is set; Pause clears it, and so does SpawnNPC once the car cap is passed. Init must
 * run before Start or OnIdle, because it creates the task manager.
 */
using UnityEngine;
using System.Collections.Generic;
using Base;
using static Game;

//角色管理者
public class NPCManager
{
    public class CSpawnSetting
    {
        public float MaxWaveWait = 2.6f;
        public float MinWaveWait = 1.5f;
        /// <summary>
        /// Random.Range with ints excludes the upper bound, so a wave holds 90 to 99 cars.
        /// </summary>
        public int MaxCarCountPerWave = 100;
        public int MinCarCountPerWave = 90;
        /// <summary>
        /// These two waits are never set here and stay 0, so each per-car countdown lasts 0
        /// seconds.
        /// </summary>
        public float MaxCarSpawnWait;
        public float MinCarSpawnWait ;
    }

    public static NPCManager Instance
    {
        get
        {
            if (_instance == null) {
                _instance = new NPCManager();
            }
            return _instance;
        }
    }

    private static NPCManager _instance = null;

    //初始化注册任务
    public bool Init()
    {
        _taskMgr = new TaskManager();
        _taskMgr.Start();

        // Init calls the completion handler directly, which marks the request done and sets
        // _inited, so initialisation finishes during this call.
        _inited = false;
        NPCManager_OnAllCompleted(null);

        return true;
    }

    //释放
    public void UnInit()
    {
        // This only forgets the tracked cars; the task manager and its queued tasks are left
        // unchanged.
        _createdCharacters.Clear();
    }

    //临时：开始跑环
    public void Start() {
        _starting = true;
        // Each call to Start queues a new wave chain, so calling it twice runs two chains side by
        // side.
        SpawnCarWave();
    }

    //暂停
    public void Pause() {
        _starting = false;
    }

    //继续（不是跑环）
    public void Continue() {
        _starting = true;
    }

    //重启跑环
    public void Restart() {
        // Restart only re-enables the queue, as Continue does; it queues no new wave.
        _starting = true;
    }

    //每帧更新任务
    public void OnIdle() {
        if (!_starting) {
            return;
        }
        _taskMgr.Update();
    }

    //玩家生成随从车辆
    public void SpawnCarForPlayer(Character player,int count)
    {
        // Followers are created at once, not through the queue. They are placed by PutInSites only
        // after all of them are attached.
        for (int i = 0; i < count; i++)
        {
            string AssetName = player.Setting.AssetName;
            CharacterSetting setting = CarCfg.GetNPCSetting(AssetName);
            setting.AssetName = player.Setting.AssetName;
            
            var characterID = CharacterManager.Instance.CreateCharacter(setting);
            var car = CharacterManager.Instance.GetCharacter(characterID);

            SpawnNPC(car);
            player.SubordinateGroup.Attach(car);
        }

        player.SubordinateGroup.PutInSites();
    }

    public void AppendCharacter(Character player, int count = 1) {
        for (int i = 0; i < count; i++) {
            string AssetName = player.Setting.AssetName;
            CharacterSetting setting = CarCfg.GetNPCSetting(AssetName);
            setting.AssetName = player.Setting.AssetName;

            var characterID = CharacterManager.Instance.CreateCharacter(setting);
            var car = CharacterManager.Instance.GetCharacter(characterID);

            SpawnNPC(car);
            player.SubordinateGroup.Attach(car);
            // Unlike SpawnCarForPlayer, each appended car starts at the player's position and
            // begins playing at once, with no PutInSites call.
            car.ThisTransform.position = player.ThisTransform.position;
            car.Play();
        }
    }
    int TopCount = 1200;

    //生成NPC
    public void SpawnNPC(Character cha)
    {
        cha.ThisTransform.parent = Game.App.DP_NPC;
        _createdCharacters.Add(cha);
        // The list only shrinks in UnInit, so once it reaches 1201 cars, every later SpawnNPC call
        // turns spawning off again, even after Continue.
        if (_createdCharacters.Count > TopCount) {
            _starting = false;
        }
    }

    private void SpawnCarWave()
    {
        //取2个值之间的随机车辆数
        int maxCarCountPerWave = SpawnSetting.MaxCarCountPerWave;
        int minCarCountPerWave = SpawnSetting.MinCarCountPerWave;
        float maxCarSpawnWait = SpawnSetting.MaxCarSpawnWait;
        float minCarSpawnWait = SpawnSetting.MinCarSpawnWait;

        int carCount = Random.Range(minCarCountPerWave, maxCarCountPerWave);
        for (int i = 0; i < carCount; i++)
        {
            //生成AI车
            int assetIndex = Random.Range(0, NPCAssetNames.Length);
            string AssetName = NPCAssetNames[assetIndex];
            CharacterSetting setting = CarCfg.GetNPCSetting(AssetName);

            //通过任务生成
            SpawnNPCTask task = new SpawnNPCTask();
            task.Setting = setting;

            // The node index goes round in a circle: with 3 nodes, cars use 0, 1, 2 and then start
            // again at 0. It also resets if the node list has shrunk.
            if (_indexDP < 0 || _indexDP >= Game.App.DpNPCs.Count) {
                _indexDP = 0;
            }
            Transform dp = Game.App.DpNPCs[_indexDP]; _indexDP++;
            task.Position = dp.position;
            task.Rotation = dp.rotation;

            _taskMgr.AddTask(task);

            //车辆间隔
            float waitTime = Random.Range(minCarSpawnWait, maxCarSpawnWait);
            CountdownTask cdTask = new CountdownTask(waitTime,null,null);
            _taskMgr.AddTask(cdTask);
        }

        //波间隔
        float waveWait = Random.Range(SpawnSetting.MaxWaveWait, SpawnSetting.MinWaveWait);
        // The callback for this countdown queues the next wave, so a new wave begins after every
        // car task before it in the queue has been added.
        CountdownTask waveCDTask = new CountdownTask(waveWait, NPCManager_SpawnCarWaveCallback, null);
        _taskMgr.AddTask(waveCDTask);
    }

    private void AttachToGroup(List<Unit> leaders, List<Unit> units) {
        List<Unit> subList = new List<Unit>();
        for (int i = 0; i < leaders.Count; i++) {
            leaders[i].SubordinateGroup.Attach(units[0]);
            subList.Add(units[0]);
            units.RemoveAt(0);

            if (units.Count > 0) {
                leaders[i].SubordinateGroup.Attach(units[0]);
                subList.Add(units[0]);
                units.RemoveAt(0);
            } else {
                break;
            }

            if (units.Count > 0) {
                leaders[i].SubordinateGroup.Attach(units[0]);
                subList.Add(units[0]);
                units.RemoveAt(0);
            } else {
                break;
            }
        }

        if (units.Count > 0) {
            AttachToGroup(subList, units);
        }
    }

    //一波车完成之后生成下一波车的回调
    private void NPCManager_SpawnCarWaveCallback(AsyncResult ar)
    {
        SpawnCarWave();
    }

    void NPCManager_OnAllCompleted(AsyncResult ar)
    {
        //完成本次任务
        if (_request != null)
            _request.IsDone = true;

        if (null != _callback)
            _callback(_result);

        _inited = true;

    }

    //任务完成回调
    private System.Action<AsyncResult> _callback;
    private AsyncResult _result;
    private bool _inited;

    private AsyncRequest _request = new AsyncRequest();
    /// <summary>
    /// The asset is picked at random from this pool; with a single entry, every traffic car uses
    /// it.
    /// </summary>
    private string[] NPCAssetNames = { "NPC" };
    private List<Character> _createdCharacters = new List<Character>();
    private int LastSpawnIndex;
    private TaskManager _taskMgr;
    //是否启动生成车辆逻辑
    private bool _starting;
    //交通节点
    private int _indexDP;
    private CSpawnSetting SpawnSetting = new CSpawnSetting();
}
