/*
 * Edits one receiver's parameters and sends them in a single writeParameters call addressed to its
 * current address. The constructor fills the combos and selects the entries that match the stored
 * values. Writing copies the choices into the shared devParameters object before sending, except
 * the new address, which goes only to the bus.
 */
using System;
using System.Windows.Forms;
using ElreTra;

namespace NORVORA
{
    /// <summary>
    /// Parametri di un ricevitore: indirizzo, indirizzo del telecomando, portante, toggle e tolleranza,
    /// scritti sul bus con writeParameters.
    /// </summary>
    public class frmParameters : Form
    {
        private devParameters parameters;
        private Label lblAddress;
        private ExtNumericUpDown numAddress;
        private Label lblRemote;
        private ExtNumericUpDown numRemote;
        private Label lblCarrier;
        private ComboBox cboCarrier;
        private Label lblToggle;
        private ComboBox cboToggle;
        private Label lblTolerance;
        private ComboBox cboTolerance;
        private Button btnWrite;
        private Button btnCancel;

        public frmParameters(devParameters pars)
        {
            parameters = pars;
            InitializeComponent();

            frmOfflineManagement.riempiCombo(cboCarrier, cboToggle, cboTolerance);

            numAddress.Value = parameters.address;
            // The remote address control goes up to 31, so a larger stored value is shown as 31; a
            // Value above Maximum would throw.
            numRemote.Value = Math.Min(parameters.remoteaddress, numRemote.Maximum);
            foreach (ByteComboItem item in cboCarrier.Items)
                if (item.id == parameters.carrier)
                    cboCarrier.SelectedItem = item;
            cboToggle.SelectedIndex = parameters.toggle ? 0 : 1;
            foreach (ByteComboItem item in cboTolerance.Items)
                if (item.id == (byte)parameters.tolerance)
                    cboTolerance.SelectedItem = item;
        }

        private void InitializeComponent()
        {
            this.lblAddress = new Label() { Location = new System.Drawing.Point(12, 15), AutoSize = true, Name = "lblAddress" };
            this.numAddress = new ExtNumericUpDown() { Location = new System.Drawing.Point(170, 12), Size = new System.Drawing.Size(102, 20), Name = "numAddress", Hexadecimal = true, Maximum = 0xEF };
            this.lblRemote = new Label() { Location = new System.Drawing.Point(12, 42), AutoSize = true, Name = "lblRemote" };
            this.numRemote = new ExtNumericUpDown() { Location = new System.Drawing.Point(170, 39), Size = new System.Drawing.Size(102, 20), Name = "numRemote", Hexadecimal = true, Maximum = 31 };
            this.lblCarrier = new Label() { Location = new System.Drawing.Point(12, 69), AutoSize = true, Name = "lblCarrier" };
            this.cboCarrier = new ComboBox() { Location = new System.Drawing.Point(170, 66), Size = new System.Drawing.Size(102, 21), Name = "cboCarrier", DropDownStyle = ComboBoxStyle.DropDownList };
            this.lblToggle = new Label() { Location = new System.Drawing.Point(12, 96), AutoSize = true, Name = "lblToggle" };
            this.cboToggle = new ComboBox() { Location = new System.Drawing.Point(170, 93), Size = new System.Drawing.Size(102, 21), Name = "cboToggle", DropDownStyle = ComboBoxStyle.DropDownList };
            this.lblTolerance = new Label() { Location = new System.Drawing.Point(12, 123), AutoSize = true, Name = "lblTolerance" };
            this.cboTolerance = new ComboBox() { Location = new System.Drawing.Point(170, 120), Size = new System.Drawing.Size(102, 21), Name = "cboTolerance", DropDownStyle = ComboBoxStyle.DropDownList };
            this.btnWrite = new Button() { Location = new System.Drawing.Point(12, 156), Size = new System.Drawing.Size(120, 30), Name = "btnWrite" };
            this.btnCancel = new Button() { Location = new System.Drawing.Point(152, 156), Size = new System.Drawing.Size(120, 30), Name = "btnCancel", DialogResult = DialogResult.Cancel };
            this.btnWrite.Click += new EventHandler(this.btnWrite_Click);
            this.Controls.AddRange(new Control[] { lblAddress, numAddress, lblRemote, numRemote, lblCarrier, cboCarrier, lblToggle, cboToggle, lblTolerance, cboTolerance, btnWrite, btnCancel });
            this.CancelButton = btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 198);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "frmParameters";

            this.Text = Program.linguaCorr.getMessaggioByName("parameters");
            lblAddress.Text = Program.linguaCorr.getMessaggioByName("new_address");
            lblRemote.Text = Program.linguaCorr.getMessaggioByName("remote_code");
            lblCarrier.Text = Program.linguaCorr.getMessaggioByName("carrier");
            lblToggle.Text = Program.linguaCorr.getMessaggioByName("toggle_bit");
            lblTolerance.Text = Program.linguaCorr.getMessaggioByName("tolerance");
            btnWrite.Text = Program.linguaCorr.getMessaggioByName("write");
            btnCancel.Text = Program.linguaCorr.getMessaggioByName("cancel");
        }

        private void btnWrite_Click(object sender, EventArgs e)
        {
            // Each combo must have a selection here, because the casts read SelectedItem directly.
            parameters.remoteaddress = (byte)numRemote.Value;
            parameters.carrier = ((ByteComboItem)cboCarrier.SelectedItem).id;
            parameters.toggle = ((BoolComboItem)cboToggle.SelectedItem).value;
            parameters.tolerance = (ABIRTolerance)((ByteComboItem)cboTolerance.SelectedItem).id;
            Program.bus.writeParameters(parameters.line, parameters.branch, parameters.subbranch, parameters.address, parameters.carrier,
                parameters.remoteaddress, (byte)numAddress.Value, parameters.toggle, (byte)parameters.tolerance);
            DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
