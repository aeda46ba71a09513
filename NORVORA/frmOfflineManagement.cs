/*
 * Edits an offline configuration, made of device parameters plus a list of up to 32 stored IR
 * commands, and loads and saves it as a .sir file through savefileManager. New or Load fills the
 * parameters, commands and curfile fields and enables the save buttons and the command panel.
 * Every later action works on those fields. Add, Edit and Delete change the commands list and then
 * rebuild the ListView from it. Save reads carrier, tolerance, toggle and remote address back from
 * the controls into a fresh devParameters before writing. Two static helpers, compilaListaComandi
 * and riempiCombo, let other forms build the same list and combo boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;

using ElreTra;

namespace NORVORA

{
    public class frmOfflineManagement : Form
    {
        private IContainer components = null;
        private Button btnLoad;
        private Button btnSave;
        private Button btnNew;
        private Label lblSeparator;
        private ExtNumericUpDown numAddress;
        private Label lblToggle;
        private ComboBox cboToggle;
        private Label lblTolerance;
        private Label lblCarrier;
        private Label lblAddress;
        private ComboBox cboTolerance;
        private ComboBox cboCarrier;
        private ListView lstCommands;
        private ColumnHeader clmKey;
        private ColumnHeader clmDType;
        private ColumnHeader clmDA;
        private ColumnHeader clmCommand;
        private ColumnHeader clmRepeat;
        private Button btnDel;
        private Button btnEdit;
        private Button btnAdd;
        private Label lblCommands;
        private Panel pnlCommands;
        private Button btnSaveAs;
        private Button btnExit;
        private Label lblStoredCommands;

        /// <summary>
        /// Null until New or Load runs. Save copies address, branch, line and subbranch from it
        /// unchanged.
        /// </summary>
        private devParameters parameters;
        /// <summary>
        /// Null until New or Load runs. Each entry's slotIndex is the key the list rows and the
        /// Edit and Delete handlers use to find it.
        /// </summary>
        private List<ABIRStoredCommand> commands;
        /// <summary>
        /// Null means no file path is known yet. Save then goes through Save As, and New, Load and
        /// Close skip the prompt to save first.
        /// </summary>
        private string curfile;
        
        #region inittools

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base Form
        /// release its handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmOfflineManagement));
            this.btnLoad = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnNew = new System.Windows.Forms.Button();
            this.lblSeparator = new System.Windows.Forms.Label();
            this.lblToggle = new System.Windows.Forms.Label();
            this.cboToggle = new System.Windows.Forms.ComboBox();
            this.lblTolerance = new System.Windows.Forms.Label();
            this.lblCarrier = new System.Windows.Forms.Label();
            this.lblAddress = new System.Windows.Forms.Label();
            this.cboTolerance = new System.Windows.Forms.ComboBox();
            this.cboCarrier = new System.Windows.Forms.ComboBox();
            this.lstCommands = new System.Windows.Forms.ListView();
            this.clmKey = new System.Windows.Forms.ColumnHeader();
            this.clmDType = new System.Windows.Forms.ColumnHeader();
            this.clmDA = new System.Windows.Forms.ColumnHeader();
            this.clmCommand = new System.Windows.Forms.ColumnHeader();
            this.clmRepeat = new System.Windows.Forms.ColumnHeader();
            this.btnDel = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.lblCommands = new System.Windows.Forms.Label();
            this.pnlCommands = new System.Windows.Forms.Panel();
            this.lblStoredCommands = new System.Windows.Forms.Label();
            this.numAddress = new NORVORA.ExtNumericUpDown();
            this.btnSaveAs = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.pnlCommands.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numAddress)).BeginInit();
            this.SuspendLayout();
            // 
            // btnLoad
            // 
            this.btnLoad.Image = ((System.Drawing.Image)(resources.GetObject("btnLoad.Image")));
            this.btnLoad.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnLoad.Location = new System.Drawing.Point(124, 12);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(109, 61);
            this.btnLoad.TabIndex = 16;
            this.btnLoad.Text = "Load";
            this.btnLoad.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // btnSave
            // 
            this.btnSave.Enabled = false;
            this.btnSave.Image = ((System.Drawing.Image)(resources.GetObject("btnSave.Image")));
            this.btnSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSave.Location = new System.Drawing.Point(239, 12);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(109, 61);
            this.btnSave.TabIndex = 15;
            this.btnSave.Text = "Save";
            this.btnSave.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnNew
            // 
            this.btnNew.Image = ((System.Drawing.Image)(resources.GetObject("btnNew.Image")));
            this.btnNew.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnNew.Location = new System.Drawing.Point(9, 12);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(109, 61);
            this.btnNew.TabIndex = 17;
            this.btnNew.Text = "New";
            this.btnNew.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnNew.UseVisualStyleBackColor = true;
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // lblSeparator
            // 
            this.lblSeparator.BackColor = System.Drawing.Color.Black;
            this.lblSeparator.Location = new System.Drawing.Point(6, 76);
            this.lblSeparator.Name = "lblSeparator";
            this.lblSeparator.Size = new System.Drawing.Size(600, 1);
            this.lblSeparator.TabIndex = 18;
            // 
            // lblToggle
            // 
            this.lblToggle.AutoSize = true;
            this.lblToggle.Location = new System.Drawing.Point(4, 6);
            this.lblToggle.Name = "lblToggle";
            this.lblToggle.Size = new System.Drawing.Size(40, 13);
            this.lblToggle.TabIndex = 25;
            this.lblToggle.Text = "Toggle";
            // 
            // cboToggle
            // 
            this.cboToggle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboToggle.FormattingEnabled = true;
            this.cboToggle.Location = new System.Drawing.Point(123, 3);
            this.cboToggle.Name = "cboToggle";
            this.cboToggle.Size = new System.Drawing.Size(102, 21);
            this.cboToggle.TabIndex = 24;
            // 
            // lblTolerance
            // 
            this.lblTolerance.AutoSize = true;
            this.lblTolerance.Location = new System.Drawing.Point(375, 35);
            this.lblTolerance.Name = "lblTolerance";
            this.lblTolerance.Size = new System.Drawing.Size(55, 13);
            this.lblTolerance.TabIndex = 23;
            this.lblTolerance.Text = "Tolerance";
            // 
            // lblCarrier
            // 
            this.lblCarrier.AutoSize = true;
            this.lblCarrier.Location = new System.Drawing.Point(5, 33);
            this.lblCarrier.Name = "lblCarrier";
            this.lblCarrier.Size = new System.Drawing.Size(37, 13);
            this.lblCarrier.TabIndex = 22;
            this.lblCarrier.Text = "Carrier";
            // 
            // lblAddress
            // 
            this.lblAddress.AutoSize = true;
            this.lblAddress.Location = new System.Drawing.Point(375, 8);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new System.Drawing.Size(85, 13);
            this.lblAddress.TabIndex = 21;
            this.lblAddress.Text = "Remote Address";
            // 
            // cboTolerance
            // 
            this.cboTolerance.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTolerance.FormattingEnabled = true;
            this.cboTolerance.Location = new System.Drawing.Point(453, 32);
            this.cboTolerance.Name = "cboTolerance";
            this.cboTolerance.Size = new System.Drawing.Size(102, 21);
            this.cboTolerance.TabIndex = 20;
            // 
            // cboCarrier
            // 
            this.cboCarrier.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCarrier.FormattingEnabled = true;
            this.cboCarrier.Location = new System.Drawing.Point(123, 30);
            this.cboCarrier.Name = "cboCarrier";
            this.cboCarrier.Size = new System.Drawing.Size(102, 21);
            this.cboCarrier.TabIndex = 19;
            // 
            // lstCommands
            // 
            this.lstCommands.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clmKey,
            this.clmDType,
            this.clmDA,
            this.clmCommand,
            this.clmRepeat});
            this.lstCommands.FullRowSelect = true;
            this.lstCommands.GridLines = true;
            this.lstCommands.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstCommands.HideSelection = false;
            this.lstCommands.Location = new System.Drawing.Point(8, 77);
            this.lstCommands.MultiSelect = false;
            this.lstCommands.Name = "lstCommands";
            this.lstCommands.Size = new System.Drawing.Size(445, 301);
            this.lstCommands.TabIndex = 28;
            this.lstCommands.UseCompatibleStateImageBehavior = false;
            this.lstCommands.View = System.Windows.Forms.View.Details;
            // 
            // clmKey
            // 
            this.clmKey.Text = "Key N.";
            this.clmKey.Width = 51;
            // 
            // clmDType
            // 
            this.clmDType.Text = "Device type";
            this.clmDType.Width = 112;
            // 
            // clmDA
            // 
            this.clmDA.Text = "Device Address";
            this.clmDA.Width = 92;
            // 
            // clmCommand
            // 
            this.clmCommand.Text = "Command Type";
            this.clmCommand.Width = 114;
            // 
            // clmRepeat
            // 
            this.clmRepeat.Text = "Repeat";
            this.clmRepeat.Width = 65;
            // 
            // btnDel
            // 
            this.btnDel.Image = ((System.Drawing.Image)(resources.GetObject("btnDel.Image")));
            this.btnDel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDel.Location = new System.Drawing.Point(459, 272);
            this.btnDel.Name = "btnDel";
            this.btnDel.Size = new System.Drawing.Size(129, 61);
            this.btnDel.TabIndex = 31;
            this.btnDel.Text = "Delete";
            this.btnDel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnDel.UseVisualStyleBackColor = true;
            this.btnDel.Click += new System.EventHandler(this.btnDel_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.Image = ((System.Drawing.Image)(resources.GetObject("btnEdit.Image")));
            this.btnEdit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnEdit.Location = new System.Drawing.Point(459, 205);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(129, 61);
            this.btnEdit.TabIndex = 30;
            this.btnEdit.Text = "Edit...";
            this.btnEdit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
            this.btnAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAdd.Location = new System.Drawing.Point(459, 138);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(129, 61);
            this.btnAdd.TabIndex = 29;
            this.btnAdd.Text = "Add...";
            this.btnAdd.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // lblCommands
            // 
            this.lblCommands.AutoSize = true;
            this.lblCommands.Location = new System.Drawing.Point(4, 61);
            this.lblCommands.Name = "lblCommands";
            this.lblCommands.Size = new System.Drawing.Size(62, 13);
            this.lblCommands.TabIndex = 32;
            this.lblCommands.Text = "Commands:";
            // 
            // pnlCommands
            // 
            this.pnlCommands.Controls.Add(this.lblStoredCommands);
            this.pnlCommands.Controls.Add(this.lblCommands);
            this.pnlCommands.Controls.Add(this.btnDel);
            this.pnlCommands.Controls.Add(this.btnEdit);
            this.pnlCommands.Controls.Add(this.btnAdd);
            this.pnlCommands.Controls.Add(this.lstCommands);
            this.pnlCommands.Controls.Add(this.numAddress);
            this.pnlCommands.Controls.Add(this.lblToggle);
            this.pnlCommands.Controls.Add(this.cboToggle);
            this.pnlCommands.Controls.Add(this.lblTolerance);
            this.pnlCommands.Controls.Add(this.lblCarrier);
            this.pnlCommands.Controls.Add(this.lblAddress);
            this.pnlCommands.Controls.Add(this.cboTolerance);
            this.pnlCommands.Controls.Add(this.cboCarrier);
            this.pnlCommands.Enabled = false;
            this.pnlCommands.Location = new System.Drawing.Point(12, 90);
            this.pnlCommands.Name = "pnlCommands";
            this.pnlCommands.Size = new System.Drawing.Size(596, 399);
            this.pnlCommands.TabIndex = 33;
            // 
            // lblStoredCommands
            // 
            this.lblStoredCommands.AutoSize = true;
            this.lblStoredCommands.Location = new System.Drawing.Point(5, 381);
            this.lblStoredCommands.Name = "lblStoredCommands";
            this.lblStoredCommands.Size = new System.Drawing.Size(119, 13);
            this.lblStoredCommands.TabIndex = 33;
            this.lblStoredCommands.Text = "0/32 commands stored.";
            // 
            // numAddress
            // 
            this.numAddress.Hexadecimal = true;
            this.numAddress.Location = new System.Drawing.Point(504, 6);
            this.numAddress.Maximum = new decimal(new int[] {
            31,
            0,
            0,
            0});
            this.numAddress.Name = "numAddress";
            this.numAddress.Size = new System.Drawing.Size(51, 20);
            this.numAddress.TabIndex = 26;
            // 
            // btnSaveAs
            // 
            this.btnSaveAs.Enabled = false;
            this.btnSaveAs.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveAs.Image")));
            this.btnSaveAs.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSaveAs.Location = new System.Drawing.Point(354, 12);
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Size = new System.Drawing.Size(131, 61);
            this.btnSaveAs.TabIndex = 34;
            this.btnSaveAs.Text = "Save As...";
            this.btnSaveAs.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSaveAs.UseVisualStyleBackColor = true;
            this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
            // 
            // btnExit
            // 
            this.btnExit.Image = ((System.Drawing.Image)(resources.GetObject("btnExit.Image")));
            this.btnExit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnExit.Location = new System.Drawing.Point(491, 12);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(109, 61);
            this.btnExit.TabIndex = 35;
            this.btnExit.Text = "Close";
            this.btnExit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // frmOfflineManagement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(613, 492);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnSaveAs);
            this.Controls.Add(this.pnlCommands);
            this.Controls.Add(this.btnNew);
            this.Controls.Add(this.btnLoad);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.lblSeparator);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmOfflineManagement";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configuration files manager";
            this.Load += new System.EventHandler(this.frmOfflineManagement_Load);
            this.pnlCommands.ResumeLayout(false);
            this.pnlCommands.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numAddress)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Builds the controls, then centres the form over its parent.
        /// </summary>
        public frmOfflineManagement()
        {
            this.InitializeComponent();
            this.CenterToParent();
        }

        /// <summary>
        /// Asks for a .sir file, parses it into temporary variables and only then replaces the form
        /// state, so a file that fails to parse leaves the current configuration untouched.
        /// </summary>
        private void btnLoad_Click(object sender, EventArgs e)
        {
            OpenFileDialog openfile = new OpenFileDialog();
            openfile.Filter = Program.linguaCorr.getMessaggioByName("item19") + " (*.sir)|*.sir";

            if (openfile.ShowDialog() == DialogResult.OK)
            {
                devParameters _parameters;
                List<ABIRStoredCommand> _commands;
                // loadFile's text goes straight to stringToConf. A false result shows an error and
                // ends here, before any prompt or state change.
                if (!savefileManager.stringToConf(savefileManager.loadFile(openfile.FileName), out _parameters, out _commands))
                {
                    MessageBox.Show(Program.linguaCorr.getMessaggioByName("error11"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The save prompt comes after the new file has parsed. Answering yes writes the
                // still-current parameters and commands to the old curfile, because curfile is
                // replaced only at the end.
                if (curfile != null)
                {
                    if (MessageBox.Show(Program.linguaCorr.getMessaggioByName("confirmation4"), Program.linguaCorr.getMessaggioByName("title2"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    { 
                        this.btnSave_Click(sender, e);
                    }
                }
                
                // Replaces the fields only after any save of the previous file, so that save
                // writes the old data.
                parameters = _parameters;
                commands = _commands;

                btnSave.Enabled = true;
                btnSaveAs.Enabled = true;
                pnlCommands.Enabled = true;

                // The list and the counter are built from commands, then loadParams selects the
                // matching combo items and address.
                compilaListaComandi();
                loadParams();

                curfile = openfile.FileName;
            }

        }

        /// <summary>
        /// Reads bits 3 to 7 of state as a step from 0 to 31. Step 0 gives 0, and step n gives
        /// 3(n-1)+10, so steps 1 to 31 give 10 to 100. Example: state 0x28 is 40, 40 &gt;&gt; 3 is
        /// 5, and 3*4+10 = 22.
        /// </summary>
        private static int convFromDimmerState(byte state)
        {
                byte currdim = (byte)((state >> 3) & 0x1F);
                if (currdim == 0) return 0;
                return (3 * (currdim - 1)) + 10;
        }

        /// <summary>
        /// Gives the enum member's name, or null if the value matches no member of ABDeviceType.
        /// </summary>
        private static String typeToNameLookup(ABDeviceType type)
        {
            return System.Enum.GetName(typeof(ABDeviceType), type);
        }

        /// <summary>
        /// Turns a stored command into three display strings for the list. The outputs come in the
        /// order command text, address, device type, and callers must pass their variables in that
        /// same order.
        /// </summary>
        private static void reverseParse(ABIRStoredCommand _cmd, out string cmdtype, out string dstAddress, out string dsttype)
        {
            // Stays at the "other" text unless one of the exact byte patterns below matches.
            String cmd_msgdata = Program.linguaCorr.getMessaggioByName("other");
            switch (_cmd.ABMessage.dstType)
            {
                case ABDeviceType.ANALOG_OUTPUT:
                    if (_cmd.ABMessage.msgType == ABMessageType.ON_OFF_ANALOG_CONTROL)
                    {
                        // Analog-output commands are told apart first by data length (3, 2 or 1
                        // bytes), then by the byte values. Each pattern selects one localized
                        // message key.
                        if (_cmd.ABMessage.ABMEssageData.Length == 3)
                        {
                            // Only this 3-byte pattern shows a level. Its middle byte is converted
                            // by convFromDimmerState and shown with a "%" sign.
                            if (_cmd.ABMessage.ABMEssageData[0] == 0x51 && _cmd.ABMessage.ABMEssageData[2] == 0x0)
                            {
                                cmd_msgdata = Program.linguaCorr.getMessaggioByName("set_level");
                                int intensity = convFromDimmerState(_cmd.ABMessage.ABMEssageData[1]);
                                String descript = intensity.ToString() + "%";
                                cmd_msgdata += " " + descript;
                            }
                        }
                        else if (_cmd.ABMessage.ABMEssageData.Length == 2)
                        {
                            // A 2-byte message whose first byte matches but whose second byte
                            // matches neither value keeps the "other" text.
                            if (_cmd.ABMessage.ABMEssageData[0] == 0x61)
                            {
                                if (_cmd.ABMessage.ABMEssageData[1] == 0xF8) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item7");
                                else if (_cmd.ABMessage.ABMEssageData[1] == 0x08) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item8");
                            }
                        }
                        else if (_cmd.ABMessage.ABMEssageData.Length == 1)
                        {
                            // A 1-byte message is matched against a fixed set of byte values. Any
                            // other value keeps the "other" text.
                            if (_cmd.ABMessage.ABMEssageData[0] == 0x81) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item9");
                            else if (_cmd.ABMessage.ABMEssageData[0] == 0xC1) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item10");
                            else if (_cmd.ABMessage.ABMEssageData[0] == 0x41) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item11");
                            else if (_cmd.ABMessage.ABMEssageData[0] == 0x42) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item12");
                            else if (_cmd.ABMessage.ABMEssageData[0] == 0xC2) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item13");
                            else if (_cmd.ABMessage.ABMEssageData[0] == 0x43) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item35");
                            else if (_cmd.ABMessage.ABMEssageData[0] == 0xC3) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item36");
                            else if (_cmd.ABMessage.ABMEssageData[0] == 0x44) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item33");
                            else if (_cmd.ABMessage.ABMEssageData[0] == 0xC4) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item34");
                        }
                    }
                    break;
                    
                case ABDeviceType.BINARY_OUTPUT:

                    // Binary outputs only match OPERATING_CONTROL_2 messages whose data is a
                    // single byte of value 1, 3 or 2.
                    if (_cmd.ABMessage.msgType == ABMessageType.OPERATING_CONTROL_2)
                    {
                        if (_cmd.ABMessage.ABMEssageData.Length == 1 && _cmd.ABMessage.ABMEssageData[0] == 1) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item14");
                        else if (_cmd.ABMessage.ABMEssageData.Length == 1 && _cmd.ABMessage.ABMEssageData[0] == 3) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item15");
                        else if (_cmd.ABMessage.ABMEssageData.Length == 1 && _cmd.ABMessage.ABMEssageData[0] == 2) cmd_msgdata = Program.linguaCorr.getMessaggioByName("item16");
                    }
                    break;
                default:
                    break;
            }

            cmdtype = cmd_msgdata;
            
            String subBranch = "";
            // Two uppercase hex digits, with the sub-branch appended in decimal when it is not
            // zero. Example: address 10 with sub-branch 2 gives "0A", then the item17 text, then
            // "2".
            dstAddress = _cmd.ABMessage.dstAddress.ToString("X2");
            if (_cmd.ABMessage.dstSubBranch != 0)
            {
                subBranch = " " + Program.linguaCorr.getMessaggioByName("item17") + " " + _cmd.ABMessage.dstSubBranch.ToString();
                dstAddress += subBranch;
            }
            
            dsttype = typeToNameLookup(_cmd.ABMessage.dstType);
        }

        private void compilaListaComandi()
        {
            compilaListaComandi(lstCommands, commands);
            updateCounter();
        }

        /// <summary>
        /// Riempie una lista con i comandi memorizzati (usata anche da frmCommands).
        /// </summary>
        internal static void compilaListaComandi(ListView lstCommands, List<ABIRStoredCommand> commands)
        {
            // Rebuilds the whole list from commands in list order, so rows follow insertion order
            // rather than slot order.
            lstCommands.Items.Clear();
            foreach (ABIRStoredCommand current in commands)
            {
                String _type, _address, _command; 
                reverseParse(current, out _command, out _address, out _type);

                ListViewItem lvi = new ListViewItem();
                // The slot index is kept in Tag. Edit and Delete unbox it with a (byte) cast,
                // which succeeds only if a boxed byte was stored here.
                lvi.Tag = current.slotIndex;
                lvi.Text = current.keyCode.ToString("X2");
                ListViewItem.ListViewSubItem lvis = new ListViewItem.ListViewSubItem();

                lvis.Text = _type;
                lvi.SubItems.Add(lvis);

                lvis = new ListViewItem.ListViewSubItem();
                lvis.Text = _address;
                lvi.SubItems.Add(lvis);

                lvis = new ListViewItem.ListViewSubItem();
                lvis.Text = _command;
                lvi.SubItems.Add(lvis);

                lvis = new ListViewItem.ListViewSubItem();
                // Every binding other than BINDING_NO_REPEAT is shown as "yes".
                if (current.binding == ABIRCommandBinding.BINDING_NO_REPEAT)
	            {
                    lvis.Text = Program.linguaCorr.getMessaggioByName("no");
	            }
                else
	            {
                    lvis.Text = Program.linguaCorr.getMessaggioByName("yes");
	            }
                lvi.SubItems.Add(lvis);
                lstCommands.Items.Add(lvi);
            }
        }

        private void updateCounter()
        {
            // commands is null before New or Load, so the label then shows 0. The 32 in the text
            // matches the limit that btnAdd_Click enforces.
            if (commands != null) lblStoredCommands.Text = commands.Count.ToString() + @"/32 " + Program.linguaCorr.getMessaggioByName("item18");
            else lblStoredCommands.Text = @"0/32 " + Program.linguaCorr.getMessaggioByName("item18");
        }

        /// <summary>
        /// Selects the combo items whose id equals the stored carrier and tolerance. If no item
        /// matches, that combo keeps its previous selection.
        /// </summary>
        private void loadParams()
        {
            foreach (ByteComboItem item in cboCarrier.Items)
            {
                if (item.id == parameters.carrier)
                {
                    cboCarrier.SelectedItem = item;
                    break;
                }
            }

            foreach (ByteComboItem item in cboTolerance.Items)
            {
                if (item.id == (byte)parameters.tolerance)
                {
                    cboTolerance.SelectedItem = item;
                    break;
                }
            }

            // Index 0 is the "yes" (true) item and index 1 the "no" item, following the order
            // riempiCombo adds them.
            if (parameters.toggle)
            {
                cboToggle.SelectedIndex = 0;
            }
            else
            {
                cboToggle.SelectedIndex = 1;
            }

            numAddress.Value = parameters.remoteaddress;
        }

        /// <summary>
        /// localize runs first, and the column headers are then set from message keys so those keys
        /// decide the header text. The combos are filled once here, before any New or Load can
        /// select from them.
        /// </summary>
        private void frmOfflineManagement_Load(object sender, EventArgs e)
        {
            TranslationManager.localize(this);
            lstCommands.Columns[0].Text = Program.linguaCorr.getMessaggioByName("item23");
            lstCommands.Columns[1].Text = Program.linguaCorr.getMessaggioByName("item24");
            lstCommands.Columns[2].Text = Program.linguaCorr.getMessaggioByName("item25");
            lstCommands.Columns[3].Text = Program.linguaCorr.getMessaggioByName("item26");
            lstCommands.Columns[4].Text = Program.linguaCorr.getMessaggioByName("item27");

            // riempiCombo adds items without clearing, so a second call on the same combos would
            // list every entry twice.
            riempiCombo(cboCarrier, cboToggle, cboTolerance);

            updateCounter();
        }

        /// <summary>
        /// Portanti, toggle e tolleranze tra cui scegliere (usata anche da frmParameters).
        /// </summary>
        internal static void riempiCombo(ComboBox cboCarrier, ComboBox cboToggle, ComboBox cboTolerance)
        {
            // Each item's id is the value loadParams matches and btnSave_Click stores: 36, 38 or
            // 40 for carrier and 1, 2 or 3 for tolerance.
            cboCarrier.Items.Add(new ByteComboItem("36.0kHz", 36));
            cboCarrier.Items.Add(new ByteComboItem("38.0kHz", 38));
            cboCarrier.Items.Add(new ByteComboItem("40.0kHz", 40));

            cboToggle.Items.Add(new BoolComboItem(Program.linguaCorr.getMessaggioByName("yes"), true));
            cboToggle.Items.Add(new BoolComboItem(Program.linguaCorr.getMessaggioByName("no"), false));

            cboTolerance.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("minimum"), 1));
            cboTolerance.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("medium"), 2));
            cboTolerance.Items.Add(new ByteComboItem(Program.linguaCorr.getMessaggioByName("maximum"), 3));
        }

        /// <summary>
        /// Needs an item selected in both the carrier and tolerance combos, because each
        /// SelectedItem is cast and read without a null check.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // With no path, Save As asks for one, sets curfile and calls this method again. If the
            // dialog is cancelled, nothing is written.
            if (curfile == null)
            {
                btnSaveAs_Click(sender, e);
                return;
            }

            // The remote address, carrier, toggle and tolerance come from the controls. The other
            // fields are copied from the current parameters, which are then replaced by this new
            // object.
            devParameters newparams = new devParameters();
            newparams.address = this.parameters.address;
            newparams.branch = this.parameters.branch;
            newparams.carrier = ((ByteComboItem)cboCarrier.SelectedItem).id;
            newparams.line = this.parameters.line;
            newparams.remoteaddress = (byte)this.numAddress.Value;
            newparams.subbranch = this.parameters.subbranch;
            newparams.toggle = cboToggle.SelectedIndex == 0;
            newparams.tolerance = (ABIRTolerance)((ByteComboItem)cboTolerance.SelectedItem).id;
            this.parameters = newparams;

            // The configuration is serialized with confToString and then written to curfile in one
            // step.
            savefileManager.saveFile(curfile, savefileManager.confToString(newparams, commands));

            MessageBox.Show(Program.linguaCorr.getMessaggioByName("information1"), Program.linguaCorr.getMessaggioByName("title3"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            
        }

        /// <summary>
        /// Sets curfile before saving, so btnSave_Click takes its write path rather than coming
        /// back here.
        /// </summary>
        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            SaveFileDialog savefile = new SaveFileDialog();
            savefile.Filter = Program.linguaCorr.getMessaggioByName("item19") + " (*.sir)|*.sir";

            if (savefile.ShowDialog() == DialogResult.OK)
            {
                curfile = savefile.FileName;
                btnSave_Click(sender, e);
            }

        }

        /// <summary>
        /// Offers to save the open file, then resets everything to an empty configuration that has
        /// not been saved.
        /// </summary>
        private void btnNew_Click(object sender, EventArgs e)
        {
            if (curfile != null)
            {
                if (MessageBox.Show(Program.linguaCorr.getMessaggioByName("confirmation4"), Program.linguaCorr.getMessaggioByName("title2"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    this.btnSave_Click(sender, e);
                }
            }
            // Clearing curfile makes the next Save ask for a path.
            curfile = null;
            commands = new List<ABIRStoredCommand>();
            parameters = new devParameters();

            // Defaults: toggle yes, first carrier (36), tolerance index 1 (id 2), and remote
            // address 0x1C (28), which is within the control's maximum of 31.
            cboToggle.SelectedIndex = 0;
            cboCarrier.SelectedIndex = 0;
            cboTolerance.SelectedIndex = 1;
            numAddress.Value = 0x1C;

            lstCommands.Items.Clear();
            updateCounter();

            btnSave.Enabled = true;
            btnSaveAs.Enabled = true;
            pnlCommands.Enabled = true;
        }

        /// <summary>
        /// Returns the lowest slot from 0 to 31 that no command uses, for example 2 when slots 0, 1
        /// and 3 are taken. Returns 255 when all 32 slots are taken.
        /// </summary>
        private byte firstFreeSlot()
        {
            for (int i = 0; i < 32; i++)
            {
                if (commands.Where(x => x.slotIndex == i).ToList().Count == 0)
                {
                    return (byte)i;
                }
            }
            return 255;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Adding is refused once 32 commands are stored, the same count that fills all slots 0
            // to 31.
            if (commands.Count != 32)
            {
                // The new command gets the first free slot. It is added only if the dialog returns
                // OK, and the dialog is disposed either way.
                frmCommandDetails f = new frmCommandDetails(null, parameters, firstFreeSlot(), true);
                if (f.ShowDialog() == DialogResult.OK)
                {
                    commands.Add(f._cmd);
                    compilaListaComandi();
                }
                f.Dispose();
            }
            else
            {
                MessageBox.Show(Program.linguaCorr.getMessaggioByName("error10"), Program.linguaCorr.getMessaggioByName("title1"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
        }

        /// <summary>
        /// Acts on the single selected row. It finds the command by the slot index in the row's Tag
        /// and removes it after confirmation.
        /// </summary>
        private void btnDel_Click(object sender, EventArgs e)
        {
            if (lstCommands.SelectedItems.Count > 0)
            {
                if (MessageBox.Show(Program.linguaCorr.getMessaggioByName("confirmation1"), Program.linguaCorr.getMessaggioByName("title2"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    commands.Remove(commands.Where(x => x.slotIndex == (byte)lstCommands.SelectedItems[0].Tag).First());
                    compilaListaComandi();
                }
            }
        }

        /// <summary>
        /// Offers to save only when a file path exists, then closes the form whatever the answer.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            if (curfile != null)
            {
                if (MessageBox.Show(Program.linguaCorr.getMessaggioByName("confirmation4"), Program.linguaCorr.getMessaggioByName("title2"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    this.btnSave_Click(sender, e);
                }
            }

            this.Close();
        }

        /// <summary>
        /// Looks up the selected row's command by slot index and opens it in the details dialog
        /// with that same slot.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (lstCommands.SelectedItems.Count > 0)
            {
                frmCommandDetails f = new frmCommandDetails(commands.Where(x => x.slotIndex == (byte)lstCommands.SelectedItems[0].Tag).First(), parameters, commands.Where(x => x.slotIndex == (byte)lstCommands.SelectedItems[0].Tag).First().slotIndex, true);
                if (f.ShowDialog() == DialogResult.OK)
                {
                    // On OK the old command is removed and the edited one is added at the end, so
                    // the rebuilt list shows it last.
                    commands.Remove(commands.Where(x => x.slotIndex == (byte)lstCommands.SelectedItems[0].Tag).First());
                    commands.Add(f._cmd);
                    compilaListaComandi();
                }
                f.Dispose();
            }
        }
    }
}
