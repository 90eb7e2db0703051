/*
 * Keeps the client's Chinese chess position and checks piece moves against it. Each colour's 16
 * tagChessItem objects sit in m_ChessItem by colour index and piece index, and m_ChessBoard points
 * at the same objects by square, with x from 0 to 8 and y from 0 to 9. ResetChessBoard builds the
 * opening position, MoveChess applies a move and records it, and IsWalkLegality judges one move by
 * piece type. IsChessDanger and IsKingDanger reuse IsWalkLegality to test whether a square is
 * attacked. A captured piece stays in m_ChessItem with both coordinates set to 0xFF, and the board
 * scans and general checks test for that value.
 */
using System;

namespace Logic
{
    /// <summary>
    /// One piece. cbXPos and cbYPos give its square (0xFF in both once captured), cbColor is 1 or
    /// 2, and cbChess is a piece type constant. After ResetChessBoard, cbChessID equals the piece's
    /// index in m_ChessItem.
    /// </summary>
    public class tagChessItem
    {
        public byte cbXPos;
        public byte cbYPos;
        public byte cbColor;
        public byte cbChess;
        public byte cbChessID;
    }

    /// <summary>
    /// MoveChess fills this record for one move: the mover's id, colour and type, its source and
    /// target squares, and the id and type of any captured piece. The Unite fields stay 0 when
    /// nothing is taken, and 0 is also NO_CHESS.
    /// </summary>
    public class tagChessManual
    {
        public byte cbSourceID;
        public byte cbSourceColor;
        public byte cbSourceChess;
        public byte cbXSourceChessPos;
        public byte cbYSourceChessPos;
        public byte cbXTargetChessPos;
        public byte cbYTargetChessPos;
        public byte cbUniteID;
        public byte cbUniteChess;
    }

    public class tagGameRuleInfo
    {
        public byte cbGameMode;
        public byte cbDirections;
        public byte cbRegretFlag;
        public Int16 wRuleStepTime;
        public Int16 wRuleLimitTime;
        public Int16 wRuleTimeOutCount;
    }


    public class GameLogic
    {
        public const ushort KIND_ID = 503;
        public const ushort GAME_PLAYER = 2;
        public const string GAME_NAME = "中国象棋";

        public const ushort GS_WK_FREE = 0;
        public const ushort GS_WK_PLAYING = 100;

        public const byte NULL_CHAIR = 0xFF;

        public const byte NO_CHESS = 0;

        /// <summary>
        /// Colours start at 1, so per-colour arrays are indexed by colour minus one or through
        /// GetColorIndex. Black is index 0 and starts on rows 6 to 9; white is index 1 and starts
        /// on rows 0 to 3.
        /// </summary>
        public const byte BLACK_CHESS = 1;
        public const byte WHITE_CHESS = 2;

        /// <summary>
        /// These values are stored in cbChess and switched on by IsWalkLegality, which refuses any
        /// other value, NO_CHESS included.
        /// </summary>
        public const byte CHESS_GENERAL = 1;
        public const byte CHESS_KAVASS = 2;
        public const byte CHESS_ELEPHANT = 3;
        public const byte CHESS_HORSE = 4;
        public const byte CHESS_ROOK = 5;
        public const byte CHESS_CANNON = 6;
        public const byte CHESS_SOLDIER = 7;

        public tagChessItem[] m_pItemLately = new tagChessItem[2];
        public tagChessManual m_ChessManualInfo = new tagChessManual();

        /// <summary>
        /// m_ChessItem holds every piece by [colour index, piece index]; m_ChessBoard holds
        /// references to the same objects by [x, y]. Both must change together.
        /// </summary>
        public tagChessItem[,] m_ChessItem = new tagChessItem[2, 16];
        /// <summary>
        /// Null marks an empty square. x must stay within 0 to 8 and y within 0 to 9, or the array
        /// access throws.
        /// </summary>
        public tagChessItem[,] m_ChessBoard = new tagChessItem[9, 10];


