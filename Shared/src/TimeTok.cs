/*
 * Holds one scheduled event: the event to fire, the absolute Timer.time at which it becomes due,
 * and an optional payload of a packet, up to three ints or up to three strings. Each constructor
 * first resets every field, then sets the event, turns the relative delay into an absolute due
 * time, and fills only the slots its parameters cover.
 */
namespace Shared
{
    public class TimeTok
    {
        /// <summary>
        /// Always length three; any slot not set by a constructor stays 0.
        /// </summary>
        public int[] _arg;
        /// <summary>
        /// Always three entries; unset slots hold empty strings rather than null.
        /// </summary>
        public string[] _argstr;
        public TimeEvents _evt;
        /// <summary>
        /// Absolute due time, compared with Timer.time by TimeEvent.Update.
        /// </summary>
        public int _nextTime;
        public NPacket _packet;
        public TimeTok(TimeEvents evt, int nextTime)
        {
            this._evt = TimeEvents.NONE;
            this._nextTime = 0;
            this._arg = new int[3];
            this._argstr = new string[] { "", "", "" };
            this._packet = null;
            this._evt = evt;
            // Example: if Timer.time is 1000 and nextTime is 50, the token becomes due at 1050.
            this._nextTime = Timer.time + nextTime;
        }

        public TimeTok(TimeEvents evt, int nextTime, NPacket packet)
        {
            this._evt = TimeEvents.NONE;
            this._nextTime = 0;
            this._arg = new int[3];
            this._argstr = new string[] { "", "", "" };
            this._packet = null;
            this._evt = evt;
            this._nextTime = Timer.time + nextTime;
            this._packet = packet;
        }

        public TimeTok(TimeEvents evt, int nextTime, int arg1)
        {
            _evt = TimeEvents.NONE;
            _nextTime = 0;
            _arg = new int[3];
            _argstr = new string[] { "", "", "" };
            _packet = null;
            _evt = evt;
            _nextTime = Timer.time + nextTime;
            _arg[0] = arg1;
        }

        public TimeTok(TimeEvents evt, int nextTime, string arg1)
        {
            _evt = TimeEvents.NONE;
            _nextTime = 0;
            _arg = new int[3];
            _argstr = new string[] { "", "", "" };
            _packet = null;
            _evt = evt;
            _nextTime = Timer.time + nextTime;
            _argstr[0] = arg1;
        }

        /// <summary>
        /// The string goes into _argstr[1], not _argstr[0], so a handler reads it from index 1
        /// while the int is in _arg[0].
        /// </summary>
        public TimeTok(TimeEvents evt, int nextTime, int arg1, string arg2)
        {
            _evt = TimeEvents.NONE;
            _nextTime = 0;
            _arg = new int[3];
            _argstr = new string[] { "", "", "" };
            _packet = null;
            _evt = evt;
            _nextTime = Timer.time + nextTime;
            _arg[0] = arg1;
            _argstr[1] = arg2;
        }

        public TimeTok(TimeEvents evt, int nextTime, int arg1, int arg2, int arg3)
        {
            _evt = TimeEvents.NONE;
            _nextTime = 0;
            _arg = new int[3];
            _argstr = new string[] { "", "", "" };
            _packet = null;
            _evt = evt;
            _nextTime = Timer.time + nextTime;
            _arg[0] = arg1;
            _arg[1] = arg2;
            _arg[2] = arg3;
        }
        public TimeTok(TimeEvents evt, int nextTime, string arg1, string arg2, string arg3)
        {
            _evt = TimeEvents.NONE;
            _nextTime = 0;
            _arg = new int[3];
            _argstr = new string[] { "", "", "" };
            _packet = null;
            _evt = evt;
            _nextTime = Timer.time + nextTime;
            _argstr[0] = arg1;
            _argstr[1] = arg2;
            _argstr[2] = arg3;
        }
    }
}
