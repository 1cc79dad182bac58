/*
 * Holds the player's state as parsed from the game server's replies: profile, stage progress,
 * cards, card groups and thieves. RequestUserInfo and RequestUserStage send the requests. Their
 * handlers rebuild the parsed objects when a reply succeeds, then broadcast the reply to the UI
 * whether or not it succeeded. UserInfo reads its fields from the raw reply. UserStages and
 * UserMap work out unlocks and stars by joining the played stages with the map table, and
 * UserCardGroups looks up each group's cards in the current UserCards to total attack and energy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// The player's data as the game server last sent it. Each request broadcasts its reply to the
/// screens (OnGetUserInfo, OnGetUserStage) once the data is parsed.
/// </summary>
public class UserData
{
    private static UserData s_instance = new UserData();
    public static UserData Instance { get { return s_instance; } }

    /// <summary>Seconds after which a key press asks the logged-in player's info again.</summary>
    public const float m_fUserInfoLifeTime = 60.0f;

    public UserInfo Info = null;
    public UserStages Stages = null;
    /// <summary>
    /// Cards and groups start as empty objects, not null, so they can be queried before the first
    /// reply.
    /// </summary>
    public UserCardGroups CardGroup = new UserCardGroups(null);
    public UserCards Cards = new UserCards(null);
    public ThievesInfo Thieves = null;
    public bool InBattle = false;
    public int m_n32TagLevel_Card = 0;

    /// <summary>
    /// Time of the last successful user-info reply, in seconds since startup; failed replies leave
    /// it unchanged.
    /// </summary>
    private float m_fUserInfoTime = 0;
    private bool m_bRequestingUserInfo = false;

    public bool UserInfoTimeout
    {
        // True only when data has arrived, no request is in flight and more than 60 s have passed;
        // for example, a reply at 100 s makes it true from just past 160 s.
        get { return Info != null && !m_bRequestingUserInfo && Time.realtimeSinceStartup - m_fUserInfoTime > m_fUserInfoLifeTime; }
    }

    public void Clear()
    {
        Info = null;
        Stages = null;
        // Cards and groups go back to empty objects and the other fields to their initial values;
        // the request flag and the timestamp are kept.
        CardGroup = new UserCardGroups(null);
        Cards = new UserCards(null);
        Thieves = null;
        InBattle = false;
        m_n32TagLevel_Card = 0;
    }

    public void RequestUserInfo()
    {
        // The flag holds UserInfoTimeout false until the reply arrives, whether it succeeds or
        // fails.
        m_bRequestingUserInfo = true;
        HttpClient.Instance.Request("user.php?do=GetUserinfo", null, OnAckUserInfo);
    }

    private void OnAckUserInfo(Response ret)
    {
        // Cleared before the success check, so a failed reply does not leave UserInfoTimeout stuck
        // at false.
        m_bRequestingUserInfo = false;
        if (ret.Success)
        {
            m_fUserInfoTime = Time.realtimeSinceStartup;
            Info = new UserInfo(ret.Data);
            // Groups, cards and thieves are replaced only when the reply carries them; otherwise
            // the previous objects stay.
            if (ret.Data.Contains("CardGroups"))
            {
                CardGroup = new UserCardGroups(ret.Data["CardGroups"]);
            }
            if (ret.Data.Contains("Cards"))
            {
                Cards = new UserCards(ret.Data["Cards"]);
            }
            if (ret.Data.Contains("Thieves"))
            {
                Thieves = new ThievesInfo(ret.Data["Thieves"]);
            }
        }
        // The broadcast comes after parsing and also runs on failure, so listeners read the new
        // data and a screen waiting on the reply can still end its loading.
        UISystem.Instance.BroadcastMessage("OnGetUserInfo", ret);
    }

    public void RequestUserStage()
    {
        HttpClient.Instance.Request("mapstage.php?do=GetUserMapStages", null, OnAckUserStage);
    }

    private void OnAckUserStage(Response ret)
    {
        if (ret.Success)
        {
            // A new UserStages also drops the UserMap cache held by the old one.
            Stages = new UserStages(ret.Data);
        }
        UISystem.Instance.BroadcastMessage("OnGetUserStage", ret);
    }
}

/// <summary>
/// The user-info reply: fields are read from the reply as it came, money and progress are kept
/// locally once the game changes them.
/// </summary>
public class UserInfo
{
    public JsonData m_pobjData;

    private Dictionary<string, int> m_dictFreshSteps = new Dictionary<string, int>();

    public UserInfo(JsonData data)
    {
        m_pobjData = data;
        UID = Text("Uid");
        UserName = Text("UserName");
        NickName = Text("NickName");
        Sex = Number("Sex");
        Avatar = Text("Avatar");
        Level = Number("Level");
        Exp = Number("Exp");
        PrevExp = Number("PrevExp");
        // Runs after Exp is set, because NextExpParse falls back to Exp.
        NextExp = NextExpParse(Text("NextExp"));
        Coins = Number("Coins");
        Cash = Number("Cash");
        Ticket = Number("Ticket");
        Energy = Number("Energy");
        HP = Number("HP");
        LeaderShip = Number("LeaderShip");
        DefaultGroup = Text("DefaultGroup");
        SalaryCount = Number("SalaryCount");
        FriendApplyNum = Number("FriendApplyNum");
        NewEmail = Number("NewEmail");
        // Any nonzero number counts as true; a missing field gives false.
        Boss = Number("Boss") != 0;
        InviteCode = Text("InviteCode");
        isCardUser = Number("isCardUser") != 0;
        // MinValue is kept when no date is sent; a date is parsed with the invariant culture, so
        // the device locale does not change how it is read.
        CardExpire = DateTime.MinValue;
        if (!string.IsNullOrEmpty(Text("CardExpire")))
        {
            CardExpire = DateTime.Parse(Text("CardExpire"), System.Globalization.CultureInfo.InvariantCulture);
        }
        // "FreshStep" is "guide_step" pairs joined by commas, e.g. "1_21,7_0".
        foreach (string pair in Text("FreshStep").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = pair.Split('_');
            // A later pair for the same guide replaces an earlier one; the split skips the empty
            // entries left by doubled commas.
            m_dictFreshSteps[parts[0]] = int.Parse(parts[1]);
        }
    }

    private string Text(string key)
    {
        // A missing key and a null value both read as an empty string, so the constructor's
        // lookups do not fail on absent fields.
        return m_pobjData.Contains(key) && m_pobjData[key] != null ? m_pobjData[key].ToString() : string.Empty;
    }

    private int Number(string key)
    {
        int n = 0;
        // TryParse leaves 0 when the text is empty or not an integer, so a missing number reads as
        // 0.
        int.TryParse(Text(key), out n);
        return n;
    }

    public string UID;
    public string UserName;
    public string NickName;
    public int Sex;
    public string Avatar;
    public int Level;
    public int Exp;
    public int PrevExp;
    public int NextExp;
    public int Coins;
    public int Cash;
    public int Ticket;
    public int Energy;
    public int HP;
    public int LeaderShip;
    public string DefaultGroup;
    public int SalaryCount;
    public int FriendApplyNum;
    public int NewEmail;
    public bool Boss;
    public string InviteCode;
    public bool isCardUser;
    public DateTime CardExpire;

    public bool isMale { get { return Sex == 0; } }

    public JsonData DevoteActStatus { get { return m_pobjData["DevoteActStatus"]; } }

    /// <summary>At the top level the server sends no next threshold: "" or "-1" gives the current exp.</summary>
    public int NextExpParse(string nextExp)
    {
        int n;
        if (!int.TryParse(nextExp, out n) || n < 0)
        {
            // For example, with Exp 500, "-1" or "" returns 500, while "800" returns 800.
            return Exp;
        }
        return n;
    }

    public int GetFreshStep(string guideID)
    {
        int step;
        // A guide with no recorded step reads as step 0.
        return m_dictFreshSteps.TryGetValue(guideID, out step) ? step : 0;
    }

    public void SetFreshStep(string guideID, int step)
    {
        m_dictFreshSteps[guideID] = step;
    }

    /// <summary>Deck slots a level opens: 3 at level 1, one more every 5 levels, at most 10.</summary>
    public static int CardSlotThatLevel(int level)
    {
        if (level < 1)
        {
            return 0;
        }
        // Integer division steps every 5 levels: level 5 gives 3, level 6 gives 4, and level 36
        // gives 3 + 7 = 10; level 41 stays at 10 and levels below 1 give 0.
        return Math.Min(10, 3 + (level - 1) / 5);
    }
}

/// <summary>
/// The player's progress: the stages played ({"<stageId>": {"Star": n, "Counter": 0|1}}). Maps and
/// unlocks follow from them and from the map table.
/// </summary>
public class UserStages
{
    private Dictionary<string, UserStage> m_dictStages = new Dictionary<string, UserStage>();
    /// <summary>
    /// The UserMap objects made by GetMap, one per map id, kept for the life of this object.
    /// </summary>
    private Dictionary<string, UserMap> m_dictMaps = new Dictionary<string, UserMap>();

    public UserStages(JsonData data)
    {
        if (data != null && data.IsObject)
        {
            foreach (string id in data.Keys)
            {
                UserStage stage = new UserStage();
                stage.Star = int.Parse(data[id]["Star"].ToString());
                stage.hasCounter = data[id].Contains("Counter") && data[id]["Counter"].ToString() == "1";
                m_dictStages[id] = stage;
            }
        }
    }

    public UserStage GetStage(string stageID)
    {
        UserStage stage;
        return stageID != null && m_dictStages.TryGetValue(stageID, out stage) ? stage : null;
    }

    public UserStage CreateStage(string stageID)
    {
        UserStage stage = new UserStage();
        // Records the stage as played with 1 star, replacing any entry already kept for that id.
        stage.Star = 1;
        m_dictStages[stageID] = stage;
        return stage;
    }

    /// <summary>
    /// Played stages are active; so is the first stage of the first map, the next stage of a played
    /// one, and the branch of one whose every level is starred.
    /// </summary>
    public bool IsStageActive(string stageID)
    {
        if (m_dictStages.ContainsKey(stageID))
        {
            return true;
        }
        MapDataBase db = Singleton<MapDataBase>.Instance;
        // Checked before the loop, so a player with no stages played still has a stage to start
        // on.
        if (db.MapArray.Length > 0 && db.MapArray[0].StageCount > 0 && db.MapArray[0].Get(0).ID == stageID)
        {
            return true;
        }
        foreach (KeyValuePair<string, UserStage> pair in m_dictStages)
        {
            MapDataBase.StageData played = db.GetStageData(pair.Key);
            if (played == null)
            {
                // A played stage that is missing from the map table cannot open anything.
                continue;
            }
            // With LevelCount 3, a played stage with 3 stars opens both Next and NextBranch, while
            // one with 2 stars opens only Next.
            if (played.Next == stageID || (played.NextBranch == stageID && pair.Value.Star >= played.LevelCount))
            {
                return true;
            }
        }
        return false;
    }

    public UserMap GetMap(string mapID)
    {
        // A map unknown to the map table gives null and is not cached.
        if (Singleton<MapDataBase>.Instance.GetMapData(mapID) == null)
        {
            return null;
        }
        UserMap map;
        if (!m_dictMaps.TryGetValue(mapID, out map))
        {
            map = new UserMap(this, mapID);
            m_dictMaps[mapID] = map;
        }
        return map;
    }
}

public class UserStage
{
    public int Star;
    public bool hasCounter;
}

/// <summary>
/// One map of the player's progress, worked out from its stages each time it is read.
/// </summary>
public class UserMap
{
    private UserStages m_pobjStages;
    private string m_strMapID;

    public UserMap(UserStages stages, string mapID)
    {
        m_pobjStages = stages;
        m_strMapID = mapID;
    }

    /// <summary>
    /// Yields the played stages in the map table's order and skips those never played; nothing is
    /// stored, so a later CreateStage shows up at once.
    /// </summary>
    private IEnumerable<UserStage> Played()
    {
        MapDataBase.MapData data = Singleton<MapDataBase>.Instance.GetMapData(m_strMapID);
        for (int i = 0; i < data.StageCount; i++)
        {
            UserStage stage = m_pobjStages.GetStage(data.Get(i).ID);
            if (stage != null)
            {
                yield return stage;
            }
        }
    }

    public int Star
    {
        get
        {
            int star = 0;
            foreach (UserStage stage in Played())
            {
                // Unplayed stages add nothing, so a map never played has 0 stars.
                star += stage.Star;
            }
            return star;
        }
    }

    public bool hasCounter
    {
        get
        {
            foreach (UserStage stage in Played())
            {
                if (stage.hasCounter)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool isActive
    {
        get
        {
            MapDataBase.MapData data = Singleton<MapDataBase>.Instance.GetMapData(m_strMapID);
            // A map with no stages counts as inactive; otherwise the map is active when its first
            // stage is.
            return data.StageCount > 0 && m_pobjStages.IsStageActive(data.Get(0).ID);
        }
    }
}

public class UserCardInfo
{
    public string UserCardId;
    public string CardId;
    public int Level;
}

/// <summary>
/// The player's cards by user-card id: [{"UserCardId", "CardId", "Level"}].
/// </summary>
public class UserCards
{
    private Dictionary<string, UserCardInfo> m_dictCards = new Dictionary<string, UserCardInfo>();
    public int MaxStar = 0;

    public UserCards(JsonData data)
    {
        for (int i = 0; data != null && i < data.Count; i++)
        {
            UserCardInfo card = new UserCardInfo();
            card.UserCardId = data[i]["UserCardId"].ToString();
            card.CardId = data[i]["CardId"].ToString();
            card.Level = int.Parse(data[i]["Level"].ToString());
            // When two cards share a UserCardId, the later entry replaces the earlier one.
            m_dictCards[card.UserCardId] = card;
            CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(card.CardId);
            // MaxStar is the highest star among the cards the card table knows; it stays 0 when
            // there are none.
            if (info != null && info.Star > MaxStar)
            {
                MaxStar = info.Star;
            }
        }
    }

    public UserCardInfo Get(string userCardId)
    {
        UserCardInfo card;
        return userCardId != null && m_dictCards.TryGetValue(userCardId, out card) ? card : null;
    }
}

/// <summary>
/// The player's card groups: [{"GroupId", "UserCardIds": "id_id_..."}].
/// </summary>
public class UserCardGroups
{
    private List<string> m_listGroupIDs = new List<string>();
    private Dictionary<string, string[]> m_dictGroupCards = new Dictionary<string, string[]>();

    public UserCardGroups(JsonData data)
    {
        for (int i = 0; data != null && i < data.Count; i++)
        {
            string id = data[i]["GroupId"].ToString();
            // The list keeps the reply's order for GetUserCardGroupIDs; a repeated GroupId appears
            // twice there, while the dictionary keeps only the last one's cards.
            m_listGroupIDs.Add(id);
            // "12_34_" splits into "12" and "34"; an empty string gives a group with no cards.
            m_dictGroupCards[id] = data[i]["UserCardIds"].ToString().Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    public string[] GetUserCardGroupIDs()
    {
        return m_listGroupIDs.ToArray();
    }

    public string[] GetUserCardIDs(string groupID)
    {
        string[] ids;
        // An unknown or null group gives an empty array rather than null.
        return groupID != null && m_dictGroupCards.TryGetValue(groupID, out ids) ? ids : new string[0];
    }

    public UserCardInfo GetUserCardInfo(string userCardId)
    {
        // Looks the card up in the shared UserData's current cards, not in data held by this
        // object.
        return UserData.Instance.Cards.Get(userCardId);
    }

    /// <summary>The group's attack: each card's attack at its level.</summary>
    public int GetAttack(string groupID)
    {
        // The card's level indexes AttackArray and is capped at the last entry: with 11 entries, a
        // level 12 card reads index 10.
        return Sum(groupID, (card, info) => info.AttackArray[Math.Min(card.Level, info.AttackArray.Length - 1)]);
    }

    /// <summary>The group's energy: its cards' costs.</summary>
    public int GetEnergy(string groupID)
    {
        return Sum(groupID, (card, info) => info.Cost);
    }

    private int Sum(string groupID, Func<UserCardInfo, CardInfo, int> value)
    {
        int sum = 0;
        foreach (string id in GetUserCardIDs(groupID))
        {
            UserCardInfo card = GetUserCardInfo(id);
            // An id with no card, or whose card is missing from the card table, is skipped and
            // adds nothing.
            CardInfo info = card == null ? null : Singleton<CardDataBase>.Instance.GetCardForID(card.CardId);
            if (info != null)
            {
                sum += value(card, info);
            }
        }
        return sum;
    }
}

/// <summary>
/// The thieves that raid the player: [{"UserThievesId", "isDead", "FleeTime"}].
/// </summary>
public class ThievesInfo
{
    public class Thief
    {
        public string UserThievesId;
        public bool isDead;
        public int FleeTime;
    }

    private List<Thief> m_listThieves = new List<Thief>();

    public ThievesInfo(JsonData data)
    {
        for (int i = 0; data != null && i < data.Count; i++)
        {
            Thief thief = new Thief();
            thief.UserThievesId = data[i]["UserThievesId"].ToString();
            // "1" means dead; any other text reads as alive.
            thief.isDead = data[i]["isDead"].ToString() == "1";
            thief.FleeTime = int.Parse(data[i]["FleeTime"].ToString());
            m_listThieves.Add(thief);
        }
    }

    public int Count { get { return m_listThieves.Count; } }

    public Thief Get(int index)
    {
        // An index outside the list gives null instead of throwing.
        return index >= 0 && index < m_listThieves.Count ? m_listThieves[index] : null;
    }
}
