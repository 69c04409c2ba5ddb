/*
 * Writes the last command-line path into the settings INI as Scan/LastImage, collapses that file
 * with IniFile.removeDuplicates, prints it, and reads LastImage back from the Parameters section.
 * It then loads each image argument through TwImage and BitmapImageInfo, prints and logs its size
 * or "no image", and ends by printing the log file name.
 */
using System;
using System.Drawing;
using System.IO;
using IniPdfwriter;
using Logging;
using TWUIFramework.Controls;
using TWUIFramework.Data;

namespace Example
{
    /// <summary>
    /// Runs each job of the library on the files given on the command line.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Example.exe SETTINGS.ini IMAGE [IMAGE...]");
                return 1;
            }

            IniFile settings = new IniFile(args[0]);
            settings.IniWriteValue("Scan", "LastImage", args[args.Length - 1]);
            IniFile.removeDuplicates(args[0]);
            Console.Write(File.ReadAllText(args[0]));
            // The read uses Parameters rather than Scan because removeDuplicates has just
            // rewritten the file under a single [Parameters] section.
            Console.WriteLine("LastImage=" + settings.IniReadValue("Parameters", "LastImage"));

            for (int i = 0; i < args.Length - 1; i++)
            {
                // args[0] is the settings file, so images start at args[1]; i is the zero-based
                // image position handed to TwImage.
                string file = args[i + 1];
                BitmapImageInfo info = new BitmapImageInfo();
                info.Bmp = new TwImage(null, null, file, i).GetBitmap();
                Image image = info.GetImage();
                string result = file + ": " + (image == null ? "no image" : image.Width + "x" + image.Height);
                Console.WriteLine(result);
                // A file that gives no image is logged at ERROR and any other at INFO, so the
                // run's outcome also lands in the log file.
                Logger.Instance.Log(image == null ? LogLevel.ERROR : LogLevel.INFO, result);
            }
            Console.WriteLine("Log: " + Logger.Instance.GetLogFileName());
            return 0;
        }
    }
}
