/*
 * Shows a fixed-size dialog with a title label above a progress bar, built entirely in code.
 * Callers update it through setTitle and setProgress. It has no control box, so the user cannot
 * close it and the code that shows it must hide or close it.
 */
using System.Windows.Forms;

namespace NORVORA
{
    /// <summary>
    /// Finestra di avanzamento mostrata mentre si parla con un ricevitore.
    /// </summary>
    public class frmProgressBar : Form
    {
        private Label lblTitle;
        private ProgressBar pgbProgress;

        public frmProgressBar()
        {
            this.lblTitle = new Label() { Location = new System.Drawing.Point(12, 9), Size = new System.Drawing.Size(300, 20), Name = "lblTitle" };
            this.pgbProgress = new ProgressBar() { Location = new System.Drawing.Point(12, 32), Size = new System.Drawing.Size(300, 23), Name = "pgbProgress", Maximum = 32 };
            this.Controls.AddRange(new Control[] { lblTitle, pgbProgress });
            this.ClientSize = new System.Drawing.Size(324, 67);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "frmProgressBar";
            this.Text = "VALRITO-IR";
        }

        public void setTitle(string titolo)
        {
            lblTitle.Text = titolo;
        }

        /// <summary>
        /// Maximum is set before Value so that a value above the old maximum is accepted. Value is
        /// then capped at massimo, so (40, 32) shows a full bar. valore must not be below zero.
        /// </summary>
        public void setProgress(int valore, int massimo)
        {
            pgbProgress.Maximum = massimo;
            pgbProgress.Value = System.Math.Min(valore, massimo);
        }
    }
}
