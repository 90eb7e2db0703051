/*
 * Exercises the client against the running servers: logon and registration, version checks, the
 * lobby, the rooms, a chess match against an Opponent client, and the rank, shop, award and person
 * screens. Each test calls Online.NewScene, signs in through the screens, and then waits with
 * Play.Until for server replies to appear in the UI, in the User's fields or in printed output.
 * Several tests point LOGON_SERVER somewhere else and restore it in a finally block, because the
 * environment is shared by every later test in the "serial" collection. Message and Printed read
 * the visible message box and the output log in a uniform way.
 */
using System;
using System.Linq;
using Logic;
using Shared;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("serial")]
    public class OnlineJobTests
    {
        /// <summary>
        /// Null when no message box is shown, so equality checks against a text also prove that the
        /// box is visible.
        /// </summary>
        static string Message
        {
            get { return Play.Shown("scene_msgbox_ok") ? Play.Label("scene_msgbox_ok/lbl_msgbox_msg") : null; }
        }

        /// <summary>
        /// Matches a whole trimmed line, not part of one.
        /// </summary>
        static bool Printed(string line)
        {
            return Play.Output.ToString().Split('\n').Any(l => l.Trim() == line);
        }

        [Fact]
        public void LoginShowsTheLobbyForAKnownAccountAndRegistrationForANewOne()
        {
            Online.NewScene();
            // An empty uid is refused by the login screen itself with a message, without any wait.
            Environment.SetEnvironmentVariable("SIGNIN_UID", "");
            Play.Do("send scene_login OnLoginIvk");
            Assert.Equal("请注册91账号！", Message);

            Environment.SetEnvironmentVariable("SIGNIN_UID", "u8");
            Play.Do("send scene_msgbox_ok OnOkIvk", "send scene_login OnLoginIvk");
            Assert.True(Play.Until(() => Play.Shown("scene_reg")));
            // A fresh scene registers the uid with a nickname; the next fresh scene signs in as an
            // existing account and must show the stored nickname, the starting title and the
            // balances of a new account.
            Online.NewScene();
            Online.Login("u8", "棋手八");
            Online.NewScene();
            Online.Login("u8");
            Assert.Equal("棋手八", Play.Label("scene_server/dlg_bottom_bar/name/lbl_nick"));
            Assert.Equal("贫农", Play.Label("scene_server/dlg_bottom_bar/chenghao/lbl_nick"));
            Assert.Equal("0", Play.Label("scene_server/dlg_bottom_bar/lick/lbl_money"));
            Assert.Equal("1000", Play.Label("scene_server/dlg_bottom_bar/money/lbl_money"));
            Assert.Equal("face_0", GameObject.Find("scene_server/dlg_face/sp_face").GetComponent<UISprite>().spriteName);
        }

        [Fact]
        public void QuickLoginUsesTheLastPassportAndARefusalShowsTheServersMessage()
        {
            Online.NewScene();
            Online.Login("u9", "棋手九");
            Online.NewScene();
            Play.Do("send scene_login OnLoginQuickIvk");
            Assert.True(Play.Until(() => Play.Shown("scene_server")));
            Assert.Equal("棋手九", Play.Label("scene_server/dlg_bottom_bar/name/lbl_nick"));

            Online.NewScene();
            // Replacing the remembered passport with an unknown one makes quick login fail at the
            // server; the error has to clear the loading screen.
            UILogin._strPassport = "nobody";
            Play.Do("send scene_login OnLoginQuickIvk");
            Assert.True(Play.Until(() => Message == "帐号不存在"));
            Assert.False(Play.Shown("scene_loading"));
        }

        [Fact]
        public void RegistrationTakesAFaceAndANicknameFromTheServerAndShowsTheIntro()
        {
            Online.NewScene();
            Environment.SetEnvironmentVariable("SIGNIN_UID", "u10");
            Play.Do("send scene_login OnLoginIvk");
            Assert.True(Play.Until(() => Play.Shown("scene_reg")));
            // Leaving registration and asking again must bring registration back for the same new
            // uid.
            Play.Do("send scene_reg OnBackIvk");
            Assert.True(Play.Shown("scene_login"));
            Play.Do("send scene_login OnLoginIvk");
            Assert.True(Play.Until(() => Play.Shown("scene_reg")));

            // The test expects face button 1 to highlight dlg_face_3 and dim dlg_face_0, and the
            // account to get face_3 after creation.
            Play.Do("send scene_reg OnFaceManIvk1");
            Assert.Equal("regbg1", GameObject.Find("scene_reg/dlg_face_3/sp_bg").GetComponent<UISprite>().spriteName);
            Assert.Equal("regbg2", GameObject.Find("scene_reg/dlg_face_0/sp_bg").GetComponent<UISprite>().spriteName);
            // Typing nothing leaves the name empty, which is refused before anything is sent.
            Play.Do("type scene_reg/In_username", "send scene_reg OnCreateIvk");
            Assert.Equal("请输入有效的帐号!", Message);

            Play.Do("send scene_msgbox_ok OnOkIvk", "send scene_reg OnSelNickIvk");
            // The nickname comes from the server asynchronously, so the field is polled until it
            // is filled.
            Assert.True(Play.Until(() => Play.Label("scene_reg/In_username") != ""));
            string nick = Play.Label("scene_reg/In_username");
            Play.Do("send scene_reg OnCreateIvk");
            Assert.True(Play.Until(() => Play.Shown("scene_server")));
            Assert.Equal(nick, Play.Label("scene_server/dlg_bottom_bar/name/lbl_nick"));
            Assert.Equal("face_3", GameObject.Find("scene_server/dlg_face/sp_face").GetComponent<UISprite>().spriteName);
            Assert.True(Play.Shown("scene_server/dlg_intro"));
            Play.Do("send scene_server OnIntroIvk");
            Assert.False(Play.Shown("scene_server/dlg_intro"));
        }

        [Fact]
        public void NewerVersionAsksToUpdate()
        {
            Online.NewScene();
            // The variable is read when this second server starts and is cleared straight after,
            // so only that server reports a newer version.
            Environment.SetEnvironmentVariable("SERVER_VERSION", "2");
            Online.Start("127.0.0.78");
            Environment.SetEnvironmentVariable("SERVER_VERSION", null);
            Environment.SetEnvironmentVariable("LOGON_SERVER", "127.0.0.78");
            try
            {
                Environment.SetEnvironmentVariable("SIGNIN_UID", "u11");
                Play.Do("send scene_login OnLoginIvk");
                Assert.True(Play.Until(() => Play.Shown("scene_reg")));
                Play.Do("type scene_reg/In_username 棋手十一", "send scene_reg OnCreateIvk");
                Assert.True(Play.Until(() => Message == "游戏已经有新版本,必须更新才能继续游戏!"));
                // A few frames pass to show that the update message is not followed by the lobby.
                Play.Frames(5);
                Assert.False(Play.Shown("scene_server"));
                Play.Do("send scene_msgbox_ok OnOkIvk");
                Assert.True(Printed("url http://www.baidu.com"));
            }
            finally
            {
                // Restores the main server for the tests that follow, even when an assertion
                // fails.
                Environment.SetEnvironmentVariable("LOGON_SERVER", Online.Address);
            }
        }

        [Fact]
        public void LobbyShowsTheNoticeAndOwnDataAndGoesBackToLogin()
        {
            Online.NewScene();
            Online.Login("u12", "棋手十二");
            Assert.True(Play.Until(() => Play.Shown("scene_notice")));
            Assert.StartsWith("欢迎", Play.Label("scene_notice/lbl_msgbox_msg"));
            Play.Do("send scene_server OnOkIvk");
            Assert.False(Play.Shown("scene_notice"));
            // The printed line is built from the server-assigned user id, 503 and the nickname.
            Assert.True(Printed("android kuozhan " + GameEngine.Instance.MyUser.Userid + ",503,棋手十二"));
            Play.Do("send scene_server OnBackIvk");
            Assert.True(Play.Shown("scene_login"));
            // Going back to login must also drop the server connection.
            Assert.True(GameEngine.Instance.MyUser.IsDisconnectFromServer);

            Online.Login("u12");
            Play.Do("key Escape");
            Assert.True(Play.Shown("scene_login"));
            Assert.False(Play.Shown("scene_server"));
        }

        [Fact]
        public void RoomsCheckCoinsSeatThePlayerAndADroppedConnectionReturnsToTheLobby()
        {
            Online.NewScene();
            // Set before any login, so the room full message comes without the server being
            // reached.
            GameEngine.Instance.MyUser.GameScore = 500;
            Play.Do("send scene_server OnNewerIvk1");
            Assert.Equal("房间已爆满,请稍后再试!", Message);

            Online.NewScene();
            Online.Login("u13", "棋手十三");
            Play.Do("send scene_server OnBeginIvk2");
            // Room 2 needs 30000 coins and the new account holds 1000, so the client's own check
            // refuses.
            Assert.Equal("您的游戏币不足30000，不能进入本房间!", Message);

            // Raising the coins only on the client gets past its own check, but the server still
            // refuses with its own message.
            GameEngine.Instance.MyUser.GameScore = 30000;
            Play.Do("send scene_msgbox_ok OnOkIvk", "send scene_server OnBeginIvk2");
            Assert.True(Play.Until(() => Message == "您的游戏币不足,不能进入本房间!"));

            Play.Do("send scene_msgbox_ok OnOkIvk", "send scene_server OnNewerIvk1");
            Assert.True(Play.Until(() => Play.Shown("scene_netgame/dlg_ready_buttons")));
            Assert.Equal("棋手十三", Play.Label("scene_netgame/dlg_player_0/name/lbl_nick"));
            // Entering room 1 reloads the score from the server, undoing the 30000 set above.
            Assert.Equal("1000", GameEngine.Instance.MyUser.GameScore.ToString());

            // The same account logging on to the room again drops the first connection.
            Opponent second = new Opponent("u13", false);
            Assert.True(Play.Until(() => Message == "您的网速不给力,请检查网络!"));
            Assert.True(Play.Shown("scene_server"));
            Assert.False(Play.Shown("scene_netgame"));
            second.User.CloseServer();
        }

        [Fact]
        public void ChessAtATableBetweenTwoClients()
        {
            Online.NewScene();
            // The opponent sits first, so the player is placed opposite at the same table.
            Opponent opponent = new Opponent("u14b");
            Online.Login("u14", "棋手十四");
            Play.Do("send scene_server OnNewerIvk1");
            Assert.True(Play.Until(() => Play.Shown("scene_netgame") && Play.Label("scene_netgame/dlg_player_1/name/lbl_nick") == "u14b" && Play.Label("scene_netgame/dlg_notice_bar") != ""));
            Assert.Equal("棋手十四", Play.Label("scene_netgame/dlg_player_0/name/lbl_nick"));
            Assert.Equal("1000", Play.Label("scene_netgame/dlg_player_1/money/lbl_money"));
            Assert.StartsWith("欢迎来到新手场", Play.Label("scene_netgame/dlg_notice_bar"));

            Play.Do("send scene_netgame OnReadyIvk");
            Assert.True(Play.Until(() => Play.Shown("scene_netgame/sp_ready_0")));
            opponent.User.SendUserReadyReq();
            Assert.True(Play.Until(() => GameEngine.Instance.MyUser.GameStatus == 100));
            // Exactly 32 clone lines, one per piece of a full set.
            Assert.Equal(32, Play.Output.ToString().Split('\n').Count(l => l.StartsWith("make Chess(Clone)")));

            // One move each way and a capture, so that the player has the turn after.
            if (Play.Field<byte>(typeof(UINetgame), "_bBlackUser") == GameEngine.Instance.MyUser.Self.ChairID)
            {
                Play.Do("send scene_netgame OnPieceIvk scene_netgame/board/chess65");
                Assert.True(Play.Shown("scene_netgame/AuxiliaryPoint/auxiliary_point_2"));
                Play.Do("send scene_netgame OnPieceIvk scene_netgame/board/chess2");
                Assert.True(Play.Until(() => opponent.Game.Contains(SUB_S_MOVE_CHESS)));
                opponent.Send(MDM_GF_GAME, SUB_C_MOVE_CHESS, 0, 3, 0, 4);
                Assert.True(Play.Until(() => Printed("move scene_netgame/redChess/redChess9 (-196, 52, 0)")));
            }
            else
            {
                opponent.Send(MDM_GF_GAME, SUB_C_MOVE_CHESS, 1, 7, 1, 0);
                Assert.True(Play.Until(() => Play.Shown("scene_netgame/chi")));
                Play.Do("send scene_netgame OnPieceIvk scene_netgame/board/chess55", "send scene_netgame OnPieceIvk scene_netgame/board/chess46");
                Assert.True(Play.Until(() => opponent.Game.Count(sub => sub == SUB_S_MOVE_CHESS) == 2));
                opponent.Send(MDM_GF_GAME, SUB_C_MOVE_CHESS, 8, 6, 8, 5);
            }
            // Both branches meet here: the opponent has seen two player moves and the turn is the
            // player's.
            Assert.True(Play.Until(() => opponent.Game.Count(sub => sub == SUB_S_MOVE_CHESS) == 2 && Play.Field<byte>(typeof(UINetgame), "_bCurrentUser") == GameEngine.Instance.MyUser.Self.ChairID));

            Play.Do("type scene_netgame/dlg_chat/btn_msg_0 你好", "send scene_netgame OnChatIvk", "send scene_netgame OnChatMsgIvk0");
            Assert.True(Play.Until(() => Play.Shown("scene_netgame/dlg_chat_msg_0") && Play.Label("scene_netgame/dlg_chat_msg_0") == "你好"));

            // The first own timeout warns and does not give the game up.
            GameObject.Find("scene_netgame/dlg_player_0/dlg_clock_0").GetComponent<UIClock>().SetTimer(50);
            Assert.True(Play.Until(() => Message == "您已超时1次，如果超时超过3次自动判定认输"));
            // Escape in a running game asks for confirmation, with a penalty warning; cancelling
            // keeps the game going.
            Play.Do("send scene_msgbox_ok OnOkIvk", "key Escape");
            Assert.Equal("要返回大厅么，确认为逃跑会遭到3倍积分惩罚!", Play.Label("scene_msgbox_confirm/lbl_msgbox_msg"));
            Play.Do("send scene_msgbox_confirm OnCancelIvk");

            Play.Do("send scene_netgame OnREQPieceIvk", "send scene_msgbox_confirm OnOkIvk");
            Assert.True(Play.Until(() => opponent.Game.Contains(SUB_S_PEACE_REQ)));
            // A zero answer refuses the draw, and the player must be told so.
            opponent.Send(MDM_GF_GAME, SUB_C_PEACE_ANSWER, 0);
            Assert.True(Play.Until(() => Message == "对家不同意您和棋"));

            opponent.Send(MDM_GF_GAME, SUB_C_PEACE_REQ);
            Assert.True(Play.Until(() => Play.Shown("scene_msgbox_confirm")));
            Assert.Equal("对家请求和棋,要和棋吗?", Play.Label("scene_msgbox_confirm/lbl_msgbox_msg"));
            // Accepting the opponent's draw ends the game: the server sends SUB_S_GAME_END and the
            // result shows a score of 0.
            Play.Do("send scene_msgbox_confirm OnOkIvk");
            Assert.True(Play.Until(() => Play.Shown("scene_netgame/dlg_result")));
            Assert.Contains(SUB_S_GAME_END, opponent.Game);
            Assert.Equal("0", Play.Label("scene_netgame/dlg_result/lbl_score_0"));
            Assert.True(Play.Until(() => Play.Label("scene_netgame/dlg_player_0/lick/lbl_money") == "5"));

            ushort table = GameEngine.Instance.MyUser.Self.TableID;
            Play.Do("send scene_netgame OnFindSitIvk");
            // Finding a new seat moves to another table whose opposite seat is empty.
            Assert.True(Play.Until(() => GameEngine.Instance.MyUser.Self.TableID != table && Play.Label("scene_netgame/dlg_player_1/name/lbl_nick") == ""));
            Play.Do("send scene_netgame OnBackIvk");
            Assert.True(Play.Shown("scene_server"));
            Assert.True(GameEngine.Instance.MyUser.IsDisconnectFromServer);
            opponent.User.CloseServer();
        }

        /// <summary>
        /// Protocol ids used by the chess test: SUB_C values are sent by the opponent client and
        /// SUB_S values are matched against what it receives.
        /// </summary>
        const ushort MDM_GF_GAME = 100, SUB_C_MOVE_CHESS = 1, SUB_C_PEACE_REQ = 5, SUB_C_PEACE_ANSWER = 6;
        const ushort SUB_S_MOVE_CHESS = 101, SUB_S_PEACE_REQ = 105, SUB_S_GAME_END = 107;

        [Fact]
        public void RankFillsRowsAndReloads()
        {
            Online.NewScene();
            Online.Login("rich");
            Play.Do("send scene_server OnBagIvk");
            // The rank list loads from the server, so it is waited for. The rich account is
            // expected on the first row with its own score.
            Assert.True(Play.Until(() => Play.Shown("scene_rank/dlg_rank")));
            Assert.Equal("富翁", Play.Label("scene_rank/dlg_rank/rank_item_00/lbl_user_nick"));
            Assert.Equal(GameEngine.Instance.MyUser.GameScore.ToString(), Play.Label("scene_rank/dlg_rank/rank_item_00/lbl_user_score"));
            Play.Do("send scene_rank OnBtnRankIvk");
            // Reloading hides the list until the new data arrives.
            Assert.False(Play.Shown("scene_rank/dlg_rank"));
            Assert.True(Play.Until(() => Play.Shown("scene_rank/dlg_rank")));
            // No server is started on this address by these tests, so the reload must fail with a
            // message and must not leave the loading screen up.
            Environment.SetEnvironmentVariable("LOGON_SERVER", "127.0.0.79");
            try
            {
                Play.Do("send scene_rank OnBtnRankIvk");
                Assert.True(Play.Until(() => Message == "读取排行信息失败"));
                Assert.False(Play.Shown("scene_loading"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LOGON_SERVER", Online.Address);
            }
            Play.Do("send scene_msgbox_ok OnOkIvk", "send scene_rank OnBackIvk");
            Assert.True(Play.Shown("scene_server"));
            Play.Do("send scene_server OnBagIvk", "key Escape");
            Assert.True(Play.Shown("scene_server"));
        }

        [Fact]
        public void ShopPagesChecksExpOrdersAndExchangesGems()
        {
            Online.NewScene();
            Online.Login("rich");
            User me = GameEngine.Instance.MyUser;
            Play.Do("send scene_server OnShopIvk", "send scene_shop OnLeftIvk");
            // Left from the first page wraps to the last, shown as 2/2.
            Assert.Equal("2/2", Play.Label("scene_shop/Label"));
            Assert.True(Play.Shown("scene_shop/btn_shop2"));

            Play.Do("send scene_shop OnShopIvk scene_shop/btn_shop2/12");
            // Item 12 is refused on the client because the account lacks the currency it needs.
            Assert.Equal("您的土豪金数量不足，快去游戏赚取吧！", Message);
            Play.Do("send scene_msgbox_ok OnOkIvk", "send scene_shop OnShopIvk scene_shop/btn_shop1/1", "send scene_msgbox_confirm OnOkIvk");
            Assert.True(Play.Shown("scene_shop/msgbox"));
            // A ten-digit number is refused as a phone number; cancelling then closes the entry
            // box.
            Play.Do("type scene_shop/msgbox/Input 1380013800", "send scene_shop OnOkIvk");
            Assert.Equal("请输入正确的手机号！", Message);
            Play.Do("send scene_msgbox_ok OnOkIvk", "send scene_shop OnShopIvk scene_shop/btn_shop1/1", "send scene_msgbox_confirm OnOkIvk", "send scene_shop OnCancelIvk");
            Assert.False(Play.Shown("scene_shop/msgbox"));

            // Baseline for the two exchanges: item 0 costs 10 exp for 3000 coins, and the second
            // exchange costs a further 300 exp for another 3000, giving 310 and 6000 in total.
            uint exp = me.Exp, score = me.GameScore;
            Play.Do("send scene_shop OnShopIvk scene_shop/btn_shop1/0", "send scene_msgbox_confirm OnOkIvk");
            Assert.True(Play.Until(() => Message != null && Message.StartsWith("兑换成功")));
            Assert.Equal(exp - 10, me.Exp);
            Assert.Equal(score + 3000, me.GameScore);

            Play.Do("send scene_msgbox_ok OnOkIvk", "send scene_shop OnBuyBSIvk", "send scene_msgbox_confirm OnOkIvk");
            Assert.True(Play.Until(() => Message == "金币兑换成功!"));
            Assert.Equal(exp - 310, me.Exp);
            Assert.Equal(score + 6000, me.GameScore);

            Play.Do("send scene_msgbox_ok OnOkIvk", "send scene_shop OnBuyMoneyIvk");
            // Buying with money goes to billing, which answers unpaid here and only prints the
            // answer.
            Assert.True(Printed("billing InitializeApp: unpaid"));
            Play.Do("key Escape");
            Assert.True(Play.Shown("scene_server"));
        }

        [Fact]
        public void AwardPaysThroughBillingThatAnswersUnpaidAndExchangesGems()
        {
            Online.NewScene();
            Online.Login("gems");
            User me = GameEngine.Instance.MyUser;
            uint score = me.GameScore, exp = me.Exp;
            Play.Do("send scene_server OnAwardIvk", "send scene_award OnAward1Ivk");
            Assert.Equal("您确认要充值吗?", Play.Label("scene_msgbox_confirm/lbl_msgbox_msg"));
            Play.Do("send scene_msgbox_confirm OnOkIvk");
            Assert.True(Printed("billing pay: unpaid"));
            // A billing success message is fed straight to the award screen; the test expects the
            // loading screen to clear and the coins to stay unchanged.
            Play.Do("send scene_award OnSuccess order1,09");
            Assert.True(Play.Until(() => Play.Output.ToString().Contains("hide scene_loading")));
            Assert.Equal(score, me.GameScore);

            Play.Do("send scene_award OnConfirmBuyBsIvk");
            Assert.True(Play.Until(() => Message == "兑换奖品成功,请等待管理员审核!"));
            // The prize exchange takes 1000 exp from the gems account.
            Assert.Equal(exp - 1000, me.Exp);
            Play.Do("send scene_msgbox_ok OnOkIvk", "send scene_award OnBackIvk");
            Assert.True(Play.Shown("scene_server"));

            Online.NewScene();
            // The poor account is expected to lack enough for the same exchange, which fails with
            // a message.
            Online.Login("poor");
            Play.Do("send scene_server OnAwardIvk", "send scene_award OnConfirmBuyBsIvk");
            Assert.True(Play.Until(() => Message == "您的宝石数量不足,兑换失败!"));
            Play.Do("key Escape");
            Assert.True(Play.Shown("scene_server"));
        }

        [Fact]
        public void PersonShowsTheAccount()
        {
            Online.NewScene();
            Online.Login("u18", "棋手十八");
            Play.Do("send scene_server OnPersonIvk");
            // Labels are compared in order: passport, nickname, level 1, the starting title and
            // the 1000 coins of a new account.
            Assert.Equal(new[] { "u18", "棋手十八", "1", "贫农", "1000" },
                new[] { "lbl_passport", "lbl_nick", "lbl_level", "lbl_level_desc", "lbl_gamescore" }.Select(l => Play.Label("scene_person/" + l)));
            Play.Do("send scene_person OnBackIvk");
            Assert.True(Play.Shown("scene_server"));
        }
    }
}
