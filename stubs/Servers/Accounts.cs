// Stand-in for the game's account database: the accounts in memory, shared by the logon, room and web servers.
using System;
using System.Collections.Generic;
using Shared;

internal class Account
{
    public uint UserId;
    public string Passport;
    public string Nick;
    public string PassHash;
    public ushort Face;
    public int Score;
    public int Exp;
}

/// <summary>
/// Callers hold Lock while they look up, create or change accounts.
/// </summary>
internal class Accounts
{
    public readonly object Lock = new object();
    private List<Account> _list = new List<Account>();
    private uint _nextId = 1001;

    /// <summary>
    /// The setting SERVER_ACCOUNTS ("uid,nick,score,exp;…") gives accounts to start with; their
    /// password is the client's, 111111.
    /// </summary>
    public Accounts()
    {
        string seed = Environment.GetEnvironmentVariable("SERVER_ACCOUNTS");
        foreach (string one in (seed ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] field = one.Split(',');
            Account account = Create(field[0], field[1], Helper.GetMD5Hash("111111"), 0);
            account.Score = int.Parse(field[2]);
            account.Exp = int.Parse(field[3]);
        }
    }

    public List<Account> All
    {
        get { return _list; }
    }

    public Account ByPassport(string passport)
    {
        return _list.Find(a => a.Passport == passport);
    }

    public Account ById(uint userid)
    {
        return _list.Find(a => a.UserId == userid);
    }

    public bool NickTaken(string nick)
    {
        return _list.Exists(a => a.Nick == nick);
    }

    public Account Create(string passport, string nick, string passHash, ushort face)
    {
        Account account = new Account();
        account.UserId = _nextId++;
        account.Passport = passport;
        account.Nick = nick;
        account.PassHash = passHash;
        account.Face = face;
        account.Score = 1000;
        account.Exp = 0;
        _list.Add(account);
        return account;
    }
}
