using System.Drawing;

namespace TWUIFramework.Interface
{
    /// <summary>
    /// defines a pdf image printer.
    /// </summary>
    public interface IPdfPrint
    {
        /// <summary>
        /// gets the number of pages of the pdf
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        int GetNumberOfPages(string file);
        /// <summary>
        /// gets the image at a page where 
        /// the page is 0 inclusive to NumberOfPages - 1 inclusibe.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="page"></param>
        /// <param name="resolution1"></param>
        /// <param name="resolution2"></param>
        /// <returns></returns>
        Bitmap GetBitmapFromPdfPage(string file, int page, int resolution1, int resolution2);
    }
}
