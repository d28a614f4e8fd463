using System.Collections.Generic;
using System.IO;

namespace Telrino.Client.Base
{
    /// <summary>
    /// Serves a module's tabs on the agent's settings page and answers the requests under them.
    /// </summary>
    public interface IWebConfigHandler
    {
        List<ClientConfigInfo> GetClientConfigInfo();

        string ProcessWebRequest(string directory, string resource, string method, Stream data);
    }
}
