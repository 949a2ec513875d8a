/*
 * Initializes Game.App in Start, then forwards each Update and FixedUpdate to it while it is
 * non-null.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
    void Start()
    {
        Game.App.Init();
    }

    void Update()
    {
        if (null != Game.App)
        {
            Game.App.Update();
        }
    }

    void FixedUpdate()
    {
        if (null != Game.App)
        {
            Game.App.FixedUpdate();
        }
    }
}
