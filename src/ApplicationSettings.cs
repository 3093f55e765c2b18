/*
 * Reads and writes INI files through the Windows profile functions in kernel32. Static helpers
 * write one key, read one key, or list the key names in a section. An instance method reads a key
 * from the file named by the path field. Every read is cut off at a fixed buffer size.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace CheckProcessVizLicense
{
    public class ApplicationSettings
    {
        /// <summary>
        /// INI file that GetTemplates reads from; it must be set before that method is called.
        /// </summary>
        public string path;
        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32")]
        static extern int GetGfautTemplateList(string section, StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileSection(string lpAppName, byte[] lpszReturnBuffer, int nSize, string lpFileName);

        public static void WriteValue(string Section, string Key, string Value, string Path)
        {
            WritePrivateProfileString(Section, Key, Value, Path);
        }//end of WriteValue
        public static string ReadValue(string Section, string Key, string Path)
        {
            // Reads at most 1024 characters, including the terminator. A missing key or file
            // returns the empty default, so callers cannot tell an absent key from an empty value.
            StringBuilder sb = new StringBuilder(0x400);
            GetPrivateProfileString(Section, Key, "", sb, 0x400, Path);
            return sb.ToString();
        }
        public static List<string> ReadValue(string sectionName, string Path)
        {
            List<string> keys = new List<string>();
            byte[] buffer = new byte[4 * 1024];

            // The section comes back as key=value entries separated by nulls. Content beyond 4096
            // bytes is truncated.
            GetPrivateProfileSection(sectionName, buffer, 4 * 1024, Path);

            // Convert the buffer to a string and trim the end (whitespace).
            string[] entries = Encoding.ASCII.GetString(buffer).Trim('\0').Split('\0');

            foreach (string entry in entries)
            {
                string[] keyValue = entry.Split(new[] { '=' }, 2);
                if (keyValue.Length == 2) // a valid entry contains an '='; the key ends at the first one
                {
                    keys.Add(keyValue[0]); // add the name to the key list
                }
            }
            return keys;
        }
        public string GetTemplates(string Section, string key)
        {
            StringBuilder sb = new StringBuilder(0x400);
            GetPrivateProfileString(Section, key, "", sb, 0x400, path);
            return sb.ToString();
        }
    }
}
