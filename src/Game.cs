/*
 * Static hub that forwards Unity lifecycle calls to the UI panel manager and the character
 * manager. Init sets up panels before characters, then runs the optional callback, and Update
 * likewise ticks the UI first.
 */
using UnityEngine;
using Base;

public class Game
{
    public static App App = new App();
    public static UIPanelManager UIPanelMgr = new UIPanelManager();

    public Game()
    {
    }

    public static void Init(System.Action onCompleted)
    {
        UIPanelMgr.Init();
        CharacterManager.Instance.Init();

        if (onCompleted != null) { onCompleted.Invoke(); }
    }

    public static void Update()
    {
        UIPanelMgr.Update();
        CharacterManager.Instance.Update();
    }

    public static void FixedUpdate()
    {
        CharacterManager.Instance.FixedUpdate();
    }

    public static void OnDrawGizmos()
    {
        CharacterManager.Instance.OnDrawGizmos();
    }

    public static void OnGUI()
    {
        CharacterManager.Instance.OnGUI();
    }
}
