// Stand-in for the RADIUS client library (System.Net.Radius): a packet and its wire form (RFC 2865 section 3).
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace System.Net.Radius
{
    /// <summary>
    /// Code, Identifier, Authenticator and attributes; public read/write members only, so that
    /// XmlSerializer can store and reload it.
    /// </summary>
    public class RadiusPacket
    {
        [XmlIgnore]
        public RadiusPacketType Type { get; set; }
        /// <summary>The Code as a number, so that XmlSerializer also stores codes this enum does not name.</summary>
        public byte Code { get { return (byte)Type; } set { Type = (RadiusPacketType)value; } }
        public byte Identifier { get; set; }
        public byte[] Authenticator { get; set; }
        public List<RadiusAttribute> Attributes { get; set; } = new List<RadiusAttribute>();

        public RadiusPacket() { }

        public RadiusPacket(RadiusPacketType type, byte identifier, byte[] authenticator)
        {
            Type = type;
            Identifier = identifier;
            Authenticator = authenticator;
        }

        /// <summary>
        /// Drops the User-Password attribute, e.g. before the packet is stored.
        /// </summary>
        public void RemovePassword()
        {
            Attributes.RemoveAll(a => a.Type == RadiusAttributeType.USER_PASSWORD);
        }

        internal byte[] ToBytes()
        {
            MemoryStream stream = new MemoryStream();
            stream.WriteByte((byte)Type);
            stream.WriteByte(Identifier);
            stream.Write(new byte[2], 0, 2);
            stream.Write(Authenticator, 0, 16);
            foreach (RadiusAttribute attribute in Attributes)
            {
                stream.WriteByte((byte)attribute.Type);
                stream.WriteByte((byte)(attribute.Data.Length + 2));
                stream.Write(attribute.Data, 0, attribute.Data.Length);
            }
            byte[] bytes = stream.ToArray();
            if (bytes.Length > 4096)
                throw new InvalidOperationException("RADIUS packet longer than 4096 bytes.");
            bytes[2] = (byte)(bytes.Length >> 8);
            bytes[3] = (byte)bytes.Length;
            return bytes;
        }

        /// <summary>
        /// Reads a packet; returns null when it is malformed (short, bad Length, bad attribute length).
        /// </summary>
        internal static RadiusPacket Parse(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 20)
                return null;
            int length = (bytes[2] << 8) | bytes[3];
            if (length < 20 || length > bytes.Length)
                return null;

            byte[] authenticator = new byte[16];
            Array.Copy(bytes, 4, authenticator, 0, 16);
            RadiusPacket packet = new RadiusPacket((RadiusPacketType)bytes[0], bytes[1], authenticator);
            for (int i = 20; i < length; )
            {
                if (i + 2 > length || bytes[i + 1] < 2 || i + bytes[i + 1] > length)
                    return null;
                byte[] data = new byte[bytes[i + 1] - 2];
                Array.Copy(bytes, i + 2, data, 0, data.Length);
                packet.Attributes.Add(new RadiusAttribute((RadiusAttributeType)bytes[i], data));
                i += bytes[i + 1];
            }
            return packet;
        }
    }
}
