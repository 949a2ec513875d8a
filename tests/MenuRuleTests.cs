// The rules under the menu's jobs: App.Pay, the currencies, the car rating, the daily and video rewards' days.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuRuleTests
{
    // A store that answers paid: lives among the tests alone.
    class PaidStore : Base.IAP
    {
        /// <summary>
        /// Registered under the game's IAP id, it marks itself initialised and answers each
        /// purchase with success for the asked SKU, so Pay in the store currency can succeed.
        /// </summary>
        public PaidStore() : base(GlobalSetting.IAP_ID) { }

        public override void OnRegister(List<string> skuIDs, List<int> skuTypes) { _initialized = true; }

        public override void Purchase(string skuID, Action<int, string> callback)
        {
            callback((int)Base.CommonDefinition.EPURCHASE_RESPONSE.SUCCESS, skuID);
        }
    }

    /// <summary>
    /// The same lookup MenuTests uses, reading the player data from the framework model.
    /// </summary>
    static PlayerData Player { get { return MenuTests.Player; } }

    /// <summary>
    /// Calls App.Pay, checks the callback echoes the asked currency type and count, collects each
    /// answer, then advances the clock; the list shows whether Pay answered at once, later, never
    /// or more than once.
    /// </summary>
    static List<bool> Pay(int currencyType, int currencyCount, float thenSeconds = 0f)
    {
        var answers = new List<bool>();
        Game.App.Pay(currencyType, currencyCount, (ok, type, count) =>
        {
            Assert.Equal(currencyType, type);
            Assert.Equal(currencyCount, count);
            answers.Add(ok);
        });
        Engine.Run(thenSeconds);
        return answers;
    }

    [Fact]
    public void PayWithEnoughAnswersAtOnceAndLeavesTheBalanceToTheCaller()
    {
        GameRun.Start();
        Player.ChangeCurrency((int)CurrencyType.Silver, 50);
        // Enough silver answers true at once, yet the balance stays 50: Pay only checks and leaves
        // spending to the caller, and no store opens.
        Assert.Equal(new[] { true }, Pay((int)CurrencyType.Silver, 50));
        Assert.Equal(50, Player.Archive.CurrencySilver);
        Assert.False(GameRun.Panel<UIStorePanel>(UIStorePanel.ID).IsShowing);
    }

    [Fact]
    public void PayShortWithAnOfferOpensThePurchaseDialogAndBackReportsTheCancelOnce()
    {
        GameRun.Start();
        Player.ChangeCurrency((int)CurrencyType.Silver, 30);
        // 30 silver against 130 is 100 short, shown in the dialog title, and the offered item
        // holds 550 silver; no answer comes while the dialog is open.
        List<bool> answers = Pay((int)CurrencyType.Silver, 130, 0.5f);
        Assert.Empty(answers);
        Assert.True(MenuTests.Shown("UIStorePanel/PurchaseDlg"));
        Assert.Equal("100 <sprite=1>", MenuTests.Rich("UIStorePanel/PurchaseDlg/Frame/Title/Currency/Text"));
        Assert.Equal("550 <sprite=1>", MenuTests.Rich("UIStorePanel/PurchaseDlg/Frame/Content/Item_Prefab/Title/Currency/Text"));

        // Backing out answers false; a purchase callback arriving afterwards must not answer
        // again, so the list holds exactly one false.
        GameRun.Tap("UIStorePanel/PurchaseDlg/Frame/Title/BT_Back");
        GameRun.Panel<UIStorePanel>(UIStorePanel.ID).InAppPurchaseCallback(true);
        Assert.Equal(new[] { false }, answers);
        Assert.False(GameRun.Panel<UIStorePanel>(UIStorePanel.ID).IsShowing);
    }

    [Fact]
    public void PayShortWithoutAnOfferFailsAtOnce()
    {
        GameRun.Start();
        // No gold item covers a shortfall of 100000, so Pay answers false at once and the store
        // stays closed.
        Assert.Equal(new[] { false }, Pay((int)CurrencyType.Gold, 100000));
        Assert.False(GameRun.Panel<UIStorePanel>(UIStorePanel.ID).IsShowing);
    }

    [Fact]
    public void PayInTheStoreFailsWithTheMessageUnlessTheStoreAnswersPaid()
    {
        GameRun.Start();
        // Paying in the IAP currency goes through the store: the waiting dialog shows, and before
        // any paying store is registered the answer after a second is false, the failure message
        // shows and the waiting dialog closes.
        List<bool> answers = Pay((int)CurrencyType.IAP, 17);
        Assert.True(MenuTests.Shown("UICommonPanel/WaittingDlg"));
        Engine.Run(1f);
        Assert.Equal(new[] { false }, answers);
        Assert.Equal("Purchase failed", GameRun.Text("UICommonPanel/MessageBoxDlg/Frame/Content/TX_Desc"));
        Assert.False(MenuTests.Shown("UICommonPanel/WaittingDlg"));

        // With PaidStore registered under the IAP id, the same Pay answers true without the clock
        // advancing.
        Base.Core.IAPMgr.RegisterIAP(new PaidStore(), new List<string>(), new List<int>());
        Assert.Equal(new[] { true }, Pay((int)CurrencyType.IAP, 17));
    }

    [Fact]
    public void CheckCurrencyGivesTheShortfallAndChangeCurrencyAddsAndSavesPerType()
    {
        GameRun.Start();
        int need;
        // Types 0 to 2 each get 40 + type: checking that amount passes with need 0, checking 100
        // fails with need 60 - type (gold's 42 leaves 58), and taking 10 leaves 30, 31 and 32,
        // which the saved archive must hold.
        for (int type = 0; type <= 2; type++)
        {
            Player.ChangeCurrency(type, 40 + type);
            Assert.True(Player.CheckCurrency(type, 40 + type, out need));
            Assert.Equal(0, need);
            Assert.False(Player.CheckCurrency(type, 100, out need));
            Assert.Equal(60 - type, need);
            Player.ChangeCurrency(type, -10);
        }
        // The IAP currency passes the check for 100 with no balance put in.
        Assert.True(Player.CheckCurrency((int)CurrencyType.IAP, 100, out need));

        PlayerArchive saved = App.LoadArchive<PlayerArchive>(Player.SaveKey);
        Assert.Equal(new[] { 30, 31, 32 }, new[] { saved.CurrencyCopper, saved.CurrencySilver, saved.CurrencyGold });
    }

    [Fact]
    public void RatingRunsFromOneForTheFirstCarToSixForTheLastFullyUpgraded()
    {
        GameRun.Start();
        // The rating spans 1 to 6: car 1 with no upgrades gives 1, car 3 with both indices at 4
        // gives 6, and car 2 sits between by the sum written out, 1 + 5 × 0.2083 ≈ 2.04, which the
        // garage shows as 2.0.
        Assert.Equal(1f, CarCfg.GetRating(new CarArchive { AssetID = 1 }), 3);
        Assert.Equal(1f + 5f * (0.5f * 10 / 60 + 0.5f * 1 / 4), CarCfg.GetRating(new CarArchive { AssetID = 2 }), 3);
        Assert.Equal(6f, CarCfg.GetRating(new CarArchive { AssetID = 3, CountIndex = 4, TopSpeedIndex = 4 }), 3);
    }

    // Sign-on times relative to the next 5 o'clock: "hours" before now, minus whole days.
    static bool CanSignOnAfter(double hoursAgo, int signOns = 1)
    {
        // Fills the archive with signOns equal times hoursAgo before now, then asks the daily
        // panel; CanSignOn can also cut the list down, which the test reads afterwards.
        Player.Archive.SignOnTimes.Clear();
        for (int i = 0; i < signOns; i++)
        {
            Player.Archive.SignOnTimes.Add(DateTime.Now.AddHours(-hoursAgo).ToBinary());
        }
        return GameRun.Panel<UIDailyRewardPanel>(UIDailyRewardPanel.ID).CanSignOn();
    }

    [Fact]
    public void SignOnIsDueFromFiveOClockAfterTheLastAndMissedDaysStartAgain()
    {
        GameRun.Start();
        // 29 hours ago is due and the three entries stay; 5 hours ago is not due and the list
        // stays; 53 hours ago is not due and the list starts again from a single entry about a day
        // back; more entries than reward days also starts again from one.
        Assert.True(CanSignOnAfter(5 + 24, 3));
        Assert.Equal(3, Player.Archive.SignOnTimes.Count);

        Assert.False(CanSignOnAfter(5, 3));
        Assert.Equal(3, Player.Archive.SignOnTimes.Count);

        Assert.False(CanSignOnAfter(5 + 48, 3));
        Assert.Single(Player.Archive.SignOnTimes);
        Assert.Equal(DateTime.Now.AddDays(-1), Player.GetLastSignOnTime(), TimeSpan.FromMinutes(1));

        Assert.False(CanSignOnAfter(5 + 24, DailyRewardCfg.GetIDs().Count + 1));
        Assert.Single(Player.Archive.SignOnTimes);
    }

    [Fact]
    public void VideoRewardsUsedUpStartAgainTheNextDay()
    {
        GameRun.Start();
        UIVideoRewardPanel panel = GameRun.Panel<UIVideoRewardPanel>(UIVideoRewardPanel.ID);
        int all = VideoRewardCfg.GetIDs().Count;
        // All rewards recorded 5 hours ago leave none today and opening the panel keeps the index
        // at the count; recorded a day earlier, opening the panel resets the index to 0 and a
        // reward can be taken.
        Player.GetVideoReward(DateTime.Now.AddHours(-5), all);
        Assert.False(panel.CanGet());
        GameRun.Tap("UIMainMenuPanel/Bottom/Button-VideoReward");
        Assert.Equal(all, Player.Archive.VideoRewardIndex);
        GameRun.Tap("UIVideoRewardPanel/RewardDlg/BT_Back");

        Player.GetVideoReward(DateTime.Now.AddHours(-5).AddDays(-1), all);
        GameRun.Tap("UIMainMenuPanel/Bottom/Button-VideoReward");
        Assert.Equal(0, Player.Archive.VideoRewardIndex);
        Assert.True(panel.CanGet());
    }

    [Fact]
    public void AutoGraphicsQualityStepsDownOnALowFrameRateOnceItsGateIsOpen()
    {
        GameRun.Start();
        // Quality starts at 3. With a fixed step of 0.1 s nothing changes over 3 s while
        // StartAutoGraphicsQuality is off; once it is on, quality drops to 2 and then to 1, and
        // the second drop is saved. The finally puts both statics back, since later tests share
        // them.
        LocalData local = (LocalData)Base.Framework.Model.GetData(LocalData.ID);
        Assert.Equal(3, local.Archive.GraphicsQuality);
        try
        {
            Engine.FixedStep = 0.1f;
            Engine.Run(3f);
            Assert.Equal(3, local.Archive.GraphicsQuality);

            App.StartAutoGraphicsQuality = true;
            Engine.Run(3f);
            Assert.Equal(2, local.Archive.GraphicsQuality);
            Engine.Run(5.5f);
            Assert.Equal(1, App.LoadArchive<LocalArchive>(local.SaveKey).GraphicsQuality);
        }
        finally
        {
            App.StartAutoGraphicsQuality = false;
            Engine.FixedStep = 0.02f;
        }
    }
}
