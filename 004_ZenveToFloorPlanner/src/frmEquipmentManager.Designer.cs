namespace ZenveTo.FloorPlanner
{
    internal partial class frmEquipmentManager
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
            this.txtName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.pnlEquipProperties = new System.Windows.Forms.Panel();
            this.cboEquipmentSubType = new System.Windows.Forms.ComboBox();
            this.lblEquipSubType = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cboEquipmentType = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtLabel = new System.Windows.Forms.TextBox();
            this.btnBarcodeGo = new System.Windows.Forms.Button();
            this.lblMesssage = new System.Windows.Forms.Label();
            this.pnlScannedEquip = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.lvScannedEquip = new System.Windows.Forms.ListView();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.btnAddScannedEquip = new System.Windows.Forms.Button();
            this.pnlSavedEquip = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.txtNote = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.grpManager = new System.Windows.Forms.GroupBox();
            this.pnlEquipProperties.SuspendLayout();
            this.pnlScannedEquip.SuspendLayout();
            this.pnlSavedEquip.SuspendLayout();
            this.grpManager.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtName
            // 
            this.txtName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtName.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtName.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtName.Location = new System.Drawing.Point(120, 25);
            this.txtName.MaxLength = 50;
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(342, 22);
            this.txtName.TabIndex = 1;
            this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
            this.txtName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtName_KeyPress);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.Black;
            this.label4.Location = new System.Drawing.Point(35, 29);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(79, 14);
            this.label4.TabIndex = 14;
            this.label4.Text = "Scan Barcode :";
            // 
            // pnlEquipProperties
            // 
            this.pnlEquipProperties.Controls.Add(this.cboEquipmentSubType);
            this.pnlEquipProperties.Controls.Add(this.lblEquipSubType);
            this.pnlEquipProperties.Controls.Add(this.label1);
            this.pnlEquipProperties.Controls.Add(this.cboEquipmentType);
            this.pnlEquipProperties.Controls.Add(this.label5);
            this.pnlEquipProperties.Controls.Add(this.txtLabel);
            this.pnlEquipProperties.Location = new System.Drawing.Point(30, 211);
            this.pnlEquipProperties.Name = "pnlEquipProperties";
            this.pnlEquipProperties.Size = new System.Drawing.Size(498, 61);
            this.pnlEquipProperties.TabIndex = 17;
            this.pnlEquipProperties.Visible = false;
            // 
            // cboEquipmentSubType
            // 
            this.cboEquipmentSubType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboEquipmentSubType.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboEquipmentSubType.FormattingEnabled = true;
            this.cboEquipmentSubType.Location = new System.Drawing.Point(349, 7);
            this.cboEquipmentSubType.Name = "cboEquipmentSubType";
            this.cboEquipmentSubType.Size = new System.Drawing.Size(140, 22);
            this.cboEquipmentSubType.TabIndex = 37;
            this.cboEquipmentSubType.SelectionChangeCommitted += new System.EventHandler(this.cboEquipmentSubType_SelectionChangeCommitted);
            // 
            // lblEquipSubType
            // 
            this.lblEquipSubType.AutoSize = true;
            this.lblEquipSubType.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEquipSubType.ForeColor = System.Drawing.Color.Black;
            this.lblEquipSubType.Location = new System.Drawing.Point(285, 10);
            this.lblEquipSubType.Name = "lblEquipSubType";
            this.lblEquipSubType.Size = new System.Drawing.Size(55, 14);
            this.lblEquipSubType.TabIndex = 36;
            this.lblEquipSubType.Text = "SubType :";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(60, 37);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(36, 14);
            this.label1.TabIndex = 35;
            this.label1.Text = "Label:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cboEquipmentType
            // 
            this.cboEquipmentType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboEquipmentType.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboEquipmentType.FormattingEnabled = true;
            this.cboEquipmentType.Location = new System.Drawing.Point(102, 7);
            this.cboEquipmentType.Name = "cboEquipmentType";
            this.cboEquipmentType.Size = new System.Drawing.Size(140, 22);
            this.cboEquipmentType.TabIndex = 34;
            this.cboEquipmentType.SelectionChangeCommitted += new System.EventHandler(this.txt_Leave);
            this.cboEquipmentType.SelectedIndexChanged += new System.EventHandler(this.cboEquipmentType_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.Color.Black;
            this.label5.Location = new System.Drawing.Point(3, 10);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(93, 14);
            this.label5.TabIndex = 33;
            this.label5.Text = "Equipment Type :";
            // 
            // txtLabel
            // 
            this.txtLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtLabel.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtLabel.Location = new System.Drawing.Point(102, 35);
            this.txtLabel.Name = "txtLabel";
            this.txtLabel.Size = new System.Drawing.Size(387, 22);
            this.txtLabel.TabIndex = 30;
            this.txtLabel.Leave += new System.EventHandler(this.txt_Leave);
            // 
            // btnBarcodeGo
            // 
            this.btnBarcodeGo.Enabled = false;
            this.btnBarcodeGo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBarcodeGo.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBarcodeGo.Location = new System.Drawing.Point(468, 25);
            this.btnBarcodeGo.Name = "btnBarcodeGo";
            this.btnBarcodeGo.Size = new System.Drawing.Size(51, 22);
            this.btnBarcodeGo.TabIndex = 18;
            this.btnBarcodeGo.Text = "Go";
            this.btnBarcodeGo.UseVisualStyleBackColor = true;
            this.btnBarcodeGo.Click += new System.EventHandler(this.btnBarcodeGo_Click);
            // 
            // lblMesssage
            // 
            this.lblMesssage.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMesssage.ForeColor = System.Drawing.Color.Red;
            this.lblMesssage.Location = new System.Drawing.Point(12, 440);
            this.lblMesssage.Name = "lblMesssage";
            this.lblMesssage.Size = new System.Drawing.Size(478, 21);
            this.lblMesssage.TabIndex = 33;
            this.lblMesssage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlScannedEquip
            // 
            this.pnlScannedEquip.Controls.Add(this.label3);
            this.pnlScannedEquip.Controls.Add(this.lvScannedEquip);
            this.pnlScannedEquip.Controls.Add(this.btnAddScannedEquip);
            this.pnlScannedEquip.Location = new System.Drawing.Point(18, 53);
            this.pnlScannedEquip.Name = "pnlScannedEquip";
            this.pnlScannedEquip.Size = new System.Drawing.Size(510, 158);
            this.pnlScannedEquip.TabIndex = 37;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Location = new System.Drawing.Point(6, 6);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(141, 14);
            this.label3.TabIndex = 36;
            this.label3.Text = "Add from available assets :";
            // 
            // lvScannedEquip
            // 
            this.lvScannedEquip.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvScannedEquip.CheckBoxes = true;
            this.lvScannedEquip.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6});
            this.lvScannedEquip.FullRowSelect = true;
            this.lvScannedEquip.Location = new System.Drawing.Point(0, 26);
            this.lvScannedEquip.Name = "lvScannedEquip";
            this.lvScannedEquip.Size = new System.Drawing.Size(501, 93);
            this.lvScannedEquip.TabIndex = 34;
            this.lvScannedEquip.UseCompatibleStateImageBehavior = false;
            this.lvScannedEquip.View = System.Windows.Forms.View.Details;
            this.lvScannedEquip.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView1_ItemSelectionChanged);
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Type";
            this.columnHeader4.Width = 175;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Barcode";
            this.columnHeader5.Width = 175;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "SubType";
            this.columnHeader6.Width = 125;
            // 
            // btnAddScannedEquip
            // 
            this.btnAddScannedEquip.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAddScannedEquip.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAddScannedEquip.Location = new System.Drawing.Point(414, 125);
            this.btnAddScannedEquip.Name = "btnAddScannedEquip";
            this.btnAddScannedEquip.Size = new System.Drawing.Size(87, 27);
            this.btnAddScannedEquip.TabIndex = 35;
            this.btnAddScannedEquip.Text = "Add";
            this.btnAddScannedEquip.UseVisualStyleBackColor = true;
            this.btnAddScannedEquip.Click += new System.EventHandler(this.btnAddScannedEquip_Click);
            // 
            // pnlSavedEquip
            // 
            this.pnlSavedEquip.Controls.Add(this.btnClose);
            this.pnlSavedEquip.Controls.Add(this.btnSave);
            this.pnlSavedEquip.Controls.Add(this.txtNote);
            this.pnlSavedEquip.Controls.Add(this.label2);
            this.pnlSavedEquip.Controls.Add(this.listView1);
            this.pnlSavedEquip.Location = new System.Drawing.Point(18, 272);
            this.pnlSavedEquip.Name = "pnlSavedEquip";
            this.pnlSavedEquip.Size = new System.Drawing.Size(510, 168);
            this.pnlSavedEquip.TabIndex = 38;
            // 
            // btnClose
            // 
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(414, 132);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(87, 27);
            this.btnClose.TabIndex = 8;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnSave
            // 
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSave.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSave.Location = new System.Drawing.Point(321, 132);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(87, 27);
            this.btnSave.TabIndex = 9;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // txtNote
            // 
            this.txtNote.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNote.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNote.Location = new System.Drawing.Point(45, 132);
            this.txtNote.Multiline = true;
            this.txtNote.Name = "txtNote";
            this.txtNote.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNote.Size = new System.Drawing.Size(270, 27);
            this.txtNote.TabIndex = 31;
            this.txtNote.Visible = false;
            this.txtNote.Leave += new System.EventHandler(this.txt_Leave);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label2.Location = new System.Drawing.Point(10, 135);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 14);
            this.label2.TabIndex = 32;
            this.label2.Text = "Note:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.label2.Visible = false;
            // 
            // listView1
            // 
            this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listView1.CheckBoxes = true;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.listView1.FullRowSelect = true;
            this.listView1.Location = new System.Drawing.Point(0, 9);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(501, 117);
            this.listView1.TabIndex = 16;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.List;
            this.listView1.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listView1_ItemChecked);
            this.listView1.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView1_ItemSelectionChanged);
            this.listView1.Click += new System.EventHandler(this.listView1_Click);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Type";
            this.columnHeader1.Width = 175;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Barcode";
            this.columnHeader2.Width = 175;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Label";
            this.columnHeader3.Width = 125;
            // 
            // grpManager
            // 
            this.grpManager.Controls.Add(this.pnlSavedEquip);
            this.grpManager.Controls.Add(this.pnlScannedEquip);
            this.grpManager.Controls.Add(this.lblMesssage);
            this.grpManager.Controls.Add(this.btnBarcodeGo);
            this.grpManager.Controls.Add(this.pnlEquipProperties);
            this.grpManager.Controls.Add(this.label4);
            this.grpManager.Controls.Add(this.txtName);
            this.grpManager.Font = new System.Drawing.Font("Calibri", 11.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpManager.ForeColor = System.Drawing.Color.SteelBlue;
            this.grpManager.Location = new System.Drawing.Point(11, 10);
            this.grpManager.Name = "grpManager";
            this.grpManager.Size = new System.Drawing.Size(532, 474);
            this.grpManager.TabIndex = 10;
            this.grpManager.TabStop = false;
            this.grpManager.Text = "Scan Equipment";
            // 
            // frmEquipmentManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(555, 495);
            this.Controls.Add(this.grpManager);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmEquipmentManager";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Scan your assets";
            this.Load += new System.EventHandler(this.frmEquipmentManager_Load);
            this.pnlEquipProperties.ResumeLayout(false);
            this.pnlEquipProperties.PerformLayout();
            this.pnlScannedEquip.ResumeLayout(false);
            this.pnlScannedEquip.PerformLayout();
            this.pnlSavedEquip.ResumeLayout(false);
            this.pnlSavedEquip.PerformLayout();
            this.grpManager.ResumeLayout(false);
            this.grpManager.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel pnlEquipProperties;
        private System.Windows.Forms.ComboBox cboEquipmentSubType;
        private System.Windows.Forms.Label lblEquipSubType;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cboEquipmentType;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtLabel;
        private System.Windows.Forms.Button btnBarcodeGo;
        private System.Windows.Forms.Label lblMesssage;
        private System.Windows.Forms.Panel pnlScannedEquip;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListView lvScannedEquip;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.Button btnAddScannedEquip;
        private System.Windows.Forms.Panel pnlSavedEquip;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.TextBox txtNote;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.GroupBox grpManager;
    }
}
