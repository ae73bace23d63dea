/*
 * Shows a splash screen while the main Plotter window stays hidden. Loading hides that window and
 * starts a 15 ms timer that raises the progress bar by one per tick. At 100 the timer stops and
 * the Start menu item is enabled. Choosing Start closes the splash, and closing shows the main
 * window again.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using N2;

namespace DrareLix
{
	public class SplashForm : Form
	{

        private Timer timer;
		private ProgressBar progressBar;
		private PictureBox pictureBox;
		private MainMenu mainMenu;
		private MenuItem menuItemStart;

        private Plotter mainForm;

		public SplashForm(Plotter Parent)
		{
            
            InitializeComponent();

            mainForm = Parent;
        }

        protected override void Dispose(bool disposing) {
            base.Dispose (disposing);
        }

        private void InitializeComponent() {

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.timer = new System.Windows.Forms.Timer();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItemStart = new System.Windows.Forms.MenuItem();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(39, 247);
            this.progressBar.Size = new System.Drawing.Size(163, 18);
            // 
            // timer
            // 
            this.timer.Interval = 15;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // pictureBox
            // 
            this.pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox.Image")));
            this.pictureBox.Location = new System.Drawing.Point(3, 3);
            this.pictureBox.Size = new System.Drawing.Size(237, 238);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.menuItemStart);
            // 
            // menuItemStart
            // 
            this.menuItemStart.Enabled = false;
            this.menuItemStart.Text = "Start";
            this.menuItemStart.Click += new System.EventHandler(this.menuItemStart_Click);
            // 
            // SplashForm
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.progressBar);
            this.Menu = this.mainMenu;
            this.Text = "Splash Screen";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SplashForm_Closing);
            this.Load += new System.EventHandler(this.SplashForm_Load);
        }

		private void SplashForm_Load(object sender, EventArgs e) {
			progressBar.Value = 0;
            mainForm.Hide();
            timer.Enabled = true;
		}

		private void timer_Tick(object sender, EventArgs e) {
			if (progressBar.Value >= 100) {
				timer.Enabled = false;
				menuItemStart.Enabled = true;
				return;
			}
			progressBar.Value += 1;
		}

		private void SplashForm_Closing(object sender, CancelEventArgs e) {
            // Closing at any point, not only through Start, stops the timer and shows the main
            // window.
            timer.Enabled = false;
            mainForm.Show();
		}

		private void menuItemStart_Click(object sender, EventArgs e) {
			Close();
		}
	}
}
