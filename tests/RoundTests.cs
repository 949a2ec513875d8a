using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Xunit.Abstractions;

public class RoundTests
{
    ITestOutputHelper o;
    public RoundTests(ITestOutputHelper o) { this.o = o; }

    void Dump(Transform t, string p)
    {
        foreach (Transform c in t) { o.WriteLine($"{p}/{c.name} active={c.gameObject.activeSelf}"); Dump(c, p + "/" + c.name); }
    }

    [Fact]
    public void Explore()
    {
        GameRun.Start();
        GameRun.Tap("UIMainMenuPanel/Bottom/BT_Start", 5f);
        var ps = (PlayState)Game.App.GetState(PlayState.ID);
        o.WriteLine($"t {Time.time} ctl {ps.CpUser.CanControl} force {ps.CpUser.Force} pos {ps.CpUser.ThisTransform.position} cam {ps.PlayerCamera.Obj.transform.position} {ps.PlayerCamera.TfMainCamera.position}");
        Dump(GameRun.Find("UIHUDPanel/PromptPanel/HUDText"), "HUDText");
        CrossPlatformInputManager.SetAxis("Mouse X", 30);
        Engine.Run(2f);
        o.WriteLine($"t {Time.time} ctl {ps.CpUser.CanControl} force {ps.CpUser.Force} pos {ps.CpUser.ThisTransform.position} cam {ps.PlayerCamera.Obj.transform.position} {ps.PlayerCamera.TfMainCamera.position}");
        CrossPlatformInputManager.SetAxis("Mouse X", 0);
        CrossPlatformInputManager.SetAxis("Mouse Y", -30);
        Engine.Run(2f);
        o.WriteLine($"t {Time.time} ctl {ps.CpUser.CanControl} force {ps.CpUser.Force} pos {ps.CpUser.ThisTransform.position} cam {ps.PlayerCamera.Obj.transform.position} {ps.PlayerCamera.TfMainCamera.position}");
        Dump(GameRun.Find("UIHUDPanel/PromptPanel/PlayerHUD"), "PlayerHUD");
    }
}
