/*
 * Dialog for editing one stored remote-control command: the remote key code, whether it repeats,
 * and the bus message (a 5-byte header plus a payload) that the key triggers. The message comes
 * from one of four panels placed at the same spot on the form. These are a wizard that builds it
 * from device family, command type and addresses, manual hex entry, a capture from the bus, or a
 * read-only view of the current message with a decoded description. The pending header and payload
 * are kept in two fields, and null there means the message of _cmd is kept. Store turns the
 * visible panel's input into those fields, replaces the public _cmd with a newly built command and
 * closes with OK, while offline mode removes the bus capture option and the key auto-learn button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ElreTra;

namespace NORVORA
{
    public class frmCommandDetails : Form
    {
        /// <summary>
        /// Command being edited, or null when a new one is created; Store replaces it with a newly
        /// built command, so after an OK result this field holds the edited command.
        /// </summary>
        public ABIRStoredCommand _cmd;
        /// <summary>
        /// Device settings; btnAutoLearn_Click passes them to the key reader and accepts a key only
        /// when its toggle bit and remote address match them.
        /// </summary>
        private devParameters parameters;
        /// <summary>
        /// Slot passed unchanged into the command built by Store.
        /// </summary>
        private byte destinationSlot;
        /// <summary>
        /// Pending payload, without header or trailing bytes; while null, Store falls back to the
        /// payload of _cmd.
        /// </summary>
        private byte[] newcommanddata;
        /// <summary>
        /// Pending 5-byte header; the panels set or clear it together with newcommanddata.
        /// </summary>
        private byte[] newcommandheader;
        /// <summary>
        /// When true, the bus capture option and key auto-learn are withheld; see
        /// frmCommandDetails_Load.
        /// </summary>
        private bool _offline = false;

        private IContainer components = null;
        private CheckBox chkRepeat;
        private Label lblRemoteKey;
        private Button btnAutoLearn;
        private TextBox txtCommand;
        private Label lblElreTraCommand;
        private ComboBox cboElreTraCommand;
        private Button btnCancel;
        private Button btnStore;
        private Label lblSeparator;
        private Panel pnlManualCommand;
        private Label lblExplanation;
        private Label lblCommand;
        private Panel pnlReadFromBus;
        private Button btnReadFromBus;
        private CheckBox chkIgnoreToSupervisor;
        private CheckBox chkIgnoreToABEco;
        private CheckBox chkIgnoreToThermostat;
        private CheckBox chkIgnoreFromABEco;
        private CheckBox chkIgnoreFromThermos;
        private Panel pnlWizard;
        private Label lblPercent;
        private NumericUpDown numDimmerLevel;
        private Label lblLevel;
        private ComboBox cboCommandType;
        private Label lblCommandType;
        private ComboBox cboDeviceType;
        private Label lblDstType;
        private CheckBox chkIgnoreFromSupervisor;
        private Panel pnlExisting;
        private Button btnTestExisting;
        private Button btnRemoveExisting;
        private Label lblExisting;
        private Label lblCommandDescription;
        private Label lblHeaderDestination;
        private Label lblHeaderSource;
        private Label lblVseparator;
        private Label lblDstAddress;
        private Label lblSrcAddress;
        private ComboBox cboSrcDevType;
        private Label lblSrcDevType;
        private NumericUpDown numDstRouting;
        private Label lblRouting;
        private ExtNumericUpDown numSrcAddress;
        private ExtNumericUpDown numDstAddress;
        private CheckBox chkUseDefault;
        private Panel pnlSenderData;
        protected ExtNumericUpDown numRemoteKey;

        /// <summary>
        /// Only stores the arguments and builds the controls; filling the lists and choosing a
        /// panel happen in the Load event.
        /// </summary>
        public frmCommandDetails(ABIRStoredCommand cmd, devParameters pars, byte destSlot, bool offline = false)
        {
            _cmd = cmd;
            destinationSlot = destSlot;
            parameters = pars;
            _offline = offline;
            InitializeComponent();

        }

        private void frmCommandDetails_Load(object sender, EventArgs e)
        {
            TranslationManager.localize(this);

            cboDeviceType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("item1"), (byte)ABDeviceFamily.LIGHT));
            cboDeviceType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("item2"), (byte)ABDeviceFamily.DIMMERED_LIGHT));
            cboDeviceType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("item3"), (byte)ABDeviceFamily.SHUTTER));
            cboDeviceType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("item31"), (byte)ABDeviceFamily.SOLAR_SHUTTER));
            cboDeviceType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("item32"), (byte)ABDeviceFamily.DOORS_WINDOWS));

            cboSrcDevType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("item4"), (byte)ABDeviceType.SHARED_RESOURCES));
            cboSrcDevType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("item5"), (byte)ABDeviceType.CENTRAL_UNIT));

            // Replaces the designer's items; the position of each item picks the panel in
            // cboElreTraCommand_SelectedIndexChanged (0 wizard, 1 manual, 2 bus), so the order
            // must stay.
            cboElreTraCommand.Items.Clear();
            cboElreTraCommand.Items.Add(Program.linguaCorr.getMessaggioByName("item28"));
            cboElreTraCommand.Items.Add(Program.linguaCorr.getMessaggioByName("item29"));
            // Offline, the third option is left out, so index 2 can't be chosen and the bus panel
            // never shows.
            if (!_offline)
            {
                cboElreTraCommand.Items.Add(Program.linguaCorr.getMessaggioByName("item30"));
            }

            btnAutoLearn.Visible = !_offline;

            // The first sender type is the default source type for wizard-built messages.
            cboSrcDevType.SelectedIndex = 0;
            // Selecting index 0 fires cboDeviceType_SelectedIndexChanged, which fills the command
            // type list for the first family and selects its first entry.
            cboDeviceType.SelectedIndex = 0;

            // Editing: the pending fields are cleared so that Store keeps the stored message
            // unless it is replaced, and the mode combo stays locked until Replace is pressed.
            if (_cmd != null)
            {

                newcommanddata = null;
                newcommandheader = null;
                numRemoteKey.Value = _cmd.keyCode;
                chkRepeat.Checked = (_cmd.binding == ABIRCommandBinding.BINDING_REPEAT);
                cboElreTraCommand.Enabled = false;

                pnlExisting.Visible = true;
                pnlManualCommand.Visible = false;
                pnlReadFromBus.Visible = false;
                pnlWizard.Visible = false;

                lblCommandDescription.Text = reverseParse(_cmd.ABMessage);
            }
            else
            {
                // New command: selecting the first mode fires the panel switch, which opens the
                // wizard.
                cboElreTraCommand.SelectedIndex = 0;
            }
            

        }

        /// <summary>
        /// Builds a three-line description: source type and address, destination type and address,
        /// then the function decoded from the payload. It recognizes the payloads
        /// getDataForCommandType builds; anything else reads as the "other" text, so a new wizard
        /// command needs a matching case here.
        /// </summary>
        private string reverseParse(ABMessageStructure msg)
        {
            string prefix = "";
            string function = "";
            string val2 = "";
            function = Program.linguaCorr.getMessaggioByName("other");
            // Decoding depends on destination type and message type together; a known payload
            // under another type falls through to "other".
            switch (msg.dstType)
            {
                case ABDeviceType.BINARY_OUTPUT:
                    if (msg.msgType == ABMessageType.OPERATING_CONTROL_2)
                    {
                        // Binary output payloads are one byte: 0x01, 0x03 or 0x02, matching
                        // SIMPLE_ON, SIMPLE_OFF and the default change-state payload in
                        // getDataForCommandType.
                        if ((msg.ABMEssageData.Length == 1) && (msg.ABMEssageData[0] == 0x01))
                        {
                            function = Program.linguaCorr.getMessaggioByName("item14");
                        }
                        else if ((msg.ABMEssageData.Length == 1) && (msg.ABMEssageData[0] == 0x03))
                        {
                            function = Program.linguaCorr.getMessaggioByName("item15");
                        }
                        else if ((msg.ABMEssageData.Length == 1) && (msg.ABMEssageData[0] == 0x02))
                        {
                             function = Program.linguaCorr.getMessaggioByName("item16");
                        }
                    }
                    break;
                case ABDeviceType.ANALOG_OUTPUT:
                    if (msg.msgType == ABMessageType.ON_OFF_ANALOG_CONTROL)
                    {
                        if (msg.ABMEssageData.Length == 3)
                        {
                            // Set-level payload is 0x51, the encoded level, 0x00; for example 0x51
                            // 0x48 0x00 decodes to 34%.
                            if ((msg.ABMEssageData[0] == 0x51) & (msg.ABMEssageData[2] == 0))
                            {
                                function = Program.linguaCorr.getMessaggioByName("item6");
                                int dimlevel = convFromDimmerState(msg.ABMEssageData[1]);
                                val2 = dimlevel.ToString() + "%";
                            }
                        }
                        else if ((msg.ABMEssageData.Length == 2))
                        {
                            // Two-byte 0x61 payloads match DIMMER_LIGHTDOWN (0xF8) and
                            // DIMMER_LIGHTUP (0x08).
                            if ((msg.ABMEssageData[0] == 0x61))
                            {
                                if ((msg.ABMEssageData[1] == 0xf8))
                                {
                                     function = Program.linguaCorr.getMessaggioByName("item7");
                                }
                                else if ((msg.ABMEssageData[1] == 0x08))
                                {
                                     function = Program.linguaCorr.getMessaggioByName("item8");
                                }
                            }
                        }
                        else if ((msg.ABMEssageData.Length == 1))
                        {
                            // Single bytes match the one-byte dimmer and movement payloads; each
                            // 0x4n and 0xCn pair differs only in bit 7, e.g. 0x41 DIMMER_ON
                            // against 0xC1 DIMMER_OFF.
                            if ((msg.ABMEssageData[0] == 0x81))
                            {
                                function = Program.linguaCorr.getMessaggioByName("item9");
                            }
                            else if ((msg.ABMEssageData[0] == 0xc1))
                            {
                                function = Program.linguaCorr.getMessaggioByName("item10");
                            }
                            else if ((msg.ABMEssageData[0] == 0x41))
                            {
                                function = Program.linguaCorr.getMessaggioByName("item11");
                            }
                            else if ((msg.ABMEssageData[0] == 0x42))
                            {
                                function = Program.linguaCorr.getMessaggioByName("item12");
                            }
                            else if ((msg.ABMEssageData[0] == 0xc2))
                            {
                                function = Program.linguaCorr.getMessaggioByName("item13");
                            }
                            else if ((msg.ABMEssageData[0] == 0x43))
                            {
                                function = Program.linguaCorr.getMessaggioByName("item35");
                            }
                            else if ((msg.ABMEssageData[0] == 0xc3))
                            {
                                function = Program.linguaCorr.getMessaggioByName("item36");
                            }
                            else if ((msg.ABMEssageData[0] == 0x44))
                            {
                                function = Program.linguaCorr.getMessaggioByName("item33");
                            }
                            else if ((msg.ABMEssageData[0] == 0xc4))
                            {
                                function = Program.linguaCorr.getMessaggioByName("item34");
                            }
                        }
                    }
                    break;
            }
            // Addresses are printed as two hex digits, so 0x1A shows as 1A.
            prefix = Program.linguaCorr.getMessaggioByName("from") + " " + typeToNameLookup(msg.srcType) + " " + Program.linguaCorr.getMessaggioByName("address") + " " + msg.srcAddress.ToString("X2") + "\r\n" + Program.linguaCorr.getMessaggioByName("to") + ": " + typeToNameLookup(msg.dstType) + " " + Program.linguaCorr.getMessaggioByName("address") + " " + msg.dstAddress.ToString("X2");
            // The sub-branch is appended only when it is nonzero.
            if (msg.dstSubBranch !=0)
            {
                prefix = prefix + " " + Program.linguaCorr.getMessaggioByName("item17") + " " + msg.dstSubBranch.ToString();
            }
            prefix = prefix + "\r\n" + Program.linguaCorr.getMessaggioByName("function") + ": " + function + " " + val2;
            return prefix;

        }

        /// <summary>
        /// Enum.GetName returns null for a value with no named constant, which concatenates as an
        /// empty string in reverseParse.
        /// </summary>
        private string typeToNameLookup(ABDeviceType type)
        {
            return Enum.GetName(typeof(ABDeviceType), type);
        }

        /// <summary>
        /// When bit 5 of header byte 1 is set, the low three bits of byte 0 plus one give a
        /// sub-branch of 1 to 8, otherwise 0. E.g. bytes 0x03, 0x25: bit 5 is set, so 3 + 1 = 4.
        /// </summary>
        private byte getSubBranchFromHeader(byte[] data)
        {
            if (((data[1] & 0x20) >> 5) == 0x1)
            {
                return (byte)((data[0] & 0x7) + 1);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Drops the pending and shown message and unlocks the mode combo; selecting index 0
        /// switches to the wizard. _cmd itself is kept, so Cancel still leaves it as passed in.
        /// </summary>
        private void btnRemoveExisting_Click(object sender, EventArgs e)
        {
            newcommanddata = null;
            newcommandheader = null;
            pnlExisting.Visible = false;
            cboElreTraCommand.SelectedIndex = 0;
            cboElreTraCommand.Enabled = true;
        }

        /// <summary>
        /// Sends a trial copy on the bus: the stored message while nothing is pending, otherwise
        /// the pending one, with the payload placed after a 5-byte header.
        /// </summary>
        private void btnTestExisting_Click(object sender, EventArgs e)
        {
            byte[] msg;
            if ((_cmd != null) && (newcommanddata == null) && (newcommandheader == null))
            {
                msg = new byte[5 + _cmd.ABMessage.ABMEssageData.Length ];
                _cmd.ABMessage.ABMEssageHeader.CopyTo(msg, 0);
                _cmd.ABMessage.ABMEssageData.CopyTo(msg, 5);
            }
            else
            {
                msg = new byte[5 + newcommanddata.Length];
                newcommandheader.CopyTo(msg, 0);
                newcommanddata.CopyTo(msg, 5);
            }
            // Each byte of the array returned by calculateCRC is bitwise inverted before queuing,
            // e.g. 0x51 becomes 0xAE.
            msg = MessageBuilder.calculateCRC(msg, false);
            for (int i = 0; i < msg.Length; i++) //devo invertire il payload per falsare le cose
            {
                msg[i] = (byte)(~msg[i]);
            }
            Program.bus.enQueue(msg, true, false, 0, 0);
        }

        /// <summary>
        /// Shows exactly one input panel per mode; btnStore_Click picks the message source by which
        /// panel is visible, so it depends on these rules. Any index above 1 means bus capture.
        /// </summary>
        private void cboElreTraCommand_SelectedIndexChanged(object sender, EventArgs e)
        {
            // At -1, which happens after Items.Clear or before any selection, the panels are left
            // as they are.
            if (cboElreTraCommand.SelectedIndex >= 0)
            {
                if (cboElreTraCommand.SelectedIndex == 0)
                {
                    pnlExisting.Visible = false;
                    pnlManualCommand.Visible = false;
                    pnlReadFromBus.Visible = false;
                    pnlWizard.Visible = true;
                }
                else if (cboElreTraCommand.SelectedIndex == 1)
                {
                    pnlExisting.Visible = false;
                    pnlManualCommand.Visible = true;
                    pnlReadFromBus.Visible = false;
                    pnlWizard.Visible = false;
                }
                else
                {
                    pnlExisting.Visible = false;
                    pnlManualCommand.Visible = false;
                    pnlReadFromBus.Visible = true;
                    pnlWizard.Visible = false;
                }
            }
        }

        /// <summary>
        /// A key is accepted only if the reader reports the configured toggle bit and remote
        /// address, so a press from another remote is rejected with an error.
        /// </summary>
        private void btnAutoLearn_Click(object sender, EventArgs e)
        {
            frmKeyAutoRead frkey = new frmKeyAutoRead(parameters, 0);
            if (frkey.ShowDialog() ==  DialogResult.OK)
            {
                if ((frkey.toggleBit == parameters.toggle) && (frkey.remoteAddress == parameters.remoteaddress))
                {
                    numRemoteKey.Value = frkey.keyNumber;
                }
                else
                {
                    MessageBox.Show(Program.linguaCorr.getMessaggioByName("error4"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Checks the manual text in two passes: after upper-casing it may hold only hex digits and
        /// spaces, then each space-separated token must be exactly two characters. E.g. "05 1A 3"
        /// fails on its last token. Empty text passes here and is rejected later by the five-token
        /// minimum in btnStore_Click.
        /// </summary>
        private bool HexStringOk()
        {
            // Except treats both strings as character sets, so any character outside the allowed
            // set makes the result non-empty.
            if ((txtCommand.Text.ToUpper().Except("ABCDEF 0123456789").Any()))
            {
                return false;
            }

            string[] hexArray;
            bool exitCod = true;
            byte tmpB;


            hexArray = txtCommand.Text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach(string s in hexArray)
            {
                if ((s.Length != 2) || (!byte.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture.NumberFormat, out tmpB)))
                {
                    exitCod = false;
                    break;
                }
            }

            return exitCod;


        }

        /// <summary>
        /// Accepts the message only if the array from calculateCRC has a length of the low five
        /// bits of header byte 1 plus one, and MessageBuilder.isAllowed approves it. E.g. header
        /// byte 1 of 0x27 requires a length of 7 + 1 = 8.
        /// </summary>
        private bool validateMessage(byte[] header, byte[] data)
        {
            byte[] testMsg;
            byte[] calculatedCRC;

            testMsg = new byte[header.Length + data.Length];
            header.CopyTo(testMsg, 0);
            data.CopyTo(testMsg, header.Length);

            calculatedCRC  = MessageBuilder.calculateCRC(testMsg, false);
            return ((calculatedCRC.Length == ((header[1] & 0x1F) + 1)) && (MessageBuilder.isAllowed(calculatedCRC)));
            
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Turns the visible panel into a pending header and payload, falls back to the existing
        /// message for whatever is still null, then replaces _cmd and closes with OK. Each error
        /// path shows a message and returns with the dialog still open.
        /// </summary>
        private void btnStore_Click(object sender, EventArgs e)
        {
            byte[] tmpmsg;

            // After a successful capture the existing panel replaces the bus panel, so reaching
            // this branch means nothing has been read yet.
            if (pnlReadFromBus.Visible)
            {
                MessageBox.Show(Program.linguaCorr.getMessaggioByName("error5"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else if (pnlWizard.Visible)
            {
               // The source address is whatever numSrcAddress shows, which follows the destination
               // while the default sender box is checked.
               tmpmsg= MessageBuilder.buildMessage((ABDeviceType)((ByteComboItem)cboSrcDevType.SelectedItem).id, getTypeFromFamily(), getDataForCommandType(),
                    (byte)numSrcAddress.Value, (byte)numDstAddress.Value, 0, 0, (byte)numDstRouting.Value, getMessageTypeFromCommandType(), false);
               // The built frame is split into its first 5 bytes as header and the bytes up to,
               // but not including, the last two as payload. E.g. a 10-byte frame yields a 3-byte
               // payload from indices 5 to 7.
               newcommandheader = new byte[5];
               for (int i = 0; i < 5; i++)
               {
                   newcommandheader[i] = tmpmsg[i];
               }
               newcommanddata = new byte[tmpmsg.Length - 7];
               for (int i = 5; i < tmpmsg.Length - 2; i++)
               {
                   newcommanddata[i-5] = tmpmsg[i];
               }
            }
            else if (pnlManualCommand.Visible)
            {
                if (HexStringOk())
                {
                    byte[] hdr = new byte[5];
                    string[] tmpHex;

                    // The first five tokens are the header and the rest, possibly none, the
                    // payload; six tokens give a 5-byte header and a 1-byte payload.
                    tmpHex = txtCommand.Text.ToUpper().Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                    if (tmpHex.Length >= 5)
                    {
                        try
                        {
                            int i;
                            for (i=0; i<5; i++)
                            {
                                hdr[i] = byte.Parse(tmpHex[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture.NumberFormat);
                            }

                            byte[] data = new byte[tmpHex.Length-5];
                            for (int j = 5; j < tmpHex.Length; j++)
                            {
                                data[j - 5] = byte.Parse(tmpHex[j], NumberStyles.HexNumber, CultureInfo.InvariantCulture.NumberFormat);
                            }


                            if (!validateMessage(hdr, data))
                            {
                                MessageBox.Show(Program.linguaCorr.getMessaggioByName("error6"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                            else
                            {


                                newcommanddata = data;
                                newcommandheader = hdr;
                            }

                        }
                        catch
                        {
                            // Any parse exception is reported as malformed input.
                            MessageBox.Show(Program.linguaCorr.getMessaggioByName("error7"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show(Program.linguaCorr.getMessaggioByName("error6"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                }
                else
                {
                    MessageBox.Show(Program.linguaCorr.getMessaggioByName("error7"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                      return;
                }
            }
            // With nothing pending, as when a stored command is shown unchanged, its payload and
            // header are reused.
            if ((newcommanddata == null) && (_cmd !=null))
            {
                newcommanddata = _cmd.ABMessage.ABMEssageData;
            }
            if ((newcommandheader == null) && (_cmd.ABMessage.ABMEssageHeader != null ))
            {
                newcommandheader = _cmd.ABMessage.ABMEssageHeader;
            }

            // The binding records whether the key repeats; slot and key code are taken from the
            // form.
            if (chkRepeat.Checked)
            {
                _cmd = new ABIRStoredCommand(ABIRCommandBinding.BINDING_REPEAT, destinationSlot, (byte)numRemoteKey.Value, newcommandheader, newcommanddata);
            }
            else
            {
                _cmd = new ABIRStoredCommand(ABIRCommandBinding.BINDING_NO_REPEAT, destinationSlot, (byte)numRemoteKey.Value, newcommandheader, newcommanddata);
            }

            DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Dimmer and movement commands use the analog control message type; every other value,
        /// including SIMPLE_ON, which has no case, falls to OPERATING_CONTROL_2.
        /// </summary>
        private ABMessageType getMessageTypeFromCommandType()
        {
            ABCommandType cmdtype = (ABCommandType)((ByteComboItem)cboCommandType.SelectedItem).id;
            switch (cmdtype)
            {
                case ABCommandType.DIMMER:
                case ABCommandType.DIMMER_CHANGESTATE:
                case ABCommandType.DIMMER_ON:
                case ABCommandType.DIMMER_OFF:
                case ABCommandType.DIMMER_LIGHTUP:
                case ABCommandType.DIMMER_LIGHTDOWN:
                case ABCommandType.SHUTTER_MOVEUP:
                case ABCommandType.SHUTTER_MOVEDOWN:
                case ABCommandType.SOLAR_MOVEUP:
                case ABCommandType.SOLAR_MOVEDOWN:
                case ABCommandType.DOORS_MOVEUP:
                case ABCommandType.DOORS_MOVEDOWN:
                    return ABMessageType.ON_OFF_ANALOG_CONTROL;
                case ABCommandType.DIM_100:
                case ABCommandType.SIMPLE_CHANGESTATE:
                case ABCommandType.SIMPLE_OFF:
                case ABCommandType.SET_TEMP:
                case ABCommandType.VENT_OFF:
                case ABCommandType.VENT_MIN:
                case ABCommandType.VENT_MED:
                case ABCommandType.VENT_MAX:
                case ABCommandType.VENT_AUTO:
                case ABCommandType.LEVEL_RAISE:
                case ABCommandType.LEVEL_LOWER:
                default:
                    return ABMessageType.OPERATING_CONTROL_2;
            }

        }

        /// <summary>
        /// Payload bytes per command, which reverseParse decodes back. SIMPLE_CHANGESTATE has no
        /// case and gets the default 0x02. E.g. DIMMER at 34% gives 0x51 0x48 0x00.
        /// </summary>
        private byte[] getDataForCommandType()
        {
            ABCommandType cmdtype = (ABCommandType)((ByteComboItem)cboCommandType.SelectedItem).id;
            switch (cmdtype)
            {
                case ABCommandType.DIMMER:
                    return new byte[] {0x51, convToDimmerState((int)numDimmerLevel.Value), 0x00};
                case ABCommandType.DIMMER_CHANGESTATE:
                    return new byte[] { 0x81 };
                case ABCommandType.DIMMER_LIGHTDOWN:
                    return new byte[] { 0x61, 0xf8 };
                case ABCommandType.DIMMER_LIGHTUP:
                    return new byte[] { 0x61, 0x08 };
                case ABCommandType.DIMMER_OFF:
                    return new byte[] { 0xC1 };
                case ABCommandType.DIMMER_ON:
                    return new byte[] { 0x41 };
                // The default sits mid-switch but still applies only to values without their own
                // case.
                default:
                    return new byte[] { 0x02 };
                 case ABCommandType.SIMPLE_OFF:
                    return new byte[] { 0x03 };
                 case ABCommandType.SIMPLE_ON:
                    return new byte[] { 0x01 };
                 case ABCommandType.SHUTTER_MOVEDOWN:
                    return new byte[] { 0xc2 };
                 case ABCommandType.SHUTTER_MOVEUP:
                    return new byte[] { 0x42 };
                 case ABCommandType.SOLAR_MOVEDOWN:
                    return new byte[] { 0xc4 };
                 case ABCommandType.SOLAR_MOVEUP:
                    return new byte[] { 0x44 };
                 case ABCommandType.DOORS_MOVEDOWN:
                    return new byte[] { 0xc3 };
                 case ABCommandType.DOORS_MOVEUP:
                    return new byte[] { 0x43 };
            }
        }

        /// <summary>
        /// Plain lights map to a binary output, the other families to an analog output, and an
        /// unknown family to binary.
        /// </summary>
        private ABDeviceType getTypeFromFamily()
        {
            switch ((ABDeviceFamily)((ByteComboItem)cboDeviceType.SelectedItem).id)
            {
                case ABDeviceFamily.LIGHT:
                    return ABDeviceType.BINARY_OUTPUT;
                case ABDeviceFamily.DIMMERED_LIGHT:
                case ABDeviceFamily.SHUTTER:
                case ABDeviceFamily.SOLAR_SHUTTER:
                case ABDeviceFamily.DOORS_WINDOWS:
                    return ABDeviceType.ANALOG_OUTPUT;
                default:
                    return ABDeviceType.BINARY_OUTPUT;
            }
        }

        /// <summary>
        /// Starts a capture with the six ignore filters; on OK the captured header and payload
        /// become pending, the existing panel shows their description and the mode combo locks
        /// until Replace.
        /// </summary>
        private void btnReadFromBus_Click(object sender, EventArgs e)
        {
            frmElreTraReader frma = new frmElreTraReader(chkIgnoreFromSupervisor.Checked,chkIgnoreToSupervisor.Checked,chkIgnoreFromABEco.Checked,
                chkIgnoreToABEco.Checked,chkIgnoreFromThermos.Checked,chkIgnoreToThermostat.Checked);
            if (frma.ShowDialog() == DialogResult.OK)
            {
                newcommandheader = frma.readHeader;
                newcommanddata = frma.readPayload;
                cboElreTraCommand.Enabled = false;
                pnlExisting.Visible = true;
                pnlManualCommand.Visible = false;
                pnlReadFromBus.Visible = false;
                pnlWizard.Visible = false;

                lblCommandDescription.Text = reverseParse(new ABMessageStructure(frma.readHeader, frma.readPayload));
            }

        }

        /// <summary>
        /// Refills the command list for the chosen family; each listed family adds at least two
        /// entries, and selecting index 0 fires cboCommandType_SelectedIndexChanged to show or hide
        /// the level field.
        /// </summary>
        private void cboDeviceType_SelectedIndexChanged(object sender, EventArgs e)
        {
            cboCommandType.Items.Clear();
            switch ((ABDeviceFamily)((ByteComboItem)cboDeviceType.SelectedItem).id)
            {
                case ABDeviceFamily.LIGHT:
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("change_state"), ((byte)ABCommandType.SIMPLE_CHANGESTATE)));
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("on"), ((byte)ABCommandType.SIMPLE_ON)));
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("off"), ((byte)ABCommandType.SIMPLE_OFF)));
                    break;
                case ABDeviceFamily.DIMMERED_LIGHT:
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("change_state"), (byte)ABCommandType.DIMMER_CHANGESTATE));
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("on"), (byte)ABCommandType.DIMMER_ON));
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("off"), (byte)ABCommandType.DIMMER_OFF));
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("level_increment"), (byte)ABCommandType.DIMMER_LIGHTUP));
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("level_decrement"), (byte)ABCommandType.DIMMER_LIGHTDOWN));
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("set_level"), (byte)ABCommandType.DIMMER));
                    break;
                case ABDeviceFamily.SHUTTER:
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("raise"), (byte)ABCommandType.SHUTTER_MOVEUP));
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("lower"), (byte)ABCommandType.SHUTTER_MOVEDOWN));
                    break;
                case ABDeviceFamily.SOLAR_SHUTTER:
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("raise"), (byte)ABCommandType.SOLAR_MOVEUP));
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("lower"), (byte)ABCommandType.SOLAR_MOVEDOWN));
                    break;
                case ABDeviceFamily.DOORS_WINDOWS:
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("open"), (byte)ABCommandType.DOORS_MOVEUP));
                    cboCommandType.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("close"), (byte)ABCommandType.DOORS_MOVEDOWN));
                    break;
            }
            cboCommandType.SelectedIndex = 0;
        }

        /// <summary>
        /// E.g. 34%: (34 - 7) / 3 = 9, and shifted left by three that gives 0x48; 10% gives 0x08
        /// and 100% gives 0xF8. The mask keeps only the top five bits.
        /// </summary>
        private static byte convToDimmerState(int percent)
        {
            //da 10 a 100 con incremento 3 viene trasformato nel valore da inviare
            byte bri= (byte)((percent - 7) / 3);
            return (byte)((bri<<3)&0xf8);
        }

        /// <summary>
        /// Inverse of convToDimmerState using the top five bits: 0x48 gives 9, so 3 × 8 + 10 = 34%;
        /// a zero field gives 0%.
        /// </summary>
        private static int convFromDimmerState(byte state)
        {
            byte bri = (byte)(state >> 3 & 0x1F);
            if (bri == 0) return 0;
            return (3 * (bri - 1) + 10);
        }

        /// <summary>
        /// The level field and its labels show only for the set-level command.
        /// </summary>
        private void cboCommandType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (((ByteComboItem)cboCommandType.SelectedItem).id == (byte)ABCommandType.DIMMER)
            {
                numDimmerLevel.Visible = true;
                lblLevel.Visible = true;
                lblPercent.Visible = true;
            }
            else
            {
                numDimmerLevel.Visible = false;
                lblLevel.Visible = false;
                lblPercent.Visible = false;
            }

        }

        /// <summary>
        /// Snaps the level down to the 10 + 3k steps the encoding uses, e.g. 35 becomes 10 + 8 × 3
        /// = 34. The assignment raises this event again, but the new value is already on a step, so
        /// it stops there.
        /// </summary>
        private void numDimmerLevel_ValueChanged(object sender, EventArgs e)
        {
            if ((numDimmerLevel.Value -10) % 3 !=0 )
            {
                numDimmerLevel.Value = ((int)((numDimmerLevel.Value - 10) / 3)* 3) + 10;
            }
        }

        /// <summary>
        /// While the default sender box is checked, the source address follows the destination.
        /// </summary>
        private void numDstAddress_ValueChanged(object sender, EventArgs e)
        {
            if (chkUseDefault.Checked)
            {
                numSrcAddress.Value = numDstAddress.Value;
            }
        }

        /// <summary>
        /// Sender controls are editable only while the default sender box is cleared.
        /// </summary>
        private void chkUseDefault_CheckedChanged(object sender, EventArgs e)
        {
            foreach (Control ctr in pnlSenderData.Controls)
            {
                ctr.Enabled = !chkUseDefault.Checked;
            }

            if (chkUseDefault.Enabled)
            {
                numSrcAddress.Value = numDstAddress.Value;
            }
        }

        /// <summary>
        /// Disposes the designer components before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The four mode panels share one location and size, so visibility alone
        /// decides which one is seen. Limits set here bound the values Store casts to byte: key 0
        /// to 63 and addresses 0 to 255, both shown in hex, routing 0 to 8, and level from 10 in
        /// steps of 3. Sender controls start disabled to match the checked default sender box, and
        /// the mode list set here is replaced in Load.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCommandDetails));
            this.chkRepeat = new System.Windows.Forms.CheckBox();
            this.lblRemoteKey = new System.Windows.Forms.Label();
            this.btnAutoLearn = new System.Windows.Forms.Button();
            this.txtCommand = new System.Windows.Forms.TextBox();
            this.lblElreTraCommand = new System.Windows.Forms.Label();
            this.cboElreTraCommand = new System.Windows.Forms.ComboBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnStore = new System.Windows.Forms.Button();
            this.lblSeparator = new System.Windows.Forms.Label();
            this.pnlManualCommand = new System.Windows.Forms.Panel();
            this.lblExplanation = new System.Windows.Forms.Label();
            this.lblCommand = new System.Windows.Forms.Label();
            this.pnlReadFromBus = new System.Windows.Forms.Panel();
            this.chkIgnoreFromSupervisor = new System.Windows.Forms.CheckBox();
            this.btnReadFromBus = new System.Windows.Forms.Button();
            this.chkIgnoreToSupervisor = new System.Windows.Forms.CheckBox();
            this.chkIgnoreToABEco = new System.Windows.Forms.CheckBox();
            this.chkIgnoreToThermostat = new System.Windows.Forms.CheckBox();
            this.chkIgnoreFromABEco = new System.Windows.Forms.CheckBox();
            this.chkIgnoreFromThermos = new System.Windows.Forms.CheckBox();
            this.pnlWizard = new System.Windows.Forms.Panel();
            this.pnlSenderData = new System.Windows.Forms.Panel();
            this.lblSrcAddress = new System.Windows.Forms.Label();
            this.lblSrcDevType = new System.Windows.Forms.Label();
            this.cboSrcDevType = new System.Windows.Forms.ComboBox();
            this.chkUseDefault = new System.Windows.Forms.CheckBox();
            this.numDstRouting = new ExtNumericUpDown();
            this.lblRouting = new System.Windows.Forms.Label();
            this.lblHeaderDestination = new System.Windows.Forms.Label();
            this.lblHeaderSource = new System.Windows.Forms.Label();
            this.lblVseparator = new System.Windows.Forms.Label();
            this.lblDstAddress = new System.Windows.Forms.Label();
            this.lblPercent = new System.Windows.Forms.Label();
            this.numDimmerLevel = new ExtNumericUpDown();
            this.lblLevel = new System.Windows.Forms.Label();
            this.cboCommandType = new System.Windows.Forms.ComboBox();
            this.lblCommandType = new System.Windows.Forms.Label();
            this.cboDeviceType = new System.Windows.Forms.ComboBox();
            this.lblDstType = new System.Windows.Forms.Label();
            this.pnlExisting = new System.Windows.Forms.Panel();
            this.lblCommandDescription = new System.Windows.Forms.Label();
            this.btnTestExisting = new System.Windows.Forms.Button();
            this.btnRemoveExisting = new System.Windows.Forms.Button();
            this.lblExisting = new System.Windows.Forms.Label();
            this.numRemoteKey = new ExtNumericUpDown();
            this.numSrcAddress = new ExtNumericUpDown();
            this.numDstAddress = new ExtNumericUpDown();
            this.pnlManualCommand.SuspendLayout();
            this.pnlReadFromBus.SuspendLayout();
            this.pnlWizard.SuspendLayout();
            this.pnlSenderData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDstRouting)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDimmerLevel)).BeginInit();
            this.pnlExisting.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numRemoteKey)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSrcAddress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDstAddress)).BeginInit();
            this.SuspendLayout();
            // 
            // chkRepeat
            // 
            this.chkRepeat.AutoSize = true;
            this.chkRepeat.Location = new System.Drawing.Point(138, 54);
            this.chkRepeat.Name = "chkRepeat";
            this.chkRepeat.Size = new System.Drawing.Size(61, 17);
            this.chkRepeat.TabIndex = 0;
            this.chkRepeat.Text = "Repeat";
            this.chkRepeat.UseVisualStyleBackColor = true;
            // 
            // lblRemoteKey
            // 
            this.lblRemoteKey.AutoSize = true;
            this.lblRemoteKey.Location = new System.Drawing.Point(23, 30);
            this.lblRemoteKey.Name = "lblRemoteKey";
            this.lblRemoteKey.Size = new System.Drawing.Size(65, 13);
            this.lblRemoteKey.TabIndex = 2;
            this.lblRemoteKey.Text = "Remote Key";
            // 
            // btnAutoLearn
            // 
            this.btnAutoLearn.Location = new System.Drawing.Point(201, 25);
            this.btnAutoLearn.Name = "btnAutoLearn";
            this.btnAutoLearn.Size = new System.Drawing.Size(147, 23);
            this.btnAutoLearn.TabIndex = 3;
            this.btnAutoLearn.Text = "Auto Learn...";
            this.btnAutoLearn.UseVisualStyleBackColor = true;
            this.btnAutoLearn.Click += new System.EventHandler(this.btnAutoLearn_Click);
            // 
            // txtCommand
            // 
            this.txtCommand.Location = new System.Drawing.Point(152, 12);
            this.txtCommand.Name = "txtCommand";
            this.txtCommand.Size = new System.Drawing.Size(221, 20);
            this.txtCommand.TabIndex = 4;
            // 
            // lblElreTraCommand
            // 
            this.lblElreTraCommand.AutoSize = true;
            this.lblElreTraCommand.Location = new System.Drawing.Point(12, 106);
            this.lblElreTraCommand.Name = "lblElreTraCommand";
            this.lblElreTraCommand.Size = new System.Drawing.Size(94, 13);
            this.lblElreTraCommand.TabIndex = 5;
            this.lblElreTraCommand.Text = "ElreTra Command";
            // 
            // cboElreTraCommand
            // 
            this.cboElreTraCommand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboElreTraCommand.FormattingEnabled = true;
            this.cboElreTraCommand.Items.AddRange(new object[] {
            "Build with wizard",
            "Specify manually",
            "Read from bus"});
            this.cboElreTraCommand.Location = new System.Drawing.Point(116, 103);
            this.cboElreTraCommand.Name = "cboElreTraCommand";
            this.cboElreTraCommand.Size = new System.Drawing.Size(181, 21);
            this.cboElreTraCommand.TabIndex = 6;
            this.cboElreTraCommand.SelectedIndexChanged += new System.EventHandler(this.cboElreTraCommand_SelectedIndexChanged);
            // 
            // btnCancel
            // 
            this.btnCancel.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel.Image")));
            this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.Location = new System.Drawing.Point(377, 320);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 63);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnStore
            // 
            this.btnStore.Image = ((System.Drawing.Image)(resources.GetObject("btnStore.Image")));
            this.btnStore.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnStore.Location = new System.Drawing.Point(12, 320);
            this.btnStore.Name = "btnStore";
            this.btnStore.Size = new System.Drawing.Size(100, 63);
            this.btnStore.TabIndex = 8;
            this.btnStore.Text = "Store";
            this.btnStore.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnStore.UseVisualStyleBackColor = true;
            this.btnStore.Click += new System.EventHandler(this.btnStore_Click);
            // 
            // lblSeparator
            // 
            this.lblSeparator.BackColor = System.Drawing.Color.Black;
            this.lblSeparator.Location = new System.Drawing.Point(20, 80);
            this.lblSeparator.Name = "lblSeparator";
            this.lblSeparator.Size = new System.Drawing.Size(440, 1);
            this.lblSeparator.TabIndex = 9;
            // 
            // pnlManualCommand
            // 
            this.pnlManualCommand.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlManualCommand.Controls.Add(this.lblExplanation);
            this.pnlManualCommand.Controls.Add(this.lblCommand);
            this.pnlManualCommand.Controls.Add(this.txtCommand);
            this.pnlManualCommand.Location = new System.Drawing.Point(12, 146);
            this.pnlManualCommand.Name = "pnlManualCommand";
            this.pnlManualCommand.Size = new System.Drawing.Size(465, 154);
            this.pnlManualCommand.TabIndex = 10;
            // 
            // lblExplanation
            // 
            this.lblExplanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExplanation.Location = new System.Drawing.Point(4, 35);
            this.lblExplanation.Name = "lblExplanation";
            this.lblExplanation.Size = new System.Drawing.Size(460, 117);
            this.lblExplanation.TabIndex = 6;
            this.lblExplanation.Text = "Specify command including header, without \r\nCRC, in Hexadecimal format, 2-digits per byte, \r\nseparated by a space.";
            this.lblExplanation.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblCommand
            // 
            this.lblCommand.AutoSize = true;
            this.lblCommand.Location = new System.Drawing.Point(89, 15);
            this.lblCommand.Name = "lblCommand";
            this.lblCommand.Size = new System.Drawing.Size(57, 13);
            this.lblCommand.TabIndex = 5;
            this.lblCommand.Text = "Command:";
            // 
            // pnlReadFromBus
            // 
            this.pnlReadFromBus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlReadFromBus.Controls.Add(this.chkIgnoreFromSupervisor);
            this.pnlReadFromBus.Controls.Add(this.btnReadFromBus);
            this.pnlReadFromBus.Controls.Add(this.chkIgnoreToSupervisor);
            this.pnlReadFromBus.Controls.Add(this.chkIgnoreToABEco);
            this.pnlReadFromBus.Controls.Add(this.chkIgnoreToThermostat);
            this.pnlReadFromBus.Controls.Add(this.chkIgnoreFromABEco);
            this.pnlReadFromBus.Controls.Add(this.chkIgnoreFromThermos);
            this.pnlReadFromBus.Location = new System.Drawing.Point(12, 146);
            this.pnlReadFromBus.Name = "pnlReadFromBus";
            this.pnlReadFromBus.Size = new System.Drawing.Size(465, 154);
            this.pnlReadFromBus.TabIndex = 11;
            // 
            // chkIgnoreFromSupervisor
            // 
            this.chkIgnoreFromSupervisor.AutoSize = true;
            this.chkIgnoreFromSupervisor.Checked = true;
            this.chkIgnoreFromSupervisor.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIgnoreFromSupervisor.Location = new System.Drawing.Point(3, 60);
            this.chkIgnoreFromSupervisor.Name = "chkIgnoreFromSupervisor";
            this.chkIgnoreFromSupervisor.Size = new System.Drawing.Size(187, 17);
            this.chkIgnoreFromSupervisor.TabIndex = 5;
            this.chkIgnoreFromSupervisor.Text = "Ignore Commands from Supervisor";
            this.chkIgnoreFromSupervisor.UseVisualStyleBackColor = true;
            // 
            // btnReadFromBus
            // 
            this.btnReadFromBus.Image = ((System.Drawing.Image)(resources.GetObject("btnReadFromBus.Image")));
            this.btnReadFromBus.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnReadFromBus.Location = new System.Drawing.Point(364, 37);
            this.btnReadFromBus.Name = "btnReadFromBus";
            this.btnReadFromBus.Size = new System.Drawing.Size(96, 83);
            this.btnReadFromBus.TabIndex = 5;
            this.btnReadFromBus.Text = "Read from Bus";
            this.btnReadFromBus.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnReadFromBus.UseVisualStyleBackColor = true;
            this.btnReadFromBus.Click += new System.EventHandler(this.btnReadFromBus_Click);
            // 
            // chkIgnoreToSupervisor
            // 
            this.chkIgnoreToSupervisor.AutoSize = true;
            this.chkIgnoreToSupervisor.Checked = true;
            this.chkIgnoreToSupervisor.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIgnoreToSupervisor.Location = new System.Drawing.Point(3, 129);
            this.chkIgnoreToSupervisor.Name = "chkIgnoreToSupervisor";
            this.chkIgnoreToSupervisor.Size = new System.Drawing.Size(176, 17);
            this.chkIgnoreToSupervisor.TabIndex = 4;
            this.chkIgnoreToSupervisor.Text = "Ignore Commands to Supervisor";
            this.chkIgnoreToSupervisor.UseVisualStyleBackColor = true;
            // 
            // chkIgnoreToABEco
            // 
            this.chkIgnoreToABEco.AutoSize = true;
            this.chkIgnoreToABEco.Checked = true;
            this.chkIgnoreToABEco.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIgnoreToABEco.Location = new System.Drawing.Point(3, 106);
            this.chkIgnoreToABEco.Name = "chkIgnoreToABEco";
            this.chkIgnoreToABEco.Size = new System.Drawing.Size(177, 17);
            this.chkIgnoreToABEco.TabIndex = 3;
            this.chkIgnoreToABEco.Text = "Ignore Commands to 53AB-ECO";
            this.chkIgnoreToABEco.UseVisualStyleBackColor = true;
            // 
            // chkIgnoreToThermostat
            // 
            this.chkIgnoreToThermostat.AutoSize = true;
            this.chkIgnoreToThermostat.Checked = true;
            this.chkIgnoreToThermostat.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIgnoreToThermostat.Location = new System.Drawing.Point(3, 83);
            this.chkIgnoreToThermostat.Name = "chkIgnoreToThermostat";
            this.chkIgnoreToThermostat.Size = new System.Drawing.Size(183, 17);
            this.chkIgnoreToThermostat.TabIndex = 2;
            this.chkIgnoreToThermostat.Text = "Ignore commands to Thermostats";
            this.chkIgnoreToThermostat.UseVisualStyleBackColor = true;
            // 
            // chkIgnoreFromABEco
            // 
            this.chkIgnoreFromABEco.AutoSize = true;
            this.chkIgnoreFromABEco.Checked = true;
            this.chkIgnoreFromABEco.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIgnoreFromABEco.Location = new System.Drawing.Point(4, 37);
            this.chkIgnoreFromABEco.Name = "chkIgnoreFromABEco";
            this.chkIgnoreFromABEco.Size = new System.Drawing.Size(187, 17);
            this.chkIgnoreFromABEco.TabIndex = 1;
            this.chkIgnoreFromABEco.Text = "Ignore commands from 53AB-ECO";
            this.chkIgnoreFromABEco.UseVisualStyleBackColor = true;
            // 
            // chkIgnoreFromThermos
            // 
            this.chkIgnoreFromThermos.AutoSize = true;
            this.chkIgnoreFromThermos.Checked = true;
            this.chkIgnoreFromThermos.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIgnoreFromThermos.Location = new System.Drawing.Point(4, 14);
            this.chkIgnoreFromThermos.Name = "chkIgnoreFromThermos";
            this.chkIgnoreFromThermos.Size = new System.Drawing.Size(194, 17);
            this.chkIgnoreFromThermos.TabIndex = 0;
            this.chkIgnoreFromThermos.Text = "Ignore commands from Thermostats";
            this.chkIgnoreFromThermos.UseVisualStyleBackColor = true;
            // 
            // pnlWizard
            // 
            this.pnlWizard.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlWizard.Controls.Add(this.pnlSenderData);
            this.pnlWizard.Controls.Add(this.chkUseDefault);
            this.pnlWizard.Controls.Add(this.numDstAddress);
            this.pnlWizard.Controls.Add(this.numDstRouting);
            this.pnlWizard.Controls.Add(this.lblRouting);
            this.pnlWizard.Controls.Add(this.lblHeaderDestination);
            this.pnlWizard.Controls.Add(this.lblHeaderSource);
            this.pnlWizard.Controls.Add(this.lblVseparator);
            this.pnlWizard.Controls.Add(this.lblDstAddress);
            this.pnlWizard.Controls.Add(this.lblPercent);
            this.pnlWizard.Controls.Add(this.numDimmerLevel);
            this.pnlWizard.Controls.Add(this.lblLevel);
            this.pnlWizard.Controls.Add(this.cboCommandType);
            this.pnlWizard.Controls.Add(this.lblCommandType);
            this.pnlWizard.Controls.Add(this.cboDeviceType);
            this.pnlWizard.Controls.Add(this.lblDstType);
            this.pnlWizard.Location = new System.Drawing.Point(12, 146);
            this.pnlWizard.Name = "pnlWizard";
            this.pnlWizard.Size = new System.Drawing.Size(465, 154);
            this.pnlWizard.TabIndex = 11;
            // 
            // pnlSenderData
            // 
            this.pnlSenderData.Controls.Add(this.numSrcAddress);
            this.pnlSenderData.Controls.Add(this.lblSrcAddress);
            this.pnlSenderData.Controls.Add(this.lblSrcDevType);
            this.pnlSenderData.Controls.Add(this.cboSrcDevType);
            this.pnlSenderData.Location = new System.Drawing.Point(246, 55);
            this.pnlSenderData.Name = "pnlSenderData";
            this.pnlSenderData.Size = new System.Drawing.Size(213, 70);
            this.pnlSenderData.TabIndex = 26;
            // 
            // lblSrcAddress
            // 
            this.lblSrcAddress.AutoSize = true;
            this.lblSrcAddress.Enabled = false;
            this.lblSrcAddress.Location = new System.Drawing.Point(3, 41);
            this.lblSrcAddress.Name = "lblSrcAddress";
            this.lblSrcAddress.Size = new System.Drawing.Size(45, 13);
            this.lblSrcAddress.TabIndex = 16;
            this.lblSrcAddress.Text = "Address";
            // 
            // lblSrcDevType
            // 
            this.lblSrcDevType.AutoSize = true;
            this.lblSrcDevType.Enabled = false;
            this.lblSrcDevType.Location = new System.Drawing.Point(3, 17);
            this.lblSrcDevType.Name = "lblSrcDevType";
            this.lblSrcDevType.Size = new System.Drawing.Size(68, 13);
            this.lblSrcDevType.TabIndex = 9;
            this.lblSrcDevType.Text = "Device Type";
            // 
            // cboSrcDevType
            // 
            this.cboSrcDevType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSrcDevType.Enabled = false;
            this.cboSrcDevType.FormattingEnabled = true;
            this.cboSrcDevType.Location = new System.Drawing.Point(75, 14);
            this.cboSrcDevType.Name = "cboSrcDevType";
            this.cboSrcDevType.Size = new System.Drawing.Size(136, 21);
            this.cboSrcDevType.TabIndex = 10;
            // 
            // chkUseDefault
            // 
            this.chkUseDefault.AutoSize = true;
            this.chkUseDefault.Checked = true;
            this.chkUseDefault.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUseDefault.Location = new System.Drawing.Point(246, 28);
            this.chkUseDefault.Name = "chkUseDefault";
            this.chkUseDefault.Size = new System.Drawing.Size(115, 17);
            this.chkUseDefault.TabIndex = 25;
            this.chkUseDefault.Text = "Use default sender";
            this.chkUseDefault.UseVisualStyleBackColor = true;
            this.chkUseDefault.CheckedChanged += new System.EventHandler(this.chkUseDefault_CheckedChanged);
            // 
            // numDstRouting
            // 
            this.numDstRouting.Location = new System.Drawing.Point(79, 51);
            this.numDstRouting.Maximum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.numDstRouting.Name = "numDstRouting";
            this.numDstRouting.Size = new System.Drawing.Size(58, 20);
            this.numDstRouting.TabIndex = 22;
            // 
            // lblRouting
            // 
            this.lblRouting.AutoSize = true;
            this.lblRouting.Location = new System.Drawing.Point(5, 53);
            this.lblRouting.Name = "lblRouting";
            this.lblRouting.Size = new System.Drawing.Size(44, 13);
            this.lblRouting.TabIndex = 21;
            this.lblRouting.Text = "Routing";
            // 
            // lblHeaderDestination
            // 
            this.lblHeaderDestination.AutoSize = true;
            this.lblHeaderDestination.Location = new System.Drawing.Point(78, 1);
            this.lblHeaderDestination.Name = "lblHeaderDestination";
            this.lblHeaderDestination.Size = new System.Drawing.Size(60, 13);
            this.lblHeaderDestination.TabIndex = 20;
            this.lblHeaderDestination.Text = "Destination";
            // 
            // lblHeaderSource
            // 
            this.lblHeaderSource.AutoSize = true;
            this.lblHeaderSource.Location = new System.Drawing.Point(332, 1);
            this.lblHeaderSource.Name = "lblHeaderSource";
            this.lblHeaderSource.Size = new System.Drawing.Size(41, 13);
            this.lblHeaderSource.TabIndex = 19;
            this.lblHeaderSource.Text = "Source";
            // 
            // lblVseparator
            // 
            this.lblVseparator.BackColor = System.Drawing.Color.Black;
            this.lblVseparator.Location = new System.Drawing.Point(239, 6);
            this.lblVseparator.Name = "lblVseparator";
            this.lblVseparator.Size = new System.Drawing.Size(1, 140);
            this.lblVseparator.TabIndex = 18;
            // 
            // lblDstAddress
            // 
            this.lblDstAddress.AutoSize = true;
            this.lblDstAddress.Location = new System.Drawing.Point(5, 79);
            this.lblDstAddress.Name = "lblDstAddress";
            this.lblDstAddress.Size = new System.Drawing.Size(45, 13);
            this.lblDstAddress.TabIndex = 7;
            this.lblDstAddress.Text = "Address";
            // 
            // lblPercent
            // 
            this.lblPercent.AutoSize = true;
            this.lblPercent.Location = new System.Drawing.Point(143, 132);
            this.lblPercent.Name = "lblPercent";
            this.lblPercent.Size = new System.Drawing.Size(15, 13);
            this.lblPercent.TabIndex = 6;
            this.lblPercent.Text = "%";
            this.lblPercent.Visible = false;
            // 
            // numDimmerLevel
            // 
            this.numDimmerLevel.Increment = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numDimmerLevel.Location = new System.Drawing.Point(79, 130);
            this.numDimmerLevel.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numDimmerLevel.Name = "numDimmerLevel";
            this.numDimmerLevel.Size = new System.Drawing.Size(58, 20);
            this.numDimmerLevel.TabIndex = 5;
            this.numDimmerLevel.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numDimmerLevel.Visible = false;
            this.numDimmerLevel.ValueChanged += new System.EventHandler(this.numDimmerLevel_ValueChanged);
            // 
            // lblLevel
            // 
            this.lblLevel.AutoSize = true;
            this.lblLevel.Location = new System.Drawing.Point(5, 132);
            this.lblLevel.Name = "lblLevel";
            this.lblLevel.Size = new System.Drawing.Size(33, 13);
            this.lblLevel.TabIndex = 4;
            this.lblLevel.Text = "Level";
            this.lblLevel.Visible = false;
            // 
            // cboCommandType
            // 
            this.cboCommandType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCommandType.FormattingEnabled = true;
            this.cboCommandType.Location = new System.Drawing.Point(79, 103);
            this.cboCommandType.Name = "cboCommandType";
            this.cboCommandType.Size = new System.Drawing.Size(154, 21);
            this.cboCommandType.TabIndex = 3;
            this.cboCommandType.SelectedIndexChanged += new System.EventHandler(this.cboCommandType_SelectedIndexChanged);
            // 
            // lblCommandType
            // 
            this.lblCommandType.AutoSize = true;
            this.lblCommandType.Location = new System.Drawing.Point(5, 106);
            this.lblCommandType.Name = "lblCommandType";
            this.lblCommandType.Size = new System.Drawing.Size(58, 13);
            this.lblCommandType.TabIndex = 2;
            this.lblCommandType.Text = "Cmd. Type";
            // 
            // cboDeviceType
            // 
            this.cboDeviceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDeviceType.FormattingEnabled = true;
            this.cboDeviceType.Location = new System.Drawing.Point(79, 24);
            this.cboDeviceType.Name = "cboDeviceType";
            this.cboDeviceType.Size = new System.Drawing.Size(154, 21);
            this.cboDeviceType.TabIndex = 1;
            this.cboDeviceType.SelectedIndexChanged += new System.EventHandler(this.cboDeviceType_SelectedIndexChanged);
            // 
            // lblDstType
            // 
            this.lblDstType.AutoSize = true;
            this.lblDstType.Location = new System.Drawing.Point(5, 27);
            this.lblDstType.Name = "lblDstType";
            this.lblDstType.Size = new System.Drawing.Size(68, 13);
            this.lblDstType.TabIndex = 0;
            this.lblDstType.Text = "Device Type";
            // 
            // pnlExisting
            // 
            this.pnlExisting.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlExisting.Controls.Add(this.lblCommandDescription);
            this.pnlExisting.Controls.Add(this.btnTestExisting);
            this.pnlExisting.Controls.Add(this.btnRemoveExisting);
            this.pnlExisting.Controls.Add(this.lblExisting);
            this.pnlExisting.Location = new System.Drawing.Point(12, 146);
            this.pnlExisting.Name = "pnlExisting";
            this.pnlExisting.Size = new System.Drawing.Size(465, 154);
            this.pnlExisting.TabIndex = 12;
            // 
            // lblCommandDescription
            // 
            this.lblCommandDescription.Location = new System.Drawing.Point(3, 28);
            this.lblCommandDescription.Name = "lblCommandDescription";
            this.lblCommandDescription.Size = new System.Drawing.Size(456, 75);
            this.lblCommandDescription.TabIndex = 6;
            this.lblCommandDescription.Text = "From local transmitter to light, function changestate.";
            this.lblCommandDescription.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnTestExisting
            // 
            this.btnTestExisting.Location = new System.Drawing.Point(384, 121);
            this.btnTestExisting.Name = "btnTestExisting";
            this.btnTestExisting.Size = new System.Drawing.Size(75, 23);
            this.btnTestExisting.TabIndex = 2;
            this.btnTestExisting.Text = "Test";
            this.btnTestExisting.UseVisualStyleBackColor = true;
            this.btnTestExisting.Click += new System.EventHandler(this.btnTestExisting_Click);
            // 
            // btnRemoveExisting
            // 
            this.btnRemoveExisting.Location = new System.Drawing.Point(3, 123);
            this.btnRemoveExisting.Name = "btnRemoveExisting";
            this.btnRemoveExisting.Size = new System.Drawing.Size(75, 23);
            this.btnRemoveExisting.TabIndex = 1;
            this.btnRemoveExisting.Text = "Replace";
            this.btnRemoveExisting.UseVisualStyleBackColor = true;
            this.btnRemoveExisting.Click += new System.EventHandler(this.btnRemoveExisting_Click);
            // 
            // lblExisting
            // 
            this.lblExisting.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExisting.Location = new System.Drawing.Point(-1, 5);
            this.lblExisting.Name = "lblExisting";
            this.lblExisting.Size = new System.Drawing.Size(460, 23);
            this.lblExisting.TabIndex = 0;
            this.lblExisting.Text = "(Existing command)";
            this.lblExisting.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // numRemoteKey
            // 
            this.numRemoteKey.Hexadecimal = true;
            this.numRemoteKey.Location = new System.Drawing.Point(135, 28);
            this.numRemoteKey.Maximum = new decimal(new int[] {
            63,
            0,
            0,
            0});
            this.numRemoteKey.Name = "numRemoteKey";
            this.numRemoteKey.Size = new System.Drawing.Size(57, 20);
            this.numRemoteKey.TabIndex = 13;
            // 
            // numSrcAddress
            // 
            this.numSrcAddress.Enabled = false;
            this.numSrcAddress.Hexadecimal = true;
            this.numSrcAddress.Location = new System.Drawing.Point(75, 39);
            this.numSrcAddress.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numSrcAddress.Name = "numSrcAddress";
            this.numSrcAddress.Size = new System.Drawing.Size(61, 20);
            this.numSrcAddress.TabIndex = 23;
            // 
            // numDstAddress
            // 
            this.numDstAddress.Hexadecimal = true;
            this.numDstAddress.Location = new System.Drawing.Point(79, 77);
            this.numDstAddress.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numDstAddress.Name = "numDstAddress";
            this.numDstAddress.Size = new System.Drawing.Size(58, 20);
            this.numDstAddress.TabIndex = 24;
            this.numDstAddress.ValueChanged += new System.EventHandler(this.numDstAddress_ValueChanged);
            // 
            // frmCommandDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(485, 395);
            this.Controls.Add(this.numRemoteKey);
            this.Controls.Add(this.lblSeparator);
            this.Controls.Add(this.btnStore);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.cboElreTraCommand);
            this.Controls.Add(this.lblElreTraCommand);
            this.Controls.Add(this.btnAutoLearn);
            this.Controls.Add(this.lblRemoteKey);
            this.Controls.Add(this.chkRepeat);
            this.Controls.Add(this.pnlWizard);
            this.Controls.Add(this.pnlReadFromBus);
            this.Controls.Add(this.pnlManualCommand);
            this.Controls.Add(this.pnlExisting);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCommandDetails";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Command Details";
            this.Load += new System.EventHandler(this.frmCommandDetails_Load);
            this.pnlManualCommand.ResumeLayout(false);
            this.pnlManualCommand.PerformLayout();
            this.pnlReadFromBus.ResumeLayout(false);
            this.pnlReadFromBus.PerformLayout();
            this.pnlWizard.ResumeLayout(false);
            this.pnlWizard.PerformLayout();
            this.pnlSenderData.ResumeLayout(false);
            this.pnlSenderData.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDstRouting)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDimmerLevel)).EndInit();
            this.pnlExisting.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numRemoteKey)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSrcAddress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDstAddress)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
