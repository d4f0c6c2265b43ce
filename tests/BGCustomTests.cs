/*
 * Tests BGCustom.Convert on generated PNG images and BGFile.SwapHW on its own. SavePng writes a
 * single-colour PNG, 100 by 40 pixels, under a random temporary name, and each test deletes that
 * file after its checks. The tests expect Convert to rewrite the file in place as a PNG, to change
 * only white pixels, and to leave no .work file behind.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace PrintReceiver.Tests
{
	public class BGCustomTests
	{
		static string SavePng(Color color)
		{
			string png = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
			using (Bitmap bmp = new Bitmap(100, 40))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(color);
				bmp.Save(png, ImageFormat.Png);
			}
			return png;
		}

		[Fact]
		public void ConvertDarkensEvery200thWhitePixelOfBothBands()
		{
			string png = SavePng(Color.White);
			new BGCustom().Convert(png);

			List<Point> darkened = new List<Point>();
			using (Bitmap bmp = new Bitmap(png))
			{
				Assert.Equal(ImageFormat.Png.Guid, bmp.RawFormat.Guid);
				for (int y = 0; y < bmp.Height; y++)
					for (int x = 0; x < bmp.Width; x++)
						if (bmp.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
						{
							Assert.Equal(Color.FromArgb(254, 254, 254).ToArgb(), bmp.GetPixel(x, y).ToArgb());
							darkened.Add(new Point(x, y));
						}
			}
			// If pixels are counted row by row, two rows of 100 make 200, so every 200th pixel
			// lands at x 99 of an odd row. Only the bands of rows 0 to 9 and 30 to 39 are expected
			// to change.
			Assert.Equal(new[] { 1, 3, 5, 7, 9, 30, 32, 34, 36, 38 }, darkened.ConvertAll(p => p.Y));
			Assert.All(darkened, p => Assert.Equal(99, p.X));
			Assert.False(File.Exists(Path.ChangeExtension(png, ".work")));
			File.Delete(png);
		}

		[Fact]
		public void ConvertLeavesAPictureWithNoWhitePixelUnchanged()
		{
			string png = SavePng(Color.Gray);
			byte[] before = File.ReadAllBytes(png);
			new BGCustom().Convert(png);
			Assert.Equal(before, File.ReadAllBytes(png));
			File.Delete(png);
		}

		[Fact]
		public void SwapHWSwapsOnlyAWiderThanHighPair()
		{
			BGFile wide = new BGFile("wide.png") { width = 30, height = 20 };
			BGFile high = new BGFile("high.png") { width = 20, height = 30 };
			wide.SwapHW();
			high.SwapHW();
			// A swap is expected only when width exceeds height, so both objects end 20 wide and
			// 30 high.
			Assert.Equal(new[] { 20, 30, 20, 30 }, new[] { wide.width, wide.height, high.width, high.height });
		}
	}
}
