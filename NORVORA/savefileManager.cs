/*
 * Turns a receiver's parameters and stored commands into line-based text and back, and keeps that
 * text encrypted on disk. confToString and stringToConf mirror each other: a header line, one P
 * line with the parameters, then one C line per command with its header and data bytes in hex.
 * saveFile encrypts such a text. loadFile decrypts it and returns null on any failure, so reading
 * a file means calling loadFile and then stringToConf.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ElreTra;

namespace NORVORA
{
    /// <summary>
    /// File di configurazione (*.sir): parametri e comandi di un ricevitore, cifrati con CipherUtility.
    /// </summary>
    public static class savefileManager
    {
        private const string intestazione = "VALRITO-IR";
        /// <summary>
        /// Encryption and decryption use the same fixed password and salt, so a file encrypted with
        /// other values cannot be read back.
        /// </summary>
        private const string password = "NORVORA VALRITO-IR";
        private const string salt = "VALRITO-IR .sir";

        public static string confToString(devParameters pars, List<ABIRStoredCommand> commands)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(intestazione);
            // Fields go in the order stringToConf reads them: p[1] is the address and so on up to
            // p[6], the carrier. Toggle is written as 1 or 0 and tolerance as its integer value.
            sb.AppendLine(string.Join(";", "P", pars.address, pars.line, pars.branch, pars.subbranch, pars.remoteaddress, pars.carrier, pars.toggle ? 1 : 0, (int)pars.tolerance));
            foreach (ABIRStoredCommand cmd in commands)
            {
                // The binding is written as its integer and each byte array as space-separated
                // hex, so { 0x40, 0x07 } becomes "40 07".
                sb.AppendLine(string.Join(";", "C", cmd.slotIndex, (int)cmd.binding, cmd.keyCode, toHex(cmd.ABMessage.ABMEssageHeader), toHex(cmd.ABMessage.ABMEssageData)));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Both outputs stay null unless the whole text parses. Any exception ends in false, for
        /// example a null conf from loadFile, a missing P line, or a field like "256" that does not
        /// fit a byte.
        /// </summary>
        public static bool stringToConf(string conf, out devParameters pars, out List<ABIRStoredCommand> commands)
        {
            pars = null;
            commands = null;
            try
            {
                // Splitting on both CR and LF, with empty entries removed, accepts the CRLF that
                // AppendLine writes as well as bare LF.
                string[] righe = conf.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (righe[0] != intestazione)
                    return false;
                string[] p = righe[1].Split(';');
                if (p.Length != 9 || p[0] != "P")
                    return false;
                devParameters letti = new devParameters()
                {
                    address = byte.Parse(p[1]),
                    line = byte.Parse(p[2]),
                    branch = byte.Parse(p[3]),
                    subbranch = byte.Parse(p[4]),
                    remoteaddress = byte.Parse(p[5]),
                    carrier = byte.Parse(p[6]),
                    toggle = p[7] == "1",
                    tolerance = (ABIRTolerance)int.Parse(p[8])
                };
                List<ABIRStoredCommand> comandi = new List<ABIRStoredCommand>();
                for (int i = 2; i < righe.Length; i++)
                {
                    string[] c = righe[i].Split(';');
                    if (c.Length != 6 || c[0] != "C")
                        return false;
                    byte[] header = fromHex(c[4]);
                    // The header must decode to exactly five bytes, while the data may have any
                    // length, including none.
                    if (header.Length != 5)
                        return false;
                    // The constructor takes binding, slot and key in that order, while the line
                    // stores the slot before the binding.
                    comandi.Add(new ABIRStoredCommand((ABIRCommandBinding)byte.Parse(c[2]), byte.Parse(c[1]), byte.Parse(c[3]), header, fromHex(c[5])));
                }
                pars = letti;
                commands = comandi;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void saveFile(string fileName, string conf)
        {
            File.WriteAllText(fileName, CipherUtility.Encrypt<RijndaelManaged>(conf, password, salt));
        }

        /// <summary>
        /// Restituisce il testo in chiaro, null se il file non si legge o non è cifrato come un .sir.
        /// </summary>
        public static string loadFile(string fileName)
        {
            try
            {
                return CipherUtility.Decrypt<RijndaelManaged>(File.ReadAllText(fileName), password, salt);
            }
            catch
            {
                return null;
            }
        }

        private static string toHex(byte[] dati)
        {
            return string.Join(" ", dati.Select(b => b.ToString("X2")));
        }

        private static byte[] fromHex(string testo)
        {
            // Convert.ToByte with base 16 throws on a token like "4G", and stringToConf turns that
            // exception into false.
            return testo.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToByte(s, 16)).ToArray();
        }
    }
}
