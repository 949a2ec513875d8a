using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartOpensTheMainMenuWithThePlayersDefaults()
    {
        GameRun.Start();

        Assert.True(GameRun.Panel<UIMainMenuPanel>(UIMainMenuPanel.ID).IsShowing);
        Assert.Equal(LocalizationCfg.GetContent(1000), GameRun.Text("UIMainMenuPanel/Top/Title/Text"));
        Assert.NotEqual(string.Empty, GameRun.Text("UIMainMenuPanel/Top/Title/Text"));
        Assert.Equal("0", GameRun.Text("UIMainMenuPanel/Top/TopScore/Text-Value"));
        Assert.Equal(NicknameCfg.GetContent(1000), GameRun.Find("UIMainMenuPanel/Top/Nickname/InputField").GetComponent<UnityEngine.UI.InputField>().text);
    }
}
