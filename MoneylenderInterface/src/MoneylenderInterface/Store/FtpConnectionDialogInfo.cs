/*
 * Holds the FTP connection details taken from a dialog: host name, port number, user name and a
 * password hash kept as bytes. Each is a plain get/set property with no checks and no defaults
 * other than null or zero.
 */
using MineDex;

namespace MoneylenderInterface.Store
{
    internal class FtpConnectionDialogInfo
    {
        private string _HostName;
        private int _PortNumber;
        private string _Username;
        private byte[] _PasswordHash;

        public string HostName { get { return _HostName; } set { _HostName = value; } }
        public int PortNumber { get { return _PortNumber; } set { _PortNumber = value; } }
        public string Username { get { return _Username; } set { _Username = value; } }
        public byte[] PasswordHash { get { return _PasswordHash; } set { _PasswordHash = value; } }
    }
}
