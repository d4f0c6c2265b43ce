/*
 * Marks pure white pixels near the top and bottom edges of an image file by lowering each sampled
 * pixel's channels from 255 to 254, then saves the result as PNG over the source only when a pixel
 * changed. Convert drives the scan and calls IsWhitePixel and ChangePixel, which both address
 * pixels in the locked 24-bit buffer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace PrintReceiver
{
    class BGCustom
    {
        public void Convert(string srcFile)
        {
            bool isChange = false;
            // Reads from a copy so srcFile is not held open by the stream and can be overwritten
            // by the Save below.
            string work = Path.ChangeExtension(srcFile, ".work");
            File.Copy(srcFile, work, true);

            using (FileStream fs = new FileStream(work, FileMode.Open))
            using (Bitmap bmp = (Bitmap)Image.FromStream(fs, false, false))
            {
                long count = 0;
                // Every maxCount-th white pixel is changed, and count carries across rows and both
                // bands; for example, a width of 100 means the 200th, 400th and later white pixels
                // in the scanned rows.
                long maxCount = bmp.Width * 2;
                // The 24bpp format is what makes the x * 3 offset in the helper methods valid.
                BitmapData bmpdata = bmp.LockBits(new Rectangle(Point.Empty, bmp.Size), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                for (int y = 0; y < bmp.Height; y++)
                {
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        // Only rows 0 to 10 and the last ten rows are sampled; when the height is
                        // 21 or less, these bands cover every row.
                        if (10 >= y || bmp.Height - 10 <= y)
                        {
                            if (IsWhitePixel(bmpdata, x, y))
                            {
                                count++;
                                if (maxCount <= count)
                                {
                                    ChangePixel(bmpdata, x, y);
                                    count = 0;
                                    isChange = true;
                                }
                            }
                        }
                        else if (20 < bmp.Height)
                        {
                            // Jumps y past the middle rows so they are never scanned, and leaves the
                            // x loop so the scan resumes at the start of row Height-10.
                            y = bmp.Height - 11;
                            break;
                        }
                    }
                }
                bmp.UnlockBits(bmpdata);
                if (isChange)
                {
                    bmp.Save(srcFile, ImageFormat.Png);
                }
            }
            File.Delete(work);
        }

        unsafe void ChangePixel(BitmapData bmp, int x, int y)
        {
            byte* ptr = (byte*)bmp.Scan0;
            int Offset = x * 3 + bmp.Stride * y;
            ptr[Offset + 0] = (byte)(ptr[Offset + 0] - 1);
            ptr[Offset + 1] = (byte)(ptr[Offset + 1] - 1);
            ptr[Offset + 2] = (byte)(ptr[Offset + 2] - 1);
        }

        unsafe void ChangeWhitePixel(BitmapData bmp, int x, int y)
        {
            if (!IsWhitePixel(bmp, x, y))
            {
                return;
            }
            byte* ptr = (byte*)bmp.Scan0;
            int Offset = x * 3 + bmp.Stride * y;
            ptr[Offset + 0] = (byte)(ptr[Offset + 0] - 1);
            ptr[Offset + 1] = (byte)(ptr[Offset + 1] - 1);
            ptr[Offset + 2] = (byte)(ptr[Offset + 2] - 1);
        }

        unsafe bool IsWhitePixel(BitmapData bmp, int x, int y)
        {
            byte* ptr = (byte*)bmp.Scan0;
            int Offset = x * 3 + bmp.Stride * y;
            // Bytes are in blue, green, red order, so the check needs all three at 255.
            byte b = ptr[Offset + 0];
            byte g = ptr[Offset + 1];
            byte r = ptr[Offset + 2];
            if (255 == b && 255 == g && 255 == r)
            {
                return true;
            }
            return false;
        }
    }
}
