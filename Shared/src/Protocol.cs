namespace Shared
{
    /// <summary>
    /// Main command numbers of the logon and room servers.
    /// </summary>
    public class MainCommand
    {
        public const ushort MDM_GP_EXTRA = 20;              //扩展命令
        public const ushort MDM_GR_LOGON = 30;              //房间登录
        public const ushort MDM_GR_USER = 31;               //房间用户
    }

    /// <summary>
    /// Sub command numbers under MainCommand and TagDefine. Client requests count from 1 and
    /// server replies from 100; the extra numbers follow Logic.ExtraCmd's.
    /// </summary>
    public class SubCommand
    {
        public const ushort SUB_GP_LOGON_ACCOUNTS = 1;      //帐号登录
        public const ushort SUB_GP_REGISTER_ACCOUNTS = 3;   //注册帐号
        public const ushort SUB_GP_LOGON_SUCCESS = 100;     //登录成功
        public const ushort SUB_GP_LOGON_ERROR = 101;       //登录失败
        public const ushort SUB_GP_LIST_SERVER = 102;       //房间列表
        public const ushort SUB_GP_LOGON_FINISH = 103;      //登录完成
        public const ushort SUB_GP_GET_NICK = 24;           //随机昵称

        public const ushort SUB_GR_LOGON_USERID = 1;        //房间登录
        public const ushort SUB_GR_LOGON_SUCCESS = 100;     //登录成功
        public const ushort SUB_GR_LOGON_ERROR = 101;       //登录失败
        public const ushort SUB_GR_LOGON_FINISH = 102;      //登录完成

        public const ushort SUB_GR_USER_SIT_REQ = 1;        //查找座位
        public const ushort SUB_GR_USER_STANDUP_REQ = 2;    //起立
        public const ushort SUB_GR_USER_LEFT_GAME_REQ = 3;  //离开游戏
        public const ushort SUB_GR_USER_COME = 100;         //用户进入
        public const ushort SUB_GR_USER_STATUS = 101;       //用户状态
        public const ushort SUB_GR_USER_SCORE = 102;        //用户分数
        public const ushort SUB_GR_SIT_FAILED = 103;        //坐下失败
    }

    /// <summary>
    /// Commands of the logon server that the screens name.
    /// </summary>
    public class TagDefine
    {
        public const ushort AccountSystemCommand = 1;       //帐号命令
        public const ushort SystemMessage = 2;              //系统命令
        public const ushort ExtraDefine = MainCommand.MDM_GP_EXTRA;

        public const ushort SystemCommand_SoftVersionRep = 1;   //版本检查
        public const ushort SystemCommand_SendMsgBox = 2;       //消息框
    }

    /// <summary>
    /// Main commands of a game table.
    /// </summary>
    public enum ProtocolCmd
    {
        MDM_GF_GAME = 100,      //游戏命令
        MDM_GF_FRAME = 101,     //框架命令
    }

    /// <summary>
    /// Sub commands under ProtocolCmd.MDM_GF_FRAME.
    /// </summary>
    public enum ProtocolCmdGame
    {
        SUB_GF_INFO = 1,            //游戏信息
        SUB_GF_USER_READY = 2,      //用户同意
        SUB_GF_USER_CHAT = 3,       //用户聊天
        SUB_GF_OPTION = 100,        //游戏配置
        SUB_GF_SCENE = 101,         //场景信息
        SUB_GF_MESSAGE = 102,       //系统消息
        SUB_GF_LOOKON_READY = 103,  //旁观同意
    }
}
