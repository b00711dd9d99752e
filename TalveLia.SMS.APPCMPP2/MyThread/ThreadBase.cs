/*
 * Wraps one worker thread for subclasses that override Run. StartRun creates, starts or resumes
 * the thread and sets NewItemEvent so a Run waiting on it wakes. Suspend and Stop act through
 * Thread.Suspend, Resume and Abort. Suspend takes _syncSuspendLogLockObject before suspending, and
 * workers hold the same lock while handling an item, so a thread is never frozen mid-item.
 * MsgEvent and ThreadStateEvent carry log text and state changes to subscribers.
 */
using System;
using System.Threading;
using TalveLia.SMS.CMPP2;

namespace TalveLia.SMS.APPCMPP2.MyThread
{
    /// <summary>
    /// 工作线程基类：线程的启动、挂起、停止及其状态和消息事件
    /// </summary>
    public abstract class ThreadBase
    {
        /// <summary>
        /// 挂起时持有的锁：工作循环每处理一项取一次，挂起只落在两项之间
        /// </summary>
        protected object _syncSuspendLogLockObject = new object();
        protected Thread _thread;
        protected SyncEvents _syncEvents;

        public event MsgEventDelegate MsgEvent;
        public event ThreadStateDelegate ThreadStateEvent;

        public ThreadBase(SyncEvents syncEvents)
        {
            if (syncEvents == null)
            {
                throw new Exception("syncEvents参数不能为空！");
            }
            _syncEvents = syncEvents;
        }

        protected void OnMsg(string msg, MsgLevel level)
        {
            if (MsgEvent != null)
            {
                MsgEvent(msg, level);
            }
        }

        protected void OnThreadState(ThreadState state)
        {
            if (ThreadStateEvent != null)
            {
                ThreadStateEvent(this, state);
            }
        }

        public void SetThreadPriority(ThreadPriority threadPriority)
        {
            // _thread is null until StartRun first runs, so this must be called after it.
            _thread.Priority = threadPriority;
        }

        /// <summary>
        /// 启动线程：未启动的启动，挂起的恢复，已结束的重新建立
        /// </summary>
        public void StartRun()
        {
            try
            {
                // A finished thread cannot be started again, so a new Thread object replaces it.
                if (_thread == null || (_thread.ThreadState & ThreadState.Stopped) != 0)
                {
                    _thread = new Thread(Run);
                }
                if ((_thread.ThreadState & ThreadState.Unstarted) != 0)
                {
                    OnThreadState(ThreadState.Running);
                    _thread.Start();
                    // Setting NewItemEvent after a start or resume lets a Run blocked on it go on
                    // at once instead of waiting for its timeout.
                    _syncEvents.NewItemEvent.Set();
                }
                else if ((_thread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
                {
                    OnThreadState(ThreadState.Running);
                    _thread.Resume();
                    _syncEvents.NewItemEvent.Set();
                }
            }
            catch (Exception ex)
            {
                OnMsg("线程启动错误" + ex.Message, MsgLevel.Err);
            }
        }

        public void Suspend()
        {
            try
            {
                // Only a thread that is started, still alive and not yet suspended gets suspended;
                // any other state is ignored.
                if (_thread != null && (_thread.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped | ThreadState.Suspended | ThreadState.SuspendRequested)) == 0)
                {
                    OnThreadState(ThreadState.Suspended);
                    lock (_syncSuspendLogLockObject)
                    {
                        _thread.Suspend();
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 终止线程（在线程自身中调用时结束 Run）
        /// </summary>
        public virtual void Stop()
        {
            try
            {
                if (_thread != null)
                {
                    // A suspended thread is resumed first; Abort on it would throw and leave it
                    // suspended.
                    if ((_thread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
                    {
                        _thread.Resume();
                    }
                    // When Stop runs on the worker thread itself, as Run does on exit, Abort
                    // raises ThreadAbortException here, and the finally block still reports
                    // Stopped.
                    _thread.Abort();
                }
            }
            catch (Exception) { }
            finally
            {
                OnThreadState(ThreadState.Stopped);
            }
        }

        /// <summary>
        /// 由退出事件结束的线程用它作 Stop：挂起的线程看不到退出事件，先恢复
        /// </summary>
        protected void StopByExitEvent()
        {
            if (_thread != null && (_thread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
            {
                StartRun();
            }
            _syncEvents.ExitThreadEvent.Set();
        }

        public bool IsStop()
        {
            // A thread that was never created counts as stopped, as does one being aborted.
            return _thread == null || (_thread.ThreadState & (ThreadState.Stopped | ThreadState.Aborted | ThreadState.AbortRequested)) != 0;
        }

        /// <summary>
        /// The default Run does nothing, so a subclass that does not override it ends as soon as it
        /// starts.
        /// </summary>
        protected virtual void Run() { }
    }
}
