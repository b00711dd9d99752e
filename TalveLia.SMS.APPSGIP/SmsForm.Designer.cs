namespace TalveLia.SMS.APPSGIP
{
    partial class SmsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox DebugBox;
        private MyControls.TextBoxExNumOnly LONG_SERV_NO;
        private MyControls.TextBoxExNumOnly MOBILE_NO;
        private System.Windows.Forms.TextBox SMS_CONTENT;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button SendSms;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox WAPURL;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox SERVCODE;
        private System.Windows.Forms.Label label5;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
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
            this.SERVCODE = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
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
            this.DebugBox.Size = new System.Drawing.Size(367, 207);
            this.DebugBox.TabIndex = 33;
            this.DebugBox.TabStop = false;
            // 
            // WAPURL
            // 
            this.WAPURL.Location = new System.Drawing.Point(65, 122);
            this.WAPURL.Multiline = true;
            this.WAPURL.Name = "WAPURL";
            this.WAPURL.Size = new System.Drawing.Size(288, 37);
            this.WAPURL.TabIndex = 42;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 125);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(41, 12);
            this.label4.TabIndex = 41;
            this.label4.Text = "WAPURL";
            // 
            // LONG_SERV_NO
            // 
            this.LONG_SERV_NO.Location = new System.Drawing.Point(253, 26);
            this.LONG_SERV_NO.Name = "LONG_SERV_NO";
            this.LONG_SERV_NO.Size = new System.Drawing.Size(100, 21);
            this.LONG_SERV_NO.TabIndex = 1;
            this.LONG_SERV_NO.Text = "123661";
            // 
            // MOBILE_NO
            // 
            this.MOBILE_NO.Location = new System.Drawing.Point(65, 26);
            this.MOBILE_NO.Name = "MOBILE_NO";
            this.MOBILE_NO.Size = new System.Drawing.Size(100, 21);
            this.MOBILE_NO.TabIndex = 0;
            this.MOBILE_NO.Text = "19012341234";
            // 
            // SMS_CONTENT
            // 
            this.SMS_CONTENT.Location = new System.Drawing.Point(65, 64);
            this.SMS_CONTENT.Multiline = true;
            this.SMS_CONTENT.Name = "SMS_CONTENT";
            this.SMS_CONTENT.Size = new System.Drawing.Size(288, 52);
            this.SMS_CONTENT.TabIndex = 2;
            this.SMS_CONTENT.Text = "test";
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
            this.SendSms.Location = new System.Drawing.Point(290, 165);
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
            // SERVCODE
            // 
            this.SERVCODE.Location = new System.Drawing.Point(65, 167);
            this.SERVCODE.Name = "SERVCODE";
            this.SERVCODE.Size = new System.Drawing.Size(100, 21);
            this.SERVCODE.TabIndex = 44;
            this.SERVCODE.Text = "HELP";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 172);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 12);
            this.label5.TabIndex = 43;
            this.label5.Text = "业务代码";
            // 
            // SmsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(393, 232);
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

        #endregion
    }
}
