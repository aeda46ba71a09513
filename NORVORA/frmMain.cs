/*
 * Main window for finding IR receivers on the bus and opening their parameter and command dialogs.
 * A search runs on a background thread while parametersReceived is subscribed. Each reply is
 * passed to writeParameters with the chosen sub-branch, stored in devices by address, and the list
 * view is rebuilt. tmrEnable closes the search window: its tick unsubscribes the handler, clears
 * the programming relay frame and re-enables the search controls. A bus disconnection shows an
 * error, stops the bus and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElreTra;
using System.Threading;

namespace NORVORA
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Holds one entry per address, because bus_parametersReceived replaces duplicates. List
        /// items carry the address in Tag so the dialogs can find their entry here.
        /// </summary>
        List<devParameters> devices = new List<devParameters>();
        
        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            TranslationManager.localize(this);
            this.Text += " Ver. " + System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;

            lstDevices.Columns[0].Text = toProperCase(Program.linguaCorr.getMessaggioByName("address"));
            lstDevices.Columns[1].Text = toProperCase(Program.linguaCorr.getMessaggioByName("remote_code"));
            lstDevices.Columns[2].Text = toProperCase(Program.linguaCorr.getMessaggioByName("carrier"));
            lstDevices.Columns[3].Text = toProperCase(Program.linguaCorr.getMessaggioByName("toggle_bit"));
            lstDevices.Columns[4].Text = toProperCase(Program.linguaCorr.getMessaggioByName("tolerance"));

            cboSubBranch.Items.Add(Program.linguaCorr.getMessaggioByName("none"));
            for(int i = 1; i<9;i++)
                cboSubBranch.Items.Add(i.ToString());
            // Index 0 is "none" and items 1–8 follow, so SelectedIndex equals the sub-branch
            // number (0–8) passed to the search and to writeParameters.
            cboSubBranch.SelectedIndex = 0;

            Program.bus.busDisconnected += new disconnectedEventHandler(bus_busDisconnected);
        }

        /// <summary>
        /// Uppercases only the first character, so "remote code" becomes "Remote code". An empty
        /// message string throws on ori[0].
        /// </summary>
        private string toProperCase(string ori)
        {
            return (ori[0].ToString().ToUpper()) + ori.Substring(1);
        }

        private void bus_busDisconnected(object sender, EventArgs e)
        {
            // Invoke runs the body on the form's UI thread, so the handler works whichever thread
            // raises the event. Removing a new delegate instance detaches the original because
            // delegates compare by target and method.
            this.Invoke(new MethodInvoker(() =>
            {
                MessageBox.Show(Program.linguaCorr.getMessaggioByName("error9"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                Program.bus.busDisconnected -= new disconnectedEventHandler(bus_busDisconnected);
                Program.bus.Stop();
                this.Close();
            }));
        }

        private void compilaListaDevices()
        {
            // The whole rebuild is marshalled to the UI thread. devices is re-sorted by address
            // each time, so rows stay in address order.
            this.Invoke(new MethodInvoker(() =>
                {
                    lstDevices.Items.Clear();
                    devices = (from x in devices orderby x.address select x).ToList();
                    foreach (devParameters dispo in devices)
                    {
                        ListViewItem item = new ListViewItem();
                        item.Tag = dispo.address;
                        // Addresses and remote codes show as two hex digits, so 10 becomes "0A";
                        // Tag keeps the raw byte for lookups.
                        item.Text = dispo.address.ToString("X2");
                        ListViewItem.ListViewSubItem tmp = new ListViewItem.ListViewSubItem();
                        tmp.Text = dispo.remoteaddress.ToString("X2");
                        item.SubItems.Add(tmp);
                        tmp = new ListViewItem.ListViewSubItem();
                        tmp.Text = dispo.carrier.ToString();
                        item.SubItems.Add(tmp);
                        tmp = new ListViewItem.ListViewSubItem();
                        if (dispo.toggle)
                            tmp.Text = Program.linguaCorr.getMessaggioByName("yes");
                        else
                            tmp.Text = Program.linguaCorr.getMessaggioByName("no");
                        item.SubItems.Add(tmp);
                        tmp = new ListViewItem.ListViewSubItem();
                        tmp.Text = enumItemToText(dispo.tolerance);

                        item.SubItems.Add(tmp);
                        lstDevices.Items.Add(item);
                    }
                }));
        }

        private void bus_parametersReceived(object sender, ParamsMsgEventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
                {
                    // The received carrier, code, toggle and tolerance go back to the bus with the
                    // currently selected sub-branch index before the entry is stored.
                    Program.bus.writeParameters(0, 0, (byte)cboSubBranch.SelectedIndex, e.srcAddress, e.remoteCarrier, e.remoteCode, e.srcAddress, e.remoteToggle, (byte)e.deviceTolerance);
                    //remuovo prima dispositivi dalla lista
                    if (devices != null && devices.Count > 0)
                    {
                        List<devParameters> toRemove = new List<devParameters>();
                        foreach (devParameters x in devices)
                        {
                            if (x.address == e.srcAddress)
                                toRemove.Add(x);
                        }
                        foreach (devParameters x in toRemove)
                        {
                            devices.Remove(x);
                        }
                    }
                    //aggiungo alla lista dispositivi quello appena arrivato
                    devices.Add(new devParameters()
                    {
                        address = e.srcAddress,
                        branch = 0,
                        carrier = e.remoteCarrier,
                        tolerance = e.deviceTolerance,
                        line = 0,
                        subbranch = (byte)cboSubBranch.SelectedIndex,
                        remoteaddress = e.remoteCode,
                        toggle = e.remoteToggle
                    });
                }));
            // Called after the Invoke block returns, so the rebuild sees the updated list; it does
            // its own Invoke.
            compilaListaDevices();
        }

        private string enumItemToText(ABIRTolerance val)
        {
            string toRet = "";
            switch (val)
            {
                case ABIRTolerance.MAXIMUM:
                    toRet = Program.linguaCorr.getMessaggioByName("maximum");
                    break;
                case ABIRTolerance.MEDIUM:
                    toRet = Program.linguaCorr.getMessaggioByName("medium");
                    break;
                case ABIRTolerance.MINIMUM:
                    toRet = Program.linguaCorr.getMessaggioByName("minimum");
                    break;
                // Any other tolerance value shows as an empty cell.
                default:
                    break;
            }
            return toRet;
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Program.bus != null)
                Program.bus.Stop();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Program.bus.stopSearch = true;
            Program.bus.busDisconnected -= new disconnectedEventHandler(bus_busDisconnected);
            Program.bus.Stop();
            this.Close();
        }

        private void doSearch(byte address, byte line, byte branch, byte subbranch)
        {
            lstDevices.Items.Clear();
            devices.Clear();
            btnSearch.Enabled = false;
            cboSubBranch.Enabled = false;
            // Overrides the designer's 20-second interval: replies are collected for 3 seconds,
            // after which tmrEnable_Tick ends the search window.
            tmrEnable.Interval = 3000;
            tmrEnable.Enabled = true;
            // The search runs off the UI thread so the form stays responsive. stopSearch is
            // cleared first because Exit and the dialog buttons set it to true.
            Thread t = new Thread(new ThreadStart(() =>
            {
                Program.bus.stopSearch = false;
                Program.bus.searchABIr(line, branch, subbranch);
            }));
            t.Start();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            lstDevices.Items.Clear();
            // The handler is attached before the search starts so no early reply is missed. Each
            // click adds it once and the timer tick removes it once.
            Program.bus.parametersReceived += new paramsEventHandler(bus_parametersReceived);
            BRIBELIA232.setRelayFrameProgrammazione(true);
            doSearch(0, 0, 0, (byte)cboSubBranch.SelectedIndex);
        }

        /// <summary>
        /// Undoes btnSearch_Click by detaching the reply handler and clearing the programming relay
        /// frame, then re-enables the search controls.
        /// </summary>
        private void tmrEnable_Tick(object sender, EventArgs e)
        {
            Program.bus.parametersReceived -= new paramsEventHandler(bus_parametersReceived);
            BRIBELIA232.setRelayFrameProgrammazione(false);
            tmrEnable.Enabled = false;
            btnSearch.Enabled = true;
            cboSubBranch.Enabled = true;
        }

        private void btnCmds_Click(object sender, EventArgs e)
        {
            if (lstDevices.SelectedItems.Count > 0)
            {
                BRIBELIA232.setRelayFrameProgrammazione(false);
                // If a search window is still open, it is closed at once by stopping the timer and
                // running its tick by hand.
                if (tmrEnable.Enabled)
                {
                    tmrEnable.Enabled = false;
                    tmrEnable_Tick(this, new EventArgs());
                }
                Program.bus.stopSearch = true;
                // The selected row's Tag holds the address; First() throws if devices has no entry
                // for it.
                devParameters dp = (from x in devices where x.address == (byte)lstDevices.SelectedItems[0].Tag select x).First();
                frmProgressBar frmpb = new frmProgressBar();
                frmpb.setTitle(Program.linguaCorr.getMessaggioByName("information3"));
                frmCommands frm = new frmCommands(dp);
                // The progress form is handed to frmCommands and is disposed here only after the
                // modal dialog has closed.
                frm.supportForm = frmpb;
                frm.ShowDialog();
                frm.Dispose();
                frmpb.Dispose();
            }
        }

        private void btnParams_Click(object sender, EventArgs e)
        {
            if (lstDevices.SelectedItems.Count > 0)
            {
                if (tmrEnable.Enabled)
                {
                    tmrEnable.Enabled = false;
                    tmrEnable_Tick(this, new EventArgs());
                }
                Program.bus.stopSearch = true;
                devParameters dp = (from x in devices where x.address == (byte)lstDevices.SelectedItems[0].Tag select x).First();
                frmParameters frm = new frmParameters(dp);
                // The confirmation message appears only when the parameters dialog returns OK.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    MessageBox.Show(Program.linguaCorr.getMessaggioByName("information2"), Program.linguaCorr.getMessaggioByName("title3"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }
    }
}
