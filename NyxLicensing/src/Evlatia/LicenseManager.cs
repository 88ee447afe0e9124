/*
 * Ties a license to one machine. A local key built from hardware readings and the product ID is
 * kept with an activation key in a two-line file, and the activation key is checked against the
 * local key. Each key passes twice through LeftShiftKey then FixLocalKey, and RightShiftFix then
 * RightShiftKey undo those steps in reverse order. A check reads the file, rebuilds and stores the
 * local key when it no longer matches the machine, then runs CheckAK. When the check fails,
 * DoLicenseCheck shows dialogs bound to this object, and their command posts the user's
 * credentials and local key to the activation server.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Text;
using System.Windows;

namespace Evlatia
{
    public class LicenseManager : NotifyPropertyChangedBase
    {
        // The product's name
        private string ProductName;

        // The product ID
        private Guid ProductID;

        /// <summary>
        /// Upper-case hex text, stored as the first line of ConfigFile.
        /// </summary>
        private string LocalKey;

        /// <summary>
        /// Hex text from the server, stored as the second line of ConfigFile, or empty when there
        /// is none.
        /// </summary>
        private string ActivationKey;

        private const string ACTIVATION_SERVER = "7aHR0cHM6Ly9zdG9yZS53dGVjaC51cy9BY3RpdmF0aW9uLmFzcHg=";

        /// <summary>
        /// Where activation, update and check requests go: the NYX_ACTIVATION_SERVER environment setting
        /// when set (e.g. the stand-in on this machine), otherwise the constant above.
        /// </summary>
        private string ActivationServer => Environment.GetEnvironmentVariable("NYX_ACTIVATION_SERVER") ?? Deobfuscate(ACTIVATION_SERVER);

        /// <summary>
        /// Leaves ProductName null, ProductID as Guid.Empty and AllowDemo at its default of true.
        /// </summary>
        public LicenseManager()
        {

        }

        public LicenseManager(string productName, Guid productID, bool allowDemo)
        {
            this.ProductName = productName;
            this.ProductID = productID;
            this.AllowDemo = allowDemo;
        }

        /// <summary>
        /// Reads the file directly and leaves the key fields untouched; it returns empty when the
        /// file is missing or has only one line.
        /// </summary>
        public string GetStoredActivationKey()
        {
            if (File.Exists(ConfigFile))
            {
                string[] lines = File.ReadAllLines(ConfigFile);

                if (lines.Length > 1)
                {
                    return lines[1];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Both fields are cleared first, so a missing or short file leaves them empty rather than
        /// holding values from an earlier read.
        /// </summary>
        private void HarvestKey()
        {
            LocalKey = string.Empty;
            ActivationKey = string.Empty;
            if (File.Exists(ConfigFile))
            {
                string[] lines = File.ReadAllLines(ConfigFile);

                if (lines.Length > 0)
                {
                    LocalKey = lines[0];
                }
                if (lines.Length > 1)
                {
                    ActivationKey = lines[1];
                }
            }
        }

        /// <summary>
        /// The file is deleted and then written, so it holds exactly the two keys separated by
        /// CRLF. An empty ActivationKey leaves a single line, which HarvestKey reads back as empty.
        /// </summary>
        private void StoreKey()
        {
            if (File.Exists(ConfigFile))
            {
                File.Delete(ConfigFile);
            }

            File.AppendAllText(ConfigFile, (LocalKey + "\r\n" + ActivationKey));
        }

        /// <summary>
        /// Each LeftShiftKey and FixLocalKey call prepends one byte, so the hex key is eight
        /// characters longer than the hex of the RotateLeft bytes.
        /// </summary>
        public void GenerateLocalKey()
        {
            byte[] localKey = TextFunctions.RotateLeft(GetHardwareSignature() + ProductID.ToString());
            localKey = LeftShiftKey(localKey);
            localKey = FixLocalKey(localKey);
            localKey = LeftShiftKey(localKey);
            localKey = FixLocalKey(localKey);
            // Store local key
            LocalKey = BitConverter.ToString(localKey).Replace("-", "");
        }

        /// <summary>
        /// Keys under 40 hex characters (20 bytes) are rejected before parsing. Otherwise the
        /// expected bytes are rebuilt and compared with the stored key after its transforms are
        /// undone.
        /// </summary>
        public bool LocalKeyValid()
        {
            if (string.IsNullOrEmpty(LocalKey) || LocalKey.Length < 40)
                return false;

            byte[] localKeyValid = TextFunctions.RotateLeft(GetHardwareSignature() + ProductID.ToString());
            var localKeyToCheck = Enumerable.Range(0, LocalKey.Length / 2).Select(x => Convert.ToByte(LocalKey.Substring(x * 2, 2), 16)).ToArray();

            // FixLocalKey ran last, so RightShiftFix must run first. Any other order scrambles the
            // bytes and the comparison fails.
            localKeyToCheck = RightShiftFix(localKeyToCheck);
            localKeyToCheck = RightShiftKey(localKeyToCheck);
            localKeyToCheck = RightShiftFix(localKeyToCheck);
            localKeyToCheck = RightShiftKey(localKeyToCheck);
            return localKeyValid.SequenceEqual(localKeyToCheck);
        }

        /// <summary>
        /// Joins one property from every instance of a WMI class with a property of one disk
        /// object. Errors while reading the instances are swallowed, but errors from the disk
        /// lookup propagate. It throws only when both readings are empty.
        /// </summary>
        protected virtual string GetHardwareSignature()
        {
            string sig = string.Empty;
            ManagementClass mc = new ManagementClass(Deobfuscate("pd2luMzJfcHJvY2Vzc29y"));
            if (mc != null)
            {
                try
                {
                    foreach (ManagementObject mo in mc.GetInstances())
                    {
                        sig += mo.Properties[Deobfuscate("RcHJvY2Vzc29ySUQg")].Value.ToString();
                    }
                }
                catch
                {

                }
            }
            string vol = string.Empty;
            ManagementObject dsk = new ManagementObject(Deobfuscate("md2luMzJfbG9naWNhbGRpc2suZGV2aWNlaWQ9IkM6IiAg"));
            if (dsk != null)
            {
                dsk.Get();
                vol = dsk[Deobfuscate("hVm9sdW1lU2VyaWFsTnVtYmVy")].ToString();
            }
            if (string.IsNullOrEmpty(sig) && string.IsNullOrEmpty(vol))
            {
                throw new Exception("Unable to detect any valid hardware signatures.");
            }

            return sig + vol;
        }

        /// <summary>
        /// Prepends the shift byte and adds it to every byte mod 256. With shift 5, [254, 3]
        /// becomes [5, 3, 8], because 254+5 wraps to 3.
        /// </summary>
        public byte[] LeftShiftKey(byte[] decodedKey)
        {
            byte shift = TextFunctions.XorShift(1)[0];
            byte[] rotatedKey = new byte[decodedKey.Length + 1];
            rotatedKey[0] = shift;
            for (int i = 1; i < rotatedKey.Length; i++)
            {
                rotatedKey[i] = (byte)((decodedKey[i - 1] + shift) % 256);
            }
            return rotatedKey;
        }

        /// <summary>
        /// Reads the shift from byte 0 and subtracts it, lifting negatives back into 0..255.
        /// Continuing the example, 3-5 = -2 gives 254. An empty input throws on index 0.
        /// </summary>
        public byte[] RightShiftKey(byte[] rotatedKey)
        {
            byte shift = rotatedKey[0];
            byte[] decodedKey = new byte[rotatedKey.Length - 1];
            for (int i = 1; i < rotatedKey.Length; i++)
            {
                int backedOut = rotatedKey[i] - shift;
                backedOut %= 256;
                if (backedOut < 0)
                    backedOut += 256;
                decodedKey[i - 1] = (byte)backedOut;
            }
            return decodedKey;
        }

        /// <summary>
        /// Rotates the bytes so that byte i lands at ((i + shift) mod n) + 1, after the shift byte
        /// at index 0. With n = 3 and shift 4, [a, b, c] becomes [4, c, a, b].
        /// </summary>
        public byte[] FixLocalKey(byte[] decodedKey)
        {
            byte shift = TextFunctions.XorShift(1)[0];
            byte[] rotatedKey = new byte[decodedKey.Length + 1];
            rotatedKey[0] = shift;
            for (int i = 0; i < decodedKey.Length; i++)
            {
                int x = (i + shift) % decodedKey.Length;
                x++;
                rotatedKey[x] = decodedKey[i];
            }
            return rotatedKey;
        }

        /// <summary>
        /// Byte i goes back to (i - 1 - shift) mod n, raised into 0..n-1. For [4, c, a, b], c goes
        /// to 2, a to 0 and b to 1, which restores [a, b, c].
        /// </summary>
        public byte[] RightShiftFix(byte[] rotatedKey)
        {
            byte shift = rotatedKey[0];
            byte[] decodedKey = new byte[rotatedKey.Length - 1];
            for (int i = 1; i < rotatedKey.Length; i++)
            {
                int x = i - 1;
                x -= shift;
                x %= decodedKey.Length;
                if (x < 0)
                    x += decodedKey.Length;
                decodedKey[x] = rotatedKey[i];
            }
            return decodedKey;
        }

        /// <summary>
        /// Skips the first character, Base64-decodes the rest as UTF-8 and trims the surrounding
        /// whitespace.
        /// </summary>
        private string Deobfuscate(string ObfuscatedString)
        {
            byte[] data = Convert.FromBase64String(ObfuscatedString.Substring(1));
            return Encoding.UTF8.GetString(data).Trim();
        }

        /// <summary>
        /// Builds an activation key from a hex local key. It returns null under 20 bytes. Bytes
        /// 0..9 are the complements of the even-indexed bytes, e.g. 0x0F becomes 0xF0. Bytes 10..11
        /// hold the sum of the odd-indexed bytes, at most 2550, so the short cannot overflow. The
        /// result then goes through the same four transforms as a local key.
        /// </summary>
        private string ParseActivationKey(string fullKey)
        {
            var key = Enumerable.Range(0, fullKey.Length / 2).Select(x => Convert.ToByte(fullKey.Substring(x * 2, 2), 16)).ToArray();

            if (key.Length < 20)
                return null;

            byte[] newAkey = new byte[12];

            for (int i = 0; i < 10; i++)
            {
                newAkey[i] = (byte)~key[(i * 2)];
            }

            short checksum = 0;
            for (int i = 0; i < 10; i++)
            {
                checksum += key[i * 2 + 1];
            }

            Array.Copy(BitConverter.GetBytes(checksum), 0, newAkey, 10, 2);

            newAkey = LeftShiftKey(newAkey);
            newAkey = FixLocalKey(newAkey);
            newAkey = LeftShiftKey(newAkey);
            newAkey = FixLocalKey(newAkey);

            return BitConverter.ToString(newAkey).Replace("-", "");
        }

        /// <summary>
        /// Mirrors ParseActivationKey. It returns false for either key empty, non-hex text or a
        /// local key under 20 bytes.
        /// </summary>
        private bool CheckAK()
        {
            if (string.IsNullOrEmpty(ActivationKey))
            {
                return false;
            }

            if (string.IsNullOrEmpty(LocalKey))
            {
                return false;
            }

            byte[] key;
            byte[] activationKey;
            try
            {
                key = Enumerable.Range(0, LocalKey.Length / 2).Select(x => Convert.ToByte(LocalKey.Substring(x * 2, 2), 16)).ToArray();

                if (key.Length < 20)
                    return false;

                activationKey = Enumerable.Range(0, ActivationKey.Length / 2).Select(x => Convert.ToByte(ActivationKey.Substring(x * 2, 2), 16)).ToArray();
            }
            catch
            {
                return false;
            }

            activationKey = RightShiftFix(activationKey);
            activationKey = RightShiftKey(activationKey);
            activationKey = RightShiftFix(activationKey);
            activationKey = RightShiftKey(activationKey);

            // Four inverse steps each remove one byte, so a valid stored key is 16 bytes (32 hex
            // characters) and yields the 12 data bytes.
            bool result = (activationKey.Length == 12);
            if (!result)
            {
                return false;
            }

            for (int i = 0; i < 10; i++)
            {
                result = result && (activationKey[i] == (byte)~key[(i * 2)]);
            }

            short checksum = 0;
            for (int i = 0; i < 10; i++)
            {
                checksum += key[i * 2 + 1];
            }

            // Uses the same BitConverter byte order as ParseActivationKey, so keys built and
            // checked on one machine agree.
            byte[] checksumBytes = BitConverter.GetBytes(checksum);
            result = result && (checksumBytes[0] == activationKey[10]);
            result = result && (checksumBytes[1] == activationKey[11]);
            return result;
        }

        /// <summary>
        /// The silent check. Where this machine's hardware cannot be read at all, as under Mono, whose
        /// System.Management has no WMI, no key can be made for it, and it is not licensed.
        /// </summary>
        public bool CheckLicense()
        {
            // Only NotImplementedException becomes false; any other exception reaches the caller.
            try
            {
                return CheckMachineLicense();
            }
            catch (NotImplementedException)
            {
                return false;
            }
        }

        /// <summary>
        /// When the machine reading changes, a new local key is stored. The old activation key,
        /// built from the former local key, then fails CheckAK.
        /// </summary>
        private bool CheckMachineLicense()
        {
            HarvestKey();
            if (!LocalKeyValid())
            {
                GenerateLocalKey();
                StoreKey();
            }
            return CheckAK();
        }

        /// <summary>
        /// Posts the keys and current version. The reply's first 16 bytes are four Int32 version
        /// parts and the rest is text. Any failure, such as no network, a short reply or a negative
        /// version part, returns false.
        /// </summary>
        public bool CheckForUpdate(System.Version version)
        {
            try
            {
                HarvestKey();
                if (!LocalKeyValid())
                {
                    GenerateLocalKey();
                    StoreKey();
                }
                // The result is discarded; the keys are sent to the server either way.
                CheckAK();
                NameValueCollection nv = new NameValueCollection();
                nv.Add("com", "version");
                nv.Add("pi", ProductID.ToString());
                nv.Add("lk", LocalKey);
                nv.Add("ak", ActivationKey);
                nv.Add("ver", version.ToString());

                WebClient client = new WebClient();
                byte[] response = client.UploadValues(ActivationServer, nv);

                System.Version newVer = new System.Version(BitConverter.ToInt32(response, 0),
                                                           BitConverter.ToInt32(response, 4),
                                                           BitConverter.ToInt32(response, 8),
                                                           BitConverter.ToInt32(response, 12));

                // check license sync
                if (Encoding.UTF8.GetString(response, 16, (response.Length - 16)).StartsWith("Complete"))
                {
                    // A reply starting with "Complete" clears the stored activation key, so later
                    // checks fail until reactivation.
                    ActivationKey = "";
                    StoreKey();
                }

                return (newVer > version);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// ShowDialog returns a nullable bool. Only true opens the activation window; false or null
        /// keep the failed result.
        /// </summary>
        public bool DoLicenseCheck()
        {
            var result = CheckLicense();
            if (!result)
            {
                var window = new NyxLicensing.MainWindow();
                window.DataContext = this;
                var dialogResult = window.ShowDialog();
                bool dialogResultOK = true;
                if (dialogResult ==  dialogResultOK)
                {
                    var activateWindow = new NyxLicensing.ActivateWindow();
                    activateWindow.DataContext = this;
                    activateWindow.ShowDialog();
                    // Rechecks the in-memory fields, which RunActivation sets on success, without
                    // rereading the file.
                    result = CheckAK();
                }
            }
            return result;
        }

        /// <summary>
        /// Notifies the server only when the check fails. The reply is ignored and errors are
        /// swallowed. LocalKey holds what CheckLicense last harvested or generated.
        /// </summary>
        public void CheckLicenseInBackground()
        {
            if(CheckLicense())
            {
                return;
            }
            var nv = new NameValueCollection();
            nv.Add("com", "check");
            nv.Add("local", LocalKey);
            nv.Add("prod", ProductID.ToString());
            try
            {
                WebClient client = new WebClient();
                byte[] response = client.UploadValues(ActivationServer, nv);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Built on first use from the common application data folder, a fixed vendor folder and
        /// ProductName, then cached. Only the parent folder is created, not the file. Subclasses
        /// may override it.
        /// </summary>
        public virtual string ConfigFile
        {
            get
            {
                if (configFile == null)
                {
                    string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                    path += "\\Zaldelix Technological\\";
                    path += this.ProductName;
                    configFile = path;
                    // GetDirectoryName removes the product part, so the folder that will contain
                    // the file is the one created.
                    path = Path.GetDirectoryName(path);
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                return configFile;
            }
        }

        private string configFile;

        private string emailAddress;

        /// <summary>
        /// Bound to the activation dialog; changes go through the base SetProperty.
        /// </summary>
        public string EmailAddress
        {
            get 
            { 
                return emailAddress; 
            }
            set 
            { 
                base.SetProperty(() => EmailAddress, ref emailAddress, value); 
            }
        }

        private string password;

        public string Password
        {
            get 
            { 
                return password; 
            }
            set 
            { 
                base.SetProperty(() => Password, ref password, value); 
            }
        }

        private RelayCommand doSomething;

        /// <summary>
        /// Created once on first read, so bindings share one instance.
        /// </summary>
        public RelayCommand DoSomething
        {
            get
            {
                if (doSomething == null)
                {
                    doSomething = new RelayCommand(DoSomethingInternal);
                }
                return doSomething;
            }
        }

        /// <summary>
        /// Raised only after a server-issued key has been stored, before the success message is
        /// shown.
        /// </summary>
        public event System.EventHandler LicenseActivated;

        /// <summary>
        /// Only the parameter "runfunc" starts activation. A non-string parameter throws on the
        /// cast.
        /// </summary>
        private void DoSomethingInternal(object arg1)
        {
            if ((string)arg1 == "runfunc")
            {
                RunActivation();
            }
        }

        /// <summary>
        /// Starts true; the three-argument constructor overwrites it.
        /// </summary>
        private bool allowDemo = true;

        public bool AllowDemo
        {
            get { return allowDemo; }
            set { SetProperty(() => AllowDemo, ref allowDemo, value); }
        }

        /// <summary>
        /// Sends whatever LocalKey currently holds, so a license check should have run first to set
        /// it.
        /// </summary>
        private void RunActivation()
        {
            var nv = new NameValueCollection();
            nv.Add("com", "activate");
            nv.Add("email", EmailAddress);
            nv.Add("password", Password);
            nv.Add("product", ProductID.ToString());
            nv.Add("machine", System.Environment.MachineName);
            nv.Add("key", LocalKey);

            try
            {
                WebClient client = new WebClient();
                byte[] response = client.UploadValues(ActivationServer, nv);

                string strResp = Encoding.UTF8.GetString(response);

                if (strResp.StartsWith("Success"))
                {
                    // Takes the text after the first space, so "Success ABC" yields "ABC". With no
                    // space, IndexOf gives -1 and the whole reply is kept.
                    ActivationKey = strResp.Substring((strResp.IndexOf(' ') + 1));
                    StoreKey();
                    if (LicenseActivated != null)
                    {
                        LicenseActivated(this, EventArgs.Empty);
                    }
                    ShowMessage("Your license has been successfully activated.");
                }
                else
                {
                    // Any reply not starting with "Success" is shown verbatim and nothing is
                    // stored.
                    ShowMessage(strResp);
                }
            }
            catch (Exception e)
            {
                ShowMessage("There was a problem communicating with the server: " + e.Message);
            }


        }

        /// <summary>
        /// Shows the user a message of the activation, such as the server's answer.
        /// </summary>
        protected virtual void ShowMessage(string message)
        {
            MessageBox.Show(message);
        }
    }
}
