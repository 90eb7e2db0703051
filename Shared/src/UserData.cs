namespace Shared
{
    /// <summary>
    /// One user of a room. TableID and ChairID are 0xFFFF while standing.
    /// </summary>
    public class tagUserData
    {
        public uint UserID;
        public ushort TableID = 0xFFFF;
        public ushort ChairID = 0xFFFF;
        public string Name = string.Empty;
        public ushort FaceID;
        public byte UserStatus;
        public int lScore;
        public int lExperience;
    }

    public enum enUserStatus
    {
        US_NULL = 0,
        US_FREE = 1,
        US_SIT = 2,
        US_READY = 3,
        US_LOOKON = 4,
        US_PLAYING = 5,
        US_OFFLINE = 6,
    }

    public enum enGameStatus
    {
        GS_FREE = 0,
        GS_PLAYING = 100,
    }

    /// <summary>
    /// Logic.GameLogic's GS_WK_FREE and GS_WK_PLAYING.
    /// </summary>
    public enum enChessGameStatus
    {
        GAME_SCENE_FREE = 0,
        GAME_SCENE_START = 100,
    }

    public enum enMessageType
    {
        MS_NOTICE = 1,
        MS_GLOBAL = 2,
        MS_MESSAGE_BOX = 4,
    }

    /// <summary>
    /// One more than each gives Logic.GameLogic's BLACK_CHESS and WHITE_CHESS.
    /// </summary>
    public enum enChessColor
    {
        CHESS_COLOR_BLACK = 0,
        CHESS_COLOR_RED = 1,
    }
}
