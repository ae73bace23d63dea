using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace N1
{
	/// <summary>
	/// Saves the picture of a control as a Windows BMP file.
	/// </summary>
	public class BitmapFile
	{
		/// <summary>
		/// Writes the control, drawn at width x height, as an uncompressed bottom-up BMP of the
		/// given bits per pixel: 16 gives 5 bits each of red, green and blue, 24 and 32 give one
		/// byte each of blue, green, red (and alpha).
		/// </summary>
		public static void Save(Control control, string fileName, int bits, int width, int height)
		{
			int stride = (width * bits + 31) / 32 * 4;
			using (Bitmap picture = new Bitmap(width, height))
			using (BinaryWriter file = new BinaryWriter(File.Create(fileName)))
			{
				control.DrawToBitmap(picture, new Rectangle(0, 0, width, height));
				// BITMAPFILEHEADER, then BITMAPINFOHEADER with no compression and 72 dpi.
				file.Write((ushort)0x4D42);
				file.Write(54 + stride * height);
				file.Write(0);
				file.Write(54);
				file.Write(40);
				file.Write(width);
				file.Write(height);
				file.Write((ushort)1);
				file.Write((ushort)bits);
				file.Write(0);
				file.Write(stride * height);
				file.Write(2835);
				file.Write(2835);
				file.Write(0);
				file.Write(0);
				// Rows run from the bottom up, each padded to a multiple of four bytes.
				for (int y = height - 1; y >= 0; y--)
				{
					byte[] row = new byte[stride];
					for (int x = 0; x < width; x++)
					{
						int argb = picture.GetPixel(x, y).ToArgb();
						if (bits == 16)
							argb = (argb >> 9 & 0x7C00) | (argb >> 6 & 0x3E0) | (argb >> 3 & 0x1F);
						for (int b = 0; b < bits / 8; b++)
							row[x * bits / 8 + b] = (byte)(argb >> 8 * b);
					}
					file.Write(row);
				}
			}
		}
	}
}
