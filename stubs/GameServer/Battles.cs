// Stand-in for the game server's battles: both decks are played round by round (draw, wait, enter,
// attack) until a hero falls or a side has no card left; a manual battle answers one round at a
// time, each after the player's chosen cards come in.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public partial class StandInServer
{
    public class BattleCard
    {
        public string UUID;
        public string CardId;
        public int Attack;
        public int HP;
        public int Wait;
        public int State;
    }

    public class Side
    {
        public string Role;
        public string Name;
        public int Level;
        public int HP;
        public List<BattleCard> Cards = new List<BattleCard>();
        public List<BattleCard> Field = new List<BattleCard>();
        public JsonData Start;

        public bool Beaten { get { return HP <= 0 || Cards.TrueForAll(c => c.State == 3); } }
    }

    public class Battle
    {
        public string Id = Guid.NewGuid().ToString("N").Substring(0, 12);
        public string Kind;
        public string StageId;
        public string MapId;
        public int Level;
        public int Item;
        public Side A;
        public Side D;
        public int Round;
        public int Win;
        public List<JsonData> Rounds = new List<JsonData>();
    }

    private const int Deck = 0, Hand = 1, Field = 2, Dead = 3;

    /// <summary>The record's operation codes, as the client's Action reads them.</summary>
    private enum OpCode
    {
        Op_CardEnter = 1,
        Op_CardWaiting = 2,
        Op_CardReduceWait = 3,
        Op_Attack = 4,
        Op_CardHPVary = 5,
        Op_HeroHPVary = 6,
        Op_CardDie = 7,
    }

    private Side MakeSide(string role, string name, int level, int hp, IEnumerable<KeyValuePair<string, int>> cards)
    {
        Side side = new Side { Role = role, Name = name, Level = level, HP = hp };
        List<JsonData> json = new List<JsonData>();
        foreach (KeyValuePair<string, int> card in cards)
        {
            JsonData data = CardData(card.Key);
            int at = Math.Min(card.Value, data["AttackArray"].Count - 1);
            BattleCard c = new BattleCard { UUID = role[0] + (side.Cards.Count + 1).ToString(), CardId = card.Key, Attack = (int)data["AttackArray"][at], HP = (int)data["HpArray"][at], Wait = int.Parse(data["Wait"].ToString()) };
            side.Cards.Add(c);
            json.Add(J("UUID", c.UUID, "CardId", c.CardId, "Attack", c.Attack, "HP", c.HP, "Wait", c.Wait));
        }
        side.Start = J("NickName", name, "Level", level, "HP", hp, "Cards", json, "Runes", new JsonData[0]);
        return side;
    }

    private Side PlayerSide(User user)
    {
        List<KeyValuePair<string, int>> cards = new List<KeyValuePair<string, int>>();
        foreach (string id in user.Group)
        {
            UserCard card = user.Cards.Find(c => c.UserCardId == id);
            cards.Add(new KeyValuePair<string, int>(card.CardId, card.Level));
        }
        return MakeSide("attacker", user.NickName, user.Level, 1000 + 100 * user.Level, cards);
    }

    /// <summary>An enemy deck from the map table: {"HP", "Cards": ["cardId_level"]}.</summary>
    private Side EnemySide(string name, JsonData enemy, int extraHP)
    {
        List<KeyValuePair<string, int>> cards = new List<KeyValuePair<string, int>>();
        for (int i = 0; i < enemy["Cards"].Count; i++)
        {
            string[] card = enemy["Cards"][i].ToString().Split('_');
            cards.Add(new KeyValuePair<string, int>(card[0], int.Parse(card[1])));
        }
        return MakeSide("defender", name, 1, (int)enemy["HP"] + extraHP, cards);
    }

    private static JsonData Op(OpCode code, string uuid, string target, int value)
    {
        return J("Opp", (int)code, "UUID", uuid, "Target", target, "Value", value);
    }

    /// <summary>One round: each side draws a card, ready cards enter (for a manual round only the
    /// chosen ones), every card on the field hits the card across or the hero, and the hand's waits
    /// count down.</summary>
    private void PlayRound(Battle battle, HashSet<string> chosen)
    {
        battle.Round++;
        List<JsonData> ops = new List<JsonData>();
        foreach (Side side in new Side[] { battle.A, battle.D })
        {
            Side other = side == battle.A ? battle.D : battle.A;
            BattleCard drawn = side.Cards.Find(c => c.State == Deck);
            if (drawn != null)
            {
                drawn.State = Hand;
                ops.Add(Op(OpCode.Op_CardWaiting, drawn.UUID, string.Empty, drawn.Wait));
            }
            foreach (BattleCard c in side.Cards)
                if (c.State == Hand && c.Wait <= 0 && (side != battle.A || chosen == null || chosen.Contains(c.UUID)))
                {
                    c.State = Field;
                    side.Field.Add(c);
                    ops.Add(Op(OpCode.Op_CardEnter, c.UUID, string.Empty, 0));
                }
            for (int i = 0; i < side.Field.Count && !other.Beaten; i++)
            {
                BattleCard c = side.Field[i];
                List<BattleCard> targets = other.Field.FindAll(t => t.State == Field);
                BattleCard target = i < targets.Count ? targets[i] : null;
                ops.Add(Op(OpCode.Op_Attack, c.UUID, target != null ? target.UUID : other.Role, c.Attack));
                if (target != null)
                {
                    target.HP -= c.Attack;
                    ops.Add(Op(OpCode.Op_CardHPVary, target.UUID, string.Empty, -c.Attack));
                    if (target.HP <= 0)
                    {
                        target.State = Dead;
                        ops.Add(Op(OpCode.Op_CardDie, target.UUID, string.Empty, 0));
                    }
                }
                else
                {
                    other.HP -= c.Attack;
                    ops.Add(Op(OpCode.Op_HeroHPVary, c.UUID, other.Role, -c.Attack));
                }
            }
            side.Field.RemoveAll(c => c.State == Dead);
            other.Field.RemoveAll(c => c.State == Dead);
            foreach (BattleCard c in side.Cards)
                if (c.State == Hand && c.Wait > 0)
                    ops.Add(Op(OpCode.Op_CardReduceWait, c.UUID, string.Empty, --c.Wait));
        }
        if (battle.D.Beaten)
            battle.Win = 1;
        else if (battle.A.Beaten || battle.Round >= 30)
            battle.Win = 2;
        battle.Rounds.Add(J("Round", battle.Round, "Opps", ops));
    }

    /// <summary>Plays one round (manual) or to the end, answers the rounds played since the last reply.</summary>
    private JsonData Play(User user, Battle battle, bool toEnd, HashSet<string> chosen)
    {
        int from = battle.Rounds.Count;
        do
        {
            PlayRound(battle, chosen);
            chosen = null;
        }
        while (toEnd && battle.Win == 0);
        JsonData ext = battle.Win != 0 ? Settle(user, battle) : J();
        user.Battle = battle.Win != 0 ? null : battle;
        JsonData data = J("BattleId", battle.Id, "AttackPlayer", battle.A.Start, "DefendPlayer", battle.D.Start, "Win", battle.Win,
            "Battle", battle.Rounds.GetRange(from, battle.Rounds.Count - from), "ExtData", ext);
        if (battle.Win == 1 && battle.Kind == "stage" && (int)ext["StarUp"] == 1)
        {
            JsonData replay = JsonMapper.ToObject(data.ToJson());
            replay["Battle"] = ToJson(battle.Rounds);
            m_listRecords.Add(J("Id", m_listRecords.Count, "Stage", battle.StageId, "Star", battle.Level, "User", user.Key, "NickName", user.NickName, "Level", user.Level, "Reply", replay));
        }
        return Reply(user, data);
    }

    private JsonData StartStageBattle(Call call, User user)
    {
        JsonData map;
        JsonData stage = StageData(call["MapStageDetailId"], out map);
        if (stage == null || (bool)stage["Maze"] || !StageActive(user, call["MapStageDetailId"]))
            return Failure("关卡未开启");
        StageState state;
        user.Stages.TryGetValue(call["MapStageDetailId"], out state);
        int level = Math.Min(state == null ? 0 : state.Star, stage["Levels"].Count - 1);
        bool counter = state != null && state.Counter;
        if (!counter && user.Energy < (int)stage["Levels"][level]["Energy"])
            return Failure("体力不足");
        Battle battle = new Battle { Kind = "stage", StageId = call["MapStageDetailId"], MapId = map["ID"].ToString(), Level = level };
        battle.A = PlayerSide(user);
        battle.D = EnemySide(stage["Name"].ToString(), stage["Levels"][level]["Enemy"], 0);
        return Play(user, battle, call["isManual"] != "1", null);
    }

    private JsonData ContinueBattle(Call call, User user)
    {
        Battle battle = user.Battle;
        if (battle == null || battle.Id != call["battleid"])
            return Failure("战斗不存在");
        HashSet<string> chosen = new HashSet<string>(call["stage"].Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries));
        user.ManualCards = call["stage"];
        return Play(user, battle, call["isManual"] != "1" && call["manual"] != "1", chosen);
    }

    private JsonData StartMazeBattle(Call call, User user)
    {
        MazeState maze = Maze(user, call["MapStageId"]);
        int item;
        if (maze.Clear || call["Layer"] != maze.Layer.ToString() || !int.TryParse(call["ItemIndex"], out item) || item < 0 || item >= maze.Done.Length || maze.Done[item])
            return Failure("这里已经探索过了");
        JsonData guard = null;
        for (int i = 0; i < Maps.Count; i++)
            for (int j = 0; Maps[i]["ID"].ToString() == call["MapStageId"] && j < Maps[i]["Stages"].Count; j++)
                if ((bool)Maps[i]["Stages"][j]["Maze"])
                    guard = Maps[i]["Stages"][j]["Levels"][0]["Enemy"];
        if (guard == null)
            return Failure("没有这个迷宫");
        Battle battle = new Battle { Kind = "maze", MapId = call["MapStageId"], Level = maze.Layer, Item = item };
        battle.A = PlayerSide(user);
        battle.D = EnemySide("迷宫守卫", guard, 200 * (maze.Layer - 1) + (item == maze.Done.Length - 1 ? 300 : 0));
        return Play(user, battle, call["manual"] != "1", null);
    }

    private JsonData StartOtherBattle(string op, Call call, User user)
    {
        Battle battle = new Battle { Kind = op };
        battle.A = PlayerSide(user);
        User rival = null;
        foreach (User other in Users.Values)
            if (other.Uid == call["Competitor"] && other != user)
                rival = other;
        battle.D = rival != null ? PlayerSide(rival) : EnemySide("山贼", J("HP", 800 + 100 * user.Level, "Cards", new string[] { "110_" + Math.Min(user.Level, 10), "102_" + Math.Min(user.Level, 10) }), 0);
        battle.D.Role = "defender";
        return Play(user, battle, call["isManual"] != "1" && call["manual"] != "1", null);
    }

    private bool StageActive(User user, string stageId)
    {
        if (user.Stages.ContainsKey(stageId) || Maps[0]["Stages"][0]["ID"].ToString() == stageId)
            return true;
        foreach (KeyValuePair<string, StageState> played in user.Stages)
        {
            JsonData map;
            JsonData stage = StageData(played.Key, out map);
            if (stage != null && (stage["Next"].ToString() == stageId || (stage["NextBranch"].ToString() == stageId && played.Value.Star >= stage["Levels"].Count)))
                return true;
        }
        return false;
    }

    /// <summary>What a finished battle brings: stars and unlocks, coins, exp, cards, energy.</summary>
    private JsonData Settle(User user, Battle battle)
    {
        bool win = battle.Win == 1;
        if (battle.Kind == "maze")
        {
            MazeState maze = Maze(user, battle.MapId);
            int coins = win ? 50 * battle.Level : 0, exp = win ? 10 * battle.Level : 2;
            if (win)
            {
                maze.Done[battle.Item] = true;
                if (Array.TrueForAll(maze.Done, d => d))
                {
                    maze.Done = new bool[3];
                    if (maze.Layer == 3)
                        maze.Clear = true;
                    else
                        maze.Layer++;
                }
            }
            user.Coins += coins;
            AddExp(user, exp);
            return J("Award", J("Coins", coins, "Exp", exp));
        }
        if (battle.Kind != "stage")
        {
            int coins = win ? 100 : 10, exp = win ? 20 : 5;
            user.Coins += coins;
            AddExp(user, exp);
            return J("Award", J("Coins", coins, "Exp", exp, "Honor", win ? 10 : 0, "attackPoint", win ? "10" : "0", "mvpCDTime", 0, "Anger", "0"));
        }
        JsonData map;
        JsonData stage = StageData(battle.StageId, out map);
        StageState state;
        user.Stages.TryGetValue(battle.StageId, out state);
        bool counter = state != null && state.Counter;
        int starUp = 0;
        List<string> bonus = new List<string>(), first = new List<string>();
        if (win)
        {
            if (counter)
                state.Counter = false;
            else if (state == null)
            {
                user.Stages[battle.StageId] = new StageState { Star = 1 };
                starUp = 1;
                first.Add("Coins_100");
                if ((bool)stage["Boss"])
                {
                    first.Add("Card_107");
                    AddCard(user, "107");
                    StageState opening;
                    if (user.Stages.TryGetValue(map["Stages"][0]["ID"].ToString(), out opening))
                        opening.Counter = true;
                    Achieve(user, "击败" + stage["Name"]);
                }
            }
            else if (state.Star < stage["Levels"].Count)
            {
                state.Star++;
                starUp = 1;
            }
            bonus.Add("Coins_" + (50 + 20 * battle.Level));
            bonus.Add("Exp_" + (10 + 5 * battle.Level));
        }
        else
            bonus.Add("Exp_5");
        if (!counter)
            user.Energy -= (int)stage["Levels"][battle.Level]["Energy"];
        foreach (string item in bonus.Concat(first))
        {
            string[] parts = item.Split('_');
            if (parts[0] == "Coins") user.Coins += int.Parse(parts[1]);
            if (parts[0] == "Exp") AddExp(user, int.Parse(parts[1]));
        }
        return J("Bonus", bonus, "FirstBonusWin", first, "StarUp", starUp, "Exp", user.Exp, "PrevExp", PrevExp(user.Level), "NextExp", NextExp(user.Level), "UserLevel", user.Level);
    }
}
