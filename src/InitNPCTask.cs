/*
 * Start only sets the started flag, and the task stays unfinished until OnCompleted is called.
 * OnCompleted marks Request done and fires NPCInitedCallbackEvent.
 */
using UnityEngine;
using System;
using Base;

class InitNPCTask : Task
{
    public Action NPCInitedCallbackEvent;
    AsyncRequest _loadAsyncRequest;

    public override void Start()
    {
        _start = true;
    }

    public override void Update()
    {
        if (!_start) return;

        if (_loadAsyncRequest != null && !_loadAsyncRequest.IsDone)
        {
            Request.Progress = _loadAsyncRequest.Progress;
        }
    }

    public void OnCompleted()
    {
        Request.Progress = 1;
        Request.IsDone = true;
        if (NPCInitedCallbackEvent != null)
        {
            NPCInitedCallbackEvent();
            // Clearing the handler means a second OnCompleted call marks the request done again
            // without notifying anyone.
            NPCInitedCallbackEvent = null;
        }
    }
}
