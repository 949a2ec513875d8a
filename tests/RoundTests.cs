/*
 * Helpers and tests that play whole rounds through the menus and the play state, as a player
 * would. Round.Load resets traffic, starts the game, taps a menu path and waits until the
 * PlayState has a gameRule. Round.Play also places the other players and waits until the user's
 * car can be controlled. Until steps frames and fails the test once its time runs out. ShortClock
 * lowers GlobalSetting.Countdown for one round and restores it even if the round throws. The tests
 * check loading progress, the countdown, the HUD, driving by drag, absorbing, settlement rewards
 * and the return to the menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Base;

// Rounds played as a player plays them, through the real states on the stand-in loop.
public static class Round
{
    /// <summary>
    /// Paths of UI objects that are tapped or read through GameRun. Hud and Dlg are prefixes to
    /// which child paths are appended.
    /// </summary>
    public const string Start = "UIMainMenuPanel/Bottom/BT_Start";
    public const string Hud = "UIHUDPanel/";
    public const string Dlg = "UIHUDPopupPanel/SettlementDlg/";

    /// <summary>
    /// The play state is looked up by id on every read, so it is whatever state the app holds at
    /// that moment.
    /// </summary>
    public static PlayState State { get { return (PlayState)Game.App.GetState(PlayState.ID); } }

    // A fresh game (traffic of an earlier test forgotten), the taps, then frames until the round is loaded.
    public static PlayState Load(string folder = null, params string[] taps)
    {
        NPCManager.Instance.Pause();
        NPCManager.Instance.UnInit();
        GameRun.Start(folder);
        // With no taps given, the round is entered through the main menu's start button.
        return LoadFromMenu(taps.Length == 0 ? new[] { Start } : taps);
    }

    public static PlayState LoadFromMenu(params string[] taps)
    {
        foreach (string tap in taps)
        {
            GameRun.Tap(tap, 0.02f);
        }
        // Waits up to 3 seconds for the round's gameRule to exist, failing the test otherwise.
        Until(() => State.gameRule != null, 3f);
        return State;
    }

    // Through the 3-2-1 countdown, with the other players placed away from the user's spawn point,
    // where the traffic comes in.
    public static PlayState Play(bool fromMenu = false)
    {
        PlayState ps = fromMenu ? LoadFromMenu(Start) : Load();
        // Other players are set 30 apart along x at z 60, starting from -60, so four of them stand
        // at -60, -30, 0 and 30.
        for (int i = 0; i < ps.OtherPlayers.Count; i++)
        {
            Place(ps.OtherPlayers[i], new Vector3(-60 + 30 * i, 0, 60));
        }
        // Waits up to 4 seconds, longer than the three-step countdown during which the user cannot
        // steer.
        Until(() => ps.CpUser.CanControl, 4f);
        return ps;
    }

    public static void Place(Character character, Vector3 position)
    {
        character.ThisTransform.position = position;
    }

    public static void Until(Func<bool> done, float seconds)
    {
        // The condition is checked before each frame, so a condition that is already true returns
        // without stepping. The timeout assertion only runs while the condition is still false.
        for (float end = Time.time + seconds; !done(); Engine.Frame())
        {
            Assert.True(Time.time < end, "timed out");
        }
    }

    // A round of the stand-in takes a while at the car cap: the clock is shortened, then put back.
    public static void ShortClock(Action play)
    {
        // The previous countdown is kept and written back in finally, so a failing assertion
        // inside play does not leave 15 seconds behind for later tests.
        float countdown = GlobalSetting.Countdown;
        GlobalSetting.Countdown = 15f;
        try
        {
            play();
        }
        finally
        {
            GlobalSetting.Countdown = countdown;
        }
    }

    public static string Reward(int row)
    {
        // Reads, through MenuTests.Rich, the reward text of the given one-based row in the
        // settlement dialog's rank list.
        return MenuTests.Rich(Dlg + "Frame/Content/Rank/Player_NO." + row + "/Currency/Text");
    }

    public static List<Transform> NameTags()
    {
        Transform root = GameRun.Find(Hud + "PromptPanel/PlayerHUD");
        // Only direct children of PlayerHUD whose names start with PlayerHUDPrefab_ count as tags.
        // The tests match a tag to a car by appending the car's UID to that prefix.
        return Enumerable.Range(0, root.childCount).Select(root.GetChild).Where(t => t.name.StartsWith("PlayerHUDPrefab_")).ToList();
    }
}

public class RoundTests
{
    /// <summary>
    /// There are three ways into a round: the start button, the garage's start, and the ads start.
    /// The ads start is expected to give the user 15 followers from the outset.
    /// </summary>
    [Theory]
    [InlineData(0, Round.Start)]
    [InlineData(0, "UIMainMenuPanel/Bottom/Menu/BT_Garage", "UIGaragePanel/Bottom/BT_Start")]
    [InlineData(15, "UIMainMenuPanel/Bottom/BT_StartADS")]
    public void ARoundStartsWithLoadingThenTheCountdownThenPlay(int followers, params string[] taps)
    {
        NPCManager.Instance.Pause();
        NPCManager.Instance.UnInit();
        GameRun.Start();
        // The loading panel and the progress model are fetched before the taps, so progress can be
        // sampled from the first frame the panel shows.
        var loading = GameRun.Panel<UILoadingPanel>(UILoadingPanel.ID);
        var progress = (ProgressData)Framework.Model.GetData(ProgressData.ID);
        var seen = new List<float>();
        foreach (string tap in taps)
        {
            GameRun.Tap(tap, 0f);
        }
        Round.Until(() => loading.IsShowing, 1.5f);
        // One progress value is recorded per frame while the panel shows.
        for (; loading.IsShowing; Engine.Frame())
        {
            seen.Add(progress.ProgressValue);
        }
        // When the other players all drive the user's car, its one asset loads the cars in two frames.
        Assert.True(seen.Count > 1 && seen[0] < 0.5f);
        // Progress never goes back, since the samples must already be in ascending order, and it
        // ends at exactly 1.
        Assert.Equal(seen.OrderBy(v => v), seen);
        Assert.Equal(1f, progress.ProgressValue);

        PlayState ps = Round.State;
        // There are four other players besides the user.
        Assert.Equal(4, ps.OtherPlayers.Count);
        Assert.True(GameRun.Panel<UIHUDPanel>(UIHUDPanel.ID).IsShowing);
        // At the blank level's one spawn point the last player placed meets the new convoy at once.
        Assert.InRange(ps.CpUser.Force, followers + 1, followers == 0 ? 1 : followers + 9);
        Assert.False(MenuTests.Shown(Round.Dlg));
        // Each follower is expected to stand at its formation site's X and Y from the user, with Y
        // taken as the z offset.
        Vector3 at = ps.CpUser.ThisTransform.position;
        Assert.True(CharacterManager.Instance.Characters.Count(c => c.Leader == ps.CpUser && c.FormationSite != null
            && (c.ThisTransform.position - at - new Vector3(c.FormationSite.X, 0, c.FormationSite.Y)).magnitude < 0.01f) >= followers);

        // The HUD shows 3, 2 and 1 one second apart, and the user cannot steer during any of them.
        foreach (string count in new[] { "3", "2", "1" })
        {
            Assert.Equal(count, GameRun.Text(Round.Hud + "Begin/Text"));
            Assert.False(ps.CpUser.CanControl);
            Engine.Run(1f);
        }
        // Another 0.1 seconds after the third second, every car can be controlled and the round
        // clock has begun to fall below its full length.
        Engine.Run(0.1f);
        Assert.True(ps.CpUser.CanControl && ps.OtherPlayers.All(p => p.CanControl));
        Assert.True(MenuTests.Shown(Round.Hud + "Info"));
        Assert.True(ps.gameRule.Countdown < GlobalSetting.Countdown);
    }

    [Fact]
    public void TheUsersCarFollowsTheDragGathersTrafficAndKillsAWeakerPlayer()
    {
        PlayState ps = Round.Play();
        Engine.Run(0.5f);
        // Half a second after the start the user has already gathered cars, and more than one HUD
        // text is active.
        Assert.True(ps.CpUser.Force > 1);
        Transform texts = GameRun.Find(Round.Hud + "PromptPanel/HUDText");
        Assert.True(Enumerable.Range(0, texts.childCount).Count(i => texts.GetChild(i).gameObject.activeSelf) > 1);
        Engine.Run(2f);
        // After two more seconds the user is expected at the top of the ranking, with its nickname
        // in the HUD's first rank row.
        Assert.Same(ps.CpUser, ps.gameRule.Players[0].Character);
        Assert.Equal(ps.gameRule.Players[0].Nickname, GameRun.Text(Round.Hud + "Info/Rank/Player_NO.1/Text-Name"));

        Vector3 start = ps.CpUser.ThisTransform.position;
        // A constant Mouse X drag of 30 steers the car along +x. In one second it should cover 80
        // to 101 percent of its TopSpeed, with less than half a unit of drift in z. The camera
        // should trail it by at most one unit.
        CrossPlatformInputManager.SetAxis("Mouse X", 30);
        Engine.Run(1f);
        Vector3 moved = ps.CpUser.ThisTransform.position - start;
        Assert.InRange(moved.x, 0.8f * ps.CpUser.Setting.Attribute.TopSpeed, 1.01f * ps.CpUser.Setting.Attribute.TopSpeed);
        Assert.InRange(moved.z, -0.5f, 0.5f);
        Assert.InRange(ps.PlayerCamera.Obj.transform.position.x - start.x, moved.x - 1f, moved.x + 0.1f);

        Character prey = ps.OtherPlayers[0];
        // The prey's control is taken away so that it stays where it is placed, three units ahead
        // of the user on x.
        prey.CanControl = false;
        Round.Place(prey, ps.CpUser.ThisTransform.position + new Vector3(3, 0, 0));
        Round.Until(() => prey.Leader != null, 2f);
        Assert.Equal(ps.CpUser, prey.Leader);
        // Absorbing a player counts as a kill. The HUD kill score becomes 1, and the game over
        // prompt shows localization entry 8014.
        Assert.Equal("1", GameRun.Text(Round.Hud + "Info/Kill/Text-Score"));
        Assert.Equal(LocalizationCfg.GetContent(8014), GameRun.Text(Round.Hud + "PromptPanel/GameOver/Text-Result"));
    }

    [Fact]
    public void TheHudShowsTheClockTheTopThreeAndANameTagOverEachPlayer()
    {
        PlayState ps = Round.Play();
        // The clock starts at the full countdown as formatted by Utility, and it shows ten seconds
        // less after ten seconds.
        Assert.Equal(Utility.GetFormatTime_FromSeconds(GlobalSetting.Countdown), GameRun.Text(Round.Hud + "Info/Countdown/Text-Value"));
        Engine.Run(10f);
        Assert.Equal(Utility.GetFormatTime_FromSeconds(GlobalSetting.Countdown - 10), GameRun.Text(Round.Hud + "Info/Countdown/Text-Value"));
        Assert.Equal(ps.gameRule.KillValue.ToString(), GameRun.Text(Round.Hud + "Info/Kill/Text-Score"));

        // The cars stop as at the settlement, so that no car is absorbed after the HUD ranks them in its frame.
        Engine.Run(2f - (Time.frameCount % 100 + 1) * Engine.FixedStep);
        NPCManager.Instance.Pause();
        CharacterManager.Instance.Characters.ForEach(c => c.Pause());
        Engine.Frame();
        Assert.Equal(0, Time.frameCount % 100);
        List<GameRule.Player> players = ps.gameRule.Players;
        // The top three rows must show each player's paint colour, its force (blank if killed) and
        // its nickname. Higher force must come first, and killed players come after all living
        // ones.
        for (int i = 0; i < 3; i++)
        {
            string row = Round.Hud + "Info/Rank/Player_NO." + (i + 1) + "/";
            Assert.Equal(players[i].Character.Setting.PaintColor, GameRun.Find(row + "Image-NO").GetComponent<Image>().color);
            Assert.Equal(players[i].BeKilled ? string.Empty : players[i].Character.Force.ToString(), GameRun.Text(row + "Text-Score"));
            Assert.Equal(players[i].Nickname, GameRun.Text(row + "Text-Name"));
            Assert.True(i == 0 || players[i].BeKilled || !players[i - 1].BeKilled && players[i - 1].Character.Force >= players[i].Character.Force);
        }

        // There is one tag per living player, found by UID, showing that player's nickname and
        // force.
        List<Transform> tags = Round.NameTags();
        Assert.Equal(players.Count(p => !p.BeKilled), tags.Count);
        foreach (GameRule.Player player in players.Where(p => !p.BeKilled))
        {
            Transform tag = tags.Single(t => t.name == "PlayerHUDPrefab_" + player.Character.UID);
            Assert.Equal(player.Nickname, tag.Find("TxInViewName").GetComponent<Text>().text);
            Assert.Equal(player.Character.Force.ToString(), tag.Find("TxInViewCount").GetComponent<Text>().text);
        }

        // a player far off the screen gets an arrow at the canvas's edge
        GameRule.Player away = players.First(p => !p.BeKilled && p.Character != ps.CpUser);
        // Placed 500 units behind the user, the player leaves the view and its tag shows the
        // off-view arrow. The tag's local position must lie within 40 percent of the canvas width
        // and 35 percent of its height.
        Round.Place(away.Character, ps.CpUser.ThisTransform.position + new Vector3(0, 0, -500));
        Engine.Frame();
        Transform arrow = tags.Single(t => t.name == "PlayerHUDPrefab_" + away.Character.UID);
        Vector2 canvas = Game.App.TfCanvas.sizeDelta;
        Assert.True(arrow.GetComponent<UIPlayerHUDWidget>().GoOutView.activeSelf);
        Assert.True(Mathf.Abs(arrow.localPosition.x) <= 0.4f * canvas.x && Mathf.Abs(arrow.localPosition.y) <= 0.35f * canvas.y, arrow.localPosition.ToString());
    }

    [Fact]
    public void TimeOutSettlesDoublesAndExtraRewardsPaysKeepsTheTopScoreAndShowsTheInterstitial()
    {
        Round.ShortClock(TimeOut);
    }

    void TimeOut()
    {
        PlayState ps = Round.Play();
        var playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);
        int copper = playerData.Archive.CurrencyCopper;
        // Three seconds before the end no dialog is up. Just after the end the prompt shows entry
        // 8013, and the dialog follows once DieDuration has passed.
        Engine.Run(GlobalSetting.Countdown - 3f);
        Assert.False(MenuTests.Shown(Round.Dlg));
        Engine.Run(3.1f);
        Assert.Equal(LocalizationCfg.GetContent(8013), GameRun.Text(Round.Hud + "PromptPanel/GameOver/Text-Result"));
        Engine.Run(GlobalSetting.DieDuration);

        Assert.True(MenuTests.Shown(Round.Dlg));
        Assert.Equal(LocalizationCfg.GetContent(8013), GameRun.Text(Round.Dlg + "Frame/Title/Text-Result"));
        // These are the rewards by place, as in the settlement rules test. Each row shows the
        // nickname, the force or -- if killed, and the reward followed by a sprite tag.
        int[] rewards = { 30, 20, 10, 1, 1 };
        for (int i = 0; i < 5; i++)
        {
            GameRule.Player player = ps.gameRule.Players[i];
            string row = Round.Dlg + "Frame/Content/Rank/Player_NO." + (i + 1) + "/";
            Assert.Equal(player.Nickname, GameRun.Text(row + "Text-Name"));
            Assert.Equal(player.BeKilled ? "--" : player.Character.Force.ToString(), GameRun.Text(row + "Text-Score"));
            Assert.Equal(rewards[i] + " <sprite=0>", Round.Reward(i + 1));
        }
        int rank = ps.gameRule.FinalRank;
        Assert.Same(ps.CpUser, ps.gameRule.Players[rank - 1].Character);
        Assert.Equal(ps.CpUser.Force, ps.gameRule.FinalScore);
        // The test expects this round to set a new record.
        Assert.True(MenuTests.Shown(Round.Dlg + "Frame/Content/TX_NewRecord"));

        Engine.Run(5f);
        // Five seconds after settlement the user's force is expected unchanged and equal to
        // FinalScore.
        Assert.Equal(ps.gameRule.FinalScore, ps.CpUser.Force);
        GameRun.Tap(Round.Dlg + "Frame/BT_DoubleReward", 1.1f);
        // Doubling doubles the user's row; for example, second place shows 40.
        Assert.Equal(rewards[rank - 1] * 2 + " <sprite=0>", Round.Reward(rank));
        GameRun.Tap(Round.Dlg + "BT_ExtraReward", 1.1f);
        int paid = rewards[rank - 1] * 2 + GlobalSetting.ExtraRewardCount;
        // The extra reward then adds GlobalSetting.ExtraRewardCount on top of the doubled sum, and
        // both buttons are hidden afterward.
        Assert.Equal(paid + " <sprite=0>", Round.Reward(rank));
        Assert.False(MenuTests.Shown(Round.Dlg + "Frame/BT_DoubleReward") || MenuTests.Shown(Round.Dlg + "BT_ExtraReward"));

        // Going back logs the interstitial. After that the paid sum has been added to the
        // archive's copper, and the final score is saved as TopScore and shown in the main menu.
        Assert.Contains("[AdMobADS] interstitial", GameRun.Output(() => GameRun.Tap(Round.Dlg + "BT_Back")));
        Assert.Equal(copper + paid, playerData.Archive.CurrencyCopper);
        Assert.Equal(ps.gameRule.FinalScore, App.LoadArchive<PlayerArchive>(playerData.SaveKey).TopScore);
        Assert.Equal(ps.gameRule.FinalScore.ToString(), GameRun.Text("UIMainMenuPanel/Top/TopScore/Text-Value"));
    }

    [Fact]
    public void TheUserKilledSeesThePromptThenTheSettlementLastWithoutANewRecord()
    {
        PlayState ps = Round.Load();
        // Load alone does not move the other players away, and the user, placed at x 15, is
        // expected to be absorbed within ten seconds of gaining control.
        Round.Place(ps.CpUser, new Vector3(15, 0, 0));
        Round.Until(() => ps.CpUser.CanControl, 4f);
        Round.Until(() => ps.CpUser.Leader != null, 10f);
        // The prompt and then the dialog show entry 8015, the dialog after DieDuration.
        Assert.Equal(LocalizationCfg.GetContent(8015), GameRun.Text(Round.Hud + "PromptPanel/GameOver/Text-Result"));
        Engine.Run(GlobalSetting.DieDuration + 0.1f);

        Assert.Equal(LocalizationCfg.GetContent(8015), GameRun.Text(Round.Dlg + "Frame/Title/Text-Result"));
        int rank = ps.gameRule.FinalRank;
        // A killed user ranks below every living player, scores 0, shows -- and no new record, and
        // loses its name tag.
        Assert.True(ps.gameRule.Players[rank - 1].BeKilled && rank > ps.gameRule.Players.Count(p => !p.BeKilled));
        Assert.Same(ps.CpUser, ps.gameRule.Players[rank - 1].Character);
        Assert.Equal("--", GameRun.Text(Round.Dlg + "Frame/Content/Rank/Player_NO." + rank + "/Text-Score"));
        Assert.Equal(0, ps.gameRule.FinalScore);
        Assert.False(MenuTests.Shown(Round.Dlg + "Frame/Content/TX_NewRecord"));
        Assert.DoesNotContain(Round.NameTags(), t => t.name == "PlayerHUDPrefab_" + ps.CpUser.UID);
    }

    [Fact]
    public void BackInTheMenuTheNextRoundStartsClean()
    {
        Round.ShortClock(BackInTheMenu);
    }

    void BackInTheMenu()
    {
        PlayState ps = Round.Play();
        // Runs past the end of the shortened clock, then leaves through the dialog's back button.
        Engine.Run(GlobalSetting.Countdown + 1f);
        GameRun.Tap(Round.Dlg + "Frame/Title/BT_Back");
        Assert.True(GameRun.Panel<UIMainMenuPanel>(UIMainMenuPanel.ID).IsShowing);
        // Back in the menu one character remains, there are no tags, the default mode's object is
        // gone and the traffic parent has no children.
        Assert.Single(CharacterManager.Instance.Characters);
        Assert.Empty(Round.NameTags());
        Assert.Null(GameObject.Find(Game.App.GameModePrefix + GlobalSetting.DefaultMode));
        Assert.Equal(0, Game.App.DP_NPC.childCount);

        // The next round, entered from the menu, has five tags, no dialog, the HUD kill score
        // matching KillValue, a nearly full clock, and one to two waves of traffic besides the
        // five players.
        Round.Play(true);
        Assert.Equal(5, Round.NameTags().Count);
        Assert.False(MenuTests.Shown(Round.Dlg));
        Assert.Equal(ps.gameRule.KillValue.ToString(), GameRun.Text(Round.Hud + "Info/Kill/Text-Score"));
        Assert.InRange(ps.gameRule.Countdown, GlobalSetting.Countdown - 1, GlobalSetting.Countdown);
        Assert.InRange(CharacterManager.Instance.Characters.Count, 5 + 90, 5 + 2 * 99);
    }
}
