/*
 * Checks the ProcessViz license and records the result in a shared settings file. The install path
 * is read from Settings.ini in the common application data folder. The license file next to the
 * executable is passed to CrypKey, and "True" or "False" is written to the General section for
 * ProcessViz to read. If an exception occurs, its text goes to an Exception section instead, and
 * the program then ends its own process.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace CheckProcessVizLicense
{
    public class ProcessVizLicense
    {
        public static string _ProcessVizPath;
        /// <summary>
        /// Reads the path once and caches it. It stays null while the settings file is missing, and
        /// an empty stored value is read again on the next access.
        /// </summary>
        public static string ProcessVizPath
        {
            get
            {
                if (string.IsNullOrEmpty(_ProcessVizPath))
                {
                    string settingspath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\GALRAVIO\ProcessViz\Settings.ini";
                    if (System.IO.File.Exists(settingspath))
                        _ProcessVizPath = ApplicationSettings.ReadValue("General", "Path", settingspath);
                }
                return _ProcessVizPath;
            }
        }

        private CrypKey.CrypKeyNET2 _CrypKey;
        private string Licensed { get; set; }
        /// <summary>
        /// Holds the return value of InitCrypKey; it is kept in memory and not written to the
        /// settings file.
        /// </summary>
        public int ErrorCode { get; protected set; }

        private static void Main(string[] args)
        {
            ProcessVizLicense pvlicense = new ProcessVizLicense();
            pvlicense.CheckIfProcessVizIsLicensed();
        }

        public void CheckIfProcessVizIsLicensed()
        {
            _CrypKey = new CrypKey.CrypKeyNET2();

            int FLAGS = 0; // set default startup FLAGS to 0
            int TIMEOUT = 60000; // set default timeout value

            // set settings.ini path
            string settingspath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\GALRAVIO\ProcessViz\Settings.ini";
            // When no path is known, nothing is written, so any earlier result in the settings
            // file is left as it was.
            if (!string.IsNullOrEmpty(ProcessVizPath))
            {
                // The license file path comes from the executable path: for example,
                // C:\PV\ProcessViz.exe becomes C:\PV\PROCVIZ.LIC. Every occurrence of the
                // executable name in the path is replaced.
                string file_name = ProcessVizPath.Replace("ProcessViz.exe", "PROCVIZ.LIC");
                try
                {
                    if (File.Exists(file_name))
                    {
                        string PUBLIC_KEY = "YOUR_CRYPKEY_PUBLIC_KEY"; // set PUBLIC KEY to value found in CrypKey Sentinel LDK web administration
                        string PRODUCT_VERSION = "YOUR_CRYPKEY_PRODUCT_VERSION"; // set PRODUCT VERSION to value found in CrypKey Sentinel LDK web administration

                        // check license
                        ErrorCode = _CrypKey.InitCrypKey(file_name, PUBLIC_KEY, PRODUCT_VERSION, FLAGS, TIMEOUT);
                        // Only a zero return from GetAuthorization2 counts as licensed. Any other
                        // value writes "False". The call is made whatever InitCrypKey returned.
                        Licensed = _CrypKey.GetAuthorization2(0) == 0 ? "True" : "False";

                        // write into AppData for ProcessViz to pick up
                        ApplicationSettings.WriteValue("General", "ProcessVizLicensed", Licensed, settingspath);
                    }
                }
                catch (Exception e)
                {
                    // write exception
                    ApplicationSettings.WriteValue("Exception", "IsLicensed", e.ToString(), settingspath);
                }
                finally
                {
                    // close check license process.
                    Process[] processes = Process.GetProcessesByName("CheckProcessVizLicense");
                    Process pc = Process.GetCurrentProcess();
                    // GetProcessesByName includes this process when its name matches. Kill then
                    // ends it at once, even after an exception was logged.
                    if (processes.Length > 0)
                    {
                        pc.Kill();
                    }
                }
            }
        }
    }
}
