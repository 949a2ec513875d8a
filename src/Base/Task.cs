/*
 * A task queue that runs tasks one at a time in insertion order. The head task is started once,
 * then updated on each TaskManager.Update until its Request reports done. It is then dequeued, and
 * the next task starts in the same call.
 */
using System.Collections.Generic;

namespace Base
{
    //任务: 完成时置Request.IsDone
    public class Task
    {
        protected bool _start;

        public AsyncRequest Request { get; private set; }

        public Task()
        {
            Request = new AsyncRequest();
        }

        /// <summary>
        /// The base task never completes by itself; subclasses must set Request.IsDone.
        /// </summary>
        virtual public void Start()
        {
            _start = true;
        }

        virtual public void Update()
        {
        }
    }

    //任务队列: 按顺序一次执行一个任务, 当前任务完成后开始下一个
    public class TaskManager
    {
        private List<Task> _tasks = new List<Task>();
        private bool _headStarted;

        //队列中已有相等(Equals)的任务时忽略
        public void AddTask(Task task)
        {
            if (null == task || _tasks.Contains(task))
            {
                return;
            }

            _tasks.Add(task);
        }

        public void Start()
        {
            Update();
        }

        //开始当前任务; 已完成的任务出队, 后面的任务在同一帧接着开始
        //(只处理本次调用开始时已在队列中的任务, 回调中加入的任务下一帧执行)
        public void Update()
        {
            int count = _tasks.Count;
            while (count > 0 && _tasks.Count > 0)
            {
                Task task = _tasks[0];
                if (!_headStarted)
                {
                    _headStarted = true;
                    task.Start();
                }

                // A task that finished inside Start skips its Update. Example: with three queued
                // tasks where the first completes in Start, one call removes it and starts the
                // second.
                if (!task.Request.IsDone)
                {
                    task.Update();
                }

                if (!task.Request.IsDone)
                {
                    return;
                }

                _tasks.RemoveAt(0);
                _headStarted = false;
                count--;
            }
        }
    }
}
