/*
 * Start-up dialog that lists the serial ports, lets the user switch language, and reports the
 * outcome through DialogResult: OK once the bus has opened on the chosen port, Ignore to work
 * without a bus, and Abort otherwise. Changing language stores the choice at once and relabels the
 * form. Connecting sets Program.bus to the Plant's bus object only when its initialisation
 * succeeded.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using ElreTra;

namespace NORVORA
{
    /// <summary>
    /// Finestra iniziale: porta seriale e lingua; Connetti (OK), Offline (Ignore), Esci (Abort).
    /// </summary>
    public class frmBSASelection : Form
    {
        private Label lblPort;
        private ComboBox cboPort;
        private Label lblLanguage;
        private ComboBox cboLanguage;
        private Button btnConnect;
        private Button btnOffline;
        private Button btnExit;

        public frmBSASelection()
        {
            InitializeComponent();
            cboPort.Items.AddRange(SerialPort.GetPortNames());
            // The first port is selected only when one exists; with no ports the box stays empty
            // and its text can still be typed in.
            if (cboPort.Items.Count > 0)
                cboPort.SelectedIndex = 0;
            foreach (language lingua in Program.lingue)
                cboLanguage.Items.Add(lingua);
            cboLanguage.SelectedItem = Program.linguaCorr;
            // The handler is attached after the initial selection, so showing the current language
            // does not trigger a save.
            cboLanguage.SelectedIndexChanged += new EventHandler(cboLanguage_SelectedIndexChanged);
            applicaTesti();
        }

        private void InitializeComponent()
        {
            this.lblPort = new Label() { Location = new System.Drawing.Point(12, 15), AutoSize = true, Name = "lblPort" };
            this.cboPort = new ComboBox() { Location = new System.Drawing.Point(118, 12), Size = new System.Drawing.Size(200, 21), Name = "cboPort" };
            this.lblLanguage = new Label() { Location = new System.Drawing.Point(12, 45), AutoSize = true, Name = "lblLanguage" };
            this.cboLanguage = new ComboBox() { Location = new System.Drawing.Point(118, 42), Size = new System.Drawing.Size(200, 21), Name = "cboLanguage", DropDownStyle = ComboBoxStyle.DropDownList };
            this.btnConnect = new Button() { Location = new System.Drawing.Point(12, 78), Size = new System.Drawing.Size(96, 30), Name = "btnConnect" };
            this.btnOffline = new Button() { Location = new System.Drawing.Point(117, 78), Size = new System.Drawing.Size(96, 30), Name = "btnOffline" };
            this.btnExit = new Button() { Location = new System.Drawing.Point(222, 78), Size = new System.Drawing.Size(96, 30), Name = "btnExit" };
            this.btnConnect.Click += new EventHandler(this.btnConnect_Click);
            this.btnOffline.Click += new EventHandler(this.btnOffline_Click);
            this.btnExit.Click += new EventHandler(this.btnExit_Click);
            this.Controls.AddRange(new Control[] { lblPort, cboPort, lblLanguage, cboLanguage, btnConnect, btnOffline, btnExit });
            this.AcceptButton = btnConnect;
            this.ClientSize = new System.Drawing.Size(330, 120);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmBSASelection";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormClosing += new FormClosingEventHandler(this.frmBSASelection_FormClosing);
        }

        private void applicaTesti()
        {
            this.Text = "VALRITO-IR";
            lblPort.Text = Program.linguaCorr.getMessaggioByName("item20");
            lblLanguage.Text = Program.linguaCorr.getMessaggioByName("item21");
            btnConnect.Text = Program.linguaCorr.getMessaggioByName("connect");
            btnOffline.Text = Program.linguaCorr.getMessaggioByName("offline");
            btnExit.Text = Program.linguaCorr.getMessaggioByName("exit");
        }

        private void cboLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            string id = ((language)cboLanguage.SelectedItem).id;
            if (Program.langExists(id))
            {
                Program.linguaCorr = Program.getLangById(id);
                Program.saveIni();
                applicaTesti();
            }
        }

        /// <summary>
        /// Apre il bus sulla porta; false se la porta non si apre.
        /// </summary>
        internal bool connect(string porta)
        {
            // The Plant is stopped before init so that a second attempt, e.g. after a port that
            // failed to open, initialises it again; success is read only from the inited flag.
            Plant.stop();
            Plant.init(porta);
            if (!Plant.ab.inited)
                return false;
            Program.bus = Plant.ab;
            return true;
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            if (connect(cboPort.Text.Trim()))
            {
                DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                MessageBox.Show(Program.linguaCorr.getMessaggioByName("error1") + " " + cboPort.Text, Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnOffline_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Ignore;
            this.Close();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
            this.Close();
        }

        private void frmBSASelection_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing with the window button leaves a result other than OK or Ignore; mapping all
            // of those to Abort leaves callers with exactly three outcomes.
            if (DialogResult != DialogResult.OK && DialogResult != DialogResult.Ignore)
                DialogResult = DialogResult.Abort;
        }
    }
}
