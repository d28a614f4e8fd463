/*
 * Reads optional listener port limits from Setup.xml in the application's base directory. Both
 * limits stay 0 when the file or its nodes are missing or hold no positive integer. After loading,
 * a set minimum above the maximum pushes the maximum 10000 past the minimum.
 */
using System;
using System.IO;
using System.Xml;

namespace Telrino.Client.ClientAgent
{
    class Setup
    {
        public int MinPortNumber { get; private set; }
        public int MaxPortNumber { get; private set; }

        public Setup()
        {
            MinPortNumber = MaxPortNumber = 0;
        }

        public void Load()
        {
            // Plain string concatenation, which works because BaseDirectory normally ends with a
            // directory separator.
            var setupFile = AppDomain.CurrentDomain.BaseDirectory + GetFileName();
            if (File.Exists(setupFile))
            {
                var document = new XmlDocument();
                document.Load(setupFile);

                var minPortNumberNode = document.SelectSingleNode("/Setup/ConfigListner/MinPortNumber");
                var maxPortNumberNode = document.SelectSingleNode("/Setup/ConfigListner/MaxPortNumber");

                // get optional MinPortNumber value node
                int tempPortNumber;
                if (GetValue(minPortNumberNode, out tempPortNumber))
                {
                    MinPortNumber = tempPortNumber;
                }

                // get optional MaxPortNumber value node
                if (GetValue(maxPortNumberNode, out tempPortNumber))
                {
                    MaxPortNumber = tempPortNumber;
                }

                // Example: MinPortNumber 8000 and no max node leaves MaxPortNumber 0, so it
                // becomes 18000. Min 8000 with max 9000, or equal values, stays unchanged. Without
                // a minimum no adjustment happens.
                if (MinPortNumber > 0 && MinPortNumber > MaxPortNumber)
                {
                    MaxPortNumber = MinPortNumber + 10000;
                }
            }
        }

        private string GetFileName()
        {
            return "Setup.xml";
        }

        /// <summary>
        /// Returns true only for an existing node whose text parses as an integer above zero. A
        /// parsed 0 or negative value returns false, so the caller keeps its current value.
        /// </summary>
        private bool GetValue(XmlNode node, out int number)
        {
            if (node != null && int.TryParse(node.InnerText, out number))
            {
                return number > 0;
            }
            number = 0;
            return false;
        }
    }
}
