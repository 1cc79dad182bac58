/*
 * Reads the map, card and rune tables from JSON text assets under Resources when each database is
 * built, and indexes their entries by id. A lookup with a null or unknown id returns null.
 * MapDataBase walks maps, then stages, then levels: it links each stage back to its map, takes
 * each rank from the entry's position and adds up each map's star count. The card and rune tables
 * turn each entry into an object by matching JSON field names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// The map table (Resources/Data/maps): maps in order, each with its stages and their levels.
/// </summary>
public class MapDataBase
{
    public enum EStageType
    {
        BattleCrown = 1,
        MazeBattle = 2,
        MazeTreasure = 3,
    }

    public class Level
    {
        public string AchievementText;
        public string Hint;
        public int Energy;
    }

    public class StageData
    {
        public string ID;
        public string MapID;
        public string Name;
        public int Rank;
        public int Type;
        public string Next;
        public string NextBranch;
        public bool isMaze;
        public bool isBoss;
        public List<Dialogue> DialoguePrev;
        public List<Dialogue> DialoguePost;
        public List<Level> m_listLevels = new List<Level>();

        public int LevelCount { get { return m_listLevels.Count; } }

        public Level GetLevel(int index)
        {
            // The index is clamped into range; with 3 levels, index 5 gives level 2 and -1 gives
            // level 0. A stage with no levels still throws.
            return m_listLevels[Math.Max(0, Math.Min(index, m_listLevels.Count - 1))];
        }
    }

    public class MapData
    {
        public string ID;
        public string Name;
        public int Rank;
        public string Next;
        public int Reward;
        public int StarMax;
        public List<StageData> m_listStages = new List<StageData>();

        public int StageCount { get { return m_listStages.Count; } }

        public StageData Get(int index)
        {
            // Unlike GetLevel, this does not clamp, so an index out of range throws.
            return m_listStages[index];
        }
    }

    public MapData[] MapArray;
    private Dictionary<string, MapData> m_dictMaps = new Dictionary<string, MapData>();
    private Dictionary<string, StageData> m_dictStages = new Dictionary<string, StageData>();

    public MapDataBase()
    {
        // ReadResourceTextToJson returns null for a missing asset, and indexing that null throws
        // here.
        JsonData maps = FileUtils.ReadResourceTextToJson("Data/maps")["maps"];
        MapArray = new MapData[maps.Count];
        for (int i = 0; i < maps.Count; i++)
        {
            MapData map = new MapData();
            map.ID = maps[i]["ID"].ToString();
            map.Name = maps[i]["Name"].ToString();
            // Ranks are 0-based positions in the file, and stages get theirs the same way within
            // their map.
            map.Rank = i;
            map.Next = maps[i]["Next"].ToString();
            // LitJson's int cast needs a JSON integer; a quoted number such as "5" throws
            // InvalidCastException, and the same holds for Type, Energy and the Maze and Boss
            // booleans.
            map.Reward = (int)maps[i]["Reward"];
            JsonData stages = maps[i]["Stages"];
            for (int j = 0; j < stages.Count; j++)
            {
                StageData stage = new StageData();
                stage.ID = stages[j]["ID"].ToString();
                stage.MapID = map.ID;
                stage.Name = stages[j]["Name"].ToString();
                stage.Rank = j;
                stage.Type = (int)stages[j]["Type"];
                stage.Next = stages[j]["Next"].ToString();
                stage.NextBranch = stages[j]["NextBranch"].ToString();
                stage.isMaze = (bool)stages[j]["Maze"];
                stage.isBoss = (bool)stages[j]["Boss"];
                stage.DialoguePrev = ReadDialogues(stages[j], "DialoguePrev");
                stage.DialoguePost = ReadDialogues(stages[j], "DialoguePost");
                JsonData levels = stages[j]["Levels"];
                for (int k = 0; k < levels.Count; k++)
                {
                    Level level = new Level();
                    level.AchievementText = levels[k]["AchievementText"].ToString();
                    level.Hint = levels[k]["Hint"].ToString();
                    level.Energy = (int)levels[k]["Energy"];
                    stage.m_listLevels.Add(level);
                }
                // StarMax counts one star for each level of every non-maze stage; for example,
                // stages of 3 and 2 levels plus a maze stage of 5 give 5.
                if (!stage.isMaze)
                {
                    map.StarMax += stage.LevelCount;
                }
                map.m_listStages.Add(stage);
                // Stage ids share one table across all maps, so a repeated id leaves the last one
                // found here, while each copy stays in its map's list.
                m_dictStages[stage.ID] = stage;
            }
            MapArray[i] = map;
            m_dictMaps[map.ID] = map;
        }
    }

    private static List<Dialogue> ReadDialogues(JsonData stage, string key)
    {
        List<Dialogue> list = new List<Dialogue>();
        // A stage without the key gets an empty list, not null.
        for (int i = 0; stage.Contains(key) && i < stage[key].Count; i++)
        {
            list.Add(JsonMapper.ToObject<Dialogue>(stage[key][i].ToJson()));
        }
        return list;
    }

    public MapData GetMapData(string mapID)
    {
        MapData map;
        return mapID != null && m_dictMaps.TryGetValue(mapID, out map) ? map : null;
    }

    public StageData GetStageData(string stageID)
    {
        StageData stage;
        return stageID != null && m_dictStages.TryGetValue(stageID, out stage) ? stage : null;
    }
}

public class CardInfo
{
    /// <summary>Higher stars first.</summary>
    public class ComparerByStar : IComparer<CardInfo>
    {
        public int Compare(CardInfo a, CardInfo b)
        {
            // With stars 5 and 3 as a and b, this gives -2, so a sorts first; SortList keeps cards
            // with equal stars in the order they were added.
            return b.Star - a.Star;
        }
    }

    public string CardId;
    public string CardName;
    public string Race;
    public int Star;
    public int Cost;
    public string Wait;
    public int[] AttackArray;
    public int[] HpArray;

    /// <summary>
    /// This is the first entry of AttackArray, so a null or empty array throws.
    /// </summary>
    public int Attack { get { return AttackArray[0]; } }
    public string StarLv { get { return Star.ToString(); } }
}

/// <summary>
/// The card table (Resources/Data/cards).
/// </summary>
public class CardDataBase
{
    private Dictionary<string, CardInfo> m_dictCards = new Dictionary<string, CardInfo>();

    public CardDataBase()
    {
        JsonData cards = FileUtils.ReadResourceTextToJson("Data/cards")["cards"];
        for (int i = 0; i < cards.Count; i++)
        {
            CardInfo card = JsonMapper.ToObject<CardInfo>(cards[i].ToJson());
            // A repeated CardId keeps only the last entry read.
            m_dictCards[card.CardId] = card;
        }
    }

    public CardInfo GetCardForID(string cardID)
    {
        CardInfo card;
        return cardID != null && m_dictCards.TryGetValue(cardID, out card) ? card : null;
    }

    /// <summary>The race icon's sprite name, large or small.</summary>
    public static string GetCardRace(string race, bool big)
    {
        // For example, race "fire" gives "race_fire_big" when big, and "race_fire" otherwise.
        return "race_" + race + (big ? "_big" : string.Empty);
    }
}

public class RuneInfo
{
    public string RuneId;
    public string Property;
}

/// <summary>
/// The rune table (Resources/Data/runes).
/// </summary>
public class RuneDataBase
{
    private Dictionary<string, RuneInfo> m_dictRunes = new Dictionary<string, RuneInfo>();

    public RuneDataBase()
    {
        JsonData runes = FileUtils.ReadResourceTextToJson("Data/runes")["runes"];
        for (int i = 0; i < runes.Count; i++)
        {
            RuneInfo rune = JsonMapper.ToObject<RuneInfo>(runes[i].ToJson());
            m_dictRunes[rune.RuneId] = rune;
        }
    }

    public RuneInfo GetRuneForID(string runeID)
    {
        RuneInfo rune;
        return runeID != null && m_dictRunes.TryGetValue(runeID, out rune) ? rune : null;
    }
}

/// <summary>
/// One pack of a payment channel.
/// </summary>
public class GoodsData
{
    public int index;
    public string payID;
    public string productDefaultCurrency;
    public string productDefaultPrice;
    public string productId;
    public string productName;
    public string productPoint;
}
