/*
 * Gives this game's sub-command ids as constants on top of Shared.SubCommand. The S-prefixed ids
 * run from 100 to 110 and the C-prefixed ids from 1 to 7, so the two sets never overlap. ExtraCmd
 * adds three GP-prefixed ids in the same way.
 */
namespace Logic
{
    class SubCmd : Shared.SubCommand
    {
        public const ushort SUB_S_GAME_START = 100;        //游戏开始
        public const ushort SUB_S_MOVE_CHESS = 101;        //用户下棋
        public const ushort SUB_S_REGRET_REQ = 102;        //悔棋通知
        public const ushort SUB_S_REGRET_FAILE = 103;      //悔棋结果
        /// <summary>
        /// Carries the same trailing comment text as 103 but is a separate id, so handlers must
        /// tell the two apart by value.
        /// </summary>
        public const ushort SUB_S_REGRET_RESULT = 104;     //悔棋结果
        public const ushort SUB_S_PEACE_REQ = 105;         //求和请求
        public const ushort SUB_S_PEACE_ANSWER = 106;      //求和应答
        public const ushort SUB_S_GAME_END = 107;          //游戏结束
        public const ushort SUB_S_CHESS_MANUAL = 108;      //棋谱消息
        public const ushort SUB_S_REQ_SET_RULE = 109;      //规则协商
        public const ushort SUB_S_REQ_AGREE_RULE = 110;    //同意规则

        public const ushort SUB_C_MOVE_CHESS = 1;       //用户下棋
        public const ushort SUB_C_TIME_OUT = 2;         //下棋超时
        public const ushort SUB_C_REGRET_REQ = 3;       //悔棋请求
        public const ushort SUB_C_REGRET_ANSWER = 4;    //悔棋应答
        public const ushort SUB_C_PEACE_REQ = 5;        //求和请求
        public const ushort SUB_C_PEACE_ANSWER = 6;     //求和应答
        public const ushort SUB_C_GIVEUP_REQ = 7;       //认输请求
    }

    class ExtraCmd : Shared.SubCommand
    {
        public const ushort SUB_GP_SET_PASS = 11;	            //设置密码
        public const ushort SUB_GP_EXP_BUY_SCORE = 22;          //体验币购买
        public const ushort SUB_GP_EXP_BUY_AWARD = 23;          //体验币购买奖励
    }
}
