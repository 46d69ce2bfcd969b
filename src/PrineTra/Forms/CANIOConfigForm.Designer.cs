namespace PrineTra.Forms {
    partial class CANIOConfigForm {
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.pinsListView = new System.Windows.Forms.ListView();
            this.pinColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.pinTypeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.encodersListView = new System.Windows.Forms.ListView();
            this.pinAColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.pinBColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.encoderTypeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // pinsListView
            // 
            this.pinsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.pinColumnHeader,
            this.pinTypeColumnHeader});
            this.pinsListView.Dock = System.Windows.Forms.DockStyle.Top;
            this.pinsListView.Location = new System.Drawing.Point(0, 0);
            this.pinsListView.Name = "pinsListView";
            this.pinsListView.Size = new System.Drawing.Size(384, 200);
            this.pinsListView.TabIndex = 0;
            this.pinsListView.View = System.Windows.Forms.View.Details;
            // 
            // pinColumnHeader
            // 
            this.pinColumnHeader.Text = "Pin";
            // 
            // pinTypeColumnHeader
            // 
            this.pinTypeColumnHeader.Text = "Type";
            this.pinTypeColumnHeader.Width = 250;
            // 
            // encodersListView
            // 
            this.encodersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.pinAColumnHeader,
            this.pinBColumnHeader,
            this.encoderTypeColumnHeader});
            this.encodersListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.encodersListView.Location = new System.Drawing.Point(0, 200);
            this.encodersListView.Name = "encodersListView";
            this.encodersListView.Size = new System.Drawing.Size(384, 111);
            this.encodersListView.TabIndex = 1;
            this.encodersListView.View = System.Windows.Forms.View.Details;
            // 
            // pinAColumnHeader
            // 
            this.pinAColumnHeader.Text = "Pin A";
            // 
            // pinBColumnHeader
            // 
            this.pinBColumnHeader.Text = "Pin B";
            // 
            // encoderTypeColumnHeader
            // 
            this.encoderTypeColumnHeader.Text = "Encoder type";
            this.encoderTypeColumnHeader.Width = 100;
            // 
            // CANIOConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 311);
            this.Controls.Add(this.encodersListView);
            this.Controls.Add(this.pinsListView);
            this.Name = "CANIOConfigForm";
            this.Text = "I/O Configuration";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView pinsListView;
        private System.Windows.Forms.ColumnHeader pinColumnHeader;
        private System.Windows.Forms.ColumnHeader pinTypeColumnHeader;
        private System.Windows.Forms.ListView encodersListView;
        private System.Windows.Forms.ColumnHeader pinAColumnHeader;
        private System.Windows.Forms.ColumnHeader pinBColumnHeader;
        private System.Windows.Forms.ColumnHeader encoderTypeColumnHeader;
    }
}
