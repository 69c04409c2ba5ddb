/*
 * Tests the process-wide Logger. A static constructor points XDG_CONFIG_HOME at a new temp folder,
 * so Logger keeps its settings and logs there. Private members IsLoggingEnabled and
 * LoadConfiguration are called by reflection. The on/off switch is found by scanning
 * HKCU\Software\company\product keys for a LoggingEnabled value, and each test restores or rotates
 * what it touches.
 */
using System;
using System.IO;
using System.Reflection;
using IniPdfwriter;
using Logging;
using Microsoft.Win32;
using Xunit;

namespace ScanLibrary.Tests
{
    /// <summary>
    /// Logger is one instance per process: its application-data folder is a new temporary
    /// folder, set before the first Logger.Instance.
    /// </summary>
    public class LoggerTests
    {
        /// <summary>
        /// Created once when the class is initialised, with a random name, so every run starts with
        /// no settings or logs.
        /// </summary>
        static readonly string AppData = Directory.CreateDirectory(
            Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        static LoggerTests()
        {
            // On Unix the application-data folder follows XDG_CONFIG_HOME, so this must run before
            // Logger.Instance first builds its paths.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
        }

        /// <summary>
        /// The key that Logger reads its switch from: the one under Software holding LoggingEnabled.
        /// </summary>
        static RegistryKey SwitchKey()
        {
            Invoke("IsLoggingEnabled");
            RegistryKey software = Registry.CurrentUser.OpenSubKey("Software");
            foreach (string company in software.GetSubKeyNames())
            {
                foreach (string product in software.OpenSubKey(company).GetSubKeyNames())
                {
                    // Opened writable because the tests set LoggingEnabled through the returned
                    // key; if no key holds the value, the search ends with null.
                    RegistryKey key = software.OpenSubKey(company + "\\" + product, true);
                    if (key.GetValue("LoggingEnabled") != null)
                        return key;
                }
            }
            return null;
        }

        static object Invoke(string method)
        {
            // NonPublic | Instance finds a private instance method, which is then run on the
            // single Logger with no arguments.
            return typeof(Logger).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Logger.Instance, null);
        }

        [Fact]
        public void LogWritesWhenSwitchedOnAtTheConfiguredLevel()
        {
            string name = Logger.Instance.GetLogFileName();
            // Logger makes one subfolder in AppData, holding LoggerSetting.ini, and writes a
            // default MaxLogFiles of 3.
            IniFile settings = new IniFile(Path.Combine(Directory.GetDirectories(AppData)[0], "LoggerSetting.ini"));
            Assert.Equal("3", settings.IniReadValue("Log", "MaxLogFiles"));
            settings.IniWriteValue("Log", "Level", "MEDIUM");
            // Reloading makes Log apply MEDIUM, which lets ERROR through and filters INFO.
            Invoke("LoadConfiguration");
            // The original switch value is kept so the finally block can put it back even when an
            // assert fails.
            object found = SwitchKey().GetValue("LoggingEnabled");
            try
            {
                // Under Mono, closing a writable key handle drops every other one on that key, so each
                // step takes a new one.
                SwitchKey().SetValue("LoggingEnabled", "False");
                Logger.Instance.Log(LogLevel.ERROR, "while off");
                // While switched off, Log must not even create the file.
                Assert.False(File.Exists(name));

                SwitchKey().SetValue("LoggingEnabled", "True");
                Logger.Instance.Log(LogLevel.ERROR, "scanner lost");
                Logger.Instance.Log(LogLevel.INFO, "below the level");
                string text = File.ReadAllText(name);
                Assert.Contains("[ERROR] -> scanner lost", text);
                Assert.DoesNotContain("below the level", text);
            }
            finally
            {
                SwitchKey().SetValue("LoggingEnabled", found);
            }
        }

        [Fact]
        public void GetLogFileNameRotatesAndReusesTheOldest()
        {
            string first = Logger.Instance.GetLogFileName();
            // A 1 MiB file is full, so the next call moves on to the -1.log name.
            File.WriteAllBytes(first, new byte[1024 * 1024]);
            string second = Logger.Instance.GetLogFileName();
            Assert.EndsWith("-1.log", second);

            // Filling -2.log by hand makes all three slots allowed by MaxLogFiles full.
            string third = first.Replace("-0.log", "-2.log");
            File.WriteAllBytes(third, new byte[1024 * 1024]);
            // In each round the file set an hour back must be the one returned, and it is deleted
            // first. Since -1.log is deleted in the first round, it is rewritten each time to keep
            // every slot full.
            foreach (string oldest in new[] { second, third })
            {
                File.WriteAllBytes(second, new byte[1024 * 1024]);
                File.SetLastWriteTime(oldest, DateTime.Now.AddHours(-1));
                string reused = Logger.Instance.GetLogFileName();
                Assert.EndsWith(oldest.Substring(oldest.Length - 6), reused);
                Assert.False(File.Exists(reused));
            }
        }
    }
}
