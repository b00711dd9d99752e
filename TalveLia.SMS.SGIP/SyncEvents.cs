/*
 * Pairs an auto-reset event that signals new data with a manual-reset exit event. Both are exposed
 * in one array for WaitHandle.WaitAny, where index 0 means new data and index 1 means exit.
 */
using System.Threading;

namespace TalveLia.SMS.SGIP
{
    /// <summary>
    /// 线程同步事件：新数据事件与退出事件；EventArray 中下标 1 为退出事件
    /// </summary>
    public class SyncEvents
    {
        private EventWaitHandle _newItemEvent;
        private EventWaitHandle _exitThreadEvent;
        private WaitHandle[] _eventArray;

        public SyncEvents()
        {
            _newItemEvent = new AutoResetEvent(false);
            // Manual reset, so once set it stays set and wakes every waiter until it is reset.
            _exitThreadEvent = new ManualResetEvent(false);
            _eventArray = new WaitHandle[] { _newItemEvent, _exitThreadEvent };
        }

        public EventWaitHandle NewItemEvent
        {
            get { return _newItemEvent; }
        }

        public EventWaitHandle ExitThreadEvent
        {
            get { return _exitThreadEvent; }
        }

        public WaitHandle[] EventArray
        {
            get { return _eventArray; }
        }
    }
}
