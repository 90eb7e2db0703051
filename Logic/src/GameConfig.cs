using System;

/// <summary>
/// Where the servers are, and the level and title that a score earns.
/// </summary>
public class GameConfig
{
    private static GameConfig instance = new GameConfig();

    /// <summary>
    /// The lowest score of each level, and its title.
    /// </summary>
    private static int[] _LevelScore = { 0, 2000, 10000, 50000, 200000, 1000000 };
    private static string[] _LevelDesc = { "贫农", "中农", "富农", "地主", "财主", "土豪" };

    public static GameConfig Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Host of the TCP logon server and of its web pages (http://LogonServer/web/); the setting
    /// LOGON_SERVER, this machine by default.
    /// </summary>
    public string LogonServer
    {
        get
        {
            return Environment.GetEnvironmentVariable("LOGON_SERVER") ?? "127.0.0.1";
        }
    }

    /// <summary>
    /// Port of the TCP logon server; the setting LOGON_PORT, 8600 by default.
    /// </summary>
    public int Port
    {
        get
        {
            return int.Parse(Environment.GetEnvironmentVariable("LOGON_PORT") ?? "8600");
        }
    }

    /// <summary>
    /// Levels count from 1: a score of 10000 is level 3.
    /// </summary>
    public int GetLevel(int score)
    {
        int level = 1;
        while (level < _LevelScore.Length && score >= _LevelScore[level])
        {
            level++;
        }
        return level;
    }

    public string GetLevelDesc(int score)
    {
        return _LevelDesc[GetLevel(score) - 1];
    }
}
