/*
 * Cuts the embedded command bar strip into square tiles the same way as the standard menu icons,
 * once on first use. It exposes fixed tile indexes as border, report-section and view images that
 * every caller shares.
 */
using System.Drawing;
using CyviVia.ReportingServices.DataDynamicsReports.Properties;

namespace CyviVia.ReportingServices.DataDynamicsReports
{
	/// <summary>
	/// Summary for CommandBarIcons.
	/// </summary>
	public class CommandBarIcons
	{
		private static Image[] images;
		private static Color transparent;

		static CommandBarIcons()
		{
			transparent = Color.FromArgb(0, 254, 0);
			Bitmap baseImage = Resources.CommandBarIcons;
			// Tile count is width divided by height, so a 240x16 strip yields 15 tiles at X = 0,
			// 16 ... 224, enough for index 14, which Code reads.
			int count = baseImage.Width / baseImage.Height;
			images = new Image[count];
			Rectangle rect = new Rectangle(0, 0, baseImage.Height, baseImage.Height);
			for(int i = 0; i < count; ++i)
			{
				images[i] = baseImage.Clone(rect, baseImage.PixelFormat);
				rect.X += baseImage.Height;
	}
	}
		public static Color TransparentColor
		{
			get
			{
				return transparent;
			}
		}

		public static Image OutsideBorders
		{
			get
			{
				return images[0];
			}
		}

		public static Image NoBorders
		{
			get
			{
				return images[1];
			}
		}

		public static Image TopBorder
		{
			get
			{
				return images[2];
			}
		}

		public static Image BottomBorder
		{
			get
			{
				return images[3];
			}
		}

		public static Image LeftBorder
		{
			get
			{
				return images[4];
			}
		}

		public static Image RightBorder
		{
			get
			{
				return images[5];
			}
		}

		public static Image ReportParameters
		{
			get
			{
				return images[6];
			}
		}

		public static Image EmbeddedImages
		{
			get
			{
				return images[7];
			}
		}

		/// <summary>
		/// PageHeader reads index 9 and Designer index 12, skipping 8 and 11, so tile positions in
		/// the strip, not property order, decide each image.
		/// </summary>
		public static Image PageHeader
		{
			get
			{
				return images[9];
			}
		}

		public static Image PageFooter
		{
			get
			{
				return images[10];
			}
		}

		public static Image Designer
		{
			get
			{
				return images[12];
			}
		}

		public static Image Preview
		{
			get
			{
				return images[13];
			}
		}

		public static Image Code
		{
			get
			{
				return images[14];
			}
		}
	}
}
