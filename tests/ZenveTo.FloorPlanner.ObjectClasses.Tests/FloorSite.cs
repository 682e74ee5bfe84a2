/*
 * Supplies the planner's surroundings for the ObjectClasses tests without a window. FloorHost
 * reports a fixed 800 by 600 surface, counts refreshes, keeps the last selected object, and pushes
 * undo entries into its own UndoManager. FloorSite creates a fresh database and a manager drawing
 * into an 800 by 600 bitmap, with a FloorHost as its parent control. NewManager can be called
 * again for a second manager on the same database, which is how tests read back what was stored.
 * AddRoom, Add and AddDoor save objects or rows on the one floor id, and Count measures drawn
 * results pixel by pixel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.Tests.Shared;

namespace ZenveTo.FloorPlanner.ObjectClasses.Tests
{
    /// <summary>
    /// The surface that the floor planner draws on, as 004's FloorControl is to it: the objects of the floor,
    /// the handles, the undo list and the selection notice.
    /// </summary>
    public class FloorHost : IParentControl, IFloorPlannerControl
    {
        public FloorHost(FloorPlannerManager manager)
        {
            Manager = manager;
            Width = 800;
            Height = 600;
            // Each handle gets its own Drag of the matching DragType.
            DragControl = new Drag(DragType.Drag);
            ResizeLeft = new Drag(DragType.ResizeLeft);
            ResizeTop = new Drag(DragType.ResizeTop);
            ResizeRight = new Drag(DragType.ResizeRight);
            ResizeBottom = new Drag(DragType.ResizeBottom);
        }

        public FloorPlannerManager Manager { get; private set; }
        public UndoManager Undo = new UndoManager();
        public FloorObject LastSelected;
        public int Refreshes;

        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Visible { get; set; }
        public Cursor Cursor { get; set; }
        /// <summary>
        /// Refresh draws nothing; it only counts calls.
        /// </summary>
        public void Refresh() { Refreshes++; }
        /// <summary>
        /// Returns the manager's own list, not a copy, so an object added through either is seen by
        /// both.
        /// </summary>
        public List<FloorObject> FloorObjects { get { return Manager.FloorObjects; } }
        public IDragControl DragControl { get; private set; }
        public IDragControl ResizeLeft { get; private set; }
        public IDragControl ResizeTop { get; private set; }
        public IDragControl ResizeRight { get; private set; }
        public IDragControl ResizeBottom { get; private set; }
        /// <summary>
        /// Each undo entry records the manager's ZoomFactor at the time of the edit along with the
        /// objects.
        /// </summary>
        public void AddToUndoList(List<FloorObject> floorObjects, UnDoTypes undoType) { Undo.Push(Manager.ZoomFactor, undoType, floorObjects); }
        public void OnSelected(FloorObject obj) { LastSelected = obj; }
        public void OnSaved(FloorObject floorObject) { }
    }

    /// <summary>
    /// A floor on a fresh stand-in database, with a manager on it drawing into a bitmap as the planner does.
    /// </summary>
    public class FloorSite : IDisposable
    {
        public const string Floor = "level-1";

        public FloorSite()
        {
            Factory = StandInDatabase.Create();
            Manager = NewManager();
        }

        public GenericDataFactory Factory { get; private set; }
        public FloorPlannerManager Manager { get; private set; }
        /// <summary>
        /// The cast holds because NewManager sets a FloorHost as ParentControl; a parent of another
        /// type would fail it.
        /// </summary>
        public FloorHost Host { get { return (FloorHost)Manager.ParentControl; } }

        public FloorPlannerManager NewManager()
        {
            // Every manager made here shares Factory and the floor id, so a second manager sees
            // what the first saved.
            FloorPlannerManager manager = new FloorPlannerManager { DBFactory = Factory, CurrentFloorId = Floor };
            // The host is built with the manager it serves, because FloorObjects and the undo zoom
            // are read through it.
            manager.ParentControl = new FloorHost(manager);
            manager.Bitmap = new Bitmap(800, 600);
            // Drawing goes through this Graphics into the bitmap that Count later reads.
            manager.Graphics = Graphics.FromImage(manager.Bitmap);
            return manager;
        }

        /// <summary>A room (width and length written feet.inches) saved on the floor and kept in the manager.</summary>
        public IrregularShape AddRoom(int left, int top, float width, float length, string name)
        {
            // Uses the manager's current zoom so the room's pixel size and its stored feet agree.
            IrregularShape room = new IrregularShape(left, top, width, length, name, Manager.ZoomFactor);
            return Add(room, Manager.IrregularShapes);
        }

        public T Add<T>(T floorObject, List<T> list) where T : FloorObject
        {
            // The object gets its parent control, factory and floor before SaveObject writes it,
            // and only then joins the typed list and FloorObjects.
            floorObject.ParentControl = Manager.ParentControl;
            floorObject.DBFactory = Factory;
            floorObject.FloorId = Floor;
            Manager.SaveObject(floorObject, false);
            list.Add(floorObject);
            Manager.FloorObjects.Add(floorObject);
            return floorObject;
        }

        /// <summary>A door (or window: a door row marked IsWindow) row on a wall of a saved room (top wall 0, then clockwise), as the planner stores it.</summary>
        public DoorRow AddDoor(IrregularShape room, int wallIndex, float fromLeftFeet, float widthFeet, bool isWindow)
        {
            Wall wall = room.Walls[wallIndex];
            DoorRow door = new DoorRow(Guid.NewGuid().ToString(), Factory);
            door.Type = "Door";
            door.FloorId = Floor;
            door.ParentId = room.UniqueId;
            door.Name = door.Type;
            // A horizontal wall takes the offset along x and a vertical wall along y; the door's
            // depth across the wall is half a foot. For example, fromLeftFeet 2 on the top wall
            // puts Left 2 past the wall's start x and leaves Top at its y.
            door.Left = wall.ExternalStartPoint.XDimension.Dimension + (wall.Direction == Direction.Horizontal ? fromLeftFeet : 0);
            door.Top = wall.ExternalStartPoint.YDimension.Dimension + (wall.Direction == Direction.Vertical ? fromLeftFeet : 0);
            door.Width = wall.Direction == Direction.Horizontal ? widthFeet : 0.5f;
            door.Length = wall.Direction == Direction.Vertical ? widthFeet : 0.5f;
            door.Height = 7f;
            door.Save();
            door.ParentWallIndex = wallIndex;
            door.Side = wall.Side;
            door.DoorWidth = widthFeet;
            door.DistanceFromLeft = fromLeftFeet;
            door.IsWindow = isWindow;
            door.Style = DoorAndWindowTypes.Standard;
            return door;
        }

        /// <summary>How many pixels of the bitmap are of the colour.</summary>
        public static int Count(Bitmap bitmap, Color color)
        {
            // Compares ARGB values so a named colour matches a pixel of the same value; an 800 by
            // 600 bitmap takes 480000 reads.
            int n = 0;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb()) n++;
            return n;
        }

        public void Dispose()
        {
            // Cleanup disposes only the manager.
            Manager.Dispose();
        }
    }
}
