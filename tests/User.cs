using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DrareLix;
using N2;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Plotter.Tests
{
    /// <summary>
    /// Plays the user: starts the main form on a thread of its own, presses Start on the splash when it is
    /// enabled, reads and closes message boxes, and answers the save dialog with FileName.
    /// </summary>
    class User
    {
        public readonly List<string> Messages = new List<string>();
        public int SplashProgress = -1;
        public string FileName;
        public N2.Plotter Form;
        bool menuOpen, menuShown;

        public static void Run(Action<User> job)
        {
            User user = new User();
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => user.Answer();
                timer.Start();
                try
                {
                    user.Form = new N2.Plotter();
                    user.Get<ContextMenu>("contextMenu").Popup += (s, e) => user.menuOpen = true;
                    job(user);
                }
                catch (Exception e) { failure = e; }
                timer.Dispose();
                if (user.Form != null) user.Form.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null) throw new Exception(failure.Message, failure);
        }

        void Answer()
        {
            if (menuOpen)
            {
                menuOpen = false;
                menuShown = true;
                typeof(ContextMenu).GetMethod("Hide", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Invoke(Get<ContextMenu>("contextMenu"), null);
            }
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                SplashForm splash = form as SplashForm;
                if (splash != null && splash.Menu.MenuItems[0].Enabled)
                {
                    SplashProgress = Get<ProgressBar>(splash, "progressBar").Value;
                    splash.Menu.MenuItems[0].PerformClick();
                }
                else if (form.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add(Get<string>(form, "msgbox_text"));
                    form.Close();
                }
                else if (form.Text == "Save As")
                {
                    form.Controls.OfType<ComboBox>().First(c => c.Text == "").Text = FileName;
                    form.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
                }
            }
        }

        /// <summary>Lets the program run for the given time, as a user waiting.</summary>
        public static void Wait(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public T Get<T>(string field)
        {
            return Get<T>(Form, field);
        }

        static T Get<T>(object owner, string field)
        {
            Type type = owner.GetType();
            FieldInfo info = null;
            for (; info == null; type = type.BaseType)
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return (T)info.GetValue(owner);
        }

        /// <summary>Raises a protected event method, such as OnMouseDown, as Windows Forms does.</summary>
        public static void Raise(Control control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
                .Invoke(control, new object[] { e });
        }

        public void Tab(int index)
        {
            Get<TabControl>("tabControl").SelectedIndex = index;
            Wait(100);
        }

        public void Tool(string button)
        {
            Raise(Get<ToolBar>("toolBar"), "OnButtonClick", new ToolBarButtonClickEventArgs(Get<ToolBarButton>(button)));
            Wait(100);
        }

        public void Menu(string item)
        {
            Get<MenuItem>(item).PerformClick();
            Wait(300);
        }

        /// <summary>Presses the stylus on the graph at (x, y) and lifts it after the given time.</summary>
        public void Press(int x, int y, int milliseconds)
        {
            Control panel = Get<Control>("drawPanel");
            Raise(panel, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            Wait(milliseconds);
            Raise(panel, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        /// <summary>Holds the stylus on the graph at (x, y) until the menu opens, then chooses the item.</summary>
        public void Hold(int x, int y, string item)
        {
            menuShown = false;
            Press(x, y, 1300);
            Xunit.Assert.True(menuShown);
            Menu(item);
        }

        /// <summary>The message that Get value shows for the point (x, y) of the graph.</summary>
        public string ValueAt(int x, int y)
        {
            Hold(x, y, "menuItemGetValue");
            return Messages.Last();
        }
    }
}
