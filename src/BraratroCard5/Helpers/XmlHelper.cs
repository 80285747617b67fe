/*
 * Serializes objects to XML strings and reads them back with XmlSerializer, using fixed writer and
 * reader settings. Both directions return null for missing input instead of throwing.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Brarovo.Framework.Common;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Helpers
{
    /// <summary>
    /// Вспомогательный класс для работы с xml.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// OmitXmlDeclaration keeps the output free of an &lt;?xml ...?&gt; header. CheckCharacters
        /// makes the writer throw on characters that are not allowed in XML.
        /// </summary>
        private static readonly XmlWriterSettings WriterSettings = new XmlWriterSettings { CheckCharacters = true, OmitXmlDeclaration = true };
        private static readonly XmlReaderSettings ReaderSettings = new XmlReaderSettings { CheckCharacters = true };
        
        public static string ToXml<T>(this T data)
        {
            // A null input returns null rather than an empty document.
            if (data == null)
            {
                return null;
            }

            using (var sw = new StringWriter())
            using (var writer = XmlWriter.Create(sw, WriterSettings))
            {
                // The serializer is built for the static type T, not for data.GetType(), so the
                // resulting XML is shaped by T.
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(writer, data);

                var xml = sw.ToString();

                writer.Close();
                sw.Close();
                return xml;
            }
        }

        public static T FromXml<T>(this string xmlData) where T : class
        {
            // Both null and empty text return null rather than being parsed.
            if (xmlData.IsNullOrEmpty())
            {
                return null;
            }

            using (var sr = new StringReader(xmlData))
            using (var reader = XmlReader.Create(sr, ReaderSettings))
            {
                var serializer = new XmlSerializer(typeof(T));
                var result = serializer.Deserialize(reader);

                reader.Close();
                sr.Close();

                return (T)result;
            }
        }
    }
}
