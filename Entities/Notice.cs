/*
 * Plain data object for a notice, holding its id, title, content and the time it was added. The
 * constructor leaves Id at zero, sets title and content to empty strings and stamps Addtime.
 */
using System;

namespace Entities
{
    /// <summary>
    /// 公告
    /// </summary>
    public class Notice
    {
        private int _id;
        private string _title;
        private string _content;
        private DateTime _addtime;
        public Notice()
        {
            Title = "";
            Content = "";
            // Addtime is the local time when the object is created, not when it is saved.
            Addtime = DateTime.Now;
        }
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        public string Content
        {
            get { return _content; }
            set { _content = value; }
        }
        public DateTime Addtime
        {
            get { return _addtime; }
            set { _addtime = value; }
        }
    }
}
