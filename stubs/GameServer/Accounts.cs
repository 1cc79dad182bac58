// Stand-in for the passport, SPP and master passport services: accounts are created and checked
// here, and their signed login data is what the game server accepts.
using System;
using System.Collections.Generic;
using LitJson;

public partial class StandInServer
{
    public class Account
    {
        public string Uid;
        public string UserName;
        public string Password;
        public string Udid;
        public string Server = "1";
        public bool Banned;
    }

    /// <summary>Passport accounts by uid, SPP accounts by PUID, master accounts by uin.</summary>
    public readonly Dictionary<string, Account> PassportAccounts = new Dictionary<string, Account>();
    public readonly Dictionary<string, Account> SppAccounts = new Dictionary<string, Account>();
    public readonly Dictionary<string, Account> MasterAccounts = new Dictionary<string, Account>();
    /// <summary>Card payments sent to the pay center, all unpaid.</summary>
    public readonly List<JsonData> Orders = new List<JsonData>();

    private int m_n32NextUid = 10001;

    private string GameServerUrl { get { return Url + "gs/"; } }

    /// <summary>Game servers 1 and 2 are both this server.</summary>
    private JsonData ServerEntry(string id = "1")
    {
        return J("GS_ID", id, "GS_NAME", "Stand-in " + id, "GS_IP", GameServerUrl, "GS_STATUS", "1", "GS_CHAT_IP", "127.0.0.1", "GS_CHAT_PORT", "0");
    }

    private static Account Find(Dictionary<string, Account> accounts, Predicate<Account> match)
    {
        foreach (Account account in accounts.Values)
            if (match(account))
                return account;
        return null;
    }

    private Account Create(Dictionary<string, Account> accounts, string userName, string password, string udid)
    {
        Account account = new Account { Uid = (m_n32NextUid++).ToString(), UserName = userName, Password = password, Udid = udid };
        accounts[account.Uid] = account;
        return account;
    }

    // ---------------- Passport (JSON) ----------------

    private JsonData PassportReply(string code, JsonData objs)
    {
        return J("returnCode", code, "returnObjs", objs);
    }

    private JsonData PassportLogin(Account account)
    {
        string time = Now();
        return PassportReply("0", J("UID", account.Uid, "UserName", account.UserName, "Time", time, "Key", Sign("pp", account.Uid, time),
            "GS_ID", "1", "GS_IP", GameServerUrl, "GS_NAME", "Stand-in 1"));
    }

    private JsonData Passport(JsonData call)
    {
        JsonData p = call["callPara"];
        Func<string, string> P = key => p.ContainsKey(key) ? p[key].ToString() : string.Empty;
        string udid = P("udid");
        Account byName = Find(PassportAccounts, a => a.UserName == P("userName") && P("userName") != string.Empty);
        switch (call["serviceName"].ToString())
        {
            case "loginByUdid":
                Account device = Find(PassportAccounts, a => a.Udid == udid && a.UserName.StartsWith("guest_"));
                if (device != null && device.Banned)
                    return PassportReply("90105", null);
                return PassportLogin(device ?? Create(PassportAccounts, "guest_" + udid.Substring(0, Math.Min(8, udid.Length)), null, udid));
            case "loginByToken":
                string name = P("platform") + "_" + Sign(P("token")).Substring(0, 10);
                Account social = Find(PassportAccounts, a => a.UserName == name);
                return PassportLogin(social ?? Create(PassportAccounts, name, null, udid));
            case "login":
                if (byName == null)
                    return PassportReply("90101", null);
                return byName.Password == P("userPassword") ? PassportLogin(byName) : PassportReply("90103", null);
            case "getServerList":
                JsonData list = new JsonData();
                list.Add(ServerEntry());
                list.Add(ServerEntry("2"));
                return PassportReply("0", J("GAME_SERVER", list.ToJson(), "RECOMMENT_SERVER_ID", "1", "NEED_CAPTCHA", "N"));
            case "checkCaptcha":
                return PassportReply(P("response") != string.Empty ? "0" : "60022", null);
            case "checkGameActivated":
                return PassportReply(byName != null ? "0" : "90204", null);
            case "activeGame":
                if (byName != null)
                    return PassportReply("90102", null);
                Account created = Create(PassportAccounts, P("userName"), P("userPassword"), udid);
                created.Server = P("selGsId") != string.Empty ? P("selGsId") : "1";
                return PassportLogin(created);
            case "forgetPwd":
                return PassportReply(byName != null ? "0" : "90101", null);
            case "bindAccount":
                Account guest;
                if (byName != null || !PassportAccounts.TryGetValue(P("uid"), out guest))
                    return PassportReply("90102", null);
                guest.UserName = P("userName");
                guest.Password = P("userPassword");
                return PassportReply("0", null);
            case "changePwd":
                Account owner;
                if (!PassportAccounts.TryGetValue(P("uid"), out owner) || owner.Password != P("userPassword"))
                    return PassportReply("90103", null);
                owner.Password = P("newPassword");
                return PassportReply("0", null);
            case "yibaoPay":
                Orders.Add(J("uid", P("uid"), "productId", P("productId"), "amount", P("amount"), "card", P("cardName"), "paid", false));
                return PassportReply("60031", null);
        }
        return PassportReply("90001", null);
    }

