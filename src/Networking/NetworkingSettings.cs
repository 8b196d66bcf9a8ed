/*
 * Process-wide networking defaults set once by the static constructor: the server port, chosen
 * from NetworkPort, and the XML writer options and namespaces for serializing.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Networking
{
    public static class NetworkingSettings
    {
        public enum NetworkPort
        {
            Server = 730,
            Log = 731,
            Test = 1730,
            StressTest = 2730
        }

        public static NetworkPort ServerPort;

        public static XmlWriterSettings xmlSettings;
        public static XmlSerializerNamespaces xmlNamespaces;

        static NetworkingSettings()
        {
            ServerPort = NetworkPort.Server;
            xmlSettings = new XmlWriterSettings()
            {
                OmitXmlDeclaration = true,
                Indent = false,
                CheckCharacters = false,
                ConformanceLevel = ConformanceLevel.Document,
                NewLineHandling = NewLineHandling.None
            };
            xmlNamespaces = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace stops XmlSerializer from writing its
            // default xsi and xsd declarations.
            xmlNamespaces.Add(string.Empty, string.Empty);
        }
    }
}
