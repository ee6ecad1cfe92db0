namespace DeviceUpdater
{
    partial class Main
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.pnlHead = new System.Windows.Forms.Panel();
            this.pbTitle = new System.Windows.Forms.PictureBox();
            this.pbLogo = new System.Windows.Forms.PictureBox();
            this.gbDeviceInformation = new System.Windows.Forms.GroupBox();
            this.tlpDeviceInformation = new System.Windows.Forms.TableLayoutPanel();
            this.txtDevicePcbRev = new System.Windows.Forms.Label();
            this.lblDevicePcbRev = new System.Windows.Forms.Label();
            this.txtDeviceProdId = new System.Windows.Forms.Label();
            this.lblDeviceProdId = new System.Windows.Forms.Label();
            this.txtDeviceSerialNo = new System.Windows.Forms.Label();
            this.lblDeviceSerialNo = new System.Windows.Forms.Label();
            this.txtDeviceApiCompileDate = new System.Windows.Forms.Label();
            this.txtDeviceApiVersion = new System.Windows.Forms.Label();
            this.txtDeviceApi = new System.Windows.Forms.Label();
            this.txtDeviceFwCompileDate = new System.Windows.Forms.Label();
            this.txtDeviceFwVersion = new System.Windows.Forms.Label();
            this.txtDevicePid = new System.Windows.Forms.Label();
            this.txtDeviceVid = new System.Windows.Forms.Label();
            this.lblDeviceType = new System.Windows.Forms.Label();
            this.lblApiCompileDate = new System.Windows.Forms.Label();
            this.lblDeviceApiVersion = new System.Windows.Forms.Label();
            this.lblDeviceFwCompileDate = new System.Windows.Forms.Label();
            this.lblDeviceApi = new System.Windows.Forms.Label();
            this.lblDeviceFwVersion = new System.Windows.Forms.Label();
            this.lblDevicePid = new System.Windows.Forms.Label();
            this.lblDeviceVid = new System.Windows.Forms.Label();
            this.txtDeviceType = new System.Windows.Forms.Label();
            this.gbDeviceActions = new System.Windows.Forms.GroupBox();
            this.tcDeviceActions = new System.Windows.Forms.TabControl();
            this.tpDeviceActionsCommon = new System.Windows.Forms.TabPage();
            this.tlpDeviceActions = new System.Windows.Forms.TableLayoutPanel();
            this.btnDeviceCompareConfig = new System.Windows.Forms.Button();
            this.btnDeviceSetBootloader = new System.Windows.Forms.Button();
            this.btnDeviceGetConfig = new System.Windows.Forms.Button();
            this.btnDeviceSetConfig = new System.Windows.Forms.Button();
            this.btnDeviceSetFw = new System.Windows.Forms.Button();
            this.tpDisplay = new System.Windows.Forms.TabPage();
            this.tlpDeviceActionsDisplay = new System.Windows.Forms.TableLayoutPanel();
            this.lblDisplayImagePage = new System.Windows.Forms.Label();
            this.btnSetDisplayFont = new System.Windows.Forms.Button();
            this.btnShowDisplayImage = new System.Windows.Forms.Button();
            this.btnStoreDisplayImage = new System.Windows.Forms.Button();
            this.btnDeleteDisplayImage = new System.Windows.Forms.Button();
            this.nudDisplayImage = new System.Windows.Forms.NumericUpDown();
            this.tpDeviceClock = new System.Windows.Forms.TabPage();
            this.tlpDeviceActionClock = new System.Windows.Forms.TableLayoutPanel();
            this.btnDeviceGetClock = new System.Windows.Forms.Button();
            this.btnDeviceSetClock = new System.Windows.Forms.Button();
            this.cbDeviceClockSystem = new System.Windows.Forms.CheckBox();
            this.dtpDeviceClock = new System.Windows.Forms.DateTimePicker();
            this.tpRfidReader = new System.Windows.Forms.TabPage();
            this.tlpDeviceActionRfid = new System.Windows.Forms.TableLayoutPanel();
            this.btnRfidResetConfig = new System.Windows.Forms.Button();
            this.btnRfidSetConfig = new System.Windows.Forms.Button();
            this.tpScr = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btnScrGotoPcsc = new System.Windows.Forms.Button();
            this.btnScrGoToMaintenance = new System.Windows.Forms.Button();
            this.msMain = new System.Windows.Forms.MenuStrip();
            this.tsmiConnection = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiExecDup = new System.Windows.Forms.ToolStripMenuItem();
            this.ssStatus = new System.Windows.Forms.StatusStrip();
            this.tsslStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslSpace = new System.Windows.Forms.ToolStripStatusLabel();
            this.tspbProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tlpMain.SuspendLayout();
            this.pnlHead.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
            this.gbDeviceInformation.SuspendLayout();
            this.tlpDeviceInformation.SuspendLayout();
            this.gbDeviceActions.SuspendLayout();
            this.tcDeviceActions.SuspendLayout();
            this.tpDeviceActionsCommon.SuspendLayout();
            this.tlpDeviceActions.SuspendLayout();
            this.tpDisplay.SuspendLayout();
            this.tlpDeviceActionsDisplay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDisplayImage)).BeginInit();
            this.tpDeviceClock.SuspendLayout();
            this.tlpDeviceActionClock.SuspendLayout();
            this.tpRfidReader.SuspendLayout();
            this.tlpDeviceActionRfid.SuspendLayout();
            this.tpScr.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.msMain.SuspendLayout();
            this.ssStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            this.tlpMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpMain.BackColor = System.Drawing.Color.Transparent;
            this.tlpMain.ColumnCount = 2;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 300F));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Controls.Add(this.pnlHead, 0, 0);
            this.tlpMain.Controls.Add(this.gbDeviceInformation, 0, 2);
            this.tlpMain.Controls.Add(this.gbDeviceActions, 1, 2);
            this.tlpMain.Controls.Add(this.msMain, 0, 1);
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 3;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 55F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Size = new System.Drawing.Size(544, 351);
            this.tlpMain.TabIndex = 0;
            // 
            // pnlHead
            // 
            this.pnlHead.BackColor = System.Drawing.SystemColors.Window;
            this.pnlHead.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tlpMain.SetColumnSpan(this.pnlHead, 2);
            this.pnlHead.Controls.Add(this.pbTitle);
            this.pnlHead.Controls.Add(this.pbLogo);
            this.pnlHead.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHead.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            this.pnlHead.Location = new System.Drawing.Point(0, 0);
            this.pnlHead.Margin = new System.Windows.Forms.Padding(0);
            this.pnlHead.Name = "pnlHead";
            this.pnlHead.Size = new System.Drawing.Size(544, 55);
            this.pnlHead.TabIndex = 19;
            // 
            // pbTitle
            // 
            this.pbTitle.Image = global::DeviceUpdater.Properties.Resources.DeviceUpdater;
            this.pbTitle.Location = new System.Drawing.Point(2, 3);
            this.pbTitle.Name = "pbTitle";
            this.pbTitle.Size = new System.Drawing.Size(250, 48);
            this.pbTitle.TabIndex = 4;
            this.pbTitle.TabStop = false;
            this.pbTitle.DoubleClick += new System.EventHandler(this.pictureBox2_DoubleClick);
            // 
            // pbLogo
            // 
            this.pbLogo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbLogo.Image = global::DeviceUpdater.Properties.Resources.calrefen;
            this.pbLogo.Location = new System.Drawing.Point(330, -1);
            this.pbLogo.Name = "pbLogo";
            this.pbLogo.Size = new System.Drawing.Size(209, 49);
            this.pbLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbLogo.TabIndex = 3;
            this.pbLogo.TabStop = false;
            this.pbLogo.DoubleClick += new System.EventHandler(this.pictureBox1_DoubleClick);
            // 
            // gbDeviceInformation
            // 
            this.gbDeviceInformation.BackColor = System.Drawing.Color.Transparent;
            this.gbDeviceInformation.Controls.Add(this.tlpDeviceInformation);
            this.gbDeviceInformation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbDeviceInformation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.gbDeviceInformation.ForeColor = System.Drawing.Color.Black;
            this.gbDeviceInformation.Location = new System.Drawing.Point(3, 86);
            this.gbDeviceInformation.Name = "gbDeviceInformation";
            this.gbDeviceInformation.Size = new System.Drawing.Size(294, 262);
            this.gbDeviceInformation.TabIndex = 21;
            this.gbDeviceInformation.TabStop = false;
            this.gbDeviceInformation.Text = "Device Information";
            // 
            // tlpDeviceInformation
            // 
            this.tlpDeviceInformation.ColumnCount = 2;
            this.tlpDeviceInformation.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 125F));
            this.tlpDeviceInformation.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDeviceInformation.Controls.Add(this.txtDevicePcbRev, 1, 8);
            this.tlpDeviceInformation.Controls.Add(this.lblDevicePcbRev, 0, 8);
            this.tlpDeviceInformation.Controls.Add(this.txtDeviceProdId, 1, 7);
            this.tlpDeviceInformation.Controls.Add(this.lblDeviceProdId, 0, 7);
            this.tlpDeviceInformation.Controls.Add(this.txtDeviceSerialNo, 1, 6);
            this.tlpDeviceInformation.Controls.Add(this.lblDeviceSerialNo, 0, 6);
            this.tlpDeviceInformation.Controls.Add(this.txtDeviceApiCompileDate, 1, 11);
            this.tlpDeviceInformation.Controls.Add(this.txtDeviceApiVersion, 1, 10);
            this.tlpDeviceInformation.Controls.Add(this.txtDeviceApi, 1, 9);
            this.tlpDeviceInformation.Controls.Add(this.txtDeviceFwCompileDate, 1, 5);
            this.tlpDeviceInformation.Controls.Add(this.txtDeviceFwVersion, 1, 4);
            this.tlpDeviceInformation.Controls.Add(this.txtDevicePid, 1, 3);
            this.tlpDeviceInformation.Controls.Add(this.txtDeviceVid, 1, 2);
            this.tlpDeviceInformation.Controls.Add(this.lblDeviceType, 0, 1);
            this.tlpDeviceInformation.Controls.Add(this.lblApiCompileDate, 0, 11);
            this.tlpDeviceInformation.Controls.Add(this.lblDeviceApiVersion, 0, 10);
            this.tlpDeviceInformation.Controls.Add(this.lblDeviceFwCompileDate, 0, 5);
            this.tlpDeviceInformation.Controls.Add(this.lblDeviceApi, 0, 9);
            this.tlpDeviceInformation.Controls.Add(this.lblDeviceFwVersion, 0, 4);
            this.tlpDeviceInformation.Controls.Add(this.lblDevicePid, 0, 3);
            this.tlpDeviceInformation.Controls.Add(this.lblDeviceVid, 0, 2);
            this.tlpDeviceInformation.Controls.Add(this.txtDeviceType, 1, 1);
            this.tlpDeviceInformation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpDeviceInformation.Location = new System.Drawing.Point(3, 19);
            this.tlpDeviceInformation.Name = "tlpDeviceInformation";
            this.tlpDeviceInformation.RowCount = 13;
            this.tlpDeviceInformation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tlpDeviceInformation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDeviceInformation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDeviceInformation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDeviceInformation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDeviceInformation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDeviceInformation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDeviceInformation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDeviceInformation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDeviceInformation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDeviceInformation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDeviceInformation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDeviceInformation.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDeviceInformation.Size = new System.Drawing.Size(288, 240);
            this.tlpDeviceInformation.TabIndex = 20;
            // 
            // txtDevicePcbRev
            // 
            this.txtDevicePcbRev.BackColor = System.Drawing.Color.Transparent;
            this.txtDevicePcbRev.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDevicePcbRev.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDevicePcbRev.Location = new System.Drawing.Point(125, 150);
            this.txtDevicePcbRev.Margin = new System.Windows.Forms.Padding(0);
            this.txtDevicePcbRev.Name = "txtDevicePcbRev";
            this.txtDevicePcbRev.Size = new System.Drawing.Size(163, 20);
            this.txtDevicePcbRev.TabIndex = 22;
            // 
            // lblDevicePcbRev
            // 
            this.lblDevicePcbRev.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDevicePcbRev.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDevicePcbRev.Location = new System.Drawing.Point(3, 150);
            this.lblDevicePcbRev.Name = "lblDevicePcbRev";
            this.lblDevicePcbRev.Size = new System.Drawing.Size(119, 20);
            this.lblDevicePcbRev.TabIndex = 21;
            this.lblDevicePcbRev.Text = "PCB Rev.";
            // 
            // txtDeviceProdId
            // 
            this.txtDeviceProdId.BackColor = System.Drawing.Color.Transparent;
            this.txtDeviceProdId.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDeviceProdId.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDeviceProdId.Location = new System.Drawing.Point(125, 130);
            this.txtDeviceProdId.Margin = new System.Windows.Forms.Padding(0);
            this.txtDeviceProdId.Name = "txtDeviceProdId";
            this.txtDeviceProdId.Size = new System.Drawing.Size(163, 20);
            this.txtDeviceProdId.TabIndex = 20;
            // 
            // lblDeviceProdId
            // 
            this.lblDeviceProdId.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDeviceProdId.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceProdId.Location = new System.Drawing.Point(3, 130);
            this.lblDeviceProdId.Name = "lblDeviceProdId";
            this.lblDeviceProdId.Size = new System.Drawing.Size(119, 20);
            this.lblDeviceProdId.TabIndex = 19;
            this.lblDeviceProdId.Text = "Prod Id.";
            // 
            // txtDeviceSerialNo
            // 
            this.txtDeviceSerialNo.BackColor = System.Drawing.Color.Transparent;
            this.txtDeviceSerialNo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDeviceSerialNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDeviceSerialNo.Location = new System.Drawing.Point(125, 110);
            this.txtDeviceSerialNo.Margin = new System.Windows.Forms.Padding(0);
            this.txtDeviceSerialNo.Name = "txtDeviceSerialNo";
            this.txtDeviceSerialNo.Size = new System.Drawing.Size(163, 20);
            this.txtDeviceSerialNo.TabIndex = 18;
            // 
            // lblDeviceSerialNo
            // 
            this.lblDeviceSerialNo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDeviceSerialNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceSerialNo.Location = new System.Drawing.Point(3, 110);
            this.lblDeviceSerialNo.Name = "lblDeviceSerialNo";
            this.lblDeviceSerialNo.Size = new System.Drawing.Size(119, 20);
            this.lblDeviceSerialNo.TabIndex = 17;
            this.lblDeviceSerialNo.Text = "Serial No.";
            // 
            // txtDeviceApiCompileDate
            // 
            this.txtDeviceApiCompileDate.BackColor = System.Drawing.Color.Transparent;
            this.txtDeviceApiCompileDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDeviceApiCompileDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDeviceApiCompileDate.Location = new System.Drawing.Point(125, 210);
            this.txtDeviceApiCompileDate.Margin = new System.Windows.Forms.Padding(0);
            this.txtDeviceApiCompileDate.Name = "txtDeviceApiCompileDate";
            this.txtDeviceApiCompileDate.Size = new System.Drawing.Size(163, 20);
            this.txtDeviceApiCompileDate.TabIndex = 16;
            this.txtDeviceApiCompileDate.Visible = false;
            // 
            // txtDeviceApiVersion
            // 
            this.txtDeviceApiVersion.BackColor = System.Drawing.Color.Transparent;
            this.txtDeviceApiVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDeviceApiVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDeviceApiVersion.Location = new System.Drawing.Point(125, 190);
            this.txtDeviceApiVersion.Margin = new System.Windows.Forms.Padding(0);
            this.txtDeviceApiVersion.Name = "txtDeviceApiVersion";
            this.txtDeviceApiVersion.Size = new System.Drawing.Size(163, 20);
            this.txtDeviceApiVersion.TabIndex = 15;
            this.txtDeviceApiVersion.Visible = false;
            // 
            // txtDeviceApi
            // 
            this.txtDeviceApi.BackColor = System.Drawing.Color.Transparent;
            this.txtDeviceApi.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDeviceApi.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDeviceApi.Location = new System.Drawing.Point(125, 170);
            this.txtDeviceApi.Margin = new System.Windows.Forms.Padding(0);
            this.txtDeviceApi.Name = "txtDeviceApi";
            this.txtDeviceApi.Size = new System.Drawing.Size(163, 20);
            this.txtDeviceApi.TabIndex = 14;
            this.txtDeviceApi.Visible = false;
            // 
            // txtDeviceFwCompileDate
            // 
            this.txtDeviceFwCompileDate.BackColor = System.Drawing.Color.Transparent;
            this.txtDeviceFwCompileDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDeviceFwCompileDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDeviceFwCompileDate.Location = new System.Drawing.Point(125, 90);
            this.txtDeviceFwCompileDate.Margin = new System.Windows.Forms.Padding(0);
            this.txtDeviceFwCompileDate.Name = "txtDeviceFwCompileDate";
            this.txtDeviceFwCompileDate.Size = new System.Drawing.Size(163, 20);
            this.txtDeviceFwCompileDate.TabIndex = 13;
            // 
            // txtDeviceFwVersion
            // 
            this.txtDeviceFwVersion.BackColor = System.Drawing.Color.Transparent;
            this.txtDeviceFwVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDeviceFwVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDeviceFwVersion.Location = new System.Drawing.Point(125, 70);
            this.txtDeviceFwVersion.Margin = new System.Windows.Forms.Padding(0);
            this.txtDeviceFwVersion.Name = "txtDeviceFwVersion";
            this.txtDeviceFwVersion.Size = new System.Drawing.Size(163, 20);
            this.txtDeviceFwVersion.TabIndex = 12;
            // 
            // txtDevicePid
            // 
            this.txtDevicePid.BackColor = System.Drawing.Color.Transparent;
            this.txtDevicePid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDevicePid.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDevicePid.Location = new System.Drawing.Point(125, 50);
            this.txtDevicePid.Margin = new System.Windows.Forms.Padding(0);
            this.txtDevicePid.Name = "txtDevicePid";
            this.txtDevicePid.Size = new System.Drawing.Size(163, 20);
            this.txtDevicePid.TabIndex = 11;
            // 
            // txtDeviceVid
            // 
            this.txtDeviceVid.BackColor = System.Drawing.Color.Transparent;
            this.txtDeviceVid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDeviceVid.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDeviceVid.Location = new System.Drawing.Point(125, 30);
            this.txtDeviceVid.Margin = new System.Windows.Forms.Padding(0);
            this.txtDeviceVid.Name = "txtDeviceVid";
            this.txtDeviceVid.Size = new System.Drawing.Size(163, 20);
            this.txtDeviceVid.TabIndex = 10;
            // 
            // lblDeviceType
            // 
            this.lblDeviceType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDeviceType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceType.Location = new System.Drawing.Point(3, 10);
            this.lblDeviceType.Name = "lblDeviceType";
            this.lblDeviceType.Size = new System.Drawing.Size(119, 20);
            this.lblDeviceType.TabIndex = 7;
            this.lblDeviceType.Text = "Device Type";
            // 
            // lblApiCompileDate
            // 
            this.lblApiCompileDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblApiCompileDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblApiCompileDate.Location = new System.Drawing.Point(3, 210);
            this.lblApiCompileDate.Name = "lblApiCompileDate";
            this.lblApiCompileDate.Size = new System.Drawing.Size(119, 20);
            this.lblApiCompileDate.TabIndex = 5;
            this.lblApiCompileDate.Text = "API Compile Date";
            this.lblApiCompileDate.Visible = false;
            // 
            // lblDeviceApiVersion
            // 
            this.lblDeviceApiVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDeviceApiVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceApiVersion.Location = new System.Drawing.Point(3, 190);
            this.lblDeviceApiVersion.Name = "lblDeviceApiVersion";
            this.lblDeviceApiVersion.Size = new System.Drawing.Size(119, 20);
            this.lblDeviceApiVersion.TabIndex = 4;
            this.lblDeviceApiVersion.Text = "API Version";
            this.lblDeviceApiVersion.Visible = false;
            // 
            // lblDeviceFwCompileDate
            // 
            this.lblDeviceFwCompileDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDeviceFwCompileDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceFwCompileDate.Location = new System.Drawing.Point(3, 90);
            this.lblDeviceFwCompileDate.Name = "lblDeviceFwCompileDate";
            this.lblDeviceFwCompileDate.Size = new System.Drawing.Size(119, 20);
            this.lblDeviceFwCompileDate.TabIndex = 3;
            this.lblDeviceFwCompileDate.Text = "Firmware Compile Date";
            // 
            // lblDeviceApi
            // 
            this.lblDeviceApi.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDeviceApi.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceApi.Location = new System.Drawing.Point(3, 170);
            this.lblDeviceApi.Name = "lblDeviceApi";
            this.lblDeviceApi.Size = new System.Drawing.Size(119, 20);
            this.lblDeviceApi.TabIndex = 2;
            this.lblDeviceApi.Text = "API";
            this.lblDeviceApi.Visible = false;
            // 
            // lblDeviceFwVersion
            // 
            this.lblDeviceFwVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDeviceFwVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceFwVersion.Location = new System.Drawing.Point(3, 70);
            this.lblDeviceFwVersion.Name = "lblDeviceFwVersion";
            this.lblDeviceFwVersion.Size = new System.Drawing.Size(119, 20);
            this.lblDeviceFwVersion.TabIndex = 1;
            this.lblDeviceFwVersion.Text = "Firmware Version";
            // 
            // lblDevicePid
            // 
            this.lblDevicePid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDevicePid.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDevicePid.Location = new System.Drawing.Point(3, 50);
            this.lblDevicePid.Name = "lblDevicePid";
            this.lblDevicePid.Size = new System.Drawing.Size(119, 20);
            this.lblDevicePid.TabIndex = 0;
            this.lblDevicePid.Text = "PID";
            // 
            // lblDeviceVid
            // 
            this.lblDeviceVid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDeviceVid.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceVid.Location = new System.Drawing.Point(3, 30);
            this.lblDeviceVid.Name = "lblDeviceVid";
            this.lblDeviceVid.Size = new System.Drawing.Size(119, 20);
            this.lblDeviceVid.TabIndex = 0;
            this.lblDeviceVid.Text = "VID";
            // 
            // txtDeviceType
            // 
            this.txtDeviceType.BackColor = System.Drawing.Color.Transparent;
            this.txtDeviceType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDeviceType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDeviceType.Location = new System.Drawing.Point(125, 10);
            this.txtDeviceType.Margin = new System.Windows.Forms.Padding(0);
            this.txtDeviceType.Name = "txtDeviceType";
            this.txtDeviceType.Size = new System.Drawing.Size(163, 20);
            this.txtDeviceType.TabIndex = 8;
            // 
            // gbDeviceActions
            // 
            this.gbDeviceActions.BackColor = System.Drawing.Color.Transparent;
            this.gbDeviceActions.Controls.Add(this.tcDeviceActions);
            this.gbDeviceActions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbDeviceActions.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.gbDeviceActions.ForeColor = System.Drawing.Color.Black;
            this.gbDeviceActions.Location = new System.Drawing.Point(303, 86);
            this.gbDeviceActions.Name = "gbDeviceActions";
            this.gbDeviceActions.Padding = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.gbDeviceActions.Size = new System.Drawing.Size(238, 262);
            this.gbDeviceActions.TabIndex = 22;
            this.gbDeviceActions.TabStop = false;
            this.gbDeviceActions.Text = "Device Actions";
            // 
            // tcDeviceActions
            // 
            this.tcDeviceActions.Controls.Add(this.tpDeviceActionsCommon);
            this.tcDeviceActions.Controls.Add(this.tpDisplay);
            this.tcDeviceActions.Controls.Add(this.tpDeviceClock);
            this.tcDeviceActions.Controls.Add(this.tpRfidReader);
            this.tcDeviceActions.Controls.Add(this.tpScr);
            this.tcDeviceActions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcDeviceActions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tcDeviceActions.Location = new System.Drawing.Point(3, 19);
            this.tcDeviceActions.Name = "tcDeviceActions";
            this.tcDeviceActions.SelectedIndex = 0;
            this.tcDeviceActions.Size = new System.Drawing.Size(232, 243);
            this.tcDeviceActions.TabIndex = 1;
            // 
            // tpDeviceActionsCommon
            // 
            this.tpDeviceActionsCommon.Controls.Add(this.tlpDeviceActions);
            this.tpDeviceActionsCommon.Location = new System.Drawing.Point(4, 22);
            this.tpDeviceActionsCommon.Name = "tpDeviceActionsCommon";
            this.tpDeviceActionsCommon.Size = new System.Drawing.Size(224, 217);
            this.tpDeviceActionsCommon.TabIndex = 0;
            this.tpDeviceActionsCommon.Text = "General";
            this.toolTip.SetToolTip(this.tpDeviceActionsCommon, "General Device Options");
            this.tpDeviceActionsCommon.UseVisualStyleBackColor = true;
            // 
            // tlpDeviceActions
            // 
            this.tlpDeviceActions.ColumnCount = 2;
            this.tlpDeviceActions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpDeviceActions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpDeviceActions.Controls.Add(this.btnDeviceCompareConfig, 1, 2);
            this.tlpDeviceActions.Controls.Add(this.btnDeviceSetBootloader, 0, 3);
            this.tlpDeviceActions.Controls.Add(this.btnDeviceGetConfig, 1, 1);
            this.tlpDeviceActions.Controls.Add(this.btnDeviceSetConfig, 0, 1);
            this.tlpDeviceActions.Controls.Add(this.btnDeviceSetFw, 0, 0);
            this.tlpDeviceActions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpDeviceActions.Location = new System.Drawing.Point(0, 0);
            this.tlpDeviceActions.Name = "tlpDeviceActions";
            this.tlpDeviceActions.RowCount = 9;
            this.tlpDeviceActions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDeviceActions.Size = new System.Drawing.Size(224, 217);
            this.tlpDeviceActions.TabIndex = 0;
            // 
            // btnDeviceCompareConfig
            // 
            this.btnDeviceCompareConfig.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnDeviceCompareConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDeviceCompareConfig.Enabled = false;
            this.btnDeviceCompareConfig.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDeviceCompareConfig.Location = new System.Drawing.Point(115, 63);
            this.btnDeviceCompareConfig.Name = "btnDeviceCompareConfig";
            this.btnDeviceCompareConfig.Size = new System.Drawing.Size(106, 24);
            this.btnDeviceCompareConfig.TabIndex = 4;
            this.btnDeviceCompareConfig.Text = "Compare Config";
            this.toolTip.SetToolTip(this.btnDeviceCompareConfig, "Reads the configuration from the device and compares it with one or more configur" +
        "ation files");
            this.btnDeviceCompareConfig.UseVisualStyleBackColor = false;
            this.btnDeviceCompareConfig.Click += new System.EventHandler(this.btnDeviceCompareConfig_Click);
            // 
            // btnDeviceSetBootloader
            // 
            this.btnDeviceSetBootloader.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnDeviceSetBootloader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDeviceSetBootloader.Enabled = false;
            this.btnDeviceSetBootloader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDeviceSetBootloader.Location = new System.Drawing.Point(3, 93);
            this.btnDeviceSetBootloader.Name = "btnDeviceSetBootloader";
            this.btnDeviceSetBootloader.Size = new System.Drawing.Size(106, 24);
            this.btnDeviceSetBootloader.TabIndex = 3;
            this.btnDeviceSetBootloader.Text = "Set Bootloader";
            this.toolTip.SetToolTip(this.btnDeviceSetBootloader, "Loads a new bootloader into the device");
            this.btnDeviceSetBootloader.UseVisualStyleBackColor = false;
            this.btnDeviceSetBootloader.Click += new System.EventHandler(this.btnDeviceSetBootloader_Click);
            // 
            // btnDeviceGetConfig
            // 
            this.btnDeviceGetConfig.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnDeviceGetConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDeviceGetConfig.Enabled = false;
            this.btnDeviceGetConfig.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDeviceGetConfig.Location = new System.Drawing.Point(115, 33);
            this.btnDeviceGetConfig.Name = "btnDeviceGetConfig";
            this.btnDeviceGetConfig.Size = new System.Drawing.Size(106, 24);
            this.btnDeviceGetConfig.TabIndex = 2;
            this.btnDeviceGetConfig.Text = "Get Config";
            this.toolTip.SetToolTip(this.btnDeviceGetConfig, "Reads the configuration from the devices and saves it as a file");
            this.btnDeviceGetConfig.UseVisualStyleBackColor = false;
            this.btnDeviceGetConfig.Click += new System.EventHandler(this.btnDeviceGetConfig_Click);
            // 
            // btnDeviceSetConfig
            // 
            this.btnDeviceSetConfig.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnDeviceSetConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDeviceSetConfig.Enabled = false;
            this.btnDeviceSetConfig.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDeviceSetConfig.Location = new System.Drawing.Point(3, 33);
            this.btnDeviceSetConfig.Name = "btnDeviceSetConfig";
            this.btnDeviceSetConfig.Size = new System.Drawing.Size(106, 24);
            this.btnDeviceSetConfig.TabIndex = 1;
            this.btnDeviceSetConfig.Text = "Set Config";
            this.toolTip.SetToolTip(this.btnDeviceSetConfig, "Loads a new configuration into the device");
            this.btnDeviceSetConfig.UseVisualStyleBackColor = false;
            this.btnDeviceSetConfig.Click += new System.EventHandler(this.btnDeviceSetConfig_Click);
            // 
            // btnDeviceSetFw
            // 
            this.btnDeviceSetFw.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnDeviceSetFw.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDeviceSetFw.Enabled = false;
            this.btnDeviceSetFw.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDeviceSetFw.Location = new System.Drawing.Point(3, 3);
            this.btnDeviceSetFw.Name = "btnDeviceSetFw";
            this.btnDeviceSetFw.Size = new System.Drawing.Size(106, 24);
            this.btnDeviceSetFw.TabIndex = 0;
            this.btnDeviceSetFw.Text = "Set Firmware";
            this.toolTip.SetToolTip(this.btnDeviceSetFw, "Loads a new firmware into the device");
            this.btnDeviceSetFw.UseVisualStyleBackColor = false;
            this.btnDeviceSetFw.Click += new System.EventHandler(this.btnDeviceSetFw_Click);
            // 
            // tpDisplay
            // 
            this.tpDisplay.Controls.Add(this.tlpDeviceActionsDisplay);
            this.tpDisplay.Location = new System.Drawing.Point(4, 22);
            this.tpDisplay.Name = "tpDisplay";
            this.tpDisplay.Size = new System.Drawing.Size(224, 217);
            this.tpDisplay.TabIndex = 1;
            this.tpDisplay.Text = "Display";
            this.toolTip.SetToolTip(this.tpDisplay, "Device Display Options");
            this.tpDisplay.UseVisualStyleBackColor = true;
            // 
            // tlpDeviceActionsDisplay
            // 
            this.tlpDeviceActionsDisplay.ColumnCount = 4;
            this.tlpDeviceActionsDisplay.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpDeviceActionsDisplay.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpDeviceActionsDisplay.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpDeviceActionsDisplay.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpDeviceActionsDisplay.Controls.Add(this.lblDisplayImagePage, 0, 0);
            this.tlpDeviceActionsDisplay.Controls.Add(this.btnSetDisplayFont, 0, 3);
            this.tlpDeviceActionsDisplay.Controls.Add(this.btnShowDisplayImage, 0, 1);
            this.tlpDeviceActionsDisplay.Controls.Add(this.btnStoreDisplayImage, 0, 2);
            this.tlpDeviceActionsDisplay.Controls.Add(this.btnDeleteDisplayImage, 2, 2);
            this.tlpDeviceActionsDisplay.Controls.Add(this.nudDisplayImage, 2, 0);
            this.tlpDeviceActionsDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpDeviceActionsDisplay.Location = new System.Drawing.Point(0, 0);
            this.tlpDeviceActionsDisplay.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.tlpDeviceActionsDisplay.Name = "tlpDeviceActionsDisplay";
            this.tlpDeviceActionsDisplay.RowCount = 8;
            this.tlpDeviceActionsDisplay.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionsDisplay.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionsDisplay.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionsDisplay.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionsDisplay.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionsDisplay.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionsDisplay.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionsDisplay.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDeviceActionsDisplay.Size = new System.Drawing.Size(224, 217);
            this.tlpDeviceActionsDisplay.TabIndex = 0;
            // 
            // lblDisplayImagePage
            // 
            this.tlpDeviceActionsDisplay.SetColumnSpan(this.lblDisplayImagePage, 2);
            this.lblDisplayImagePage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDisplayImagePage.Location = new System.Drawing.Point(3, 0);
            this.lblDisplayImagePage.Name = "lblDisplayImagePage";
            this.lblDisplayImagePage.Size = new System.Drawing.Size(106, 30);
            this.lblDisplayImagePage.TabIndex = 0;
            this.lblDisplayImagePage.Text = "Display Image";
            this.lblDisplayImagePage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnSetDisplayFont
            // 
            this.btnSetDisplayFont.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tlpDeviceActionsDisplay.SetColumnSpan(this.btnSetDisplayFont, 2);
            this.btnSetDisplayFont.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnSetDisplayFont.Location = new System.Drawing.Point(3, 93);
            this.btnSetDisplayFont.Name = "btnSetDisplayFont";
            this.btnSetDisplayFont.Size = new System.Drawing.Size(106, 24);
            this.btnSetDisplayFont.TabIndex = 6;
            this.btnSetDisplayFont.Text = "Set Font";
            this.toolTip.SetToolTip(this.btnSetDisplayFont, "Loads a new font into the device");
            this.btnSetDisplayFont.UseVisualStyleBackColor = false;
            this.btnSetDisplayFont.Click += new System.EventHandler(this.btnSetDisplayFont_Click);
            // 
            // btnShowDisplayImage
            // 
            this.btnShowDisplayImage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tlpDeviceActionsDisplay.SetColumnSpan(this.btnShowDisplayImage, 2);
            this.btnShowDisplayImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnShowDisplayImage.Location = new System.Drawing.Point(3, 33);
            this.btnShowDisplayImage.Name = "btnShowDisplayImage";
            this.btnShowDisplayImage.Size = new System.Drawing.Size(106, 24);
            this.btnShowDisplayImage.TabIndex = 1;
            this.btnShowDisplayImage.Text = "Show Image";
            this.toolTip.SetToolTip(this.btnShowDisplayImage, "Displays the image stored at the selected index ");
            this.btnShowDisplayImage.UseVisualStyleBackColor = false;
            this.btnShowDisplayImage.Click += new System.EventHandler(this.btnUseDisplayImage_Click);
            // 
            // btnStoreDisplayImage
            // 
            this.btnStoreDisplayImage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tlpDeviceActionsDisplay.SetColumnSpan(this.btnStoreDisplayImage, 2);
            this.btnStoreDisplayImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnStoreDisplayImage.Location = new System.Drawing.Point(3, 63);
            this.btnStoreDisplayImage.Name = "btnStoreDisplayImage";
            this.btnStoreDisplayImage.Size = new System.Drawing.Size(106, 24);
            this.btnStoreDisplayImage.TabIndex = 0;
            this.btnStoreDisplayImage.Text = "Store Image";
            this.toolTip.SetToolTip(this.btnStoreDisplayImage, "Stores a new image from file into the device at the selected index");
            this.btnStoreDisplayImage.UseVisualStyleBackColor = false;
            this.btnStoreDisplayImage.Click += new System.EventHandler(this.btnStoreDisplayImage_Click);
            // 
            // btnDeleteDisplayImage
            // 
            this.btnDeleteDisplayImage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tlpDeviceActionsDisplay.SetColumnSpan(this.btnDeleteDisplayImage, 2);
            this.btnDeleteDisplayImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDeleteDisplayImage.Location = new System.Drawing.Point(115, 63);
            this.btnDeleteDisplayImage.Name = "btnDeleteDisplayImage";
            this.btnDeleteDisplayImage.Size = new System.Drawing.Size(106, 24);
            this.btnDeleteDisplayImage.TabIndex = 5;
            this.btnDeleteDisplayImage.Text = "Delete Image";
            this.toolTip.SetToolTip(this.btnDeleteDisplayImage, "Deletes the image on the selected index from the device storage");
            this.btnDeleteDisplayImage.UseVisualStyleBackColor = false;
            this.btnDeleteDisplayImage.Click += new System.EventHandler(this.btnClearDisplayImage_Click);
            // 
            // nudDisplayImage
            // 
            this.nudDisplayImage.Location = new System.Drawing.Point(115, 3);
            this.nudDisplayImage.Maximum = new decimal(new int[] {
            128,
            0,
            0,
            0});
            this.nudDisplayImage.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudDisplayImage.Name = "nudDisplayImage";
            this.nudDisplayImage.Size = new System.Drawing.Size(50, 20);
            this.nudDisplayImage.TabIndex = 7;
            this.nudDisplayImage.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // tpDeviceClock
            // 
            this.tpDeviceClock.Controls.Add(this.tlpDeviceActionClock);
            this.tpDeviceClock.Location = new System.Drawing.Point(4, 22);
            this.tpDeviceClock.Name = "tpDeviceClock";
            this.tpDeviceClock.Padding = new System.Windows.Forms.Padding(3);
            this.tpDeviceClock.Size = new System.Drawing.Size(224, 217);
            this.tpDeviceClock.TabIndex = 2;
            this.tpDeviceClock.Text = "Clock";
            this.toolTip.SetToolTip(this.tpDeviceClock, "Device Clock Options");
            this.tpDeviceClock.UseVisualStyleBackColor = true;
            // 
            // tlpDeviceActionClock
            // 
            this.tlpDeviceActionClock.ColumnCount = 2;
            this.tlpDeviceActionClock.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpDeviceActionClock.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpDeviceActionClock.Controls.Add(this.btnDeviceGetClock, 1, 2);
            this.tlpDeviceActionClock.Controls.Add(this.btnDeviceSetClock, 0, 2);
            this.tlpDeviceActionClock.Controls.Add(this.cbDeviceClockSystem, 0, 1);
            this.tlpDeviceActionClock.Controls.Add(this.dtpDeviceClock, 0, 0);
            this.tlpDeviceActionClock.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpDeviceActionClock.Location = new System.Drawing.Point(3, 3);
            this.tlpDeviceActionClock.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.tlpDeviceActionClock.Name = "tlpDeviceActionClock";
            this.tlpDeviceActionClock.RowCount = 8;
            this.tlpDeviceActionClock.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionClock.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionClock.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionClock.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionClock.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionClock.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionClock.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionClock.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDeviceActionClock.Size = new System.Drawing.Size(218, 211);
            this.tlpDeviceActionClock.TabIndex = 1;
            // 
            // btnDeviceGetClock
            // 
            this.btnDeviceGetClock.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnDeviceGetClock.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDeviceGetClock.Location = new System.Drawing.Point(112, 63);
            this.btnDeviceGetClock.Name = "btnDeviceGetClock";
            this.btnDeviceGetClock.Size = new System.Drawing.Size(103, 24);
            this.btnDeviceGetClock.TabIndex = 9;
            this.btnDeviceGetClock.Text = "Get Clock";
            this.toolTip.SetToolTip(this.btnDeviceGetClock, "Reads the current date and time from the device clock");
            this.btnDeviceGetClock.UseVisualStyleBackColor = false;
            this.btnDeviceGetClock.Click += new System.EventHandler(this.btnDeviceGetClock_Click);
            // 
            // btnDeviceSetClock
            // 
            this.btnDeviceSetClock.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnDeviceSetClock.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDeviceSetClock.Location = new System.Drawing.Point(3, 63);
            this.btnDeviceSetClock.Name = "btnDeviceSetClock";
            this.btnDeviceSetClock.Size = new System.Drawing.Size(103, 24);
            this.btnDeviceSetClock.TabIndex = 6;
            this.btnDeviceSetClock.Text = "Set Clock";
            this.toolTip.SetToolTip(this.btnDeviceSetClock, "Sets the device clock to the selected date and time");
            this.btnDeviceSetClock.UseVisualStyleBackColor = false;
            this.btnDeviceSetClock.Click += new System.EventHandler(this.btnDeviceSetClock_Click);
            // 
            // cbDeviceClockSystem
            // 
            this.cbDeviceClockSystem.AutoSize = true;
            this.cbDeviceClockSystem.Checked = true;
            this.cbDeviceClockSystem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tlpDeviceActionClock.SetColumnSpan(this.cbDeviceClockSystem, 2);
            this.cbDeviceClockSystem.Location = new System.Drawing.Point(3, 33);
            this.cbDeviceClockSystem.Name = "cbDeviceClockSystem";
            this.cbDeviceClockSystem.Size = new System.Drawing.Size(142, 17);
            this.cbDeviceClockSystem.TabIndex = 7;
            this.cbDeviceClockSystem.Text = "Use System Date / Time";
            this.cbDeviceClockSystem.UseVisualStyleBackColor = true;
            this.cbDeviceClockSystem.CheckedChanged += new System.EventHandler(this.cbDeviceClockSystem_CheckedChanged);
            // 
            // dtpDeviceClock
            // 
            this.dtpDeviceClock.CustomFormat = "dd.MM.yyyy HH:mm:ss";
            this.tlpDeviceActionClock.SetColumnSpan(this.dtpDeviceClock, 2);
            this.dtpDeviceClock.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dtpDeviceClock.Enabled = false;
            this.dtpDeviceClock.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpDeviceClock.Location = new System.Drawing.Point(3, 3);
            this.dtpDeviceClock.Name = "dtpDeviceClock";
            this.dtpDeviceClock.Size = new System.Drawing.Size(212, 20);
            this.dtpDeviceClock.TabIndex = 8;
            // 
            // tpRfidReader
            // 
            this.tpRfidReader.Controls.Add(this.tlpDeviceActionRfid);
            this.tpRfidReader.Location = new System.Drawing.Point(4, 22);
            this.tpRfidReader.Name = "tpRfidReader";
            this.tpRfidReader.Padding = new System.Windows.Forms.Padding(3);
            this.tpRfidReader.Size = new System.Drawing.Size(224, 217);
            this.tpRfidReader.TabIndex = 3;
            this.tpRfidReader.Text = "RFID";
            this.toolTip.SetToolTip(this.tpRfidReader, "RFID Reader Options");
            this.tpRfidReader.UseVisualStyleBackColor = true;
            // 
            // tlpDeviceActionRfid
            // 
            this.tlpDeviceActionRfid.ColumnCount = 2;
            this.tlpDeviceActionRfid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpDeviceActionRfid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpDeviceActionRfid.Controls.Add(this.btnRfidResetConfig, 1, 0);
            this.tlpDeviceActionRfid.Controls.Add(this.btnRfidSetConfig, 0, 0);
            this.tlpDeviceActionRfid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpDeviceActionRfid.Location = new System.Drawing.Point(3, 3);
            this.tlpDeviceActionRfid.Name = "tlpDeviceActionRfid";
            this.tlpDeviceActionRfid.RowCount = 9;
            this.tlpDeviceActionRfid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionRfid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionRfid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionRfid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionRfid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionRfid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionRfid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionRfid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpDeviceActionRfid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDeviceActionRfid.Size = new System.Drawing.Size(218, 211);
            this.tlpDeviceActionRfid.TabIndex = 1;
            // 
            // btnRfidResetConfig
            // 
            this.btnRfidResetConfig.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnRfidResetConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnRfidResetConfig.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRfidResetConfig.Location = new System.Drawing.Point(112, 3);
            this.btnRfidResetConfig.Name = "btnRfidResetConfig";
            this.btnRfidResetConfig.Size = new System.Drawing.Size(103, 24);
            this.btnRfidResetConfig.TabIndex = 9;
            this.btnRfidResetConfig.Text = "Reset Config";
            this.toolTip.SetToolTip(this.btnRfidResetConfig, "Resets the devices RFID configuration");
            this.btnRfidResetConfig.UseVisualStyleBackColor = false;
            this.btnRfidResetConfig.Visible = false;
            this.btnRfidResetConfig.Click += new System.EventHandler(this.btnRfidResetConfig_Click);
            // 
            // btnRfidSetConfig
            // 
            this.btnRfidSetConfig.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnRfidSetConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnRfidSetConfig.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRfidSetConfig.Location = new System.Drawing.Point(3, 3);
            this.btnRfidSetConfig.Name = "btnRfidSetConfig";
            this.btnRfidSetConfig.Size = new System.Drawing.Size(103, 24);
            this.btnRfidSetConfig.TabIndex = 8;
            this.btnRfidSetConfig.Text = "Set Config";
            this.toolTip.SetToolTip(this.btnRfidSetConfig, "Loads a new RFID configuration into the device");
            this.btnRfidSetConfig.UseVisualStyleBackColor = false;
            this.btnRfidSetConfig.Click += new System.EventHandler(this.btnRfidSetConfig_Click);
            // 
            // tpScr
            // 
            this.tpScr.Controls.Add(this.tableLayoutPanel1);
            this.tpScr.Location = new System.Drawing.Point(4, 22);
            this.tpScr.Name = "tpScr";
            this.tpScr.Padding = new System.Windows.Forms.Padding(3);
            this.tpScr.Size = new System.Drawing.Size(224, 217);
            this.tpScr.TabIndex = 4;
            this.tpScr.Text = "SCR";
            this.toolTip.SetToolTip(this.tpScr, "Smart Card Reader Options");
            this.tpScr.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.btnScrGotoPcsc, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnScrGoToMaintenance, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 9;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(218, 211);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // btnScrGotoPcsc
            // 
            this.btnScrGotoPcsc.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnScrGotoPcsc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnScrGotoPcsc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnScrGotoPcsc.Location = new System.Drawing.Point(112, 3);
            this.btnScrGotoPcsc.Name = "btnScrGotoPcsc";
            this.btnScrGotoPcsc.Size = new System.Drawing.Size(103, 24);
            this.btnScrGotoPcsc.TabIndex = 9;
            this.btnScrGotoPcsc.Text = "PCSC";
            this.toolTip.SetToolTip(this.btnScrGotoPcsc, "Causes the smart card reader to switch to PCSC mode (normal operation mode)");
            this.btnScrGotoPcsc.UseVisualStyleBackColor = false;
            this.btnScrGotoPcsc.Visible = false;
            this.btnScrGotoPcsc.Click += new System.EventHandler(this.btnScrGotoPcsc_Click);
            // 
            // btnScrGoToMaintenance
            // 
            this.btnScrGoToMaintenance.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnScrGoToMaintenance.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnScrGoToMaintenance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnScrGoToMaintenance.Location = new System.Drawing.Point(3, 3);
            this.btnScrGoToMaintenance.Name = "btnScrGoToMaintenance";
            this.btnScrGoToMaintenance.Size = new System.Drawing.Size(103, 24);
            this.btnScrGoToMaintenance.TabIndex = 8;
            this.btnScrGoToMaintenance.Text = "Maintenance";
            this.toolTip.SetToolTip(this.btnScrGoToMaintenance, "Causes the smart card reader to switch to maintenance mode");
            this.btnScrGoToMaintenance.UseVisualStyleBackColor = false;
            this.btnScrGoToMaintenance.Click += new System.EventHandler(this.btnScrGoToMaintenance_Click);
            // 
            // msMain
            // 
            this.tlpMain.SetColumnSpan(this.msMain, 2);
            this.msMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiConnection,
            this.tsmiExecDup});
            this.msMain.Location = new System.Drawing.Point(0, 55);
            this.msMain.Name = "msMain";
            this.msMain.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.msMain.ShowItemToolTips = true;
            this.msMain.Size = new System.Drawing.Size(544, 28);
            this.msMain.TabIndex = 23;
            this.msMain.Text = "menuStrip1";
            // 
            // tsmiConnection
            // 
            this.tsmiConnection.Image = ((System.Drawing.Image)(resources.GetObject("tsmiConnection.Image")));
            this.tsmiConnection.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsmiConnection.Name = "tsmiConnection";
            this.tsmiConnection.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.tsmiConnection.ShortcutKeyDisplayString = "Alt+C";
            this.tsmiConnection.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Alt)));
            this.tsmiConnection.Size = new System.Drawing.Size(32, 28);
            this.tsmiConnection.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.tsmiConnection.ToolTipText = "Connect Device";
            this.tsmiConnection.Click += new System.EventHandler(this.tsmiConnection_Click);
            // 
            // tsmiExecDup
            // 
            this.tsmiExecDup.Image = global::DeviceUpdater.Properties.Resources.execute_dup;
            this.tsmiExecDup.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsmiExecDup.Name = "tsmiExecDup";
            this.tsmiExecDup.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.tsmiExecDup.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.D | System.Windows.Forms.Keys.Alt)));
            this.tsmiExecDup.Size = new System.Drawing.Size(32, 28);
            this.tsmiExecDup.ToolTipText = "Execute Device Update Package";
            this.tsmiExecDup.Click += new System.EventHandler(this.tsmiExecDup_Click);
            // 
            // ssStatus
            // 
            this.ssStatus.BackColor = System.Drawing.Color.Transparent;
            this.ssStatus.BackgroundImage = global::DeviceUpdater.Properties.Resources.Farbverlauf_Blau;
            this.ssStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslStatus,
            this.tsslSpace,
            this.tspbProgress});
            this.ssStatus.Location = new System.Drawing.Point(0, 349);
            this.ssStatus.Name = "ssStatus";
            this.ssStatus.Size = new System.Drawing.Size(544, 22);
            this.ssStatus.SizingGrip = false;
            this.ssStatus.TabIndex = 2;
            this.ssStatus.Text = "statusStrip1";
            // 
            // tsslStatus
            // 
            this.tsslStatus.BackColor = System.Drawing.Color.Transparent;
            this.tsslStatus.Name = "tsslStatus";
            this.tsslStatus.Size = new System.Drawing.Size(0, 17);
            // 
            // tsslSpace
            // 
            this.tsslSpace.BackColor = System.Drawing.Color.Transparent;
            this.tsslSpace.Name = "tsslSpace";
            this.tsslSpace.Size = new System.Drawing.Size(529, 17);
            this.tsslSpace.Spring = true;
            // 
            // tspbProgress
            // 
            this.tspbProgress.Name = "tspbProgress";
            this.tspbProgress.RightToLeftLayout = true;
            this.tspbProgress.Size = new System.Drawing.Size(100, 16);
            this.tspbProgress.Visible = false;
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::DeviceUpdater.Properties.Resources.Farbverlauf_Blau;
            this.ClientSize = new System.Drawing.Size(544, 371);
            this.Controls.Add(this.ssStatus);
            this.Controls.Add(this.tlpMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.msMain;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(560, 410);
            this.MinimumSize = new System.Drawing.Size(560, 410);
            this.Name = "Main";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CALREFEN Device Updater";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Main_FormClosing);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.pnlHead.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
            this.gbDeviceInformation.ResumeLayout(false);
            this.tlpDeviceInformation.ResumeLayout(false);
            this.gbDeviceActions.ResumeLayout(false);
            this.tcDeviceActions.ResumeLayout(false);
            this.tpDeviceActionsCommon.ResumeLayout(false);
            this.tlpDeviceActions.ResumeLayout(false);
            this.tpDisplay.ResumeLayout(false);
            this.tlpDeviceActionsDisplay.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudDisplayImage)).EndInit();
            this.tpDeviceClock.ResumeLayout(false);
            this.tlpDeviceActionClock.ResumeLayout(false);
            this.tlpDeviceActionClock.PerformLayout();
            this.tpRfidReader.ResumeLayout(false);
            this.tlpDeviceActionRfid.ResumeLayout(false);
            this.tpScr.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.msMain.ResumeLayout(false);
            this.msMain.PerformLayout();
            this.ssStatus.ResumeLayout(false);
            this.ssStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tlpMain;
        private System.Windows.Forms.Panel pnlHead;
        private System.Windows.Forms.PictureBox pbLogo;
        private System.Windows.Forms.GroupBox gbDeviceInformation;
        private System.Windows.Forms.TableLayoutPanel tlpDeviceInformation;
        private System.Windows.Forms.Label lblDeviceFwVersion;
        private System.Windows.Forms.Label lblDevicePid;
        private System.Windows.Forms.Label lblDeviceVid;
        private System.Windows.Forms.GroupBox gbDeviceActions;
        private System.Windows.Forms.TableLayoutPanel tlpDeviceActions;
        private System.Windows.Forms.Button btnDeviceSetBootloader;
        private System.Windows.Forms.Button btnDeviceGetConfig;
        private System.Windows.Forms.Button btnDeviceSetConfig;
        private System.Windows.Forms.Button btnDeviceSetFw;
        private System.Windows.Forms.StatusStrip ssStatus;
        private System.Windows.Forms.Label lblDeviceApi;
        private System.Windows.Forms.Label lblDeviceType;
        private System.Windows.Forms.Label lblApiCompileDate;
        private System.Windows.Forms.Label lblDeviceApiVersion;
        private System.Windows.Forms.Label lblDeviceFwCompileDate;
        private System.Windows.Forms.Label txtDeviceApiCompileDate;
        private System.Windows.Forms.Label txtDeviceApiVersion;
        private System.Windows.Forms.Label txtDeviceApi;
        private System.Windows.Forms.Label txtDeviceFwCompileDate;
        private System.Windows.Forms.Label txtDeviceFwVersion;
        private System.Windows.Forms.Label txtDevicePid;
        private System.Windows.Forms.Label txtDeviceVid;
        private System.Windows.Forms.Label txtDeviceType;
        private System.Windows.Forms.ToolStripStatusLabel tsslStatus;
        private System.Windows.Forms.ToolStripProgressBar tspbProgress;
        private System.Windows.Forms.ToolStripStatusLabel tsslSpace;
        private System.Windows.Forms.PictureBox pbTitle;
        private System.Windows.Forms.TabControl tcDeviceActions;
        private System.Windows.Forms.TabPage tpDeviceActionsCommon;
        private System.Windows.Forms.TabPage tpDisplay;
        private System.Windows.Forms.TableLayoutPanel tlpDeviceActionsDisplay;
        private System.Windows.Forms.Label lblDisplayImagePage;
        private System.Windows.Forms.Button btnShowDisplayImage;
        private System.Windows.Forms.Button btnStoreDisplayImage;
        private System.Windows.Forms.Button btnSetDisplayFont;
        private System.Windows.Forms.Button btnDeleteDisplayImage;
        private System.Windows.Forms.TabPage tpDeviceClock;
        private System.Windows.Forms.TableLayoutPanel tlpDeviceActionClock;
        private System.Windows.Forms.Button btnDeviceGetClock;
        private System.Windows.Forms.Button btnDeviceSetClock;
        private System.Windows.Forms.CheckBox cbDeviceClockSystem;
        private System.Windows.Forms.DateTimePicker dtpDeviceClock;
        private System.Windows.Forms.TabPage tpRfidReader;
        private System.Windows.Forms.TableLayoutPanel tlpDeviceActionRfid;
        internal System.Windows.Forms.Button btnRfidSetConfig;
        private System.Windows.Forms.MenuStrip msMain;
        private System.Windows.Forms.ToolStripMenuItem tsmiExecDup;
        internal System.Windows.Forms.ToolStripMenuItem tsmiConnection;
        private System.Windows.Forms.NumericUpDown nudDisplayImage;
        private System.Windows.Forms.Label txtDevicePcbRev;
        private System.Windows.Forms.Label lblDevicePcbRev;
        private System.Windows.Forms.Label txtDeviceProdId;
        private System.Windows.Forms.Label lblDeviceProdId;
        private System.Windows.Forms.Label txtDeviceSerialNo;
        private System.Windows.Forms.Label lblDeviceSerialNo;
        internal System.Windows.Forms.Button btnRfidResetConfig;
        private System.Windows.Forms.Button btnDeviceCompareConfig;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TabPage tpScr;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        internal System.Windows.Forms.Button btnScrGotoPcsc;
        internal System.Windows.Forms.Button btnScrGoToMaintenance;
    }
}
