namespace ZenveTo.FloorPlanner
{
    partial class ZenveToFloorPlanner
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tsFloorPlanner = new System.Windows.Forms.ToolStrip();
            this.tsbWalls = new System.Windows.Forms.ToolStripButton();
            this.tsbRoom = new System.Windows.Forms.ToolStripButton();
            this.tsbStairway = new System.Windows.Forms.ToolStripButton();
            this.tsbDoor = new System.Windows.Forms.ToolStripButton();
            this.tsbWindow = new System.Windows.Forms.ToolStripButton();
            this.tsbRemoveWall = new System.Windows.Forms.ToolStripButton();
            this.tsbOffset = new System.Windows.Forms.ToolStripButton();
            this.tsbPartitionWall = new System.Windows.Forms.ToolStripButton();
            this.tsbLine = new System.Windows.Forms.ToolStripButton();
            this.tsbText = new System.Windows.Forms.ToolStripButton();
            this.tsddEquipment = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsmiAirMover = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDehumidifier = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDesiccant = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiRescueMat = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbDryingChamber = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsddShapes = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsmiMyShapes = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbUndo = new System.Windows.Forms.ToolStripButton();
            this.tsbCopy = new System.Windows.Forms.ToolStripButton();
            this.tsbPaste = new System.Windows.Forms.ToolStripButton();
            this.tsddZoom = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsddMakeSpace = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsmiSpaceLeft = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSpaceTop = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSpaceRight = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSpaceBottom = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlFloorPlanContainer = new System.Windows.Forms.Panel();
            this.floorControl = new ZenveTo.FloorPlanner.FloorControl();
            this.tsFloorPlanner.SuspendLayout();
            this.pnlFloorPlanContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsFloorPlanner
            // 
            this.tsFloorPlanner.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsFloorPlanner.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbWalls,
            this.tsbRoom,
            this.tsbStairway,
            this.tsbDoor,
            this.tsbWindow,
            this.tsbRemoveWall,
            this.tsbOffset,
            this.tsbPartitionWall,
            this.tsbLine,
            this.tsbText,
            this.tsddEquipment,
            this.tsbDryingChamber,
            this.toolStripSeparator1,
            this.tsddShapes,
            this.tsbUndo,
            this.tsbCopy,
            this.tsbPaste,
            this.tsddZoom,
            this.tsddMakeSpace});
            this.tsFloorPlanner.Location = new System.Drawing.Point(0, 0);
            this.tsFloorPlanner.Name = "tsFloorPlanner";
            this.tsFloorPlanner.Size = new System.Drawing.Size(900, 25);
            this.tsFloorPlanner.TabIndex = 0;
            // 
            // tsbWalls
            // 
            this.tsbWalls.Image = global::ZenveTo.FloorPlanner.Properties.Resources.walls;
            this.tsbWalls.Name = "tsbWalls";
            this.tsbWalls.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedIrregularShape;
            this.tsbWalls.Text = "Walls";
            this.tsbWalls.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsbRoom
            // 
            this.tsbRoom.Name = "tsbRoom";
            this.tsbRoom.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedRoom;
            this.tsbRoom.Text = "Room";
            this.tsbRoom.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsbStairway
            // 
            this.tsbStairway.Name = "tsbStairway";
            this.tsbStairway.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedStairway;
            this.tsbStairway.Text = "Stair";
            this.tsbStairway.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsbDoor
            // 
            this.tsbDoor.Name = "tsbDoor";
            this.tsbDoor.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedDoor;
            this.tsbDoor.Text = "Door";
            this.tsbDoor.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsbWindow
            // 
            this.tsbWindow.Name = "tsbWindow";
            this.tsbWindow.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedWindow;
            this.tsbWindow.Text = "Window";
            this.tsbWindow.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsbRemoveWall
            // 
            this.tsbRemoveWall.Name = "tsbRemoveWall";
            this.tsbRemoveWall.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedRemoveWall;
            this.tsbRemoveWall.Text = "Opening";
            this.tsbRemoveWall.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsbOffset
            // 
            this.tsbOffset.Name = "tsbOffset";
            this.tsbOffset.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedOffset;
            this.tsbOffset.Text = "Offset";
            this.tsbOffset.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsbPartitionWall
            // 
            this.tsbPartitionWall.Image = global::ZenveTo.FloorPlanner.Properties.Resources.WallThickNess;
            this.tsbPartitionWall.Name = "tsbPartitionWall";
            this.tsbPartitionWall.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedWall;
            this.tsbPartitionWall.Text = "Partition";
            this.tsbPartitionWall.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsbLine
            // 
            this.tsbLine.Image = global::ZenveTo.FloorPlanner.Properties.Resources.Pen;
            this.tsbLine.Name = "tsbLine";
            this.tsbLine.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedLine;
            this.tsbLine.Text = "Line";
            this.tsbLine.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsbText
            // 
            this.tsbText.Image = global::ZenveTo.FloorPlanner.Properties.Resources.pen2;
            this.tsbText.Name = "tsbText";
            this.tsbText.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedText;
            this.tsbText.Text = "Text";
            this.tsbText.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsddEquipment
            // 
            this.tsddEquipment.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiAirMover,
            this.tsmiDehumidifier,
            this.tsmiDesiccant,
            this.tsmiRescueMat});
            this.tsddEquipment.Image = global::ZenveTo.FloorPlanner.Properties.Resources.ToolBox;
            this.tsddEquipment.Name = "tsddEquipment";
            this.tsddEquipment.Text = "Equipment";
            // 
            // tsmiAirMover
            // 
            this.tsmiAirMover.Name = "tsmiAirMover";
            this.tsmiAirMover.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedAirMoverAxial;
            this.tsmiAirMover.Text = "Airmover";
            this.tsmiAirMover.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsmiDehumidifier
            // 
            this.tsmiDehumidifier.Name = "tsmiDehumidifier";
            this.tsmiDehumidifier.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedDehumidifier;
            this.tsmiDehumidifier.Text = "Dehumidifier";
            this.tsmiDehumidifier.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsmiDesiccant
            // 
            this.tsmiDesiccant.Name = "tsmiDesiccant";
            this.tsmiDesiccant.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedDesiccant;
            this.tsmiDesiccant.Text = "Desiccant";
            this.tsmiDesiccant.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsmiRescueMat
            // 
            this.tsmiRescueMat.Name = "tsmiRescueMat";
            this.tsmiRescueMat.Tag = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants.ToolBarImageIndexes.SelectedRescueMat;
            this.tsmiRescueMat.Text = "Rescue Mat";
            this.tsmiRescueMat.Click += new System.EventHandler(this.tsbTool_Click);
            // 
            // tsbDryingChamber
            // 
            this.tsbDryingChamber.CheckOnClick = true;
            this.tsbDryingChamber.Image = global::ZenveTo.FloorPlanner.Properties.Resources.DC;
            this.tsbDryingChamber.Name = "tsbDryingChamber";
            this.tsbDryingChamber.Text = "Drying Chamber";
            this.tsbDryingChamber.Click += new System.EventHandler(this.tsbDryingChamber_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // tsddShapes
            // 
            this.tsddShapes.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiMyShapes});
            this.tsddShapes.Image = global::ZenveTo.FloorPlanner.Properties.Resources.Ceiling_And_Floor;
            this.tsddShapes.Name = "tsddShapes";
            this.tsddShapes.Text = "Shapes";
            // 
            // tsmiMyShapes
            // 
            this.tsmiMyShapes.Name = "tsmiMyShapes";
            this.tsmiMyShapes.Text = "My shapes...";
            this.tsmiMyShapes.Click += new System.EventHandler(this.tsmiMyShapes_Click);
            // 
            // tsbUndo
            // 
            this.tsbUndo.Enabled = false;
            this.tsbUndo.Image = global::ZenveTo.FloorPlanner.Properties.Resources.Undo;
            this.tsbUndo.Name = "tsbUndo";
            this.tsbUndo.Text = "Undo";
            this.tsbUndo.Click += new System.EventHandler(this.tsbUndo_Click);
            // 
            // tsbCopy
            // 
            this.tsbCopy.Enabled = false;
            this.tsbCopy.Image = global::ZenveTo.FloorPlanner.Properties.Resources.copy1;
            this.tsbCopy.Name = "tsbCopy";
            this.tsbCopy.Text = "Copy";
            this.tsbCopy.Click += new System.EventHandler(this.tsbCopy_Click);
            // 
            // tsbPaste
            // 
            this.tsbPaste.Enabled = false;
            this.tsbPaste.Image = global::ZenveTo.FloorPlanner.Properties.Resources.paste;
            this.tsbPaste.Name = "tsbPaste";
            this.tsbPaste.Text = "Paste";
            this.tsbPaste.Click += new System.EventHandler(this.tsbPaste_Click);
            // 
            // tsddZoom
            // 
            this.tsddZoom.Image = global::ZenveTo.FloorPlanner.Properties.Resources.Zoom3;
            this.tsddZoom.Name = "tsddZoom";
            this.tsddZoom.Text = "Zoom";
            // 
            // tsddMakeSpace
            // 
            this.tsddMakeSpace.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiSpaceLeft,
            this.tsmiSpaceTop,
            this.tsmiSpaceRight,
            this.tsmiSpaceBottom});
            this.tsddMakeSpace.Image = global::ZenveTo.FloorPlanner.Properties.Resources.MakeSpace;
            this.tsddMakeSpace.Name = "tsddMakeSpace";
            this.tsddMakeSpace.Text = "Make Space";
            // 
            // tsmiSpaceLeft
            // 
            this.tsmiSpaceLeft.Name = "tsmiSpaceLeft";
            this.tsmiSpaceLeft.Text = "Left";
            // 
            // tsmiSpaceTop
            // 
            this.tsmiSpaceTop.Name = "tsmiSpaceTop";
            this.tsmiSpaceTop.Text = "Top";
            // 
            // tsmiSpaceRight
            // 
            this.tsmiSpaceRight.Name = "tsmiSpaceRight";
            this.tsmiSpaceRight.Text = "Right";
            // 
            // tsmiSpaceBottom
            // 
            this.tsmiSpaceBottom.Name = "tsmiSpaceBottom";
            this.tsmiSpaceBottom.Text = "Bottom";
            // 
            // pnlFloorPlanContainer
            // 
            this.pnlFloorPlanContainer.AutoScroll = true;
            this.pnlFloorPlanContainer.Controls.Add(this.floorControl);
            this.pnlFloorPlanContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFloorPlanContainer.Location = new System.Drawing.Point(0, 25);
            this.pnlFloorPlanContainer.Name = "pnlFloorPlanContainer";
            this.pnlFloorPlanContainer.Size = new System.Drawing.Size(900, 575);
            this.pnlFloorPlanContainer.TabIndex = 1;
            // 
            // floorControl
            // 
            this.floorControl.Location = new System.Drawing.Point(0, 0);
            this.floorControl.Name = "floorControl";
            this.floorControl.Size = new System.Drawing.Size(1600, 1200);
            this.floorControl.TabIndex = 0;
            // 
            // ZenveToFloorPlanner
            // 
            this.Controls.Add(this.pnlFloorPlanContainer);
            this.Controls.Add(this.tsFloorPlanner);
            this.Name = "ZenveToFloorPlanner";
            this.Size = new System.Drawing.Size(900, 600);
            this.tsFloorPlanner.ResumeLayout(false);
            this.tsFloorPlanner.PerformLayout();
            this.pnlFloorPlanContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip tsFloorPlanner;
        private System.Windows.Forms.ToolStripButton tsbWalls;
        private System.Windows.Forms.ToolStripButton tsbRoom;
        private System.Windows.Forms.ToolStripButton tsbStairway;
        private System.Windows.Forms.ToolStripButton tsbDoor;
        private System.Windows.Forms.ToolStripButton tsbWindow;
        private System.Windows.Forms.ToolStripButton tsbRemoveWall;
        private System.Windows.Forms.ToolStripButton tsbOffset;
        private System.Windows.Forms.ToolStripButton tsbPartitionWall;
        private System.Windows.Forms.ToolStripButton tsbLine;
        private System.Windows.Forms.ToolStripButton tsbText;
        private System.Windows.Forms.ToolStripDropDownButton tsddEquipment;
        private System.Windows.Forms.ToolStripMenuItem tsmiAirMover;
        private System.Windows.Forms.ToolStripMenuItem tsmiDehumidifier;
        private System.Windows.Forms.ToolStripMenuItem tsmiDesiccant;
        private System.Windows.Forms.ToolStripMenuItem tsmiRescueMat;
        private System.Windows.Forms.ToolStripButton tsbDryingChamber;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripDropDownButton tsddShapes;
        private System.Windows.Forms.ToolStripMenuItem tsmiMyShapes;
        private System.Windows.Forms.ToolStripButton tsbUndo;
        private System.Windows.Forms.ToolStripButton tsbCopy;
        private System.Windows.Forms.ToolStripButton tsbPaste;
        private System.Windows.Forms.ToolStripDropDownButton tsddZoom;
        private System.Windows.Forms.ToolStripDropDownButton tsddMakeSpace;
        private System.Windows.Forms.ToolStripMenuItem tsmiSpaceLeft;
        private System.Windows.Forms.ToolStripMenuItem tsmiSpaceTop;
        private System.Windows.Forms.ToolStripMenuItem tsmiSpaceRight;
        private System.Windows.Forms.ToolStripMenuItem tsmiSpaceBottom;
        internal System.Windows.Forms.Panel pnlFloorPlanContainer;
        private ZenveTo.FloorPlanner.FloorControl floorControl;
    }
}
