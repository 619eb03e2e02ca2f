/*
 * Converts between IANA and Windows time zone ids, formats and parses UTC timestamps, and offers
 * DateTime and TimeSpan helpers for rounding, comparing and splitting time into calendar ranges. A
 * Windows-to-IANA table, keyed by Windows id with space-separated IANA ids as values, is inverted
 * once during type initialization into an IANA-to-Windows map. IanaTimeZoneToTimeZoneInfo reads
 * that map, and GetTimeZoneForUse adds a direct system lookup and fallbacks on top of it. The
 * other helpers are independent extension methods that share no state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Calendar unit that TimeRanges uses to align and size each range it yields.
    /// </summary>
    public enum TimeRange
    {
        Day,
        Week,
        Month,
        Year,
    }

    /// <summary>
    /// Both dictionaries are built during type initialization, so a duplicate IANA id in the table
    /// makes res.Add throw, and that surfaces as a TypeInitializationException on first use of any
    /// member of this class.
    /// </summary>
    public static class TimeUtilities
    {
        //  these maps want to use Microsoft Zone Ids as the key.
        private static Dictionary<string, string> s_WindowsToIana =
            new Dictionary<string, string>
        {
            //Windows Zone Id              //IANA Zone Ids
            {"Dateline Standard Time",      "Etc/GMT+12"},
            {"UTC-11",                      "Etc/GMT+11 Pacific/Pago_Pago Pacific/Niue Pacific/Midway" },
            {"Hawaiian Standard Time",      "Pacific/Honolulu Pacific/Rarotonga Pacific/Tahiti Pacific/Johnston Etc/GMT+10"},
            {"Alaskan Standard Time",       "America/Anchorage America/Juneau America/Metlakatla America/Nome America/Sitka America/Yakutat" },
            {"Pacific Standard Time",       "America/Los_Angeles America/Vancouver America/Dawson America/Whitehorse America/Tijuana America/Santa_Isabel PST8PDT" },
            {"US Mountain Standard Time",   "America/Phoenix America/Dawson_Creek America/Creston America/Fort_Nelson America/Hermosillo Etc/GMT+7"},
            {"Mountain Standard Time (Mexico)",  "America/Chihuahua America/Mazatlan"},
            {"Mountain Standard Time",      "America/Denver America/Edmonton America/Cambridge_Bay America/Inuvik America/Yellowknife America/Ojinaga America/Boise MST7MDT"},
            {"Central America Standard Time",  "America/Guatemala America/Belize America/Costa_Rica Pacific/Galapagos America/Tegucigalpa America/Managua America/El_Salvador Etc/GMT+6"},
            {"Central Standard Time",       "America/Chicago America/Winnipeg America/Rainy_River America/Rankin_Inlet America/Resolute America/Matamoros America/Indiana/Knox America/Indiana/Tell_City America/Menominee America/North_Dakota/Beulah America/North_Dakota/Center America/North_Dakota/New_Salem CST6CDT" },
            {"Central Standard Time (Mexico)",  "America/Mexico_City America/Bahia_Banderas America/Merida America/Monterrey" },
            {"Canada Central Standard Time",    "America/Regina America/Swift_Current"},
            {"SA Pacific Standard Time",        "America/Bogota America/Rio_Branco America/Eirunepe America/Coral_Harbour Pacific/Easter America/Guayaquil America/Port-au-Prince America/Jamaica America/Cayman America/Panama America/Lima Etc/GMT+5"},
            {"Eastern Standard Time (Mexico)",  "America/Cancun" },
            {"Eastern Standard Time",       "America/New_York America/Nassau America/Toronto America/Iqaluit America/Montreal America/Nipigon America/Pangnirtung America/Thunder_Bay America/Havana America/Detroit America/Indiana/Petersburg America/Indiana/Vincennes America/Indiana/Winamac America/Kentucky/Monticello America/Louisville EST5EDT" },
            {"US Eastern Standard Time",        "America/Indianapolis America/Indiana/Marengo America/Indiana/Vevay" },
            {"Venezuela Standard Time",         "America/Caracas"},
            {"Paraguay Standard Time",          "America/Asuncion"},
            {"Atlantic Standard Time",          "America/Halifax Atlantic/Bermuda America/Glace_Bay America/Goose_Bay America/Moncton America/Thule" },
            {"Central Brazilian Standard Time", "America/Cuiaba America/Campo_Grande" },
            {"SA Western Standard Time",        "America/La_Paz America/Antigua America/Anguilla America/Aruba America/Barbados America/St_Barthelemy America/Kralendijk America/Manaus America/Boa_Vista America/Porto_Velho America/Blanc-Sablon America/Curacao America/Dominica America/Santo_Domingo America/Grenada America/Guadeloupe America/Guyana America/St_Kitts America/St_Lucia America/Marigot America/Martinique America/Montserrat America/Puerto_Rico America/Lower_Princes America/Grand_Turk America/Port_of_Spain America/St_Vincent America/Tortola America/St_Thomas Etc/GMT+4"},
            {"Newfoundland Standard Time",  "America/St_Johns" },
            {"E. South America Standard Time",  "America/Sao_Paulo"},
            {"SA Eastern Standard Time",    "America/Cayenne Antarctica/Rothera America/Fortaleza America/Araguaina America/Belem America/Maceio America/Recife America/Santarem Atlantic/Stanley America/Paramaribo Etc/GMT+3" },
            {"Argentina Standard Time",     "America/Buenos_Aires America/Argentina/La_Rioja America/Argentina/Rio_Gallegos America/Argentina/Salta America/Argentina/San_Juan America/Argentina/San_Luis America/Argentina/Tucuman America/Argentina/Ushuaia America/Catamarca America/Cordoba America/Jujuy America/Mendoza" },
            {"Greenland Standard Time",     "America/Godthab" },
            {"Montevideo Standard Time",    "America/Montevideo" },
            {"Bahia Standard Time",         "America/Bahia" },
            {"Pacific SA Standard Time",    "America/Santiago Antarctica/Palmer" },
            {"UTC-02",                      "Etc/GMT+2 America/Noronha Atlantic/South_Georgia" },
            {"Azores Standard Time",        "Atlantic/Azores America/Scoresbysund" },
            {"Cape Verde Standard Time",    "Atlantic/Cape_Verde Etc/GMT+1" },
            {"Morocco Standard Time",   "Africa/Casablanca Africa/El_Aaiun" },
            {"UTC",                     "Etc/GMT America/Danmarkshavn" },
            {"GMT Standard Time",       "Europe/London Atlantic/Canary Atlantic/Faeroe Europe/Guernsey Europe/Dublin Europe/Isle_of_Man Europe/Jersey Europe/Lisbon Atlantic/Madeira" },
            {"Greenwich Standard Time", "Atlantic/Reykjavik Africa/Ouagadougou Africa/Abidjan Africa/Accra Africa/Banjul Africa/Conakry Africa/Bissau Africa/Monrovia Africa/Bamako Africa/Nouakchott Atlantic/St_Helena Africa/Freetown Africa/Dakar Africa/Sao_Tome Africa/Lome" },
            {"W. Europe Standard Time", "Europe/Berlin Europe/Andorra Europe/Vienna Europe/Zurich Europe/Busingen Europe/Gibraltar Europe/Rome Europe/Vaduz Europe/Luxembourg Europe/Monaco Europe/Malta Europe/Amsterdam Europe/Oslo Europe/Stockholm Arctic/Longyearbyen Europe/San_Marino Europe/Vatican" },
            {"Central Europe Standard Time", "Europe/Budapest Europe/Tirane Europe/Prague Europe/Podgorica Europe/Belgrade Europe/Ljubljana Europe/Bratislava" },
            {"Romance Standard Time",   "Europe/Paris Europe/Brussels Europe/Copenhagen Europe/Madrid Africa/Ceuta" },
            {"Central European Standard Time", "Europe/Warsaw Europe/Sarajevo Europe/Zagreb Europe/Skopje" },
            {"W. Central Africa Standard Time", "Africa/Lagos Africa/Luanda Africa/Porto-Novo Africa/Kinshasa Africa/Bangui Africa/Brazzaville Africa/Douala Africa/Algiers Africa/Libreville Africa/Malabo Africa/Niamey Africa/Ndjamena Africa/Tunis Etc/GMT-1" },
            {"Namibia Standard Time",   "Africa/Windhoek" },
            {"Jordan Standard Time",    "Asia/Amman" },
            {"GTB Standard Time",   "Europe/Bucharest Asia/Nicosia Europe/Athens" },
            {"Middle East Standard Time",   "Asia/Beirut" },
            {"Egypt Standard Time", "Africa/Cairo" },
            {"Syria Standard Time", "Asia/Damascus"},
            {"E. Europe Standard Time", "Europe/Chisinau"},
            {"South Africa Standard Time",  "Africa/Johannesburg Africa/Bujumbura Africa/Gaborone Africa/Lubumbashi Africa/Maseru Africa/Blantyre Africa/Maputo Africa/Kigali Africa/Mbabane Africa/Lusaka Africa/Harare Etc/GMT-2"},
            {"FLE Standard Time",       "Europe/Kiev Europe/Mariehamn Europe/Sofia Europe/Tallinn Europe/Helsinki Europe/Vilnius Europe/Riga Europe/Uzhgorod Europe/Zaporozhye" },
            {"Turkey Standard Time",        "Europe/Istanbul" },
            {"Israel Standard Time",        "Asia/Jerusalem"},
            {"Kaliningrad Standard Time",   "Europe/Kaliningrad"},
            {"Libya Standard Time",         "Africa/Tripoli"},
            {"Arabic Standard Time",        "Asia/Baghdad"},
            {"Arab Standard Time",          "Asia/Riyadh Asia/Bahrain Asia/Kuwait Asia/Qatar Asia/Aden" },
            {"Belarus Standard Time",       "Europe/Minsk" },
            {"Russian Standard Time",       "Europe/Moscow Europe/Kirov Europe/Simferopol Europe/Volgograd" },
            {"E. Africa Standard Time",     "Africa/Nairobi Antarctica/Syowa Africa/Djibouti Africa/Asmera Africa/Addis_Ababa Indian/Comoro Indian/Antananarivo Africa/Khartoum Africa/Mogadishu Africa/Juba Africa/Dar_es_Salaam Africa/Kampala Indian/Mayotte Etc/GMT-3" },
            {"Astrakhan Standard Time",     "Europe/Astrakhan Europe/Ulyanovsk"},
            {"Iran Standard Time",          "Asia/Tehran" },
            {"Arabian Standard Time",       "Asia/Dubai Asia/Muscat Etc/GMT-4" },
            {"Azerbaijan Standard Time",    "Asia/Baku" },
            {"Russia Time Zone 3",          "Europe/Samara" },
            {"Mauritius Standard Time",     "Indian/Mauritius Indian/Reunion Indian/Mahe" },
            {"Georgian Standard Time",      "Asia/Tbilisi" },
            {"Caucasus Standard Time",      "Asia/Yerevan" },
            {"Afghanistan Standard Time",   "Asia/Kabul" },
            {"West Asia Standard Time",     "Asia/Tashkent Antarctica/Mawson Asia/Oral Asia/Aqtau Asia/Aqtobe Indian/Maldives Indian/Kerguelen Asia/Dushanbe Asia/Ashgabat Asia/Samarkand Etc/GMT-5" },
            {"Ekaterinburg Standard Time",  "Asia/Yekaterinburg" },
            {"Pakistan Standard Time",      "Asia/Karachi" },
            {"India Standard Time",         "Asia/Calcutta" },
            {"Sri Lanka Standard Time",     "Asia/Colombo" },
            {"Nepal Standard Time",         "Asia/Katmandu" },
            {"Central Asia Standard Time",  "Asia/Almaty Antarctica/Vostok Asia/Urumqi Indian/Chagos Asia/Bishkek Asia/Qyzylorda Etc/GMT-6" },
            {"Bangladesh Standard Time",    "Asia/Dhaka Asia/Thimphu" },
            {"N. Central Asia Standard Time","Asia/Novosibirsk Asia/Omsk"},
            {"Altai Standard Time",         "Asia/Barnaul Asia/Tomsk"},
            {"Myanmar Standard Time",       "Asia/Rangoon Indian/Cocos" },
            {"SE Asia Standard Time",       "Asia/Bangkok Antarctica/Davis Indian/Christmas Asia/Jakarta Asia/Pontianak Asia/Phnom_Penh Asia/Vientiane Asia/Saigon Etc/GMT-7" },
            {"North Asia Standard Time",    "Asia/Krasnoyarsk Asia/Novokuznetsk" },
            {"China Standard Time",         "Asia/Shanghai Asia/Hong_Kong Asia/Macau" },
            {"North Asia East Standard Time", "Asia/Irkutsk"},
            {"Singapore Standard Time",     "Asia/Singapore Asia/Brunei Asia/Makassar Asia/Kuala_Lumpur Asia/Kuching Asia/Manila Etc/GMT-8" },
            {"W. Australia Standard Time",  "Australia/Perth Antarctica/Casey" }, 
            {"Taipei Standard Time",        "Asia/Taipei"},
            {"Ulaanbaatar Standard Time",   "Asia/Ulaanbaatar Asia/Choibalsan"},
            {"Transbaikal Standard Time",   "Asia/Chita"},
            {"North Korea Standard Time",   "Asia/Pyongyang"},
            {"Tokyo Standard Time",         "Asia/Tokyo Asia/Jayapura Pacific/Palau Asia/Dili Etc/GMT-9" },
            {"Korea Standard Time",         "Asia/Seoul" },
            {"Yakutsk Standard Time",       "Asia/Yakutsk Asia/Khandyga" },
            {"Cen. Australia Standard Time","Australia/Adelaide Australia/Broken_Hill" }, 
            {"AUS Central Standard Time",   "Australia/Darwin"},
            {"E. Australia Standard Time",  "Australia/Brisbane Australia/Lindeman" }, 
            {"AUS Eastern Standard Time",   "Australia/Sydney Australia/Melbourne" }, 
            {"West Pacific Standard Time",  "Pacific/Port_Moresby Antarctica/DumontDUrville Pacific/Truk Pacific/Guam Pacific/Saipan Etc/GMT-10" },
            {"Tasmania Standard Time",      "Australia/Hobart Australia/Currie" },
            {"Magadan Standard Time",       "Asia/Magadan"},
            {"Vladivostok Standard Time",   "Asia/Vladivostok Asia/Ust-Nera"},
            {"Sakhalin Standard Time",      "Asia/Sakhalin"},
            {"Russia Time Zone 10",         "Asia/Srednekolymsk"},
            {"Central Pacific Standard Time", "Pacific/Guadalcanal Antarctica/Macquarie Pacific/Ponape Pacific/Kosrae Pacific/Noumea Pacific/Norfolk Pacific/Bougainville Pacific/Efate Etc/GMT-11" }, 
            {"Russia Time Zone 11",         "Asia/Kamchatka Asia/Anadyr"},
            {"New Zealand Standard Time",   "Pacific/Auckland Antarctica/McMurdo" }, 
            {"UTC+12",                      "Etc/GMT-12 Pacific/Tarawa Pacific/Majuro Pacific/Kwajalein Pacific/Nauru Pacific/Funafuti Pacific/Wake Pacific/Wallis" },
            {"Fiji Standard Time",          "Pacific/Fiji"},
            {"Tonga Standard Time",         "Pacific/Tongatapu Pacific/Enderbury Pacific/Fakaofo Etc/GMT-13" }, 
            {"Samoa Standard Time",         "Pacific/Apia"},
            {"Line Islands Standard Time",  "Pacific/Kiritimati Etc/GMT-14" },
        };

        /// <summary>
        /// Inverts s_WindowsToIana: each space-separated IANA id in a value becomes a key pointing
        /// back to its Windows id, so 'Asia/Tokyo' and 'Pacific/Palau' both map to 'Tokyo Standard
        /// Time'.
        /// </summary>
        private static Dictionary<string, string> InitIanaToWindows()
        {
            var res = new Dictionary<string, string>();
            foreach (var kvp in s_WindowsToIana)
            {
                foreach (var item in kvp.Value.Split(' '))
                {
                    // Splitting on a single space yields an empty token for doubled, leading or
                    // trailing spaces, so this check rejects table values formatted that way.
                    DebuggingNoTranslate.AlwaysAssert(!item.IsNullOrWhiteSpace() && item == item.Trim(), "Cannot parse {0}", kvp.Value);
                    // Add is used instead of the indexer, so an IANA id listed under two Windows
                    // ids throws instead of one silently overwriting the other; each IANA id must
                    // appear only once in the whole table.
                    res.Add(item, kvp.Key);
                }
            }

            return res;
        }

        /// <summary>
        /// Must stay declared after s_WindowsToIana: static field initializers run in textual
        /// order, and InitIanaToWindows reads the Windows table, which would still be null if this
        /// field came first.
        /// </summary>
        private static Dictionary<string, string> s_IanaToWindows =
            InitIanaToWindows();

        /// <summary>
        /// Reads the machine's local clock rather than an ITimeProvider, so scaled or rebased
        /// virtual time affects neither this property nor TmStamp.
        /// </summary>
        public static DateTime NowLocal
        {
            get { return DateTime.Now; }
        }

        public static string TmStamp
        {
            // Day, month name abbreviated for the current culture, four-digit year and 24-hour
            // time with no leading zero on the hour, followed by one space so the result can be
            // put directly in front of a message.
            get { return NowLocal.ToString("dd-MMM-yyyy H:mm:ss") + " "; }
        }

        /// <summary>
        /// Resolves an IANA id only through the table. The id must match a key exactly, because the
        /// dictionary uses the default case-sensitive comparer, and the mapped Windows id must
        /// exist on this machine. Either failure returns null instead of throwing, but a null iana
        /// makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static TimeZoneInfo IanaTimeZoneToTimeZoneInfo(string iana)
        {
            string windows;
            TimeZoneInfo tz = null;
            if (s_IanaToWindows.TryGetValue(iana, out windows))
            {
                try
                {
                    // Missing or corrupt system zone data is handled like an unknown id, so tz
                    // stays null for the caller to deal with.
                    tz = TimeZoneInfo.FindSystemTimeZoneById(windows);
                }
                catch (TimeZoneNotFoundException) { }
                catch (InvalidTimeZoneException) { }
            }
            return tz;
        }

        /// <summary>
        /// Never returns null. It tries the IANA table first, then the string as a system zone id
        /// directly, which accepts Windows ids such as 'Pacific Standard Time', then
        /// defaultTimeZone, then the machine's local zone. For example, 'America/Vancouver'
        /// resolves through the table to 'Pacific Standard Time', while an unknown or null string
        /// with no default yields TimeZoneInfo.Local.
        /// </summary>
        public static TimeZoneInfo GetTimeZoneForUse(string ianaOrMicrosoft = null, TimeZoneInfo defaultTimeZone = null)
        {
            TimeZoneInfo tz = null;
            if (ianaOrMicrosoft != null)
            {
                tz = IanaTimeZoneToTimeZoneInfo(ianaOrMicrosoft);
                if (tz == null)
                {
                    try
                    {
                        // Any exception from the direct lookup is swallowed, so an unrecognised id
                        // falls through to the default instead of propagating.
                        tz = TimeZoneInfo.FindSystemTimeZoneById(ianaOrMicrosoft);
                    }
                    catch { }
                }
            }
            if (tz == null)
            {
                tz = defaultTimeZone ?? TimeZoneInfo.Local;
            }
            return tz;
        }

        public static string GetTimeZoneIdForUse(string ianaOrMicrosoft = null, TimeZoneInfo defaultTimeZone = null)
        {
            // Uses the same resolution as GetTimeZoneForUse but returns only the resulting zone's
            // Id, which need not equal the string passed in; a null or unresolvable input yields
            // the Id of the default or local zone.
            return GetTimeZoneForUse(ianaOrMicrosoft, defaultTimeZone).Id;
        }

        public static string ToUtcString(this DateTime dateTime)
        {
            // Writes the instant in UTC as round-trip ('o') ISO 8601 text ending in 'Z';
            // ToUniversalTime treats a value of Kind Unspecified as local time and shifts it.
            return dateTime.ToUniversalTime().ToString("o");
        }

        public static DateTime FromUtcString(this string dateTime)
        {
            // Inverse of ToUtcString. DateTime.Parse converts text that carries an offset or 'Z'
            // to local time, and ToUniversalTime converts it back, so the result has Kind Utc.
            // Text with no offset is read as local time and shifted to UTC.
            return DateTime.Parse(dateTime, CultureInfo.InvariantCulture).ToUniversalTime();
        }

        /// <summary>
        /// A tolerance comparison that also treats two nulls as equal. With ms = 100, times 80 ms
        /// apart give true, times 150 ms apart give false, and a null against a value gives false.
        /// </summary>
        public static bool TimesWithinMsOrNull(DateTime? t1, DateTime? t2, int ms)
        {
            // Lifted equality is true when both are null, or when both have values with equal
            // ticks.
            if (t1 == t2)
            {
                return true;
            }
            if (t1 == null || t2 == null)
            {
                return false;
            }

            // The difference uses raw ticks and ignores Kind, so a UTC value and a local value are
            // compared as if they were in the same zone.
            return Math.Abs((t1.Value - t2.Value).TotalMilliseconds) <= ms;
        }

        public static DateTime Max(this DateTime t1, DateTime t2)
        {
            // Compares ticks only, ignoring Kind; on a tie t2 is returned.
            return t1.Ticks > t2.Ticks ? t1 : t2;
        }

        public static DateTime Min(this DateTime t1, DateTime t2)
        {
            // As with Max, only ticks are compared, and t2 is returned on a tie.
            return t1.Ticks < t2.Ticks ? t1 : t2;
        }

        /// <summary>
        /// Rounds <paramref name="dt"/> to <paramref name="d"/>
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        public static DateTime Round(this DateTime dt, TimeSpan d)
        {
            //  I borrowed this from http://stackoverflow.com/questions/1465369/rounding-up-to-the-nearest-10-minutes-using-c-sharp
            int increment = 0;
            //64 bit so this should be evaluated on 64 bit
            if(((double)(dt.Ticks % d.Ticks))/d.Ticks >= 0.5) 
            { 
                // The remainder is at least half of d, so round up, and exactly half also rounds
                // up. With d of 10 minutes, 12:05:00 becomes 12:10 and 12:04:59 becomes 12:00.
                increment = 1;
            }
            // Integer division truncates to the lower multiple of d before the increment is added
            // back. The result is built from ticks alone, so it has Kind Unspecified even when dt
            // was UTC or local. A zero d throws DivideByZeroException at the modulo above.
            return new DateTime((dt.Ticks / d.Ticks + increment) * d.Ticks);
        }

        /// <summary>
        /// Rounds <paramref name="dt"/> to <paramref name="d"/>.
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        public static TimeSpan Round(this TimeSpan dt, TimeSpan d)
        {
            //  I borrowed this from http://stackoverflow.com/questions/1465369/rounding-up-to-the-nearest-10-minutes-using-c-sharp
            int increment = 0;
            //64 bit so this should be evaluated on 64 bit
            if ((double)(dt.Ticks % d.Ticks) / d.Ticks >= 0.5)
            {
                increment = 1;
            }
            // Same tick arithmetic as the DateTime overload: with d of 1 s, 1.5 s gives 2 s and
            // 1.4 s gives 1 s.
            return new TimeSpan((dt.Ticks / d.Ticks + increment) * d.Ticks);
        }

        public static TimeSpan RoundSeconds(this TimeSpan dt)
        {
            // Rounds to the nearest whole second, so 2.5 s becomes 3 s.
            return dt.Round(TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Returns the nearest <paramref name="startOfWeek"/> (<see cref="DayOfWeek"/>) before the given time.
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="startOfWeek"></param>
        /// <returns></returns>
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, so diff is how many days dt lies
            // past startOfWeek, and it is negative when startOfWeek comes later in that numbering.
            int diff = dt.DayOfWeek - startOfWeek;
            if (diff < 0)
            {
                // Wrapping into 0..6 keeps the result on or before dt: for a Tuesday dt with
                // startOfWeek Wednesday, -1 becomes 6 and the previous Wednesday is returned.
                diff += 7;
            }

            // Date drops the time of day, giving midnight; when dt already falls on startOfWeek,
            // diff is 0 and dt's own date is returned.
            return dt.AddDays(-1 * diff).Date;
        }

        /// <summary>
        /// create a time range, in the Utc time zone
        /// after each iteration, the range continues where the last one finished
        /// </summary>
        /// <param name="minTime">the min time, it will be rounded by the <paramref name="by"/> parameter</param>
        /// <param name="maxTime">all ranges end by this time</param>
        /// <param name="by">The period in which to divide the range, rounded to day, week (Start of Week is Sunday), month, or year.</param>
        /// <returns>an <see cref="IEnumerable{T}"/> of <see cref="Tuple{T}"/> of <see cref="DateTime"/></returns>
        public static IEnumerable<Tuple<DateTime, DateTime>> TimeRanges(DateTime minTime, DateTime maxTime, TimeRange by)
        {
            // let's not f*ck up this function and create an infinite loop which will kill everything
            if (minTime < maxTime)
            {
                // The body runs only when minTime < maxTime; otherwise the sequence is empty.
                // Because this is an iterator, nothing here runs until enumeration starts, and
                // that includes the ArgumentException for an unknown range.
                DateTime startTime = DateTime.MinValue;
                // Steps one range forward from its start; it is chosen once per unit below and
                // reused on every iteration.
                Func<DateTime, DateTime> adder = null;
                switch (by)
                {
                    // go back in time, so we can have whole ranges
                    case TimeRange.Day:
                        // Aligns to midnight of minTime's day. This DateTime constructor gives
                        // Kind Unspecified, so the yielded bounds carry no zone whatever minTime's
                        // Kind was.
                        startTime = new DateTime(minTime.Year, minTime.Month, minTime.Day);
                        adder = d => d.AddDays(1d);
                        break;
                    case TimeRange.Week:
                        startTime = new DateTime(minTime.Year, minTime.Month, minTime.Day);
                        // Steps back by the day-of-week number to the preceding Sunday: a
                        // Wednesday (3) moves back three days, and a Sunday stays where it is.
                        startTime = startTime.AddDays(-((int)minTime.DayOfWeek - (int)DayOfWeek.Sunday));
                        adder = d => d.AddDays(7d);
                        break;
                    case TimeRange.Month:
                        // Starts on the first day of minTime's month. With minTime in mid-month
                        // and maxTime early in the second month after it, the loop yields three
                        // whole months, and the last one ends after maxTime.
                        startTime = new DateTime(minTime.Year, minTime.Month, 1);
                        adder = d => d.AddMonths(1);
                        break;
                    case TimeRange.Year:
                        // Starts on January 1 of minTime's year and advances one year at a time.
                        startTime = new DateTime(minTime.Year, 1, 1);
                        adder = d => d.AddYears(1);
                        break;
                    default:
                        throw new ArgumentException(string.Format("Unexpected range {0}", by));
                }
                
                
                // do ... while loop
                do
                {
                    // Each range's end becomes the next range's start, so consecutive tuples share
                    // a boundary and leave no gaps.
                    var endTime = adder(startTime);
                    yield return new Tuple<DateTime, DateTime>(startTime, endTime);
                    // The loop condition is tested after yielding, so at least one range is
                    // produced, and the last range reaches or passes maxTime instead of being
                    // clipped to it.
                    startTime = endTime;
                } while (startTime < maxTime);
            }
        }
    }
}
