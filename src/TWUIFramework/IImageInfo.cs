using System.Drawing;

namespace TWUIFramework
{
    /// <summary>
    /// Hands out an image.
    /// </summary>
    public interface IImageInfo
    {
        /// <summary>
        /// gets the image.
        /// </summary>
        /// <returns></returns>
        Image GetImage();
    }
}
