// Stand-in for the game server (/gs/<file>.php?do=<op>): users, progress, shop and battles in
// memory. Battles are simulated from both decks with the game's own card and map tables.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

public partial class StandInServer
{
    public class UserCard
    {
        public string UserCardId;
        public string CardId;
        public int Level;
    }

    public class StageState
    {
        public int Star;
        public bool Counter;
    }

    public class MazeState
    {
        public int Layer = 1;
        public bool Clear;
        public int FreeReset = 1;
        public bool[] Done = new bool[3];
    }

    public class User
    {
        public string Key;
        public string Uid;
        public string UserName;
        public string NickName = string.Empty;
        public string InviteCode;
        public int Sex;
        public int Level = 1;
        public int Exp;
        public int Coins = 2000;
        public int Cash = 100;
        public int Ticket = 1;
        public int Energy = 50;
        public int LostPoint;
        public int NewEmail;
        /// <summary>The cards the player sent into the last manual round.</summary>
        public string ManualCards;
        public int FriendApplies;
        public bool CardUser;
        public DateTime CardExpire = DateTime.MinValue;
        public bool FirstRecharge;
        public int SeenVersion;
        public Dictionary<string, int> Fresh = new Dictionary<string, int>();
        public List<JsonData> Salary = new List<JsonData>();
        public List<UserCard> Cards = new List<UserCard>();
        public List<string> Group = new List<string>();
        public Dictionary<string, StageState> Stages = new Dictionary<string, StageState>();
        public Dictionary<string, MazeState> Mazes = new Dictionary<string, MazeState>();
        public Dictionary<string, int> Bought = new Dictionary<string, int>();
        public HashSet<string> Achieved = new HashSet<string>();
        public List<string> NewAchievements = new List<string>();
        public HashSet<string> MapAwards = new HashSet<string>();
        public Battle Battle;
    }

    public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
    /// <summary>Whether the world boss event is live.</summary>
    public bool BossEvent;
    private readonly Dictionary<string, string> m_dictSessions = new Dictionary<string, string>();
    private readonly List<JsonData> m_listRecords = new List<JsonData>();
    private readonly Random m_random = new Random();
    private JsonData m_pobjMaps;
    private Dictionary<string, JsonData> m_dictCards;