        /// <summary>
        /// Moves made by each colour, indexed by colour minus one.
        /// </summary>
        public Int16[] m_wStepCount = new Int16[2];
        public Int16 GetStepCount(byte cbColor)
        {
            return m_wStepCount[GetColorIndex(cbColor)];
        }

        public tagChessItem GetChessItem(byte cbXPos, byte cbYPos)
        {
            return m_ChessBoard[cbXPos, cbYPos];
        }

        /// <summary>
        /// Rebuilds m_ChessBoard from the positions held in m_ChessItem, so the board follows any
        /// direct change to those positions.
        /// </summary>
        public void SwitchPlayChessBoard()
        {
            Array.Clear(m_ChessBoard, 0, m_ChessBoard.Length);

            for (byte i = 0; i < 2; i++)
            {
                for (byte j = 0; j < 16; j++)
                {
                    // All 32 entries must be set, as ResetChessBoard does, or this throws.
                    if (0xFF == m_ChessItem[i, j].cbXPos && 0xFF == m_ChessItem[i, j].cbYPos)
                        continue;

                    m_ChessBoard[m_ChessItem[i, j].cbXPos, m_ChessItem[i, j].cbYPos] = m_ChessItem[i, j];
                }
            }

            return;
        }

        /// <summary>
        /// Fills both colours in a fixed order: indices 0 to 8 are the back row by x, 9 to 13 the
        /// soldiers, and 14 and 15 the cannons. IsGameFinish and IsKingDanger read the general at
        /// index 4, which holds because the layout places it at x 4.
        /// </summary>
        public void ResetChessBoard()
        {
            // Back-row types mirror around the centre: rook 5, horse 4, elephant 3 and kavass 2,
            // with general 1 at x 4.
            byte[] cbChessLayout = { 5, 4, 3, 2, 1, 2, 3, 4, 5 };

            // Every array is cleared before the entries are recreated, so no piece or step count
            // from an earlier game survives.
            Array.Clear(m_wStepCount, 0, m_wStepCount.Length);
            Array.Clear(m_ChessItem, 0, m_ChessItem.Length);
            Array.Clear(m_ChessBoard, 0, m_ChessBoard.Length);

            byte cbYPos = 0;
            for (byte i = 0; i < 2; i++)
            {
                byte index = 0;
                cbYPos = i == 0 ? (byte)9 : (byte)0;
                //车马相象立卒
                for (byte cbXPos = 0; cbXPos < 9; cbXPos++)
                {
                    m_ChessItem[i, index] = new tagChessItem();
                    m_ChessItem[i, index].cbYPos = cbYPos;
                    m_ChessItem[i, index].cbXPos = cbXPos;
                    m_ChessItem[i, index].cbChessID = cbXPos;
                    m_ChessItem[i, index].cbChess = cbChessLayout[cbXPos];
                    m_ChessItem[i, index].cbColor = (byte)(1 + i);
                    m_ChessBoard[cbXPos, cbYPos] = m_ChessItem[i, index];

                    index++;
                }

                cbYPos = i == 0 ? (byte)6 : (byte)3;
                for (byte cbXPos = 0; cbXPos < 5; cbXPos++)
                {
                    m_ChessItem[i, index] = new tagChessItem();
                    m_ChessItem[i, index].cbYPos = cbYPos;
                    // Soldiers stand on the even columns 0, 2, 4, 6 and 8.
                    m_ChessItem[i, index].cbXPos = (byte)(cbXPos * 2);
                    m_ChessItem[i, index].cbChess = CHESS_SOLDIER;
                    m_ChessItem[i, index].cbChessID = index;
                    m_ChessItem[i, index].cbColor = (byte)(1 + i);
                    m_ChessBoard[cbXPos * 2, cbYPos] = m_ChessItem[i, index];

                    index++;
                }

                cbYPos = i == 0 ? (byte)7 : (byte)2;
                for (byte j = 0; j < 2; j++)
                {
                    m_ChessItem[i, index] = new tagChessItem();
                    m_ChessItem[i, index].cbYPos = cbYPos;
                    // Cannons go to x 1 and x 7, giving each colour 9 + 5 + 2 = 16 pieces.
                    m_ChessItem[i, index].cbXPos = (byte)(1 + j * 6);
                    m_ChessItem[i, index].cbChess = CHESS_CANNON;
                    m_ChessItem[i, index].cbChessID = index;
                    m_ChessItem[i, index].cbColor = (byte)(1 + i);
                    m_ChessBoard[1 + j * 6, cbYPos] = m_ChessItem[i, index];

                    index++;
                }
            }

            return;
        }

