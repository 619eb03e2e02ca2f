namespace Lorsalia.Utilities.Generic
{
  using System;
  using System.DirectoryServices.AccountManagement;
  using System.DirectoryServices;

  /// <summary>
  /// Represents a set of Active Directory user attribute that stores times Allowed and Denied logins.
  /// </summary>
  /// <remarks>It is indexed by day of week and hour, with three bytes per day and one bit per hour.</remarks>
  /// <example>For example, to permit a specific user to login at 3PM on Monday (or 15h):<code>
  /// UserPrincipal u = SomeMethodToObtainAUserPrincipal();
  /// PermittedLogonTimes p = new PermittedLogonTimes(u);
  /// p.Allow(DayOfWeek.Monday, 15);
  /// </code></example>
  public class PermittedLogonTimes
  {
    /// <summary>
    /// Length of the underlying storage array in bytes.
    /// </summary>
    public const int LENGTH = 21;
    /// <summary>
    /// The number of bytes used to store logon times for each day.
    /// </summary>
    protected const int BYTES_PER_DAY = 3;

    /// <summary>
    /// The underlying byte array.
    /// </summary>
    public byte[] Blob { get; private set; }

    /// <summary>
    /// Instantiates a new instance with the specified blob and exposes an API to query and set logon times.
    /// </summary>
    /// <param name="blob">21 byte array or null to permit all logins at all times. Callers would typically
    /// access their directory service via a protocol to obtain a byte array value for this attribute.</param>
    public PermittedLogonTimes(byte[] blob)
    {
      // The array is kept by reference. Allow and Deny write into the caller's array rather than a
      // copy.
      this.Blob = blob;

      // 21 bytes is 7 days × 3 bytes × 8 bits, or one bit for each of the 168 hours in a week. A
      // null blob is accepted.
      Debugging.AlwaysAssert(UtilityError.InvalidBlobLengthGot,
        this.Blob == null || this.Blob.Length == PermittedLogonTimes.LENGTH);
    }

    /// <summary>
    /// Instantiates a new instance with the specified UserPrinceipal and exposes an API to query and set logon times.
    /// </summary>
    /// <param name="user_principal">UserPrincipal whose PermittedLogonTimes property is to be queried or set.</param>
    public PermittedLogonTimes(UserPrincipal user_principal)
    {
      Debugging.AlwaysAssert(UtilityError.TheUserPrincipalArgumentCannotBeNull, user_principal != null);

      // A null attribute is kept as null, and IsPermitted reads it as every hour allowed.
      this.Blob = user_principal.PermittedLogonTimes;

      Debugging.AlwaysAssert(UtilityError.InvalidBlobLengthGot,
        this.Blob == null || this.Blob.Length == PermittedLogonTimes.LENGTH);
    }

    /// <summary>
    /// Returns true if the specified day_of_week ant hour are inside the range specified by this instance
    /// </summary>
    public bool IsPermitted(DayOfWeek day_of_week, uint hour)
    {
      if (this.Blob == null)
      {
        return true;
      }

      int shift;
      uint index = getIndex(day_of_week, hour, out shift);

      // A set bit means allowed. Example: Monday (1) at 15h reads byte 4, bit 7.
      return (byte)((this.Blob[index] >> shift) & 1) == 1;
    }

    /// <summary>
    /// Checks if the specified time is inside the range specified by this instance
    /// </summary>
    /// <param name="dt">DateTime object to compare to this instance, local time (non-UTC) will be converted to UTC.
    /// </param>
    /// <returns>True if dt represents a time that is inside the range of this object.</returns>
    public bool IsPermitted(DateTime dt)
    {
      // Bits are indexed in UTC. A DateTime of Unspecified kind is treated as local by
      // ToUniversalTime.
      dt = dt.ToUniversalTime();
      return this.IsPermitted(dt.DayOfWeek, (uint)dt.Hour);
    }

    /// <summary>
    /// Checks if the current system time is inside the range specified by this instance
    /// </summary>
    /// <returns>True if the current system time represents a time that is inside the range of this object.</returns>
    public bool IsPermitted()
    {
      // The local time is converted to UTC by the DateTime overload.
      return IsPermitted(TimeUtilities.NowLocal);
    }

    /// <summary>
    /// Allows the specified day_of_week and hour.
    /// </summary>
    public void Allow(DayOfWeek day_of_week, uint hour)
    {
      this.allow(day_of_week, hour, true);
    }

    /// <summary>
    /// Allows a login using the day of week and hour specified by dt (converted to UTC if non-UTC time is specified)
    /// </summary>
    public void Allow(DateTime dt)
    {
      dt = dt.ToUniversalTime();
      this.allow(dt.DayOfWeek, (uint)dt.Hour, true);
    }

    /// <summary>
    /// Denys the specified day_of_week and hour.
    /// </summary>
    public void Deny(DayOfWeek day_of_week, uint hour)
    {
      this.allow(day_of_week, hour, false);
    }

    /// <summary>
    /// Denys a login using the day of week and hour specified by dt (converted to UTC if non-UTC time is specified)
    /// </summary>
    public void Deny(DateTime dt)
    {
      dt = dt.ToUniversalTime();
      this.allow(dt.DayOfWeek, (uint)dt.Hour, false);
    }

    /// <summary>
    /// Low-level method to encode an allow.
    /// </summary>
    private void allow(DayOfWeek day_of_week, uint hour, bool on)
    {
      int shift;
      uint index;

      if (this.Blob == null)
      {
        // The first edit on a null blob creates a full week of allowed hours. This way a single
        // Deny removes only that hour, matching the "null allows all" meaning.
        this.Blob = new byte[LENGTH];

        for (int k = 0; k < LENGTH; k++)
        {
          this.Blob[k] = 0xff;
        }
      }

      index = this.getIndex(day_of_week, hour, out shift);

      if (on)
      {
        this.Blob[index] |= (byte)(1 << shift);
      }
      else
      {
        // The byte cast is needed because ~ on an int produces an int.
        this.Blob[index] &= (byte)~(1 << shift);
      }
    }

    /// <summary>
    /// Helper to get access the index.
    /// </summary>
    private uint getIndex(DayOfWeek day_of_week, uint hour, out int shift)
    {
      // Hour must be 0 to 23. Sunday is 0 in DayOfWeek, so Sunday uses bytes 0 to 2 and Saturday
      // uses bytes 18 to 20.
      Debugging.AlwaysAssert(UtilityError.InvalidHour, hour < 24);

      shift = (int)hour % 8;
      UInt64 index = (uint)day_of_week * BYTES_PER_DAY;

      UInt64 hourByte;
      if (hour >= 8)
      {
        if (hour >= 16)
        {
          hourByte = 2;
        }
        else
        {
          hourByte = 1;
        }
      }
      else
      {
        hourByte = 0;
      }

      // Each day takes 3 bytes, and bytes 0, 1 and 2 of a day hold hours 0–7, 8–15 and 16–23.
      // Example: Wednesday (3) at 17h gives index 9 + 2 = 11 and shift 1.
      return (uint)(index + hourByte);
    }
  }
}
