/*
 * Checks the Base framework's building blocks one at a time: the task queue, timed callbacks,
 * notification from data to mediators, the CSV reader and the config tables read through it.
 * Framework, the Cfg tables and Time are shared statics, and the tests run one after another, so
 * each test initialises what it uses before touching it.
 */
using System.Collections.Generic;
using System.IO;
using Base;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    /// <summary>
    /// A task that logs when the manager starts it and stays unfinished until Finish sets
    /// Request.IsDone, so the test decides when the manager may move on.
    /// </summary>
    class StepTask : Task
    {
        public List<string> Log;
        public string Name;
        public override void Start() { base.Start(); Log.Add(Name + " start"); }
        public void Finish() { Log.Add(Name + " done"); Request.IsDone = true; }
    }

    [Fact]
    public void TaskManagerRunsOneTaskAtATimeInOrder()
    {
        var log = new List<string>();
        var first = new StepTask { Log = log, Name = "a" };
        var second = new StepTask { Log = log, Name = "b" };
        var manager = new TaskManager();
        manager.AddTask(first);
        manager.AddTask(second);

        // Two updates while the first task is unfinished: the second task must not start, so the
        // log holds only the first start.
        manager.Update();
        manager.Update();
        Assert.Equal(new[] { "a start" }, log);
        // Finish logs and marks the request done; a single Update afterwards is expected to start
        // b, so the manager moves to the next queued task within one tick.
        first.Finish();
        manager.Update();
        Assert.Equal(new[] { "a start", "a done", "b start" }, log);
    }

    [Fact]
    public void WaitForTimeFiresOnTheStandInClock()
    {
        GameRun.Start();
        object state = new object();
        object seen = null;
        float start = Time.time;
        // The callback gets a result whose AsyncState is the object passed here, which lets the
        // test tell that this call fired.
        Utility.WaitForTime(2f, ar => seen = ar.AsyncState, state);

        // 1.9 s is short of the 2 s wait, so nothing fires; the extra 0.2 s crosses it, and
        // Time.time must then have moved between 2 and 2.2 s from the start.
        Engine.Run(1.9f);
        Assert.Null(seen);
        Engine.Run(0.2f);
        Assert.Same(state, seen);
        Assert.InRange(Time.time - start, 2f, 2.2f);
    }

    /// <summary>
    /// A mediator whose observed ids are its own mutable Watched list and which records every id it
    /// is notified of.
    /// </summary>
    class Watcher : Mediator
    {
        public List<int> Watched = new List<int>();
        public List<int> Heard = new List<int>();
        public Watcher(int id) : base(id) { }
        public override List<int> ObserveDataIDs() { return Watched; }
        public override void OnNotified(int dataID) { Heard.Add(dataID); }
    }

    [Fact]
    public void NotifyReachesOnlyTheMediatorsThatObserveTheData()
    {
        // Init runs before any registration, since the Model and View used below are reached
        // through Framework.
        Framework.Init();
        var data = new Data(77);
        Framework.Model.RegisterData(data);
        var observer = new Watcher(1);
        observer.Watched.Add(77);
        var other = new Watcher(2);
        other.Watched.Add(78);
        Framework.View.RegisterMediator(observer);
        Framework.View.RegisterMediator(other);

        // Notifying data 77 should reach only the mediator listing 77; the one watching 78 hears
        // nothing.
        data.Notify();

        Assert.Equal(new[] { 77 }, observer.Heard);
        Assert.Empty(other.Heard);
    }

    [Fact]
    public void CsvReaderHonoursQuotesAndBothLineEnds()
    {
        // The file mixes a quoted field holding a comma and doubled quotes with CRLF and LF
        // endings; the reader should return four rows, the two header lines and two data rows,
        // turn each doubled quote into one and keep no line-end characters in the fields.
        string path = Path.Combine(GameRun.NewSaveFolder(), "t.csv");
        File.WriteAllText(path, "ID,Text\nint,text\n7,\"a, \"\"quoted\"\" text\"\r\n8,plain\n");

        List<List<string>> rows = CSVHelper.ReadCSVFile(path);

        Assert.Equal(4, rows.Count);
        Assert.Equal(new[] { "7", "a, \"quoted\" text" }, rows[2]);
        Assert.Equal(new[] { "8", "plain" }, rows[3]);
    }

    [Fact]
    public void CfgReadersParseTheTablesRows()
    {
        // Rows are maps from the Key enum values to cells already converted to their types, e.g.
        // PaintColor as a list of four Colors, the first white; an unknown id such as -5 gives an
        // empty map, not null.
        CarCfg.Init();
        StoreCfg.Init();
        int first = CarCfg.GetAssetIDs()[0];
        IDictionary<int, object> car = CarCfg.GetCfg(first);
        Assert.Equal(first, car[(int)CarCfg.Key.AssetID]);
        Assert.Equal(4, ((List<Color>)car[(int)CarCfg.Key.PaintColor]).Count);
        Assert.Equal(new Color(1, 1, 1, 1), ((List<Color>)car[(int)CarCfg.Key.PaintColor])[0]);
        Assert.Empty(CarCfg.GetCfg(-5));

        IDictionary<int, object> removeAds = StoreCfg.GetCfg(GlobalSetting.RemoveAds_StoreID);
        Assert.Equal(GlobalSetting.RemoveAds_StoreID, removeAds[(int)StoreCfg.Key.StoreID]);
        Assert.IsType<string>(removeAds[(int)StoreCfg.Key.SKU_ID]);
        Assert.IsType<int>(removeAds[(int)StoreCfg.Key.SKU_Type]);
        // Looking up the row's SKU must lead back to the same store id.
        Assert.Equal(GlobalSetting.RemoveAds_StoreID, StoreCfg.GetStoreIDWithSkuID((string)removeAds[(int)StoreCfg.Key.SKU_ID]));
    }

    [Fact]
    public void StoreOfferIsTheSmallestItemOfThatCurrencyAboveTheShortfall()
    {
        StoreCfg.Init();
        int count;
        // For a shortfall of 60 gold the SKU should be that of the smallest gold item holding more
        // than 60; the loop checks every gold row above 60 holds at least the returned count.
        string sku = StoreCfg.GetSkuIDWithStoreCount((int)StoreUI.StoreType.Gold, 60, out count);
        Assert.Equal(StoreCfg.GetIDs().Find(id => (string)StoreCfg.GetCfg(id)[(int)StoreCfg.Key.SKU_ID] == sku), StoreCfg.GetStoreIDWithSkuID(sku));
        Assert.True(count > 60);
        foreach (int id in StoreCfg.GetIDs())
        {
            IDictionary<int, object> row = StoreCfg.GetCfg(id);
            if ((int)row[(int)StoreCfg.Key.Store_Type] == (int)StoreUI.StoreType.Gold && (int)row[(int)StoreCfg.Key.Store_Count] > 60)
            {
                Assert.True((int)row[(int)StoreCfg.Key.Store_Count] >= count);
            }
        }

        // A shortfall no gold item covers gives an empty SKU and a count of 0; store type 4 also
        // gives an empty SKU.
        Assert.Equal(string.Empty, StoreCfg.GetSkuIDWithStoreCount((int)StoreUI.StoreType.Gold, 1000000, out count));
        Assert.Equal(0, count);
        Assert.Equal(string.Empty, StoreCfg.GetSkuIDWithStoreCount(4, 1, out count));
    }
}
