using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.Tests.Shared;
using Xunit;

// One planner at a time: the floor planner keeps its clipboard in a static list.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenveTo.FloorPlanner.Tests
{
    /// <summary>
    /// The planner as the example hosts it, shown on a form, on a fresh stand-in database with one level;
    /// the user's clicks go to the floor's own mouse handlers and the toolbar's and menus' own items.
    /// </summary>
    public abstract class FloorPlannerTest : IDisposable
    {
        protected readonly GenericDataFactory DbFactory = StandInDatabase.Create();
        protected readonly string LevelId = Guid.NewGuid().ToString();
        protected readonly Form Form = new Form { Size = new Size(1000, 700) };
        protected readonly ZenveToFloorPlanner Planner;

        protected FloorPlannerTest()
        {
            IDbCommand command = DbFactory.GetCommand("Insert Into DRY_LEVEL (GUID_TX, ACTIVE) Values (@Id, 1)");
            DbFactory.AddParameter(command, "@Id", DbType.String, LevelId);
            DbFactory.ExecuteNonQuery(command);
            FloorPlannerCommonUtil.CopiedObjects.Clear();
            Planner = Open();
        }

        protected FloorControl Floor { get { return Planner.FloorObj; } }

        /// <summary>A planner showing the level as it is stored.</summary>
        protected ZenveToFloorPlanner Open()
        {
            ZenveToFloorPlanner planner = new ZenveToFloorPlanner { Dock = DockStyle.Fill };
            planner.FloorObj.DbFactory = DbFactory;
            Form.Controls.Clear();
            Form.Controls.Add(planner);
            Form.Show();
            planner.FloorObj.Create(LevelId);
            Application.DoEvents();
            return planner;
        }

        /// <summary>The objects of a kind on the level as another planner loads them (kept: disposing it disposes them).</summary>
        protected T[] Reloaded<T>() where T : FloorObject
        {
            ZenveToFloorPlanner planner = new ZenveToFloorPlanner();
            planner.FloorObj.DbFactory = DbFactory;
            planner.FloorObj.Create(LevelId);
            return planner.FloorObj.FloorObjects.OfType<T>().ToArray();
        }

        protected static void Mouse(Control control, string handler, int x, int y, MouseButtons button)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        protected void Click(int x, int y, MouseButtons button = MouseButtons.Left)
        {
            Mouse(Floor, "OnMouseDown", x, y, button);
            Mouse(Floor, "OnMouseUp", x, y, button);
        }

        protected void Move(int x, int y)
        {
            Mouse(Floor, "OnMouseMove", x, y, MouseButtons.None);
        }


        /// <summary>An item of the planner's toolbar (or of one of its drop-downs) by name.</summary>
        protected ToolStripItem Tool(string name)
        {
            ToolStrip toolbar = Planner.Controls.OfType<ToolStrip>().Single();
            return All(toolbar.Items).First(i => i.Name == name);
        }

        /// <summary>An item of the floor's room menu (or of its drop-downs, the "Links" menu included) by name or text.</summary>
        protected ToolStripItem RoomMenu(string nameOrText)
        {
            ToolStrip menu = (ToolStrip)Floor.Controls.Find("tsRoomMenu", true).Single();
            return All(menu.Items).First(i => i.Name == nameOrText || i.Text == nameOrText);
        }

        private static System.Collections.Generic.IEnumerable<ToolStripItem> All(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null)
                    foreach (ToolStripItem child in All(dropDown.DropDownItems))
                        yield return child;
            }
        }

        /// <summary>Answers the next modal dialog (a message box or a form) once it is open.</summary>
        protected void WhenDialog(Action<Form> answer)
        {
            Timer timer = new Timer { Interval = 50 };
            _timers.Add(timer);
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f != Form);
                if (dialog == null)
                    return;
                timer.Stop();
                answer(dialog);
            };
            timer.Start();
        }

        private readonly System.Collections.Generic.List<Timer> _timers = new System.Collections.Generic.List<Timer>();

        /// <summary>From now on every message box (and modal form) is answered with this result.</summary>
        protected void AnswerAll(DialogResult result)
        {
            Timer answering = new Timer { Interval = 50 };
            _timers.Add(answering);
            answering.Tick += (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f != Form).ToArray())
                    dialog.DialogResult = result;
            };
            answering.Start();
        }

        /// <summary>Runs the message loop until a condition holds (at most five seconds).</summary>
        protected static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        protected static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>A room drawn with the walls tool through the given corners, closed by the tool.</summary>
        protected IrregularShape DrawRoom(params Point[] corners)
        {
            Tool("tsbWalls").PerformClick();
            foreach (Point corner in corners)
                Click(corner.X, corner.Y);
            Tool("tsbWalls").PerformClick();
            return Floor.IrregularShapes.Last();
        }

        /// <summary>A 12.3 feet square room with its top left corner at (100, 100) (zoom 100: a pixel an inch).</summary>
        protected IrregularShape AddRoom()
        {
            Tool("tsbRoom").PerformClick();
            Click(100, 100);
            return Floor.IrregularShapes.Last();
        }

        public void Dispose()
        {
            foreach (Timer timer in _timers)
                timer.Dispose();
            // a menu that is still open (or opened again while the floor goes) outlives the form under Mono and
            // fails on its next paint
            ToolStrip menu = (ToolStrip)Floor.Controls.Find("tsRoomMenu", true).Single();
            ToolStripDropDownItem[] dropDowns = new[] { menu, Planner.Controls.OfType<ToolStrip>().Single() }
                .SelectMany(strip => All(strip.Items).OfType<ToolStripDropDownItem>()).ToArray();
            Form.Dispose();
            foreach (ToolStripDropDownItem item in dropDowns)
                item.DropDown.Close();
        }
    }
}
