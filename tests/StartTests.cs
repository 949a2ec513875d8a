/*
 * Checks what a game start leaves behind: the main menu panel's texts, the saved archives and the
 * Lua entry path. Each test calls GameRun.Start and then reads panels, texts and data models
 * through GameRun and the framework. The archive test starts twice on one save folder, so the
 * second start has to read what the first one wrote.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartOpensTheMainMenuInTheSystemsLanguage()
    {
        GameRun.Start(language: SystemLanguage.ChineseTraditional);

        Assert.True(GameRun.Panel<UIMainMenuPanel>(UIMainMenuPanel.ID).IsShowing);
        Assert.Equal(LocalizationCfg.Key.Traditional_Chinese, LocalizationCfg.CurrentLanguage);
        Assert.Equal(LocalizationCfg.GetContent(1000), GameRun.Text("UIMainMenuPanel/Top/Title/Text"));
        Assert.NotEqual(string.Empty, GameRun.Text("UIMainMenuPanel/Top/Title/Text"));
        Assert.Equal("0", GameRun.Text("UIMainMenuPanel/Top/TopScore/Text-Value"));
        Assert.Equal("1", GameRun.Text("UIMainMenuPanel/Top/BT_Player/Level/TX_Value"));
        Assert.Equal(NicknameCfg.GetContent(1000), GameRun.Find("UIMainMenuPanel/Top/Nickname/InputField").GetComponent<InputField>().text);
        // Only the leading amount is checked, up to the space.
        Assert.StartsWith("0 ", GameRun.Find("UIMainMenuPanel/Top/Currency/Gold/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
    }

    [Fact]
    public void FirstStartWritesTheDefaultArchivesAndTheNextStartReadsThemBack()
    {
        // A new folder means the first start finds no archives and writes defaults.
        string folder = GameRun.NewSaveFolder();
        GameRun.Start(folder);
        PlayerData playerData = (PlayerData)Base.Framework.Model.GetData(PlayerData.ID);
        Assert.Equal(CarCfg.GetAssetIDs()[0], playerData.Archive.CurrentCarAssetID);
        CarArchive car;
        playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out car);
        Assert.Equal(1, car.PaintColorHads[0]);
        // Only the first entry is 1; the rest must be 0.
        Assert.All(car.PaintColorHads.GetRange(1, car.PaintColorHads.Count - 1), had => Assert.Equal(0, had));
        Assert.NotEmpty(Directory.GetFiles(folder));

        PlayerArchive saved = App.LoadArchive<PlayerArchive>(playerData.SaveKey);
        Assert.Equal(NicknameCfg.GetContent(1000), saved.Nickname);
        saved.TopScore = 4321;
        App.SaveArchive(playerData.SaveKey, saved);

        // A restart on the same folder must show 4321, so it loaded the edited archive and did not
        // overwrite it with defaults.
        GameRun.Start(folder);
        Assert.Equal("4321", GameRun.Text("UIMainMenuPanel/Top/TopScore/Text-Value"));
    }

    [Fact]
    public void LuaStartRunsMainOfMainLua()
    {
        string lua = Path.Combine(Base.Utility.AppDataScriptUrl, "Lua", "Main.lua");
        Directory.CreateDirectory(Path.GetDirectoryName(lua));
        // The script computes 6 * 7, so "main 42" only shows up if Main really ran.
        File.WriteAllText(lua, "function Main() print('main ' .. (6 * 7)) end");
        try
        {
            Startup startup = null;
            Assert.Contains("main 42", GameRun.Output(() => startup = GameRun.Start(lua: true)));
            Main main;
            // A Lua start must not attach a Main component.
            Assert.False(startup.TryGetComponent(out main));
        }
        finally
        {
            // The script is deleted even on failure, so it cannot reach later starts.
            File.Delete(lua);
        }
    }
}
