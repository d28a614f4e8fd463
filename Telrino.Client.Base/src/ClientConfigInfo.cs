using System.Collections.Generic;

namespace Telrino.Client.Base
{
    /// <summary>
    /// One settings tab: its request name, its title, its body and the scripts it links.
    /// </summary>
    public class ClientConfigInfo
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public List<string> Links { get; set; }
    }
}
