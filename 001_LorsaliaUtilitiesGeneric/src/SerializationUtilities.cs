using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Binary and XML (de)serialization, and messages on a stream: each message is a 4-byte little-endian
    /// length followed by that many bytes (a binary-serialized object, or UTF-8 XML text).
    /// </summary>
    public static class SerializationUtilities
    {
        public static byte[] SerializeObjectToByteArray(object obj)
        {
            using (var ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        public static T DeserializeObjectFromByteArray<T>(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            {
                return (T)new BinaryFormatter().Deserialize(ms);
            }
        }

        public static XElement ToXElement(object obj)
        {
            // Written as text first: an XDocument's own writer cannot take byte[] (base64) members.
            var text = new StringWriter();
            new XmlSerializer(obj.GetType()).Serialize(text, obj);
            return XElement.Parse(text.ToString());
        }

        public static T FromXElement<T>(XElement element)
        {
            // Read from text for the same reason: an XElement's own reader cannot give base64 content.
            using (var reader = new StringReader(element.ToString()))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public static void SendObject(Stream stream, object obj)
        {
            SendMessage(stream, SerializeObjectToByteArray(obj));
        }

        /// <summary>
        /// The next object on the stream, or null when the other side has closed it.
        /// </summary>
        public static T ReadObject<T>(Stream stream) where T : class
        {
            var bytes = ReadMessage(stream);
            return bytes == null ? null : DeserializeObjectFromByteArray<T>(bytes);
        }

        public static void SendXml(Stream stream, XElement xml)
        {
            SendMessage(stream, Encoding.UTF8.GetBytes(xml.ToString(SaveOptions.DisableFormatting)));
        }

        /// <summary>
        /// The next XML element on the stream, or null when the other side has closed it.
        /// </summary>
        public static XElement ReadXml(Stream stream)
        {
            var bytes = ReadMessage(stream);
            return bytes == null ? null : XElement.Parse(Encoding.UTF8.GetString(bytes));
        }

        private static void SendMessage(Stream stream, byte[] payload)
        {
            stream.Write(BitConverter.GetBytes(payload.Length), 0, 4);
            stream.Write(payload, 0, payload.Length);
            stream.Flush();
        }

        private static byte[] ReadMessage(Stream stream)
        {
            var header = ReadExactly(stream, 4, true);
            return header == null ? null : ReadExactly(stream, BitConverter.ToInt32(header, 0), false);
        }

        private static byte[] ReadExactly(Stream stream, int count, bool eofAllowed)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    if (read == 0 && eofAllowed) return null;
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }
    }
}
