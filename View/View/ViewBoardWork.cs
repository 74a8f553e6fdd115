/*
 * Abstract base for timed work items; subclasses give their type and override the start, per-frame
 * and disposal hooks. Callers run StartWork, then Update each frame, then Dispose, which calls
 * PreDispose only the first time.
 */
using System;
using ElnoNia;
using UnityEngine;

namespace View
{
    /// <summary>
    /// 基础工作
    /// </summary>
    public abstract class ViewBoardWork : IDisposable
    {
        protected int mTick = 0;
        protected long mCDMSMax = 0;
        protected float mCDSec = 0;

        protected bool mDone = false;

        public abstract EBoardWorkType GetBoardWorkType();

        /// <summary>
        /// cdms_max is in milliseconds and sets the remaining seconds, so 1500 gives mCDSec 1.5.
        /// </summary>
        public ViewBoardWork(int tick, long cdms_max)
        {
            this.mTick = tick;
            this.mCDMSMax = cdms_max;
            this.mCDSec = cdms_max / 1000f;
            this.mDone = false;
        }

        public int tick
        {
            get
            {
                return this.mTick;
            }
        }

        public long cdmsMax
        {
            get
            {
                return this.mCDMSMax;
            }
        }

        public float cdSec
        {
            get
            {
                return this.mCDSec;
            }
        }

        public bool done
        {
            get
            {
                return this.mDone;
            }
        }

        /// <summary>
        /// done changes only through this method; Update does not set it when the countdown ends.
        /// </summary>
        public void setDone(bool v)
        {
            this.mDone = v;
        }


        bool mDisposed = false;
        public void Dispose()
        {
            if (this.mDisposed)
            {
                return;
            }

            this.mDisposed = true;

            this.PreDispose();
        }

        // 执行顺序
        // StartWork->Update
        public void Update(float elapse_sec)
        {
            // Subtraction stops once the countdown is at or below zero, but the last step can go
            // below it: 0.01 minus 0.016 leaves -0.006. OnUpdate runs on every call either way.
            if (this.mCDSec > 0)
            {
                this.mCDSec -= elapse_sec;
            }

            this.OnUpdate(elapse_sec);
        }

        public void StartWork()
        {
            OnStartWork();
        }

        protected virtual void OnStartWork()
        {

        }

        protected virtual void OnUpdate(float elapse_sec)
        {
            
        }

        // acting as dtor
        protected virtual void PreDispose()
        {

        }
    }
}
