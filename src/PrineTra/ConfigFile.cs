using System.IO;
using System.Reflection;
using System.Xml;

namespace PrineTra
{
    /// <summary>
    /// A module config (.mcc): one XML root holding an outputs section and an inputs section, each
    /// with one settings element per item.
    /// </summary>
    public class ConfigFile
    {
        private XmlDocument _document;

        public string FileName { get; set; }
        /// <summary>
        /// FileName is then the name of a resource embedded in this program.
        /// </summary>
        public bool IsEmbeddedResource { get; set; }

        public ConfigFile(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// False when the file is missing or is not XML.
        /// </summary>
        public bool OpenFile()
        {
            try
            {
                using (var stream = IsEmbeddedResource ? Assembly.GetExecutingAssembly().GetManifestResourceStream(FileName) : File.OpenRead(FileName))
                {
                    if (stream == null) return false;
                    _document = new XmlDocument();
                    _document.Load(stream);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        public XmlReader getInputConfig()
        {
            return GetSection("inputs");
        }

        public XmlReader getOutputConfig()
        {
            return GetSection("outputs");
        }

        private XmlReader GetSection(string name)
        {
            return new XmlNodeReader(_document.DocumentElement.SelectSingleNode(name));
        }
    }
}
