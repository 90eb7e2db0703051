/*
 * Keeps a lock-guarded list of pending TimeTok entries and, on each Update, passes every entry
 * whose due time has been reached to the single EventFuncCallback, then drops it. The AddTimeTok
 * overloads differ only in the payload stored on the token, and nothing fires unless Update is
 * called repeatedly.
 */
using System.Collections.Generic;


namespace Shared
{
    public class TimeEvent
    {
        /// <summary>
        /// Every access goes through the list's SyncRoot lock, so adds, Clear and Update from
        /// different threads do not interleave.
        /// </summary>
        private List<TimeTok> events = new List<TimeTok>();
        private TimeEventFunc _callback;
        public TimeEventFunc EventFuncCallback
        {
            get
            {
                return _callback;
            }
            set
            {
                _callback = value;
            }
        }
        /// <summary>
        /// nextTime is a delay added to the current Timer.time, not an absolute time.
        /// </summary>
        public void AddTimeTok(TimeEvents evt, int nextTime)
        {
            lock (((System.Collections.ICollection)events).SyncRoot)
            {
                events.Add(new TimeTok(evt, nextTime));
            }
        }

        public void AddTimeTok(TimeEvents evt, int nextTime, NPacket packet)
        {
            lock (((System.Collections.ICollection)events).SyncRoot)
            {
                events.Add(new TimeTok(evt, nextTime, packet));
            }
        }

        public void AddTimeTok(TimeEvents evt, int nextTime, int arg1)
        {
            lock (((System.Collections.ICollection)events).SyncRoot)
            {
                events.Add(new TimeTok(evt, nextTime, arg1));
            }
        }

        public void AddTimeTok(TimeEvents evt, int nextTime, string arg1)
        {
            lock (((System.Collections.ICollection)events).SyncRoot)
            {
                events.Add(new TimeTok(evt, nextTime, arg1));
            }
        }

        /// <summary>
        /// This pads the call with a zero third int, so the values land in _arg[0] and _arg[1].
        /// </summary>
        public void AddTimeTok(TimeEvents evt, int nextTime, int arg1, int arg2)
        {
            lock (((System.Collections.ICollection)events).SyncRoot)
            {
                events.Add(new TimeTok(evt, nextTime, arg1, arg2, 0));
            }
        }

        public void AddTimeTok(TimeEvents evt, int nextTime, int arg1, string arg2)
        {
            lock (((System.Collections.ICollection)events).SyncRoot)
            {
                events.Add(new TimeTok(evt, nextTime, arg1, arg2));
            }
        }

        public void AddTimeTok(TimeEvents evt, int nextTime, string arg1, string arg2)
        {
            lock (((System.Collections.ICollection)events).SyncRoot)
            {
                events.Add(new TimeTok(evt, nextTime, arg1, arg2, ""));
            }
        }

        public void AddTimeTok(TimeEvents evt, int nextTime, string arg1, string arg2, string arg3)
        {
            lock (((System.Collections.ICollection)events).SyncRoot)
            {
                events.Add(new TimeTok(evt, nextTime, arg1, arg2, arg3));
            }
        }

        /// <summary>
        /// Drops all pending tokens without invoking the callback.
        /// </summary>
        public void Clear()
        {
            lock (((System.Collections.ICollection)events).SyncRoot)
            {
                events.Clear();
            }
        }

        public void Update()
        {
            lock (((System.Collections.ICollection)events).SyncRoot)
            {
                // Due tokens are removed only after the loop, because removing from events while
                // enumerating it would invalidate the enumerator.
                List<TimeTok> remove = new List<TimeTok>();
                foreach (TimeTok tok in events)
                {
                    if (tok._nextTime <= Timer.time)
                    {
                        // This runs while the lock is held, so AddTimeTok or Clear on other
                        // threads waits until every due callback has returned.
                        EventFuncCallback(tok);
                        remove.Add(tok);
                    }
                }
                foreach (TimeTok tok in remove)
                {
                    // Remove matches by reference, since TimeTok does not override Equals; each
                    // token fires once and is not rescheduled.
                    events.Remove(tok);
                }
                remove.Clear();
            }
        }

    }

}
