/*
 * Wraps one worker thread whose body is the virtual Run, with start, suspend, stop and status
 * checks built on Thread.ThreadState flags. Each transition raises ThreadStateEvent and errors go
 * out through MsgEvent; both are no-ops when nothing has subscribed. After starting or resuming,
 * StartRun sets the shared NewItemEvent so that a Run waiting on it wakes at once. Subclasses get
 * the shared SyncEvents through the constructor and read it as _syncEvents.
 */
using System;
using System.Threading;
using TalveLia.SMS.SGIP;

namespace TalveLia.SMS.APPSGIP.MyThread
{
    /// <summary>
    /// 线程类，提供mo,report,submit线程
    /// </summary>
    public abstract class ThreadBase
    {
        #region 变量

        /// <summary>
        /// 锁对象
        /// </summary>
        protected object _syncSuspendLogLockObject;

        /// <summary>
        /// 线程
        /// </summary>
        protected Thread _thread;

        /// <summary>
        /// 消息事件
        /// </summary>
        public event MsgEventDelegate MsgEvent;

        /// <summary>
        /// 线程状态
        /// </summary>
        public event ThreadStateDelegate ThreadStateEvent;


        /// <summary>
        /// Set once in the constructor, which rejects null.
        /// </summary>
        protected SyncEvents _syncEvents;
        #endregion


        #region 方法

        protected void OnMsg(string msg, MsgLevel level)
        {
            if (MsgEvent != null)
            {
                MsgEvent(msg, level);
            }
        }

        public void SetThreadPriority(System.Threading.ThreadPriority threadPriority)
        {
            // StartRun must have created the thread first; before that _thread is null.
            _thread.Priority = threadPriority;
        }
        /// <summary>
        /// 保护方法：激发ThreadState事件
        /// </summary>
        /// <param name="state">状态</param>
        protected void OnThreadState(ThreadState state)
        {
            if (ThreadStateEvent != null)
            {
                // This instance is passed as the sender, so one handler can serve several threads.
                ThreadStateEvent(this, state);
            }
        }
        #endregion

        #region 构造函数
        public ThreadBase(SyncEvents syncEvents)
        {
            if (syncEvents == null)
            {
                throw (new Exception("syncEvents参数不能为空！"));
            }
            _syncEvents = syncEvents;
            _syncSuspendLogLockObject = new object();

        }
        #endregion

        #region 线程启动相关
      
        /// <summary>
        /// 启动线程，如果线程启动未启动或暂停后重新启动，否则不起作用
        /// </summary>
        public void StartRun()
        {
            try
            {
                // The Thread object is created on the first call.
                if (_thread == null)
                {
                    _thread = new Thread(new ThreadStart(this.Run));
                }

                // Three cases are handled: never started, suspended, or finished. A thread that is
                // running matches none of them, and the call does nothing.
                if ((_thread.ThreadState & ThreadState.Unstarted) != 0)
                {
                    // State subscribers hear Running before Start is called.
                    OnThreadState(ThreadState.Running);
                    _thread.Start();
                    _syncEvents.NewItemEvent.Set();
                }
                else if ((_thread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
                {
                    OnThreadState(ThreadState.Running);
                    _thread.Resume();
                    _syncEvents.NewItemEvent.Set();
                }
                else if ((_thread.ThreadState & ThreadState.Stopped) != 0)
                {
                    OnThreadState(ThreadState.Running);
                    // A stopped Thread cannot be started again, so a new one replaces it, running
                    // the same Run.
                    _thread = null;

                    _thread = new Thread(new ThreadStart(this.Run));
                    _thread.Start();

                    _syncEvents.NewItemEvent.Set();
                }
            }
            catch (Exception ex)
            {
                OnMsg("线程启动错误" + ex.Message, MsgLevel.Err);
            }
        }
        /// <summary>
        /// 暂停线程
        /// </summary>
        public void Suspend()
        {
            try
            {
                // Only a thread that is running (not unstarted, stopped or already suspended) gets
                // suspended, and errors are ignored.
                if (_thread != null && (_thread.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped | ThreadState.Suspended | ThreadState.SuspendRequested)) == 0)
                {
                    OnThreadState(ThreadState.Suspended);

                    // This lock is held around the Suspend call.
                    lock (_syncSuspendLogLockObject)//相当于手工Monitor.Enter和Monitor.Exit
                    {
                        _thread.Suspend();
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 终止线程，线程进入Stopped状态，调用Start重新启动
        /// </summary>
        virtual public void Stop()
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
                    _thread.Abort();   //抛出取消异常
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception)
            {
            }
            finally
            {
                // Raised even when there was no thread to abort or the abort threw.
                OnThreadState(ThreadState.Stopped);
            }
        }

        /// <summary>
        /// 线程入口方法
        /// </summary>
        virtual protected void Run() { }

        /// <summary>
        /// 检查线程是否已停止
        /// </summary>
        /// <returns></returns>
        public bool IsStop()
        {
            // True when the thread was never created, has finished or is being aborted; a
            // suspended thread counts as not stopped.
            if (_thread == null || (_thread.ThreadState & (ThreadState.Stopped | ThreadState.Aborted | ThreadState.AbortRequested)) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 终止线程
        /// </summary>
        public void StopImmediately()
        {
            try
            {
                // Same steps as Stop, but not virtual, so overrides of Stop do not change it.
                if (_thread != null)
                {
                    if ((_thread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
                    {
                        _thread.Resume();
                    }
                    _thread.Abort();   //抛出取消异常
                }
            }
            catch (ThreadAbortException)
            {  
            }
            catch(Exception)
            {
            }

            finally
            {
                OnThreadState(ThreadState.Stopped);
            }
        }

        #endregion
    }
}
