/*
 * Drives the planner's toolbar through the FloorPlannerTest helpers. Each test adds a room and
 * usually selects it by clicking inside it at (170, 170). The room is then saved as a shape that
 * is renamed and deleted through the shapes dialog, or placed again from that shape, or undone,
 * zoomed, or turned into a drying chamber. The tests check both the live floor and what Reloaded
 * reads back for the given type.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenveTo.FloorPlanner.ObjectClasses;
using Xunit;

namespace ZenveTo.FloorPlanner.Tests
{
    /// <summary>The host's toolbar: saved shapes, undo, zoom and drying chambers.</summary>
    public class FloorTests : FloorPlannerTest
    {
        private ToolStripItem[] Shapes()
        {
            // The My Shapes entry opens the dialog rather than naming a shape, so it is left out
            // and the count equals the number of saved shapes.
            return ((ToolStripDropDownItem)Tool("tsddShapes")).DropDownItems.Cast<ToolStripItem>().Where(i => i.Name != "tsmiMyShapes").ToArray();
        }

        [Fact]
        public void RoomIsSavedAsShapeRenamedAndDeleted()
        {
            AddRoom();
            Click(170, 170);
            // The handler is set up before the click that brings up the dialog, and it answers OK.
            WhenDialog(message => message.DialogResult = DialogResult.OK);
            RoomMenu("tsBtnShape").PerformClick();
            Assert.Single(Shapes());

            WhenDialog(dialog =>
            {
                ((ToolStrip)dialog.Controls.Find("ts", true).Single()).Items[0].PerformClick();
                dialog.Controls.Find("txtName", true).Single().Text = "Office";
                ((Button)dialog.Controls.Find("btnSave", true).Single()).PerformClick();
                ((Button)dialog.Controls.Find("btnClose", true).Single()).PerformClick();
            });
            Tool("tsmiMyShapes").PerformClick();
            Assert.Equal("Office", Shapes().Single().Text);

            WhenDialog(dialog =>
            {
                ((ToolStrip)dialog.Controls.Find("ts", true).Single()).Items[0].PerformClick();
                ((Button)dialog.Controls.Find("btnDelete", true).Single()).PerformClick();
                ((Button)dialog.Controls.Find("btnClose", true).Single()).PerformClick();
            });
            Tool("tsmiMyShapes").PerformClick();
            Assert.Empty(Shapes());
        }

        [Fact]
        public void SavedShapeIsPlacedAsRoom()
        {
            AddRoom();
            Click(170, 170);
            AnswerAll(DialogResult.OK);
            RoomMenu("tsBtnShape").PerformClick();
            Shapes().Single().PerformClick();
            Click(400, 100);

            // The original room plus the one placed at (400, 100) from the saved shape.
            Assert.Equal(2, Reloaded<IrregularShape>().Length);
        }

        [Fact]
        public void AddedRoomIsUndone()
        {
            AddRoom();
            Assert.True(Tool("tsbUndo").Enabled);
            Tool("tsbUndo").PerformClick();

            Assert.Empty(Floor.IrregularShapes);
            Assert.Empty(Reloaded<IrregularShape>());
        }

        [Fact]
        public void ZoomScalesTheFloorAndIsUndone()
        {
            IrregularShape room = AddRoom();
            float width = room.Walls[0].Width.Pixel;
            ((ToolStripDropDownItem)Tool("tsddZoom")).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "200%").PerformClick();
            // Zooming to 200% doubles the wall's pixel width, compared to one decimal place; for
            // example, 80 px becomes 160 px.
            Assert.Equal(2 * width, room.Walls[0].Width.Pixel, 1);

            Tool("tsbUndo").PerformClick();
            // Undo restores the zoom factor itself to 100.
            Assert.Equal(100f, Floor.ZoomFactor);
        }

        [Fact]
        public void DryingChamberIsBuiltFromTheSelectedRoom()
        {
            AddRoom();
            Tool("tsbDryingChamber").PerformClick();
            Click(170, 170);
            // The second click on the tool builds the chamber from the room selected between the
            // two clicks.
            Tool("tsbDryingChamber").PerformClick();

            Assert.Single(Reloaded<DryingChamber>());
            // After the chamber is built, the floor bitmap's pixel at (130, 210) must be
            // AliceBlue.
            Assert.Equal(Color.AliceBlue.ToArgb(), Floor.BM.GetPixel(130, 210).ToArgb());
        }
    }
}
