/*
 * Decides the program's licence state from three sources in priority order: a dongle checker, a
 * floating-licence checker, and licence codes held in stored settings and tied to this machine's
 * hardware ID. InitialiseLicences must run before CheckLicence so a checker can exist, and
 * ReleaseLicences shuts the checkers down. For stored codes, rotate encrypts the hardware ID and
 * cuts it to at most 20 characters. GetPaddedKey decodes a user's code into a form comparable with
 * that output. Dated codes also carry a four-hex-digit checksum prefix from BuildHash and an
 * embedded date that CheckLicence keeps in m_LicExpiry.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Licensing
{
    internal class LicenceManager
    {
        /// <summary>
        /// Stays null until InitialiseLicences finds the first library file; CheckLicence and
        /// IsFullLicenced consult it before anything else.
        /// </summary>
        private static DongleLicensing.TrialDongleChecker m_DongleChecker;
        private static Licensing3.FloatingLicenceChecker m_FloatingChecker;
        private static MachineId m_MachineId = new MachineId();

        /// <summary>
        /// LicenceDemo and LicencePrivate come only from a dated stored code, Error only from an
        /// empty hardware ID, and NotLicencedFloating only when a floating checker exists.
        /// </summary>
        public enum LicenceState
        {
            NotLicenced,
            InvalidLicence,
            LicenceFull,
            LicenceDemo,
            LicencePrivate,
            Error,
            Blacklist,
            NotLicencedFloating
        }

        /// <summary>
        /// Stays MinValue until CheckLicence accepts a dated code.
        /// </summary>
        private static DateTime m_LicExpiry = DateTime.MinValue;
        /// <summary>
        /// Rebuilt from ticks, so the returned value's Kind is Unspecified.
        /// </summary>
        public static DateTime GetLicenceDate()
        { return new DateTime(m_LicExpiry.Ticks); }


        internal static void InitialiseLicences()
        {
            try
            {
                Assembly a = Assembly.GetAssembly(typeof(Viewer.MainForm));
                if (a == null) return;
                // Both file names come from the string table and are resolved beside the viewer
                // assembly.
                string sNormalDllPath = Path.Combine(Path.GetDirectoryName(a.Location), Resources2.StringTable.Get(49784));
                string sLiteDllPath = Path.Combine(Path.GetDirectoryName(a.Location), Resources2.StringTable.Get(49334));
                // The first file wins when both exist; when neither exists, any checkers from an
                // earlier call are left as they were.
                if (File.Exists(sNormalDllPath))
                {
                    // The previous instance is shut down before being replaced so it is not left
                    // running.
                    if (m_DongleChecker != null) m_DongleChecker.Shutdown();
                    m_DongleChecker = new DongleLicensing.TrialDongleChecker();
                }
                else if (File.Exists(sLiteDllPath))
                {
                    if (m_FloatingChecker != null) m_FloatingChecker.Shutdown();
                    m_FloatingChecker = new Licensing3.FloatingLicenceChecker();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resources2.StringTable.Get(56656) + ex.Message, Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Errors from either Shutdown are swallowed, so a failing dongle shutdown also skips the
        /// floating one.
        /// </summary>
        internal static void ReleaseLicences()
        {
            try
            {
                if (m_DongleChecker != null)
                {
                    m_DongleChecker.Shutdown();
                    m_DongleChecker = null;
                }
                if (m_FloatingChecker != null)
                {
                    m_FloatingChecker.Shutdown();
                    m_FloatingChecker = null;
                }
            }
            catch { }
        }
        /// <summary>
        /// up=false gives the form stored as a full licence code; up=true gives the form matched
        /// against a decoded dated code. Any exception, such as a null s, returns an empty string.
        /// </summary>
        private static string rotate(string s, bool up)
        {
            try
            {
            if (!up)
            {
                RijndaelManaged rm = new RijndaelManaged();
                // Casting each char to byte keeps only its low 8 bits.
                byte[] lol = new byte[s.Length];
                int j = 0;
                foreach (var ch in s)
                    lol[j++] = (byte)ch;
                
                var key = new byte[32];
                var iv = new byte[16];
                
                // The two branches derive key and IV from different formulas, so the same input
                // yields unrelated outputs.
                for (var i = 0; i < 32; i++)
                {
                    key[i] = (byte)((i * 9.7876f + (85.8653 / i)) + ((i % 2 == 0) ? (5.42f * i) : 141f / i));
                    if (i < 16) iv[i] = (byte)((i * 18.7576f + (230.8653 / i)) + ((i % 2 == 0) ? (105.41f / i) : 1.88f * i));
                }
                
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, rm.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                cs.Write(lol, 0, lol.Length);
                cs.FlushFinalBlock();
                cs.Close();
                ms.Close();
                
                // With the default PKCS7 padding, a 16-character input encrypts to 32 bytes, which
                // is 44 Base64 characters.
                var enc = Convert.ToBase64String(ms.ToArray());
                var reduceTo = 20;
                var shrunk = "";
                var cnt = -1;
                // While the remaining characters plus those kept exceed 20, only letters and
                // digits are kept. Once the tail fits, every character is kept. For 44
                // all-alphanumeric characters ending in one '=', that '=' is dropped and 43
                // remain.
                foreach (var ch in enc)
                {
                    cnt++;
                    if ((enc.Length - cnt) + shrunk.Length <= reduceTo)
                        shrunk += ch;
                    else
                    {
                        if (char.IsLetterOrDigit(ch))
                            shrunk += ch;
                    }
                }
                enc = shrunk;
                // Folds from both ends into 20 characters: for 43 characters this takes enc[0],
                // enc[42], enc[1], enc[41] and so on to enc[9], enc[33].
                if (enc.Length > reduceTo)
                {
                    shrunk = "";
                    for (var i = 0; i < reduceTo / 2; i++)
                    {
                        shrunk += enc[i];
                        shrunk += enc[enc.Length - 1 - i];
                    }
                    enc = shrunk;
                }
                return enc;
            }
            else
            {
                RijndaelManaged rm = new RijndaelManaged();
                byte[] lol = new byte[s.Length];
                int j = 0;
                foreach (var ch in s)
                    lol[j++] = (byte)ch;
                
                var key = new byte[32];
                var iv = new byte[16];

                for (var i = 0; i < 32; i++)
                {
                    key[i] = (byte)((i * 2.7343f + (123.2737 / i)) + ((i % 2 == 0) ? (4.4537f * i) : 56.242f / i));
                    if (i < 16) iv[i] = (byte)((i * 35.7534f + (123.7365 / i)) + ((i % 2 == 0) ? (199.1254f / i) : 4.12f * i));
                }
                
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, rm.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                cs.Write(lol, 0, lol.Length);
                cs.FlushFinalBlock();
                cs.Close();
                ms.Close();
                
                var enc = Convert.ToBase64String(ms.ToArray());
                var reduceTo = 20;
                var shrunk = "";
                var cnt = -1;
                foreach (var ch in enc)
                {
                    cnt++;
                    if ((enc.Length - cnt) + shrunk.Length <= reduceTo)
                        shrunk += ch;
                    else
                    {
                        if (char.IsLetterOrDigit(ch))
                            shrunk += ch;
                    }
                }
                enc = shrunk;
                if (enc.Length > reduceTo)
                {
                    shrunk = "";
                    for (var i = 0; i < reduceTo / 2; i++)
                    {
                        shrunk += enc[i];
                        shrunk += enc[enc.Length - 1 - i];
                    }
                    enc = shrunk;
                }
                // After this loop every character has an even code: 'A' becomes '@', which is not
                // alphanumeric, so it becomes 'B'; '1' becomes '0'; 'z' becomes 'y' and then 'x'.
                var arrra = enc;
                enc = "";
                foreach (var ch in arrra)
                {
                    char ch1 = ch;
                    if (ch1 == '9')
                        ch1 = '8';
                    else if (ch1 == 'z')
                        ch1 = 'y';
                    else if (ch1 == 'Z')
                        ch1 = 'Y';

                    if (((int)ch1 & 1) == 1)
                    {
                        char n = (char)(ch1 - 1);
                        if (!char.IsLetterOrDigit(n))
                            n = (char)(ch1 + 1);
                        enc += n;
                    }
                    else
                        enc += ch1;

                }
                return enc;
            }
            }
            catch (Exception ex)
            {
            }
            return "";

        }
        /// <summary>
        /// PrivateProre false reads the full licence code and true reads the dated one. Any
        /// exception gives an empty string.
        /// </summary>
        public static string ReadStoredCode(bool PrivateProre)
        {
            try
            {
                if (!PrivateProre)
                    return Utilities.AppHelper.Selection.GetFullLicenceCode();
                else
                   return Utilities.AppHelper.Selection.GetDatedLicenceCode();
            }
            catch (Exception ex)
            {
            }
            return "";
        }
        /// <summary>
        /// Returns false, without rethrowing, when the setter throws.
        /// </summary>
        public static bool WriteStoredCode(string value, bool PrivateProre)
        {
            try
            {
                if (!PrivateProre)
                    Utilities.AppHelper.Selection.SetFullLicenceCode(value);
                else
                   Utilities.AppHelper.Selection.SetDatedLicenceCode(value);
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }
        public static string GetHardwareId()
        {
            return m_MachineId.GetMachineId();
        }

        /// <summary>
        /// A dongle result other than LicenceFull falls through. If a floating checker exists, its
        /// result is final and the stored codes are never consulted.
        /// </summary>
        public static LicenceState CheckLicence()
        {
            try
            {
                if (m_DongleChecker != null)
                {
                    LicenceState state = m_DongleChecker.CheckLicence();
                    if (state == LicenceState.LicenceFull)
                        return state;
                }
                if (m_FloatingChecker != null)
                {
                    string response = "";
                    LicenceState state = m_FloatingChecker.CheckLicence(out response);
                    if (state == LicenceState.LicenceFull)
                        return state;
                    // The checker's response text is shown only when it is not blank, and the
                    // state still becomes NotLicencedFloating.
                    if (!string.IsNullOrWhiteSpace(response))
                    {
                        MessageBox.Show(Resources2.StringTable.Get(56700) + response, Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    return LicenceState.NotLicencedFloating;
                }
                // oldlic holds the dated code and oldlicPRiv the full code.
                var oldlic = ReadStoredCode(true).Trim();
                var oldlicPRiv = ReadStoredCode(false).Trim();
                if (oldlicPRiv.Length == 0 && oldlic.Length == 0) return LicenceState.NotLicenced;

                // The hardware ID is checked against three blacklisted values from the string
                // table before any code is compared.
                var kee = GetHardwareId();
                if (kee.Length == 0) return LicenceState.Error;
                if (kee == Resources2.StringTable.Get(56752)) return LicenceState.Blacklist;
                if (kee == Resources2.StringTable.Get(56836)) return LicenceState.Blacklist;
                if (kee == Resources2.StringTable.Get(56920)) return LicenceState.Blacklist;

                // A stored full code takes precedence: when it does not match, the dated code is
                // not tried and the result is InvalidLicence.
                if (oldlicPRiv.Length > 0)
                {
                    // This is the same string GenerateLicenceCode produces for this machine.
                    if (rotate(kee, false).Trim() == oldlicPRiv)
                        return LicenceState.LicenceFull;
                }
                else if (oldlic.Length > 0)
                {
                    // The dated code must pass its four-character checksum before its body is
                    // decoded and compared with the up form of the hardware ID.
                    if (ValidateLicence(oldlic))
                    {
                        if (rotate(kee, true).Trim() == GetPaddedKey(oldlic))
                        {
                            m_LicExpiry = GetLicencedDateX(oldlic);
                            // Years outside the two bounds, including the MinValue returned for an
                            // unreadable date, give LicencePrivate. The expiry is only recorded
                            // here and is not compared with the current time.
                            if (m_LicExpiry.Year >= 2099 || m_LicExpiry.Year <= 2000)
                                return LicenceState.LicencePrivate;
                            return LicenceState.LicenceDemo;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return LicenceState.InvalidLicence;
        }
        /// <summary>
        /// Returns an empty string when no hardware ID is available.
        /// </summary>
        internal static string GenerateLicenceCode()
        {
            var enc2 = GetHardwareId();
            if (enc2.Length == 0)
                return "";
            else
                return rotate(enc2, false).Trim();
        }
        public static DateTime GetMaxDate()
        {
            return new DateTime(2014, 12, 31);
        }
        /// <summary>
        /// bAdd true treats sLic as a dated code, requiring a valid checksum and comparing its
        /// decoded body. False requires an exact match with the full form. A null sLic throws
        /// inside the try and gives false.
        /// </summary>
        public static bool ValidateLicenceCode(string sLic, bool bAdd)
        {
            try
            {
                if (sLic.Length == 0) return false;
                if (bAdd)
                    if (ValidateLicence(sLic) == false)
                        return false;

                var enc2 = GetHardwareId();
                if (enc2.Length == 0)
                    return false;
                else
                {
                    var decKey = rotate(enc2, bAdd).Trim();
                    if (!bAdd && decKey == sLic)
                        return true;

                    if ((bAdd) && decKey == GetPaddedKey(sLic))
                        return true;

                }
            }
            catch (Exception ex)
            {
            }

            return false;

        }

        /// <summary>
        /// Drops the four checksum characters, decodes the rest by chained shifting, then clears
        /// each character's lowest bit. For a body "12", '1' is kept, and '2' moves back 49 steps
        /// on the 62-character cycle to 'F'. Clearing bits then gives "0F".
        /// </summary>
        private static string GetPaddedKey(string key)
        { 

            string removed4 = key.Substring(4);
            string lol = "";
            // This start value is replaced by the first character before it is used.
            char? index = (char)0x30;
            foreach(char c in removed4)
            {
                if (lol.Length == 0)
                {
                    lol += c;
                    index = c;
                }
                else
                {
                    // The shift distance is the previous raw character's whole code, not its
                    // position in the cycle.
                    char a = ShiftChar(c,-1 * (char)index);
                    index = c;
                    lol += a;
                }
            }

            string kk = "";
            foreach (char c in lol)
            {
            
            // Clearing the low bit matches rotate's up form, where every character is even.
            if (((int)c & 1)==0)
                kk += c;
            else
            {
                char cc = (char)(c - 1);
                kk += cc;
            }
            }
            return kk;
        }


        /// <summary>
        /// Decodes the body exactly as GetPaddedKey does, then reads each character's parity as one
        /// bit of a binary number.
        /// </summary>
        private static DateTime GetLicencedDateX(string sLic)
        {
            string removed4 = sLic.Substring(4);
            string lol = "";
            char? index = (char)0x30;
            foreach (char c in removed4)
            {
                if (lol.Length == 0)
                {
                    lol += c;
                    index = c;
                }
                else
                {
                    char a = ShiftChar(c, -1 * (char)index);
                    index = c;
                    lol += a;
                }
            }
            string kk = "";
            foreach (char c in lol)
            {
                if (((int)c & 1) == 0)
                    kk += 0;
                else
                    kk += 1;
            }

            // More than 64 characters makes the conversion throw. CheckLicence, the caller,
            // catches this.
            Int64 v = Convert.ToInt64(kk, 2);
            // The six digits are read as month, then year after 2000, then day, two digits each.
            string valchk = v.ToString().PadLeft(6, '0');
            
            // A value of more than six digits, like an impossible month or day below, yields
            // MinValue.
            if (valchk.Length != 6) return DateTime.MinValue;

            try
            {
                return new DateTime(int.Parse(valchk.Substring(2, 2)) + 2000, int.Parse(valchk.Substring(0, 2)), int.Parse(valchk.Substring(4, 2)));
            }
            catch
            { return DateTime.MinValue; }
        }

        /// <summary>
        /// A code of exactly four characters is checked against the hash of an empty string.
        /// </summary>
        private static bool ValidateLicence(string sLic)
        {
            if (sLic.Length < 4)
                return false;

            if (BuildHash(sLic.Substring(4)) == sLic.Substring(0, 4))
                return true;

            return false;
        }

        /// <summary>
        /// Steps through the 62-character cycle 0-9, A-Z, a-z, wrapping at both ends: '9' moves
        /// forward to 'A' and '0' moves back to 'z'. Other characters just move by one code point
        /// per step.
        /// </summary>
        private static char ShiftChar(char ch, int n)
        {
            char temp = ch;
            if (n > 0)
            {
                for (var i = 0; i < n; i++)
                {
                    if (temp == '9') temp = 'A';
                    else
                        if (temp == 'Z') temp = 'a';
                    else
                        if (temp == 'z') temp = '0';
                    else temp++;
                }
            }
            else if (n < 0)
            {
                for (var i = 0; i < Math.Abs(n); i++)
                {
                    if (temp == '0') temp = 'z';
                    else
                        if (temp == 'a') temp = 'Z';
                    else
                        if (temp == 'A') temp = '9';
                    else temp--;
                }
            }
            return temp;
        }
        /// <summary>
        /// Adds three times each MD5 byte, restarting at zero whenever the sum passes 0xFFFF. For
        /// example, 65000 plus 600 resets to 0, so the result is always one to four uppercase hex
        /// digits, left-padded with zeros.
        /// </summary>
        private static string BuildHash(String s)
        {
            MD5CryptoServiceProvider h = new MD5CryptoServiceProvider();
            Byte[] a = ASCIIEncoding.ASCII.GetBytes(s);
            Byte[] hashed = h.ComputeHash(a);

            Int64 b = 0;
            for (int i = 0; i < hashed.Length; i++)
            {
                b += (hashed[i] * 3);
                if (b > 0xFFFF)
                    b = 0;
            }
            return b.ToString("X").PadLeft(4, '0');
        }

        /// <summary>
        /// Only the dongle checker counts here. A stored full code is not considered.
        /// </summary>
        internal static bool IsFullLicenced()
        {
            if (m_DongleChecker != null && m_DongleChecker.CheckLicence() == LicenceState.LicenceFull)
                return true;
            return false;
        }
        /// <summary>
        /// Only reports whether the floating checker's client is connected, without asking it for a
        /// licence state.
        /// </summary>
        internal static bool IsFloatingLicenced()
        {
            if (m_FloatingChecker!=null && m_FloatingChecker.IsClientConnected())
                return true;
            return false;
        }
    }
}
