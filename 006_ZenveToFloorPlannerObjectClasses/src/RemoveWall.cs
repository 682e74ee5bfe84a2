/*
 * Marks a stretch of its parent wall as a gap and shows it in menus as "Missing Wall". CreateWalls
 * snaps the given start and end points onto the parent wall, along the axis that matches the side
 * the object sits on, and stores them as a single Wall segment. It then runs the base setup, the
 * distance calculation and AdjustToParent. Painting, dimension updates and mouse moves call
 * AdjustToParent again so the segment keeps to the parent. Three on-screen handles are used: a
 * drag handle that carries both ends, and two resize handles that each carry one end.
 */
using ZenveTo.FloorPlanner.DataUtil;
using System;
using System.ComponentModel;
using System.Drawing;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
	public class RemoveWall : AreaObjects
	{
		/// <summary>
		/// No segment exists until CreateWalls adds one, so members that read CurrentWall depend on
		/// CreateWalls having run first.
		/// </summary>
		public RemoveWall(int parentWallIndex, float zoomFactor)
		{
			this.ZoomFactor = zoomFactor;
			this.ParentWallIndex = parentWallIndex;
		}

		[Browsable(false)]
		public override FloorObjectType ObjectType
		{
			get
			{
				return FloorObjectType.RemoveWall;
			}
		}

		/// <summary>
		/// The four arguments are a start point (left, top) and an end point (width, height), not a
		/// size. Example: on a Top side, (10, 0, 50, 0) keeps both y values and replaces 10 and 50
		/// with the parent's GetX for each point. On Left or Right only the y values are snapped,
		/// and any other side leaves all four unchanged.
		/// </summary>
		public override void CreateWalls(float left, float top, float width, float height)
		{
			float x = left;
			float y = top;
			float x2 = width;
			float y2 = height;
			switch (base.Side)
			{
			case WallSide.Top:
			case WallSide.Bottom:
				x = base.ParentWall.GetX(new PointF(x, y));
				x2 = base.ParentWall.GetX(new PointF(x2, y2));
				break;
			case WallSide.Left:
			case WallSide.Right:
				y = base.ParentWall.GetY(new PointF(x, y));
				y2 = base.ParentWall.GetY(new PointF(x2, y2));
				break;
			}
			// The segment has to be in Walls before the three setup calls that follow run.
			this.Walls.Add(new Wall(new BFPoint(x, y, base.ZoomFactor), new BFPoint(x2, y2, base.ZoomFactor), base.Side, base.ZoomFactor));
			this.CreateWalls();
			this.CalulateDistanceFromTopLeft();
			this.AdjustToParent();
		}

		public override void Draw(Graphics gr)
		{
			try
			{
				// If the segment is wider than its parent, AfterEdit(false) runs first. Painting
				// still goes ahead in the same call.
				if (this.CurrentWall.Width.Dimension > base.ParentWall.Width.Dimension)
				{
					this.AfterEdit(false);
				}
				// The width label appears only while the object is selected, but the left distance
				// is drawn every time. Any exception is logged rather than thrown out of the
				// paint.
				base.DrawCurrentWall(gr, this.BackgroundColor);
				if (base.Selected)
				{
					this.CurrentWall.WriteWidth(gr, false);
				}
				base.DrawLeftDistance(gr);
			}
			catch (Exception exception)
			{
				exception.LogThis();
			}
		}

		public override void DrawFadedObject(Graphics gr)
		{
			base.DrawCurrentWall(gr, Color.Transparent);
		}

		/// <summary>
		/// The right and bottom handles are hidden after ShowDragControls, so only the drag handle
		/// and the two resize handles stay visible.
		/// </summary>
		public override void AssociateResizableControls()
		{
			this.AddDragControl();
			this.AddResizeLeftControl();
			this.AddResizeTopControl();
			base.ShowDragControls();
			base.SetResizeRightAndBottomControlVisibility(false);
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
		/// The left handle carries only Start and the top handle only End, so each one moves a
		/// single end along the wall direction.
		/// </summary>
		public override void AddResizeLeftControl()
		{
			this.ResizeLeftControl.ParentControl = this;
			this.ResizeLeftControl.DragDirection = this.CurrentWall.Direction;
			this.ResizeLeftControl.Points = null;
			this.ResizeLeftControl.Points.Add(this.CurrentWall.Start);
		}

		public override void AddResizeTopControl()
		{
			this.ResizeTopControl.ParentControl = this;
			this.ResizeTopControl.DragDirection = this.CurrentWall.Direction;
			this.ResizeTopControl.Points = null;
			this.ResizeTopControl.Points.Add(this.CurrentWall.End);
		}

		/// <summary>
		/// Nothing moves while Locked. On an Inside face each handle is shifted up and left by its
		/// own size. On Vertical or Horizontal faces the handle's top-left corner sits on the
		/// point. Each block has its own try, so one failure does not stop the others.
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
						var point = this.CurrentWall.Start.DrawingPoint;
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
						var point = this.CurrentWall.End.DrawingPoint;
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
						base.SetResizeRightAndBottomControlVisibility(false);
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

		public override void ChangePosition()
		{
			this.CurrentWall.Start.Update();
			this.CurrentWall.End.Update();
		}

		/// <summary>
		/// The four Dimensions values hold the Start and End coordinates in pixels, taken after the
		/// segment has been adjusted to the parent.
		/// </summary>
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

		public override bool IsValidPoints
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Always returns true, even when AdjustToParent throws and the exception is only logged.
		/// </summary>
		internal override bool OnMouseMove(IDragControl dragControl)
		{
			try
			{
				this.AdjustToParent();
			}
			catch (Exception exception)
			{
				exception.LogThis();
			}
			return true;
		}

		[Browsable(true)]
		public override Dimension<float> AreaWidth
		{
			get
			{
				return base.AreaWidth;
			}
		}

		/// <summary>
		/// The copy is added to parentObject before CreateWalls re-snaps this object's first
		/// segment endpoints onto it. Returns null when parentObject is null or when any step
		/// throws.
		/// </summary>
		public override FloorObject Clone(FloorObject parentObject)
		{
			try
			{
				if (parentObject != null)
				{
					var cloneObject = new RemoveWall(this.ParentWallIndex, this.ZoomFactor);
					parentObject.AddObject(cloneObject);
					cloneObject.CreateWalls(this.Walls[0].Start.X, this.Walls[0].Start.Y, this.Walls[0].End.X, this.Walls[0].End.Y);
					return CloneProperties(cloneObject);
				}
			}
			catch (Exception exception)
			{
				exception.LogThis();
			}
			return null;
		}

		[Browsable(false)]
		public override string MenuText
		{
			get
			{
				return "Missing Wall";
			}
		}
	}
}