    private JsonData Table(string name)
    {
        return JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name + ".json")));
    }

    private JsonData Maps { get { return m_pobjMaps ?? (m_pobjMaps = Table("maps")["maps"]); } }

    private JsonData CardData(string id)
    {
        if (m_dictCards == null)
        {
            m_dictCards = new Dictionary<string, JsonData>();
            JsonData cards = Table("cards")["cards"];
            for (int i = 0; i < cards.Count; i++)
                m_dictCards[cards[i]["CardId"].ToString()] = cards[i];
        }
        return m_dictCards[id];
    }

    private JsonData StageData(string id, out JsonData map)
    {
        for (int i = 0; i < Maps.Count; i++)
            for (int j = 0; j < Maps[i]["Stages"].Count; j++)
                if (Maps[i]["Stages"][j]["ID"].ToString() == id)
                {
                    map = Maps[i];
                    return Maps[i]["Stages"][j];
                }
        map = null;
        return null;
    }

    private User FindUser(string key)
    {
        User user;
        return Users.TryGetValue(key, out user) ? user : null;
    }

    /// <summary>A new player starts with three cards and a welcome salary; the guides for screens
    /// this client does not hold are done, the maze guides open.</summary>
    private User NewUser(string key, string uid, string userName)
    {
        User user = new User { Key = key, Uid = uid, UserName = userName, InviteCode = "I" + uid };
        foreach (KeyValuePair<string, int> done in new Dictionary<string, int> { { "0", 12 }, { "1", 22 }, { "2", 17 }, { "3", 17 }, { "4", 13 }, { "5", 16 }, { "6", 5 }, { "9", 9 }, { "10", 4 } })
            user.Fresh[done.Key] = done.Value;
        foreach (string cardId in new string[] { "110", "101", "102" })
            user.Group.Add(AddCard(user, cardId).UserCardId);
        user.Salary.Add(J("AwardType", "1", "AwardValue", "500", "Description", "新手礼金"));
        user.Salary.Add(J("AwardType", "2", "AwardValue", "20", "Description", "新手礼金"));
        user.Salary.Add(J("AwardType", "3", "AwardValue", "1", "Description", "新手礼金"));
        user.Salary.Add(J("AwardType", "7", "AwardValue", "1", "Description", "VIP"));
        Users[key] = user;
        return user;
    }

    private UserCard AddCard(User user, string cardId)
    {
        UserCard card = new UserCard { UserCardId = user.Uid + (user.Cards.Count + 1).ToString("000"), CardId = cardId, Level = 0 };
        user.Cards.Add(card);
        return card;
    }

    private static int PrevExp(int level) { return 50 * level * (level - 1); }
    private static int NextExp(int level) { return PrevExp(level + 1); }

    private void AddExp(User user, int exp)
    {
        user.Exp += exp;
        while (user.Exp >= NextExp(user.Level))
        {
            user.Level++;
            user.Energy += 10;
        }
    }

    private void Achieve(User user, string name)
    {
        if (user.Achieved.Add(name))
            user.NewAchievements.Add(name);
    }

    /// <summary>A success reply, with the patch version and achievements the player has not seen.</summary>
    private JsonData Reply(User user, JsonData data)
    {
        JsonData reply = Status(data);
        if (user != null && user.SeenVersion < PatchVersion)
        {
            user.SeenVersion = PatchVersion;
            reply["version"] = J("http", PatchVersion);
        }
        if (user != null && user.NewAchievements.Count > 0)
        {
            JsonData list = new JsonData();
            foreach (string name in user.NewAchievements)
                list.Add(J("Name", name));
            user.NewAchievements.Clear();
            reply["AchievementInfos"] = list;
        }
        return reply;
    }

    private JsonData Login(Call call, string key, string uid, string userName)
    {
        User user = FindUser(key) ?? NewUser(key, uid, userName);
        call.SetCookie = Guid.NewGuid().ToString("N");
        m_dictSessions[call.SetCookie] = key;
        user.SeenVersion = 0;
        Achieve(user, "初入江湖");
        return Reply(user, J("isSetNick", user.NickName == string.Empty ? 1 : 0, "Uid", user.Uid));
    }

    /// <summary>Test hook: the pay center confirms an order. Nothing but a test calls it.</summary>
    public void MarkPaid(string uid, string productId, int cash)
    {
        lock (m_lock)
        {
            foreach (User user in Users.Values)
            {
                if (user.Uid != uid)
                    continue;
                user.FirstRecharge = true;
                user.Cash += cash;
                if (productId.Contains("cashpackage"))
                {
                    user.CardUser = true;
                    user.CardExpire = DateTime.Now.AddDays(30);
                }
            }
        }
    }

    private JsonData Game(Call call)
    {
        string file = Path.GetFileNameWithoutExtension(call.Path);
        switch (file + "." + call.Op)
        {
            case "login.SppLogin":
                Account spp;
                if (!SppAccounts.TryGetValue(call["PUID"], out spp) || call["PSign"] != Sign("spp", call["PUID"], call["PTime"]) || call["PWSign"] != Sign("sppw", call["PUID"], call["PTime"]))
                    return Failure("登录验证失败");
                return Login(call, "spp:" + spp.Uid, spp.Uid, spp.UserName ?? "spp_" + spp.Uid);
            case "login.PassportLogin":
                Account pp;
                if (!PassportAccounts.TryGetValue(call["Password"], out pp) || call["key"] != Sign("pp", pp.Uid, call["time"]))
                    return Failure("登录验证失败");
                return Login(call, "pp:" + pp.Uid, pp.Uid, pp.UserName);
            case "login.MpLogin":
                Account master;
                if (!MasterAccounts.TryGetValue(call["uin"], out master) || call["ppsign"] != Sign("pp", call["uin"], call["time"]))
                    return Failure("登录验证失败");
                return Login(call, "m:" + master.UserName, master.Uid, master.UserName);
            case "record.Get":
                int index;
                if (!int.TryParse(call["id"], out index) || index < 0 || index >= m_listRecords.Count)
                    return Failure("no such record");
                return Status(m_listRecords[index]["Reply"]);
        }
        string key;
        User user = call.Cookie != null && m_dictSessions.TryGetValue(call.Cookie, out key) ? FindUser(key) : null;
        if (user == null)
            return Failure("请重新登录");
        return UserOp(file + "." + call.Op, call, user);
    }
}
