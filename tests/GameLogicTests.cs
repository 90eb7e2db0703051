/*
 * Checks GameLogic's Xiangqi rules: the opening layout, move legality for each kind of piece,
 * capture bookkeeping in MoveChess, step counts, check detection and game end. Most cases build a
 * bare position with Board and ask IsWalkLegality about one move. Files run x 0 to 8; Black's back
 * rank is y 9 and White's is y 0. xUnit runs the tests of the serial collection one at a time.
 */
using System.Linq;
using Logic;
using Xunit;

namespace Tests
{
    [Collection("serial")]
    public class GameLogicTests
    {
        /// <summary>
        /// Slots in one colour's row of m_ChessItem; Walk puts its blockers in the other colour's
        /// slots 9, 10, 11 and so on.
        /// </summary>
        const int General = 4, Kavass = 3, Elephant = 2, Horse = 1, Rook = 0, Soldier = 9, Cannon = 14;
        /// <summary>
        /// The tests use colour minus one as the row of m_ChessItem and 3 minus a colour as the
        /// other side.
        /// </summary>
        const byte B = GameLogic.BLACK_CHESS, W = GameLogic.WHITE_CHESS;

        static GameLogic Opening()
        {
            var g = new GameLogic();
            g.ResetChessBoard();
            return g;
        }

        /// <summary>
        /// Moves every piece to 0xFF, the off-board mark, then places only the listed ones; a
        /// negative x leaves a piece off, so InlineData can switch an optional piece on or off.
        /// SwitchPlayChessBoard then rebuilds the grid that GetChessItem reads.
        /// </summary>
        static GameLogic Board(params (int color, int index, int x, int y)[] pieces)
        {
            var g = Opening();
            foreach (var item in g.m_ChessItem)
                item.cbXPos = item.cbYPos = 0xFF;
            foreach (var (color, index, x, y) in pieces.Where(p => p.x >= 0))
                (g.m_ChessItem[color - 1, index].cbXPos, g.m_ChessItem[color - 1, index].cbYPos) = ((byte)x, (byte)y);
            g.SwitchPlayChessBoard();
            return g;
        }

        static bool Legal(GameLogic g, int x, int y, int tx, int ty) =>
            g.IsWalkLegality(g.GetChessItem((byte)x, (byte)y), (byte)tx, (byte)ty);

        /// <summary>
        /// Blockers is a flat list of x, y pairs, each pair becoming an enemy piece, so a blocker
        /// on the target square turns the move into a capture. Example: B with {1, 8} adds White's
        /// slot 9 at (1, 8).
        /// </summary>
        static bool Walk(int color, int index, int x, int y, int tx, int ty, int[] blockers)
        {
            var pieces = Enumerable.Range(0, blockers.Length / 2)
                .Select(k => (3 - color, 9 + k, blockers[2 * k], blockers[2 * k + 1])).Prepend((color, index, x, y));
            return Legal(Board(pieces.ToArray()), x, y, tx, ty);
        }

        [Theory]
        [InlineData(B, 9, 7, 6)]
        [InlineData(W, 0, 2, 3)]
        public void ResetLaysOutEachSideWithGeneralAtIndexFour(byte c, int back, int cannons, int soldiers)
        {
            var g = Opening();
            string Row(int y) => string.Concat(Enumerable.Range(0, 9).Select(x =>
                g.GetChessItem((byte)x, (byte)y) is { } p && p.cbColor == c ? p.cbChess.ToString() : "."));
            // The digits are cbChess values: the general, kind 1, stands on file 4 with kinds 2 to
            // 5 outward, the cannons on files 1 and 7, and the soldiers on the even files.
            Assert.Equal("543212345", Row(back));
            Assert.Equal(".6.....6.", Row(cannons));
            Assert.Equal("7.7.7.7.7", Row(soldiers));
            Assert.Same(g.GetChessItem(4, (byte)back), g.m_ChessItem[c - 1, General]);
            Assert.Equal(32, g.m_ChessBoard.Cast<tagChessItem>().Count(p => p != null));
            foreach (var item in g.m_ChessItem)
                Assert.Same(item, g.GetChessItem(item.cbXPos, item.cbYPos));
        }

