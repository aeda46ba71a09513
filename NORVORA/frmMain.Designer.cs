namespace NORVORA
{
    partial class frmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.btnSearch = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.lstDevices = new System.Windows.Forms.ListView();
            this.clmAdd = new System.Windows.Forms.ColumnHeader();
            this.clmCode = new System.Windows.Forms.ColumnHeader();
            this.clmCarrier = new System.Windows.Forms.ColumnHeader();
            this.clmToggle = new System.Windows.Forms.ColumnHeader();
            this.clmTolerance = new System.Windows.Forms.ColumnHeader();
            this.lblSearch = new System.Windows.Forms.Label();
            this.cboSubBranch = new System.Windows.Forms.ComboBox();
            this.tmrEnable = new System.Windows.Forms.Timer(this.components);
            this.lblSeparator = new System.Windows.Forms.Label();
            this.btnParams = new System.Windows.Forms.Button();
            this.btnCmds = new System.Windows.Forms.Button();
            this.lblInstructions = new System.Windows.Forms.Label();
            this.picIR = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picIR)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSearch
            // 
            this.btnSearch.Image = ((System.Drawing.Image)(resources.GetObject("btnSearch.Image")));
            this.btnSearch.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSearch.Location = new System.Drawing.Point(412, 11);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(129, 61);
            this.btnSearch.TabIndex = 0;
            this.btnSearch.Text = "Search";
            this.btnSearch.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // btnExit
            // 
            this.btnExit.Image = ((System.Drawing.Image)(resources.GetObject("btnExit.Image")));
            this.btnExit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnExit.Location = new System.Drawing.Point(413, 294);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(128, 61);
            this.btnExit.TabIndex = 1;
            this.btnExit.Text = "Close";
            this.btnExit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // lstDevices
            // 
            this.lstDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clmAdd,
            this.clmCode,
            this.clmCarrier,
            this.clmToggle,
            this.clmTolerance});
            this.lstDevices.FullRowSelect = true;
            this.lstDevices.GridLines = true;
            this.lstDevices.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstDevices.HideSelection = false;
            this.lstDevices.Location = new System.Drawing.Point(12, 88);
            this.lstDevices.MultiSelect = false;
            this.lstDevices.Name = "lstDevices";
            this.lstDevices.Size = new System.Drawing.Size(395, 267);
            this.lstDevices.TabIndex = 2;
            this.lstDevices.UseCompatibleStateImageBehavior = false;
            this.lstDevices.View = System.Windows.Forms.View.Details;
            this.lstDevices.DoubleClick += new System.EventHandler(this.btnCmds_Click);
            // 
            // clmAdd
            // 
            this.clmAdd.Text = "Address";
            this.clmAdd.Width = 72;
            // 
            // clmCode
            // 
            this.clmCode.Text = "Remote Code";
            this.clmCode.Width = 91;
            // 
            // clmCarrier
            // 
            this.clmCarrier.Text = "Carrier Freq.";
            this.clmCarrier.Width = 80;
            // 
            // clmToggle
            // 
            this.clmToggle.Text = "Toggle bit";
            this.clmToggle.Width = 67;
            // 
            // clmTolerance
            // 
            this.clmTolerance.Text = "Tolerance";
            this.clmTolerance.Width = 77;
            // 
            // lblSearch
            // 
            this.lblSearch.AutoSize = true;
            this.lblSearch.Location = new System.Drawing.Point(124, 31);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(109, 13);
            this.lblSearch.TabIndex = 3;
            this.lblSearch.Text = "Search on subbranch";
            // 
            // cboSubBranch
            // 
            this.cboSubBranch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSubBranch.FormattingEnabled = true;
            this.cboSubBranch.Location = new System.Drawing.Point(239, 27);
            this.cboSubBranch.Name = "cboSubBranch";
            this.cboSubBranch.Size = new System.Drawing.Size(98, 21);
            this.cboSubBranch.TabIndex = 4;
            // 
            // tmrEnable
            // 
            this.tmrEnable.Interval = 20000;
            this.tmrEnable.Tick += new System.EventHandler(this.tmrEnable_Tick);
            // 
            // lblSeparator
            // 
            this.lblSeparator.BackColor = System.Drawing.Color.DarkRed;
            this.lblSeparator.ForeColor = System.Drawing.Color.DarkRed;
            this.lblSeparator.Location = new System.Drawing.Point(12, 79);
            this.lblSeparator.Name = "lblSeparator";
            this.lblSeparator.Size = new System.Drawing.Size(530, 1);
            this.lblSeparator.TabIndex = 6;
            // 
            // btnParams
            // 
            this.btnParams.Image = ((System.Drawing.Image)(resources.GetObject("btnParams.Image")));
            this.btnParams.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnParams.Location = new System.Drawing.Point(412, 88);
            this.btnParams.Name = "btnParams";
            this.btnParams.Size = new System.Drawing.Size(129, 61);
            this.btnParams.TabIndex = 7;
            this.btnParams.Text = "Parameters...";
            this.btnParams.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnParams.UseVisualStyleBackColor = true;
            this.btnParams.Click += new System.EventHandler(this.btnParams_Click);
            // 
            // btnCmds
            // 
            this.btnCmds.Image = ((System.Drawing.Image)(resources.GetObject("btnCmds.Image")));
            this.btnCmds.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCmds.Location = new System.Drawing.Point(412, 155);
            this.btnCmds.Name = "btnCmds";
            this.btnCmds.Size = new System.Drawing.Size(129, 61);
            this.btnCmds.TabIndex = 8;
            this.btnCmds.Text = "Commands...";
            this.btnCmds.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnCmds.UseVisualStyleBackColor = true;
            this.btnCmds.Click += new System.EventHandler(this.btnCmds_Click);
            // 
            // lblInstructions
            // 
            this.lblInstructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInstructions.Location = new System.Drawing.Point(63, 57);
            this.lblInstructions.Name = "lblInstructions";
            this.lblInstructions.Size = new System.Drawing.Size(344, 22);
            this.lblInstructions.TabIndex = 9;
            this.lblInstructions.Text = "Click \"Search\" to find IR Receivers connected to the bus";
            this.lblInstructions.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblInstructions.Visible = false;
            // 
            // picIR
            // 
            this.picIR.Image = ((System.Drawing.Image)(resources.GetObject("picIR.Image")));
            this.picIR.Location = new System.Drawing.Point(15, 11);
            this.picIR.Name = "picIR";
            this.picIR.Size = new System.Drawing.Size(42, 61);
            this.picIR.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picIR.TabIndex = 10;
            this.picIR.TabStop = false;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.DarkRed;
            this.label1.ForeColor = System.Drawing.Color.DarkRed;
            this.label1.Location = new System.Drawing.Point(10, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(530, 1);
            this.label1.TabIndex = 11;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(551, 367);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.picIR);
            this.Controls.Add(this.lblInstructions);
            this.Controls.Add(this.btnCmds);
            this.Controls.Add(this.btnParams);
            this.Controls.Add(this.lblSeparator);
            this.Controls.Add(this.cboSubBranch);
            this.Controls.Add(this.lblSearch);
            this.Controls.Add(this.lstDevices);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnSearch);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VALRITO-IR";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picIR)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.ListView lstDevices;
        private System.Windows.Forms.ColumnHeader clmAdd;
        private System.Windows.Forms.ColumnHeader clmCode;
        private System.Windows.Forms.ColumnHeader clmCarrier;
        private System.Windows.Forms.ColumnHeader clmToggle;
        private System.Windows.Forms.ColumnHeader clmTolerance;
        private System.Windows.Forms.Label lblSearch;
        private System.Windows.Forms.ComboBox cboSubBranch;
        private System.Windows.Forms.Timer tmrEnable;
        private System.Windows.Forms.Label lblSeparator;
        private System.Windows.Forms.Button btnParams;
        private System.Windows.Forms.Button btnCmds;
        private System.Windows.Forms.Label lblInstructions;
        private System.Windows.Forms.PictureBox picIR;
        private System.Windows.Forms.Label label1;
    }
}
