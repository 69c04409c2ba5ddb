/*
 * Tests TwImage.GetBitmap. A bitmap passed in comes back as the same object even when a file is
 * named. Without one, page 0 of the file is read: two-pages.tif, 3x2 with a red top-left pixel. A
 * missing file gives null instead of throwing.
 */
using System.Drawing;
using TWUIFramework.Data;
using Xunit;

namespace ScanLibrary.Tests
{
    public class TwImageTests
    {
        [Fact]
        public void GetBitmapPrefersTheImageInMemory()
        {
            Bitmap inMemory = new Bitmap(7, 7);
            Assert.Same(inMemory, new TwImage(inMemory, null, "two-pages.tif", 0).GetBitmap());
        }

        [Fact]
        public void GetBitmapReadsTheFirstPageOfAFile()
        {
            Bitmap page = new TwImage(null, null, "two-pages.tif", 0).GetBitmap();
            Assert.Equal(new Size(3, 2), page.Size);
            Assert.Equal(Color.Red.ToArgb(), page.GetPixel(0, 0).ToArgb());
        }

        [Fact]
        public void GetBitmapOfAMissingFileIsNull()
        {
            Assert.Null(new TwImage(null, null, "missing.tif", 0).GetBitmap());
        }
    }
}
