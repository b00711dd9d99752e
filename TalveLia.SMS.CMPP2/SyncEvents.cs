namespace TalveLia.SMS.CMPP2
{
    /// <summary>
    /// 线程同步事件：新数据事件与退出事件；EventArray 中下标 1 为退出事件（与 SGIP 的相同）
    /// </summary>
    public class SyncEvents : TalveLia.SMS.SGIP.SyncEvents
    {
    }
}
