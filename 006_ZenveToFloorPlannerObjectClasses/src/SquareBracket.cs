/*
 * Places a marker on a parent wall that splits the wall at the segment's center point, and shows
 * it in menus as "Offset". While in draw mode, Draw builds two temporary walls, one from the
 * parent's external start to the center and one from the center to the external end. It writes
 * both widths and draws a guide line to the center. The resize handles sit on the external
 * endpoints and drag across the wall. Dragging one of them on a Building or IrregularShape parent
 * asks the parent to add a bracket wall. If that succeeds, the handle is handed to the parent, the
 * other handles are emptied and hidden, and draw mode is turned off.
 */
using ZenveTo.FloorPlanner.DataUtil;
using System;
using System.ComponentModel;
using System.Drawing;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
	public class SquareBracket : AreaObjects
	{
        /// <summary>
        /// Starts as true and is cleared only in OnMouseMove once the parent has taken over. While
        /// it is false, Draw paints nothing.
        /// </summary>
        private bool _isInDrawMode = true;

		public SquareBracket(int parentWallIndex, float zoomFactor)
		{
			this.ZoomFactor = zoomFactor;
			this.ParentWallIndex = parentWallIndex;
		}

		[Browsable(false)]
		public override FloorObjectType ObjectType
		{
			get
			{
				return FloorObjectType.SquareBracket;
			}
		}

        private bool IsInDrawMode
        {
            get { return this._isInDrawMode; }
            set { this._isInDrawMode = value; }
        }

		/// <summary>
		/// The arguments are a start point and an end point. On Top or Bottom only the x values are
		/// snapped through the parent's GetX, on Left or Right only the y values through GetY.
		/// Snapping happens before the segment is added and the setup calls run.
		/// </summary>
		public override void CreateWalls(float left, float top, float width, float height)
		{
			float num = left;
			float num2 = top;
			float num3 = width;
			float num4 = height;
			switch (base.Side)
			{
			case WallSide.Top:
			case WallSide.Bottom:
				num = base.ParentWall.GetX(new PointF(num, num2));
				num3 = base.ParentWall.GetX(new PointF(num3, num4));
				break;
			case WallSide.Left:
			case WallSide.Right:
				num2 = base.ParentWall.GetY(new PointF(num, num2));
				num4 = base.ParentWall.GetY(new PointF(num3, num4));
				break;
			}
			this.Walls.Add(new Wall(new BFPoint(num, num2, base.ZoomFactor), new BFPoint(num3, num4, base.ZoomFactor), base.Side, base.ZoomFactor));
			this.CreateWalls();
			this.CalulateDistanceFromTopLeft();
			this.AdjustToParent();
		}

		public override void Draw(Graphics gr)
		{
			try
			{
                if (this.IsInDrawMode)
                {
                    // Both temporary pieces take the parent wall's side and zoom rather than this
                    // object's. ParentObject is set on each before WriteWidth runs.
                    WallSide side = base.ParentWall.Side;
                    var point = this.CurrentWall.CenterPoint;


                    var parent1 = new Wall(new BFPoint(base.ParentWall.ExternalStartPoint.X, base.ParentWall.ExternalStartPoint.Y, base.ParentWall.ZoomFactor), new BFPoint(point.X, point.Y, base.ParentWall.ZoomFactor), side, base.ParentWall.ZoomFactor);
                    parent1.ParentObject = this;

                    var parent2 = new Wall(new BFPoint(point.X, point.Y, base.ParentWall.ZoomFactor), new BFPoint(base.ParentWall.ExternalEndPoint.X, base.ParentWall.ExternalEndPoint.Y, base.ParentWall.ZoomFactor), side, base.ParentWall.ZoomFactor);
                    parent2.ParentObject = this;

                    parent1.WriteWidth(gr, false);
                    parent2.WriteWidth(gr, false);

                    // The guide line runs from the second inner point of the first piece, using 12
                    // as the argument, to the center point. The black pen is disposed after that
                    // one line.
                    BFPoint[] innerPoints = parent1.GetInnerWallPoints(12f);

                    var pp = innerPoints[1].DrawingPoint;

                    using (var pen = new Pen(Color.Black))
                        gr.DrawLine(pen, pp.X, pp.Y, point.X, point.Y);
                }
            }
			catch (Exception exception)
			{
				exception.LogThis();
			}
		}

		/// <summary>
		/// Only fills the handles' points and directions; visibility and colour are set in
		/// SetControls.
		/// </summary>
		public override void AssociateResizableControls()
		{
			this.AddDragControl();
			this.AddResizeLeftControl();
			this.AddResizeTopControl();
		}

		public override void AddDragControl()
		{
			this.DragControl.ParentControl = this;
			this.DragControl.DragDirection = this.CurrentWall.Direction;
			this.DragControl.Points = null;
			this.DragControl.Points.Add(this.CurrentWall.Start);
			this.DragControl.Points.Add(this.CurrentWall.End);
		}

		/// <summary>
		/// The drag direction is turned across the wall: a Horizontal wall gives a Vertical drag
		/// and the reverse. Any other direction leaves the current DragDirection as it is.
		/// </summary>
		public override void AddResizeLeftControl()
		{
			this.ResizeLeftControl.ParentControl = this;
			switch (this.CurrentWall.Direction)
			{
			case Direction.Horizontal:
				this.ResizeLeftControl.DragDirection = Direction.Vertical;
				break;
			case Direction.Vertical:
				this.ResizeLeftControl.DragDirection = Direction.Horizontal;
				break;
			}
			this.ResizeLeftControl.Points = null;
			this.ResizeLeftControl.Points.Add(this.CurrentWall.ExternalStartPoint);
		}

		public override void AddResizeTopControl()
		{
			this.ResizeTopControl.ParentControl = this;
			switch (this.CurrentWall.Direction)
			{
			case Direction.Horizontal:
				this.ResizeTopControl.DragDirection = Direction.Vertical;
				break;
			case Direction.Vertical:
				this.ResizeTopControl.DragDirection = Direction.Horizontal;
				break;
			}
			this.ResizeTopControl.Points = null;
			this.ResizeTopControl.Points.Add(this.CurrentWall.ExternalEndPoint);
		}

		/// <summary>
		/// Unlocked, each handle is made visible and then placed. The drag handle goes on the
		/// center point and the resize handles on the external endpoints, shifted up and left by
		/// their own size on Inside faces. The resize handles are coloured green, and right and
		/// bottom are hidden.
		/// </summary>
		public override void SetControls()
		{
			try
			{
				if (!this.Locked)
				{
					#region set drag control
					try
					{
						this.DragControl.Visible = true;
						var point = this.CurrentWall.CenterPoint;
						switch (this.CurrentWall.Face)
						{
						case WallFace.Inside:
							point.X -= this.DragControl.Width;
							point.Y -= this.DragControl.Height;
							break;
						case WallFace.Vertical:
						case WallFace.Horizontal:
							break;
						}
						this.DragControl.Left = Convert.ToInt32(point.X);
						this.DragControl.Top = Convert.ToInt32(point.Y);
					}
					catch (Exception exception1)
					{
						exception1.LogThis();
					}
					#endregion
					#region set resize left control
					try
					{
						this.ResizeLeftControl.Visible = true;
						var point = this.CurrentWall.ExternalStartPoint.DrawingPoint;
						switch (this.CurrentWall.Face)
						{
						case WallFace.Inside:
							point.X -= this.ResizeLeftControl.Width;
							point.Y -= this.ResizeLeftControl.Height;
							break;
						case WallFace.Vertical:
						case WallFace.Horizontal:
							break;
						}
						this.ResizeLeftControl.Left = Convert.ToInt32(point.X);
						this.ResizeLeftControl.Top = Convert.ToInt32(point.Y);
					}
					catch (Exception exception2)
					{
						exception2.LogThis();
					}
					#endregion
					#region set resize top control
					try
					{
						this.ResizeTopControl.Visible = true;
						var point = this.CurrentWall.ExternalEndPoint.DrawingPoint;
						switch (this.CurrentWall.Face)
						{
						case WallFace.Inside:
							point.X -= this.ResizeTopControl.Width;
							point.Y -= this.ResizeTopControl.Height;
							break;
						case WallFace.Vertical:
						case WallFace.Horizontal:
							break;
						}
						this.ResizeTopControl.Left = Convert.ToInt32(point.X);
						this.ResizeTopControl.Top = Convert.ToInt32(point.Y);
					}
					catch (Exception exception3)
					{
						exception3.LogThis();
					}
					#endregion
					#region set control visiblilty
					try
					{
						this.ResizeLeftControl.BackColor = Color.Green;
						this.ResizeTopControl.BackColor = Color.Green;
						this.ResizeRightControl.Visible = false;
						this.ResizeBottomControl.Visible = false;
					}
					catch (Exception exception4)
					{
						exception4.LogThis();
					}
					#endregion
				}
			}
			catch (Exception exception5)
			{
				exception5.LogThis();
			}
		}

		/// <summary>
		/// Selection depends only on a hit on the current segment, and the result is also stored in
		/// Selected.
		/// </summary>
		public override bool Select(PointF p)
		{
			base.Selected = this.CurrentWall.Select(p);
			return base.Selected;
		}

		/// <summary>
		/// Returns false when Validate fails and also when anything throws, in which case nothing
		/// is logged. On success the object is adjusted to the parent before the distance is
		/// recalculated.
		/// </summary>
		internal override bool OnDragComplete(DragType dragType)
		{
			try
			{
				if (base.Validate())
				{
					this.AdjustToParent();
					this.CalulateDistanceFromTopLeft();
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		public override void ChangePosition()
		{
			this.CurrentWall.Start.Update();
			this.CurrentWall.End.Update();
		}

		public override void UpdateDimensions(DragType dragType)
		{
			this.AdjustToParent();
			if (this.CurrentWall != null)
			{
				this.Dimensions.Left.Pixel = this.CurrentWall.Start.X;
				this.Dimensions.Top.Pixel = this.CurrentWall.Start.Y;
				this.Dimensions.Width.Pixel = this.CurrentWall.End.X;
				this.Dimensions.Length.Pixel = this.CurrentWall.End.Y;
			}
		}

		public override void UpdateLeftTop()
		{
			this.UpdateDimensions(DragType.Move);
		}

		public override void UpdateLength()
		{
			this.UpdateDimensions(DragType.Move);
		}

		public override void UpdateWidth()
		{
			this.UpdateDimensions(DragType.Move);
		}

		public override void SetSelectedProperties()
		{
		}

		public override void UpdateChildDimensions(DragType dragType)
		{
		}

		public override void SetPixelArea()
		{
		}

		[Browsable(false)]
		public override bool IsValidPoints
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The drag handle returns true at once with no effect. Only Building and IrregularShape
		/// parents are handled, both cast to IrregularShape. Any other type, or a null bracket
		/// wall, ends in false. The left handle pairs the parent's external start with the center,
		/// and any other handle pairs the external end with it.
		/// </summary>
		internal override bool OnMouseMove(IDragControl dragControl)
		{
			try
			{
				if (dragControl == this.DragControl)
					return true;
				switch (this.ParentObject.ObjectType)
				{
				case FloorObjectType.Building:
				case FloorObjectType.IrregularShape:
					IrregularShape parent = (IrregularShape)this.ParentObject;
					Wall squreBracket = null;
					if (dragControl == this.ResizeLeftControl)
						squreBracket = parent.AddSqureBracket(this.ParentWall.ExternalStartPoint, this.CurrentWall.CenterPoint);
					else
						squreBracket = parent.AddSqureBracket(this.ParentWall.ExternalEndPoint, this.CurrentWall.CenterPoint);

					if (squreBracket != null)
					{
						// Every handle's point list is cleared, including the list of the handle
						// being dragged. That handle then belongs to the parent, with the new wall
						// selected and its points refilled. The drag handle and the other resize
						// handle are hidden.
						this.ResizeTopControl.Points.Clear();
						this.ResizeLeftControl.Points.Clear();
						this.ResizeBottomControl.Points.Clear();
						this.ResizeRightControl.Points.Clear();
						this.DragControl.Points.Clear();
						dragControl.Points.Clear();

						dragControl.ParentControl = parent;
						parent.SelectedWall = squreBracket;

						this.AddAssociatedPoints(squreBracket, dragControl.Points);
						this.DragControl.Visible = false;
						if (dragControl == this.ResizeLeftControl)
							this.ResizeTopControl.Visible = false;
						else
							this.ResizeLeftControl.Visible = false;

                        this.IsInDrawMode = false;

						return true;
					}
					break;
				}
			}
			catch (Exception exception)
			{
				exception.LogThis();
			}
			return false;
		}

		/// <summary>
		/// Always returns null and adds nothing to parentObject.
		/// </summary>
		public override FloorObject Clone(FloorObject parentObject)
		{
			return null;
		}

		[Browsable(false)]
        public override string MenuText
		{
			get
			{
				return "Offset";
			}
		}
	}
}
