/*
 * Estimates frames per second: frames are counted until UpdateInterval seconds of real time pass,
 * then FPS is frames over elapsed time, e.g. 30 frames in 0.5 s gives 60.
 */
using UnityEngine;

public class Stats : MonoBehaviour
{
    public float UpdateInterval = 0.5f;
    public float FPS;

    private float _lastTime;
    private int _frames;

    void Start()
    {
        _lastTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        _frames++;
        float now = Time.realtimeSinceStartup;
        if (now - _lastTime >= UpdateInterval)
        {
            FPS = _frames / (now - _lastTime);
            _frames = 0;
            _lastTime = now;
        }
    }
}
