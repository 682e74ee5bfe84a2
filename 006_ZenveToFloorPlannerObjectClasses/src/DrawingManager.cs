/*
 * Paints the floor plan onto a GDI+ Graphics: it clears and outlines the floor, then draws lists
 * of FloorObject instances, their outlines, widths, texts and wall fills, and a faded preview of
 * FloorPlannerCommonUtil.CopiedObjects. The painting itself is handed to each object's Draw,
 * DrawWalls, FillWalls, DrawWidths or DrawText, so this class decides which objects are drawn and
 * in what order. Most methods first turn on anti-aliasing through SetGraphicsProperty, and most
 * catch errors and log them with LogThis instead of rethrowing. Whatever is drawn later covers
 * what was drawn before, so the order of calls decides which objects appear on top.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ZenveTo.FloorPlanner.DataUtil;



namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class DrawingManager
    {
        /// <summary>
        /// Anti-aliasing stays set on this Graphics for everything drawn with it afterwards. If
        /// setting it fails, the error is logged and the caller goes on drawing without smoothing.
        /// </summary>
        private void SetGraphicsProperty(Graphics gr)
        {
            try
            {
                gr.SmoothingMode = SmoothingMode.AntiAlias;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #region Draw Floor

        /// <summary>
        /// Clear runs first because it wipes the whole surface with floorColor. A 1-pixel black
        /// border is then drawn from the origin: for example, width 500 and height 300 outline
        /// (0,0) to (500,300).
        /// </summary>
        public void DrawFloor(float width, float height, float zoomFactor, Graphics gr, Color floorColor)
        {
            try
            {
                gr.Clear(floorColor);
                SetGraphicsProperty(gr);
                gr.DrawRectangle(new Pen(Color.Black), 0, 0, width, height);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Draw Text

        /// <summary>
        /// Paints a fixed 450 by 400 box at (70,100) with a 2-pixel black border and writes the
        /// text over it. The width argument is not used for the final position, and height sets
        /// only the vertical position. This method has no try block, so its errors reach the
        /// caller.
        /// </summary>
        public void WriteText(int width, int height, string text, Font f, Color background, Color color, Graphics gr)
        {
            SizeF size = gr.MeasureString(text, f);
            // Uses integer division: width 601 and height 801 give (300, 400).
            PointF location = new PointF(width / 2, height / 2);

            location.X = 150;
            // X is fixed at 150. Y moves up by half the text height plus 150: for example, height
            // 800 and a string 20 pixels tall give 400 - (10 + 150) = 240.
            location.Y -= size.Height / 2 + 150;

            Rectangle r1 = new Rectangle(70, 100, 450, 400);
            gr.FillRectangle(new SolidBrush(background), r1);

            gr.DrawRectangle(new Pen(Color.Black, 2), r1);

            gr.DrawString(text, f, new SolidBrush(color), location.X, location.Y);
        }

        #endregion

        #region Draw Objects

        /// <summary>
        /// Draw onjects onto surface
        /// </summary>
        public void DrawObjects<ObjectType>(List<ObjectType> floorObjects, Graphics gr) where ObjectType : FloorObject
        {
            try
            {
                SetGraphicsProperty(gr);
                // Each object goes through DrawObject, which catches its own errors, so one
                // failing object is logged and the rest are still drawn. This outer try only
                // catches failures of the loop itself, such as a null list.
                foreach (ObjectType item in floorObjects)
                    DrawObject(item, gr);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Draws one object with its own Draw method; an error is logged, not rethrown.
        /// </summary>
        public void DrawObject(FloorObject floorObject, Graphics gr)
        {
            SetGraphicsProperty(gr);
            try
            {
                floorObject.Draw(gr);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Draw Object Lines

        public void DrawObjectLines<ObjectType>(List<ObjectType> floorObjects, Graphics gr) where ObjectType : FloorObject
        {
            try
            {
                SetGraphicsProperty(gr);
                // Isolates each item the same way as DrawObjects, but calls the object's
                // DrawObjectLines instead of Draw.
                foreach (ObjectType item in floorObjects)
                    DrawObjectLine(item, gr);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public void DrawObjectLine(FloorObject floorObject, Graphics gr)
        {
            SetGraphicsProperty(gr);
            try
            {
                floorObject.DrawObjectLines(gr);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Draw Copied Objects

        /// <summary>
        /// Sorts the copied objects into groups by type and draws each group faded, in a fixed
        /// order. Nothing is drawn when the copied list is empty.
        /// </summary>
        public void DrawCopiedObjects(Graphics gr)
        {
            try
            {
                List<FloorObject> copiedObjects = FloorPlannerCommonUtil.CopiedObjects;
                if (copiedObjects.Count > 0)
                {
                    List<FloorObject> items = new List<FloorObject>();
                    List<FloorObject> doors = new List<FloorObject>();
                    List<FloorObject> stairs = new List<FloorObject>();//Stairs
                    List<FloorObject> areaObjects = new List<FloorObject>();
                    List<FloorObject> partitions = new List<FloorObject>();
                    List<FloorObject> windows = new List<FloorObject>();
                    List<FloorObject> openingAreas = new List<FloorObject>();
                    // Only stairways, irregular shapes, walls, partition walls and doors are taken
                    // from the top level of the list. Any other type there, such as RemoveWall,
                    // Window or OpeningArea, is skipped.
                    foreach (FloorObject floorObject in copiedObjects)
                    {
                        // The try is inside the loop, so an object that throws while being sorted
                        // is logged and the remaining objects are still sorted. An irregular shape
                        // is added before its children are read, so it is still drawn even if
                        // reading its children fails.
                        try
                        {
                            switch (floorObject.ObjectType)
                            {
                                case FloorObjectType.Stairway:
                                    stairs.Add(floorObject);
                                    break;
                                case FloorObjectType.IrregularShape:
                                    {
                                        areaObjects.Add(floorObject);
                                        // Windows and opening areas are collected only from an
                                        // irregular shape's children, so a copied shape brings its
                                        // windows and openings into the preview. Other child types
                                        // are ignored.
                                        foreach (FloorObject item in floorObject.ChildObjects)
                                        {
                                            switch (item.ObjectType)
                                            {
                                                case FloorObjectType.Window:
                                                    windows.Add(item);
                                                    break;
                                                case FloorObjectType.OpeningArea:
                                                    openingAreas.Add(item);
                                                    break;
                                            }

                                        }
                                    }
                                    break;
                                case FloorObjectType.Wall:
                                    items.Add(floorObject);
                                    break;
                                case FloorObjectType.PartitionWall:
                                    partitions.Add(floorObject);
                                    break;
                                case FloorObjectType.Door:
                                    doors.Add(floorObject);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.LogThis();
                        }
                    }
                    // The drawing order sets the layering. Area and partition outlines come first,
                    // then their walls filled with WhiteSmoke, then windows, openings, stairs,
                    // doors and finally plain walls, each group painted over the ones before it.
                    DrawFadedObjects(areaObjects, gr);
                    DrawFadedObjects(partitions, gr);

                    FillFadedWalls(areaObjects, gr);
                    FillFadedWalls(partitions, gr);

                    DrawFadedObjects(windows, gr);
                    DrawFadedObjects(openingAreas, gr);
                    DrawFadedObjects(stairs, gr);
                    DrawFadedObjects(doors, gr);
                    DrawFadedObjects(items, gr);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public void DrawFadedObjects<ObjectType>(List<ObjectType> floorObjects, Graphics gr) where ObjectType : FloorObject
        {
            try
            {
                SetGraphicsProperty(gr);
                // Isolates each item the same way as DrawObjects, but each object draws its own
                // faded form.
                foreach (ObjectType item in floorObjects)
                    DrawFadedObject(item, gr);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public void DrawFadedObject(FloorObject floorObject, Graphics gr)
        {
            SetGraphicsProperty(gr);
            try
            {
                floorObject.DrawFadedObject(gr);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Fill Faded Walls For Areas and Partitions

        /// <summary>
        /// Unlike the other list methods, FillWalls is called directly inside a single try. The
        /// first object that throws stops the filling of the rest of the list, and the fill colour
        /// is always WhiteSmoke.
        /// </summary>
        public void FillFadedWalls<ObjectType>(List<ObjectType> floorObjects, Graphics gr) where ObjectType : FloorObject
        {
            SetGraphicsProperty(gr);
            try
            {
                foreach (ObjectType item in floorObjects)
                    item.FillWalls(gr, Color.WhiteSmoke);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Draw and Fill Walls and Text

        public void DrawAndFillWallsAndText<ObjectType>(List<ObjectType> floorObjects, Graphics gr) where ObjectType : FloorObject
        {
            SetGraphicsProperty(gr);
            try
            {
                // For each object, in this order: its text through DrawObjectText, then its walls,
                // then the wall fill through FillObjectWall. Text and fill errors are caught per
                // call, but a throwing DrawWalls ends the loop for the remaining objects.
                foreach (ObjectType item in floorObjects)
                {
                    DrawObjectText(item, gr);
                    item.DrawWalls(gr);
                    FillObjectWall(item, gr);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #region Fill Walls of FloorObjects

        public void FillObjectWalls<ObjectType>(List<ObjectType> floorObjects, Graphics gr) where ObjectType : FloorObject
        {
            SetGraphicsProperty(gr);
            try
            {
                foreach (ObjectType item in floorObjects)
                    FillObjectWall(item, gr);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public void FillObjectWall(FloorObject floorObject, Graphics gr)
        {
            SetGraphicsProperty(gr);
            try
            {
                // Calls the one-argument FillWalls overload, which leaves the colour to the
                // object, unlike the WhiteSmoke fill used by FillFadedWalls.
                floorObject.FillWalls(gr);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #endregion

        #region Draw FloorObject Widths

        #region Draw Object Widths

        public void DrawObjectWidths(FloorObject floorObject, Graphics gr)
        {
            SetGraphicsProperty(gr);
            try
            {
                // Only irregular shapes, partition walls, opening areas and windows draw widths;
                // any other type passes through the switch without drawing anything.
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.IrregularShape:
                    case FloorObjectType.PartitionWall:
                    case FloorObjectType.OpeningArea:
                    case FloorObjectType.Window:
                        floorObject.DrawWidths(gr);
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Does not call the single-object DrawObjectWidths: each item goes to DrawWallWidths,
        /// which writes widths wall by wall and catches its own errors.
        /// </summary>
        public void DrawObjectWidths<ObjectType>(List<ObjectType> floorObjects, Graphics gr, bool drawBothWallWidths) where ObjectType : FloorObject
        {
            try
            {
                foreach (ObjectType item in floorObjects)
                    DrawWallWidths(item, gr, drawBothWallWidths);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #region Draw Wall widths of Area,Area or Partition

        private void DrawWallWidths(FloorObject floorObject, Graphics gr, bool drawBothWallWidths)
        {
            SetGraphicsProperty(gr);
            try
            {
                // Partition walls and irregular shapes pass drawBothWallWidths on to each of their
                // walls. Windows and opening areas always pass false. RemoveWall and every other
                // type write nothing.
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.PartitionWall:
                    case FloorObjectType.IrregularShape:
                        foreach (Wall item in floorObject.Walls)
                            item.WriteWidth(gr, drawBothWallWidths);
                        break;
                    case FloorObjectType.Window:
                    case FloorObjectType.OpeningArea:
                        foreach (Wall item in floorObject.Walls)
                            item.WriteWidth(gr, false);
                        break;
                    case FloorObjectType.RemoveWall:
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #endregion

        #endregion

        #region Draw FloorObjectText

        public void DrawObjectTexts<ObjectType>(List<ObjectType> floorObjects, Graphics gr) where ObjectType : FloorObject
        {
            SetGraphicsProperty(gr);
            try
            {
                // Goes through DrawObjectText, so only irregular shapes and partition walls in the
                // list write any text.
                foreach (ObjectType item in floorObjects)
                    DrawObjectText(item, gr);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public void DrawObjectText(FloorObject floorObject, Graphics gr)
        {
            SetGraphicsProperty(gr);
            try
            {
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.IrregularShape:
                    case FloorObjectType.PartitionWall:
                        floorObject.DrawText(gr);
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion
    }
}
