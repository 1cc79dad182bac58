// Stand-in for the game server's operations on a logged-in player.
using System;
using System.Collections.Generic;
using LitJson;

public partial class StandInServer
{
    private JsonData UserInfo(User user)
    {
        List<string> fresh = new List<string>();
        foreach (KeyValuePair<string, int> step in user.Fresh)
            fresh.Add(step.Key + "_" + step.Value);
        List<JsonData> cards = new List<JsonData>();
        foreach (UserCard card in user.Cards)
            cards.Add(J("UserCardId", card.UserCardId, "CardId", card.CardId, "Level", card.Level));
        List<JsonData> groups = new List<JsonData> { J("GroupId", "1", "UserCardIds", string.Join("_", user.Group)) };
        return J("Uid", user.Uid, "UserName", user.UserName, "NickName", user.NickName, "Sex", user.Sex, "Avatar", "0",
            "Level", user.Level, "Exp", user.Exp, "PrevExp", PrevExp(user.Level), "NextExp", NextExp(user.Level),
            "Coins", user.Coins, "Cash", user.Cash, "Ticket", user.Ticket, "Energy", user.Energy,
            "HP", 1000 + 100 * user.Level, "LeaderShip", 30 + 2 * user.Level, "DefaultGroup", "1",
            "SalaryCount", user.Salary.Count, "FriendApplyNum", user.FriendApplies, "NewEmail", user.NewEmail, "Boss", BossEvent ? 1 : 0,
            "DevoteActStatus", J("maze", false), "InviteCode", user.InviteCode,
            "isCardUser", CardUser(user) ? 1 : 0,
            "CardExpire", user.CardExpire == DateTime.MinValue ? string.Empty : user.CardExpire.ToString("s"),
            "FreshStep", string.Join(",", fresh), "CardGroups", groups, "Cards", cards);
    }

    private static readonly JsonData[] s_szGoods =
    {
        J("GoodsId", "1", "Name", "金币召唤", "Content", "随机获得一张1至3星卡牌", "Coins", 1000, "Cash", 0, "Ticket", 0, "Add", 0, "Stars", J("min", 1, "max", 3)),
        J("GoodsId", "2", "Name", "钻石召唤", "Content", "随机获得一张2至5星卡牌", "Coins", 0, "Cash", 50, "Ticket", 0, "Add", 10, "Stars", J("min", 2, "max", 5)),
        J("GoodsId", "3", "Name", "魔幻召唤", "Content", "随机获得一张3至5星卡牌", "Coins", 0, "Cash", 0, "Ticket", 1, "Add", 0, "Stars", J("min", 3, "max", 5)),
        J("GoodsId", "4", "Name", "十连召唤", "Content", "获得十张卡牌", "Coins", 0, "Cash", 450, "Ticket", 0, "Add", 0, "Stars", J("min", 1, "max", 5)),
    };

