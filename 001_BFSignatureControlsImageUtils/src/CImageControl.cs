/*
 * A Windows Forms control that captures freehand signature strokes onto an 800 by 800 off-screen
 * bitmap and paints that bitmap on every repaint. Mouse down starts a stroke and mouse move draws
 * each segment onto the bitmap while recording its point. Mouse up stores the stroke as a Point
 * array in Lines, appends its text record to DrawingsDetails and raises SignatureUpdate. The
 * bitmap and its Graphics are created lazily by OnPaint or Clear, so any method that draws through
 * _graphics relies on one of those having run first.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace BFSignatureControls.ImageUtils
{
	public class CImageControl:  System.Windows.Forms.Control
	{
		private Pen _pen = new Pen(Color.Black);
		private System.Drawing.Bitmap _bmp;
		private System.Collections.ArrayList _lines = new ArrayList();
        // Lines contains arrays of point arrays..
        // each element of lines is a drawing

        /// <summary>
        /// these are the points in a drawing
        /// </summary>
        private System.Collections.ArrayList _points = new ArrayList();

        /// <summary>
        /// In mouse_down event, define the point
        /// </summary>
        private Point _lastPoint = new Point(0, 0);
		/// <summary>
		/// Bound to _bmp, so everything drawn through it stays in the bitmap and survives repaints.
		/// </summary>
		private System.Drawing.Graphics _graphics;

		/// <summary>
		/// Whether mouse down or not?  
		/// </summary>
		bool _collectPoints = false ;
		
		long _linecount = 0 ;
		
		/// <summary>
		/// Holds the text record of the stroke in progress; DrawStringbuilder creates it on demand
		/// and mouse up sets it back to null.
		/// </summary>
		StringBuilder _sb;

		public event EventHandler SignatureUpdate;

		/// <summary>
		/// The background color of the signature
		/// </summary>
        private Color _backgroung;

		public Color ImagBackGroudColor
		{
			get
			{
				return _backgroung;
			}
			set
			{
				_backgroung = value;
			}
		}
		public CImageControl()
		{
			ImagBackGroudColor = Color.White;
		}

		/// <summary>
		/// Kept in the Text of the private _txt TextBox, one record per stroke: index, '#', then
		/// "x,y$" per point, then '*'. For example, a first stroke pressed at (10,20) and moved to
		/// (12,22) yields "0#10,20$12,22$*".
		/// </summary>
		public string DrawingsDetails
		{
			get
			{
				return _txt.Text;
			}
			set
			{
				_txt.Text = value;
			}
		}
				
		protected override void OnPaint(PaintEventArgs e)
		{
			CreateGdiObjects();
			e.Graphics.DrawImage(_bmp, 0, 0);
			Cursor.Current = Cursors.Hand;
		}

		/// <summary>
		/// Left empty so the background is not erased before the bitmap is drawn over it; area
		/// beyond the bitmap is not painted here.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// Ignores a second mouse down before mouse up, so a stroke in progress is not
			// restarted.
			if (_collectPoints==false)
			{
				_collectPoints = true;
				_lastPoint.X = e.X;
				_lastPoint.Y = e.Y;
                _points.Clear();
                _points.Add(_lastPoint);
				
				DrawStringbuilder.AppendFormat("{0}",TotalLineCount);
				DrawStringbuilder.Append("#");
				DrawStringbuilder.AppendFormat("{0},{1}",e.X, e.Y);													
				DrawStringbuilder.Append("$");
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (_collectPoints)
			{
				_collectPoints = false;
				// The copy starts with the mouse-down point, followed by each point added in
				// OnMouseMove.
				Point[] p = new Point[_points.Count];
				int ctr = 0;
				for (ctr = 0;ctr <= _points.Count - 1; ctr++)
				{
					Point temp =(System.Drawing.Point)_points[ctr];
					p[ctr].X = temp.X ;
					p[ctr].Y = temp.Y ;
				}
				_lines.Add(p);
				// The record header already used the old count, so stroke indices start at 0.
				TotalLineCount = TotalLineCount +1;
			    _points.Clear();

				DrawStringbuilder.Append("*");
				DrawingsDetails += DrawStringbuilder.ToString() ; 
				
				// Dropping the builder makes the next stroke's record start empty.
				_sb = null;

				RaiseSignatureUpdateEvent();
			}
		}

		protected override void OnMouseMove (MouseEventArgs e)
		{
			base.OnMouseMove (e);
			if (_collectPoints)
			{
				_points.Add(new Point(e.X,e.Y));
				// Each segment joins the previous point to the current one; Invalidate then
				// repaints from the bitmap.
				_graphics.DrawLine(_pen, _lastPoint.X, _lastPoint.Y, e.X, e.Y);		
				_lastPoint.X = e.X;
				_lastPoint.Y = e.Y;

				DrawStringbuilder.AppendFormat("{0},{1}",e.X, e.Y);													
				DrawStringbuilder.Append("$");
				Invalidate();
			}
		}

		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover (e);
			Cursor.Current = Cursors.Hand;
		}

		private void RaiseSignatureUpdateEvent()
		{
			if (SignatureUpdate !=null)
			{
				// Invoke event
				SignatureUpdate (this,System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// If the graphics object has been cleared, or doesn't yet exist, we need
		/// to redraw it.
		/// </summary>
		private void CreateGdiObjects()
		{
			if(_bmp == null)
			{
				// Initialize the bitmap
				InitMemoryBitmap();
			}
		}

		private void InitMemoryBitmap()
		{
			try
			{
				// The size is fixed regardless of the control's size, so strokes beyond 800 pixels
				// fall outside the bitmap.
				_bmp = new Bitmap(800, 800);
				// Get the graphics interface for the bitmap
                _graphics = Graphics.FromImage(_bmp);
				// In case there's already a bitmap, just clear it
				_graphics.Clear(Color.White);

				// The placeholder is drawn in WhiteSmoke, just off white, onto the same bitmap as
				// the strokes.
				Signhere();

				_pen.Width = 2;
			}
			catch
			{}
		}

		public void DrawLine(int StartX, int StartY, int EndX, int EndY)
		{
			// Draw one line from (X,Y)  to (EndX, EndY);

			try
			{
				_graphics.DrawLine(_pen, StartX, StartY, EndX, EndY);
				Invalidate();
			}
			catch
			{}
			
		}

		public void DeleteLine(int StartX, int StartY, int EndX, int EndY)
		{
			// Delete the line from (X,Y) to (EndX, EndY);
			// ERASE THE LINE DRAWING 

			try
			{
				// Erases by drawing white over the line, which also overwrites anything else under
				// it.
				using (Pen pen = new Pen(Color.White))
				_graphics.DrawLine(pen, StartX, StartY, EndX, EndY);
				Invalidate();
			}
			catch
			{}
		}

		public void DrawRectangle(int StartX, int StartY, int lWidth, int lHight)
		{
			try
			{
				Pen pen = _pen;
				_graphics.DrawRectangle(pen, StartX, StartY, lWidth,lHight);
				Invalidate();
			}
			catch
			{}
		}

		public void DrawEllipse(int StartX, int StartY, int lWidth, int lHight)
		{
			try
			{
				Pen pen = _pen;
				_graphics.DrawEllipse(pen, StartX, StartY, lWidth,lHight);
				Invalidate();
			}
			catch
			{}
		}

		public void DrawString(string ltext, Font lFont, Brush lBrush ,float StartX, float StartY)
		{
			try
			{
				_graphics.DrawString(ltext, lFont, lBrush,  StartX, StartY);
				Invalidate();
			}
			catch
			{}
		}


		public void FillRectangle(Brush lBrush ,int StartX, int StartY, int lWidth, int lHight)
		{
			try
			{
				_graphics.FillRectangle(lBrush, StartX, StartY, lWidth,lHight);
				Invalidate();
			}
			catch
			{}
		}

		public void FillEllipse(Brush lBrush, int StartX, int StartY, int lWidth, int lHight)
		{
			try
			{
				Pen pen = _pen;
				_graphics.FillEllipse(lBrush, StartX, StartY, lWidth,lHight);
				Invalidate();
			}
			catch
			{}
		}

		/// <summary>
		/// Only the color is copied; the current pen's width is kept.
		/// </summary>
		public void ColorofPen(Pen p)
		{
			_pen.Color = p.Color;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_graphics != null) _graphics.Dispose();
				if (_bmp != null) _bmp.Dispose();
				if (_pen != null) _pen.Dispose();
				_graphics = null;
				_bmp = null;
			}
			base.Dispose(disposing);
		}

		public void Clear()
		{	
			if(_lines.Count>0) _lines.Clear();
			DrawingsDetails = "";
			TotalLineCount = 0;
			// Makes sure the bitmap exists, so Clear also works before the first paint.
			CreateGdiObjects();
			_graphics.Clear(Color.White);
			Signhere();
			Invalidate();
		}
        
		private void Signhere()
		{
			try
			{
				using (Font font = new Font("Verdana", 30, FontStyle.Bold))
				using (SolidBrush brush = new SolidBrush(Color.WhiteSmoke))
				_graphics.DrawString("Sign here" , font, brush , 70, 50);
			}
			catch
			{
			}
		}

		/// <summary>
		/// The setter replaces the pen used by every drawing method, and Dispose disposes whichever
		/// pen is current then.
		/// </summary>
		public Pen CurrentColor
		{
			get
			{
				return _pen;
			}
			set
			{
				_pen = value;
			}
		}

		/// <summary>
		/// Wipes the whole bitmap, strokes and placeholder included, while Lines and
		/// DrawingsDetails keep their contents.
		/// </summary>
		public void setBackgroundColor(Color c)
		{
			_graphics.Clear(c);			
		}

		public void DefaultBackgroundColor()
		{
			_graphics.Clear(Color.White);			
		}

		public StringBuilder DrawStringbuilder
		{
			get
			{
				if(_sb == null)
					_sb = new StringBuilder();
				return _sb;
			}
		}
		
		public long TotalLineCount
		{
			get
			{
				return _linecount;
			}
			set
			{
				_linecount = value;
			}
		}
		// These controles to manage the BFSignatureControl
        private System.Windows.Forms.TextBox _txt = new TextBox();		

		/// <summary>
		/// Returns the live list, so changes made by callers affect the control's stored strokes.
		/// </summary>
		public ArrayList Lines => _lines;
    }
}
