namespace ZaltaLio
{
    partial class FormZenvotia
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormZenvotia));
            this.label1 = new System.Windows.Forms.Label();
            this.timerUpgrade = new System.Windows.Forms.Timer();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.comboBoxLanguages = new System.Windows.Forms.ComboBox();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.timerReboot = new System.Windows.Forms.Timer();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(0, 350);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(800, 103);
            this.label1.Text = "Looking for cab file";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // timerUpgrade
            // 
            this.timerUpgrade.Enabled = true;
            this.timerUpgrade.Interval = 2000;
            this.timerUpgrade.Tick += new System.EventHandler(this.timerUpgrade_Tick);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(226, 130);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(347, 149);
            // 
            // comboBoxLanguages
            // 
            this.comboBoxLanguages.Location = new System.Drawing.Point(23, 170);
            this.comboBoxLanguages.Name = "comboBoxLanguages";
            this.comboBoxLanguages.Size = new System.Drawing.Size(94, 23);
            this.comboBoxLanguages.TabIndex = 92;
            this.comboBoxLanguages.Visible = false;
            // 
            // serialPort1
            // 
            this.serialPort1.BaudRate = 115200;
            this.serialPort1.PortName = "COM2";
            // 
            // timerReboot
            // 
            this.timerReboot.Interval = 3000;
            this.timerReboot.Tick += new System.EventHandler(this.timerReboot_Tick);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(17, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 20);
            this.label2.Text = "08/05/2020";
            // 
            // FormZenvotia
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxLanguages);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormZenvotia";
            this.Text = "ZaltaLio";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.FormZenvotia_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer timerUpgrade;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ComboBox comboBoxLanguages;
        private System.IO.Ports.SerialPort serialPort1;
        private System.Windows.Forms.Timer timerReboot;
        private System.Windows.Forms.Label label2;
    }
}
