// Stand-in for the game's web pages: uid lookup, notice, rankings, the gem shop and the order check over HTTP.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

internal class WebServer
{
    private static readonly int[] ShopCosts = { 10, 5000, 10000, 15000, 15000, 40000, 60000, 70000, 136000, 140000, 350000, 700000, 900000 };

    private Accounts _accounts;
    private int _orderNo = 10000;

    public WebServer(Accounts accounts)
    {
        _accounts = accounts;
    }

    public void Start(string address)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://" + address + ":80/web/");
        listener.Start();
        Servers.Run(() =>
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Servers.Run(() => Serve(context));
            }
        });
    }

    private void Serve(HttpListenerContext context)
    {
        try
        {
            NameValueCollection form = HttpUtility.ParseQueryString(context.Request.Url.Query);
            if (context.Request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    form.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
                }
            }
            string page = context.Request.Url.AbsolutePath.Substring("/web/".Length);
            string text = Answer(page.ToLowerInvariant(), form);
            context.Response.StatusCode = text == null ? 404 : 200;
            context.Response.ContentType = "text/plain; charset=utf-8";
            byte[] body = Encoding.UTF8.GetBytes(text ?? "not found");
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
        catch (Exception)
        {
        }
        context.Response.Close();
    }

    private string Answer(string page, NameValueCollection form)
    {
        switch (page)
        {
            case "loginuid.aspx":
                return LoginUId(form["UserId"] ?? "");
            case "g_notice.aspx":
                return "欢迎来到中国象棋!新玩家赠送1000游戏币,对局可得宝石,宝石可在商城兑换游戏币和奖品。";
            case "rankings.aspx":
                return Rankings();
            case "g_shop.aspx":
                return Shop(form["UserId"], form["Type"], form["Tel"] ?? "");
            case "orders_game.aspx":
                return "0";
        }
        return null;
    }

    /// <summary>
    /// "passport,nick" for a known platform uid, else the uid alone so that the client registers it.
    /// </summary>
    private string LoginUId(string uid)
    {
        lock (_accounts.Lock)
        {
            Account account = _accounts.ByPassport(uid);
            return account == null ? uid : account.Passport + "," + account.Nick;
        }
    }

    private string Rankings()
    {
        StringBuilder text = new StringBuilder();
        lock (_accounts.Lock)
        {
            List<Account> list = new List<Account>(_accounts.All);
            list.Sort((a, b) => b.Score.CompareTo(a.Score));
            foreach (Account account in list)
            {
                text.Append(account.Nick).Append('`').Append(account.Score).Append(',');
            }
        }
        return text.ToString();
    }

    private string Shop(string userid, string type, string tel)
    {
        uint id;
        int index;
        if (!uint.TryParse(userid, out id) || !int.TryParse(type, out index) || index < 0 || index >= ShopCosts.Length)
            return "兑换失败!";
        lock (_accounts.Lock)
        {
            Account account = _accounts.ById(id);
            if (account == null)
                return "用户不存在,兑换失败!";
            if (account.Exp < ShopCosts[index])
                return "您的宝石数量不足,兑换失败!";
            account.Exp -= ShopCosts[index];
            _orderNo++;
            if (index == 0)
            {
                account.Score += 3000;
                return "兑换成功,订单号:" + _orderNo;
            }
            return "兑换成功,订单号:" + _orderNo + ",奖品将发往手机" + tel;
        }
    }
}
