/*
 * Test window that turns operator input into one outgoing short message and hands it to the
 * sending side. The click handler wraps the fields in an MTWaitInfo and a SubmitInfo, appends the
 * result to the submit queue and then signals NewItemEvent. The queue and events come in through
 * the constructor and are shared with the sending worker, so the form touches the queue only under
 * its SyncRoot lock.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using TalveLia.SMS;
using TalveLia.SMS.Entity;
using TalveLia.SMS.BusinessFactory;
using Common;
using TalveLia.SMS.CMPP2;

namespace TalveLia.SMS.APPCMPP2
{
    public class SmsForm : Form
    {
        /// <summary>
        /// Shared with the sending worker. This form only appends to it, through the _submitData
        /// setter.
        /// </summary>
        private Queue<SubmitInfo> _submitQueue;
        /// <summary>
        /// Its NewItemEvent is set after every append so that the worker wakes up.
        /// </summary>
        private SyncEvents _submitEvents;
        private IContainer components;
        private GroupBox DebugBox;
		private MyControls.TextBoxExNumOnly LONG_SERV_NO;
        private MyControls.TextBoxExNumOnly MOBILE_NO;
        private TextBox SMS_CONTENT;
        private Label label3;
        private Button SendSms;
        private Label label2;
        private Label label1;
		private TextBox WAPURL;
        private Label label4;
        private Label label5;
        private TextBox SERVCODE;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the debug group. Only the send button gets a handler. The content and service
        /// code boxes start with sample text, so a test needs only the two number fields filled in.
        /// </summary>
        private void InitializeComponent()
        {
            this.DebugBox = new System.Windows.Forms.GroupBox();
            this.WAPURL = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.LONG_SERV_NO = new MyControls.TextBoxExNumOnly();
            this.MOBILE_NO = new MyControls.TextBoxExNumOnly();
            this.SMS_CONTENT = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SendSms = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.SERVCODE = new System.Windows.Forms.TextBox();
            this.DebugBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // DebugBox
            // 
            this.DebugBox.Controls.Add(this.SERVCODE);
            this.DebugBox.Controls.Add(this.label5);
            this.DebugBox.Controls.Add(this.WAPURL);
            this.DebugBox.Controls.Add(this.label4);
            this.DebugBox.Controls.Add(this.LONG_SERV_NO);
            this.DebugBox.Controls.Add(this.MOBILE_NO);
            this.DebugBox.Controls.Add(this.SMS_CONTENT);
            this.DebugBox.Controls.Add(this.label3);
            this.DebugBox.Controls.Add(this.SendSms);
            this.DebugBox.Controls.Add(this.label2);
            this.DebugBox.Controls.Add(this.label1);
            this.DebugBox.Location = new System.Drawing.Point(12, 12);
            this.DebugBox.Name = "DebugBox";
            this.DebugBox.Size = new System.Drawing.Size(367, 220);
            this.DebugBox.TabIndex = 33;
            this.DebugBox.TabStop = false;            
            //
            // WAPURL
            // 
            this.WAPURL.Location = new System.Drawing.Point(65, 122);
            this.WAPURL.Multiline = true;
            this.WAPURL.Name = "WAPURL";
            this.WAPURL.Size = new System.Drawing.Size(288, 37);
            this.WAPURL.TabIndex = 40;       
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 125);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(41, 12);
            this.label4.TabIndex = 39;
            this.label4.Text = "WAPURL";
            // 
            // LONG_SERV_NO
            // 
            this.LONG_SERV_NO.Location = new System.Drawing.Point(241, 26);
            this.LONG_SERV_NO.Name = "LONG_SERV_NO";
            this.LONG_SERV_NO.Size = new System.Drawing.Size(100, 21);
            this.LONG_SERV_NO.TabIndex = 0;
            // 
            // MOBILE_NO
            // 
            this.MOBILE_NO.Location = new System.Drawing.Point(65, 26);
            this.MOBILE_NO.Name = "MOBILE_NO";
            this.MOBILE_NO.Size = new System.Drawing.Size(100, 21);
            this.MOBILE_NO.TabIndex = 34;
            // 
            // SMS_CONTENT
            // 
            this.SMS_CONTENT.Location = new System.Drawing.Point(65, 64);
            this.SMS_CONTENT.Multiline = true;
            this.SMS_CONTENT.Name = "SMS_CONTENT";
            this.SMS_CONTENT.Size = new System.Drawing.Size(288, 52);
            this.SMS_CONTENT.TabIndex = 2;            
            this.SMS_CONTENT.Text = "测试test";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 64);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(29, 12);
            this.label3.TabIndex = 36;
            this.label3.Text = "内容";
            // 
            // SendSms
            // 
            this.SendSms.AutoSize = true;
            this.SendSms.Location = new System.Drawing.Point(290, 171);
            this.SendSms.Name = "SendSms";
            this.SendSms.Size = new System.Drawing.Size(63, 23);
            this.SendSms.TabIndex = 3;
            this.SendSms.Text = "发送短信";
            this.SendSms.UseVisualStyleBackColor = true;
            this.SendSms.Click += new System.EventHandler(this.SendSms_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(194, 29);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 12);
            this.label2.TabIndex = 34;
            this.label2.Text = "长号码";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 32;
            this.label1.Text = "手机号码";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 176);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 12);
            this.label5.TabIndex = 41;
            this.label5.Text = "业务代码";
            // 
            // SERVCODE
            // 
            this.SERVCODE.Location = new System.Drawing.Point(65, 171);
            this.SERVCODE.Name = "SERVCODE";
            this.SERVCODE.Size = new System.Drawing.Size(100, 21);
            this.SERVCODE.TabIndex = 42;
			this.SERVCODE.Text = "HELP";
            // 
            // SmsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(393, 244);
            this.Controls.Add(this.DebugBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SmsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "测试";
            this.DebugBox.ResumeLayout(false);
            this.DebugBox.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Reading this property removes the head item and returns null when the queue is empty,
        /// while assigning appends. Both sides lock the queue's SyncRoot because the queue comes in
        /// from outside and is shared with the sending worker.
        /// </summary>
        private SubmitInfo _submitData
        {
            get
            {
                lock (((ICollection)_submitQueue).SyncRoot)
                {
                    if (_submitQueue.Count > 0)
                    {
                        return _submitQueue.Dequeue();                        
                    }
                    return null;
                }
            }
            set
            {
                lock (((ICollection)_submitQueue).SyncRoot)
                {
                    this._submitQueue.Enqueue(value);
                }
            }
        }

        /// <summary>
        /// The count is read under the same lock as the queue's other uses. Another thread can
        /// change it as soon as the lock is released.
        /// </summary>
        private int _submitCount
        {
            get
            {
                lock (((ICollection)_submitQueue).SyncRoot)
                {
                    return _submitQueue.Count;
                }
            }
        }

        public SmsForm(Queue<SubmitInfo> submitQueue, SyncEvents submitEvents)
        {
            // Both arguments are checked before any controls are built, so a bad call creates no
            // window.
            if (submitQueue == null || submitEvents == null)
            {
                throw new Exception("SmsForm参数不能为空");
            }            
            InitializeComponent();

            _submitQueue = submitQueue;
            _submitEvents = submitEvents;
        }
 
        private void SendSms_Click(object sender, EventArgs e)
        {
            try
            {
               
                // Only the phone number, content and long number are required; the service code
                // and WAP link may go out empty.
                if (MOBILE_NO.Text.Length <= 0 || SMS_CONTENT.Text.Length <= 0 || LONG_SERV_NO.Text.Length <= 0)
                {
                    MessageBox.Show("参数不能为空");
                    return;
                }
                // The five input fields fill their places in the message. All other constructor
                // arguments are fixed values.
                MTWaitInfo mtWait = new MTWaitInfo("0",LONG_SERV_NO.Text,SERVCODE.Text, MOBILE_NO.Text, 1, "01", "0", SMS_CONTENT.Text, "", WAPURL.Text, 1, 1);
                _submitData = new SubmitInfo(mtWait, ShareData.SeqID,1);
                // The item is enqueued before the event is set, so a worker woken by the signal
                // finds it already queued.
                _submitEvents.NewItemEvent.Set();                
            }
            catch(Exception ex)
            {
                // Errors from building or queueing the message are shown to the operator instead
                // of escaping the click handler.
                MessageBox.Show("错误：" + ex.Message);
            }
        }
    }
}
