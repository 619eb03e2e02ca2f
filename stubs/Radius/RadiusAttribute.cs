// Stand-in for the RADIUS client library (System.Net.Radius): one attribute (Type, Length, Value) of a packet.
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace System.Net.Radius
{
    /// <summary>
    /// Keeps the attribute's raw value bytes (serialised as Data); Value shows them as text:
    /// an address as dotted quad, a text attribute as UTF-8, anything else (State, User-Password) as hex.
    /// </summary>
    public class RadiusAttribute
    {
        [XmlIgnore]
        public RadiusAttributeType Type { get; set; }
        /// <summary>The Type as a number, so that XmlSerializer also stores types this enum does not name.</summary>
        public byte TypeCode { get { return (byte)Type; } set { Type = (RadiusAttributeType)value; } }
        public byte[] Data { get; set; }

        public RadiusAttribute() { }

        public RadiusAttribute(RadiusAttributeType type, byte[] data)
        {
            if (data.Length > 253)
                throw new ArgumentException("RADIUS attribute " + type + " is longer than 253 bytes.");
            Type = type;
            Data = data;
        }

        /// <summary>
        /// Encodes a value given as text the way Value shows it.
        /// </summary>
        public RadiusAttribute(RadiusAttributeType type, string value) : this(type, Encode(type, value)) { }

        public static RadiusAttribute NewStateAttribute(string value)
        {
            return new RadiusAttribute(RadiusAttributeType.STATE, value);
        }

        [XmlIgnore]
        public string Value
        {
            get
            {
                if (IsAddress(Type))
                    return new IPAddress(Data).ToString();
                if (IsText(Type))
                    return Encoding.UTF8.GetString(Data);
                return string.Concat(Data.Select(b => b.ToString("x2")));
            }
        }

        private static bool IsAddress(RadiusAttributeType type)
        {
            return type == RadiusAttributeType.NAS_IP_ADDRESS || type == RadiusAttributeType.FRAMED_IP_ADDRESS;
        }

        private static bool IsText(RadiusAttributeType type)
        {
            return type == RadiusAttributeType.USER_NAME || type == RadiusAttributeType.REPLY_MESSAGE || type == RadiusAttributeType.CALLED_STATION_ID
                || type == RadiusAttributeType.CALLING_STATION_ID || type == RadiusAttributeType.NAS_IDENTIFIER;
        }

        private static byte[] Encode(RadiusAttributeType type, string value)
        {
            if (IsAddress(type))
            {
                IPAddress address = IPAddress.Parse(value.Trim());
                if (address.IsIPv4MappedToIPv6)
                    address = address.MapToIPv4();
                if (address.AddressFamily != Sockets.AddressFamily.InterNetwork)
                    throw new ArgumentException("RADIUS attribute " + type + " holds only an IPv4 address, not " + value + ".");
                return address.GetAddressBytes();
            }
            if (IsText(type))
                return Encoding.UTF8.GetBytes(value);
            if (value.Length % 2 != 0)
                throw new FormatException("RADIUS attribute " + type + " expects hex digits, not " + value + ".");
            byte[] data = new byte[value.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = Convert.ToByte(value.Substring(2 * i, 2), 16);
            return data;
        }
    }
}