        /// <summary>
        /// The palace is files 3 to 5, ranks 7 to 9 for Black and 0 to 2 for White, and the only
        /// legal move is one orthogonal step.
        /// </summary>
        [Theory]
        [InlineData(B, 4, 9, 4, 8, true)]
        [InlineData(B, 4, 8, 3, 8, true)]
        [InlineData(B, 4, 8, 5, 7, false)]
        [InlineData(B, 4, 9, 4, 7, false)]
        [InlineData(B, 4, 7, 4, 6, false)]
        [InlineData(B, 3, 8, 2, 8, false)]
        [InlineData(W, 4, 0, 4, 1, true)]
        [InlineData(W, 4, 2, 4, 3, false)]
        [InlineData(W, 5, 1, 6, 1, false)]
        public void GeneralStepsOrthogonallyInsidePalace(int c, int x, int y, int tx, int ty, bool ok) =>
            Assert.Equal(ok, Walk(c, General, x, y, tx, ty, new int[0]));

        /// <summary>
        /// Only when both generals share a file with nothing between them may the Black general
        /// move onto the White one, and then both sides count as in danger; different files, or a
        /// Black soldier at (wx, 5), prevent it.
        /// </summary>
        [Theory]
        [InlineData(4, 4, false, true)]
        [InlineData(4, 4, true, false)]
        [InlineData(3, 4, false, false)]
        public void FacingGeneralsOnOpenFileAttackEachOther(int bx, int wx, bool blocked, bool ok)
        {
            var g = Board((B, General, bx, 9), (W, General, wx, 0), (B, Soldier, blocked ? wx : -1, 5));
            Assert.Equal(ok, Legal(g, bx, 9, wx, 0));
            Assert.Equal(ok, g.IsKingDanger(B));
            Assert.Equal(ok, g.IsKingDanger(W));
        }

        [Theory]
        [InlineData(B, 4, 8, 3, 9, true)]
        [InlineData(B, 4, 8, 4, 7, false)]
        [InlineData(B, 4, 7, 3, 6, false)]
        [InlineData(B, 3, 7, 2, 8, false)]
        [InlineData(W, 4, 1, 5, 0, true)]
        [InlineData(W, 4, 2, 3, 3, false)]
        public void KavassStepsDiagonallyInsidePalace(int c, int x, int y, int tx, int ty, bool ok) =>
            Assert.Equal(ok, Walk(c, Kavass, x, y, tx, ty, new int[0]));

        /// <summary>
        /// The elephant moves two squares diagonally, stays on its own side (Black y 5 to 9, White
        /// y 0 to 4) and needs an empty midpoint; a piece at (3, 8) blocks (2, 9) to (4, 7).
        /// </summary>
        [Theory]
        [InlineData(B, 2, 9, 4, 7, true)]
        [InlineData(B, 4, 7, 2, 5, true)]
        [InlineData(B, 2, 9, 4, 9, false)]
        [InlineData(B, 2, 5, 4, 3, false)]
        [InlineData(B, 2, 9, 4, 7, false, 3, 8)]
        [InlineData(W, 2, 0, 4, 2, true)]
        [InlineData(W, 2, 4, 4, 6, false)]
        [InlineData(W, 2, 0, 0, 2, false, 1, 1)]
        public void ElephantMovesTwoDiagonallyOnOwnSideWithFreeEye(int c, int x, int y, int tx, int ty, bool ok, params int[] blockers) =>
            Assert.Equal(ok, Walk(c, Elephant, x, y, tx, ty, blockers));

        /// <summary>
        /// The square of the orthogonal first step must be empty: from (1, 9), a piece at (1, 8)
        /// blocks (2, 7) but not (3, 8), whose leg is (2, 9).
        /// </summary>
        [Theory]
        [InlineData(1, 9, 2, 7, true)]
        [InlineData(1, 9, 3, 8, true)]
        [InlineData(1, 9, 2, 8, false)]
        [InlineData(1, 9, 2, 7, false, 1, 8)]
        [InlineData(1, 9, 3, 8, true, 1, 8)]
        [InlineData(4, 5, 3, 3, false, 4, 4)]
        [InlineData(4, 5, 2, 6, false, 3, 5)]
        public void HorseMovesInLShapeUnlessLegBlocked(int x, int y, int tx, int ty, bool ok, params int[] blockers) =>
            Assert.Equal(ok, Walk(B, Horse, x, y, tx, ty, blockers));

