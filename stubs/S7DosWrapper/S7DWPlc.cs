// Stand-in for the driver wrapper assembly: S7DWPlc, the clock of the connected station.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    /// <summary>
    /// The time is the 8-byte BCD DATE_AND_TIME: year (90..99 = 1990s, 00..89 = 2000s), month,
    /// day, hour, minute, second, ms hundreds and tens, ms units (high nibble) and weekday
    /// (low nibble, 1 = Sunday). The "AndState" forms add the state flags as u32 big-endian.
    /// </summary>
    public class S7DWPlc
    {
        private readonly S7DWTrace m_Trace = new S7DWTrace();
        private readonly S7DWResults m_Results = new S7DWResults();
        private readonly S7DWConn m_Conn;

        public S7DWPlc(S7DWConn conn)
        {
            m_Conn = conn;
        }

        public int SetPlcTime(IntPtr hWnd, byte[] timeBuffer, uint timeBytes)
        {
            m_Trace.Trace("S7DWPlc::SetPlcTime()");
            return Set(timeBuffer, timeBytes, false, 0);
        }

        /// <summary>
        /// Sets the time and keeps the flags as the station's time-of-day state.
        /// </summary>
        public int SetPlcTimeAndState(IntPtr hWnd, byte[] timeBuffer, uint timeBytes, uint flags)
        {
            m_Trace.Trace("S7DWPlc::SetPlcTimeAndState()");
            return Set(timeBuffer, timeBytes, true, flags);
        }

        public int GetPlcTime(IntPtr hWnd, byte[] timeBuffer, ref uint readBytes)
        {
            m_Trace.Trace("S7DWPlc::GetPlcTime()");
            return Get(timeBuffer, ref readBytes, false, 0);
        }

        /// <summary>
        /// Reads the time and, after it, the station's state flags masked with flags.
        /// </summary>
        public int GetPlcTimeAndState(IntPtr hWnd, byte[] timeBuffer, ref uint readBytes, uint flags)
        {
            m_Trace.Trace("S7DWPlc::GetPlcTimeAndState()");
            return Get(timeBuffer, ref readBytes, true, flags);
        }

        private int Set(byte[] timeBuffer, uint timeBytes, bool withState, uint flags)
        {
            m_Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            if (station == null)
            {
                return 20480;
            }
            DateTime time;
            if (timeBuffer == null || timeBuffer.Length < 8 || timeBytes < 8 || !Decode(timeBuffer, out time))
            {
                m_Results.InvalidParameters = true;
                return 20754;
            }
            lock (S7DWPlant.Sync)
            {
                station.ClockOffset = time - DateTime.Now;
                if (withState)
                {
                    station.ClockState = flags;
                }
            }
            return 0;
        }

        private int Get(byte[] timeBuffer, ref uint readBytes, bool withState, uint flags)
        {
            m_Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            if (station == null)
            {
                return 20480;
            }
            uint length = withState ? 12u : 8u;
            if (timeBuffer == null || timeBuffer.Length < length)
            {
                m_Results.ResultBufferTooSmall = true;
                return 20501;
            }
            DateTime t;
            uint state;
            lock (S7DWPlant.Sync)
            {
                t = DateTime.Now + station.ClockOffset;
                state = station.ClockState & flags;
            }
            timeBuffer[0] = Bcd(t.Year % 100);
            timeBuffer[1] = Bcd(t.Month);
            timeBuffer[2] = Bcd(t.Day);
            timeBuffer[3] = Bcd(t.Hour);
            timeBuffer[4] = Bcd(t.Minute);
            timeBuffer[5] = Bcd(t.Second);
            timeBuffer[6] = Bcd(t.Millisecond / 10);
            timeBuffer[7] = (byte) ((t.Millisecond % 10) << 4 | ((int) t.DayOfWeek + 1));
            if (withState)
            {
                for (int i = 0; i < 4; i++)
                {
                    timeBuffer[8 + i] = (byte) (state >> (24 - 8 * i));
                }
            }
            readBytes = length;
            return 0;
        }

        private static byte Bcd(int value)
        {
            return (byte) ((value / 10) << 4 | value % 10);
        }

        /// <summary>
        /// Value of a BCD byte, or -1 when a nibble is above 9.
        /// </summary>
        private static int FromBcd(byte b)
        {
            return (b >> 4) > 9 || (b & 15) > 9 ? -1 : (b >> 4) * 10 + (b & 15);
        }

        private static bool Decode(byte[] b, out DateTime time)
        {
            time = DateTime.MinValue;
            int year = FromBcd(b[0]), month = FromBcd(b[1]), day = FromBcd(b[2]), hour = FromBcd(b[3]);
            int minute = FromBcd(b[4]), second = FromBcd(b[5]), ms = FromBcd(b[6]), msUnits = b[7] >> 4;
            if (year < 0 || month < 1 || month > 12 || day < 1 || hour < 0 || hour > 23 || minute < 0 || minute > 59
                || second < 0 || second > 59 || ms < 0 || msUnits > 9)
            {
                return false;
            }
            year += year < 90 ? 2000 : 1900;
            if (day > DateTime.DaysInMonth(year, month))
            {
                return false;
            }
            time = new DateTime(year, month, day, hour, minute, second, ms * 10 + msUnits);
            return true;
        }
    }
}