        /// <summary>
        /// Applies a move without checking legality and returns the captured piece, or null when
        /// the target was empty. The source square must hold a piece of colour 1 or 2. For example,
        /// a black rook moved from (0,9) to (0,7) empties [0,9], occupies [0,7], raises black's
        /// count to 1 and returns null.
        /// </summary>
        public tagChessItem MoveChess(byte cbXSourcePos, byte cbYSourcePos, byte cbXTargetPos, byte cbYTargetPos)
        {
            tagChessItem pSourceChessItem = m_ChessBoard[cbXSourcePos, cbYSourcePos];
            tagChessItem pTargetChessItem = m_ChessBoard[cbXTargetPos, cbYTargetPos];

            tagChessManual mChessManualInfo = new tagChessManual();
            mChessManualInfo.cbXSourceChessPos = cbXSourcePos;
            mChessManualInfo.cbYSourceChessPos = cbYSourcePos;
            mChessManualInfo.cbXTargetChessPos = cbXTargetPos;
            mChessManualInfo.cbYTargetChessPos = cbYTargetPos;
            mChessManualInfo.cbSourceID = pSourceChessItem.cbChessID;
            mChessManualInfo.cbSourceColor = pSourceChessItem.cbColor;
            mChessManualInfo.cbSourceChess = pSourceChessItem.cbChess;

            if (pTargetChessItem != null)
            {
                // The captured piece keeps its slot in m_ChessItem but is marked off the board.
                pTargetChessItem.cbXPos = 0xff;
                pTargetChessItem.cbYPos = 0xff;
                mChessManualInfo.cbUniteID = pTargetChessItem.cbChessID;
                mChessManualInfo.cbUniteChess = pTargetChessItem.cbChess;
            }
            m_ChessManualInfo = mChessManualInfo;

            m_wStepCount[pSourceChessItem.cbColor - 1]++;
            m_pItemLately[pSourceChessItem.cbColor - 1] = pSourceChessItem;

            pSourceChessItem.cbXPos = cbXTargetPos;
            pSourceChessItem.cbYPos = cbYTargetPos;

            // The source is cleared before the target is filled, so the piece stays on the board
            // even if both squares are the same.
            m_ChessBoard[cbXSourcePos, cbYSourcePos] = null;
            m_ChessBoard[cbXTargetPos, cbYTargetPos] = pSourceChessItem;

            return pTargetChessItem;
        }

