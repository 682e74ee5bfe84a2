/*
 * Edits what was drawn through the planner's own room menu, edit panel and dialogs, mostly on the
 * room AddRoom places at (100,100), selected by a click at (170,170). Modal dialogs block the
 * click that opens them, so each test registers its answer with WhenDialog or AnswerAll first; a
 * timer then runs that answer inside the dialog's message loop. Results are checked on the live
 * objects or through Reloaded. Protected WinForms handlers such as OnLeave, OnDoubleClick and
 * OnSelectionChangeCommitted are invoked by reflection where a user's action would raise them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ZenveTo.Common.Utils;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using Xunit;

namespace ZenveTo.FloorPlanner.Tests
{
    /// <summary>Editing what is drawn, through the room menu, the object menu ("Links"), the edit panel and the dialogs.</summary>
    public class EditingTests : FloorPlannerTest
    {
        /// <summary>
        /// The value is set through the property's TypeDescriptor, the same descriptor a
        /// PropertyGrid edits through, so the property's setter runs. An unknown name gives a null
        /// descriptor and a NullReferenceException.
        /// </summary>
        private static void SetProperty(object target, string name, object value)
        {
            TypeDescriptor.GetProperties(target)[name].SetValue(target, value);
        }

        [Fact]
        public void EquipmentIsPlacedInTheRoomFromTheRoomMenu()
        {
            IrregularShape room = AddRoom();
            Click(170, 170);
            // The first click selects the room, the menu item arms the air mover, and the second
            // click at the same spot places it as a child of the room.
            RoomMenu("tsRoomMenu_Equipment_Airmover").PerformClick();
            Click(170, 170);

            Assert.Single(room.ChildObjects.OfType<Equipment>());
            Assert.Single(Reloaded<Equipment>());
        }

        [Fact]
        public void EquipmentIsScannedInAndOutByBarcode()
        {
            IrregularShape room = AddRoom();
            // This is the barcode lookup. "ZZ-404" is unknown and returns null, "D-2" is a
            // dehumidifier, and any other code is an air mover carrying that barcode.
            Floor.GetEquipment = code => code == "ZZ-404" ? null : code == "D-2" ? new Dehumidifier(0, 0, "D", 100f) { Barcode = code }
                : (Equipment)new AirMover(AirMoverTypes.Standard, 0, 0, "A", 100f) { Barcode = code };
            Floor.AllEquipmentTypes = new[] { "DEHUMIDIFIER", "AIRMOVER" };
            // These are the subtypes offered for a chosen type: the AirMoverTypes names for air
            // movers and a single "Dehu 1" for anything else.
            Floor.SelectedEquipSubTypes = type => type == "AIRMOVER" ? Enum.GetNames(typeof(AirMoverTypes)).ToList() : new List<string> { "Dehu 1" };
            Equipment listed = FloorPlannerDataUtil.CreateEquipment("AIRMOVER", "A");
            listed.Barcode = "AM-5";
            // AM-5 is already on the scanned list, so it is brought in by ticking it, not by
            // scanning.
            Floor.AllScannedEquipmentList = new List<Equipment> { listed };
            // With the modified flag set, this fixed default time becomes StartedAt for the new
            // pieces, as the reload checks.
            PADResources.DefaultDateTime = new DateTime(2026, 12, 17, 8, 0, 0);
            PADResources.IsDateTimeModified = true;
            Click(170, 170);
            WhenDialog(dialog =>
            {
                ListView list = Find<ListView>(dialog, "listView1");
                // Each scan types a code and presses Go. It then pumps messages, for up to five
                // seconds, until listView1 shows a row with that code in its second column.
                Action<string> scan = barcode =>
                {
                    Find<TextBox>(dialog, "txtName").Text = barcode;
                    Find<Button>(dialog, "btnBarcodeGo").PerformClick();
                    WaitFor(() => list.Items.Cast<ListViewItem>().Any(item => item.SubItems[1].Text == barcode));
                };
                // Setting SelectedItem from code does not raise SelectionChangeCommitted in
                // WinForms, so the protected handler is invoked directly to run the dialog's
                // reaction to the choice.
                Action<string, string> choose = (name, value) =>
                {
                    ComboBox box = Find<ComboBox>(dialog, name);
                    box.SelectedItem = value;
                    typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
                };
                scan("D-2");
                // ZZ-404 is unknown to the lookup, yet the reload below finds it stored as an air
                // mover with subtype "Axial".
                scan("ZZ-404");
                choose("cboEquipmentType", "AIRMOVER");
                choose("cboEquipmentSubType", "Axial");
                scan("AM-1");
                TextBox label = Find<TextBox>(dialog, "txtLabel");
                label.Text = "L-7";
                // OnLeave is raised by hand so the label is taken as if the user had left the box.
                typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(label, new object[] { EventArgs.Empty });
                // The only row in the scanned list is AM-5. Ticking it and pressing the add button
                // brings it in with the scanned pieces.
                Find<ListView>(dialog, "lvScannedEquip").Items[0].Checked = true;
                Find<Button>(dialog, "btnAddScannedEquip").PerformClick();
                Find<Button>(dialog, "btnSave").PerformClick();
            });
            // toolStripMenuItem6 opens the scan-in dialog, which the WhenDialog answer above fills
            // and saves.
            RoomMenu("toolStripMenuItem6").PerformClick();
            Assert.IsType<AirMover>(room.ChildObjects.OfType<Equipment>().Single(equipment => equipment.Barcode == "ZZ-404"));
            PADResources.IsDateTimeModified = false;
            // Ordered by barcode, the stored pieces are AM-1, AM-5, D-2 and ZZ-404, so index 1 is
            // AM-5 and index 3 is ZZ-404. AM-1 carries label L-7 and subtype "Other".
            Equipment[] stored = Reloaded<Equipment>().OrderBy(equipment => equipment.Barcode).ToArray();
            Assert.Equal(PADResources.DefaultDateTime, DateTime.Parse(stored[1].StartedAt));
            Assert.Equal(new[] { "AM-1", "L-7", "Other", "ZZ-404", "Axial" }, new[] { stored[0].Barcode, stored[0].Label, stored[0].SubType, stored[3].Barcode, stored[3].SubType });

            string pulledOut = null;
            Floor.OnDeleting += (sender, e) => pulledOut = ((Equipment)e.AddedObject).Barcode;
            // (120,190) is inside the room but away from the placed equipment, so the room is
            // selected rather than one of the pieces.
            Click(120, 190); // clear of the pieces placed
            WhenDialog(dialog => Scan(dialog, "AM-1"));
            // toolStripMenuItem7 opens the scan-out dialog. Scanning AM-1 there removes it from
            // the room and from storage, and the other three stay in the order they were added.
            RoomMenu("toolStripMenuItem7").PerformClick();
            Assert.Equal(new[] { "D-2", "ZZ-404", "AM-5" }, room.ChildObjects.OfType<Equipment>().Select(equipment => equipment.Barcode));
            Assert.Equal(new[] { "AM-5", "D-2", "ZZ-404" }, Reloaded<Equipment>().Select(equipment => equipment.Barcode).OrderBy(code => code));
            Assert.Equal("AM-1", pulledOut);
        }

        /// <summary>
        /// After the i-th code, the loop waits until more than i rows are ticked, so each accepted
        /// scan must tick one row before the next code is typed.
        /// </summary>
        private static void Scan(Form dialog, params string[] barcodes)
        {
            ListView list = Find<ListView>(dialog, "listView1");
            for (int i = 0; i < barcodes.Length; i++)
            {
                Find<TextBox>(dialog, "txtName").Text = barcodes[i];
                Find<Button>(dialog, "btnBarcodeGo").PerformClick();
                WaitFor(() => list.Items.Cast<ListViewItem>().Count(item => item.Checked) > i);
            }
            Find<Button>(dialog, "btnSave").PerformClick();
        }

        [Fact]
        public void OneDehumidifierIsScannedIntoARoomAtATime()
        {
            IrregularShape room = AddRoom();
            Floor.GetEquipment = code => new Dehumidifier(0, 0, "D", 100f) { Barcode = code };
            Click(170, 170);
            // Two dehumidifiers are scanned in one pass, yet the room takes only one.
            WhenDialog(dialog => Scan(dialog, "D-1", "D-2"));
            RoomMenu("toolStripMenuItem6").PerformClick();

            Assert.Single(room.ChildObjects.OfType<Equipment>());
        }

        [Fact]
        public void PullOutWithNothingCheckedShowsItsPromptInsideTheDialog()
        {
            AddRoom();
            Click(170, 170);
            string prompt = null;
            bool inside = false;
            WhenDialog(dialog =>
            {
                Label message = Find<Label>(dialog, "lblMesssage");
                Find<Button>(dialog, "btnSave").PerformClick();
                prompt = message.Text;
                // The prompt's bottom must lie within its parent's display area, so the text is
                // not cut off. btnClose then dismisses the dialog so the menu click can return.
                inside = message.Bottom <= message.Parent.DisplayRectangle.Bottom;
                Find<Button>(dialog, "btnClose").PerformClick();
            });
            RoomMenu("toolStripMenuItem7").PerformClick();

            Assert.Equal("Please select at least one item", prompt);
            Assert.True(inside);
        }

        [Fact]
        public void EquipmentIsDeactivatedFromItsMenu()
        {
            AddRoom();
            Click(170, 170);
            RoomMenu("tsRoomMenu_Equipment_Airmover").PerformClick();
            Click(170, 170);
            Equipment equipment = Floor.FloorObjects.OfType<Equipment>().Single();
            // Clicking the piece's centre selects the equipment rather than the room before its
            // Deactivate item is clicked.
            Click((int)equipment.CenterPoint.X, (int)equipment.CenterPoint.Y);
            RoomMenu("Deactivate").PerformClick();

            Assert.True(equipment.Stopped);
        }

        [Fact]
        public void TextIsEditedInThePropertyGrid()
        {
            Tool("tsbText").PerformClick();
            Click(400, 400);
            BFText text = Floor.FloorObjects.OfType<BFText>().Single();
            Click((int)text.CenterPoint.X, (int)text.CenterPoint.Y);
            // The edit panel's grid holds the text object itself, so a property changed there
            // changes the BFText directly.
            PropertyGrid grid = Find<PropertyGrid>(Floor, "pgEdit");
            Assert.Same(text, grid.SelectedObject);
            SetProperty(grid.SelectedObject, "Text", "Kitchen");

            Assert.Equal("Kitchen", text.Text);
        }

        [Fact]
        public void LinePointerIsShownFromTheLineMenu()
        {
            Tool("tsbLine").PerformClick();
            Click(400, 400);
            BFLine line = Floor.FloorObjects.OfType<BFLine>().Single();
            // No selecting click is made; the menu item is used straight after the line is placed.
            RoomMenu("Show pointer").PerformClick();

            Assert.True(line.ShowPointer);
        }

        [Fact]
        public void RoomIsRenamedInTheRoomDialog()
        {
            AddRoom();
            Click(170, 170);
            WhenDialog(dialog =>
            {
                // The grid's Name property ends up as the room's Text, as the reload shows.
                SetProperty(Find<PropertyGrid>(dialog, "pgRoom").SelectedObject, "Name", "Kitchen");
                Find<Button>(dialog, "btnClose").PerformClick();
            });
            RoomMenu("tsRoomMenu_Edit").PerformClick();

            Assert.Equal("Kitchen", Reloaded<IrregularShape>().Single().Text);
        }

        [Fact]
        public void TheHostIsToldOfARoomEditedInTheDialogOpenedByDoubleClick()
        {
            string edited = null;
            // e.AddedObject carries the edited room, so its Text after the dialog is "Kitchen".
            Floor.OnEditing += (sender, e) => edited = e.AddedObject.Text;
            AddRoom();
            Click(170, 170);
            WhenDialog(dialog =>
            {
                SetProperty(Find<PropertyGrid>(dialog, "pgRoom").SelectedObject, "Name", "Kitchen");
                Find<Button>(dialog, "btnClose").PerformClick();
            });
            // OnDoubleClick is raised on the floor while the room is selected, opening the dialog
            // that holds pgRoom.
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Floor, new object[] { EventArgs.Empty });

            Assert.Equal("Kitchen", edited);
        }

        [Fact]
        public void OneRoomAndThenAllAreDeleted()
        {
            AddRoom();
            Tool("tsbLine").PerformClick();
            Click(400, 400);
            // Yes confirms every delete prompt from here on.
            AnswerAll(DialogResult.Yes);
            Click(170, 170);
            RoomMenu("tsRoomMenu_Delete").PerformClick();
            Assert.Empty(Reloaded<IrregularShape>());
            Assert.Single(Reloaded<BFLine>());

            // A right click at (700,600) is away from every object; the "Delete All" item used
            // after it removes the line as well.
            Click(700, 600, MouseButtons.Right);
            RoomMenu("Delete All").PerformClick();
            Assert.Empty(Reloaded<FloorObject>());
        }

        [Fact]
        public void DeletingIsCancelledWhenNotConfirmed()
        {
            AddRoom();
            // No refuses the confirmation, so the room stays stored.
            AnswerAll(DialogResult.No);
            Click(170, 170);
            RoomMenu("tsRoomMenu_Delete").PerformClick();

            Assert.Single(Reloaded<IrregularShape>());
        }

        [Fact]
        public void CancelledDeletingLeavesNothingToUndo()
        {
            AddRoom();
            AnswerAll(DialogResult.No);
            // DeleteFloorObjects is called directly with every flag set. Refusing the prompt
            // leaves the room in place.
            Floor.DeleteFloorObjects(Floor.FloorObjects, true, true, true);
            Tool("tsbUndo").PerformClick();

            // Undo removes the room, so the last undo entry was the room's placing and not the
            // refused delete.
            Assert.Empty(Floor.IrregularShapes);
        }

        [Fact]
        public void RoomMovedByItsHandleIsStored()
        {
            AddRoom();
            Click(170, 170);
            // The move handle's mouse handlers take coordinates relative to the handle. (0,0) to
            // (200,50) is a drag of 200 across, taking the left edge from 100 to 300.
            Control handle = (Control)Floor.DragControl;
            Mouse(handle, "OnMouseDown", 0, 0, MouseButtons.Left);
            Mouse(handle, "OnMouseMove", 200, 50, MouseButtons.Left);
            Mouse(handle, "OnMouseUp", 200, 50, MouseButtons.Left);

            Assert.Equal(300, (int)Reloaded<IrregularShape>().Single().MinimumPoint.X);
        }

        [Fact]
        public void AllIsCopiedAndPasted()
        {
            AddRoom();
            Tool("tsbDoor").PerformClick();
            Click(150, 100);
            Click(700, 600, MouseButtons.Right);
            RoomMenu("Copy All").PerformClick();
            Tool("tsbPaste").PerformClick();
            // The mouse is moved before the click, so the pasted copy goes to (400,100), clear of
            // the original.
            Move(400, 100);
            Click(400, 100);

            Assert.Equal(2, Reloaded<IrregularShape>().Length);
            // Doors are counted on the live FloorPlanManager: one for the original room and one
            // for the copy.
            Assert.Equal(2, Floor.FloorPlanManager.Doors.Count);
        }

        private static bool HasCorner(IrregularShape room, int x, int y)
        {
            // Corners are compared after rounding, so fractional coordinates still match.
            return room.Walls.Any(w => (int)System.Math.Round(w.Start.X) == x && (int)System.Math.Round(w.Start.Y) == y);
        }

        [Fact]
        public void RoomIsRotatedAndMirrored()
        {
            // This is a right triangle with legs 200 across and 100 down, and the click at
            // (150,130) falls inside it.
            DrawRoom(new Point(100, 100), new Point(300, 100), new Point(100, 200));
            Click(150, 130);
            // After toolStripMenuItem2 the corners are (250,50), (250,250) and (150,50). That is a
            // quarter turn about (200,150), the centre of the triangle's bounding box: (100,100),
            // at offset (-100,-50), goes to (250,50).
            RoomMenu("toolStripMenuItem2").PerformClick();
            IrregularShape room = Reloaded<IrregularShape>().Single();
            Assert.True(HasCorner(room, 250, 50) && HasCorner(room, 250, 250) && HasCorner(room, 150, 50));

            // toolStripMenuItem5 mirrors across x 200, so 250 becomes 150 and 150 becomes 250.
            RoomMenu("toolStripMenuItem5").PerformClick();
            room = Reloaded<IrregularShape>().Single();
            Assert.True(HasCorner(room, 150, 50) && HasCorner(room, 150, 250) && HasCorner(room, 250, 50));
        }

        /// <summary>
        /// Gives the rounded x of both ends of the wall that holds the door.
        /// </summary>
        private static float[] Ends(Door door)
        {
            return new[] { door.CurrentWall.Start.X, door.CurrentWall.End.X }.Select(x => (float)System.Math.Round(x)).ToArray();
        }

        [Fact]
        public void DoorOfAMirroredRoomStaysInItsWallSwingingInwardAtAnyZoom()
        {
            AddRoom();
            Tool("tsbDoor").PerformClick();
            Click(150, 100);
            Click(170, 170);
            RoomMenu("toolStripMenuItem5").PerformClick();
            Door door = Floor.FloorPlanManager.Doors.Single();
            // At zoom 100 the door's wall runs from x 161 to 197. Angle and reload show that the
            // mirrored door keeps its 270-degree swing.
            Assert.Equal(new[] { 161f, 197f }, Ends(door));
            // hinge at the other end, the leaf on the room's side of the wall
            Assert.Equal(Angles.TwoSeventyDegree, door.Angle);
            Assert.Equal(Angles.TwoSeventyDegree, Reloaded<Door>().Single().Angle);

            ((ToolStripDropDownItem)Tool("tsddZoom")).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "200%").PerformClick();
            // At 200% the same ends double to 322 and 394.
            Assert.Equal(new[] { 322f, 394f }, Ends(door));
        }

        [Fact]
        public void WallsAreStraightenedAndSplit()
        {
            // The top wall rises 6 pixels over 200, so it is neither horizontal nor vertical.
            IrregularShape room = DrawRoom(new Point(100, 100), new Point(300, 106), new Point(300, 200), new Point(100, 200));
            Click(200, 150);
            RoomMenu("tsRoomMenu_StraightWalls").PerformClick();
            Assert.All(room.Walls, w => Assert.NotEqual(Direction.Both, w.Direction));

            // The click on empty floor clears the selection. The next click, on the bottom wall at
            // (200,200), selects that wall for Split, and the room goes from four walls to five.
            Click(700, 600);
            Click(200, 200);
            RoomMenu("Split").PerformClick();
            Assert.Equal(5, room.Walls.Count);
        }

        [Fact]
        public void RoomIsLockedAndUnlocked()
        {
            IrregularShape room = AddRoom();
            Click(170, 170);
            // The same item toggles: the first click locks the room and the second unlocks it.
            RoomMenu("tsRoomMenu_Lock").PerformClick();
            Assert.True(room.Locked);

            RoomMenu("tsRoomMenu_Lock").PerformClick();
            Assert.False(room.Locked);
        }
    }
}
