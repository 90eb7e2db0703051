/*
 * Drives the game's screens without any server, through the Play helper's scripted commands
 * ("send", "toggle", "key", "mouse", "show", "hide") and frame pumping, then checks the scene,
 * saved preferences, printed output and private state of the five-in-a-row screen. Play.NewScene
 * rebuilds the scene for each test, so every test starts at the login screen, and Play.Until polls
 * a condition while frames advance. The class shares the "serial" collection with the online tests
 * because they all use the one global scene, PlayerPrefs, environment and output log. Private
 * fields are read with Play.Field and written by reflection to set up board positions and
 * timeouts.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("serial")]
    public class OfflineJobTests
    {
        [Fact]
        public void StartShowsTheLoginOnlyAndRestoresTheMusic()
        {
            // The callback sets the preferences before the scene starts, so what the test checks
            // is what startup reads back: the switch saved as "off" and a volume of 0.25.
            Play.NewScene(() =>
            {
                PlayerPrefs.SetString("xq_music_switch", "off");
                PlayerPrefs.SetString("xq_music", "0.25");
            });
            // Only these four roots may be active at start; the ordinal sort makes the comparison
            // independent of the order Engine.Roots returns them in.
            Assert.Equal(new[] { "GameEngine", "Panel", "UIManager", "scene_login" },
                Engine.Roots.Where(o => o.activeSelf).Select(o => o.name).OrderBy(n => n, System.StringComparer.Ordinal));
            // With the switch saved as "off", the sound toggle is expected to be checked while the
            // music stays stopped, so a checked toggle goes with silence here.
            Assert.True(GameObject.Find("scene_login/check_sound").GetComponent<UIToggle>().value);
            AudioSource music = GameObject.Find("Panel").GetComponent<AudioSource>();
            Assert.False(music.isPlaying);
            Assert.Equal(0.25f, music.volume);
            Assert.Null(Engine.LastError);
        }

        [Fact]
        public void AboutOpensAndCloses()
        {
            Play.NewScene();
            // The about box starts hidden, is opened by OnAboutIvk and is closed by OnOkIvk on the
            // same login screen.
            Assert.False(Play.Shown("scene_login/about"));
            Play.Do("send scene_login OnAboutIvk");
            Assert.True(Play.Shown("scene_login/about"));
            Play.Do("send scene_login OnOkIvk");
            Assert.False(Play.Shown("scene_login/about"));
        }

        /// <summary>
        /// Each row names the screen that handles the switch, the path of its toggle and the object
        /// whose AudioSource plays; the net game screen has its own source rather than the shared
        /// one on Panel.
        /// </summary>
        [Theory]
        [InlineData("scene_login", "scene_login/check_sound", "Panel")]
        [InlineData("scene_server", "scene_server/check_sound", "Panel")]
        [InlineData("scene_netgame", "scene_netgame/dlg_title_bar/check_sound", "scene_netgame")]
        public void SoundSwitchSavesAndPlaysOrPauses(string screen, string toggle, string music)
        {
            Play.NewScene();
            AudioSource source = GameObject.Find(music).GetComponent<AudioSource>();
            // Music is started by hand first, so the first toggle must pause it and save "off",
            // and the second must save "on" and play again.
            source.Play();
            Play.Do("toggle " + toggle, "send " + screen + " OnBtnSoundIvk");
            Assert.Equal("off", PlayerPrefs.GetString("xq_music_switch", ""));
            Assert.False(source.isPlaying);
            Play.Do("toggle " + toggle, "send " + screen + " OnBtnSoundIvk");
            Assert.Equal("on", PlayerPrefs.GetString("xq_music_switch", ""));
            Assert.True(source.isPlaying);
        }

        [Fact]
        public void HelpReturnsWhereItWasOpenedAndEscapeLeavesIt()
        {
            Play.NewScene();
            Play.Do("send scene_login OnHelpIvk");
            Assert.True(Play.Shown("scene_help"));
            Play.Do("send scene_help OnBackIvk");
            Assert.True(Play.Shown("scene_login"));

            // Help opened from the server screen must go back there rather than to login, so the
            // help screen has to remember which screen it came from.
            Play.Do("send scene_server OnHelpIvk", "send scene_help OnBackIvk");
            Assert.True(Play.Shown("scene_server"));
            Assert.False(Play.Shown("scene_help"));

            // Escape on the help screen acts like its back button: help is left and the screen
            // that opened it shows again.
            Play.Do("send scene_server OnHelpIvk", "key Escape");
            Assert.False(Play.Shown("scene_help"));
            Assert.True(Play.Shown("scene_server"));
        }

        /// <summary>
        /// The button prints only "quit"; Escape prints an "android ndExit" line before "quit".
        /// </summary>
        [Theory]
        [InlineData("send scene_login OnExitIvk", "quit")]
        [InlineData("key Escape", "android ndExit")]
        public void ExitQuits(string action, string first)
        {
            Play.NewScene();
            Play.Do(action);
            // Distinct turns { "quit", "quit" } into one element, so the button case expects a
            // single "quit" line and no android line, while the Escape case expects exactly the
            // two lines in that order.
            Assert.Equal(new[] { first, "quit" }.Distinct(), Play.Output.ToString().Split('\n').Select(l => l.Trim()).Where(l => l == "quit" || l.StartsWith("android")));
        }

        [Fact]
        public void FiveInARowPlaysToAWinAndStartsANewGame()
        {
            Play.NewScene();
            Play.Do("hide scene_login", "show scene_singlegame");
            UISinglegame game = GameObject.Find("scene_singlegame").GetComponent<UISinglegame>();
            // A new game gets a new Chessboard array, so holding the old reference and comparing
            // references tells when a win has started the next game.
            int[] board = Play.Field<int[]>(game, "Chessboard");
            while (Play.Field<int[]>(game, "Chessboard") == board)
            {
                // Waits until it is the player's turn or the board has already been replaced; the
                // replaced case ends the loop.
                Assert.True(Play.Until(() => Play.Field<bool>(game, "Piece_chance") || Play.Field<int[]>(game, "Chessboard") != board));
                if (Play.Field<int[]>(game, "Chessboard") != board)
                    break;
                // Five down a column: the first column window with no stone of the computer's.
                int mine = Play.Field<int>(game, "piece_count") % 2 == 1 ? 1 : 2;
                // The board is 15 by 15, stored row by row in 225 cells. Starts run from 0 to 164
                // so that c + 4 * 15, at most 224, stays inside the array. Example: start 7 covers
                // cells 7, 22, 37, 52 and 67 of one column.
                int start = Enumerable.Range(0, 165).First(c => Enumerable.Range(0, 5).All(i => board[c + i * 15] != 3 - mine));
                int cell = Enumerable.Range(0, 5).Select(i => start + i * 15).First(c => board[c] == 0);
                // Pieces are named from 1, hence cell + 1. The first tap only zooms in (see the
                // zoom test), and the second places the stone.
                Play.Do("send scene_singlegame OnPieceIvk scene_singlegame/board/piece" + (cell + 1),
                        "send scene_singlegame OnPieceIvk scene_singlegame/board/piece" + (cell + 1));
                // board is still the live array of the current game, so this proves the tap placed
                // the player's stone in the chosen cell.
                Assert.Equal(mine, board[cell]);
            }
            // The win is expected to have printed exactly two lines containing this run of W
            // characters.
            Assert.Equal(2, Play.Output.ToString().Split('\n').Count(l => l.Contains("WWWWWWWWWWWWWW")));
            // The computer's reply to the winning move is dropped: seen when the new game gives the
            // player the first move. Until then, another quick win.
            for (int round = 0; round < 20 && Play.Field<int>(game, "Piece_choice") != 1; round++)
            {
                Assert.True(Play.Until(() => Play.Field<bool>(game, "Piece_chance")));
                // Cells 0 to 3 of the top row are filled with the player's stones directly in the
                // live array, so tapping cell 4 (piece5) gives five in a row and a quick win.
                int[] now = Play.Field<int[]>(game, "Chessboard");
                int mine = Play.Field<int>(game, "piece_count") % 2 == 1 ? 1 : 2;
                for (int c = 0; c < 4; c++)
                    now[c] = mine;
                Play.Do("send scene_singlegame OnPieceIvk scene_singlegame/board/piece5", "send scene_singlegame OnPieceIvk scene_singlegame/board/piece5");
                // Success is seen as the array being replaced by the next game's board.
                Assert.True(Play.Until(() => Play.Field<int[]>(game, "Chessboard") != now));
            }
            // When the player moves first, the computer must not place a stone by itself:
            // piece_count must stay at 0 for the whole 2500 wait, so Until returning false is the
            // expected result.
            Assert.False(Play.Until(() => Play.Field<int>(game, "piece_count") > 0, 2500));
            Assert.Null(Engine.LastError);
        }

        [Fact]
        public void FiveInARowZoomsPansWhileZoomedAndGoesBack()
        {
            Play.NewScene();
            Play.Do("hide scene_login", "show scene_singlegame");
            UISinglegame game = GameObject.Find("scene_singlegame").GetComponent<UISinglegame>();
            Assert.True(Play.Until(() => Play.Field<bool>(game, "Piece_chance")));
            Transform panel = GameObject.Find("Panel").transform;
            // The first tap on a piece zooms the board instead of placing a stone; the scale is
            // checked next.
            Play.Do("send scene_singlegame OnPieceIvk scene_singlegame/board/piece1");
            Vector3 zoomed = panel.localPosition;
            Assert.Equal(new Vector3(3, 3, 1), GameObject.Find("scene_singlegame").transform.localScale);
            Play.Do("mouse 10 10", "send scene_singlegame OnPiecePress scene_singlegame/board/piece1", "mouse 20 15");
            // The pointer moves by (10, 5) while the board is pressed, and the panel moves by
            // three times that, (30, 15), matching the 3x zoom.
            Assert.Equal(zoomed + new Vector3(30, 15, 0), panel.localPosition);
            // Release ends the pan; back then leaves the game straight for login even though the
            // board is still zoomed.
            Play.Do("mouse up", "send scene_singlegame OnPieceRelease scene_singlegame/board/piece1", "send scene_singlegame OnBackIvk");
            Assert.True(Play.Shown("scene_login"));
        }

        [Fact]
        public void FiveInARowClockThatRunsOutMakesTheComputerMove()
        {
            UISinglegame game;
            // Scenes are rebuilt until Piece_choice is 1, because only then does the computer
            // answer a timeout with its opening move.
            do
            {
                // The computer answers a timeout with its opening move only when the player has
                // the first move.
                Play.NewScene();
                Play.Do("hide scene_login", "show scene_singlegame");
                game = GameObject.Find("scene_singlegame").GetComponent<UISinglegame>();
            }
            while (Play.Field<int>(game, "Piece_choice") != 1);
            int count = Play.Field<int>(game, "piece_count");
            // Only the clock of the side to move is shown, so whichever of the two is visible is
            // the running one.
            string clock = Play.Shown("scene_singlegame/dlg_clock_0") ? "scene_singlegame/dlg_clock_0" : "scene_singlegame/dlg_clock_1";
            Assert.Equal("30", Play.Label(clock));
            // The visible clock starts at "30"; SetTimer(50) shortens it so that it runs out
            // within the 900 wait that follows.
            GameObject.Find(clock).GetComponent<UIClock>().SetTimer(50);
            Assert.True(Play.Until(() => Play.Field<int>(game, "piece_count") > count, 900));
        }

        [Fact]
        public void ComputerPlaysAboveAStoneHemmedInOnBothSides()
        {
            Play.NewScene();
            Play.Do("hide scene_login", "show scene_singlegame");
            UISinglegame game = GameObject.Find("scene_singlegame").GetComponent<UISinglegame>();
            Assert.True(Play.Until(() => Play.Field<bool>(game, "Piece_chance")));
            // A fresh 225-cell board with three stones across the middle row: 1 at 111 and 113
            // either side of 2 at 112, the centre (row 7, column 7).
            int[] board = new int[225];
            board[111] = 1;
            board[112] = 2;
            board[113] = 1;
            int[] moves = Play.Field<int[]>(game, "Save_Piece");
            // The last move is recorded as 112, in line with the cell passed to AI below.
            moves[1] = 112;
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(UISinglegame).GetField("Chessboard", flags).SetValue(game, board);
            typeof(UISinglegame).GetField("piece_count", flags).SetValue(game, 3);
            // AI is private and is called directly with 112 as its last argument, so the reply
            // comes without waiting on any timer.
            typeof(UISinglegame).GetMethod("AI", flags).Invoke(game, new object[] { 0, 0, 112 });
            // Cell 97 is 112 - 15, directly above the hemmed-in stone; the AI must put a 1 there
            // and add nothing else, leaving four stones.
            Assert.Equal(1, board[97]);
            Assert.Equal(4, board.Count(c => c != 0));
        }

        [Fact]
        public void BoxesRunTheirCallbacksAndLoadingGivesUpAfterTenSeconds()
        {
            Play.NewScene();
            string called = "";
            // Callbacks append to one string, so the final value checks both that each one ran and
            // in which order.
            UIMsgBox.Instance.MsgOkCallBack = () => called += "ok ";
            UIMsgBox.Instance.Show(true, "hello");
            Assert.Equal("hello", Play.Label("scene_msgbox_ok/lbl_msgbox_msg"));
            Play.Do("send scene_msgbox_ok OnOkIvk");
            Assert.False(Play.Shown("scene_msgbox_ok"));
            // This callback replaces itself and opens a second box. The box must still be up with
            // the new text after OnOkIvk, so closing the first box must not hide a Show made from
            // inside its callback.
            UIMsgBox.Instance.MsgOkCallBack = () =>
            {
                UIMsgBox.Instance.MsgOkCallBack = () => called += "next ";
                UIMsgBox.Instance.Show(true, "next");
            };
            UIMsgBox.Instance.Show(true, "first");
            Play.Do("send scene_msgbox_ok OnOkIvk");
            Assert.Equal("next", Play.Label("scene_msgbox_ok/lbl_msgbox_msg"));
            Assert.True(Play.Shown("scene_msgbox_ok"));
            Play.Do("send scene_msgbox_ok OnOkIvk");
            // The confirm box is shown twice, once for each button, and each button must close it
            // and run only its own callback.
            foreach (string button in new[] { "OnOkIvk", "OnCancelIvk" })
            {
                UIConfirmBox.Instance.ConfirmCallBack = () => called += "confirm ";
                UIConfirmBox.Instance.CancelCallBack = () => called += "cancel ";
                UIConfirmBox.Instance.Show(true, "sure?");
                Assert.True(Play.Shown("scene_msgbox_confirm"));
                Play.Do("send scene_msgbox_confirm " + button);
                Assert.False(Play.Shown("scene_msgbox_confirm"));
            }
            Assert.Equal("ok next confirm cancel ", called);

            UILoading.Instance.Show(true);
            // Waiting for a set frame of the spinner shows that the loading screen is animating
            // before the timeout is forced.
            Assert.True(Play.Until(() => GameObject.Find("scene_loading/sp_wait").GetComponent<UISprite>().spriteName == "wait_flag_1"));
            Play.Frames(1);
            Assert.True(Play.Shown("scene_loading"));
            // Setting the private static start time to 10001 ms before now (Environment.TickCount
            // counts milliseconds) puts the loading screen just past its 10 second limit, so the
            // next frame must hide it and show the timeout message.
            typeof(UILoading).GetField("_nTotalTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, System.Environment.TickCount - 10001);
            Play.Frames(1);
            Assert.False(Play.Shown("scene_loading"));
            Assert.Equal("您的网络超时,请重试!", Play.Label("scene_msgbox_ok/lbl_msgbox_msg"));
        }
    }
}
