/*
 * Reports this program's version over a persistent net task. The server side answers any request
 * with one tab-separated ASCII reply holding a fixed tag, its own version and the request text
 * echoed back. The client side sends a greeting, then parses the version out of that reply.
 * GetRouterVersion gives null on any failure instead of throwing.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Evlatia;
using Nyx.Network;
using Nyx.Server;
using MineDex;

namespace MoneylenderEntities3
{
    public class ClientUpdateProtocol : PersistentNetTask
    {
        private const string MLROUTER_PORTFOLIO = "ML3Portfolio";
        public ClientUpdateProtocol(MultitaskRoles roles) : base(roles)
        {
        }
        public override short TaskType => 254;
        public override byte[] ServerHandleData(byte[] networkData)
        {
            var version = System.Text.Encoding.ASCII.GetString(networkData);
            return System.Text.Encoding.ASCII.GetBytes((string.Join("\t", new[] {
                MLROUTER_PORTFOLIO, MoneylenderEntities3.Common.Version.ToString(),
                version })));
        }
        public Version GetRouterVersion()
        {
            try
            {
                var response = SendWaitForReply(System.Text.Encoding.ASCII.GetBytes("Hello?"), 5000);
                var strdata = System.Text.Encoding.ASCII.GetString(response).Split('\t');
                // Fewer than two fields, or a different tag in field 0, means the peer is not this
                // router, so the result is null.
                if (strdata.Length < 2)
                    return null;
                if (strdata[0] == MLROUTER_PORTFOLIO)
                    return Version.Parse(strdata[1]);
                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
