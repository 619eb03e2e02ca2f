// Stand-in for the RADIUS client library (System.Net.Radius): packet codes and attribute types of RFC 2865.
namespace System.Net.Radius
{
    /// <summary>
    /// The Code field of a RADIUS packet.
    /// </summary>
    public enum RadiusPacketType : byte
    {
        ACCESS_REQUEST = 1,
        ACCESS_ACCEPT = 2,
        ACCESS_REJECT = 3,
        PASSWORD_REJECT = 9,
        ACCESS_CHALLENGE = 11,
    }

    /// <summary>
    /// The Type field of a RADIUS attribute; NONE means "do not send".
    /// </summary>
    public enum RadiusAttributeType : byte
    {
        NONE = 0,
        USER_NAME = 1,
        USER_PASSWORD = 2,
        NAS_IP_ADDRESS = 4,
        FRAMED_IP_ADDRESS = 8,
        REPLY_MESSAGE = 18,
        STATE = 24,
        CALLED_STATION_ID = 30,
        CALLING_STATION_ID = 31,
        NAS_IDENTIFIER = 32,
    }
}
