namespace Shared
{
    /// <summary>
    /// 服务器房间信息
    /// </summary>
    public class tagGameServer
    {
        /// <summary>
        /// 游戏I D
        /// </summary>
        public ushort KindID;
        /// <summary>
        /// 在线数目
        /// </summary>
        public uint OnLineCount;
        /// <summary>
        /// 服务器地址
        /// </summary>
        public uint ServerAddr;
        /// <summary>
        /// 房间I D
        /// </summary>
        public ushort ServerID;

        /// <summary>
        /// 房间名称
        /// </summary>
        public string ServerName;

        /// <summary>
        /// 房间端口
        /// </summary>
        public ushort ServerPort;

        /// <summary>
        /// 排序标识
        /// </summary>
        public ushort SortID;

        /// <summary>
        /// 房间标识
        /// </summary>
        public ushort StationID;
    }

    /// <summary>
    /// 套接字基本设置。传输消息，数据
    /// </summary>
    public class SocketSetting
    {
        /// <summary>
        /// 检查码-开发暂时设置0
        /// </summary>
        public const byte CHECK_CODE = 0;

        /// <summary>
        /// 消息版本
        /// </summary>
        public const byte MESSAGE_VER = 62;

        /// <summary>
        /// Declared uint, so in C# comparing it with an int promotes both to long, and subtracting
        /// from it needs a cast.
        /// </summary>
        public const uint NET_BREAK_TIME = 30;//30秒网络未通管断开服务

        /// <summary>
        /// 包命令长度
        /// </summary>
        public const ushort PACKAGE_CMD_SIZE = 4;

        /// <summary>
        /// 包数据长度
        /// </summary>
        public const ushort PACKAGE_DATA_SIZE = 2;

        /// <summary>
        /// 数据包报头+数据的长度。四字节保存数据的长度，两字节主命令号，两字节子命令号
        /// </summary>
        public const ushort PACKAGE_HEAD_SIZE = 8;

        /// <summary>
        /// 包信息长度
        /// </summary>
        public const ushort PACKAGE_INFO_SIZE = 4;

        /// <summary>
        /// 1024 * 40 = 40960 bytes, which is 80 times SOCKET_PACKAGE.
        /// </summary>
        public const int SOCKET_BUFFER = 1024 * 40;

        /// <summary>
        /// 缓冲区
        /// </summary>
        public const int SOCKET_PACKAGE = 512;
    }
}
