/*
 * Draws a single-variable function, parsed by one shared static FunctionParser, onto a Graphics
 * surface, and keeps the visible rectangle as world bounds MinX..MaxX and MinY..MaxY. SetFunction
 * stores the default x range, parses the text and calls ResetView, which fits the y bounds around
 * the sample closest to zero and sets the grid spacing. DrawGrid and DrawFunction then map world
 * values to pixels through ToScreenX and ToScreenY. Zoom, shift and drag methods only change the
 * bounds and grid step, so the caller must redraw after them. Width, Height and TapPoint are set
 * by the caller and are used as divisors and pixel positions. Analyze samples the default range,
 * not the current view, and writes value range, roots and extremes as text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using DrareLix;

namespace N2
{
	public class FunctionPlotter
	{
		/// <summary>
		/// Static, so every FunctionPlotter instance shares one parsed function, and SetFunction on
		/// any instance changes what all of them draw and analyze.
		/// </summary>
		public static FunctionParser parser = new FunctionParser();
		public Point TapPoint;
		/// <summary>
		/// Number of sample intervals across the x range, used by ResetView, DrawFunction and each
		/// pass of Analyze.
		/// </summary>
		public int Step = 400;
		private double MinX, MaxX, MinY, MaxY;
		private double DefaultMinX, DefaultMaxX;
		private double GridCenterX, GridCenterY, GridStep;
		public int Width, Height;
		/// <summary>
		/// Zoom 2 halves or doubles the visible span per call; Shift 4 moves the view by a quarter
		/// of the span.
		/// </summary>
		private double Zoom = 2, Shift = 4;
		private static Font BoldFont = new Font("Tahoma", 8, FontStyle.Bold);
		private static SolidBrush DefaultSolidBrush = new SolidBrush(Color.Black);
		private static Pen GrayPen = new Pen(Color.Gray);
		private static Pen RedPen = new Pen(Color.Red);
		private int RoundToInt(double value)
		{
			return (Int32)Math.Round(value, 0);
		}
		private int ToScreenX(double x)
		{
			// Maps MinX to pixel 0 and MaxX to Width-1; for example MinX 0, MaxX 10, Width 101
			// puts x = 5 at pixel 50.
			return RoundToInt((x - MinX) * (Width - 1) / (MaxX - MinX));
		}
		private int ToScreenY(double y)
		{
			// Screen y grows downward, so the value is flipped: MaxY lands at pixel 1 and MinY at
			// Height.
			return Height - RoundToInt((y - MinY) * (Height - 1) / (MaxY - MinY));
		}

		public bool SetFunction(string function, double min, double max)
		{
			DefaultMinX = min;
			DefaultMaxX = max;
			parser.Function = function;
			// On a parse failure the default range and parser text have already changed, but the
			// view bounds are left as they were.
			if(!parser.Parse()) return false;
			ResetView();
			return true;
		}

		public void DrawGrid(Graphics canvas)
		{
			double x, y;
			double GridStartX = GridCenterX;
			double GridStartY = GridCenterY;
			// Moves the grid origin to the first multiple of GridStep from the grid center at or
			// after MinX. Example: center 0, step 2, MinX -5 gives 0 - 2*floor(5/2) = -4.
			if (GridCenterX < MinX)
				GridStartX += GridStep * Math.Ceiling((MinX - GridCenterX) / GridStep);
			else
				GridStartX -= GridStep * Math.Floor((GridCenterX - MinX) / GridStep);
			// Same alignment for the horizontal lines along y.
			if (GridCenterY < MinY)
				GridStartY += GridStep * Math.Ceiling((MinY - GridCenterY) / GridStep);
			else
				GridStartY -= GridStep * Math.Floor((GridCenterY - MinY) / GridStep);
			canvas.Clear(Color.White);
			for(x = GridStartX; x <= MaxX; x += GridStep)
				canvas.DrawLine(GrayPen, ToScreenX(x), 0, ToScreenX(x), Height - 1);
			for(y = GridStartY; y <= MaxY; y += GridStep)
				canvas.DrawLine(GrayPen, 0, ToScreenY(y), Width - 1, ToScreenY(y));
			// Labels are drawn after every line so the text sits on top of the grid; x labels run
			// along the bottom edge.
			for(x = GridStartX; x <= MaxX; x += GridStep)
				canvas.DrawString(x.ToString("F"), BoldFont, DefaultSolidBrush, ToScreenX(x) + 2, Height - 12);
			for(y = GridStartY; y <= MaxY; y += GridStep)
				canvas.DrawString(y.ToString("F"), BoldFont, DefaultSolidBrush, 0, ToScreenY(y) - 12);
		}

		public void DrawFunction(Graphics canvas)
		{
			double x, y, dx;
			dx = (MaxX - MinX) / Step;
			double lastX, lastY;
			bool lastXNotOk;
            lastX = MinX;
			lastY = parser.Calculate(lastX);
			// A point counts as bad if evaluation failed or it lies outside MinY..MaxY; segments
			// touching a bad point are skipped, so poles and off-screen parts leave gaps instead
			// of lines clipped at the edge.
			lastXNotOk = parser.Error | !(lastY >= MinY & lastY <= MaxY);
			for (x = MinX + dx; x <= MaxX; x += dx)
			{
				y = parser.Calculate(x);
				bool notOk = parser.Error | !(y >= MinY & y <= MaxY);
				if (!notOk & !lastXNotOk)
					canvas.DrawLine(RedPen, ToScreenX(lastX), ToScreenY(lastY), ToScreenX(x), ToScreenY(y));
				lastX = x;
				lastY = y;
				lastXNotOk = notOk;
			}
		}

		public void Analyze(StringBuilder	Items)
		{
			// Clears whatever the caller's builder held before writing the report.
			Items.Remove(0, Items.Length);
			Items.Append("Analyze of function: " + parser.Function + "\r\n");
			Items.Append("On set [ " + DefaultMinX + " ; " + DefaultMaxX + " ]\r\n");
			Items.Append("\r\n");
			Items.Append("Minimal and maximal value:\r\n");
            double v, dx, x;
			double Max, Min;
			bool Found;
			dx = (DefaultMaxX - DefaultMinX) / Step;
			x = DefaultMinX;
			Found = false;
			Max = double.MinValue;
			Min = double.MaxValue;
            while (x <= DefaultMaxX)
			{
				v = parser.Calculate(x);
				if (!parser.Error)
				{
					Found = true;
					if (v < Min)
						Min = v;
					if (v > Max)
						Max = v;
				}
				x += dx;
			}

			if (!Found)
				Items.Append("No points found\r\n");
			else
			{
				Items.Append("Minimal value: " + Min.ToString("F") + "\r\n");
				Items.Append("Maximal value: " + Max.ToString("F") + "\r\n");
			}
			Items.Append("\r\n");
			Items.Append("Finding roots:\r\n");
			dx = (DefaultMaxX - DefaultMinX) / Step;
			x = DefaultMinX;
			Found = false;
			bool PreviosFound = false;
			double PreviosValue = 0;
			while (x <= DefaultMaxX)
			{
				v = parser.Calculate(x);
				if (!parser.Error)
				{
					// A root is reported only when two consecutive valid samples have strictly
					// opposite signs; a sample that is exactly zero makes the product zero and is
					// not reported.
					if (PreviosFound & v * PreviosValue < 0)
					{
						Items.Append("Root on set [ " + (x - dx) + " ; " + x.ToString("F") + " ]\r\n");
						Found = true;
					}
				}
				// An evaluation error breaks the chain, so no sign change is paired across a
				// failed sample.
				PreviosFound = !parser.Error;
				PreviosValue = v;
				x += dx;
			}
			if (!Found)
				Items.Append("Roots not found\r\n");
			Items.Append("\r\n");
			Items.Append("Extremals:\r\n");
			dx = (DefaultMaxX - DefaultMinX) / Step;
			x = DefaultMinX;
			Found = false;
			PreviosFound = false;
			bool DoubleFound = false;
			double DoublePrevious = 0;
			double SecondPrevious = 0;
			while (x <= DefaultMaxX)
			{
				v = parser.Calculate(x);
				if (!parser.Error)
				{
					if (PreviosFound)
					{
						if (DoubleFound)
						{
							// SecondPrevious is the sample at x-dx and DoublePrevious the one at
							// x-2dx; the middle one is compared with both neighbours, and on a
							// flat stretch both tests pass, so both a minimum and a maximum are
							// listed.
							if (SecondPrevious <= v & SecondPrevious <= DoublePrevious)
							{
								Items.Append("Minimum on set [ " + (x - dx).ToString("F") + " ; " + (x + dx).ToString("F") + " ]\r\n");
								Found = true;
							}
							if (SecondPrevious >= v & SecondPrevious >= DoublePrevious)
							{
								Items.Append("Maximum on set [ " + (x - dx).ToString("F") + " ; " + (x + dx).ToString("F") + " ]\r\n");
								Found = true;
							}
						}
					}
				}
				// The history is shifted oldest-first so each older slot takes the previous value
				// before that value is overwritten.
				DoubleFound = PreviosFound;
				PreviosFound = !parser.Error;
				DoublePrevious = SecondPrevious;
				SecondPrevious = v;
				x += dx;
			}
			if (!Found)
				Items.Append("Extremals not found\r\n");
		}

		public void ZoomIn()
		{
			double dX = (MaxX - MinX) / 2;
			double dY = (MaxY - MinY) / 2;
			// The new centre is the world point under TapPoint and the half-span shrinks by Zoom;
			// for example x 0..10, Width 100, TapPoint.X 25 gives centre 2.5 and range 0..5.
			MaxX = MinX + TapPoint.X * 2 * dX / Width + dX / Zoom;
			MaxY = MinY + (Height - TapPoint.Y) * 2 * dY / Height + dY / Zoom;
			MinX = MinX + TapPoint.X * 2 * dX / Width - dX / Zoom;
			MinY = MinY + (Height - TapPoint.Y) * 2 * dY / Height - dY / Zoom;
			// Scaling the grid step with the span keeps the same number of grid lines on screen.
			GridStep /= Zoom;
		}

		public void ZoomOut()
		{
			double dX = (MaxX - MinX) / 2;
			double dY = (MaxY - MinY) / 2;
			MaxX = MinX + TapPoint.X * 2 * dX / Width + dX * Zoom;
			MaxY = MinY + (Height - TapPoint.Y) * 2 * dY / Height + dY * Zoom;
			MinX = MinX + TapPoint.X * 2 * dX / Width - dX * Zoom;
			MinY = MinY + (Height - TapPoint.Y) * 2 * dY / Height - dY * Zoom;
			GridStep *= Zoom;
		}

		public void ResetView()
		{
			double z = double.MaxValue, y, dx, x;
			MinX = DefaultMinX;
			MaxX = DefaultMaxX;
			dx = (MaxX - MinX) / Step;
			for (x = MinX; x <= MaxX; x += dx)
			{
				y = parser.Calculate(x);
				// Keeps the valid sample with the smallest absolute value; if no sample evaluates,
				// z stays double.MaxValue.
				if (!parser.Error & Math.Abs(y) < Math.Abs(z))
					z = y;
			}
			// The y span equals the x span times Height/Width, so both axes use the same units per
			// pixel; x -5..5 on 400x200 pixels with z 0 gives y -2.5..2.5.
			MinY = z - Height * (MaxX - MinX) / Width / 2;
			MaxY = z + Height * (MaxX - MinX) / Width / 2;
			GridCenterX = (MaxX + MinX) / 2;
			GridCenterY = (MaxY + MinY) / 2;
			// Five grid cells across the default x range, centred on the view.
			GridStep = (MaxX - MinX) / 5;
		}

		public void MoveTo(int x, int y)
		{
			double dX = MaxX - MinX;
			double dY = MaxY - MinY;
			// Shifts by the pixel distance dragged since TapPoint; screen y grows downward, hence
			// the reversed y difference, and storing the new point makes later calls incremental.
			MinX += dX * (TapPoint.X - x) / Width;
			MaxX += dX * (TapPoint.X - x) / Width;
			MinY += dY * (y - TapPoint.Y) / Height;
			MaxY += dY * (y - TapPoint.Y) / Height;
			TapPoint.X = x;
			TapPoint.Y = y;
		}

		public void ShiftLeft()
		{
			double v = (MaxX - MinX) / Shift;
			MaxX -= v;
			MinX -= v;
		}

		public void ShiftRight()
		{
			double v = (MaxX - MinX) / Shift;
			MaxX += v;
			MinX += v;
		}

		public void ShiftUp()
		{
			// Raising both y bounds moves the window up, so the curve appears to move down.
			double v = (MaxY - MinY) / Shift;
			MaxY += v;
			MinY += v;
		}

		public void ShiftDown()
		{
			double v = (MaxY - MinY) / Shift;
			MaxY -= v;
			MinY -= v;
		}

		public void ShowValueAtTapPoint()
		{
			double x, y;
			// Converts only the tapped pixel column to world x; the reported value comes from the
			// function, not from the tapped y.
			x = MinX + TapPoint.X * (MaxX - MinX) / Width;
			y = parser.Calculate(x);
			if (parser.Error)
				MessageBox.Show("Can`t count value in the point!", "Error");
			else
				MessageBox.Show("F( " + x.ToString("F") + " ) = " + y.ToString("F"), "Value in the point");
		}
		
	}
}
