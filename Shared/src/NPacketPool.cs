/*
 * Recycles NPacket objects in one shared stack: GetEnablePacket pops a packet or makes a new one
 * and resets it, and DropPacket pushes it back. CreatePool is optional, because DropPacket creates
 * the stack itself.
 */
using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// Socket threads and the main thread both take packets, so every access locks.
    /// </summary>
    public class NPacketPool
    {
        private static Stack<NPacket> _pool;
        private static object _lock = new object();

        public static void CreatePool()
        {
            lock (_lock)
            {
                if (_pool == null)
                    _pool = new Stack<NPacket>();
            }
        }

        public static NPacket GetEnablePacket()
        {
            lock (_lock)
            {
                NPacket packet = (_pool != null && _pool.Count > 0) ? _pool.Pop() : new NPacket();
                packet.Reset();
                return packet;
            }
        }

        public static void DropPacket(NPacket packet)
        {
            lock (_lock)
            {
                CreatePool();
                // Contains scans the stack, so a packet dropped twice is stored once and cannot be
                // handed out to two users.
                if (!_pool.Contains(packet))
                    _pool.Push(packet);
            }
        }
    }
}
