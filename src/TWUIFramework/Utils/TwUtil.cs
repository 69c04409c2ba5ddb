using System.Drawing;
using System.Drawing.Imaging;

namespace TWUIFramework.Utils
{
    /// <summary>
    /// Helpers for images on disk.
    /// </summary>
    public static class TwUtil
    {
        /// <summary>
        /// loads the image in a file, with page index as its active frame.
        /// The whole multi-page image is returned, not a copy of one page.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="index">zero based page index</param>
        /// <returns></returns>
        public static Image GetFromMultiPage(string file, int index)
        {
            Image image = Image.FromFile(file);
            image.SelectActiveFrame(FrameDimension.Page, index);
            return image;
        }
    }
}