        [Theory]
        [InlineData(0, 9, 0, 0, true)]
        [InlineData(0, 9, 1, 8, false)]
        [InlineData(0, 9, 0, 9, false)]
        [InlineData(0, 9, 0, 5, true, 0, 5)]
        [InlineData(0, 9, 0, 0, false, 0, 5)]
        [InlineData(4, 4, 0, 4, false, 2, 4)]
        [InlineData(4, 4, 4, 9, false, 4, 6)]
        public void RookMovesAlongClearLine(int x, int y, int tx, int ty, bool ok, params int[] blockers) =>
            Assert.Equal(ok, Walk(B, Rook, x, y, tx, ty, blockers));

        /// <summary>
        /// The cannon moves like a rook but captures over exactly one piece: (1, 7) onto an enemy
        /// at (1, 0) fails with no screen, works with one at (1, 2), and fails again with a second
        /// at (1, 4).
        /// </summary>
        [Theory]
        [InlineData(1, 7, 1, 3, true)]
        [InlineData(1, 7, 2, 6, false)]
        [InlineData(1, 7, 1, 3, false, 1, 5)]
        [InlineData(1, 7, 1, 0, false, 1, 0)]
        [InlineData(1, 7, 1, 0, true, 1, 0, 1, 2)]
        [InlineData(1, 7, 1, 0, false, 1, 0, 1, 2, 1, 4)]
        [InlineData(7, 7, 1, 7, true, 1, 7, 4, 7)]
        public void CannonMovesFreelyButCapturesOverExactlyOneScreen(int x, int y, int tx, int ty, bool ok, params int[] blockers) =>
            Assert.Equal(ok, Walk(B, Cannon, x, y, tx, ty, blockers));

        /// <summary>
        /// Black advances toward y 0 and has crossed the river at y 4 or below; White advances
        /// toward y 9 and has crossed from y 5. Sideways steps need the crossing, and backward,
        /// diagonal and double steps fail.
        /// </summary>
        [Theory]
        [InlineData(B, 4, 6, 4, 5, true)]
        [InlineData(B, 4, 5, 3, 5, false)]
        [InlineData(B, 4, 6, 4, 4, false)]
        [InlineData(B, 4, 4, 3, 4, true)]
        [InlineData(B, 4, 4, 4, 5, false)]
        [InlineData(B, 4, 4, 3, 3, false)]
        [InlineData(W, 4, 3, 4, 4, true)]
        [InlineData(W, 4, 4, 5, 4, false)]
        [InlineData(W, 4, 5, 5, 5, true)]
        [InlineData(W, 4, 5, 4, 4, false)]
        public void SoldierAdvancesAndMovesSidewaysOnlyAcrossRiver(int c, int x, int y, int tx, int ty, bool ok) =>
            Assert.Equal(ok, Walk(c, Soldier, x, y, tx, ty, new int[0]));

        /// <summary>
        /// The White case shows the move itself is legal, so the Black case fails only because the
        /// target holds the mover's own colour.
        /// </summary>
        [Theory]
        [InlineData(Rook, 0, 9, 0, 5)]
        [InlineData(Horse, 1, 9, 2, 7)]
        [InlineData(Elephant, 2, 9, 4, 7)]
        [InlineData(Kavass, 3, 9, 4, 8)]
        [InlineData(General, 4, 9, 4, 8)]
        [InlineData(Soldier, 4, 6, 4, 5)]
        public void TargetHoldingOwnPieceIsIllegal(int index, int x, int y, int tx, int ty)
        {
            Assert.True(Legal(Board((B, index, x, y), (W, 13, tx, ty)), x, y, tx, ty));
            Assert.False(Legal(Board((B, index, x, y), (B, 13, tx, ty)), x, y, tx, ty));
        }

        [Fact]
        public void MoveChessUpdatesBoardAndReturnsCapturedPieceMarkedOffBoard()
        {
            var g = Opening();
            var cannon = g.GetChessItem(1, 7);
            var horse = g.m_ChessItem[1, Horse];
            Assert.Null(g.MoveChess(1, 7, 1, 3));
            Assert.Same(horse, g.MoveChess(1, 3, 1, 0));
            var record = g.m_ChessManualInfo;
            Assert.Equal((cannon.cbChessID, B, GameLogic.CHESS_CANNON, 1, 3, 1, 0, horse.cbChessID, GameLogic.CHESS_HORSE),
                (record.cbSourceID, record.cbSourceColor, record.cbSourceChess, record.cbXSourceChessPos, record.cbYSourceChessPos,
                 record.cbXTargetChessPos, record.cbYTargetChessPos, record.cbUniteID, record.cbUniteChess));
            Assert.Equal((0xFF, 0xFF), (horse.cbXPos, horse.cbYPos));
            Assert.Equal((1, 0), (cannon.cbXPos, cannon.cbYPos));
            Assert.Same(cannon, g.GetChessItem(1, 0));
            Assert.Null(g.GetChessItem(1, 7));
            Assert.Null(g.GetChessItem(1, 3));
        }

