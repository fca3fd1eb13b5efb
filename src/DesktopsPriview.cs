/*
 * Defines a borderless 317 by 280 form that opens centered on screen. The constructor builds the
 * layout first and then keeps the form off the taskbar.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace DesktopManager
{
    public class DesktopsPriview : Form
    {
        #region  Code

        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(317, 280);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DesktopsPriview";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DesktopsPriview";
            this.ResumeLayout(false);
        }

        #endregion

        public DesktopsPriview()
        {
            InitializeComponent();
            this.ShowInTaskbar = false;
        }
    }
}
