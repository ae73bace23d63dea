using System.Windows;
using System.Windows.Forms;

namespace DrareLix
{
    /// <summary>
    /// Панель без обводки и фона
    /// </summary>

    public class TransparentPanel : System.Windows.Forms.Panel
    {

        public TransparentPanel()
        {
        }

		/// <summary>
		/// Left empty so the panel paints no background and what lies behind it shows through.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		} 

    }

}
