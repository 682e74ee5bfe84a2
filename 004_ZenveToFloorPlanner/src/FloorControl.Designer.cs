using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace ZenveTo.FloorPlanner
{
    public partial class FloorControl : UserControl, IParentControl, IFloorPlannerControl
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FloorControl));
            this.imlShapes = new System.Windows.Forms.ImageList(this.components);
            this.pnlEdit = new System.Windows.Forms.Panel();
            this.pgEdit = new System.Windows.Forms.PropertyGrid();
            this.pnlEditHeader = new System.Windows.Forms.Panel();
            this.lblCloseEditPanel = new System.Windows.Forms.Label();
            this.lblEditHeader = new System.Windows.Forms.Label();
            this.pnlRoomMenus = new System.Windows.Forms.Panel();
            this.tsRoomMenu = new System.Windows.Forms.ToolStrip();
            this.tsRoomMenu_Hide = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsRoomMenu_Edit = new System.Windows.Forms.ToolStripButton();
            this.tsRoomMenu_Edit_Dimension = new System.Windows.Forms.ToolStripButton();
            this.tsRoomMenu_StraightWalls = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.tripOrientation = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.tstripWaterSource = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsRoomMenu_MM = new System.Windows.Forms.ToolStripButton();
            this.tsRoomMenu_MM_Delete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsRoomMenu_Copy = new System.Windows.Forms.ToolStripButton();
            this.tsRoomMenu_Delete = new System.Windows.Forms.ToolStripButton();
            this.tsBtnShape = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsRoomMenu_Equipment = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsRoomMenu_Equipment_Airmover = new System.Windows.Forms.ToolStripMenuItem();
            this.tsRoomMenu_Equipment_Dehu = new System.Windows.Forms.ToolStripMenuItem();
            this.tsRoomMenu_Equipment_RescueMat = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsctripScanEquipment = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsRoomMenu_Lock = new System.Windows.Forms.ToolStripButton();
            this.tsRoomMenu_ShowAngles = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.tstipContextMenu = new System.Windows.Forms.ToolStripDropDownButton();
            this.pbEdit = new System.Windows.Forms.PictureBox();
            this.pnlEdit.SuspendLayout();
            this.pnlEditHeader.SuspendLayout();
            this.pnlRoomMenus.SuspendLayout();
            this.tsRoomMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // imlShapes
            // 
            this.imlShapes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlShapes.ImageStream")));
            this.imlShapes.TransparentColor = System.Drawing.Color.Transparent;
            this.imlShapes.Images.SetKeyName(0, "33.png");
            this.imlShapes.Images.SetKeyName(1, "ok6.jpg");
            this.imlShapes.Images.SetKeyName(2, "close.jpg");
            this.imlShapes.Images.SetKeyName(3, "lock.jpg");
            // 
            // pnlEdit
            // 
            this.pnlEdit.BackColor = System.Drawing.Color.White;
            this.pnlEdit.Controls.Add(this.pgEdit);
            this.pnlEdit.Controls.Add(this.pnlEditHeader);
            this.pnlEdit.Location = new System.Drawing.Point(35, 38);
            this.pnlEdit.Name = "pnlEdit";
            this.pnlEdit.Size = new System.Drawing.Size(225, 237);
            this.pnlEdit.TabIndex = 4;
            this.pnlEdit.Visible = false;
            // 
            // pgEdit
            // 
            this.pgEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgEdit.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pgEdit.HelpVisible = false;
            this.pgEdit.LineColor = System.Drawing.Color.Gainsboro;
            this.pgEdit.Location = new System.Drawing.Point(0, 20);
            this.pgEdit.Name = "pgEdit";
            this.pgEdit.Size = new System.Drawing.Size(225, 217);
            this.pgEdit.TabIndex = 1;
            this.pgEdit.ToolbarVisible = false;
            // 
            // pnlEditHeader
            // 
            this.pnlEditHeader.BackgroundImage = global::ZenveTo.FloorPlanner.Properties.Resources.blueheader;
            this.pnlEditHeader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlEditHeader.Controls.Add(this.lblCloseEditPanel);
            this.pnlEditHeader.Controls.Add(this.lblEditHeader);
            this.pnlEditHeader.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pnlEditHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlEditHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlEditHeader.Name = "pnlEditHeader";
            this.pnlEditHeader.Size = new System.Drawing.Size(225, 20);
            this.pnlEditHeader.TabIndex = 0;
            this.pnlEditHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnlEditHeader_MouseDown);
            this.pnlEditHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnlEditHeader_MouseMove);
            // 
            // lblCloseEditPanel
            // 
            this.lblCloseEditPanel.AutoSize = true;
            this.lblCloseEditPanel.BackColor = System.Drawing.Color.Transparent;
            this.lblCloseEditPanel.Font = new System.Drawing.Font("Calibri", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCloseEditPanel.ForeColor = System.Drawing.Color.LightBlue;
            this.lblCloseEditPanel.Location = new System.Drawing.Point(203, -6);
            this.lblCloseEditPanel.Name = "lblCloseEditPanel";
            this.lblCloseEditPanel.Size = new System.Drawing.Size(26, 29);
            this.lblCloseEditPanel.TabIndex = 2;
            this.lblCloseEditPanel.Text = "X";
            this.lblCloseEditPanel.Click += new System.EventHandler(this.lblCloseEditPanel_Click);
            // 
            // lblEditHeader
            // 
            this.lblEditHeader.AutoSize = true;
            this.lblEditHeader.BackColor = System.Drawing.Color.Transparent;
            this.lblEditHeader.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEditHeader.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lblEditHeader.Location = new System.Drawing.Point(0, -1);
            this.lblEditHeader.Name = "lblEditHeader";
            this.lblEditHeader.Size = new System.Drawing.Size(78, 19);
            this.lblEditHeader.TabIndex = 1;
            this.lblEditHeader.Text = "Edit Wall1";
            // 
            // pnlRoomMenus
            // 
            this.pnlRoomMenus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlRoomMenus.Controls.Add(this.tsRoomMenu);
            this.pnlRoomMenus.Location = new System.Drawing.Point(305, 103);
            this.pnlRoomMenus.Name = "pnlRoomMenus";
            this.pnlRoomMenus.Size = new System.Drawing.Size(153, 530);
            this.pnlRoomMenus.TabIndex = 7;
            // 
            // tsRoomMenu
            // 
            this.tsRoomMenu.BackColor = System.Drawing.Color.AliceBlue;
            this.tsRoomMenu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsRoomMenu.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsRoomMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tsRoomMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsRoomMenu_Hide,
            this.toolStripSeparator5,
            this.tsRoomMenu_Edit,
            this.tsRoomMenu_Edit_Dimension,
            this.tsRoomMenu_StraightWalls,
            this.toolStripButton1,
            this.tripOrientation,
            this.tstripWaterSource,
            this.toolStripSeparator4,
            this.tsRoomMenu_MM,
            this.tsRoomMenu_MM_Delete,
            this.toolStripSeparator3,
            this.tsRoomMenu_Copy,
            this.tsRoomMenu_Delete,
            this.tsBtnShape,
            this.toolStripSeparator2,
            this.tsRoomMenu_Equipment,
            this.tsctripScanEquipment,
            this.toolStripSeparator1,
            this.tsRoomMenu_Lock,
            this.tsRoomMenu_ShowAngles,
            this.toolStripSeparator6,
            this.tstipContextMenu});
            this.tsRoomMenu.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.tsRoomMenu.Location = new System.Drawing.Point(0, 0);
            this.tsRoomMenu.Name = "tsRoomMenu";
            this.tsRoomMenu.Size = new System.Drawing.Size(151, 528);
            this.tsRoomMenu.TabIndex = 0;
            this.tsRoomMenu.Text = "toolStrip1";
            // 
            // tsRoomMenu_Hide
            // 
            this.tsRoomMenu_Hide.Checked = true;
            this.tsRoomMenu_Hide.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsRoomMenu_Hide.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsRoomMenu_Hide.Image = global::ZenveTo.FloorPlanner.Properties.Resources.Delete;
            this.tsRoomMenu_Hide.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tsRoomMenu_Hide.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsRoomMenu_Hide.Name = "tsRoomMenu_Hide";
            this.tsRoomMenu_Hide.Size = new System.Drawing.Size(149, 24);
            this.tsRoomMenu_Hide.Text = "Hide";
            this.tsRoomMenu_Hide.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tsRoomMenu_Hide.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.tsRoomMenu_Hide.Click += new System.EventHandler(this.tsRoomMenu_Hide_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(149, 6);
            // 
            // tsRoomMenu_Edit
            // 
            this.tsRoomMenu_Edit.Image = global::ZenveTo.FloorPlanner.Properties.Resources.Edit;
            this.tsRoomMenu_Edit.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.tsRoomMenu_Edit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsRoomMenu_Edit.Name = "tsRoomMenu_Edit";
            this.tsRoomMenu_Edit.Size = new System.Drawing.Size(149, 24);
            this.tsRoomMenu_Edit.Text = "Edit";
            this.tsRoomMenu_Edit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsRoomMenu_Edit.Click += new System.EventHandler(this.tsRoomMenu_Edit_Click);
            // 
            // tsRoomMenu_Edit_Dimension
            // 
            this.tsRoomMenu_Edit_Dimension.Image = global::ZenveTo.FloorPlanner.Properties.Resources.Dimension;
            this.tsRoomMenu_Edit_Dimension.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.tsRoomMenu_Edit_Dimension.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsRoomMenu_Edit_Dimension.Name = "tsRoomMenu_Edit_Dimension";
            this.tsRoomMenu_Edit_Dimension.Size = new System.Drawing.Size(149, 24);
            this.tsRoomMenu_Edit_Dimension.Text = "Edit Dimensions";
            this.tsRoomMenu_Edit_Dimension.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsRoomMenu_Edit_Dimension.Click += new System.EventHandler(this.tsRoomMenu_Edit_Dimension_Click);
            // 
            // tsRoomMenu_StraightWalls
            // 
            this.tsRoomMenu_StraightWalls.Image = global::ZenveTo.FloorPlanner.Properties.Resources.VerticalLine;
            this.tsRoomMenu_StraightWalls.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.tsRoomMenu_StraightWalls.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsRoomMenu_StraightWalls.Name = "tsRoomMenu_StraightWalls";
            this.tsRoomMenu_StraightWalls.Size = new System.Drawing.Size(149, 24);
            this.tsRoomMenu_StraightWalls.Text = "Straighten Wall(s)";
            this.tsRoomMenu_StraightWalls.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsRoomMenu_StraightWalls.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
            this.tsRoomMenu_StraightWalls.Click += new System.EventHandler(this.tsRoomMenu_StraightWalls_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Image = global::ZenveTo.FloorPlanner.Properties.Resources.VerticalLine;
            this.toolStripButton1.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(149, 24);
            this.toolStripButton1.Text = "Merge Walls";
            this.toolStripButton1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripButton1.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
            this.toolStripButton1.Visible = false;
            this.toolStripButton1.Click += new System.EventHandler(this.tsRoomMenu_MergeWalls_Click);
            // 
            // tripOrientation
            // 
            this.tripOrientation.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2,
            this.toolStripMenuItem3,
            this.toolStripSeparator7,
            this.toolStripMenuItem4,
            this.toolStripMenuItem5});
            this.tripOrientation.Image = global::ZenveTo.FloorPlanner.Properties.Resources.Rotation;
            this.tripOrientation.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tripOrientation.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tripOrientation.Name = "tripOrientation";
            this.tripOrientation.Size = new System.Drawing.Size(149, 24);
            this.tripOrientation.Text = "Orientation";
            this.tripOrientation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tripOrientation.ToolTipText = "Allows to orient the current object";
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Image = global::ZenveTo.FloorPlanner.Properties.Resources.rotateClockwise;
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem2.Tag = CON_MNU_ROTATE90;
            this.toolStripMenuItem2.Text = "Rotate 90º Clockwise";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.tsRoomMenu_Rotate_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Image = global::ZenveTo.FloorPlanner.Properties.Resources.rotateAntiClockwise;
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem3.Tag = "-90";
            this.toolStripMenuItem3.Text = "Rotate 90º Counter Clockwise";
            this.toolStripMenuItem3.Click += new System.EventHandler(this.tsRoomMenu_Rotate_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(227, 6);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Image = global::ZenveTo.FloorPlanner.Properties.Resources.axis;
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem4.Tag = "X";
            this.toolStripMenuItem4.Text = "Mirror Vertically";
            this.toolStripMenuItem4.Click += new System.EventHandler(this.tsRoomMenu_MirrorImage_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Image = global::ZenveTo.FloorPlanner.Properties.Resources.axis;
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem5.Tag = "Y";
            this.toolStripMenuItem5.Text = "Mirror Horizontally";
            this.toolStripMenuItem5.Click += new System.EventHandler(this.tsRoomMenu_MirrorImage_Click);
            // 
            // tstripWaterSource
            // 
            this.tstripWaterSource.Image = global::ZenveTo.FloorPlanner.Properties.Resources.bubble_water_rain_icon;
            this.tstripWaterSource.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tstripWaterSource.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tstripWaterSource.Name = "tstripWaterSource";
            this.tstripWaterSource.Size = new System.Drawing.Size(149, 24);
            this.tstripWaterSource.Text = "Add Watersource";
            this.tstripWaterSource.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tstripWaterSource.Click += new System.EventHandler(this.tstripWaterSource_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(149, 6);
            this.toolStripSeparator4.Visible = false;
            // 
            // tsRoomMenu_MM
            // 
            this.tsRoomMenu_MM.Image = global::ZenveTo.FloorPlanner.Properties.Resources.MoistureMapping;
            this.tsRoomMenu_MM.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.tsRoomMenu_MM.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsRoomMenu_MM.Name = "tsRoomMenu_MM";
            this.tsRoomMenu_MM.Size = new System.Drawing.Size(149, 24);
            this.tsRoomMenu_MM.Tag = "MM";
            this.tsRoomMenu_MM.Text = "Moisture Map Readings";
            this.tsRoomMenu_MM.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsRoomMenu_MM.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
            this.tsRoomMenu_MM.Visible = false;
            this.tsRoomMenu_MM.Click += new System.EventHandler(this.tsRoomMenu_Click);
            // 
            // tsRoomMenu_MM_Delete
            // 
            this.tsRoomMenu_MM_Delete.Image = global::ZenveTo.FloorPlanner.Properties.Resources.Delete1;
            this.tsRoomMenu_MM_Delete.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.tsRoomMenu_MM_Delete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsRoomMenu_MM_Delete.Name = "tsRoomMenu_MM_Delete";
            this.tsRoomMenu_MM_Delete.Size = new System.Drawing.Size(149, 24);
            this.tsRoomMenu_MM_Delete.Tag = "MMR";
            this.tsRoomMenu_MM_Delete.Text = "Remove Moisture Map";
            this.tsRoomMenu_MM_Delete.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsRoomMenu_MM_Delete.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
            this.tsRoomMenu_MM_Delete.Visible = false;
            this.tsRoomMenu_MM_Delete.Click += new System.EventHandler(this.tsRoomMenu_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(149, 6);
            // 
            // tsRoomMenu_Copy
            // 
            this.tsRoomMenu_Copy.Image = global::ZenveTo.FloorPlanner.Properties.Resources.CopyRoom;
            this.tsRoomMenu_Copy.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.tsRoomMenu_Copy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsRoomMenu_Copy.Name = "tsRoomMenu_Copy";
            this.tsRoomMenu_Copy.Size = new System.Drawing.Size(149, 24);
            this.tsRoomMenu_Copy.Text = "Copy";
            this.tsRoomMenu_Copy.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsRoomMenu_Copy.Click += new System.EventHandler(this.tsRoomMenu_Copy_Click);
            // 
            // tsRoomMenu_Delete
            // 
            this.tsRoomMenu_Delete.Image = global::ZenveTo.FloorPlanner.Properties.Resources.Delete1;
            this.tsRoomMenu_Delete.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.tsRoomMenu_Delete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsRoomMenu_Delete.Name = "tsRoomMenu_Delete";
            this.tsRoomMenu_Delete.Size = new System.Drawing.Size(149, 24);
            this.tsRoomMenu_Delete.Text = "Delete";
            this.tsRoomMenu_Delete.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsRoomMenu_Delete.Click += new System.EventHandler(this.tsRoomMenu_Delete_Click);
            // 
            // tsBtnShape
            // 
            this.tsBtnShape.Image = global::ZenveTo.FloorPlanner.Properties.Resources.Ceiling_And_Floor;
            this.tsBtnShape.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.tsBtnShape.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnShape.Name = "tsBtnShape";
            this.tsBtnShape.Size = new System.Drawing.Size(149, 24);
            this.tsBtnShape.Text = "Add to my shapes";
            this.tsBtnShape.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsBtnShape.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
            this.tsBtnShape.Click += new System.EventHandler(this.tsBtnShape_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(149, 6);
            // 
            // tsRoomMenu_Equipment
            // 
            this.tsRoomMenu_Equipment.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsRoomMenu_Equipment_Airmover,
            this.tsRoomMenu_Equipment_Dehu,
            this.tsRoomMenu_Equipment_RescueMat,
            this.toolStripMenuItem1});
            this.tsRoomMenu_Equipment.Image = global::ZenveTo.FloorPlanner.Properties.Resources.ToolBox;
            this.tsRoomMenu_Equipment.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.tsRoomMenu_Equipment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsRoomMenu_Equipment.Name = "tsRoomMenu_Equipment";
            this.tsRoomMenu_Equipment.Size = new System.Drawing.Size(149, 24);
            this.tsRoomMenu_Equipment.Text = "Equipment";
            this.tsRoomMenu_Equipment.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tsRoomMenu_Equipment_Airmover
            // 
            this.tsRoomMenu_Equipment_Airmover.BackColor = System.Drawing.SystemColors.Control;
            this.tsRoomMenu_Equipment_Airmover.Name = "tsRoomMenu_Equipment_Airmover";
            this.tsRoomMenu_Equipment_Airmover.Size = new System.Drawing.Size(143, 22);
            this.tsRoomMenu_Equipment_Airmover.Tag = "AirMover";
            this.tsRoomMenu_Equipment_Airmover.Text = "Airmover";
            this.tsRoomMenu_Equipment_Airmover.Click += new System.EventHandler(this.tsRoom_Equipment_Click);
            // 
            // tsRoomMenu_Equipment_Dehu
            // 
            this.tsRoomMenu_Equipment_Dehu.BackColor = System.Drawing.SystemColors.Control;
            this.tsRoomMenu_Equipment_Dehu.Name = "tsRoomMenu_Equipment_Dehu";
            this.tsRoomMenu_Equipment_Dehu.Size = new System.Drawing.Size(143, 22);
            this.tsRoomMenu_Equipment_Dehu.Tag = "Dehumidifier";
            this.tsRoomMenu_Equipment_Dehu.Text = "Dehumidifier";
            this.tsRoomMenu_Equipment_Dehu.Click += new System.EventHandler(this.tsRoom_Equipment_Click);
            // 
            // tsRoomMenu_Equipment_RescueMat
            // 
            this.tsRoomMenu_Equipment_RescueMat.BackColor = System.Drawing.SystemColors.Control;
            this.tsRoomMenu_Equipment_RescueMat.Name = "tsRoomMenu_Equipment_RescueMat";
            this.tsRoomMenu_Equipment_RescueMat.Size = new System.Drawing.Size(143, 22);
            this.tsRoomMenu_Equipment_RescueMat.Tag = "RescueMat";
            this.tsRoomMenu_Equipment_RescueMat.Text = "Rescue Mat";
            this.tsRoomMenu_Equipment_RescueMat.Click += new System.EventHandler(this.tsRoom_Equipment_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(143, 22);
            this.toolStripMenuItem1.Tag = "AirScrubber";
            this.toolStripMenuItem1.Text = "Air Scrubber";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.tsRoom_Equipment_Click);
            // 
            // tsctripScanEquipment
            // 
            this.tsctripScanEquipment.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem6,
            this.toolStripMenuItem7});
            this.tsctripScanEquipment.Image = global::ZenveTo.FloorPlanner.Properties.Resources.ToolBox;
            this.tsctripScanEquipment.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsctripScanEquipment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsctripScanEquipment.Name = "tsctripScanEquipment";
            this.tsctripScanEquipment.Size = new System.Drawing.Size(149, 24);
            this.tsctripScanEquipment.Text = "Scan Equipment";
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Image = global::ZenveTo.FloorPlanner.Properties.Resources.ToolBox;
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(181, 22);
            this.toolStripMenuItem6.Tag = "0";
            this.toolStripMenuItem6.Text = "Scan in Equipment";
            this.toolStripMenuItem6.Click += new System.EventHandler(this.tsRoomMenu_EquipmentManagement);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Image = global::ZenveTo.FloorPlanner.Properties.Resources.ToolBox;
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(181, 22);
            this.toolStripMenuItem7.Tag = "1";
            this.toolStripMenuItem7.Text = "Scan out Equipment";
            this.toolStripMenuItem7.Click += new System.EventHandler(this.tsRoomMenu_EquipmentManagement);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(149, 6);
            // 
            // tsRoomMenu_Lock
            // 
            this.tsRoomMenu_Lock.Image = global::ZenveTo.FloorPlanner.Properties.Resources.lock5;
            this.tsRoomMenu_Lock.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.tsRoomMenu_Lock.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsRoomMenu_Lock.Name = "tsRoomMenu_Lock";
            this.tsRoomMenu_Lock.Size = new System.Drawing.Size(149, 24);
            this.tsRoomMenu_Lock.Text = "Lock/Unlock";
            this.tsRoomMenu_Lock.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsRoomMenu_Lock.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
            this.tsRoomMenu_Lock.Click += new System.EventHandler(this.tsRoomMenu_Lock_Click);
            // 
            // tsRoomMenu_ShowAngles
            // 
            this.tsRoomMenu_ShowAngles.Image = global::ZenveTo.FloorPlanner.Properties.Resources.Angle2;
            this.tsRoomMenu_ShowAngles.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.tsRoomMenu_ShowAngles.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsRoomMenu_ShowAngles.Name = "tsRoomMenu_ShowAngles";
            this.tsRoomMenu_ShowAngles.Size = new System.Drawing.Size(149, 24);
            this.tsRoomMenu_ShowAngles.Text = "Show/Hide Angles";
            this.tsRoomMenu_ShowAngles.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsRoomMenu_ShowAngles.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
            this.tsRoomMenu_ShowAngles.ToolTipText = "Show Angles";
            this.tsRoomMenu_ShowAngles.Click += new System.EventHandler(this.tsRoomMenu_ShowAngles_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(149, 6);
            // 
            // tstipContextMenu
            // 
            this.tstipContextMenu.Image = ((System.Drawing.Image)(resources.GetObject("tstipContextMenu.Image")));
            this.tstipContextMenu.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.tstipContextMenu.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tstipContextMenu.Name = "tstipContextMenu";
            this.tstipContextMenu.Size = new System.Drawing.Size(149, 24);
            this.tstipContextMenu.Text = "Links";
            this.tstipContextMenu.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tstipContextMenu.DropDownOpened += new System.EventHandler(this.tstipContextMenu_DropDownOpened);
            // 
            // pbEdit
            // 
            this.pbEdit.Image = global::ZenveTo.FloorPlanner.Properties.Resources.Edit;
            this.pbEdit.Location = new System.Drawing.Point(129, 158);
            this.pbEdit.Name = "pbEdit";
            this.pbEdit.Size = new System.Drawing.Size(20, 20);
            this.pbEdit.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbEdit.TabIndex = 5;
            this.pbEdit.TabStop = false;
            this.pbEdit.Click += new System.EventHandler(this.pbEdit_Click);
            // 
            // FloorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.pnlRoomMenus);
            this.Controls.Add(this.pbEdit);
            this.Controls.Add(this.pnlEdit);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "FloorControl";
            this.Size = new System.Drawing.Size(753, 702);
            this.pnlEdit.ResumeLayout(false);
            this.pnlEditHeader.ResumeLayout(false);
            this.pnlEditHeader.PerformLayout();
            this.pnlRoomMenus.ResumeLayout(false);
            this.pnlRoomMenus.PerformLayout();
            this.tsRoomMenu.ResumeLayout(false);
            this.tsRoomMenu.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbEdit)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
