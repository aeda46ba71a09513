/*
 * Dialog that registers itself as the Plant's monitor while open and lists each frame that passes
 * the length and CRC checks, leaving out those whose sender or receiver device type the caller
 * chose to ignore. Frames are stored in arrival order beside their text rows, so a list index
 * leads to the raw frame. Confirming a row splits that frame into header and payload for the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElreTra;

namespace NORVORA
{
    /// <summary>
    /// Mostra i messaggi che passano sul bus (è il monitor del Plant mentre è aperta), saltando quelli
    /// da/verso supervisore, 53AB-ECO e termostati come richiesto; quello scelto è restituito in
    /// readHeader (5 byte) e readPayload (dati senza CRC).
    /// </summary>
    public class frmElreTraReader : Form, iMonitor
    {
        public byte[] readHeader;
        public byte[] readPayload;

        /// <summary>
        /// Device types to skip as sender and as receiver; filled once in the constructor from the
        /// six flags.
        /// </summary>
        private List<ABDeviceType> ignoraDa = new List<ABDeviceType>();
        private List<ABDeviceType> ignoraA = new List<ABDeviceType>();
        private List<byte[]> messaggi = new List<byte[]>();
        private ListBox lstFrames;
        private Button btnOk;
        private Button btnCancel;

        public frmElreTraReader(bool ignoreFromSupervisor, bool ignoreToSupervisor, bool ignoreFromABEco, bool ignoreToABEco, bool ignoreFromThermos, bool ignoreToThermostat)
        {
            if (ignoreFromSupervisor) ignoraDa.Add(ABDeviceType.CENTRAL_UNIT);
            if (ignoreToSupervisor) ignoraA.Add(ABDeviceType.CENTRAL_UNIT);
            if (ignoreFromABEco) ignoraDa.Add(ABDeviceType.PERIPHERALS);
            if (ignoreToABEco) ignoraA.Add(ABDeviceType.PERIPHERALS);
            if (ignoreFromThermos) ignoraDa.Add(ABDeviceType.REGULATION_APPARATUS);
            if (ignoreToThermostat) ignoraA.Add(ABDeviceType.REGULATION_APPARATUS);

            this.lstFrames = new ListBox() { Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(560, 250), Name = "lstFrames", Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8.25F) };
            this.btnOk = new Button() { Location = new System.Drawing.Point(12, 270), Size = new System.Drawing.Size(120, 30), Name = "btnOk", Text = Program.linguaCorr.getMessaggioByName("use_selected") };
            this.btnCancel = new Button() { Location = new System.Drawing.Point(452, 270), Size = new System.Drawing.Size(120, 30), Name = "btnCancel", Text = Program.linguaCorr.getMessaggioByName("cancel"), DialogResult = DialogResult.Cancel };
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.lstFrames.DoubleClick += new EventHandler(this.btnOk_Click);
            this.Controls.AddRange(new Control[] { lstFrames, btnOk, btnCancel });
            this.CancelButton = btnCancel;
            this.ClientSize = new System.Drawing.Size(584, 310);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "frmElreTraReader";
            this.Text = Program.linguaCorr.getMessaggioByName("item30");
            this.Load += (s, e) => Plant.mon = this;
            // The monitor is cleared only if it still points at this form, so a monitor installed
            // by another form in the meantime is kept.
            this.FormClosed += (s, e) => { if (Plant.mon == this) Plant.mon = null; };
        }

        // messaggio dal bus: header, dati e CRC, già in chiaro
        public void receiveMe(byte[] data)
        {
            // A frame under 7 bytes cannot hold the 5-byte header and the 2-byte CRC, so it is
            // dropped before the CRC check.
            if (data.Length < 7 || !MessageBuilder.isCRCValid(data))
                return;
            // Byte 4 packs the sender type in its low nibble and the receiver type in its high
            // nibble, e.g. 0x21 gives sender type 1 and receiver type 2.
            ABDeviceType da = (ABDeviceType)(data[4] & 0x0F);
            ABDeviceType a = (ABDeviceType)(data[4] >> 4);
            if (ignoraDa.Contains(da) || ignoraA.Contains(a))
                return;
            // Byte 3 is shown as the sender's address and byte 2 as the receiver's; the hex dump
            // leaves out the last two bytes, the CRC.
            string testo = Program.linguaCorr.getMessaggioByName("from") + " " + da + " " + data[3].ToString("X2") + " "
                + Program.linguaCorr.getMessaggioByName("to") + " " + a + " " + data[2].ToString("X2") + ": "
                + string.Join(" ", data.Take(data.Length - 2).Select(b => b.ToString("X2")));
            // Called from the bus side, so the frame and its row are appended together on the UI
            // thread, keeping both lists aligned by index.
            this.BeginInvoke(new MethodInvoker(() =>
            {
                messaggi.Add(data);
                lstFrames.Items.Add(testo);
            }));
        }

        public void log(String data)
        {
            System.Diagnostics.Debug.WriteLine(data);
        }

        public void logTCP(Byte[] data, Boolean sending)
        {
            System.Diagnostics.Debug.WriteLine((sending ? "TCP > " : "TCP < ") + BitConverter.ToString(data));
        }

        public void debugLog(String data)
        {
            System.Diagnostics.Debug.WriteLine(data);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (lstFrames.SelectedIndex < 0)
                return;
            byte[] scelto = messaggi[lstFrames.SelectedIndex];
            readHeader = scelto.Take(5).ToArray();
            // The payload is everything between the 5-byte header and the 2-byte CRC, e.g. a
            // 10-byte frame gives 3 payload bytes.
            readPayload = scelto.Skip(5).Take(scelto.Length - 7).ToArray();
            DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