        /// <summary>
        /// Counts follow the colour of the moved piece and belong to each GameLogic, as the move in
        /// the second game shows.
        /// </summary>
        [Fact]
        public void StepCountsArePerColourPerGameAndClearedByReset()
        {
            var g = Opening();
            g.MoveChess(0, 9, 0, 8);
            g.MoveChess(0, 0, 0, 1);
            g.MoveChess(0, 8, 0, 7);
            Assert.Equal((2, 1), (g.GetStepCount(B), g.GetStepCount(W)));
            var other = Opening();
            other.MoveChess(0, 9, 0, 8);
            Assert.Equal((2, 1), (g.GetStepCount(B), g.GetStepCount(W)));
            g.ResetChessBoard();
            Assert.Equal((0, 0), (g.GetStepCount(B), g.GetStepCount(W)));
        }

        /// <summary>
        /// M mirrors ranks for White. The own general stands on file 4 and the enemy general on
        /// file 3, so the generals never face; the enemy rook is at (rx, ry), and an own soldier is
        /// at (4, blockY) unless blockY is -1. For Black: a rook at (4, 2) or on rank 9 endangers,
        /// while a soldier at (4, 6) or a rook at (3, 5) does not.
        /// </summary>
        [Theory]
        [InlineData(B, 4, 2, -1, true)]
        [InlineData(B, 0, 9, -1, true)]
        [InlineData(B, 4, 2, 6, false)]
        [InlineData(B, 3, 5, -1, false)]
        [InlineData(W, 4, 2, -1, true)]
        [InlineData(W, 4, 2, 6, false)]
        public void RookOnOpenLineEndangersGeneral(int c, int rx, int ry, int blockY, bool danger)
        {
            int M(int y) => c == B ? y : 9 - y;
            var g = Board((c, General, 4, M(9)), (3 - c, General, 3, M(0)), (3 - c, Rook, rx, M(ry)), (c, Soldier, blockY < 0 ? -1 : 4, M(blockY)));
            Assert.Equal(danger, g.IsChessDanger(4, (byte)M(9)));
            Assert.Equal(danger, g.IsKingDanger((byte)c));
            Assert.False(g.IsKingDanger((byte)(3 - c)));
        }

        /// <summary>
        /// IsChessDanger sees the attacked square, but IsKingDanger stays false because White has
        /// no general on the board.
        /// </summary>
        [Fact]
        public void KingDangerNeedsEnemyGeneralOnBoard()
        {
            var g = Board((B, General, 4, 9), (W, Rook, 4, 2));
            Assert.True(g.IsChessDanger(4, 9));
            Assert.False(g.IsKingDanger(B));
        }

        /// <summary>
        /// MoveChess carries out even this move, which no rook could make, so the general is
        /// captured in one call.
        /// </summary>
        [Theory]
        [InlineData(W, 0, 9, 4, 0)]
        [InlineData(B, 0, 0, 4, 9)]
        public void GameFinishesWhenGeneralIsCaptured(byte loser, int rx, int ry, int gx, int gy)
        {
            var g = Opening();
            Assert.False(g.IsGameFinish(loser));
            g.MoveChess((byte)rx, (byte)ry, (byte)gx, (byte)gy);
            Assert.True(g.IsGameFinish(loser));
            Assert.False(g.IsGameFinish((byte)(3 - loser)));
        }

        /// <summary>
        /// Item positions edited directly reach the grid only through SwitchPlayChessBoard: the
        /// rook is found at (0, 5), (0, 9) is empty, and the off-board White rook no longer fills
        /// (0, 0).
        /// </summary>
        [Fact]
        public void SwitchRebuildsBoardFromItemsAndSkipsCaptured()
        {
            var g = Opening();
            var rook = g.m_ChessItem[0, Rook];
            rook.cbYPos = 5;
            g.m_ChessItem[1, Rook].cbXPos = g.m_ChessItem[1, Rook].cbYPos = 0xFF;
            g.SwitchPlayChessBoard();
            Assert.Same(rook, g.GetChessItem(0, 5));
            Assert.Null(g.GetChessItem(0, 9));
            Assert.Null(g.GetChessItem(0, 0));
        }
    }
}
