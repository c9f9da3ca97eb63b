using System;
using System.Collections.Generic;
using UnityEngine;

namespace Timers
{
    /// <summary>
    /// 定时器管理：按帧用 Time.deltaTime 计时（受 timeScale 影响）。
    /// owner 是已销毁的 UnityEngine.Object 时定时器自动停止。
    /// </summary>
    public class TimersManager : MonoSingleton<TimersManager>
    {
        private List<Timer> timers = new List<Timer>();

        protected override void Init()
        {
            DontDestroyOnLoad(gameObject);
        }

        protected override void UnInit()
        {
        }

        /// <summary>
        /// seconds 秒后执行一次
        /// </summary>
        public Timer SetTimer(object owner, float seconds, Action callback)
        {
            Timer timer = new Timer(owner, seconds, callback, false);
            timers.Add(timer);
            return timer;
        }

        /// <summary>
        /// 每隔 seconds 秒执行一次
        /// </summary>
        public Timer SetLoopableTimer(object owner, float seconds, Action callback)
        {
            Timer timer = new Timer(owner, seconds, callback, true);
            timers.Add(timer);
            return timer;
        }

        /// <summary>
        /// 移除这个回调的所有定时器
        /// </summary>
        public void ClearTimer(Action callback)
        {
            for (int i = timers.Count - 1; i >= 0; i--)
            {
                if (timers[i].Delegate() == callback)
                {
                    timers[i].isStopped = true;
                    timers.RemoveAt(i);
                }
            }
        }

        void Update()
        {
            // A copy, since callbacks may add or clear timers.
            Timer[] current = timers.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                Timer timer = current[i];
                if (!timer.isStopped && !timer.Tick(Time.deltaTime))
                {
                    timer.isStopped = true;
                }
            }
            timers.RemoveAll(t => t.isStopped);
        }
    }

    /// <summary>
    /// 一个定时器
    /// </summary>
    public class Timer
    {
        internal bool isStopped;

        private object owner;
        private float interval;
        private Action callback;
        private bool isLoop;
        private float elapsed;

        internal Timer(object owner, float interval, Action callback, bool isLoop)
        {
            this.owner = owner;
            this.interval = interval;
            this.callback = callback;
            this.isLoop = isLoop;
        }

        public Action Delegate()
        {
            return callback;
        }

        //计时，返回是否继续
        internal bool Tick(float deltaTime)
        {
            // Unity's null check: a destroyed owner compares equal to null.
            if (owner is UnityEngine.Object && (UnityEngine.Object)owner == null)
            {
                return false;
            }
            elapsed += deltaTime;
            // A small tolerance, so that summed float frame times reach the interval on time.
            if (elapsed + 0.0001f < interval)
            {
                return true;
            }
            elapsed -= interval;
            callback();
            return isLoop && !isStopped;
        }
    }
}