    private JsonData UserOp(string op, Call call, User user)
    {
        switch (op)
        {
            case "user.GetUserinfo":
                return Reply(user, UserInfo(user));
            case "user.EditNickName":
                string nick = call["NickName"].Trim();
                if (nick == string.Empty)
                    return Failure("昵称不能为空");
                foreach (User other in Users.Values)
                    if (other != user && other.NickName == nick)
                        return Failure("昵称已被使用");
                user.NickName = nick;
                user.Sex = call["Sex"] == "1" ? 1 : 0;
                return Reply(user, J("NickName", nick));
            case "user.EditLostPoint":
                user.LostPoint = Math.Max(user.LostPoint, int.Parse(call["LostPoint"]));
                return Reply(user, J("LostPoint", user.LostPoint));
            case "user.EditFresh":
                string[] step = call["FreshStep"].Split('_');
                user.Fresh[step[0]] = int.Parse(step[1]);
                return Reply(user, J("FreshStep", call["FreshStep"]));
            case "user.GetUserSalary":
                return Reply(user, J("SalaryInfos", user.Salary));
            case "user.AwardSalary":
                foreach (JsonData salary in user.Salary)
                {
                    int value = int.Parse(salary["AwardValue"].ToString());
                    switch (salary["AwardType"].ToString())
                    {
                        case "1": user.Coins += value; break;
                        case "2": user.Cash += value; break;
                        case "3": user.Ticket += value; break;
                    }
                }
                user.Salary.Clear();
                return Reply(user, J("Coins", user.Coins, "Cash", user.Cash, "Ticket", user.Ticket));
            case "mapstage.GetUserMapStages":
                JsonData stages = J();
                foreach (KeyValuePair<string, StageState> stage in user.Stages)
                    stages[stage.Key] = J("Star", stage.Value.Star, "Counter", stage.Value.Counter ? 1 : 0);
                return Reply(user, stages);
            case "mapstage.EditUserMapStages":
                return StartStageBattle(call, user);
            case "mapstage.Battle":
            case "maze.ManualBattle":
            case "arena.FreeFightManual":
            case "dungeon.FightManual":
                return ContinueBattle(call, user);
            case "mapstage.GetStrategy":
                JsonData map;
                if (StageData(call["MapStageDetailId"], out map) == null)
                    return Failure("没有这个关卡");
                List<JsonData> records = new List<JsonData>();
                foreach (JsonData record in m_listRecords)
                    if (record["Stage"].ToString() == call["MapStageDetailId"] && record["Star"].ToString() == call["Star"] && record["User"].ToString() != user.Key)
                        records.Add(J("NickName", record["NickName"], "Level", record["Level"], "Url", GameServerUrl + "record.php?do=Get&id=" + record["Id"]));
                return Reply(user, ToJson(records));
            case "mapstage.ClearMonster":
                if (!CardUser(user))
                    return Failure("月卡用户才能自动清除");
                int cleared = 0;
                foreach (StageState stage in user.Stages.Values)
                    if (stage.Counter)
                    {
                        stage.Counter = false;
                        cleared++;
                    }
                user.Coins += 100 * cleared;
                AddExp(user, 20 * cleared);
                return Reply(user, J("Coins", 100 * cleared, "Exp", 20 * cleared));
            case "mapstage.AwardClear":
                return AwardClear(call, user);
            case "maze.Show":
                MazeState maze = Maze(user, call["MapStageId"]);
                return Reply(user, J("Layer", maze.Layer, "Clear", maze.Clear ? 1 : 0, "FreeReset", maze.FreeReset, "ResetCash", 20));
            case "maze.Info":
                MazeState floor = Maze(user, call["MapStageId"]);
                List<JsonData> items = new List<JsonData>();
                for (int i = 0; i < floor.Done.Length; i++)
                    items.Add(J("Type", i == floor.Done.Length - 1 ? "boss" : "monster", "Done", floor.Done[i] || floor.Clear ? 1 : 0));
                return Reply(user, J("Layer", floor.Layer, "Items", items));
            case "maze.Reset":
                MazeState reset = Maze(user, call["MapStageId"]);
                if (reset.FreeReset > 0)
                    reset.FreeReset--;
                else if (user.Cash < 20)
                    return Failure("钻石不足");
                else
                    user.Cash -= 20;
                user.Mazes[call["MapStageId"]] = new MazeState { FreeReset = reset.FreeReset };
                return Reply(user, J("Cash", user.Cash));
            case "maze.AutoClear":
                if (!CardUser(user))
                    return Failure("月卡用户才能自动清除");
                MazeState auto = Maze(user, call["MapStageId"]);
                int floors = auto.Clear ? 0 : 4 - auto.Layer;
                auto.Clear = true;
                auto.Layer = 3;
                user.Coins += 150 * floors;
                AddExp(user, 30 * floors);
                return Reply(user, J("Coins", 150 * floors, "Exp", 30 * floors));
            case "maze.Battle":
                return StartMazeBattle(call, user);
            case "shop.GetGoods":
                List<JsonData> goods = new List<JsonData>();
                foreach (JsonData good in s_szGoods)
                {
                    JsonData copy = JsonMapper.ToObject(good.ToJson());
                    int bought;
                    user.Bought.TryGetValue(good["GoodsId"].ToString(), out bought);
                    copy["Count"] = bought;
                    goods.Add(copy);
                }
                return Reply(user, ToJson(goods));
            case "shop.Buy":
                return Buy(call, user);
            case "shop.GetWelfare":
                return Reply(user, J("PayWelfare", new JsonData[] { J("Content", "首次充值即可获得4倍速战斗", "Get", user.FirstRecharge ? "1" : "0") }));
            case "deposit.GetPayInfo":
                List<JsonData> products = new List<JsonData>
                {
                    J("ProductId", "com.sysalin.cash50", "Memory", "6", "Cash", "50", "Description", "勾玉 x50"),
                    J("ProductId", "com.sysalin.cash320", "Memory", "30", "Cash", "320", "Description", "勾玉 x320"),
                    J("ProductId", "com.sysalin.cashpackage", "Memory", "25", "Cash", "0", "Description", "月卡"),
                };
                JsonData info = Reply(user, J());
                info["PayInfos"] = ToJson(new JsonData[] { J("Products", products) });
                return info;
            case "deposit_kuaiyong.KuaiYongBillno":
                string billno = "KY" + user.Uid + "_" + Orders.Count;
                Orders.Add(J("uid", user.Uid, "billno", billno, "paid", false));
                return Reply(user, J("billno", billno));
            case "arena.FreeFight":
            case "arena.RankFight":
            case "arena.ThievesFight":
            case "boss.GetFightData":
            case "dungeon.Fight":
            case "Journey.JourneyFight":
                return StartOtherBattle(op, call, user);
        }
        return Failure("unknown operation " + op);
    }

