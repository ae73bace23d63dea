/*
 * Exercises the whole form through User, which runs it on its own STA thread, presses Start on the
 * splash, records and closes message boxes and answers the save dialog. Each test hands User.Run a
 * job that switches tabs, sets text boxes and raises mouse, menu and toolbar events, then reads
 * the outcome back as message texts, rows of the red curve or written files. The default formula
 * is sqr(x) on [-1; 1], so values read through the Get value item have simple squares to compare
 * against, checked within a tolerance.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using N2;
using Xunit;

namespace Plotter.Tests
{
    public class PlotterTests
    {
        static string Number(double value)
        {
            // Two decimals in the current culture, the form the info text uses.
            return value.ToString("F");
        }

        /// <summary>Checks a "F( x ) = y" message to within a few pixels, since the panel's width
        /// need not split into whole quarters.</summary>
        static void AssertValue(double x, double y, string message)
        {
            // "F( 0.50 ) = 0.25" splits into "F", " 0.50 ", " " and " 0.25", so parts 1 and 3 hold
            // x and y.
            string[] parts = message.Split('(', ')', '=');
            Assert.InRange(double.Parse(parts[1]), x - 0.05, x + 0.05);
            Assert.InRange(double.Parse(parts[3]), y - 0.05, y + 0.05);
        }

        /// <summary>The graph as it stands on the screen.</summary>
        static Bitmap Picture(Control panel)
        {
            Bitmap bitmap = new Bitmap(panel.Width, panel.Height);
            // Draws the panel as it is painted now, so each call sees the latest view.
            panel.DrawToBitmap(bitmap, new Rectangle(0, 0, panel.Width, panel.Height));
            return bitmap;
        }

        /// <summary>The first row from the top where the curve crosses the given column.</summary>
        static int CurveRow(User user, int x)
        {
            Control panel = user.Get<Control>("drawPanel");
            using (Bitmap bitmap = Picture(panel))
            {
                // FirstOrDefault gives 0 when the column has no red pixel, so a missing curve
                // reads as the top row.
                return Enumerable.Range(0, panel.Height).FirstOrDefault(y => bitmap.GetPixel(x, y).ToArgb() == Color.Red.ToArgb());
            }
        }

        [Fact]
        public void StartShowsTheInputTabOnceTheSplashBarIsFull()
        {
            User.Run(user =>
            {
                // User records the bar's value when the splash enables Start, so this proves Start
                // waits for a full bar.
                Assert.Equal(100, user.SplashProgress);
                Assert.True(user.Form.Visible);
                Assert.Equal(0, user.Get<TabControl>("tabControl").SelectedIndex);
                // The toolbar covers neither the tab headers nor the tab pages.
                Rectangle tabs = user.Get<TabControl>("tabControl").Bounds;
                Assert.False(tabs.IntersectsWith(user.Get<ToolBar>("toolBar").Bounds));
                // The graph panel lies whole within its tab page.
                Assert.True(user.Get<TabPage>("tabPageGraph").ClientRectangle.Contains(user.Get<Control>("drawPanel").Bounds));
            });
        }

        [Fact]
        public void LiveCheckMarksTheFormula()
        {
            User.Run(user =>
            {
                Label state = user.Get<Label>("labelState");
                foreach (string function in new[] { "sin(x)*2", "2x", "sin(" })
                {
                    // Setting Text alone must update the label, with no button pressed: "ok" in
                    // blue for a formula that parses, "X" in red otherwise.
                    user.Get<TextBox>("textBoxFunction").Text = function;
                    bool good = function == "sin(x)*2";
                    Assert.Equal(good ? "ok" : "X", state.Text);
                    Assert.Equal(good ? Color.Blue : Color.Red, state.ForeColor);
                }
            });
        }

        [Fact]
        public void KeypadTypesIntoTheBoxThatLastHadFocus()
        {
            User.Run(user =>
            {
                string dot = N2.Plotter.DecimalSepator.ToString();
                TextBox function = user.Get<TextBox>("textBoxFunction");
                TextBox min = user.Get<TextBox>("textBoxMinX");
                Func<string, Button> key = name => user.Get<Button>("button_" + name);
                min.Focus();
                // Min shows "-1.00"; the caret sits between the sign and the 1, so typing 2 there
                // gives "-21.00".
                min.SelectionStart = 1;
                key("2").PerformClick();
                Assert.Equal("-21" + dot + "00", min.Text);
                function.Focus();
                function.Text = "x";
                function.SelectionStart = 0;
                // The sin key inserts "sin(" at the caret before x; backspace then removes the
                // bracket, leaving the caret after the inserted text.
                key("sin").PerformClick();
                Assert.Equal("sin(x", function.Text);
                key("backspc").PerformClick();
                Assert.Equal("sinx", function.Text);
                key("pi").PerformClick();
                key("e").PerformClick();
                key("dot").PerformClick();
                // The keys insert their text after x with nothing between the pieces, so no number
                // is formed.
                Assert.Equal("sinx3" + dot + "142" + dot + "71" + dot, function.Text);
                key("clean").PerformClick();
                // Clean empties only the box that last had focus; min keeps its value.
                Assert.Equal("", function.Text);
                Assert.Equal("-21" + dot + "00", min.Text);
            });
        }

        [Fact]
        public void GraphPlotsTheFormulaOrSaysWhatIsWrong()
        {
            User.Run(user =>
            {
                user.Tab(1);
                Control panel = user.Get<Control>("drawPanel");
                // sqr(x) on [-1; 1]: the view centres on its lowest value, 0 at x = 0.
                Assert.InRange(CurveRow(user, panel.Width / 2), panel.Height / 2 - 3, panel.Height / 2 + 3);
                TextBox min = user.Get<TextBox>("textBoxMinX"), max = user.Get<TextBox>("textBoxMaxX");
                string[][] inputs = { new[] { "a", "1", "sqr(x)" }, new[] { "-1", "b", "sqr(x)" }, new[] { "1", "-1", "sqr(x)" }, new[] { "-1", "1", "2x" } };
                // The four inputs fail in turn on min, max, their order and the formula; each
                // switch to the graph tab must raise exactly one message box, which User closes
                // and records.
                foreach (string[] input in inputs)
                {
                    user.Tab(0);
                    min.Text = input[0];
                    max.Text = input[1];
                    user.Get<TextBox>("textBoxFunction").Text = input[2];
                    user.Tab(1);
                }
                Assert.Equal(new[] { "Invalid value of MinX!", "Invalid value of MaxX!", "MinX should be less than MaxX!", "Syntax error in function definition!!" }, user.Messages);
                // After the last failure the form is back on the input tab.
                Assert.Equal(0, user.Get<TabControl>("tabControl").SelectedIndex);
            });
        }

        [Fact]
        public void DraggingAndTheToolbarMoveTheView()
        {
            User.Run(user =>
            {
                user.Tab(1);
                Control panel = user.Get<Control>("drawPanel");
                // A quarter across and halfway down, where the default view has x = -0.5.
                int x = panel.Width / 4, y = panel.Height / 2;
                string before = user.ValueAt(x, y);
                // Moving without a pressed button must leave the view as it was.
                User.Raise(panel, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x + 80, y + 30, 0));
                Assert.Equal(before, user.ValueAt(x, y));
                User.Raise(panel, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                User.Raise(panel, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, x + 80, y, 0));
                User.Raise(panel, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x + 80, y, 0));
                // After an 80 pixel drag to the right, the value read at x + 80 is the one that
                // was at x before.
                Assert.Equal(before, user.ValueAt(x + 80, y));
                // Resets the view so the toolbar checks start from [-1; 1].
                user.Hold(x, y, "menuItemDefaultResolution");
                // The view is [-1; 1] wide, so a quarter shift moves it by 0.5.
                user.Tool("toolBarButtonLeft");
                // Shifting left turns the view into [-1.5; 0.5], so x = 0 now lies three quarters
                // across.
                AssertValue(0, 0, user.ValueAt(panel.Width * 3 / 4, y));
                user.Tool("toolBarButtonRight");
                user.Tool("toolBarButtonRight");
                // Two right shifts give [-0.5; 1.5], putting x = 0 a quarter across.
                AssertValue(0, 0, user.ValueAt(panel.Width / 4, y));
                user.Tool("toolBarButtonLeft");
                int row = CurveRow(user, panel.Width / 2);
                user.Tool("toolBarButtonUp");
                // Up moves the curve a quarter of the panel lower on the screen; Down puts it back
                // to within a pixel.
                Assert.InRange(CurveRow(user, panel.Width / 2) - row, panel.Height / 4 - 2, panel.Height / 4 + 2);
                user.Tool("toolBarButtonDown");
                Assert.InRange(CurveRow(user, panel.Width / 2), row - 1, row + 1);
            });
        }

        [Fact]
        public void ZoomCentresOnThePressedPointAndDefaultViewResets()
        {
            User.Run(user =>
            {
                user.Tab(1);
                Control panel = user.Get<Control>("drawPanel");
                // Three quarters across the default view is x = 0.5.
                int quarter = panel.Width * 3 / 4, y = panel.Height / 2;
                user.Hold(quarter, y, "menuItemZoonIn");
                // Zooming in around x = 0.5 halves the width to [0; 1], so the centre reads 0.5
                // and three quarters reads 0.75, whose square is 0.5625.
                AssertValue(0.5, 0.25, user.ValueAt(panel.Width / 2, y));
                AssertValue(0.75, 0.5625, user.ValueAt(quarter, y));
                user.Hold(panel.Width / 2, y, "menuItemZoomOut");
                // Zooming out around the centre doubles the width to [-0.5; 1.5], so three
                // quarters across reads 1.
                AssertValue(1, 1, user.ValueAt(quarter, y));
                user.Hold(quarter, y, "menuItemDefaultResolution");
                AssertValue(0.5, 0.25, user.ValueAt(quarter, y));
                user.Tool("toolBarButtonZoomIn");
                // The toolbar zoom keeps the centre at 0, so [-0.5; 0.5] puts 0.25 at three
                // quarters, squared 0.0625.
                AssertValue(0.25, 0.0625, user.ValueAt(quarter, y));
                user.Tool("toolBarButtonZoomOut");
                user.Tool("toolBarButtonZoomOut");
                // Two zoom-outs give [-2; 2], where three quarters across reads 1.
                AssertValue(1, 1, user.ValueAt(quarter, y));
                user.Tool("toolBarButtonZoomDefault");
                AssertValue(0.5, 0.25, user.ValueAt(quarter, y));
            });
        }

        [Fact]
        public void GetValueShowsTheFunctionAtThePressedPoint()
        {
            User.Run(user =>
            {
                user.Tab(1);
                Control panel = user.Get<Control>("drawPanel");
                // Pressed near the top edge: the value depends on the column alone, and three
                // quarters across is x = 0.5.
                AssertValue(0.5, 0.25, user.ValueAt(panel.Width * 3 / 4, 10));
            });
        }

        [Fact]
        public void InfoAnalyzesTheFormulaOnTheRange()
        {
            User.Run(user =>
            {
                user.Tab(2);
                string text = user.Get<TextBox>("textBox").Text;
                // The heading shows the formula in upper case, and sqr(x) on [-1; 1] ranges from 0
                // at the centre to 1 at both ends without changing sign.
                Assert.Contains("Analyze of function: SQR(X)", text);
                Assert.Contains("Minimal value: " + Number(0), text);
                Assert.Contains("Maximal value: " + Number(1), text);
                Assert.Contains("Roots not found", text);
                Assert.Contains("Minimum on set", text);
            });
        }

        [Fact]
        public void ExitEndsTheProgram()
        {
            User.Run(user =>
            {
                user.Tool("toolBarButtonExit");
                // Either outcome counts, since the form may be closed or only hidden.
                Assert.True(user.Form.IsDisposed || !user.Form.Visible);
            });
        }

        [Fact]
        public void SaveToBitmapWritesThePanelAsA16BitBmp()
        {
            User.Run(user =>
            {
                user.Tab(1);
                Control panel = user.Get<Control>("drawPanel");
                // User types this name into the Save As dialog; deleting it first keeps an older
                // file from passing.
                user.FileName = Path.Combine(Path.GetTempPath(), "plot.bmp");
                File.Delete(user.FileName);
                user.Hold(10, 10, "menuItemSaveToBitmap");
                byte[] file = File.ReadAllBytes(user.FileName);
                // In a BMP the bit count sits at byte 28 and the width and height at 18 and 22,
                // all after the 14-byte file header; pixels start at 54.
                Assert.Equal(16, BitConverter.ToInt16(file, 28));
                Assert.Equal(panel.Width, BitConverter.ToInt32(file, 18));
                Assert.Equal(panel.Height, BitConverter.ToInt32(file, 22));
                // Two bytes a pixel padded to a multiple of four: a width of 201 gives 402, padded
                // to 404.
                int stride = (panel.Width * 2 + 3) / 4 * 4;
                using (Bitmap screen = Picture(panel))
                {
                    for (int y = 0; y < panel.Height; y++)
                        for (int x = 0; x < panel.Width; x++)
                        {
                            Color c = screen.GetPixel(x, y);
                            // Rows are stored bottom up, so screen row y is file row Height - 1 -
                            // y.
                            int pixel = BitConverter.ToUInt16(file, 54 + (panel.Height - 1 - y) * stride + 2 * x);
                            // Each channel keeps its top five bits: red in bits 10 to 14, green 5
                            // to 9, blue 0 to 4, so pure red (255, 0, 0) is 31 << 10 = 31744.
                            Assert.Equal((c.R >> 3 << 10) | (c.G >> 3 << 5) | (c.B >> 3), pixel);
                        }
                }
            });
        }

        /// <summary>
        /// libc calls used to point standard output at a file for the duration of the help presses.
        /// </summary>
        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int to);
        [DllImport("libc")] static extern int open(string path, int flags, int mode);
        [DllImport("libc")] static extern int close(int fd);

        [Fact]
        public void HelpCopiesThePageAndStartsTheViewerEveryTime()
        {
            Directory.CreateDirectory("Windows");
            // Removing the old copy makes the final comparison prove the help button writes it.
            File.Delete(Path.Combine("Windows", "lphelp.htm"));
            string output = Path.GetTempFileName();
            User.Run(user =>
            {
                // The stand-in for coredll.dll writes to standard output, so it goes to a file here.
                int saved = dup(1), file = open(output, 1 | 64 | 512, 420);
                // Descriptor 1 now writes to the temporary file; saved keeps the old target so it
                // can be restored before either copy is closed.
                dup2(file, 1);
                user.Tool("toolBarButtonHelp");
                // Pressed twice to show the viewer starts each time, not only on the first.
                user.Tool("toolBarButtonHelp");
                dup2(saved, 1);
                close(file);
                close(saved);
                // Neither press may raise a message box.
                Assert.Equal(new string[0], user.Messages);
            });
            // The copy in the Windows folder must match the page in the working directory byte for
            // byte as text.
            Assert.Equal(File.ReadAllText("lphelp.htm"), File.ReadAllText(Path.Combine("Windows", "lphelp.htm")));
            // One viewer command line per press, so exactly two.
            Assert.Equal(2, File.ReadAllLines(output).Count(line => line == "peghelp.exe lphelp.htm#Main_Contents"));
        }
    }
}