        /// <summary>
        /// Judges one move by piece type, colour and blocking pieces; the piece must be on the
        /// board, because its coordinates index m_ChessBoard. A target holding a same-colour piece
        /// is refused. That rule also refuses a zero-length move, since the piece occupies its own
        /// square.
        /// </summary>
        public bool IsWalkLegality(tagChessItem pSourceChessItem, byte cbXTargetPos, byte cbYTargetPos)
        {
            ///变量定义
            byte cbXSourcePos = pSourceChessItem.cbXPos;
            byte cbYSourcePos = pSourceChessItem.cbYPos;

            tagChessItem mChessItem = m_ChessBoard[cbXTargetPos, cbYTargetPos];
            if (mChessItem != null)
            {
                if (mChessItem.cbColor == pSourceChessItem.cbColor)
                    return false;
            }

            switch (pSourceChessItem.cbChess)
            {
                case CHESS_GENERAL: //帅 将
                    {
                        byte cbExcursionX = GetExcursion(cbXSourcePos, cbXTargetPos);
                        byte cbExcursionY = GetExcursion(cbYSourcePos, cbYTargetPos);
                        //老 将 Ｄ 将
                        if (mChessItem != null && mChessItem.cbChess == CHESS_GENERAL)
                        {
                            // When the target is the other general, the move is allowed along one
                            // column with nothing between, regardless of the palace limits below.
                            // IsChessDanger therefore counts facing generals as an attack.
                            if (cbXSourcePos != cbXTargetPos)
                                return false;

                            if (ObstructAnalyse(cbXSourcePos, cbYSourcePos, cbXTargetPos, cbYTargetPos))
                                return false;

                            return true;
                        }
                        // Otherwise the general keeps to columns 3 to 5 and to rows 7 to 9 for
                        // black or 0 to 2 for white. It moves one square straight; a step with
                        // both offsets equal to 1 is refused.
                        if (cbXTargetPos < 3 || cbXTargetPos > 5)
                            return false;
                        if (cbExcursionX > 1 || cbExcursionY > 1)
                            return false;
                        if (1 == cbExcursionX && 1 == cbExcursionY)
                            return false;
                        if (BLACK_CHESS == pSourceChessItem.cbColor && cbYTargetPos < 7)
                            return false;
                        if (WHITE_CHESS == pSourceChessItem.cbColor && cbYTargetPos > 2)
                            return false;

                        break;
                    }
                case CHESS_KAVASS:  //仕(士) 
                    {
                        byte cbExcursionX = GetExcursion(cbXSourcePos, cbXTargetPos);
                        byte cbExcursionY = GetExcursion(cbYSourcePos, cbYTargetPos);

                        if (1 != cbExcursionX || 1 != cbExcursionY)
                            return false;
                        if (cbXTargetPos < 3 || cbXTargetPos > 5)
                            return false;
                        if (BLACK_CHESS == pSourceChessItem.cbColor && cbYTargetPos < 7)
                            return false;
                        if (WHITE_CHESS == pSourceChessItem.cbColor && cbYTargetPos > 2)
                            return false;

                        break;
                    }
                case CHESS_ELEPHANT:  //相(象) 
                    {
                        byte cbExcursionX = GetExcursion(cbXSourcePos, cbXTargetPos);
                        byte cbExcursionY = GetExcursion(cbYSourcePos, cbYTargetPos);

                        // Exactly two squares diagonally, on its own half (black rows 5 to 9,
                        // white 0 to 4). Any piece on the midpoint blocks the move, for example
                        // (3,8) when moving from (2,9) to (4,7).
                        if (2 != cbExcursionX || 2 != cbExcursionY)
                            return false;
                        if (BLACK_CHESS == pSourceChessItem.cbColor && cbYTargetPos < 5)
                            return false;
                        if (WHITE_CHESS == pSourceChessItem.cbColor && cbYTargetPos > 4)
                            return false;
                        if (null != m_ChessBoard[(cbXSourcePos + cbXTargetPos) / 2, (cbYSourcePos + cbYTargetPos) / 2])
                            return false;

                        break;
                    }
                case CHESS_HORSE: //马
                    {
                        byte cbExcursionX = GetExcursion(cbXSourcePos, cbXTargetPos);
                        byte cbExcursionY = GetExcursion(cbYSourcePos, cbYTargetPos);

                        if (!(1 == cbExcursionX && 2 == cbExcursionY) &&
                            !(2 == cbExcursionX && 1 == cbExcursionY))
                        {
                            return false;
                        }
                        // The blocking square is one step from the source along the long side. For
                        // (1,9) to (2,7) the offsets are 1 and 2, so x stays 1 and y becomes
                        // (9+7)/2 = 8, which checks (1,8).
                        byte nExcursionPosX = (byte)((1 == cbExcursionX) ?
                                    cbXSourcePos : (cbXSourcePos + cbXTargetPos) / 2);
                        byte nExcursionPosY = (byte)((1 == cbExcursionY) ?
                                    cbYSourcePos : (cbYSourcePos + cbYTargetPos) / 2);


                        if (null != m_ChessBoard[nExcursionPosX, nExcursionPosY])
                            return false;

                        break;
                    }
                case CHESS_ROOK:  //车
                    {
                        if (cbXSourcePos != cbXTargetPos && cbYSourcePos != cbYTargetPos)
                            return false;

                        if (ObstructAnalyse(cbXSourcePos, cbYSourcePos, cbXTargetPos, cbYTargetPos))
                            return false;

                        break;
                    }
                case CHESS_CANNON:  //炮
                    {
                        if (cbXSourcePos != cbXTargetPos && cbYSourcePos != cbYTargetPos)
                            return false;
                        // A capture walks toward the target counting the pieces in between.
                        // Exactly one piece returns true; reaching the target with none returns
                        // false; meeting a second piece returns false at once.
                        if (null != mChessItem)
                        {
                            int nDeltaX = 0;
                            int nDeltaY = 0;

                            if (cbXTargetPos != cbXSourcePos)
                                nDeltaX = cbXTargetPos > cbXSourcePos ? 1 : -1;

                            if (cbYTargetPos != cbYSourcePos)
                                nDeltaY = cbYTargetPos > cbYSourcePos ? 1 : -1;

                            Boolean bObstruct = false;
                            do
                            {
                                // In the default unchecked context, casting -1 to byte gives 255,
                                // and adding it wraps round to one less. The walk therefore works
                                // in both directions, here and in ObstructAnalyse.
                                cbXSourcePos += (byte)nDeltaX;
                                cbYSourcePos += (byte)nDeltaY;
                                if (cbXSourcePos == cbXTargetPos && cbYSourcePos == cbYTargetPos)
                                    return bObstruct;
                                if (null != m_ChessBoard[cbXSourcePos, cbYSourcePos])
                                {
                                    if (bObstruct) return false;
                                    else bObstruct = true;

                                }
                            } while (true);
                        }

                        // Without a capture the cannon moves like the rook. Any capture has
                        // already returned inside the block above, so these coordinates are still
                        // the original ones.
                        if (ObstructAnalyse(cbXSourcePos, cbYSourcePos, cbXTargetPos, cbYTargetPos))
                            return false;

                        break;
                    }
                case CHESS_SOLDIER: //兵(卒)
                    {
                        byte cbExcursionX = GetExcursion(cbXSourcePos, cbXTargetPos);
                        byte cbExcursionY = GetExcursion(cbYSourcePos, cbYTargetPos);

                        // Black advances toward lower y. On rows 5 to 9 it may only move one row
                        // forward in its column. From row 4 down it may also step one square
                        // sideways, but never back or diagonally. For example, (0,6) to (0,5)
                        // passes and (0,6) to (1,6) fails.
                        if (BLACK_CHESS == pSourceChessItem.cbColor)
                        {
                            if (cbYSourcePos >= 5)
                            {
                                if (cbXSourcePos != cbXTargetPos)
                                    return false;
                                if (cbYSourcePos - 1 != cbYTargetPos)
                                    return false;
                            }
                            else
                            {
                                if (cbYTargetPos > cbYSourcePos)
                                    return false;
                                if (cbExcursionX > 1 || cbExcursionY > 1)
                                    return false;
                                if (0 != cbExcursionX && 0 != cbExcursionY)
                                    return false;
                            }
                        }
                        else
                        {
                            // White mirrors this toward higher y, treating rows 0 to 4 as its own
                            // side.
                            if (cbYSourcePos <= 4)
                            {
                                if (cbXSourcePos != cbXTargetPos)
                                    return false;
                                if (cbYSourcePos + 1 != cbYTargetPos)
                                    return false;
                            }
                            else
                            {
                                if (cbYTargetPos < cbYSourcePos)
                                    return false;
                                if (cbExcursionX > 1 || cbExcursionY > 1)
                                    return false;
                                if (0 != cbExcursionX && 0 != cbExcursionY)
                                    return false;
                            }
                        }
                        break;
                    }
                default:
                    {
                        return false;
                    }
            }
            return true;
        }

