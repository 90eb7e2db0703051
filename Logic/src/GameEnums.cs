/*
 * Game-wide enums and parameterless callback delegates covering award card counts, purchase type,
 * account process steps, sound and timer slots, card alignment and scene ids.
 */
using UnityEngine;

/// <summary>
/// Each CARD value equals its card count, so (int)AwardType.CARD_10 is 10.
/// </summary>
enum AwardType
{
	NULL = 0,
	CARD_1 = 1,
	CARD_2 = 2,
	CARD_5 = 5,
	CARD_10 = 10,
	CARD_20 = 20,
}

public enum BuyType
{
	NULL = 0,
	MONEY = 1,
	BS = 2,
}

public delegate void CancelCall();
public delegate void ConfirmCall();
public delegate void MsgOkCall();

public enum ProcessType
{
	NULL = 0,
	LOGIN = 1,
	REG = 2,
	GET_NICK = 3,
	LOGIN_QUICK = 4,
}

/// <summary>
/// Several names share a value, such as CALLSCORE and WIN at 1, so they are aliases: a switch may
/// list only one of them, and ToString may return either name.
/// </summary>
public enum SoundType
{
	START = 0,
	CALLSCORE = 1,
	WIN = 1,
	LOSE = 2,
	SENDCARD = 2,
	OUTCARD = 3,
	PIECE = 3,
	PASS = 4,
	MOSTCARD = 5,
	END = 6,
	BOMB = 7,
	WARNS = 8,
	PLANE = 9,
	CHESS_Jiang = 11,
	CHESS_Shi = 12,
	CHESS_Xiang = 13,
	CHESS_Ma = 14,
	CHESS_Che = 15,
	CHESS_Pao = 16,
	CHESS_Bing = 17,
	CHESS_Eatrensheng = 18,
}

public enum TimerType
{
	TIMER_NULL = 0,
	TIMER_START = 1,
	TIMER_SCORE = 2,
	TIMER_PLAY = 2,
	TIMER_END = 3,
	TIMER_OUTCARD = 3,
	TIMER_MOSTCARD = 4,
}

[AddComponentMenu("Custom/Controls/CardControl")]
public enum ccAlignType
{
	LEFT = 0,
	RIGHT = 1,
	CENTER = 2,
}

public enum enSceneType
{
	SCENE_NONE = 0,
	SCENE_LOGIN = 1,
	SCENE_REG = 2,
	SCENE_SERVER = 3,
	SCENE_GAME = 4,
	SCENE_RANK = 5,
	SCENE_SHOP = 6,
	SCENE_HELP = 7,
	SCENE_AWARD = 8,
	SCENE_PERSON = 9,
	SCENE_SINGLEGAME = 10,
}
