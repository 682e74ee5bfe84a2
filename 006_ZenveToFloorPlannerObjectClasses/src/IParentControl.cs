using System.Collections.Generic;
using System.Windows.Forms;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// The surface that floor objects are drawn on (the floor-planner control). It owns the drag
    /// and resize handles that a selected object uses, and records changes for undo.
    /// </summary>
    public interface IParentControl
    {
        int Left { get; set; }
        int Top { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        bool Visible { get; set; }
        Cursor Cursor { get; set; }
        void Refresh();

        /// <summary>The objects on the surface (for aligning walls with the neighbours).</summary>
        List<FloorObject> FloorObjects { get; }

        IDragControl DragControl { get; }
        IDragControl ResizeLeft { get; }
        IDragControl ResizeTop { get; }
        IDragControl ResizeRight { get; }
        IDragControl ResizeBottom { get; }

        /// <summary>Records the state of the objects before a change, so that it can be undone.</summary>
        void AddToUndoList(List<FloorObject> floorObjects, UnDoTypes undoType);

        /// <summary>Told after an object on the surface was saved (its name or size may have changed).</summary>
        void OnSaved(FloorObject floorObject);
    }
}
