/*
 * Builds and parses one protocol frame in a byte buffer that can grow. Writers append at _size and
 * restamp the size field after each append; readers move _pos forward from the end of the head and
 * throw when a field would run past _size. A sender calls CreateHead, then the Add methods in wire
 * order, and sends Buffer up to Size. A receiver calls SetData with the frame, then BeginRead,
 * then the Get methods in the same order. Packets are reused through NPacketPool, so Reset clears
 * the positions and the event but not the bytes.
 */
using System;
using System.Text;

namespace Shared
{
    /// <summary>
    /// One packet. The 8-byte head that SocketSetting describes: version, check code and a
    /// two-byte packet size, then the main and sub command. The data follow, little-endian;
    /// strings are fixed-length UTF-8 fields padded with 0.
    /// </summary>
    public class NPacket
    {
        /// <summary>
        /// Starts at SOCKET_PACKAGE bytes; Add grows it when a write would overflow, and the larger
        /// array stays with the packet through the pool.
        /// </summary>
        private byte[] _buffer = new byte[SocketSetting.SOCKET_PACKAGE];
        private int _size;
        private int _pos;

        /// <summary>
        /// A system event queued in the packet list; NOTHING for a packet from the network.
        /// </summary>
        public SystemEvents Event = SystemEvents.NOTHING;

        public ushort MainCmd
        {
            get { return BitConverter.ToUInt16(_buffer, SocketSetting.PACKAGE_INFO_SIZE); }
        }

        public ushort SubCmd
        {
            get { return BitConverter.ToUInt16(_buffer, SocketSetting.PACKAGE_INFO_SIZE + 2); }
        }

        /// <summary>
        /// Head plus data.
        /// </summary>
        public int Size
        {
            get { return _size; }
        }

        public byte[] Buffer
        {
            get { return _buffer; }
        }

        public void Reset()
        {
            Event = SystemEvents.NOTHING;
            _size = 0;
            _pos = 0;
        }

        public void CreateHead(ushort main, ushort sub)
        {
            Reset();
            _size = SocketSetting.PACKAGE_HEAD_SIZE;
            _buffer[0] = SocketSetting.MESSAGE_VER;
            _buffer[1] = SocketSetting.CHECK_CODE;
            // The commands go straight into the buffer without moving _size, which already covers
            // the whole head.
            Array.Copy(BitConverter.GetBytes(main), 0, _buffer, SocketSetting.PACKAGE_INFO_SIZE, 2);
            Array.Copy(BitConverter.GetBytes(sub), 0, _buffer, SocketSetting.PACKAGE_INFO_SIZE + 2, 2);
            // Stamps the head size, so a packet with no data is complete at PACKAGE_HEAD_SIZE
            // bytes.
            WriteSize();
        }

        /// <summary>
        /// A whole frame as received, head included.
        /// </summary>
        public void SetData(byte[] data, int offset, int count)
        {
            // The bytes are copied, so the receive loop may overwrite its frame array for the next
            // packet.
            Reset();
            Add(data, offset, count);
        }

        public void Addbyte(byte value)
        {
            Add(new byte[] { value }, 0, 1);
        }

        public void AddBool(bool value)
        {
            Addbyte(value ? (byte)1 : (byte)0);
        }

        public void AddShort(short value)
        {
            Add(BitConverter.GetBytes(value), 0, 2);
        }

        public void AddUShort(ushort value)
        {
            Add(BitConverter.GetBytes(value), 0, 2);
        }

        public void AddInt(int value)
        {
            Add(BitConverter.GetBytes(value), 0, 4);
        }

        public void AddUInt(uint value)
        {
            Add(BitConverter.GetBytes(value), 0, 4);
        }

        /// <summary>
        /// A longer string is cut to the field.
        /// </summary>
        public void AddString(string value, int len)
        {
            byte[] field = new byte[len];
            byte[] text = Encoding.UTF8.GetBytes(value ?? string.Empty);
            // The cut counts bytes, not characters. Example: AddString("ab", 4) writes 61 62 00
            // 00.
            Array.Copy(text, field, Math.Min(text.Length, len));
            Add(field, 0, len);
        }

        public void BeginRead()
        {
            // Skips the head, so the first Get returns the first data byte; after Reset alone,
            // reads would start at byte 0.
            _pos = SocketSetting.PACKAGE_HEAD_SIZE;
        }

        public bool GetBool()
        {
            return GetByte() != 0;
        }

        public byte GetByte()
        {
            return _buffer[Read(1)];
        }

        public short GetShort()
        {
            return BitConverter.ToInt16(_buffer, Read(2));
        }

        public ushort GetUShort()
        {
            return BitConverter.ToUInt16(_buffer, Read(2));
        }

        public int GetInt()
        {
            return BitConverter.ToInt32(_buffer, Read(4));
        }

        public uint GetUInt()
        {
            return BitConverter.ToUInt32(_buffer, Read(4));
        }

        public string GetString(int len)
        {
            int start = Read(len);
            // The string ends at the first 0 byte inside the field, or uses all len bytes when
            // there is none; either way _pos moves past the whole field.
            int end = Array.IndexOf(_buffer, (byte)0, start, len);
            return Encoding.UTF8.GetString(_buffer, start, (end < 0 ? start + len : end) - start);
        }

        private int Read(int len)
        {
            // Checks against _size rather than the array length, so reading past the data is
            // caught even when the array is larger; _pos does not move on failure.
            if (_pos + len > _size)
                throw new IndexOutOfRangeException("packet " + MainCmd + "," + SubCmd + " too short");
            _pos += len;
            // Returns the start offset of the field just claimed.
            return _pos - len;
        }

        private void Add(byte[] data, int offset, int count)
        {
            // Example: a 100-byte array holding 98 bytes grows to 200 when 4 more bytes are added.
            if (_size + count > _buffer.Length)
                Array.Resize(ref _buffer, Math.Max(_buffer.Length * 2, _size + count));
            Array.Copy(data, offset, _buffer, _size, count);
            _size += count;
            WriteSize();
        }

        private void WriteSize()
        {
            // Only once at least PACKAGE_INFO_SIZE bytes are held is the size written,
            // PACKAGE_DATA_SIZE bytes from offset 2.
            if (_size >= SocketSetting.PACKAGE_INFO_SIZE)
                Array.Copy(BitConverter.GetBytes((ushort)_size), 0, _buffer, 2, SocketSetting.PACKAGE_DATA_SIZE);
        }
    }
}
