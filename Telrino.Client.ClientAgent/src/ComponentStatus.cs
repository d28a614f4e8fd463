/*
 * Holds an error message and a list of enabled tab names.
 */
using System.Collections.Generic;

namespace Telrino.Client.ClientAgent
{
    class ComponentStatus
    {
        public string errorMessage { get; set; }

        public List<string> enabledTabs { get; set; }
    }
}
