/*
 * Lists saved shapes as clickable preview items and lets the user rename or delete the selected
 * one. On load, each shape from the shape table becomes a tool strip item carrying a 60x60 preview
 * and the shape id in its Tag. Clicking an item stores it in SelectedItem, highlights it, copies
 * its name into the text box and enables editing. Save and Delete act on the shape row rebuilt
 * from that Tag. After a delete, selection falls back to the first remaining item. DbFactory must
 * be set before the form loads, since every data call uses it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZenveTo.FloorPlanner.DataUtil.Data;
using System.Collections.Generic;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.BaseClasses;
using ZenveTo.FloorPlanner.Properties;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace ZenveTo.FloorPlanner
{
    public class frmManageShapes : Form
    {
        private Panel panel1;
        private ToolStrip ts;
        private Label label1;
        private TextBox txtName;
        private Button btnSave;
        private Button btnClose;
        private Button btnDelete;
        private IContainer components = null;

        public frmManageShapes()
        {
            InitializeComponent();
        }

        #region Form events

        private void frmManageShapes_Load(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            PopulateShapes();
            Cursor = Cursors.Default;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set to true only by a rename or delete and never cleared here, so the caller can read it
        /// after closing to see whether any shape changed.
        /// </summary>
        public bool ItemChanged { get; set; }
        public ZenveTo.DataLayer.GenericDataFactory DbFactory { get; set; }
        #endregion

        #region Methods
        private void PopulateShapes()
        {
            try
            {
                // Enumerates the shapes stored under the list id
                // FloorPlannerCommonUtil.MyShapesListId.
                var shapeDA = new ShapeTable(FloorPlannerCommonUtil.MyShapesListId, DbFactory);

                foreach (var shape in shapeDA)
                {
                    FloorPlannerManager objFMAnager = new FloorPlannerManager();
                    objFMAnager.DBFactory = DbFactory;
                    // Shapes whose preview cannot be built are skipped entirely, so they can't be
                    // renamed or deleted from this form.
                    if ((objFMAnager.CreateShapeBitmap(shape.Id, 60, 60)))
                    {
                        var item = new ToolStripMenuItem();
                        item.Name = "tsDpdShapes" + shape.Id;
                        item.ImageScaling = ToolStripItemImageScaling.None;
                        item.Image = objFMAnager.Bitmap;
                        item.Text = shape.Name;                                    
                        item.ImageAlign = ContentAlignment.MiddleLeft;
                        item.TextAlign = ContentAlignment.MiddleLeft;
                        ts.Items.Add(item);
                        // GetShapeRow reads this id back with ToString to load the stored row.
                        item.Tag = shape.Id;
                        item.Click += new EventHandler(shapeMenuItem_Click);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                // Runs even if loading threw part way, so whatever items were added still get a
                // default selection.
                SelectDefaultItem();
            }

        }

        #endregion

        #region Custom functions

        /// <summary>
        /// Null until an item is chosen; SelectDefaultItem clears it before picking the first item.
        /// </summary>
        private ToolStripMenuItem SelectedItem { get; set; }

        /// <summary>
        /// If the cast fails, SelectedItem keeps its old value, yet OnSelectedItemChanged still
        /// runs from the finally block.
        /// </summary>
        private void shapeMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Change the backcolor of all items to blank (including the selected one).

                foreach (ToolStripItem availItem in ts.Items)
                    availItem.BackColor = Color.WhiteSmoke;

                // Now change backcolor of currently selected item.

                SelectedItem = (ToolStripMenuItem)sender;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                OnSelectedItemChanged();
            }
        }

        /// <summary>
        /// With an empty strip, ts.Items[0] throws and is logged, leaving SelectedItem null and the
        /// edit controls disabled by Reset(false).
        /// </summary>
        private void SelectDefaultItem()
        {
            try
            {
                SelectedItem = null;
                Reset(false);
                shapeMenuItem_Click(ts.Items[0], null);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// True enables the name box and Save and shows Delete; false disables them and also clears
        /// the name.
        /// </summary>
        private void Reset(bool value)
        {
            txtName.Enabled = value;
            btnSave.Enabled = value;
            btnDelete.Visible = value;

            if (!value)
                txtName.Text = string.Empty;
        }
        private ShapeRow GetShapeRow()
        {
            try
            {
                // A null SelectedItem or failed load is logged and ends in the null return below,
                // which callers check.
                return new ShapeRow(SelectedItem.Tag.ToString(), DbFactory);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }

        #endregion

        private void OnSelectedItemChanged()
        {
            try
            {

                Reset(false);
                SelectedItem.BackColor = Color.RoyalBlue;
                txtName.Text = SelectedItem.Text;
                // Reached only if the lines above succeed, so a null SelectedItem leaves the
                // editing controls disabled and the name empty.
                Reset(true);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (SelectedItem != null)
                {
                    // Set before anything is removed, so it stays true even if the removal below
                    // fails.
                    ItemChanged = true;

                    var shape = GetShapeRow();

                    if (shape != null)
                    {
                        // A failure clearing walls or properties is logged here so that
                        // shape.Remove still runs.
                        try
                        {
                            shape.Walls.RemoveAll();
                            shape.Properties.RemoveAll();
                        }
                        catch (Exception ex)
                        {
                            ex.LogThis();
                        }

                        shape.Remove();
                    }

                    // The item leaves the list even when GetShapeRow returned null and nothing was
                    // removed from storage.
                    ts.Items.Remove(SelectedItem);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                SelectDefaultItem();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (SelectedItem != null)
                {
                    // A whitespace-only name is rejected, but the saved name is the untrimmed
                    // text, so " Hall " is stored with its spaces.
                    if (string.Empty.Equals(txtName.Text.Trim()))
                    {
                        MessageBox.Show("Please enter name.", FloorPlannerConstants.MessageBoxCaption);
                        txtName.Focus();
                        return;
                    }

                    var shape = GetShapeRow();
                    if (shape != null)
                    {
                        shape.Name = txtName.Text;
                        shape.Save();
                        // Updated only after Save returns, so a failed save leaves the old caption
                        // in the list.
                        SelectedItem.Text = txtName.Text;
                        ItemChanged = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Delete starts hidden and the name box and Save start disabled until a selection calls
        /// Reset(true); names are capped at 50 characters.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.ts = new ToolStrip();
            this.label1 = new Label();
            this.txtName = new TextBox();
            this.btnSave = new Button();
            this.btnClose = new Button();
            this.btnDelete = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.ts);
            this.panel1.Location = new Point(0, 37);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(281, 233);
            this.panel1.TabIndex = 0;
            // 
            // ts
            // 
            this.ts.BackColor = Color.WhiteSmoke;
            this.ts.CanOverflow = false;
            this.ts.Font = new Font("Calibri", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.ts.GripStyle = ToolStripGripStyle.Hidden;
            this.ts.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.ts.Location = new Point(0, 0);
            this.ts.Name = "ts";
            this.ts.Size = new Size(279, 102);
            this.ts.TabIndex = 0;
            this.ts.Text = "toolStrip1";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Calibri", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(5, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(37, 14);
            this.label1.TabIndex = 1;
            this.label1.Text = "Name";
            // 
            // txtName
            // 
            this.txtName.BorderStyle = BorderStyle.FixedSingle;
            this.txtName.Enabled = false;
            this.txtName.Location = new Point(53, 9);
            this.txtName.MaxLength = 50;
            this.txtName.Name = "txtName";
            this.txtName.Size = new Size(133, 20);
            this.txtName.TabIndex = 4;
            // 
            // btnSave
            // 
            this.btnSave.Enabled = false;
            this.btnSave.FlatStyle = FlatStyle.Flat;
            this.btnSave.Font = new Font("Calibri", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnSave.Location = new Point(193, 3);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(87, 27);
            this.btnSave.TabIndex = 8;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.FlatStyle = FlatStyle.Flat;
            this.btnClose.Font = new Font("Calibri", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new Point(194, 276);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(87, 27);
            this.btnClose.TabIndex = 7;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.FlatStyle = FlatStyle.Flat;
            this.btnDelete.Font = new Font("Calibri", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnDelete.Location = new Point(101, 276);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(87, 27);
            this.btnDelete.TabIndex = 9;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Visible = false;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            // 
            // frmManageShapes
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 310);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "frmManageShapes";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Manage Shapes";
            this.Load += new EventHandler(this.frmManageShapes_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
