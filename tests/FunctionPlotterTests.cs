/*
 * Drives FunctionPlotter on its own over a 200 by 200 area. SetFunction fixes the formula and
 * range, Analyze appends a text report to a StringBuilder, and DrawFunction paints onto a caller's
 * Graphics, here a bitmap whose pixels the test then reads.
 */
using System.Drawing;
using System.Linq;
using System.Text;
using N2;
using Xunit;

namespace Plotter.Tests
{
    public class FunctionPlotterTests
    {
        static FunctionPlotter Plotter(string function, double min, double max)
        {
            FunctionPlotter plotter = new FunctionPlotter { Width = 200, Height = 200 };
            Assert.True(plotter.SetFunction(function, min, max));
            return plotter;
        }

        static int Count(string text, string part)
        {
            // Counts matching lines, not occurrences of the text.
            return text.Split('\n').Count(line => line.Contains(part));
        }

        [Fact]
        public void AnalyzeFindsRangeRootsAndExtremalsOnTheDefaultRange()
        {
            FunctionPlotter plotter = Plotter("SIN(X)", 0, 7);
            // The shift and zoom change only the view; the report still names [ 0 ; 7 ], so
            // Analyze works on the range given to SetFunction.
            plotter.ShiftLeft();
            plotter.ZoomIn();
            StringBuilder items = new StringBuilder();
            plotter.Analyze(items);
            string text = items.ToString();
            Assert.Contains("On set [ 0 ; 7 ]", text);
            Assert.Contains("Minimal value: " + (-1.0).ToString("F"), text);
            Assert.Contains("Maximal value: " + 1.0.ToString("F"), text);
            // sin(0) is exactly zero, so only the roots at pi and 2 pi have a sign change.
            Assert.Equal(2, Count(text, "Root on set"));
            // On [0; 7] the maximum of sin is at pi/2, about 1.57, and the minimum at 3 pi/2,
            // about 4.71; the next maximum, near 7.85, lies outside the range.
            Assert.Equal(1, Count(text, "Maximum on set"));
            Assert.Equal(1, Count(text, "Minimum on set"));
        }

        [Fact]
        public void AnalyzeSaysWhenThereAreNoRootsOrExtremals()
        {
            StringBuilder items = new StringBuilder();
            // X+5 runs from 4 to 6 and only rises on [-1; 1], so it has neither a root nor an
            // extremum.
            Plotter("X+5", -1, 1).Analyze(items);
            Assert.Contains("Roots not found", items.ToString());
            Assert.Contains("Extremals not found", items.ToString());
        }

        [Fact]
        public void DrawFunctionLeavesAGapWhereTheCurveLeavesTheView()
        {
            FunctionPlotter plotter = Plotter("1/X", -1, 1);
            using (Bitmap bitmap = new Bitmap(200, 200))
            using (Graphics canvas = Graphics.FromImage(bitmap))
            {
                // A white background means any red pixel belongs to the curve.
                canvas.Clear(Color.White);
                plotter.DrawFunction(canvas);
                // 1/X jumps from minus to plus infinity across X = 0, which falls in column 100; a
                // segment joining the two sides would paint most of that column, so fewer than 20
                // red pixels shows the line breaks there.
                int red = Enumerable.Range(0, 200).Count(y => bitmap.GetPixel(100, y).ToArgb() == Color.Red.ToArgb());
                Assert.True(red < 20, red + " red pixels in the middle column");
            }
        }
    }
}
