/*
 * Cuts one embedded horizontal bitmap strip into square tiles, each as wide as the strip is tall.
 * The cutting happens once, in the static constructor, before any member is first used. Every
 * image property then returns the shared tile at a fixed index, so the tile order in the strip
 * decides which picture each property gives. TransparentColor only reports a fixed color and is
 * not applied to the tiles here.
 */
using System.Drawing;
using CyviVia.ReportingServices.DataDynamicsReports.Properties;

namespace CyviVia.ReportingServices.DataDynamicsReports
{
	/// <summary>
	/// Summary for StandardMenuIcons.
	/// </summary>
	public class StandardMenuIcons
	{
		/// <summary>
		/// Tiles in left-to-right order, filled once and shared by every caller; getters hand out
		/// the same Image instances each time, not new ones.
		/// </summary>
		private static Image[] images;
		private static Color transparent;

		static StandardMenuIcons()
		{
			transparent = Color.FromArgb(0, 254, 0);
			Bitmap baseImage = Resources.StandardMenuIcons;
			// Integer division of width by height: an 800x16 strip gives 50 tiles, and an 810x16
			// strip also gives 50 with the last 10 columns ignored; a strip narrower than it is
			// tall gives 0, and every getter would then throw an index error.
			int count = baseImage.Width / baseImage.Height;
			images = new Image[count];
			// The crop square starts at the left edge and, for a 16-pixel-high strip, moves to X =
			// 0, 16, 32 ... 784 across 50 tiles.
			Rectangle rect = new Rectangle(0, 0, baseImage.Height, baseImage.Height);
			for(int i = 0; i < count; ++i)
			{
				// Clone keeps the strip's pixel format so every tile matches the source bitmap.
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

		public static Image New
		{
			get
			{
				return images[0];
			}
		}

		public static Image Open
		{
			get
			{
				return images[1];
			}
		}

		public static Image Save
		{
			get
			{
				return images[2];
			}
		}

		public static Image SaveAs
		{
			get
			{
				return images[3];
			}
		}

		public static Image Exit
		{
			get
			{
				return images[4];
			}
		}

		public static Image Undo
		{
			get
			{
				return images[5];
			}
		}

		public static Image Redo
		{
			get
			{
				return images[6];
			}
		}

		public static Image Cut
		{
			get
			{
				return images[7];
			}
		}

		public static Image Copy
		{
			get
			{
				return images[8];
			}
		}

		public static Image Paste
		{
			get
			{
				return images[9];
			}
		}

		public static Image Delete
		{
			get
			{
				return images[10];
			}
		}

		public static Image SelectAll
		{
			get
			{
				return images[11];
			}
		}

		public static Image Properties
		{
			get
			{
				return images[12];
			}
		}

		public static Image ToolboxIcon
		{
			get
			{
				return images[13];
			}
		}

		public static Image AlignLefts
		{
			get
			{
				return images[14];
			}
		}

		public static Image AlignCenters
		{
			get
			{
				return images[15];
			}
		}

		public static Image AlignRights
		{
			get
			{
				return images[16];
			}
		}

		public static Image AlignTops
		{
			get
			{
				return images[17];
			}
		}

		public static Image AlignMiddles
		{
			get
			{
				return images[18];
			}
		}

		public static Image AlignBottoms
		{
			get
			{
				return images[19];
			}
		}

		public static Image AlignToGrid
		{
			get
			{
				return images[20];
			}
		}

		public static Image CenterHorizontally
		{
			get
			{
				return images[21];
			}
		}

		public static Image CenterVertically
		{
			get
			{
				return images[22];
			}
		}
		public static Image SizeToControl
		{
			get
			{
				return images[23];
			}
		}

		public static Image SizeToControlHeight
		{
			get
			{
				return images[24];
			}
		}

		public static Image SizeToControlWidth
		{
			get
			{
				return images[25];
			}
		}

		public static Image SizeToGrid
		{
			get
			{
				return images[26];
			}
		}

		public static Image BringToFront
		{
			get
			{
				return images[27];
			}
		}

		public static Image SendToBack
		{
			get
			{
				return images[28];
			}
		}

		/// <summary>
		/// Indexes are not contiguous: Help reads tile 32, so the strip needs at least 33 tiles for
		/// this getter and 50 for RemoveVerticalSpace.
		/// </summary>
		public static Image Help
		{
			get
			{
				return images[32];
			}
		}

		public static Image About
		{
			get
			{
				return images[33];
			}
		}

		public static Image MakeHorizontalSpaceEqual
		{
			get
			{
				return images[42];
			}
		}

		public static Image DecreaseHorizontalSpace
		{
			get
			{
				return images[43];
			}
		}

		public static Image IncreaseHorizontalSpace
		{
			get
			{
				return images[44];
			}
		}

		public static Image RemoveHorizontalSpace
		{
			get
			{
				return images[45];
			}
		}
		public static Image MakeVerticalSpaceEqual
		{
			get
			{
				return images[46];
			}
		}

		public static Image DecreaseVerticalSpace
		{
			get
			{
				return images[47];
			}
		}

		public static Image IncreaseVerticalSpace
		{
			get
			{
				return images[48];
			}
		}

		public static Image RemoveVerticalSpace
		{
			get
			{
				return images[49];
			}
		}
	}
}
