/*
 * Starts the application by loading the language list and settling the current language from a
 * per-user ini file. It then loops a selection dialog that opens either the main form or the
 * offline management form, until the dialog returns Abort. Static fields hold the state that the
 * forms share: the bus connection, the loaded languages and the language in use. The ini file
 * lives under the user's application-data folder and stores a Language= entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElreTra;
using System.IO;
using System.Globalization;

namespace NORVORA
{
    static class Program
    {
        public static BRIBELIA232 bus;
        public static List<language> lingue;
        public static language linguaCorr;
        public static string defLangId;

        /// <summary>
        /// Punto di ingresso principale dell'applicazione.
        /// </summary>
        [STAThread]
        static void Main()
        {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                lingue = xmlParser.getLingue();
                checkIni();

                bool exit = false;
                // Each time the opened form closes, the selection dialog is shown again. OK opens
                // frmMain, and any result other than OK or Abort opens frmOfflineManagement.
                while (!exit)
                {
                    frmBSASelection frm = new frmBSASelection();
                    DialogResult res = frm.ShowDialog();

                    if (res == DialogResult.Abort)
                        exit = true;
                    else if (res == DialogResult.OK)
                    {
                        Application.Run(new frmMain());
                    }
                    else
                    {
                        Application.Run(new frmOfflineManagement());
                    }
                }
        }

        public static bool langExists(string id)
        {
            return ((from x in lingue where x.id == id select x).Count() > 0);
        }

        public static language getLangById(string id)
        {
            foreach (language x in lingue)
            {
                if (x.id == id)
                    return x;
            }
            return null;
        }

        private static void checkIni()
        {
            string systemLang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            if (!System.IO.File.Exists(GetUserDataPath() + "\\SFWIRConfig.ini"))
            {
                // A new ini uses the system's two-letter language only when exactly one loaded
                // language has that id; otherwise it falls back to "en".
                if ((from x in lingue where x.id == systemLang select x).Count() == 1)
                    defLangId = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                else
                    defLangId = "en";

                linguaCorr = (from x in lingue where x.id == defLangId select x).First();

                StreamWriter sw = new StreamWriter(GetUserDataPath() + @"\SFWIRConfig.ini", false);
                sw.WriteLine("Language=" + defLangId);
                sw.Close();

                linguaCorr = (from x in lingue where x.id == defLangId select x).First();
            }
            else
            {
                StreamReader sr = new StreamReader(GetUserDataPath() + @"\SFWIRConfig.ini");
                string tmp;
                while ((tmp = sr.ReadLine()) != null)
                {
                    // The key match ignores case, and Substring(9) drops the 9-character prefix,
                    // so "language=it" yields "it". If several lines match, the last one wins.
                    if (tmp.ToUpper().StartsWith("LANGUAGE="))
                    {
                        defLangId = tmp.Substring(9);
                    }
                }
                sr.Close();

                if (defLangId == null) 
                    defLangId = "en";

                // First() throws if no loaded language has this id, for example when the ini holds
                // an id that the language list lacks.
                linguaCorr = (from x in lingue where x.id == defLangId select x).First();
            }
        }

        public static void saveIni()
        {
            using (StreamWriter sw = new StreamWriter(GetUserDataPath() + @"\SFWIRConfig.ini", false))
            {
                sw.WriteLine("Language=" + linguaCorr.id);
                sw.Close();
            }
        }

        /// <summary>
        /// Creates the folder on first use, so callers can open files in it without checking first.
        /// </summary>
        public static string GetUserDataPath()
        {
            string appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            appdata = Path.Combine(appdata, "NORVORA");

            if (!Directory.Exists(appdata))
            {
                Directory.CreateDirectory(appdata);
            }

            return appdata;
        }
    }
}
