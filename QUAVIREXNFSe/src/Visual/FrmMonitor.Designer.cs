namespace QUAVIREX.NFSe.Visual
{
    partial class FrmMonitor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.listadeNotas = new System.Windows.Forms.ListBox();
            this.StatusMonitor = new System.Windows.Forms.StatusStrip();
            this.tssLStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.btStop = new System.Windows.Forms.Button();
            this.btStart = new System.Windows.Forms.Button();
            this.tmxRefreshService = new System.Windows.Forms.Timer(this.components);
            this.tmxRefreshFiles = new System.Windows.Forms.Timer(this.components);
            this.tmxMonitor = new System.Windows.Forms.Timer(this.components);
            this.StatusMonitor.SuspendLayout();
            this.SuspendLayout();
            // 
            // listadeNotas
            // 
            this.listadeNotas.FormattingEnabled = true;
            this.listadeNotas.Location = new System.Drawing.Point(13, 14);
            this.listadeNotas.Name = "listadeNotas";
            this.listadeNotas.Size = new System.Drawing.Size(266, 238);
            this.listadeNotas.TabIndex = 1;
            // 
            // StatusMonitor
            // 
            this.StatusMonitor.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tssLStatus});
            this.StatusMonitor.Location = new System.Drawing.Point(0, 308);
            this.StatusMonitor.Name = "StatusMonitor";
            this.StatusMonitor.Size = new System.Drawing.Size(292, 22);
            this.StatusMonitor.TabIndex = 4;
            this.StatusMonitor.Text = "statusStrip1";
            // 
            // tssLStatus
            // 
            this.tssLStatus.Name = "tssLStatus";
            this.tssLStatus.Size = new System.Drawing.Size(85, 17);
            this.tssLStatus.Text = "Serviço parado";
            // 
            // btStop
            // 
            this.btStop.Enabled = false;
            this.btStop.Location = new System.Drawing.Point(203, 258);
            this.btStop.Name = "btStop";
            this.btStop.Size = new System.Drawing.Size(75, 44);
            this.btStop.TabIndex = 6;
            this.btStop.Text = "Parar";
            this.btStop.UseVisualStyleBackColor = true;
            this.btStop.Click += new System.EventHandler(this.btStop_Click);
            // 
            // btStart
            // 
            this.btStart.Location = new System.Drawing.Point(122, 258);
            this.btStart.Name = "btStart";
            this.btStart.Size = new System.Drawing.Size(75, 44);
            this.btStart.TabIndex = 5;
            this.btStart.Text = "Iniciar";
            this.btStart.UseVisualStyleBackColor = true;
            this.btStart.Click += new System.EventHandler(this.btStart_Click);
            // 
            // tmxRefreshService
            // 
            this.tmxRefreshService.Interval = 5000;
            this.tmxRefreshService.Tick += new System.EventHandler(this.tmxRefreshService_Tick);
            // 
            // tmxRefreshFiles
            // 
            this.tmxRefreshFiles.Enabled = true;
            this.tmxRefreshFiles.Interval = 1000;
            this.tmxRefreshFiles.Tick += new System.EventHandler(this.tmxRefreshFiles_Tick);
            // 
            // tmxMonitor
            // 
            this.tmxMonitor.Tick += new System.EventHandler(this.tmxMonitor_Tick);
            // 
            // FrmMonitor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 330);
            this.Controls.Add(this.btStop);
            this.Controls.Add(this.btStart);
            this.Controls.Add(this.StatusMonitor);
            this.Controls.Add(this.listadeNotas);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmMonitor";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Monitor";
            this.Shown += new System.EventHandler(this.FrmMonitor_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMonitor_FormClosing);
            this.StatusMonitor.ResumeLayout(false);
            this.StatusMonitor.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox listadeNotas;
        private System.Windows.Forms.StatusStrip StatusMonitor;
        private System.Windows.Forms.ToolStripStatusLabel tssLStatus;
        private System.Windows.Forms.Button btStop;
        private System.Windows.Forms.Button btStart;
        private System.Windows.Forms.Timer tmxRefreshService;
        private System.Windows.Forms.Timer tmxRefreshFiles;
        private System.Windows.Forms.Timer tmxMonitor;
    }
}