        /// <summary>
        /// True once the given colour's general is captured; any colour other than BLACK_CHESS
        /// reads the white general.
        /// </summary>
        public bool IsGameFinish(byte cbColor)
        {
            // Index 4 is the general, as set by ResetChessBoard. The colour has lost once it is
            // off the board.
            tagChessItem pChessItem = m_ChessItem[
                cbColor == BLACK_CHESS ? 0 : 1,
                4];

            return 0xFF == pChessItem.cbXPos && 0xFF == pChessItem.cbYPos;
        }

        /// <summary>
        /// True when the given colour's general stands where an opposing piece could legally move.
        /// The first lookup reads the opposing general and the second the colour's own; if either
        /// has been captured, the result is false.
        /// </summary>
        public bool IsKingDanger(byte cbColor)
        {
            tagChessItem pChessItem = m_ChessItem[
                cbColor == BLACK_CHESS ? 1 : 0,
                4];
            if (0xFF == pChessItem.cbXPos || 0xFF == pChessItem.cbYPos)
                return false;

            pChessItem = m_ChessItem[
                cbColor == BLACK_CHESS ? 0 : 1,
                4];

            if (0xFF == pChessItem.cbXPos || 0xFF == pChessItem.cbYPos)
                return false;

            return IsChessDanger(pChessItem.cbXPos, pChessItem.cbYPos);
        }

