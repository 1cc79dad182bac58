/*
 * Runs one card battle screen. A Start* method picks the battle type, resets state through
 * InitBattle and posts a request. That first reply, and every later reply for a manual round, goes
 * to OnBattleResult. OnBattleResult checks the battle id, stores the win status, the record and
 * the extra result data, sets the manual and auto buttons, and hands the record to
 * BattleRecordPlayer for playback. When playback ends, OnPlayerFinish either shows the result box
 * or waits for the player; OnManualBattle or OnAutoBattle then sends the next round. The manual
 * button's sprite name and enabled flag double as state that EjectWaitingCards and OnManualBattle
 * read, so the order in which they are set matters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// OnLoad must run before the Start* methods. It fetches the BattleRecordPlayer that OnBattleResult
/// plays into, and it creates s_material, which TextureMerger writes to.
/// </summary>
public class BattleGround : MonoBehaviour {
    /// <summary>
    /// The type decides which request starts the battle, which per-round request OnManualBattle and
    /// OnAutoBattle send, and which reward layout ShowResult builds.
    /// </summary>
    public enum Type {
        Stage,
        StageCounter,
        Maze,
        StageRecord,
        Thief,
        Boss,
        PVP,
        FreeBattle,
        RankBattle,
        Journey,
        Dungeon
    }
    /// <summary>
    /// OnClose calls this with IsAttackerWin and m_pobjResult, the ExtData kept from the last
    /// successful reply.
    /// </summary>
    public delegate void BattleCallback(bool bWin, JsonData result);

    private Type m_eType;
    /// <summary>
    /// Set from the reply's Win field in OnBattleResult and reset by InitBattle. The properties
    /// below read it, and any value above 0 counts as finished.
    /// </summary>
    protected int m_n32BattleStatus = -1; // -1 未开始 0 战斗中 1 攻方获胜 2 守方获胜 
    public Type BattleType { get { return m_eType; } }
    public bool IsBattleStart { get { return m_n32BattleStatus != -1; } }
    public bool IsBattleInProgress { get { return m_n32BattleStatus == 0; } }
    public bool IsBattleFinished { get { return m_n32BattleStatus > 0; } }
    public bool IsAttackerWin { get { return m_n32BattleStatus == 1; } }
    public bool IsDefenderWin { get { return m_n32BattleStatus == 2; } }

    /// <summary>
    /// True for every type except Stage. When such a battle finishes, OnBattleResult turns the
    /// manual button into a jump button that opens the result at once.
    /// </summary>
    public bool CanSkip { get { return m_eType != Type.Stage; } }

    /// <summary>
    /// Empty until the first successful reply supplies BattleId. OnBattleResult uses this emptiness
    /// to tell the first reply from later round replies.
    /// </summary>
    protected string m_strBattleID;
    protected string m_strCurrentStageID;

    /// <summary>
    /// True while playback is paused for the player's next move. Each manual-round method clears it
    /// before it sends its request.
    /// </summary>
    protected bool m_bWaitingManual = false;

    public GameObject m_pobjBackground;
    public Fighter m_pobjAttacker;
    public Fighter m_pobjDefender;
    public UIButton m_pobjManualButton;
    public UIButton m_pobjAutoButton;
    public UIButton m_pobjAccelerateButton;
    public UIButton m_pobjLookButton;

    public Transform m_pobjFSEffectLocator;
    public UIPanel m_pobjBattleArea;
    public GameObject m_isClick = null;

    /// <summary>
    /// Valid only after OnLoad has fetched the BattleRecordPlayer.
    /// </summary>
    public IUIWrapper Wrapper { get { return m_pobjRecordPlayer.Wrapper; } }

    protected JsonData m_pobjRecord;
    public bool IsWaitingManualControl { get { return IsManual && m_bWaitingManual; } }

    public bool IsManual { get { return m_bManual; } }
    /// <summary>
    /// Starts as the inverse of UserSettings.AutoBattle in OnLoad. It is switched off by
    /// OnAutoBattle and when the battle finishes, and it sets the isManual/manual flag in each
    /// request.
    /// </summary>
    private bool m_bManual = true;

    /// <summary>
    /// Holds the reply's ExtData, with AwardCards copied in when present. ShowResult reads it, and
    /// OnClose passes it to the callback.
    /// </summary>
    protected JsonData m_pobjResult;

    protected BattleRecordPlayer m_pobjRecordPlayer;

    protected GameObject m_pobjScene;
    private BattleCallback m_pfuncCallback;

    /// <summary>
    /// Counts OnPlayerFinish calls.
    /// </summary>
    private int m_n32Step = 0;
    /// <summary>
    /// Counts successful replies handled by OnBattleResult.
    /// </summary>
    private int m_n32ReceiveResult = 0;

    /// <summary>
    /// Atlas state built by TextureMerger. s_rects are the packed regions returned by PackTextures,
    /// and they are static, so every instance shares them.
    /// </summary>
    public static Rect[] s_rects;
    public static Texture2D s_Texture;
    public static Material s_material;
    public List<Texture2D> m_Textures = new List<Texture2D>();

    /// <summary>
    /// Used as a set of effect names, and each value is always 1. PreLoadEffects fills it, and
    /// DestroyPreLoadedEffects empties it.
    /// </summary>
    private Dictionary<string, int> m_dictPreLoadEffects = new Dictionary<string, int>(); //预先加载特效(清除内存)

    /// <summary>
    /// Set by the IsFirstRecharge reply. OnAccelerateClick allows 4x only while it is true.
    /// </summary>
    public static bool m_IsFirstRecharge = false;
    public static Dictionary<string, int> s_rectsInt = new Dictionary<string, int>(); //卡牌立绘
    public static Dictionary<string, int> s_rectsHeadInt = new Dictionary<string, int>(); //卡牌头像头像

    /// <summary>
    /// Static, so the chosen speed carries over into the next battle, where OnLoad applies it
    /// again.
    /// </summary>
    private static int m_iAcceleration = 1;

    /// <summary>
    /// UI load callback. It leaves the load open, reads the auto-battle setting, starts loading the
    /// scene, restores the speed label and Time.timeScale, and refreshes the first-recharge flag.
    /// </summary>
    private void OnLoad(UISystem.LoadOperation op) {
        s_material = new Material(Shader.Find("Unlit/Transparent Colored"));
        GameClient.Instance.ImmediateGC();//GC
        // The m_isClick object is shown only when PlayerPrefs has no key made of the UID plus
        // "Antecedent" and fresh step "1" is below 2.
        if (!PlayerPrefs.HasKey(UserData.Instance.Info.UID + "Antecedent") && UserData.Instance.Info.GetFreshStep("1") < 2)
        {
            m_isClick.SetActive(true);
        }
        Action.S_Action = gameObject.GetComponent<Action>();

        // Marks the load as still in progress. This class later calls UISystem.Instance.OnLoadOK
        // from OnBattleResult and OnGetUserStage.
        op.bInLoading = true;

        m_pobjRecordPlayer = GetComponent<BattleRecordPlayer>();
        // The manual button stays disabled until a reply or a finished playback enables it.
        m_pobjManualButton.isEnabled = false;
        m_bManual = !UserSettings.AutoBattle;

        LoadScene();

        UILabel labelAcceleration = m_pobjAccelerateButton.GetComponentInChildren<UILabel>();
        labelAcceleration.text = m_iAcceleration + "x";
        // Time.timeScale is global, so OnDestroy has to set it back to 1.
        Time.timeScale = m_iAcceleration;

        IsFirstRecharge();
    }

    /// <summary>
    /// The load is asynchronous, so m_pobjScene stays unset until the callback runs. The instance
    /// is parented to the background at local origin.
    /// </summary>
    private void LoadScene()
    {
        ResourceSystem.Load("Effects/Scene_Battle/Battle", delegate(UnityEngine.Object asset)
        {
            GameObject go = Instantiate(asset) as GameObject;
            m_pobjScene = go;
            go.transform.parent = m_pobjBackground.transform;
            go.transform.localPosition = Vector3.zero;
        });
    }

    /// <summary>
    /// On failure it finishes the load and closes the screen; on success it starts a Stage battle
    /// with stage id "7".
    /// </summary>
    private void OnGetUserStage(Response ret) {
        if (!ret.Success) {
            UISystem.Instance.OnLoadOK(gameObject);
            OnClose();
        } else {
            StartStageBattle("7", null);
        }
    }

    /// <summary>
    /// Shared reset for every Start* method. Clearing the battle id makes OnBattleResult treat the
    /// next reply as the first one, which initialises both fighters and starts the battle music.
    /// </summary>
    private void InitBattle(BattleCallback callback) {
        m_pfuncCallback = callback;

        m_strBattleID = string.Empty;
        m_n32BattleStatus = -1;
        m_bWaitingManual = false;

        // OnBattleResult hides this loading view again through OnLoadOK.
        UISystem.Instance.ShowLoading(gameObject);
    }
    /// <summary>
    /// Stage battles send the manual flag, so the server can stop after a round and wait for
    /// MapManualBattle.
    /// </summary>
    public void StartStageBattle(string stageID, BattleCallback callback) {
        m_eType = Type.Stage;
        m_strCurrentStageID = stageID;
        InitBattle(callback);

        WWWForm param = new WWWForm();
        param.AddField("MapStageDetailId", stageID);
        param.AddField("isManual", m_bManual ? 1 : 0);
        HttpClient.Instance.Request("mapstage.php?do=EditUserMapStages", param, OnBattleResult);
    }
    /// <summary>
    /// When chip is false the form gets NoChip=1; when chip is true the field is left out.
    /// </summary>
    public void StartFreeBattle(BattleCallback callback, string uid, bool chip) {
        m_eType = Type.FreeBattle;

        InitBattle(callback);

        WWWForm param = new WWWForm();
        param.AddField("isManual", m_bManual ? 1 : 0);
        param.AddField("Competitor", uid);
        if (!chip)
        {
            param.AddField("NoChip", "1");
        }
        HttpClient.Instance.Request("arena.php?do=FreeFight", param, OnBattleResult);
        UISystem.Instance.ShowLoading(gameObject);
    }

    /// <summary>
    /// Plays a battle report read from a language-specific resource file, such as
    /// "Language/battle_reports_" followed by the current language. The result is wrapped in a
    /// Response and passed to OnBattleResult as if it came from the server.
    /// </summary>
    public void StartStageBattle2(string stageID, BattleCallback callback) {
        m_eType = Type.Stage;
        m_strCurrentStageID = stageID;

        InitBattle(callback);

        // Runs through GameClient.NextTick rather than inline. If the file gives no data, the
        // Response is passed on without Init.
        GameClient.Instance.NextTick(delegate {
            Response res = new Response();
            string path = "Language/battle_reports_" + Singleton<LanguageSystem>.Instance.CurrentLanguage;
            JsonData data = FileUtils.ReadResourceTextToJson(path);
            if (data != null) {
                res.Init(data);
            }
            OnBattleResult(res);
        });
    }

    /// <summary>
    /// Rank fights send no manual flag. OnManualBattle and OnAutoBattle have no RankBattle branch,
    /// so no per-round request is ever sent for them.
    /// </summary>
    public void StartRankBattle(BattleCallback callback, string rank) {
        m_eType = Type.RankBattle;

        InitBattle(callback);

        WWWForm param = new WWWForm();
        param.AddField("CompetitorRank", rank);
        HttpClient.Instance.Request("arena.php?do=RankFight", param, OnBattleResult);
        UISystem.Instance.ShowLoading(gameObject);
    }

    /// <summary>
    /// The request has already gone out as a Stage battle, so only the local type changes.
    /// ShowResult and OnManualBattle treat Stage and StageCounter alike; CanSkip becomes true only
    /// for StageCounter.
    /// </summary>
    public void StartStageCounterBattle(string stageID, BattleCallback callback) {
        StartStageBattle(stageID, callback);
        m_eType = Type.StageCounter;
    }

    /// <summary>
    /// Sets the current stage id to an empty string, and MazeManualBattle later sends that empty
    /// string as MapStageDetailId.
    /// </summary>
    public void StartMazeBattle(MazeShow pMaze, int index, BattleCallback callback) {
        m_eType = Type.Maze;
        m_strCurrentStageID = "";

        InitBattle(callback);

        WWWForm param = new WWWForm();
        param.AddField("MapStageId", pMaze.MapID);
        param.AddField("manual", m_bManual ? 1 : 0);
        param.AddField("Layer", pMaze.Floor);
        param.AddField("ItemIndex", index);
        HttpClient.Instance.Request("maze.php?do=Battle", param, OnBattleResult);
    }

    /// <summary>
    /// Boss fights post no form at all.
    /// </summary>
    public void StartBossBattle(BattleCallback callback)
    {
        m_eType = Type.Boss;

        InitBattle(callback);

        HttpClient.Instance.Request("boss.php?do=GetFightData", null, OnBattleResult);
    }

    public void StartThiefBattle(string thiefID, BattleCallback callback)
    {
        m_eType = Type.Thief;

        InitBattle(callback);

        WWWForm param = new WWWForm();
        param.AddField("UserThievesId", thiefID);
        HttpClient.Instance.Request("arena.php?do=ThievesFight", param, OnBattleResult);
    }

    public void StartJourneyBattle(string id, BattleCallback callback)
    {
        m_eType = Type.Journey;

        InitBattle(callback);

        WWWForm param = new WWWForm();
        param.AddField("userJourneyId", id);
        HttpClient.Instance.Request("Journey.php?do=JourneyFight", param, OnBattleResult);
    }

    public void StartDungeonBattle(string id, BattleCallback callback)
    {
        m_eType = Type.Dungeon;

        InitBattle(callback);

        WWWForm param = new WWWForm();
        param.AddField("Layer", id);
        param.AddField("isManual", m_bManual ? 1 : 0);
        HttpClient.Instance.Request("dungeon.php?do=Fight", param, OnBattleResult);
    }

    /// <summary>
    /// Only resets state and sends no request, so nothing reaches OnBattleResult from here.
    /// </summary>
    public void StartPVPBattle(BattleCallback callback)
    {
        m_eType = Type.PVP;

        InitBattle(callback);
    }

    /// <summary>
    /// Requests a full URL rather than a path, and the reply is handled like any battle reply.
    /// </summary>
    public void StartStageRecord(string url, BattleCallback callback)
    {
        m_eType = Type.StageRecord;

        InitBattle(callback);

        HttpClient.Instance.RequestUrl(url, null, OnBattleResult);
    }

    /// <summary>
    /// Sends the attacker's chosen cards for the next Stage round. Unlike the other manual methods,
    /// it checks only IsBattleFinished and not IsBattleStart.
    /// </summary>
    private void MapManualBattle(string cardIDs) {
        if (IsBattleFinished) {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
            return;
        }

        // Cleared before sending, so a second click cannot send the round again. If the reply
        // fails, OnBattleResult sets the flag back.
        m_bWaitingManual = false;
        UISystem.Instance.ShowLoading(gameObject);

        WWWForm param = new WWWForm();
        param.AddField("MapStageDetailId", m_strCurrentStageID);
        param.AddField("isManual", m_bManual ? 1 : 0);
        param.AddField("battleid", m_strBattleID);
        // The "stage" field carries the attacker's ManualCards string unchanged.
        param.AddField("stage", cardIDs);
        HttpClient.Instance.Request("mapstage.php?do=Battle", param, OnBattleResult);
    }

    /// <summary>
    /// Refuses before the first reply (status -1) and after the battle finishes.
    /// </summary>
    private void DungeonManualBattle(string cardIDs) {
        if (!IsBattleStart || IsBattleFinished) {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
            return;
        }

        m_bWaitingManual = false;
        UISystem.Instance.ShowLoading(gameObject);

        WWWForm param = new WWWForm();
        param.AddField("manual", m_bManual ? 1 : 0);
        param.AddField("battleid", m_strBattleID);
        param.AddField("stage", cardIDs);
        HttpClient.Instance.Request("dungeon.php?do=FightManual", param, OnBattleResult);
    }

    /// <summary>
    /// Sends m_strCurrentStageID, which StartMazeBattle leaves as an empty string.
    /// </summary>
    private void MazeManualBattle(string cardIDs) {
        if (!IsBattleStart || IsBattleFinished) {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
            return;
        }

        m_bWaitingManual = false;
        UISystem.Instance.ShowLoading(gameObject);

        WWWForm param = new WWWForm();
        param.AddField("manual", m_bManual ? 1 : 0);
        param.AddField("battleid", m_strBattleID);
        param.AddField("MapStageDetailId", m_strCurrentStageID);
        param.AddField("stage", cardIDs);
        HttpClient.Instance.Request("maze.php?do=ManualBattle", param, OnBattleResult);
    }

    private void FreeBattleManualBattle(string cardIDs) {
        if (!IsBattleStart || IsBattleFinished) {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
            return;
        }

        m_bWaitingManual = false;
        UISystem.Instance.ShowLoading(gameObject);

        WWWForm param = new WWWForm();
        param.AddField("manual", m_bManual ? 1 : 0);
        param.AddField("battleid", m_strBattleID);
        param.AddField("stage", cardIDs);
        HttpClient.Instance.Request("arena.php?do=FreeFightManual", param, OnBattleResult);
    }

    /// <summary>
    /// Only leaves the waiting state and shows loading; it sends no request.
    /// </summary>
    private void PVPManualBattle(string cardIDs) {
        if (!IsBattleStart || IsBattleFinished) {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
            return;
        }

        m_bWaitingManual = false;
        UISystem.Instance.ShowLoading(gameObject);
    }
    /// <summary>
    /// Handles the first reply and each per-round reply. A failed first reply closes the screen,
    /// while a failed later reply in manual mode reopens the manual choice. A successful reply
    /// updates the status, the record and the buttons, then starts playback.
    /// </summary>
    private void OnBattleResult(Response ret) {
        if (MapUI.s_MapUI != null) {
            MapUI.s_MapUI.SetActive(false);
        }
        // Runs before the success check because PreLoadEffects returns early on its own for failed
        // or mismatched replies.
        PreLoadEffects(ret);
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success) {
            // With no successful reply yet, there is no battle to go back to, so the screen
            // closes.
            if (!IsBattleStart) {
                OnClose();
            } else {
                // A failed round in manual mode puts the player back into the waiting state. The
                // button is enabled first because EjectWaitingCards checks isEnabled.
                if (m_bManual) {
                    m_bWaitingManual = true;
                    m_pobjManualButton.isEnabled = true;
                    EjectWaitingCards();
                }
            }
        } else {
            UserData.Instance.InBattle = true;
            m_n32ReceiveResult++;
            // 第一次读取
            if (string.IsNullOrEmpty(m_strBattleID)) {
                // The first reply fixes the battle id and fills both Fighters from AttackPlayer
                // and DefendPlayer.
                m_strBattleID = ret.Data["BattleId"].ToString();
                m_pobjAttacker.Init(ret.Data["AttackPlayer"]);
                m_pobjDefender.Init(ret.Data["DefendPlayer"]);
                ResourceSystem.Load(AudioSystem.Sound_BGM_Battle, (UnityEngine.Object asset) => {
                    AudioSystem.PlayBGM(asset as AudioClip, AudioSystem.Sound_BGM_Battle);
                });
            }
            else if (m_strBattleID != ret.Data["BattleId"].ToString()) {
                DebugLog.LogError("BattleId mismatched!");
                OnClose();
                return;
            }
            // For example, Win "0" keeps the battle in progress, while "1" or "2" marks it
            // finished and decides IsAttackerWin.
            m_n32BattleStatus = int.Parse(ret.Data["Win"].ToString());
            m_pobjRecord = ret.Data["Battle"];
            m_pobjResult = ret.Data["ExtData"];
            // AwardCards arrives beside ExtData, so it is copied into m_pobjResult for ShowResult
            // and the callback.
            if (ret.Data.Contains("AwardCards"))
            {
                m_pobjResult["AwardCards"] = ret.Data["AwardCards"];
            }
            UISprite sp = m_pobjManualButton.tweenTarget.GetComponent<UISprite>();
            if (IsBattleFinished) {
                // Once finished, the auto button is disabled and manual mode ends. No more rounds
                // can be sent, because every manual method also rejects finished battles.
                m_bManual = false;
                m_bWaitingManual = false;
                m_pobjAutoButton.isEnabled = false;
                // Skippable battles reuse the manual button as a jump button, which OnManualBattle
                // turns into ShowResult. Stage battles get a disabled button instead and wait for
                // OnPlayerFinish.
                if (CanSkip) {
                    m_pobjManualButton.isEnabled = true;
                    sp.spriteName = "battle_btn_jump";
                    RemindAttackEnd();
                }
                else {
                    m_pobjManualButton.isEnabled = false;
                }
            }
            else {
                // While the battle is in progress, the manual button stays disabled until
                // OnPlayerFinish enables it at the end of playback.
                m_pobjAutoButton.isEnabled = true;
                m_pobjManualButton.isEnabled = false;
                sp.spriteName = "round_huihejieshu";
            }

            // Passes the whole reply as JSON text to FileUtils.Write.
            FileUtils.Write(ret.Data.ToJson());
            // Plays the round record. OnPlayerFinish follows when playback ends.
            m_pobjRecordPlayer.Play(m_pobjRecord);
            Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterBattleUI, this.Wrapper);
        }
    }

    /// <summary>
    /// Collects the effect names that this reply's record will need and creates each one once in
    /// advance, marked PreLoad. Rune-based ops are mapped through the runes of both players.
    /// </summary>
    private void PreLoadEffects(Response ret)
    {
        // && binds tighter than ||. The method therefore returns on a failed reply, or on a reply
        // whose BattleId differs from an id already set; a first reply, with its id still empty,
        // passes.
        if (!ret.Success ||
            !string.IsNullOrEmpty(m_strBattleID) &&
             m_strBattleID != ret.Data["BattleId"].ToString())
        {
            return;
        }

        JsonData atkPlayerData = ret.Data["AttackPlayer"];
        JsonData defPlayerData = ret.Data["DefendPlayer"];
        JsonData recordData = ret.Data["Battle"];

        // Maps each rune UUID to its RuneInfo.Property so rune ops can pick "fx_rune_<property>".
        // Defender entries overwrite attacker entries that share a UUID.
        Dictionary<string, string> cardRuneProperty = new Dictionary<string, string>();
        for (int i = 0; i < atkPlayerData["Runes"].Count ; i++)
        {
            JsonData rune = atkPlayerData["Runes"][i];
            string uuid = rune["UUID"].ToString();
            string runeId = rune["RuneId"].ToString();
            RuneInfo runeInfo = Singleton<RuneDataBase>.Instance.GetRuneForID(runeId);
            cardRuneProperty[uuid] = runeInfo.Property;
        }
        for (int i = 0; i < defPlayerData["Runes"].Count; i++)
        {
            JsonData rune = defPlayerData["Runes"][i];
            string uuid = rune["UUID"].ToString();
            string runeId = rune["RuneId"].ToString();
            RuneInfo runeInfo = Singleton<RuneDataBase>.Instance.GetRuneForID(runeId);
            cardRuneProperty[uuid] = runeInfo.Property;
        }

        // Cleared on each reply, so the set lists only the effects for the record being played.
        m_dictPreLoadEffects.Clear();

        for(int i = 0; i < recordData.Count ; i++)
        {
            // Each record entry may have a null Opps list or null ops inside it, and both are
            // skipped.
            JsonData ops = recordData[i]["Opps"];
            if (ops == null)
            {
                continue;
            }
            for (int j = 0; j < ops.Count; j++)
            {
                JsonData op = ops[j];
                if (op == null)
                {
                    continue;
                }
                // The numeric opcode is kept as well because buff and skill effect names embed the
                // number itself.
                int opCode = int.Parse(op["Opp"].ToString());
                Action.OpCode eOpCode = (Action.OpCode)opCode;

                string uuid = op["UUID"].ToString();

                switch(eOpCode)
                {
                    // 不需要加载
                    case Action.OpCode.Op_CardReduceWait:
                    case Action.OpCode.Op_TargetChangeWait:
                    case Action.OpCode.Op_CardWaiting:
                    case Action.OpCode.Op_CardEnter:
                    case Action.OpCode.Op_TidyCard:
                    case Action.OpCode.Op_CardDie:
                        break;

                    // 普通攻击的特效
                    case Action.OpCode.Op_Attack:
                        m_dictPreLoadEffects["fx_attack_weapon"] = 1;
                        m_dictPreLoadEffects["fx_attack_claw"] = 1;
                        break;

                    // 符文禁用暂时不需要加载
                    case Action.OpCode.Op_RuneDisable:
                        break;

                    // 身价加减暂不需进行处理

                    case Action.OpCode.Op_HeroHPVary:
                        break;
                    case Action.OpCode.Op_CardHPVary:
                        break;
                    case Action.OpCode.Op_CardATVary:
                        break;
                    case Action.OpCode.Op_CardRevive:
                    case Action.OpCode.Op_CardReviveToWaiting:
                    case Action.OpCode.Op_CardReviveToBattle:
                    case Action.OpCode.Op_CardRemoveOut:
                        break;
                    case Action.OpCode.Op_CardBanish:
                        break;
                    // buff 类型
                    case Action.OpCode.Op_Trap:
                    case Action.OpCode.OP_ThunderStorm:
                    case Action.OpCode.Op_FrostNova:
                    case Action.OpCode.Op_Toxic:
                    case Action.OpCode.Op_Fear:
                    case Action.OpCode.Op_Rend:
                    case Action.OpCode.OP_Burning:
                    case Action.OpCode.Op_Confuse:
                        // An op whose Opp value is n adds "fx_buff_n". Repeats land on the same
                        // key, so each name is created once.
                        m_dictPreLoadEffects["fx_buff_"+opCode] = 1;
                        break;

                    case Action.OpCode.Op_ClickExit:
                        break;
                    case Action.OpCode.Op_Dialogue:
                        break;

                    // 卡牌特效的处理
                    default:
                        // 符文卡
                        if (uuid.Contains("rune"))
                        {
                            m_dictPreLoadEffects["fx_rune_active"] = 1;
                            m_dictPreLoadEffects["fx_rune_" + cardRuneProperty[uuid]] = 1;
                        }
                        // 技能卡
                        else
                        {
                            // Every other op not listed above is treated as a card skill and named
                            // after its opcode.
                            m_dictPreLoadEffects["fx_skill_" + opCode] = 1;
                        }
                        break;
                }
            }
        }

        Vector3 pos = new Vector3(0,0,10000);
        // Effect.Create hands the created effect to the callback. There it is marked PreLoad and
        // parented under the battle area at the fixed local position.
        foreach(KeyValuePair<string ,int> id in m_dictPreLoadEffects)
        {
            Effect.Create(id.Key, delegate(Effect effect) {
                effect.PreLoad = true;
                effect.transform.parent = m_pobjBattleArea.transform;
                effect.transform.localPosition = pos;
            });
            
        }
    }

    /// <summary>
    /// Builds a shared atlas from the full image and the head image of every card id on both sides.
    /// s_rectsInt and s_rectsHeadInt map each card id to an index into s_rects.
    /// </summary>
    public void TextureMerger(Response ret)
    {
        if (ret.Data == null)
        {
            return;
        }
        // Both maps are static and are cleared here, so the atlas always reflects only the latest
        // reply.
        s_rectsInt.Clear();
        s_rectsHeadInt.Clear();
        
        JsonData atkPlayerData = ret.Data["AttackPlayer"];
        JsonData defPlayerData = ret.Data["DefendPlayer"];
        int i = atkPlayerData["Cards"].Count;
        int j = defPlayerData["Cards"].Count;

        int iIndex = 0;
        for (int k = 0; k < i; k++)
        {
            JsonData cardData = atkPlayerData["Cards"][k];
            string image = cardData["CardId"].ToString();

            // ContainsKey skips a card id already recorded, so a card that appears twice is loaded
            // once per image kind.
            if (!s_rectsInt.ContainsKey(image))
            {
                ResourceSystem.Load(Common.GetCardImgPath(image), delegate(UnityEngine.Object asset)
                {
                    // The index is taken from iIndex inside the load callback, in the same order
                    // textures are added. It matches the list position only while m_Textures
                    // starts empty.
                    m_Textures.Add(asset as Texture2D);
                    s_rectsInt.Add(image, iIndex);
                    iIndex++;
                });
            }
            if (!s_rectsHeadInt.ContainsKey(image))
            {
                ResourceSystem.Load(Common.GetCardHeadPath(image), delegate(UnityEngine.Object asset)
                {
                    m_Textures.Add(asset as Texture2D);
                    s_rectsHeadInt.Add(image, iIndex);
                    iIndex++;
                });
            }
        }
        for (int l = 0; l < j; l++)
        {
            JsonData cardData = defPlayerData["Cards"][l];
            string image = cardData["CardId"].ToString();

            if (!s_rectsInt.ContainsKey(image))
            {
                ResourceSystem.Load(Common.GetCardImgPath(image), delegate(UnityEngine.Object asset)
                {
                    m_Textures.Add(asset as Texture2D);
                    s_rectsInt.Add(image, iIndex);
                    iIndex++;
                });
            }
            if (!s_rectsHeadInt.ContainsKey(image))
            {
                ResourceSystem.Load(Common.GetCardHeadPath(image), delegate(UnityEngine.Object asset)
                {
                    m_Textures.Add(asset as Texture2D);
                    s_rectsHeadInt.Add(image, iIndex);
                    iIndex++;
                });
            }
        }

        // PackTextures uses padding 0 and a maximum size of 2048. The returned rects follow the
        // order of m_Textures.
        s_Texture = new Texture2D(2048, 2048);
        s_rects = s_Texture.PackTextures(m_Textures.ToArray(), 0, 2048);
        // Needs s_material, which OnLoad creates.
        s_material.mainTexture = s_Texture;
    }

    /// <summary>
    /// Looks each preloaded effect up by name with GameObject.Find, destroys the objects it finds,
    /// and forgets all the names.
    /// </summary>
    void DestroyPreLoadedEffects()
    {
        foreach (KeyValuePair<string, int> id in m_dictPreLoadEffects)
        {
            GameObject go = GameObject.Find(id.Key);
            if (go != null)
            {
                Destroy(go);
            }
        }
        m_dictPreLoadEffects.Clear();
    }

    /// <summary>
    /// Handles the manual button. After a skippable battle finishes, it pauses playback and opens
    /// the result. Otherwise, only in manual mode while waiting, it sends the chosen cards as the
    /// next round for the current type.
    /// </summary>
    public void OnManualBattle() {
        RemindAttackEnd();
        // This is the jump-button case set up by OnBattleResult for finished battles where CanSkip
        // is true.
        if (IsBattleFinished && CanSkip) {
            m_pobjRecordPlayer.Pause();
            ShowResult();
            return;
        }

        // Ignores clicks during playback or in auto mode, when m_bWaitingManual or m_bManual is
        // false.
        if (!m_bManual || !m_bWaitingManual) {
            return;
        }

        // Leaves the waiting state and closes the card choice before any request goes out.
        PullWaitingCards();

        // Only Stage, StageCounter, Maze, FreeBattle and Dungeon have a per-round request. Other
        // types send nothing from here.
        if (m_eType == Type.Stage || m_eType == Type.StageCounter) {
            MapManualBattle(m_pobjAttacker.ManualCards);
        }
        else if (m_eType == Type.Maze) {
            MazeManualBattle(m_pobjAttacker.ManualCards);
        }
        else if (m_eType == Type.FreeBattle) {
            FreeBattleManualBattle(m_pobjAttacker.ManualCards);
        }
        else if (m_eType == Type.Dungeon) {
            DungeonManualBattle(m_pobjAttacker.ManualCards);
        }

        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.ClickButtonManualBattle, this.Wrapper);
    }

    /// <summary>
    /// Switches to auto mode for the rest of the battle and sends the pending round with the manual
    /// flag now set to 0. Calling it while already in auto mode only closes the card choice.
    /// </summary>
    public void OnAutoBattle() {
        PullWaitingCards();

        if (!m_bManual) {
            return;
        }

        // Cleared before dispatch, so the request built below carries isManual or manual = 0.
        m_bManual = false;
        if (m_eType == Type.Stage || m_eType == Type.StageCounter) {
            MapManualBattle(m_pobjAttacker.ManualCards);
        }
        else if (m_eType == Type.Maze) {
            MazeManualBattle(m_pobjAttacker.ManualCards);
        }
        else if (m_eType == Type.FreeBattle) {
            FreeBattleManualBattle(m_pobjAttacker.ManualCards);
        }
        else if (m_eType == Type.Dungeon) {
            DungeonManualBattle(m_pobjAttacker.ManualCards);
        }

        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.ClickButtonAutoBattle);
    }

    /// <summary>
    /// Doubles the speed and wraps it back to 1. Without first recharge: a level below 10 resets to
    /// 1 with a notice (1→2→1), and at level 10 or above it goes 1→2, then 4 is refused with a
    /// notice and reset to 1. With first recharge it goes 1→2→4, then 8 wraps to 1.
    /// </summary>
    public void OnAccelerateClick()
    {
        m_iAcceleration *= 2;

        if (!m_IsFirstRecharge)
        {

            if (UserData.Instance.Info.Level < 10)
            {
                m_iAcceleration = 1;
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
                {
                    Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
                    msgbox.setInfoText("到达10级时开启2倍速战斗");
                    msgbox.setHintsID("dialog_sclose");
                });
                return;
            }

            // Only 1x and 2x are reachable while m_IsFirstRecharge is false.
            if (m_iAcceleration > 2) {

                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
                {
                    Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
                    msgbox.setInfoText("完成首次充值可以开启4倍速战斗");
                    msgbox.setHintsID("dialog_sclose");
                });

                m_iAcceleration = 1;
            }
        }

        // Caps the cycle at 4x: a doubled value of 8 falls back to 1.
        if (m_iAcceleration > 4) {
            m_iAcceleration = 1;
        }

        UILabel labelAcceleration = m_pobjAccelerateButton.GetComponentInChildren<UILabel>();
        labelAcceleration.text = m_iAcceleration + "x";
        // The label and the global time scale always show the same value.
        Time.timeScale = m_iAcceleration;
    }

    /// <summary>
    /// Asks the shop for welfare data and sets the static flag from the first PayWelfare entry. If
    /// its Content lacks the given phrase, the flag is true. If the phrase is present, the flag is
    /// true only when Get is "1" or "2".
    /// </summary>
    public static void IsFirstRecharge() {
        HttpClient.Instance.Request("shop.php?do=GetWelfare", null, delegate(Response res) {
            string content = res.Data["PayWelfare"][0]["Content"].ToString();
            if (content.Contains("首次充值即可获得")) {
                if (res.Data["PayWelfare"][0]["Get"].ToString() != "2" && res.Data["PayWelfare"][0]["Get"].ToString() != "1") {
                    m_IsFirstRecharge = false;
                } else {
                    m_IsFirstRecharge = true;
                }
            } else {
                m_IsFirstRecharge = true;
            }
        });
    }

    /// <summary>
    /// Undoes the global speed change from OnLoad and OnAccelerateClick when the screen is
    /// destroyed.
    /// </summary>
    void OnDestroy() {
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Toggles the manual button between the attack and next-round sprites, and logs an error in
    /// auto mode. Choosing next-round also stops the reminder blink. EjectWaitingCards reacts only
    /// to the next-round sprite.
    /// </summary>
    public void ActiveManual(bool active) {
        if (!m_bManual) {
            DebugLog.LogError("Active manual in auto mode");
            return;
        }

        UISprite sp = m_pobjManualButton.tweenTarget.GetComponent<UISprite>();
        if (active) {
            sp.spriteName = "battle_btn_attack";
        }
        else {
            sp.spriteName = "battle_btn_nextround";
            RemindAttackEnd();
        }
    }

    /// <summary>
    /// Called when playback of the current record ends. A finished battle shows the result;
    /// otherwise the manual button is set up for the next round and the card choice opens.
    /// </summary>
    public void OnPlayerFinish() {
        m_n32Step++;
        if (IsBattleFinished) {
            ShowResult();
        }
        else {
            // The sprite and the enabled flag are set before EjectWaitingCards, because that
            // method acts only when the button is enabled and shows "battle_btn_nextround".
            m_bWaitingManual = true;

            UISprite sp = m_pobjManualButton.tweenTarget.GetComponent<UISprite>();
            sp.spriteName = "battle_btn_nextround";

            RemindAttackEnd();
            m_pobjManualButton.isEnabled = true;

            EjectWaitingCards();
        }
    }

    public void OnLookClick() {
    }

    private void ShowCover(bool show) {
    }

    /// <summary>
    /// Opens the manual card choice only when the button is enabled and shows the next-round
    /// sprite, and only if the attacker has cards from NeedEjectCards.
    /// </summary>
    private void EjectWaitingCards() {
        UISprite sp = m_pobjManualButton.tweenTarget.GetComponent<UISprite>();
        if (m_pobjManualButton.isEnabled &&
            sp.spriteName.Equals("battle_btn_nextround")) {
            List<Fighter.Card> needEject = m_pobjAttacker.NeedEjectCards();
            if (needEject.Count > 0) {
                ShowCover(true);
                m_pobjRecordPlayer.ActiveManualOp(true);
            }
        }
    }

    /// <summary>
    /// Counterpart of EjectWaitingCards. It leaves the waiting state and turns manual operation off
    /// in the record player.
    /// </summary>
    private void PullWaitingCards() {
        m_bWaitingManual = false;
        ShowCover(false);
        m_pobjRecordPlayer.ActiveManualOp(false);
    }

    /// <summary>
    /// Opens the result box and fills its rewards by battle type. Stage types add up every
    /// "Coins_N" and "Exp_N" entry from Bonus, FirstBonusWin and addBonus, then show either the
    /// next star condition or a hint. Other types read ExtData's Award object.
    /// </summary>
    public void ShowResult() {
        UISystem.Instance.CreateMessageBox("CommonWindows/Battle_Result_MsgBox", delegate(GameObject layer) {
            Battle_Result_MsgBox result = layer.GetComponent<Battle_Result_MsgBox>();
            result.Init(IsAttackerWin, 1);
            if (m_eType == Type.Stage || m_eType == Type.StageCounter) {
                int coins = 0;
                int exp = 0;
                // Entries that start with neither Coins nor Exp are ignored.
                if (m_pobjResult["Bonus"] != null && m_pobjResult["Bonus"].Count > 0)
                {
                    for (int i = 0; i < m_pobjResult["Bonus"].Count; i++) {
                        string item = m_pobjResult["Bonus"][i].ToString();
                        if (item.StartsWith("Coins")) {
                            // For example, "Coins_150" adds 150 and "Exp_20" adds 20 to the
                            // running totals.
                            coins += int.Parse(item.Replace("Coins_", string.Empty));
                        }
                        else if (item.StartsWith("Exp")) {
                            exp += int.Parse(item.Replace("Exp_", string.Empty));
                        }
                    }
                }
                if (m_pobjResult.Contains("FirstBonusWin") && m_pobjResult["FirstBonusWin"].Count > 0)
                {
                    for (int i = 0; i < m_pobjResult["FirstBonusWin"].Count; i++)
                    {
                        string item = m_pobjResult["FirstBonusWin"][i].ToString();
                        if (item.StartsWith("Coins"))
                        {
                            coins += int.Parse(item.Replace("Coins_", string.Empty));
                        }
                        else if (item.StartsWith("Exp"))
                        {
                            exp += int.Parse(item.Replace("Exp_", string.Empty));
                        }
                    }
                }
                if (m_pobjResult.Contains("addBonus") && m_pobjResult["addBonus"].Count > 0)
                {
                    for (int i = 0; i < m_pobjResult["addBonus"].Count; i++)
                    {
                        string item = m_pobjResult["addBonus"][i].ToString();
                        if (item.StartsWith("Coins"))
                        {
                            coins += int.Parse(item.Replace("Coins_", string.Empty));
                        }
                        else if (item.StartsWith("Exp"))
                        {
                            exp += int.Parse(item.Replace("Exp_", string.Empty));
                        }
                    }
                }
                result.SetCoins(coins);
                result.SetExp(exp);
                MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(m_strCurrentStageID);

                UserStage stage = UserData.Instance.Stages.GetStage(m_strCurrentStageID);

                // nextStar is the next star level to earn. With no record it is 1. With 2 stars it is 3,
                // and level index 2 is used.
                int nextStar = 0;

                if (stage == null)
                {
                    nextStar = 1;
                }
                else
                {
                   nextStar = stage.Star + 1;
                }

                // && binds tighter than ||. Hint "0" is shown for a stage with a counter, or when
                // no star level is left; for example, 3 stars out of LevelCount 3 gives nextStar
                // 4.
                if(stage != null && stage.hasCounter || nextStar > stageData.LevelCount)
                {
                    result.SetHint("0");
                }
                else if(IsAttackerWin)
                {
                    // A win shows the achievement text of the next star level, with the flag true
                    // when StarUp is 1.
                    result.SetCondition(stageData.GetLevel(nextStar - 1).AchievementText, int.Parse(m_pobjResult["StarUp"].ToString()) == 1);
                }
                else
                {
                    result.SetHint(stageData.GetLevel(nextStar - 1).Hint);
                }

            } else if (m_eType == Type.Maze) {
                result.SetCoins(int.Parse(m_pobjResult["Award"]["Coins"].ToString()));
                result.SetExp(int.Parse(m_pobjResult["Award"]["Exp"].ToString()));
                result.SetHint("0");
            } else if (m_eType == Type.FreeBattle) {
                result.SetCoins(0);
                result.SetExp(0);
                result.SetHint("0");
            } else if (m_eType == Type.StageRecord)
            {
                result.SetCoins(0);
                result.SetExp(0);
                result.SetHint("0");
            } else if (m_eType == Type.RankBattle) {
                result.SetCoins(int.Parse(m_pobjResult["Award"]["Coins"].ToString()));
                result.SetExp(int.Parse(m_pobjResult["Award"]["Exp"].ToString()));
                result.SetHint("0");
            } else if (m_eType == Type.Boss || m_eType == Type.Thief) {
                result.SetCoins(int.Parse(m_pobjResult["Award"]["Coins"].ToString()));
                result.SetExp(int.Parse(m_pobjResult["Award"]["Exp"].ToString()));
                if (m_eType == Type.Boss) result.SetHonor(int.Parse(m_pobjResult["Award"]["Honor"].ToString()));
                else result.SetHint("0");
            }
            else if (m_eType == Type.Journey) {
                // Init is called a second time with 2 after the generic Init with 1. Dungeon does
                // the same with 3.
                result.Init(IsAttackerWin, 2);
                result.SetCoins(int.Parse(m_pobjResult["Award"]["Coins"].ToString()));
                result.SetExp(0);
                result.SetPoints(m_pobjResult["Award"]["attackPoint"].ToString());
                // SetT is called only when mvpCDTime is nonzero.
                if(int.Parse(m_pobjResult["Award"]["mvpCDTime"].ToString())!=0)
                    result.SetT(int.Parse(m_pobjResult["Award"]["mvpCDTime"].ToString()));
                result.SetHint("0");
            }
            else if (m_eType == Type.Dungeon)
            {
                result.Init(IsAttackerWin, 3);
                result.SetCoins(int.Parse(m_pobjResult["Award"]["Coins"].ToString()));
                result.SetExp(int.Parse(m_pobjResult["Award"]["Exp"].ToString()));
                result.SetAnger(m_pobjResult["Award"]["Anger"].ToString());
                result.SetHint("0");
            }
                
            else {
                result.SetHint("0");
            }

            result.SetCallback(OnMessageBoxCallback);
        });
    }

    /// <summary>
    /// Used both for failed starts and after the result box. It switches back to the main music,
    /// steps back in the UI, leaves the in-battle state, runs GC and then calls the stored
    /// callback.
    /// </summary>
    public void OnClose()
    {
        ResourceSystem.Load(AudioSystem.Sound_BGM_Main, (UnityEngine.Object asset) => {
            AudioSystem.PlayBGM(asset as AudioClip, AudioSystem.Sound_BGM_Main);
        });
        UISystem.Instance.Backward(gameObject);
        UserData.Instance.InBattle = false;
        GameClient.Instance.GC();
        if (m_pfuncCallback != null)
        {
            // m_pobjResult holds whatever the last successful reply stored on this component,
            // which is null if none ever arrived.
            m_pfuncCallback(IsAttackerWin, m_pobjResult);
        }
    }

    /// <summary>
    /// Only result-box codes 0 and 1 close the battle; any other code leaves the screen open.
    /// </summary>
    private void OnMessageBoxCallback(int ret) {
        if (ret == 0 || ret == 1) {
            OnClose();
        }
    }

    /// <summary>
    /// Blinks the manual button's sprite between alpha 1 and 0.3 in ping-pong style. It is stopped
    /// after tw.duration * 4, which is 1.2 with the 0.3 duration.
    /// </summary>
    public void RemindAttack() {
        UISprite sp = m_pobjManualButton.tweenTarget.GetComponent<UISprite>();
        TweenAlpha tw = TweenAlpha.Begin(sp.gameObject, 0.3f, 1);
        tw.from = 1;
        tw.to = 0.3f;
        tw.style = UITweener.Style.PingPong;
        GameClient.Instance.NextTick(RemindAttackEnd, tw.duration * 4);
    }

    /// <summary>
    /// Restores full alpha and disables any TweenAlpha on the sprite. Many methods call it before
    /// changing the button, so a blink never outlives the state it pointed at.
    /// </summary>
    private void RemindAttackEnd() {
        UISprite sp = m_pobjManualButton.tweenTarget.GetComponent<UISprite>();
        sp.alpha = 1;
        TweenAlpha talpha = m_pobjManualButton.tweenTarget.GetComponent<TweenAlpha>();
        if (talpha != null) {
            talpha.enabled = false;
        }
    }
}
