// The menu's jobs, each driven through the panels' buttons as the host drives them.
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Paths under the panel root as GameRun.Find resolves them; Daily and Video end with a slash
    /// so an item name can follow.
    /// </summary>
    const string Bottom = "UIMainMenuPanel/Bottom";
    const string Garage = "UIGaragePanel/Middle";
    const string Options = "UIOptionsPanel/Frame/Content";
    const string Message = "UICommonPanel/MessageBoxDlg/Frame/Content/TX_Desc";
    const string Daily = "UIDailyRewardPanel/RewardDlg/Frame/Content/Scroll View/Viewport/Content/";
    const string Video = "UIVideoRewardPanel/RewardDlg/Frame/Content/Scroll View/Viewport/Content/";

    /// <summary>
    /// Fetched from the framework model on each use, so it refers to the data of the latest
    /// GameRun.Start.
    /// </summary>
    internal static PlayerData Player { get { return (PlayerData)Base.Framework.Model.GetData(PlayerData.ID); } }

    /// <summary>
    /// Text of a TextMeshPro label, where currency amounts carry sprite tags such as
    /// &lt;sprite=0&gt;.
    /// </summary>
    internal static string Rich(string path)
    {
        return GameRun.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    /// <summary>
    /// Uses activeInHierarchy, so a child under a hidden parent counts as hidden.
    /// </summary>
    internal static bool Shown(string path)
    {
        return GameRun.Find(path).gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Setting isOn fires the toggle's listeners; the 0.1 s run lets the panels react before the
    /// next check.
    /// </summary>
    internal static void Set(string path, bool on)
    {
        GameRun.Find(path).GetComponent<Toggle>().isOn = on;
        Engine.Run(0.1f);
    }

    /// <summary>
    /// Names of the store pages now shown, so a test can check that exactly one tab's page is
    /// visible.
    /// </summary>
    static string[] ShownStorePages()
    {
        return Array.FindAll(new[] { "CopperPanel", "SilverPanel", "GoldPanel", "OtherPanel" }, page => Shown("UIStorePanel/StorePanel/Middle/" + page));
    }

    /// <summary>
    /// Asks HasCar and drops the index it reports.
    /// </summary>
    internal static bool Has(int carAssetID)
    {
        int index;
        return Player.HasCar(carAssetID, out index);
    }

    [Fact]
    public void EditedNicknameIsShownAtTheNextStart()
    {
        // Both starts share one save folder, so the second is the player's next launch; the
        // nickname is committed through onEndEdit, as when typing ends.
        string folder = GameRun.NewSaveFolder();
        GameRun.Start(folder);
        InputField field = GameRun.Find("UIMainMenuPanel/Top/Nickname/InputField").GetComponent<InputField>();
        field.text = "Ace";
        field.onEndEdit.Invoke("Ace");

        GameRun.Start(folder);
        Assert.Equal("Ace", GameRun.Find("UIMainMenuPanel/Top/Nickname/InputField").GetComponent<InputField>().text);
    }

    [Fact]
    public void OptionsOpenOnAudioSaveEachChangeRelabelAndGoBack()
    {
        string folder = GameRun.NewSaveFolder();
        // A 1536 x 2048 screen, so the sizes each graphics level sets can be checked against it.
        GameRun.Start(folder, screenWidth: 1536, screenHeight: 2048);
        GameRun.Tap(Bottom + "/Menu/BT_Options");
        // Options open on the audio page with the others hidden.
        Assert.True(Shown(Options + "/Panels/AudioPanel"));
        Assert.False(Shown(Options + "/Panels/ControlPanel"));

        // Music muted, SFX at 0.25, control item 1, auto graphics off: each change lands in the
        // saved local archive while the panel is still open.
        Set(Options + "/Panels/AudioPanel/Music/Toggle", false);
        GameRun.Find(Options + "/Panels/AudioPanel/SFX/Slider").GetComponent<Slider>().value = 0.25f;
        GameRun.Tap(Options + "/Menu/Button-Control");
        GameRun.Tap(Options + "/Panels/ControlPanel/Content/Button-Item1");
        GameRun.Tap(Options + "/Menu/Button-Graphics");
        Set(Options + "/Panels/GraphicsPanel/Scroll View/Viewport/Content/Auto/Toggle", false);
        // Each quality choice resizes the screen at once: item 0 to 768 x 1024, item 1 to 1024 x
        // 1280.
        Set(Options + "/Panels/GraphicsPanel/Scroll View/Viewport/Content/TG_Item0", true);
        // the 3:4 tablet keeps its shape: Low is 768 x 1024
        Assert.Equal((768, 1024), (Screen.width, Screen.height));
        Set(Options + "/Panels/GraphicsPanel/Scroll View/Viewport/Content/TG_Item1", true);
        Assert.Equal((1024, 1280), (Screen.width, Screen.height));
        GameRun.Tap(Options + "/Menu/Button-Language");
        // Language item 2 is Traditional Chinese; both the main menu's title and the open options
        // panel's title are relabelled.
        Set(Options + "/Panels/LanguagePanel/Scroll View/Viewport/Content/TG_Item2", true);

        Assert.Equal("城市車隊", GameRun.Text("UIMainMenuPanel/Top/Title/Text"));
        Assert.Equal("設定", GameRun.Text("UIOptionsPanel/Frame/Top/Title/Text"));
        LocalArchive saved = App.LoadArchive<LocalArchive>("local");
        Assert.True(saved.AudioMusicMute);
        Assert.Equal(0.25f, saved.AudioSFXVolume);
        Assert.Equal(1, saved.ControlType);
        Assert.Equal(1, saved.GraphicsQuality);
        Assert.False(saved.GraphicsAuto);
        Assert.Equal(LocalizationCfg.Key.Traditional_Chinese, saved.Language);

        // The choices are rows: a choice turned on before can be chosen again.
        Set(Options + "/Panels/GraphicsPanel/Scroll View/Viewport/Content/TG_Item0", true);
        Set(Options + "/Panels/LanguagePanel/Scroll View/Viewport/Content/TG_Item0", true);
        saved = App.LoadArchive<LocalArchive>("local");
        Assert.Equal(0, saved.GraphicsQuality);
        Assert.Equal(LocalizationCfg.Key.English, saved.Language);
        // Choosing English again relabels the options title back to English.
        Assert.Equal("Options", GameRun.Text("UIOptionsPanel/Frame/Top/Title/Text"));

        // Back closes the options and the main menu's bottom bar shows again.
        GameRun.Tap("UIOptionsPanel/BT_Back");
        Assert.False(GameRun.Panel<UIOptionsPanel>(UIOptionsPanel.ID).IsShowing);
        Assert.True(Shown(Bottom));
    }

    [Fact]
    public void GarageGoesRoundTheCarsBuysOneAndUpgradesIt()
    {
        GameRun.Start();
        // 3300 copper: car 2 costs 3000, leaving 300; the Count upgrade costs 200, leaving 100,
        // which is short for the TopSpeed upgrade, so that one opens the purchase dialog instead
        // of charging.
        Player.ChangeCurrency((int)CurrencyType.Copper, 3300);
        GameRun.Tap(Bottom + "/Menu/BT_Garage");
        Assert.False(Shown(Bottom));

        // Left from the first car wraps round to car 3, locked until level 10; two taps right pass
        // car 1 and reach car 2, rated 2.0, priced 3,000 copper and not yet startable.
        GameRun.Tap(Garage + "/BT_Left");
        Assert.Equal((string)CarCfg.GetCfg(3)[(int)CarCfg.Key.Desc], GameRun.Text(Garage + "/CarInfo/Title/TX_CarDesc"));
        Assert.Equal("10", GameRun.Text(Garage + "/UnlockBuy/Unlock/Text-Unlock/Text-Level"));
        GameRun.Tap(Garage + "/BT_Right");
        GameRun.Tap(Garage + "/BT_Right");
        Assert.Equal((string)CarCfg.GetCfg(2)[(int)CarCfg.Key.Desc], GameRun.Text(Garage + "/CarInfo/Title/TX_CarDesc"));
        Assert.Equal("2.0", GameRun.Text(Garage + "/CarInfo/Title/CombatPoint/TX_Value"));
        Assert.Equal("3,000 <sprite=0>", Rich(Garage + "/UnlockBuy/Currency/Text"));
        Assert.False(Shown("UIGaragePanel/Bottom/BT_Start"));

        // Buying makes the car owned, spends 3000, hides the buy button and shows Start.
        GameRun.Tap(Garage + "/UnlockBuy");
        Assert.True(Has(2));
        Assert.Equal(300, Player.Archive.CurrencyCopper);
        Assert.False(Shown(Garage + "/UnlockBuy"));
        Assert.True(Shown("UIGaragePanel/Bottom/BT_Start"));

        // One Count upgrade shows 25; the refused TopSpeed upgrade leaves the value at 18 after
        // the dialog is backed out.
        GameRun.Tap(Garage + "/CarInfo/Attribute/Upgrade/Count/Button");
        Assert.Equal("25", GameRun.Text(Garage + "/CarInfo/Attribute/List/Count/TX_Progress/TX_CurrentValue"));
        Assert.Equal(100, Player.Archive.CurrencyCopper);
        GameRun.Tap(Garage + "/CarInfo/Attribute/Upgrade/TopSpeed/Button");
        Assert.Equal(100, Player.Archive.CurrencyCopper);
        Assert.True(Shown("UIStorePanel/PurchaseDlg"));
        GameRun.Tap("UIStorePanel/PurchaseDlg/Frame/Title/BT_Back");
        Assert.Equal("18", GameRun.Text(Garage + "/CarInfo/Attribute/List/TopSpeed/TX_Progress/TX_CurrentValue"));

        // The paint and tuning toggles show one page and hide the other.
        Set(Garage + "/CarInfo/Menu/TG_PaintColor", true);
        Assert.True(Shown(Garage + "/CarInfo/PaintColor"));
        Assert.False(Shown(Garage + "/CarInfo/Attribute"));
        Set(Garage + "/CarInfo/Menu/TG_Tuning", true);
        Assert.True(Shown(Garage + "/CarInfo/Attribute/Upgrade/Count/Button"));
        Assert.False(Shown(Garage + "/CarInfo/PaintColor"));
        // another car opens on its tuning page too
        Set(Garage + "/CarInfo/Menu/TG_PaintColor", true);
        GameRun.Tap(Garage + "/BT_Right");
        Assert.True(Shown(Garage + "/CarInfo/Attribute") && !Shown(Garage + "/CarInfo/PaintColor"));
        GameRun.Tap(Garage + "/BT_Left");
        GameRun.Tap("UIGaragePanel/Top/Title/BT_Back");
        Assert.True(Shown(Bottom));
        // Backing out while car 2 is shown makes it the current car.
        Assert.Equal(2, Player.Archive.CurrentCarAssetID);
    }

    [Fact]
    public void GarageCarPricedInTheStoreIsAnsweredUnpaid()
    {
        // Car 3 is bought through the store currency; with no store answering paid, the message
        // says the purchase failed and the car stays unowned.
        GameRun.Start();
        GameRun.Tap(Bottom + "/Menu/BT_Garage");
        GameRun.Tap(Garage + "/BT_Left");
        GameRun.Tap(Garage + "/UnlockBuy", 1f);
        Assert.Equal("Purchase failed", GameRun.Text(Message));
        Assert.True(Shown(Message));
        Assert.False(Has(3));
    }

    [Fact]
    public void GarageStartBeginsARound()
    {
        GameRun.Start();
        GameRun.Tap(Bottom + "/Menu/BT_Garage");
        // Start switches the app to PlayState and hides the garage.
        GameRun.Tap("UIGaragePanel/Bottom/BT_Start");
        Assert.IsType<PlayState>(Game.App.CurState);
        Assert.False(GameRun.Panel<UIGaragePanel>(UIGaragePanel.ID).IsShowing);
    }

    [Fact]
    public void StoreOpensOnItsTabAnswersPurchaseAndRestoreUnpaidAndGoesBack()
    {
        GameRun.Start();
        // Tapping the gold counter opens the store on the gold tab with only the gold page shown;
        // each tab shows just its own page.
        GameRun.Tap("UIMainMenuPanel/Top/Currency/Gold");
        UIStorePanel store = GameRun.Panel<UIStorePanel>(UIStorePanel.ID);
        Assert.True(store.IsShowing);
        Assert.True(GameRun.Find("UIStorePanel/StorePanel/Bottom/Menu/TG_Gold").GetComponent<Toggle>().isOn);
        Assert.Equal(new[] { "GoldPanel" }, ShownStorePages());
        Set("UIStorePanel/StorePanel/Bottom/Menu/TG_Silver", true);
        Assert.Equal(new[] { "SilverPanel" }, ShownStorePages());
        Set("UIStorePanel/StorePanel/Bottom/Menu/TG_Gold", true);
        // Item_10 holds 10 gold, and its price label is the IAP manager's price for SKU
        // store.gold1.
        string item = "UIStorePanel/StorePanel/Middle/GoldPanel/Scroll View/Viewport/Content/Item_10";
        Assert.Equal("10 <sprite=2>", Rich(item + "/Title/Currency/Text"));
        Assert.Equal(Base.Core.IAPMgr.GetInfo(GlobalSetting.IAP_ID, "store.gold1").Price, GameRun.Text(item + "/Price/Text"));

        // The purchase fails after the wait: the message shows, gold stays 0, and the message's
        // back button hides it.
        GameRun.Tap(item, 1f);
        Assert.True(Shown(Message));
        Assert.Equal("Purchase failed", GameRun.Text(Message));
        Assert.Equal(0, Player.Archive.CurrencyGold);
        GameRun.Tap("UICommonPanel/MessageBoxDlg/Frame/Title/BT_Back");
        Assert.False(Shown(Message));

        // Restore also ends on the message, with the waiting dialog gone.
        GameRun.Tap("UIStorePanel/StorePanel/Middle/Button-Restore", 1f);
        Assert.True(Shown(Message));
        Assert.False(Shown("UICommonPanel/WaittingDlg"));

        GameRun.Tap("UIStorePanel/StorePanel/Top/Title/BT_Back");
        Assert.False(store.IsShowing);
        Assert.True(Shown(Bottom));
    }

    [Fact]
    public void PurchaseDialogShowsTheShortfallAndAnOfferAndGoesToTheStore()
    {
        GameRun.Start();
        // 1000 copper against car 2's 3000 is 2,000 short and the offer is the 5,500 copper item;
        // the dialog opens without the store pages.
        Player.ChangeCurrency((int)CurrencyType.Copper, 1000);
        GameRun.Tap(Bottom + "/Menu/BT_Garage");
        GameRun.Tap(Garage + "/BT_Right");
        GameRun.Tap(Garage + "/UnlockBuy");

        Assert.True(Shown("UIStorePanel/PurchaseDlg"));
        Assert.False(Shown("UIStorePanel/StorePanel"));
        Assert.Equal("2,000 <sprite=0>", Rich("UIStorePanel/PurchaseDlg/Frame/Title/Currency/Text"));
        Assert.Equal("5,500 <sprite=0>", Rich("UIStorePanel/PurchaseDlg/Frame/Content/Item_Prefab/Title/Currency/Text"));

        // Going to the store opens it on the copper tab; its back returns to the garage with
        // nothing bought or spent.
        GameRun.Tap("UIStorePanel/PurchaseDlg/Frame/Content/BT_GoStore");
        Assert.True(Shown("UIStorePanel/StorePanel"));
        Assert.False(Shown("UIStorePanel/PurchaseDlg"));
        Assert.True(GameRun.Find("UIStorePanel/StorePanel/Bottom/Menu/TG_Copper").GetComponent<Toggle>().isOn);
        GameRun.Tap("UIStorePanel/BT_Back");
        Assert.True(GameRun.Panel<UIGaragePanel>(UIGaragePanel.ID).IsShowing);
        Assert.False(Has(2));
        Assert.Equal(1000, Player.Archive.CurrencyCopper);
    }

    [Fact]
    public void RemoveAdsIsAnsweredUnpaidAndAdsStay()
    {
        string folder = GameRun.NewSaveFolder();
        GameRun.Start(folder);
        // The remove-ads purchase fails, so the button stays and the saved archive still has ads.
        GameRun.Tap(Bottom + "/Button-NoADS", 1f);
        Assert.Equal("Purchase failed", GameRun.Text(Message));
        Assert.True(Shown(Message));
        Assert.True(Shown(Bottom + "/Button-NoADS"));
        Assert.True(App.LoadArchive<PlayerArchive>(Player.SaveKey).HasAds);
    }

    [Fact]
    public void DailyRewardDoubledByAVideoPaysOncePerDay()
    {
        string folder = GameRun.NewSaveFolder();
        GameRun.Start(folder);
        // A single sign-on about 29 hours ago makes the first item offer the doubled reward while
        // the second has no Get button.
        Player.Archive.SignOnTimes.Clear();
        Player.Archive.SignOnTimes.Add(DateTime.Now.AddHours(-5).AddDays(-1).ToBinary());
        GameRun.Tap(Bottom + "/Button-DailyReward");
        Assert.True(Shown(Daily + "Item_0/Result/Button-Double"));
        Assert.False(Shown(Daily + "Item_1/Result/Button-Get"));

        // The doubled reward saves 200 copper, closes the panel and hides the button's Msg marker.
        GameRun.Tap(Daily + "Item_0/Result/Button-Double", 1.5f);
        Assert.Equal(200, App.LoadArchive<PlayerArchive>(Player.SaveKey).CurrencyCopper);
        Assert.False(GameRun.Panel<UIDailyRewardPanel>(UIDailyRewardPanel.ID).IsShowing);
        Assert.False(GameRun.Find(Bottom + "/Button-DailyReward/Msg").gameObject.activeSelf);

        // Reopened, the next item reads Tomorrow and can't be taken.
        GameRun.Tap(Bottom + "/Button-DailyReward");
        Assert.False(Shown(Daily + "Item_1/Result/Button-Get"));
        Assert.Equal("Tomorrow", GameRun.Text(Daily + "Item_1/Result/Status/Text"));

        // The countdown to the next sign-on runs on the items after it, a day apart.
        Engine.Run(1.1f);
        Assert.True(Shown(Daily + "Item_2/Result/WaitTime"));
        string[] next = GameRun.Text(Daily + "Item_2/Result/WaitTime/Text").Split(" : ");
        string[] later = GameRun.Text(Daily + "Item_3/Result/WaitTime/Text").Split(" : ");
        // Countdowns read hours : minutes : seconds; item 3 shows item 2's hours plus 24 with the
        // same minutes and seconds.
        Assert.Equal(int.Parse(next[0]) + 24, int.Parse(later[0]));
        Assert.Equal(next[1] + next[2], later[1] + later[2]);
    }

    [Fact]
    public void VideoRewardPaysTheNextRewardTimesTheRating()
    {
        GameRun.Start();
        // With rating 2.5 the first reward shows 125 copper, so its base amount is 50; item 1's
        // Get stays disabled until item 0 is taken.
        Player.Archive.CarRating = 2.5f;
        GameRun.Tap(Bottom + "/Button-VideoReward");
        Assert.Equal("125 <sprite=0>", Rich(Video + "Item_0/Content/Currencies/Currency/Text"));
        Assert.False(GameRun.Find(Video + "Item_1/Result/Button-Get").GetComponent<Button>().interactable);

        // Taking it pays the 125, moves the index to 1, shows item 0's status and enables item 1's
        // Get.
        GameRun.Tap(Video + "Item_0/Result/Button-Get", 1.5f);
        Assert.Equal(125, Player.Archive.CurrencyCopper);
        Assert.Equal(1, Player.Archive.VideoRewardIndex);
        Assert.True(Shown(Video + "Item_0/Result/Status"));
        Assert.True(GameRun.Find(Video + "Item_1/Result/Button-Get").GetComponent<Button>().interactable);
    }
}
