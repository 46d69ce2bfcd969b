namespace PrineTra {
    partial class MainForm {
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
            this.boardLabel = new System.Windows.Forms.Label();
            this.nodesListBox = new System.Windows.Forms.ListBox();
            this.nodePanelHost = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // boardLabel
            // 
            this.boardLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.boardLabel.Location = new System.Drawing.Point(0, 0);
            this.boardLabel.Name = "boardLabel";
            this.boardLabel.Size = new System.Drawing.Size(584, 23);
            this.boardLabel.TabIndex = 0;
            this.boardLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // nodesListBox
            // 
            this.nodesListBox.DisplayMember = "Name";
            this.nodesListBox.Dock = System.Windows.Forms.DockStyle.Left;
            this.nodesListBox.Location = new System.Drawing.Point(0, 23);
            this.nodesListBox.Name = "nodesListBox";
            this.nodesListBox.Size = new System.Drawing.Size(160, 338);
            this.nodesListBox.TabIndex = 1;
            this.nodesListBox.SelectedIndexChanged += new System.EventHandler(this.nodesListBox_SelectedIndexChanged);
            // 
            // nodePanelHost
            // 
            this.nodePanelHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nodePanelHost.Location = new System.Drawing.Point(160, 23);
            this.nodePanelHost.Name = "nodePanelHost";
            this.nodePanelHost.Size = new System.Drawing.Size(424, 338);
            this.nodePanelHost.TabIndex = 2;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 361);
            this.Controls.Add(this.nodePanelHost);
            this.Controls.Add(this.nodesListBox);
            this.Controls.Add(this.boardLabel);
            this.Name = "MainForm";
            this.Text = "PrineTra - CAN bus gateway";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label boardLabel;
        private System.Windows.Forms.ListBox nodesListBox;
        private System.Windows.Forms.Panel nodePanelHost;
    }
}
