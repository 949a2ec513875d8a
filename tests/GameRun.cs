// Runs the game as the host does: a Startup placeholder with the Startup component, on the stand-in loop.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameRun
{
    public static string NewSaveFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    // A fresh start on a portrait screen; the same folder a second time is the player's next start.
    public static Startup Start(string saveFolder = null, bool lua = false, SystemLanguage language = SystemLanguage.English, int screenWidth = 1080, int screenHeight = 1920)
    {
        Engine.Reset();
        Screen.width = screenWidth;
        Screen.height = screenHeight;
        Game.App = new App();
        Game.UIPanelMgr = new UIPanelManager();
        Application.persistentDataPath = saveFolder ?? NewSaveFolder();
        Application.systemLanguage = language;
        Startup startup = Engine.Placeholder("Startup").AddComponent<Startup>();
        startup.ExecuteLua = lua;
        Engine.Run(1f);
        return startup;
    }

    // What the game writes to its log while it runs.
    public static string Output(Action run)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            run();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static Transform Find(string path)
    {
        return Game.UIPanelMgr.PanelRoot.Find(path);
    }

    public static string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    public static void Tap(string path, float thenSeconds = 0.5f)
    {
        Find(path).GetComponent<Button>().onClick.Invoke();
        Engine.Run(thenSeconds);
    }

    public static T Panel<T>(int id) where T : UIPanel
    {
        return (T)Game.UIPanelMgr.GetPanel(id);
    }
}
