/*
 * Modal wait for a remote key press reported by one receiver. While the form is open it listens
 * for engaged messages; the first one from the receiver's address fills toggleBit, remoteAddress
 * and keyNumber and closes the form with OK. Cancel, Escape or the optional timeout close it with
 * Cancel and leave those fields at their defaults.
 */
using System;
using System.Windows.Forms;
using ElreTra;

namespace NORVORA
{
    /// <summary>
    /// Attende la pressione di un tasto del telecomando sul ricevitore (engagedReceived);
    /// secondi &gt; 0 è il tempo massimo di attesa, 0 attende fino ad Annulla.
    /// </summary>
    public class frmKeyAutoRead : Form
    {
        public bool toggleBit;
        public byte remoteAddress;
        public byte keyNumber;

        private devParameters parameters;
        private Label lblWaiting;
        private Button btnCancel;
        private Timer tmrTimeout;

        public frmKeyAutoRead(devParameters pars, int secondi)
        {
            parameters = pars;
            this.lblWaiting = new Label() { Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(300, 40), Name = "lblWaiting", Text = Program.linguaCorr.getMessaggioByName("item22") };
            this.btnCancel = new Button() { Location = new System.Drawing.Point(112, 60), Size = new System.Drawing.Size(100, 30), Name = "btnCancel", Text = Program.linguaCorr.getMessaggioByName("cancel"), DialogResult = DialogResult.Cancel };
            // Math.Max keeps the interval valid when secondi is 0 or negative; the timer is then
            // not enabled. For example, 10 gives a 10000 ms limit.
            this.tmrTimeout = new Timer() { Interval = Math.Max(secondi, 1) * 1000, Enabled = secondi > 0 };
            this.tmrTimeout.Tick += (s, e) => { DialogResult = DialogResult.Cancel; this.Close(); };
            this.Controls.AddRange(new Control[] { lblWaiting, btnCancel });
            this.CancelButton = btnCancel;
            this.ClientSize = new System.Drawing.Size(324, 100);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "frmKeyAutoRead";
            this.Text = Program.linguaCorr.getMessaggioByName("auto_learn");
            this.Load += (s, e) => Program.bus.engagedReceived += new engagedEventHandler(bus_engagedReceived);
            // Detaching on close stops later key presses from reaching a closed form; a new
            // delegate for the same method on this instance removes the one added on Load.
            this.FormClosed += (s, e) => { tmrTimeout.Enabled = false; Program.bus.engagedReceived -= new engagedEventHandler(bus_engagedReceived); };
        }

        private void bus_engagedReceived(object sender, EngagedMsgEventArgs e)
        {
            if (e.srcAddress != parameters.address)
                return;
            // The results are copied on the UI thread before DialogResult is set, so the caller
            // can read them once ShowDialog returns OK.
            this.BeginInvoke(new MethodInvoker(() =>
            {
                toggleBit = e.toggleBit;
                remoteAddress = e.remoteAddress;
                keyNumber = e.keyNumber;
                DialogResult = DialogResult.OK;
                this.Close();
            }));
        }
    }
}
