/*
 * Runs the server side of a tax authorization exchange over tunnel messages sent with
 * SendToClient. VerifyClientCertificate challenges the client to sign random bytes, then checks
 * the certificate and the signature it returns. RequestAuthAndPayment packs company, contact and
 * FIRE file data into one message and turns the reply into a success flag and a message text. Each
 * message starts with a code from AuthorizeTaxesTunnelCodes.
 */
using System;
using System.Linq;
using Evlatia.Cloud.Transfer;
using Evlatia.Network;
using System.Security.Cryptography.X509Certificates;

namespace Evlatia.Cloud.Transfers
{
    public class MyIRSAuthorizeTaxes : StandardServerTransfer
    {
        public const string _defaultCertificateAuthorityName = "authority.example";

        public override Int16 TaskType => (Int16)EvlatiaTaskRoles.IRSAuthorizeTaxes;

        public MyIRSAuthorizeTaxes() : base(MultitaskRoles.AccessControlServer) { }

        #region General

        /// <summary>
        /// Returns true only if the returned certificate verifies, its subject is exactly the CN of
        /// the constant name, and its RSA key accepts a SHA-256 PKCS#1 signature over the 16
        /// challenge bytes that were sent.
        /// </summary>
        public bool VerifyClientCertificate()
        {
            byte[] challengeBytes = TextFunctions.GenerateRandomBytes(16);
            var tunnel = new TunnelMessageData();
            tunnel.SetTunnelCode((byte)AuthorizeTaxesTunnelCodes.CertificateChallenge);
            tunnel.AppendByteArray(challengeBytes);
            byte[] responseData = SendToClient(tunnel.GetTunnelData());
            int index = 0;
            // The reply holds two byte arrays, the certificate and then the signature, read in
            // that order with the shared index.
            byte[] publicKeyCert = TunnelMessageData.UnpackByteArray(responseData, ref index);
            byte[] signatureBytes = TunnelMessageData.UnpackByteArray(responseData, ref index);
            X509Certificate2 x = new X509Certificate2(publicKeyCert);
            if (!x.Verify()) return false;
            if (x.SubjectName.Name != "CN=" + _defaultCertificateAuthorityName) return false;
            using (var key = x.GetRSAPublicKey())
            {
                return key.VerifyData(challengeBytes, signatureBytes, System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
            }

        }

        #endregion
        #region Tax Database


        public bool RequestAuthAndPayment(string companyTin, string name, string address, string cityStateZip, string mainPhone, string primaryContactName, 
                                                                    string primaryContactPhone, string primaryContactEmail, byte [] FireData, out string Msg)
        {
            TunnelMessageData data = new TunnelMessageData();
            data.SetTunnelCode((byte)AuthorizeTaxesTunnelCodes.AuthorizeAndPayData);
            // The order of these appends is the message layout the client reads, so it must stay
            // the same.
            data.AppendString(companyTin);
            data.AppendString(name);
            data.AppendString(address);
            data.AppendString(cityStateZip);
            data.AppendString(mainPhone);
            data.AppendString(primaryContactName);
            data.AppendString(primaryContactPhone);
            data.AppendString(primaryContactEmail);
            data.AppendByteArray(FireData);

            byte[] serverResponse = SendToClient(data.GetTunnelData(), 30000);
            if(serverResponse == null || serverResponse.Length < 1 || serverResponse.SequenceEqual(TextFunctions.s_timeOutBytes))
            {
                Msg = "Request timeout while waiting for server.";
                return false;
            }
            // A first byte of 1 means success; any other value is followed by an error string that
            // starts at index 1.
            if(serverResponse[0] == 1)
            {
                Msg = "Payment successful.  Tax information uploaded successfully.";
                return true;
            }
            int index = 1;
            Msg = TunnelMessageData.UnpackString(serverResponse, ref index);
            return false;
        }

    

        #endregion Tax Database



        /// <summary>
        /// These values are cast to byte when set as the tunnel code.
        /// </summary>
        public enum AuthorizeTaxesTunnelCodes
        {
            CertificateChallenge = 1, AuthorizeAndPayData = 2
        }
    }
}
