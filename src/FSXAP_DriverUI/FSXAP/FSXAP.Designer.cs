namespace FSXAP_DriverUI
{
    partial class FSXAP
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            this.butt_connectFSX = new System.Windows.Forms.Button();
            this.label_WaitDevice = new System.Windows.Forms.Label();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.timer_Update = new System.Windows.Forms.Timer(this.components);
            this.timer_FSX = new System.Windows.Forms.Timer(this.components);
            this.checkBox_AP_Enable = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // butt_connectFSX
            // 
            this.butt_connectFSX.Location = new System.Drawing.Point(12, 12);
            this.butt_connectFSX.Name = "butt_connectFSX";
            this.butt_connectFSX.Size = new System.Drawing.Size(96, 25);
            this.butt_connectFSX.TabIndex = 0;
            this.butt_connectFSX.Text = "Connect to FSX";
            this.butt_connectFSX.UseVisualStyleBackColor = true;
            this.butt_connectFSX.Click += new System.EventHandler(this.butt_connectFSX_Click);
            // 
            // label_WaitDevice
            // 
            this.label_WaitDevice.AutoSize = true;
            this.label_WaitDevice.Location = new System.Drawing.Point(114, 18);
            this.label_WaitDevice.Name = "label_WaitDevice";
            this.label_WaitDevice.Size = new System.Drawing.Size(269, 13);
            this.label_WaitDevice.TabIndex = 1;
            this.label_WaitDevice.Text = "Waiting for device.. Please select main screen or reset..";
            // 
            // serialPort1
            // 
            this.serialPort1.PortName = "COM3";
            // 
            // timer_Update
            // 
            this.timer_Update.Enabled = true;
            this.timer_Update.Interval = 250;
            this.timer_Update.Tick += new System.EventHandler(this.timer_Update_Tick);
            // 
            // timer_FSX
            // 
            this.timer_FSX.Interval = 200;
            this.timer_FSX.Tick += new System.EventHandler(this.timer_FSX_Tick);
            // 
            // checkBox_AP_Enable
            // 
            this.checkBox_AP_Enable.AutoSize = true;
            this.checkBox_AP_Enable.Enabled = false;
            this.checkBox_AP_Enable.Location = new System.Drawing.Point(12, 63);
            this.checkBox_AP_Enable.Name = "checkBox_AP_Enable";
            this.checkBox_AP_Enable.Size = new System.Drawing.Size(110, 17);
            this.checkBox_AP_Enable.TabIndex = 2;
            this.checkBox_AP_Enable.Text = "AP Master Switch";
            this.checkBox_AP_Enable.UseVisualStyleBackColor = true;
            // 
            // FSXAP
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 91);
            this.Controls.Add(this.checkBox_AP_Enable);
            this.Controls.Add(this.label_WaitDevice);
            this.Controls.Add(this.butt_connectFSX);
            this.Name = "FSXAP";
            this.Text = "FSXAP Driver UI";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FSXAP_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FSXAP_FormClosed);
            this.Load += new System.EventHandler(this.FSXAP_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private System.Windows.Forms.Button butt_connectFSX;
        private System.Windows.Forms.Label label_WaitDevice;
        private System.IO.Ports.SerialPort serialPort1;
        private System.Windows.Forms.Timer timer_Update;
        private System.Windows.Forms.Timer timer_FSX;
        private System.Windows.Forms.CheckBox checkBox_AP_Enable;
    }
}
