/*
 * Finishes a task after a delay in seconds: Start hands the wait to Base.Utility.WaitForTime with
 * this task as state, and its callback calls OnCompleted; a time of exactly zero completes at
 * once.
 */
using System;
using UnityEngine;
using Base;

public class CountdownTask : Task
{
    #region Var
    private System.Action<AsyncResult> _callback;
    private AsyncResult _result = new AsyncResult();

    private float _time;
    #endregion
    
    #region Methods
    public CountdownTask(float time, System.Action<AsyncResult> callback, object state)
    {
        _callback = callback;
        _result.AsyncState = state;
        _time = time;
    }
    
    public override void Start ()
    {
        base.Start();
        
        if (_time == 0)
        {
            OnCompleted();
            return;
        }
        
        Base.Utility.WaitForTime(_time, (ar) =>
        {
            // The task comes back through the state argument rather than a captured variable.
            CountdownTask t = (CountdownTask)ar.AsyncState;
                
            t.OnCompleted();
        }, this);
    }
    
    public void OnCompleted()
    {
        Request.IsDone = true;
            
        if (_callback != null)
        {
            _callback(_result);
            // Cleared so that repeated OnCompleted calls fire the callback only once.
            _callback = null;
        }
    }
    #endregion
}
