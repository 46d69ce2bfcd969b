namespace PrineTra.Panels {
    partial class CANNodePanel {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.nodeIdNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.simConnectionPinSelector = new System.Windows.Forms.NumericUpDown();
            this.simConnectionCheckBox = new System.Windows.Forms.CheckBox();
            this.mcpExtCheckBox = new System.Windows.Forms.CheckBox();
            this.saveNodeIdButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.firmwareVersionLabel = new System.Windows.Forms.Label();
            this.ioConfigButton = new System.Windows.Forms.Button();
            this.updateFirmwareButton = new System.Windows.Forms.Button();
            this.clearEEPROMButton = new System.Windows.Forms.Button();
            this.workingLabel = new System.Windows.Forms.Label();
            this.boardRevLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nodeIdNumericUpDown)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.simConnectionPinSelector)).BeginInit();
            this.panel1.SuspendLayout();
            this.SettingsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // nodeIdNumericUpDown
            // 
            this.nodeIdNumericUpDown.Hexadecimal = true;
            this.nodeIdNumericUpDown.Location = new System.Drawing.Point(24, 19);
            this.nodeIdNumericUpDown.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.nodeIdNumericUpDown.Minimum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.nodeIdNumericUpDown.Name = "nodeIdNumericUpDown";
            this.nodeIdNumericUpDown.Size = new System.Drawing.Size(120, 20);
            this.nodeIdNumericUpDown.TabIndex = 0;
            this.nodeIdNumericUpDown.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(18, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "0x";
            // 
            // groupBox1
            // 
            this.groupBox1.AutoSize = true;
            this.groupBox1.Controls.Add(this.simConnectionPinSelector);
            this.groupBox1.Controls.Add(this.simConnectionCheckBox);
            this.groupBox1.Controls.Add(this.mcpExtCheckBox);
            this.groupBox1.Controls.Add(this.saveNodeIdButton);
            this.groupBox1.Controls.Add(this.nodeIdNumericUpDown);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.MinimumSize = new System.Drawing.Size(200, 70);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(200, 100);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Settings";
            // 
            // simConnectionPinSelector
            // 
            this.simConnectionPinSelector.Location = new System.Drawing.Point(130, 65);
            this.simConnectionPinSelector.Maximum = new decimal(new int[] {
            29,
            0,
            0,
            0});
            this.simConnectionPinSelector.Name = "simConnectionPinSelector";
            this.simConnectionPinSelector.Size = new System.Drawing.Size(49, 20);
            this.simConnectionPinSelector.TabIndex = 4;
            this.simConnectionPinSelector.ValueChanged += new System.EventHandler(this.simConnectionPinSelector_ValueChanged);
            // 
            // simConnectionCheckBox
            // 
            this.simConnectionCheckBox.AutoSize = true;
            this.simConnectionCheckBox.Location = new System.Drawing.Point(10, 68);
            this.simConnectionCheckBox.Name = "simConnectionCheckBox";
            this.simConnectionCheckBox.Size = new System.Drawing.Size(79, 17);
            this.simConnectionCheckBox.TabIndex = 3;
            this.simConnectionCheckBox.Text = "SIM CONN";
            this.simConnectionCheckBox.UseVisualStyleBackColor = true;
            this.simConnectionCheckBox.CheckedChanged += new System.EventHandler(this.simConnectionCheckBox_CheckedChanged);
            // 
            // mcpExtCheckBox
            // 
            this.mcpExtCheckBox.AutoSize = true;
            this.mcpExtCheckBox.Location = new System.Drawing.Point(10, 45);
            this.mcpExtCheckBox.Name = "mcpExtCheckBox";
            this.mcpExtCheckBox.Size = new System.Drawing.Size(73, 17);
            this.mcpExtCheckBox.TabIndex = 0;
            this.mcpExtCheckBox.Text = "MCP EXT";
            this.mcpExtCheckBox.UseVisualStyleBackColor = true;
            this.mcpExtCheckBox.CheckedChanged += new System.EventHandler(this.mcpExtCheckBox_CheckedChanged);
            // 
            // saveNodeIdButton
            // 
            this.saveNodeIdButton.BackColor = System.Drawing.Color.Transparent;
            this.saveNodeIdButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.saveNodeIdButton.FlatAppearance.BorderSize = 5;
            this.saveNodeIdButton.Image = global::PrineTra.Properties.Resources.disk_blue;
            this.saveNodeIdButton.Location = new System.Drawing.Point(150, 19);
            this.saveNodeIdButton.Name = "saveNodeIdButton";
            this.saveNodeIdButton.Size = new System.Drawing.Size(29, 22);
            this.saveNodeIdButton.TabIndex = 2;
            this.saveNodeIdButton.UseVisualStyleBackColor = false;
            this.saveNodeIdButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.saveNodeIdButton_MouseClick);
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.SettingsGroupBox);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.MinimumSize = new System.Drawing.Size(180, 100);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(400, 100);
            this.panel1.TabIndex = 3;
            // 
            // SettingsGroupBox
            // 
            this.SettingsGroupBox.Controls.Add(this.boardRevLabel);
            this.SettingsGroupBox.Controls.Add(this.firmwareVersionLabel);
            this.SettingsGroupBox.Dock = System.Windows.Forms.DockStyle.Right;
            this.SettingsGroupBox.Location = new System.Drawing.Point(200, 0);
            this.SettingsGroupBox.Name = "SettingsGroupBox";
            this.SettingsGroupBox.Size = new System.Drawing.Size(200, 100);
            this.SettingsGroupBox.TabIndex = 3;
            this.SettingsGroupBox.TabStop = false;
            this.SettingsGroupBox.Text = "Info";
            // 
            // firmwareVersionLabel
            // 
            this.firmwareVersionLabel.AutoSize = true;
            this.firmwareVersionLabel.Location = new System.Drawing.Point(7, 25);
            this.firmwareVersionLabel.Name = "firmwareVersionLabel";
            this.firmwareVersionLabel.Size = new System.Drawing.Size(70, 13);
            this.firmwareVersionLabel.TabIndex = 0;
            this.firmwareVersionLabel.Text = "Firmware ver:";
            // 
            // ioConfigButton
            // 
            this.ioConfigButton.Dock = System.Windows.Forms.DockStyle.Top;
            this.ioConfigButton.Location = new System.Drawing.Point(0, 100);
            this.ioConfigButton.Name = "ioConfigButton";
            this.ioConfigButton.Size = new System.Drawing.Size(400, 23);
            this.ioConfigButton.TabIndex = 4;
            this.ioConfigButton.Text = "I/O Configuration";
            this.ioConfigButton.UseVisualStyleBackColor = true;
            this.ioConfigButton.Click += new System.EventHandler(this.ioConfigButton_Click);
            // 
            // updateFirmwareButton
            // 
            this.updateFirmwareButton.Dock = System.Windows.Forms.DockStyle.Top;
            this.updateFirmwareButton.Location = new System.Drawing.Point(0, 146);
            this.updateFirmwareButton.Name = "updateFirmwareButton";
            this.updateFirmwareButton.Size = new System.Drawing.Size(400, 23);
            this.updateFirmwareButton.TabIndex = 5;
            this.updateFirmwareButton.Text = "UPDATE FIRMWARE";
            this.updateFirmwareButton.UseVisualStyleBackColor = true;
            this.updateFirmwareButton.Click += new System.EventHandler(this.updateFirmwareButton_Click);
            // 
            // clearEEPROMButton
            // 
            this.clearEEPROMButton.Dock = System.Windows.Forms.DockStyle.Top;
            this.clearEEPROMButton.Location = new System.Drawing.Point(0, 123);
            this.clearEEPROMButton.Name = "clearEEPROMButton";
            this.clearEEPROMButton.Size = new System.Drawing.Size(400, 23);
            this.clearEEPROMButton.TabIndex = 6;
            this.clearEEPROMButton.Text = "Clear EEPROM";
            this.clearEEPROMButton.UseVisualStyleBackColor = true;
            this.clearEEPROMButton.Click += new System.EventHandler(this.clearEEPROMButton_Click);
            // 
            // workingLabel
            // 
            this.workingLabel.AutoSize = true;
            this.workingLabel.BackColor = System.Drawing.SystemColors.Control;
            this.workingLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.workingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.workingLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.workingLabel.Location = new System.Drawing.Point(0, 169);
            this.workingLabel.Name = "workingLabel";
            this.workingLabel.Size = new System.Drawing.Size(103, 25);
            this.workingLabel.TabIndex = 7;
            this.workingLabel.Text = "Working..";
            // 
            // boardRevLabel
            // 
            this.boardRevLabel.AutoSize = true;
            this.boardRevLabel.Location = new System.Drawing.Point(7, 45);
            this.boardRevLabel.Name = "boardRevLabel";
            this.boardRevLabel.Size = new System.Drawing.Size(56, 13);
            this.boardRevLabel.TabIndex = 1;
            this.boardRevLabel.Text = "Board rev:";
            // 
            // CANNodePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.workingLabel);
            this.Controls.Add(this.updateFirmwareButton);
            this.Controls.Add(this.clearEEPROMButton);
            this.Controls.Add(this.ioConfigButton);
            this.Controls.Add(this.panel1);
            this.Name = "CANNodePanel";
            this.Size = new System.Drawing.Size(400, 716);
            ((System.ComponentModel.ISupportInitialize)(this.nodeIdNumericUpDown)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.simConnectionPinSelector)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.SettingsGroupBox.ResumeLayout(false);
            this.SettingsGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.NumericUpDown nodeIdNumericUpDown;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button saveNodeIdButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox SettingsGroupBox;
        private System.Windows.Forms.CheckBox mcpExtCheckBox;
        private System.Windows.Forms.Button ioConfigButton;
        private System.Windows.Forms.Button updateFirmwareButton;
        private System.Windows.Forms.Label firmwareVersionLabel;
        private System.Windows.Forms.Button clearEEPROMButton;
        private System.Windows.Forms.Label workingLabel;
        private System.Windows.Forms.NumericUpDown simConnectionPinSelector;
        private System.Windows.Forms.CheckBox simConnectionCheckBox;
        private System.Windows.Forms.Label boardRevLabel;
    }
}
