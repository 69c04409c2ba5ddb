/*
 * Provides a lazily created, process-wide logger that appends timestamped lines to per-user log
 * files under the roaming AppData folder. The first use of Instance loads the level threshold,
 * file count and size limit from an INI file through IniFile, and creates that file with defaults
 * if it is absent. Each Log call first checks a per-user registry flag, then filters by level. It
 * then picks or recycles a file through GetLogFileName and appends one line. Errors are written to
 * the console and never propagated to the caller.
 */
using System;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using IniPdfwriter;
using System.Security.Principal;

namespace Logging
{
    class Logger
    {
        private static LogLevel ConfiguredLogLevel = LogLevel.INFO;
        private static int MaxLogFiles = 3;
        private static UInt64 MaxFileSize = 1;

        private static Logger instance;

        /// <summary>
        /// Creates the single instance on first access, which is when the configuration gets
        /// loaded.
        /// </summary>
        public static Logger Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Logger();
                }

                return instance;
            }
        }

        private Logger()
        {
            try
            {
                LoadConfiguration();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private string GetAppDataDirectory()
        {
            string sAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            String sProgramPath = sAppDataFolder + "\\TSScan Client";
            if (Directory.Exists(sProgramPath) == false)
                Directory.CreateDirectory(sProgramPath);

            return sProgramPath;
        }

        private string GetLoggerDirectory()
        {
            string sProgramPath = GetAppDataDirectory();
            String sLogPath = sProgramPath + "\\logs";
            if (Directory.Exists(sLogPath) == false)
                Directory.CreateDirectory(sLogPath);

            return sLogPath;
        }

        /// <summary>
        /// Returns the first index file that is missing or under MaxFileSize MiB. With the defaults
        /// of 3 files and 1 MiB, a 500 KB "-0.log" is chosen at once, and a full -0 and missing -1
        /// yields -1. When every index is full, the oldest matching file is deleted and its name is
        /// returned, so Log recreates it empty.
        /// </summary>
        public string GetLogFileName()
        {
            string sLogPath = GetLoggerDirectory();
            string sUserName = WindowsIdentity.GetCurrent().Name;
            sUserName = sUserName.Replace("\\", ".");
            // This initial name is returned unchanged only when MaxLogFiles is zero or negative
            // and the loop never runs.
            string     sLogFilename = sLogPath + "\\" + sUserName + "-" + 0 + ".log";
            int iFileIndex;

            for(iFileIndex = 0; iFileIndex < MaxLogFiles; ++iFileIndex)
            {
                sLogFilename = sLogPath + "\\" + sUserName + "-" + iFileIndex + ".log";
                FileInfo info = new FileInfo(sLogFilename);

                if (File.Exists(sLogFilename) && (UInt64)info.Length < (MaxFileSize * 1024 * 1024))
                    break;
                else if(!File.Exists(sLogFilename))
                    break;
                else if (iFileIndex+1 == MaxLogFiles)
                {
                    sLogFilename = GetOldestFile(sLogPath,sUserName + "-*.log");
                    try
                    {
                        File.Delete(sLogFilename);
                    }
                    catch (Exception)
                    {
                    }

                    break;
                }
            }
            

            return sLogFilename;
        }

        /// <summary>
        /// Array.Sort with the timestamp array as keys reorders the file names in step, so files[0]
        /// has the earliest LastWriteTime. With no matches, files[0] throws, and the catch returns
        /// the default path.
        /// </summary>
        private string GetOldestFile(string LogsDirectory, string pattern)
        {
            string returnFile = LogsDirectory + "\\user-0.log"; // Default the first log file
            try
            {
                string[] files = Directory.GetFiles(LogsDirectory, pattern);

                DateTime[] fileDateTimes = new DateTime[files.Length];
                for (int i = 0; i < files.Length; i++)
                    fileDateTimes[i] = new FileInfo(files[i]).LastWriteTime;

                Array.Sort(fileDateTimes, files);
                returnFile = files[0];
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return returnFile;
        }

        /// <summary>
        /// On first run the file is created empty and then filled with the current defaults under
        /// [Log]. Otherwise each value is parsed in turn. A parse failure, for example an empty
        /// value, stops the remaining assignments and leaves them at their defaults.
        /// </summary>
        private void LoadConfiguration()
        {
            try
            {
                string sProgramPath = GetAppDataDirectory();
                string sLoggerSettingFile = sProgramPath + "\\LoggerSetting.ini";

                if (!File.Exists(@sLoggerSettingFile))
                {
                    FileStream fileStream = File.Create(@sLoggerSettingFile);
                    fileStream.Close();

                    IniFile config = new IniFile(@sLoggerSettingFile);

                    config.IniWriteValue("Log", "Level", LogLevelToString(ConfiguredLogLevel));
                    config.IniWriteValue("Log", "MaxLogFiles", MaxLogFiles.ToString());
                    config.IniWriteValue("Log", "MaxFileSize", MaxFileSize.ToString());
                }
                else
                {
                    IniFile config = new IniFile(@sLoggerSettingFile);
                    string value = config.IniReadValue("Log", "Level");
                    ConfiguredLogLevel = LogLevelFromString(value);
                    MaxLogFiles = Int32.Parse(config.IniReadValue("Log", "MaxLogFiles"));
                    // The value is in MiB; GetLogFileName multiplies it by 1024*1024.
                    MaxFileSize = (UInt64)Int32.Parse(config.IniReadValue("Log", "MaxFileSize"));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
			}
			
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Anything else gives UNKNOWN, the highest level, so
        /// only messages logged at UNKNOWN then pass the filter in Log.
        /// </summary>
        private LogLevel LogLevelFromString(string sLogLevel)
        {
            switch (sLogLevel)
            {
                case "INFO":
                    return LogLevel.INFO;
                case "MEDIUM":
                    return LogLevel.MEDIUM;
                case "ERROR":
                    return LogLevel.ERROR;
                default:
                    return LogLevel.UNKNOWN;
            }
        }

        private string LogLevelToString(LogLevel LogLevel)
        {
            switch (LogLevel)
            {
                case LogLevel.INFO:
                    return "INFO";
                case LogLevel.MEDIUM:
                    return "MEDIUM";
                case LogLevel.ERROR:
                    return "ERROR";
                default:
                    return "UNKNOWN";
            }
        }

        private string GetAppPID()
        {
            var currentProcess = Process.GetCurrentProcess();
            int id = currentProcess.Id;
            return id.ToString();
        }

        /// <summary>
        /// Returns true only when the value reads "True" in any case. It is checked on every Log
        /// call, so a change takes effect without a restart. A missing key or value is created as
        /// "False", which leaves logging off.
        /// </summary>
        private bool IsLoggingEnabled()
        {
            try
            {
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey("Software\\QuaroRio\\TSScan Client", true);

                if (regKey != null){
                    if (Convert.ToString(regKey.GetValue("LoggingEnabled")).Equals("True", StringComparison.CurrentCultureIgnoreCase))
                    {
                        regKey.Close();
                        return true;
                    }else if(regKey.GetValue("LoggingEnabled") == null){
                        regKey.SetValue("LoggingEnabled", "False");
                    }
                }else{
                    regKey = Registry.CurrentUser.CreateSubKey("Software\\QuaroRio\\TSScan Client");
                    regKey.SetValue("LoggingEnabled", "False");
                }
                regKey.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return false;
        }

        public void Log(LogLevel LogLevel, string message)
        {
            try
            {
                if(!IsLoggingEnabled())
                    return; // Logging is not enabled

                // The comparison uses the enum's numeric order. With the default INFO (1), every
                // level passes; with ERROR (3), only ERROR and UNKNOWN pass.
                if (LogLevel >= ConfiguredLogLevel)
                {
                    DateTime dtNow = DateTime.Now;
                    string sLogFilename = GetLogFileName();

                    if (!File.Exists(sLogFilename))
                    {
                        FileStream fileStream = File.Create(sLogFilename);
                        fileStream.Close();
                    }
                    StreamWriter logger = File.AppendText(sLogFilename);

                    // Left-aligns the bracketed text in 8 columns, so "[INFO]" becomes "[INFO]  "
                    // and the columns line up.
                    string sLogStr = String.Format("{0,-8}", "[" + LogLevelToString(LogLevel) + "]");
                    string sLogStrPID = String.Format("{0,-8}", "[" + GetAppPID() + "]");

                    // The timestamp is day/month/year with a 24-hour clock, in local time.
                    logger.WriteLine(dtNow.ToString("dd/MM/yyyy HH:mm:ss") + " " + sLogStrPID + sLogStr + "-> " + message);
                    logger.Flush();
                    logger.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
           
        }
    }

    /// <summary>
    /// The values ascend by severity, and Log's &gt;= filter relies on this order.
    /// </summary>
    internal enum LogLevel
    {
        INFO = 1,
        MEDIUM = 2,
        ERROR = 3,
        UNKNOWN = 4
    }
}
