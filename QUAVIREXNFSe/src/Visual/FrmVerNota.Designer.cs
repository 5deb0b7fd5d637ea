namespace QUAVIREX.NFSe.Visual
{
    partial class FrmVerNota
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
            this.SuspendLayout();
            // 
            // FrmVerNota
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(671, 482);
            this.Name = "FrmVerNota";
            this.Text = "FrmVerNota";
            this.Load += new System.EventHandler(this.FrmVerNota_Load);
            this.ResumeLayout(false);
        }
    }
}
