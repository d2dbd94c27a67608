/*
 * Reads the values saved earlier for one Key from the history XML file named by
 * RuntimeParameters.HistoryFile. Key must be set before History is read, and each read loads the
 * file again.
 */
using System.Collections.Generic;
using System.Xml;

namespace FenraLia.Utils
{
    using System.IO;
    using RuntimeInfo;

    public class DataHistory
    {
        private string _key;

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public IList<string> History
        {
            get
            {
                return GatherHistory(RuntimeParameters.HistoryFile);
            }
            
        }

        public IList<string> GatherHistory(string fileName)
        {
            IList<string> result = new List<string>();

            // A missing or unnamed file gives an empty list.
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                XmlDocument historyDoc = new XmlDocument();
                // A null XmlResolver stops external resources in the file from being resolved
                // while loading.
                historyDoc.XmlResolver = null;
                historyDoc.Load(fileName);
                
                // Selects the text of each child element of any Data element with a parent element
                // and a matching Key attribute; <Root><Data
                // Key="Server"><Item>srv1</Item></Data></Root> with Key "Server" gives ["srv1"].
                XmlNodeList nodeList = historyDoc.SelectNodes("//*/Data[@Key='" + Key + "']/*/child::text()");
                
                if (nodeList != null)
                {
                    foreach(XmlNode node in nodeList)
                    {
                        result.Add(node.Value);
                    }    
                }

                historyDoc.Save(fileName);
            }

            return result;
        }
    }
}