    /// <summary>A monthly card that has not run out.</summary>
    private static bool CardUser(User user)
    {
        return user.CardUser && user.CardExpire > DateTime.Now;
    }

    private MazeState Maze(User user, string mapId)
    {
        MazeState maze;
        if (!user.Mazes.TryGetValue(mapId, out maze))
            maze = user.Mazes[mapId] = new MazeState();
        return maze;
    }

    private JsonData AwardClear(Call call, User user)
    {
        for (int i = 0; i < Maps.Count; i++)
        {
            JsonData map = Maps[i];
            if (map["ID"].ToString() != call["MapStageId"])
                continue;
            JsonData stages = map["Stages"];
            bool bossCleared = false;
            for (int j = 0; j < stages.Count; j++)
                bossCleared |= (bool)stages[j]["Boss"] && user.Stages.ContainsKey(stages[j]["ID"].ToString());
            if (!bossCleared || !user.MapAwards.Add(call["MapStageId"]))
                return Failure("没有可领取的通关奖励");
            user.Coins += (int)map["Reward"];
            return Reply(user, J("Coins", (int)map["Reward"]));
        }
        return Failure("没有这个地图");
    }

    private JsonData Buy(Call call, User user)
    {
        JsonData good = Array.Find(s_szGoods, g => g["GoodsId"].ToString() == call["GoodsId"]);
        if (good == null)
            return Failure("没有这个商品");
        int bought;
        user.Bought.TryGetValue(call["GoodsId"], out bought);
        int extra = (int)good["Add"] * bought;
        int coins = (int)good["Coins"], cash = (int)good["Cash"], ticket = (int)good["Ticket"];
        if (coins > 0 ? user.Coins < coins + extra : cash > 0 ? user.Cash < cash + extra : user.Ticket < ticket + extra)
            return Failure("余额不足");
        if (coins > 0) user.Coins -= coins + extra;
        else if (cash > 0) user.Cash -= cash + extra;
        else user.Ticket -= ticket + extra;
        user.Bought[call["GoodsId"]] = bought + 1;
        List<string> drawn = new List<string>();
        List<string> pool = new List<string>();
        foreach (KeyValuePair<string, JsonData> card in CardPool())
        {
            int star = (int)card.Value["Star"];
            if (star >= (int)good["Stars"]["min"] && star <= (int)good["Stars"]["max"])
                pool.Add(card.Key);
        }
        int count = call["GoodsId"] == "4" ? 10 : 1;
        for (int i = 0; i < count; i++)
            drawn.Add(AddCard(user, pool[m_random.Next(pool.Count)]).CardId);
        return Reply(user, new JsonData(string.Join("_", drawn)));
    }

    private Dictionary<string, JsonData> CardPool()
    {
        CardData("101");
        return m_dictCards;
    }
}
