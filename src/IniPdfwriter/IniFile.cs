/*
 * Wraps the Win32 private-profile API so callers can read and write single values in the INI file
 * at a stored path. It also has a static helper that rewrites a whole INI file so that each key
 * appears once. In that rewrite the last value read for a key wins, and everything goes under one
 * section.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Collections;

namespace IniPdfwriter
{
    public class IniFile
    {
        /// <summary>
        /// Target file for both the read and write calls; set once by the constructor.
        /// </summary>
        public String path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        /// <summary>
        /// Rewrites the file as one [Parameters] section holding the distinct trimmed keys. Lines
        /// without '=' are dropped, and a missing file is left alone.
        /// </summary>
        public static void  removeDuplicates(string file){ 
            Hashtable dict = new Hashtable();
            FileInfo f = new FileInfo(file);
            if(f.Exists){
                StreamReader sr = new StreamReader(f.FullName);
                string line = "";
                while((line = sr.ReadLine()) != null){
                    // Section header lines are skipped; a value may hold a bracket.
                    if(line.TrimStart().StartsWith("[")){
                        continue;
                    }else{
                        if(line.Trim().Length < 1){
                            continue;
                        }else{
                            if(line.Contains("=")){
                                // Splits at the first '=', so "a=b=c" gives key "a" and value
                                // "b=c"; the key is trimmed, so "a" and "a " are one key.
                                String key = line.Substring(0, line.IndexOf('=')).Trim();
                                String val = line.Substring(line.IndexOf('=')+1);
                                // Removing first is needed because Hashtable.Add throws on an
                                // existing key; it also makes a later line override an earlier
                                // one.
                                if(dict.ContainsKey(key))
                                    dict.Remove(key);
                                dict.Add(key,val);
   
                            }
                        }
                    }
                }
                sr.Close();
                // Write contents back to file
                StreamWriter sw = new StreamWriter(f.FullName);
                // Keys from every original section merge into this single section, so the same key
                // in two sections keeps only one value.
                sw.WriteLine("[Parameters]");
                // Hashtable enumeration order is unspecified, so keys need not come back in their
                // original file order.
                foreach (string k in dict.Keys){
                    sw.WriteLine(k + "=" + dict[k]);
                }
                sw.Flush();
                sw.Close();
            }
            
        }
        public string IniReadValue(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(1024);
            // The empty default means a missing key or section reads back as an empty string; the
            // 1024-character buffer bounds the value length.
            GetPrivateProfileString(Section, Key, "", temp, 1024, this.path);
            return temp.ToString();
        }
    }

}
