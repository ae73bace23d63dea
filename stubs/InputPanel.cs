// Stand-in for the handheld's on-screen keyboard (Microsoft.WindowsCE.Forms.InputPanel),
// which no registry serves: it has only what Plotter calls. There is no keyboard here, so its
// bounds are empty.
using System;
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        private bool enabled;

        public event EventHandler EnabledChanged;

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value) return;
                enabled = value;
                if (EnabledChanged != null) EnabledChanged(this, EventArgs.Empty);
            }
        }

        public Rectangle Bounds
        {
            get { return Rectangle.Empty; }
        }
    }
}
