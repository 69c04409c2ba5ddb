using System;

using System.Drawing;
using System.IO;
using TWUIFramework.Utils;

namespace TWUIFramework.Data
{
    /// <summary>
    /// Represents a image acquired from TWAIN
    /// </summary>
    public class TwImage
    {
        /// <summary>
        /// The original image. May be null.
        /// </summary>
        public Image OriginalImage = null;
        /// <summary>
        /// The thumbnail. Should not be null.
        /// </summary>
        public Image PreviewImage = null;
        /// <summary>
        /// Location of the disk of the image.
        /// </summary>
        public string FileFullPath = "";
        /// <summary>
        /// Index of the TwImage in a series of TWImages, 
        /// zero based.
        /// </summary>
        public int Index = 0;

        /// <summary>
        /// Creates a new TWImage
        /// </summary>
        /// <param name="originalImage">original image. 
        /// This is an optional value, in case you only 
        /// already have preview images.</param>
        /// <param name="thumbnailImage"></param>
        /// <param name="imageFullFilePath"></param>
        /// <param name="index"></param>
        public TwImage(Image originalImage,
            Image thumbnailImage,
            string imageFullFilePath,
            int index)
        {
            OriginalImage = originalImage;
            PreviewImage = thumbnailImage;
            FileFullPath = imageFullFilePath;
            Index = index;
        }


        /// <summary>
        /// returns a bitmap representation of the first readable page of the image,
        /// Note that this can be costly to do often
        /// Could return the original image, or a newly loaded 
        /// image depending if all image data was loaded.
        /// </summary>
        /// <returns></returns>
        public Bitmap GetBitmap()
        {
            if (OriginalImage != null)
            {
                // The cast assumes the stored image is a Bitmap; another Image subtype would throw
                // InvalidCastException here.
                return (Bitmap)OriginalImage;
            }
            else
            {
                // With no image in memory the file on disk is the only source, and a missing file
                // yields null rather than an exception.
                if (File.Exists(FileFullPath))
                {
                    Image i = TwUtil.GetFromMultiPage(
                        FileFullPath, 0);
                    int imgCnt = i.GetFrameCount(
                        System.Drawing.Imaging.FrameDimension.Page);
                    // Frames are tried in order and the first one that saves cleanly is returned,
                    // so a corrupt leading page falls through to the next readable one.
                    using (i)
                    for(int imgIndex=0; imgIndex < imgCnt; imgIndex++) {
                        try
                        {

                            i.SelectActiveFrame(System.Drawing.Imaging.
                              FrameDimension.Page, imgIndex);
                            // Save changes into memory stream
                            MemoryStream stream = new MemoryStream();
                            // Re-encoding the active frame as TIFF into a stream gives a Bitmap
                            // separate from the multi-page source image.
                            i.Save(stream,
                                System.Drawing.Imaging.ImageFormat.Tiff);
                            return (Bitmap)Bitmap.FromStream(stream);
                        } catch(Exception e) {
                            Console.WriteLine("AddImage excpetion: "+e.Message);
                            // A failing frame is logged and skipped; if every frame fails, the
                            // method ends with null.
                            continue;
                        }
                    }
                }
                return null;
            }
        }
    }
}
