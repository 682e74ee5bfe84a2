namespace ZenveTo.FloorPlanner
{
    partial class frmEditRoom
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
            this.lblRoom = new System.Windows.Forms.Label();
            this.pgRoom = new System.Windows.Forms.PropertyGrid();
            this.lstWalls = new System.Windows.Forms.ListBox();
            this.pgWall = new System.Windows.Forms.PropertyGrid();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblRoom
            // 
            this.lblRoom.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblRoom.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold);
            this.lblRoom.Location = new System.Drawing.Point(0, 0);
            this.lblRoom.Name = "lblRoom";
            this.lblRoom.Size = new System.Drawing.Size(484, 24);
            this.lblRoom.TabIndex = 0;
            // 
            // pgRoom
            // 
            this.pgRoom.Dock = System.Windows.Forms.DockStyle.Left;
            this.pgRoom.HelpVisible = false;
            this.pgRoom.Location = new System.Drawing.Point(0, 24);
            this.pgRoom.Name = "pgRoom";
            this.pgRoom.Size = new System.Drawing.Size(240, 307);
            this.pgRoom.TabIndex = 1;
            this.pgRoom.ToolbarVisible = false;
            // 
            // lstWalls
            // 
            this.lstWalls.Dock = System.Windows.Forms.DockStyle.Top;
            this.lstWalls.Location = new System.Drawing.Point(240, 24);
            this.lstWalls.Name = "lstWalls";
            this.lstWalls.Size = new System.Drawing.Size(244, 108);
            this.lstWalls.TabIndex = 2;
            this.lstWalls.SelectedIndexChanged += new System.EventHandler(this.lstWalls_SelectedIndexChanged);
            // 
            // pgWall
            // 
            this.pgWall.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgWall.HelpVisible = false;
            this.pgWall.Location = new System.Drawing.Point(240, 132);
            this.pgWall.Name = "pgWall";
            this.pgWall.Size = new System.Drawing.Size(244, 199);
            this.pgWall.TabIndex = 3;
            this.pgWall.ToolbarVisible = false;
            this.pgWall.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgWall_PropertyValueChanged);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnClose.Location = new System.Drawing.Point(0, 331);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(484, 30);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // frmEditRoom
            // 
            this.AcceptButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(484, 361);
            this.Controls.Add(this.pgWall);
            this.Controls.Add(this.lstWalls);
            this.Controls.Add(this.pgRoom);
            this.Controls.Add(this.lblRoom);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmEditRoom";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Room";
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lblRoom;
        private System.Windows.Forms.PropertyGrid pgRoom;
        private System.Windows.Forms.ListBox lstWalls;
        private System.Windows.Forms.PropertyGrid pgWall;
        private System.Windows.Forms.Button btnClose;
    }
}
