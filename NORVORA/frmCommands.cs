/*
 * Dialog that mirrors the 32 command slots of one receiver and edits them over the bus. Reading is
 * driven by events: readAssigned asks which slots are bound, the reply fills a queue, and each
 * stored-command reply records the slot and requests the next one, while a five-second UI timer
 * ends the chain if a reply stalls. Writes instead wait for the receiver's ack while pumping
 * messages, and only then update the local list, which is re-sorted and redrawn after every
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ElreTra;

namespace NORVORA
{
    /// <summary>
    /// Comandi memorizzati in un ricevitore: letti dai suoi 32 slot, aggiunti, modificati e cancellati sul bus,
    /// scritti da un file .sir o salvati in un file .sir.
    /// </summary>
    public class frmCommands : Form
    {
        /// <summary>
        /// Optional progress window; every use checks it for null, so reading also works without
        /// it.
        /// </summary>
        public frmProgressBar supportForm;
        private devParameters parameters;
        private List<ABIRStoredCommand> commands = new List<ABIRStoredCommand>();
        /// <summary>
        /// Slots still to request during a read; filled from the assigned-bindings reply and
        /// drained by one slot for each stored-command reply.
        /// </summary>
        private Queue<byte> slotDaLeggere = new Queue<byte>();
        private int slotAssegnati;
        /// <summary>
        /// Set from the bus side when an ack comes from this receiver, and waited on by
        /// writeCommand.
        /// </summary>
        private AutoResetEvent ackArrivato = new AutoResetEvent(false);

        private ListView lstCommands;
        private Label lblStoredCommands;
        private Button btnAdd;
        private Button btnEdit;
        private Button btnDel;
        private Button btnFileToReceiver;
        private Button btnReceiverToFile;
        private Button btnExit;
        private System.Windows.Forms.Timer tmrTimeout;

        public frmCommands(devParameters pars)
        {
            parameters = pars;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lstCommands = new ListView() { Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(445, 301), Name = "lstCommands",
                FullRowSelect = true, GridLines = true, HideSelection = false, MultiSelect = false, View = View.Details, HeaderStyle = ColumnHeaderStyle.Nonclickable };
            this.lstCommands.Columns.Add("", 51);
            this.lstCommands.Columns.Add("", 112);
            this.lstCommands.Columns.Add("", 92);
            this.lstCommands.Columns.Add("", 114);
            this.lstCommands.Columns.Add("", 65);
            this.lblStoredCommands = new Label() { Location = new System.Drawing.Point(12, 318), AutoSize = true, Name = "lblStoredCommands" };
            this.btnAdd = new Button() { Location = new System.Drawing.Point(463, 12), Size = new System.Drawing.Size(150, 40), Name = "btnAdd" };
            this.btnEdit = new Button() { Location = new System.Drawing.Point(463, 58), Size = new System.Drawing.Size(150, 40), Name = "btnEdit" };
            this.btnDel = new Button() { Location = new System.Drawing.Point(463, 104), Size = new System.Drawing.Size(150, 40), Name = "btnDel" };
            this.btnFileToReceiver = new Button() { Location = new System.Drawing.Point(463, 164), Size = new System.Drawing.Size(150, 40), Name = "btnFileToReceiver" };
            this.btnReceiverToFile = new Button() { Location = new System.Drawing.Point(463, 210), Size = new System.Drawing.Size(150, 40), Name = "btnReceiverToFile" };
            this.btnExit = new Button() { Location = new System.Drawing.Point(463, 273), Size = new System.Drawing.Size(150, 40), Name = "btnExit" };
            this.tmrTimeout = new System.Windows.Forms.Timer() { Interval = 5000 };
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnEdit.Click += new EventHandler(this.btnEdit_Click);
            this.lstCommands.DoubleClick += new EventHandler(this.btnEdit_Click);
            this.btnDel.Click += new EventHandler(this.btnDel_Click);
            this.btnFileToReceiver.Click += new EventHandler(this.btnFileToReceiver_Click);
            this.btnReceiverToFile.Click += new EventHandler(this.btnReceiverToFile_Click);
            this.btnExit.Click += new EventHandler(this.btnExit_Click);
            this.tmrTimeout.Tick += new EventHandler(this.tmrTimeout_Tick);
            this.Controls.AddRange(new Control[] { lstCommands, lblStoredCommands, btnAdd, btnEdit, btnDel, btnFileToReceiver, btnReceiverToFile, btnExit });
            this.ClientSize = new System.Drawing.Size(625, 340);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "frmCommands";
            this.Load += new EventHandler(this.frmCommands_Load);
            this.FormClosed += new FormClosedEventHandler(this.frmCommands_FormClosed);
        }

        private void frmCommands_Load(object sender, EventArgs e)
        {
            this.Text = Program.linguaCorr.getMessaggioByName("commands") + " " + parameters.address.ToString("X2");
            // Column headers come from the messages item23 to item27, one per column in order.
            for (int i = 0; i < 5; i++)
                lstCommands.Columns[i].Text = Program.linguaCorr.getMessaggioByName("item" + (23 + i));
            btnAdd.Text = Program.linguaCorr.getMessaggioByName("add");
            btnEdit.Text = Program.linguaCorr.getMessaggioByName("edit");
            btnDel.Text = Program.linguaCorr.getMessaggioByName("delete");
            btnFileToReceiver.Text = Program.linguaCorr.getMessaggioByName("file_to_receiver");
            btnReceiverToFile.Text = Program.linguaCorr.getMessaggioByName("receiver_to_file");
            btnExit.Text = Program.linguaCorr.getMessaggioByName("close");

            // Handlers are live only while the form is shown; FormClosed removes them with new
            // delegates, which compare equal because they point at the same method on the same
            // instance.
            Program.bus.assignedReceived += new assignedEventHandler(bus_assignedReceived);
            Program.bus.storedvalsReceived += new storedEventHandler(bus_storedvalsReceived);
            Program.bus.ackReceived += new ackEventHandler(bus_ackReceived);
            readCommands();
        }

        private void frmCommands_FormClosed(object sender, FormClosedEventArgs e)
        {
            tmrTimeout.Enabled = false;
            Program.bus.assignedReceived -= new assignedEventHandler(bus_assignedReceived);
            Program.bus.storedvalsReceived -= new storedEventHandler(bus_storedvalsReceived);
            Program.bus.ackReceived -= new ackEventHandler(bus_ackReceived);
            if (supportForm != null)
                supportForm.Close();
        }

        private void readCommands()
        {
            commands.Clear();
            slotDaLeggere.Clear();
            slotAssegnati = 0;
            // The form stays disabled while the read chain runs, so no edit or write can
            // interleave with it; endReading enables it again.
            this.Enabled = false;
            if (supportForm != null)
            {
                supportForm.setProgress(0, 32);
                supportForm.Show(this);
            }
            // The timeout starts before the request, so a receiver that never answers still ends
            // the read after five seconds.
            tmrTimeout.Enabled = true;
            Program.bus.readAssigned(parameters.line, parameters.branch, parameters.subbranch, parameters.address);
        }

        private void bus_assignedReceived(object sender, AssignedMsgEventArgs e)
        {
            if (e.srcAddress != parameters.address)
                return;
            // Bus events arrive off the UI thread; BeginInvoke moves the queue and list changes
            // onto it so they cannot race with the timer or the button handlers.
            this.BeginInvoke(new MethodInvoker(() =>
            {
                slotDaLeggere.Clear();
                for (byte slot = 0; slot < 32; slot++)
                {
                    // Example: bindings in slots 0, 3 and 7 give a queue of 3 slots and
                    // slotAssegnati 3; unbound slots are never requested.
                    if (e.bindings[slot] != ABIRCommandBinding.NO_BINDING)
                        slotDaLeggere.Enqueue(slot);
                }
                slotAssegnati = slotDaLeggere.Count;
                readNextSlot();
            }));
        }

        private void bus_storedvalsReceived(object sender, storedMsgEventArgs e)
        {
            if (e.srcAddress != parameters.address)
                return;
            this.BeginInvoke(new MethodInvoker(() =>
            {
                // Removing first keeps at most one entry per slot even if a slot's reply arrives
                // twice; a reply carrying NO_BINDING only clears the slot.
                commands.RemoveAll(x => x.slotIndex == e.command.slotIndex);
                if (e.command.binding != ABIRCommandBinding.NO_BINDING)
                    commands.Add(e.command);
                readNextSlot();
            }));
        }

        private void bus_ackReceived(object sender, MsgEventArgs e)
        {
            if (e.srcAddress == parameters.address)
                ackArrivato.Set();
        }

        private void readNextSlot()
        {
            // Stopping the timer on each reply gives each request its own five-second window
            // instead of one window for the whole read.
            tmrTimeout.Enabled = false;
            if (supportForm != null)
                supportForm.setProgress(slotAssegnati - slotDaLeggere.Count, Math.Max(slotAssegnati, 1));
            if (slotDaLeggere.Count > 0)
            {
                tmrTimeout.Enabled = true;
                Program.bus.readStoredCommand(parameters.line, parameters.branch, parameters.subbranch, parameters.address, slotDaLeggere.Dequeue());
            }
            else
            {
                endReading();
            }
        }

        private void endReading()
        {
            if (supportForm != null)
                supportForm.Hide();
            this.Enabled = true;
            compilaListaComandi();
        }

        private void tmrTimeout_Tick(object sender, EventArgs e)
        {
            tmrTimeout.Enabled = false;
            // Clearing the queue means a reply that arrives late only triggers endReading again
            // rather than resuming requests.
            slotDaLeggere.Clear();
            endReading();
            MessageBox.Show(Program.linguaCorr.getMessaggioByName("error2"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void compilaListaComandi()
        {
            // Sorting by slot keeps rows in slot order whatever order the replies or writes added
            // them in.
            commands = commands.OrderBy(x => x.slotIndex).ToList();
            frmOfflineManagement.compilaListaComandi(lstCommands, commands);
            lblStoredCommands.Text = commands.Count.ToString() + @"/32 " + Program.linguaCorr.getMessaggioByName("item18");
        }

        /// <summary>
        /// Scrive un comando (NO_BINDING: svuota lo slot) e attende la conferma del ricevitore.
        /// </summary>
        internal bool writeCommand(ABIRStoredCommand cmd)
        {
            // Reset discards an ack left over from an earlier write, so only a reply after this
            // write ends the wait.
            ackArrivato.Reset();
            Program.bus.writeStoredCommand(parameters.line, parameters.branch, parameters.subbranch, parameters.address, cmd);
            DateTime limite = DateTime.Now.AddSeconds(3);
            // Waits in 20 ms steps and runs DoEvents between them so the window keeps responding;
            // after 3 seconds without an ack it returns false and the local list is not touched.
            while (!ackArrivato.WaitOne(20))
            {
                Application.DoEvents();
                if (DateTime.Now > limite)
                    return false;
            }
            // The local list changes only after the ack, so it holds what the receiver confirmed.
            commands.RemoveAll(x => x.slotIndex == cmd.slotIndex);
            if (cmd.binding != ABIRCommandBinding.NO_BINDING)
                commands.Add(cmd);
            return true;
        }

        private void writeAndShow(ABIRStoredCommand cmd)
        {
            if (!writeCommand(cmd))
                MessageBox.Show(Program.linguaCorr.getMessaggioByName("error3"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            compilaListaComandi();
        }

        private byte firstFreeSlot()
        {
            for (byte i = 0; i < 32; i++)
            {
                if (!commands.Any(x => x.slotIndex == i))
                    return i;
            }
            // 255 means no free slot; btnAdd_Click refuses to go on when all 32 are used, so this
            // value is not reached from there.
            return 255;
        }

        private ABIRStoredCommand selectedCommand()
        {
            if (lstCommands.SelectedItems.Count == 0)
                return null;
            // Each row's Tag must hold the slot index boxed as a byte and must match an entry in
            // commands, since the cast and First need both.
            return commands.First(x => x.slotIndex == (byte)lstCommands.SelectedItems[0].Tag);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (commands.Count == 32)
            {
                MessageBox.Show(Program.linguaCorr.getMessaggioByName("error10"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // A new command goes into the lowest unused slot, e.g. slot 2 when slots 0, 1 and 3
            // are taken.
            frmCommandDetails f = new frmCommandDetails(null, parameters, firstFreeSlot(), false);
            if (f.ShowDialog() == DialogResult.OK)
                writeAndShow(f._cmd);
            f.Dispose();
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            ABIRStoredCommand cmd = selectedCommand();
            if (cmd == null)
                return;
            frmCommandDetails f = new frmCommandDetails(cmd, parameters, cmd.slotIndex, false);
            if (f.ShowDialog() == DialogResult.OK)
                writeAndShow(f._cmd);
            f.Dispose();
        }

        private void btnDel_Click(object sender, EventArgs e)
        {
            ABIRStoredCommand cmd = selectedCommand();
            if (cmd == null)
                return;
            if (MessageBox.Show(Program.linguaCorr.getMessaggioByName("confirmation1"), Program.linguaCorr.getMessaggioByName("title2"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                writeAndShow(new ABIRStoredCommand(ABIRCommandBinding.NO_BINDING, cmd.slotIndex, 0, null, null));
        }

        /// <summary>
        /// Scrive nel ricevitore i parametri e i comandi di una configurazione: gli slot che essa non usa vengono svuotati.
        /// </summary>
        internal bool writeConfiguration(devParameters pars, List<ABIRStoredCommand> comandi)
        {
            // The receiver's current address is sent as the new address, so loading a file never
            // readdresses it; the file's other parameters replace the local copy.
            Program.bus.writeParameters(parameters.line, parameters.branch, parameters.subbranch, parameters.address, pars.carrier, pars.remoteaddress, parameters.address, pars.toggle, (byte)pars.tolerance);
            parameters.carrier = pars.carrier;
            parameters.remoteaddress = pars.remoteaddress;
            parameters.toggle = pars.toggle;
            parameters.tolerance = pars.tolerance;
            for (byte slot = 0; slot < 32; slot++)
            {
                ABIRStoredCommand cmd = comandi.FirstOrDefault(x => x.slotIndex == slot);
                // A slot missing from the file is cleared only if it is used here, e.g. file slots
                // 0 and 1 with local slots 0, 1 and 5 write 0, 1 and a clear for 5.
                if (cmd == null && commands.Any(x => x.slotIndex == slot))
                    cmd = new ABIRStoredCommand(ABIRCommandBinding.NO_BINDING, slot, 0, null, null);
                // The first write without an ack stops the loop and leaves the later slots as they
                // were.
                if (cmd != null && !writeCommand(cmd))
                    return false;
            }
            return true;
        }

        private void btnFileToReceiver_Click(object sender, EventArgs e)
        {
            OpenFileDialog openfile = new OpenFileDialog();
            openfile.Filter = Program.linguaCorr.getMessaggioByName("item19") + " (*.sir)|*.sir";
            if (openfile.ShowDialog() != DialogResult.OK)
                return;
            devParameters _parameters;
            List<ABIRStoredCommand> _commands;
            if (!savefileManager.stringToConf(savefileManager.loadFile(openfile.FileName), out _parameters, out _commands))
            {
                MessageBox.Show(Program.linguaCorr.getMessaggioByName("error11"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (MessageBox.Show(Program.linguaCorr.getMessaggioByName("confirmation2"), Program.linguaCorr.getMessaggioByName("title2"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // The list is redrawn even on failure, because writes acknowledged before the failure
            // have already changed it.
            bool scritto = writeConfiguration(_parameters, _commands);
            compilaListaComandi();
            if (scritto)
                MessageBox.Show(Program.linguaCorr.getMessaggioByName("information4"), Program.linguaCorr.getMessaggioByName("title3"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show(Program.linguaCorr.getMessaggioByName("error3"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void btnReceiverToFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog savefile = new SaveFileDialog();
            savefile.Filter = Program.linguaCorr.getMessaggioByName("item19") + " (*.sir)|*.sir";
            if (savefile.ShowDialog() == DialogResult.OK)
            {
                // Saves the parameters and commands as last read or written in this dialog; the
                // receiver is not read again.
                savefileManager.saveFile(savefile.FileName, savefileManager.confToString(parameters, commands));
                MessageBox.Show(Program.linguaCorr.getMessaggioByName("information1"), Program.linguaCorr.getMessaggioByName("title3"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
