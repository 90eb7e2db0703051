/*
 * Declares the codes and delegate shapes that carry network packets, connection changes, timed
 * events and table changes to their handlers, plus the millisecond clock behind timed events.
 */
using System;

namespace Shared
{
    public enum SystemEvents
    {
        NOTHING = 0,
        DISCONNECT = 1,
        CONNECT_SUCCESS = 2,
        CONNECT_FAIL = 3,
    }

    public enum TimeEvents
    {
        NONE = 0,
        LogonError = 1,
        LogonFinish = 2,
        ROOM_LOGON_SUCCESS = 3,
        ROOM_LOGON_ERROR = 4,
        ROOM_FIND_FAIL = 5,
        ROOM_SIT_FAIL = 6,
        ROOM_DO_ENTERGAME = 7,
    }

    public enum TableEvents
    {
        USER_COME = 0,
        USER_LEAVE = 1,
        USER_AGAIN_COME = 2,
        USER_READY = 3,
        USER_OFFLINE = 4,
        USER_SCORE_CHANGE = 5,
        DATA_CONFIG_COMPLETE = 6,
        CONNECT_SUC = 7,
        DISCONNECT = 8,
        RESET_TABLE = 9,
    }

    public delegate void PacketParser(NPacket packet);
    public delegate void SystemEventParser(SystemEvents systemEvent);
    public delegate void TimeEventFunc(TimeTok tok);
    /// <summary>
    /// Main and sub command come separately, so one handle registered for a main command can switch
    /// on the sub command.
    /// </summary>
    public delegate void PacketHandle(ushort protocol, ushort subcmd, NPacket packet);
    public delegate void TimeEventHandle(TimeEvents evt, TimeTok evtContents);
    public delegate void SystemEventHandle(SystemEvents sevt);
    /// <summary>
    /// User's OnTableEvent always passes null as data.
    /// </summary>
    public delegate void TableEventHandle(TableEvents tevt, uint userid, object data);

    /// <summary>
    /// The clock of TimeTok due times, in milliseconds.
    /// </summary>
    public class Timer
    {
        public static int time
        {
            // Environment.TickCount is an int count of milliseconds since system start and wraps
            // from int.MaxValue to int.MinValue after about 24.9 days.
            get { return Environment.TickCount; }
        }
    }
}