        /// <summary>
        /// Reads the piece on the square and tries every uncaptured piece of the other colour
        /// against it, stopping at the first that could move there. An empty square gives false,
        /// since the attacking colour comes from the occupant.
        /// </summary>
        public bool IsChessDanger(byte cbXTargetPos, byte cbYTargetPos)
        {
            tagChessItem mChessItem = m_ChessBoard[cbXTargetPos, cbYTargetPos];
            if (null == mChessItem)
                return false;

            ///遍历棋子
            byte cbColor = (byte)(mChessItem.cbColor == BLACK_CHESS ? 1 : 0);
            for (byte i = 0; i < 16; i++)
            {
                tagChessItem pSourceChessItem = m_ChessItem[cbColor, i];

                if (0xFF == pSourceChessItem.cbXPos
                    || 0xFF == pSourceChessItem.cbYPos)
                    continue;

                if (IsWalkLegality(pSourceChessItem, cbXTargetPos, cbYTargetPos))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Subtracts the smaller coordinate from the larger so the byte never goes negative; 2 and
        /// 7 give 5 in either order.
        /// </summary>
        private byte GetExcursion(byte cbSourcePos, byte cbTargetPos)
        {
            return cbSourcePos > cbTargetPos ? (byte)(cbSourcePos - cbTargetPos) : (byte)(cbTargetPos - cbSourcePos);
        }

        public byte GetColorIndex(byte cbChessColor)
        {
            return BLACK_CHESS == cbChessColor ? (byte)0 : (byte)1;
        }

        /// <summary>
        /// True when a piece stands strictly between source and target, false when the path is
        /// clear. Source and target must share a row or column, as the rook, cannon and
        /// facing-general callers ensure. For example, a rook from (0,9) to (0,5) passes two empty
        /// squares, meets a soldier at (0,6) and returns true.
        /// </summary>
        private Boolean ObstructAnalyse(byte cbXSourcePos, byte cbYSourcePos, byte cbXTargetPos, byte cbYTargetPos)
        {

            int nDeltaX = 0;
            int nDeltaY = 0;
            if (cbXTargetPos != cbXSourcePos)
            {
                nDeltaX = cbXTargetPos > cbXSourcePos ? 1 : -1;
            }
            if(cbYTargetPos != cbYSourcePos)
            {
                nDeltaY = cbYTargetPos > cbYSourcePos ? 1 : -1;
            }

            do
            {
                cbXSourcePos += (byte)nDeltaX;
                cbYSourcePos += (byte)nDeltaY;
                // Position is compared before the board is read, so the target's own occupant
                // never counts as a block.
                if (cbXSourcePos == cbXTargetPos && cbYSourcePos == cbYTargetPos)
                    return false;
            } while (null == m_ChessBoard[cbXSourcePos, cbYSourcePos]);

            return true;
        }
    }
}