    // ---------------- SPP ----------------

    private JsonData SppLoginData(Account account)
    {
        string time = Now();
        return J("retcode", "0", "data", J("puinfo", J("PUID", account.Uid, "PSign", Sign("spp", account.Uid, time), "PTime", time, "PWSign", Sign("sppw", account.Uid, time))));
    }

    private static JsonData SppError(string code, string message)
    {
        return J("retcode", code, "message", message);
    }

    private JsonData Spp(Call call)
    {
        Account byName = Find(SppAccounts, a => a.UserName == call["uname"] && call["uname"] != string.Empty);
        switch (call.Op)
        {
            case "serverlist":
                JsonData list = new JsonData();
                for (int id = 1; id <= 2; id++)
                    list.Add(J("ServerId", id.ToString(), "ServerName", "Stand-in " + id, "ServerUrl", GameServerUrl, "ServerChatHost", "127.0.0.1", "ServerChatPort", "0"));
                return J("retcode", "0", "data", J("defaultsid", 1, "serverlist", list));
            case "slogin":
                Account device = Find(SppAccounts, a => a.Udid == call["imei"] && a.UserName == null);
                if (device != null && device.Banned)
                    return SppError("5", "该账号已被封停");
                return SppLoginData(device ?? Create(SppAccounts, null, null, call["imei"]));
            case "login":
                if (byName == null || byName.Password != call["upassword"])
                    return SppError("1", "用户名或密码错误");
                return SppLoginData(byName);
            case "reg":
                if (byName != null)
                    return SppError("2", "用户名已存在");
                Account registered = Create(SppAccounts, call["uname"], call["upassword"], call["imei"]);
                registered.Server = call["ServerId"];
                return SppLoginData(registered);
            case "changepwd":
                Account owner;
                if (!SppAccounts.TryGetValue(call["PUID"], out owner) || owner.Password != call["uoldpassword"])
                    return SppError("3", "原密码错误");
                owner.Password = call["upassword"];
                return J("retcode", "0");
            case "bind":
                Account guest = Find(SppAccounts, a => a.Udid == call["imei"] && a.UserName == null);
                if (guest == null || byName != null)
                    return SppError("4", "无法绑定");
                guest.UserName = call["uname"];
                guest.Password = call["upassword"];
                return J("retcode", "0");
        }
        return SppError("9", "unknown operation");
    }

    // ---------------- Master passport ----------------

    private static JsonData Status(JsonData data)
    {
        return J("status", 1, "data", data);
    }

    private static JsonData Failure(string message)
    {
        return J("status", 0, "message", message);
    }

    private JsonData Master(Call call)
    {
        string uin = call["uin"];
        Account account;
        MasterAccounts.TryGetValue(uin, out account);
        switch (call.Op)
        {
            case "Plogin":
                string token = call["sid"] != string.Empty ? call["sid"] : call["tokenKey"];
                if (token == string.Empty)
                    return Failure("no platform token");
                uin = call["plat"] + "_" + Sign(token).Substring(0, 10);
                bool isNew = !MasterAccounts.TryGetValue(uin, out account);
                if (isNew)
                    account = MasterAccounts[uin] = new Account { Uid = (m_n32NextUid++).ToString(), UserName = uin };
                string time = Now();
                JsonData list = new JsonData();
                list.Add(ServerEntry());
                User user = FindUser("m:" + uin);
                return Status(J("uinfo", J("uin", uin, "nick", account.UserName, "time", time, "sign", Sign("sign", uin, time), "ppsign", Sign("pp", uin, time), "MUid", account.Uid),
                    "current", ServerEntry(), "list", list, "new", isNew, "isSetNick", user == null || user.NickName == string.Empty ? 1 : 0));
            case "Pselect":
            case "Pcheck":
                if (account == null || call["sign"] != Sign("sign", uin, call["time"]))
                    return Failure("sign mismatch");
                if (call.Op == "Pcheck" && (FindUser("m:" + uin) == null || FindUser("m:" + uin).NickName == string.Empty))
                    return Failure("no nickname");
                account.Server = call["GS_ID"];
                return Status(J("GS_ID", account.Server));
            case "DepositUC":
                Orders.Add(J("uin", uin, "productId", call["productId"], "paid", false));
                return Failure("unpaid");
        }
        return Failure("unknown operation");
    }
}
