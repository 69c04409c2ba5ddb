using System.Drawing;
using System.Windows.Forms;

namespace TWUIFramework.Controls
{
    /// <summary>
    /// Wraps an already-loaded Bitmap so it can be handed out through IImageInfo.
    /// </summary>
    public class BitmapImageInfo : IImageInfo
    {
        public Bitmap Bmp;

        #region IImageInfo Members

        public Image GetImage()
        {
            // Returns the stored Bitmap itself, so callers share it with this object.
            return Bmp;
        }

        #endregion
    }

    /// <summary>
    /// What image in the datasource to get.
    /// </summary>
    enum FileType
    {
        /// <summary>
        /// This is the normal image.
        /// </summary>
        Image,
        /// <summary>
        /// Marks a source whose pages are read through IPdfPrint.
        /// </summary>
        PDF
    }

}
