/*
 * Drives the world-map screen. OnLoad creates one map button per chapter, capped by the "map"
 * entry of the function-control table, then asks the server for the player's stage progress and
 * leaves the load pending. OnGetUserStage unlocks the buttons of active maps and picks the map to
 * show, which LoadMap draws as a fresh ChapterInstance with its star and award labels. LoadStage
 * plays any opening dialogue and then opens a maze or stage detail layer. StartBattle and
 * StartCounterBattle open the battle layer, and its result comes back to OnBattleResult, which
 * updates UserData and chains the bonus, share and dialogue windows.
 */
using UnityEngine;
using Platform;
using Debug = UnityEngine.Debug;
using LitJson;
using System.Collections.Generic;


public class MapUI : MonoBehaviour
{
    /// <summary>
    /// Handed to the guide system from LoadStage; if a guide step pauses it, LoadStage skips
    /// opening the maze or stage layer.
    /// </summary>
    private class MapUIWrapper : IUIWrapper
    {
        public bool m_bPaused = false;

        public void Pause() { m_bPaused = true; }
        public void Resume(){ m_bPaused = false; }
        public bool IsPaused() { return m_bPaused; }
        public void Control(string msg){ ; }
    }

    public UITexture m_texBlackPlane;
    public UIGrid    m_pobjGrid;
    public GameObject m_pobjGridPart;
    public GameObject m_pobjButtonMapPrefab;
    public GameObject m_pobjChapterInstancePrefab;
    public StringIDLabel m_strLbName;
    public UILabel m_pobjStarCount;
    public UILabel m_pobjAward;
    public UISprite m_pobjCounter;
    public bool hasCounter{set{}}
    /// <summary>
    /// Set in OnLoad to this screen's GameObject, so it is null until a map screen has loaded.
    /// </summary>
    static public GameObject s_MapUI;
    private string m_strSelectMapID;
    public string SelectMapID{get{return m_strSelectMapID;}}
    /// <summary>
    /// Stage of the battle last started; OnBattleResult reads it because the battle callback passes
    /// only the outcome and the result data.
    /// </summary>
    private string m_strBattleStageID;
    private ButtonMap[] m_szobjButtons;
    private ChapterInstance m_pobjChapterInstance;
    private DetailUI m_pobjStageUI;
    private MazeUI m_pobjMazeUI;
    /// <summary>
    /// Index into m_szobjButtons of the highlighted button, taken from the map's Rank in LoadMap;
    /// -1 means nothing has been highlighted yet.
    /// </summary>
    private int m_n32LastSelected = -1;
    private bool m_bInited = false;
    private MapUIWrapper m_pobjWrapper = new MapUIWrapper();
    /// <summary>
    /// Width of one map button; together with maxCount it sets the scroll range in which
    /// OnBattleResult treats a newly unlocked button as visible.
    /// </summary>
    private float mapBtnBkLength = 102;
    private float mTime = 1.0f;
    /// <summary>
    /// Local x of the scrolling grid part, sampled about once a second by Update and read by the
    /// unlock visibility check in OnBattleResult.
    /// </summary>
    private float ox;
    private int defaultMapDataCount = 8;
    private float uiGridCellWidth = 102;
    private int maxCount = 8;
	private int mapDataCount;

    void Start () 
    {
        ox = 0;
    }

    void Update () 
    {
        // One-second countdown, so the grid position is sampled once per second rather than every
        // frame.
        if (mTime <= 0)
        {
            mTime = 1.0f;
            CheckButtonState();
        }
        else
        {
            mTime -= Time.deltaTime;
        }
    }

    void CheckButtonState()
    {
        ox = m_pobjGridPart.transform.localPosition.x;
    }

    /// <summary>
    /// Builds the map buttons and starts the stage request, then sets op.bInLoading so the screen
    /// stays loading; OnGetUserStage later calls OnLoadOK.
    /// </summary>
    private void OnLoad(UISystem.LoadOperation op)
    {
        MapUI.s_MapUI = this.gameObject;

        // Without the 3D camera move, the black plane fades from opaque to clear over one second;
        // OnBlackAlphaFinish hides it.
        if(!UserSettings.D3CameraMoving)
        {
            m_texBlackPlane.gameObject.SetActive(true);
            TweenAlpha ta = m_texBlackPlane.GetComponent<TweenAlpha>();
            ta.from = 1;
            ta.to = 0;
            ta.duration = 1;
            ta.enabled = true;
        }
        
        // Example: 12 chapters in MapArray with a "map" value of 5 gives 5 buttons. If the key is
        // missing, both values fall back to 8, so 8 buttons; without the table the cap is 8.
        mapDataCount = Singleton<MapDataBase>.Instance.MapArray.Length;
        int mapInFuncCtlNumber = defaultMapDataCount;
        
        if(FunctionCtlSystem.m_objLanguageTable != null)
        {
            if(FunctionCtlSystem.m_objLanguageTable.Contains("map"))
            {
                // int.Parse throws a FormatException if the table value is not an integer string.
                mapInFuncCtlNumber = int.Parse(FunctionCtlSystem.m_objLanguageTable["map"].ToString());
            }
            else
            {
                // Missing key: the count is forced to the default 8, even above MapArray's length;
                // OnGetUserStage stops at MapArray's end, so any extra buttons keep their
                // placeholder IDs.
                mapDataCount = defaultMapDataCount;
                mapInFuncCtlNumber = defaultMapDataCount;
                Debug.LogError("Can't find Key: map in FunctionCtlSystem");
            }
        }

        if(mapDataCount > mapInFuncCtlNumber) mapDataCount = mapInFuncCtlNumber;

        m_szobjButtons = new ButtonMap[mapDataCount];
        for(int i = 0; i < mapDataCount; i++)
        {
            GameObject go = Instantiate(m_pobjButtonMapPrefab) as GameObject;
            go.transform.parent = m_pobjGrid.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            // Names get a three-digit suffix, e.g. the third button becomes the prefab name +
            // "003" with temporary ID "3"; OnGetUserStage replaces the ID with the map ID.
            go.name = m_pobjButtonMapPrefab.name + (i + 1).ToString("000");

            m_szobjButtons[i] = go.GetComponent<ButtonMap>();
            m_szobjButtons[i].ID = (i + 1).ToString();
        }

        // Lays the buttons out in grid order once all of them are parented.
        m_pobjGrid.Reposition();

        // In local test mode no stage request is sent from here.
        if(!GameClient.Instance.IsLocalTest)
        {
            UserData.Instance.RequestUserStage();
        }

        op.bInLoading = true;
    }

    private void OnRefresh(UISystem.LoadOperation op)
    {
    }

    private void OnTestLogin()
    {
        UserData.Instance.RequestUserStage();
        UserData.Instance.RequestUserInfo();
    }

    private void OnGetUserInfo(Response ret)
    {
    }

    /// <summary>
    /// Ends the pending load first, then backs out of the screen if UserData holds no stage data.
    /// </summary>
    private void OnGetUserStage(Response ret)
    {
        m_bInited = true;

        UISystem.Instance.OnLoadOK(this.gameObject);
        
        if(UserData.Instance.Stages == null)
        {
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        // Buttons match MapArray entries by index; each one gets that map's ID and is unlocked
        // only when the player's record for the map is active.
        for (int i = 0; i < m_szobjButtons.Length; i++)
        {
            if (i >= Singleton<MapDataBase>.Instance.MapArray.Length){ break; }

            MapDataBase.MapData mapData = Singleton<MapDataBase>.Instance.MapArray[i];
            UserMap userMap = UserData.Instance.Stages.GetMap(mapData.ID);
            m_szobjButtons[i].ID = mapData.ID;

            if(userMap.isActive){ m_szobjButtons[i].SetUnLock(this); }
        }

        // Selection order: an ID already set on this screen, then the one LoadMap saved in
        // PlayerPrefs, then the first map. A saved ID that no longer resolves, or whose map is
        // inactive, also falls back to the first map.
        string mapID = m_strSelectMapID;
        if (string.IsNullOrEmpty(mapID) && PlayerPrefs.HasKey("SelectMapID"))
        {
            mapID = PlayerPrefs.GetString("SelectMapID");
        }
        
        MapDataBase.MapData selectData = null;
        if(!string.IsNullOrEmpty(mapID))
        {
            selectData = Singleton<MapDataBase>.Instance.GetMapData(mapID);
        }

        if (selectData == null || !UserData.Instance.Stages.GetMap(selectData.ID).isActive)
        {
            selectData = Singleton<MapDataBase>.Instance.MapArray[0];
        }

        // Cleared so LoadMap does not return early when the chosen map equals the previous
        // selection.
        m_strSelectMapID = null;
        LoadMap(selectData.ID);
        
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterMapUI);
    }

    // 加载某个地图对应的内容
    public void LoadMap(string mapID)
    {         
        // Selecting the current map again does nothing, so the existing ChapterInstance is kept.
        if(mapID == m_strSelectMapID){ return; }
        
        // Only one ChapterInstance exists at a time; the old one is destroyed before the new map
        // is built.
        if(m_pobjChapterInstance != null)
        {
            GameObject.Destroy(m_pobjChapterInstance.gameObject);
            m_pobjChapterInstance = null;
        }

        m_strSelectMapID = mapID;
        // Saved so that OnGetUserStage can select this map again the next time the screen opens.
        PlayerPrefs.SetString("SelectMapID", m_strSelectMapID);
        PlayerPrefs.Save();

        MapDataBase.MapData data = Singleton<MapDataBase>.Instance.GetMapData(SelectMapID);
        UserMap userMap = UserData.Instance.Stages.GetMap(data.ID);

        // The name label uses the language key "Crossing" + map ID, e.g. "Crossing3".
        m_strLbName.stringID = "Crossing" + data.ID;

        m_pobjStarCount.text = userMap.Star +"/" + data.StarMax;

        // A map that still has a counter shows an award of 0 and the counter sprite.
        if (userMap.hasCounter)
        {
            // 每层都有一个counter
            m_pobjAward.text = "0";
            m_pobjCounter.gameObject.SetActive(true);
        }
        else
        {
            // The award grows with stars: e.g. Reward 300 with 4 of 12 stars gives 300 * 4 / 12 =
            // 100.
            m_pobjAward.text = "" + (data.Reward * userMap.Star / data.StarMax);
            m_pobjCounter.gameObject.SetActive(false);
        }

        GameObject obj = Instantiate(this.m_pobjChapterInstancePrefab) as GameObject;
        obj.transform.parent = this.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        obj.name = "ChapterInstance";

        m_pobjChapterInstance = obj.GetComponent<ChapterInstance>();
        m_pobjChapterInstance.Init(this);

        // Unhighlights the previous button; the range check also covers the initial -1.
        if(m_n32LastSelected >= 0 && m_n32LastSelected < m_szobjButtons.Length)
        {
            m_szobjButtons[m_n32LastSelected].OnSelected(false);
        }

        // Rank is used directly as a button index, so it must be below the button count.
        m_n32LastSelected = Singleton<MapDataBase>.Instance.GetMapData(this.m_strSelectMapID).Rank;
        m_szobjButtons[m_n32LastSelected].OnSelected(true);
     }

    // 加载地图里的副本窗口
    public void LoadStage(string stageID)
    {
        // Only one detail layer at a time: nothing opens while a stage or maze panel reference is
        // held.
        if (m_pobjStageUI != null){ return; }
        if (m_pobjMazeUI != null){ return; }

        MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(stageID);
        UserStage userStage = UserData.Instance.Stages.GetStage(stageID);

        // 上次对话过的最新一次副本
        int lastDialogue = PlayerPrefs.GetInt(UserData.Instance.Info.UID + "_LastDialogue", 0);

        if(userStage == null)
        {
            // 如果有前置对话
            if(stageData.DialoguePrev != null && stageData.DialoguePrev.Count > 0 && int.Parse(stageID) > lastDialogue)
            {
                DialogueShow.Add(stageData.DialoguePrev);
            }
        }
        // Show is called even when nothing is queued, and everything after the dialogue happens in
        // its callback.
        DialogueShow.Show((int ret) =>
        {
            // The recorded ID only moves upward, so replaying an earlier stage never lowers it.
            if(int.Parse(stageID) > lastDialogue)
            {
                PlayerPrefs.SetInt(UserData.Instance.Info.UID + "_LastDialogue", int.Parse(stageID));
                PlayerPrefs.Save();
            }

            // 刷新计时器，直接进入战斗
            if(userStage != null && userStage.hasCounter)
            {
                StartCounterBattle(stageID);
				return;
            }

            // Guide hook for maze stages on map "2"; the guide may pause the wrapper, which
            // suppresses opening the layer below.
            if (stageData.isMaze && stageData.MapID == "2")
            {
                Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.MazeStageUnlock, m_pobjWrapper);
            }

            if (!m_pobjWrapper.IsPaused())
            {
                if (stageData.isMaze)
                {
                    UISystem.Instance.CreateLayer("Maze/MazeUI", (GameObject layer) =>
                    {
                        m_pobjMazeUI = layer.GetComponent<MazeUI>();
                        m_pobjMazeUI.Init(stageID);
                    });
                }
                else
                {
                    UISystem.Instance.CreateLayer("MapStage/StageUI", (GameObject layer) =>
                    {
                        // The panel references are kept so the guards at the top of LoadStage
                        // block a second open.
                        m_pobjStageUI = layer.GetComponent<DetailUI>();
                        m_pobjStageUI.Init(this, stageID);
                    });
                }
            }
        });
    }

    public void ClearCounter()
    {
        // Automatic clearing is limited to card users; other users get a notice box and no request
        // is sent.
        if (!UserData.Instance.Info.isCardUser)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer)
            {
                Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();
                mb.Init("notOpenAutoClearMaze", "dialog_sclose");
            });
            return;
        }

        // Loading is shown before the request and closed here on failure. On success the stage and
        // info are requested again and the reward is shown as one bonus entry, e.g.
        // "CoinsExp_500_20".
        UISystem.Instance.ShowLoading(this.gameObject);
        // 自动completed
        HttpClient.Instance.Request("mapstage.php?do=ClearMonster", null, (Response ret) =>
        {
            if(!ret.Success)
            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                return;
            }

            Debug.Log(ret.Data.ToJson());

            UserData.Instance.RequestUserStage();
            UserData.Instance.RequestUserInfo();

            BonusShow.AddBonus("CoinsExp_" + ret.Data["Coins"] + "_" + ret.Data["Exp"]);
            BonusShow.Show(null);
        });
    }

    public void StartCounterBattle(string stageID)
    {
        // Counter battles hide the map screen once the battle layer exists, while StartBattle
        // leaves it active; both store the stage ID for OnBattleResult.
        m_strBattleStageID = stageID;

        UISystem.Instance.CreateLayer("Battle/BattleGround", (GameObject layer) =>
        {
            BattleGround b = layer.GetComponent<BattleGround>();
            b.StartStageCounterBattle(stageID, new BattleGround.BattleCallback(OnBattleResult));
            this.gameObject.SetActive(false);
        });
    }

    public void StartBattle(string stageID)
    {
        m_strBattleStageID = stageID;

        UISystem.Instance.CreateLayer("Battle/BattleGround", (GameObject layer) =>
        {
            BattleGround b = layer.GetComponent<BattleGround>();
            b.StartStageBattle(stageID, new BattleGround.BattleCallback(OnBattleResult));
        });
    }

    /// <summary>
    /// Applies a finished battle to the local UserData copies and the map labels, then chains the
    /// bonus window, share prompts and dialogues. A null result skips all of this, including the
    /// energy charge.
    /// </summary>
    private void OnBattleResult(bool bWin, JsonData result)
    {
        if (result == null)
        {
            DebugLog.LogWarning("Battle result is null when back to MapUI");
            return;
        }

        MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(m_strBattleStageID);
        UserStage userStage = UserData.Instance.Stages.GetStage(m_strBattleStageID);
        MapDataBase.MapData mapData = Singleton<MapDataBase>.Instance.GetMapData(SelectMapID);
        UserMap map = UserData.Instance.Stages.GetMap(SelectMapID);

        // 解锁后直接显示完成对话
        bool bDialogue = false;
        bool bMapClear = false;

        // Energy is charged only if the stage had no active counter before this battle, so counter
        // battles cost nothing here.
        bool counterLoss = true;
        if(userStage != null)
        {
            if(userStage.hasCounter == true)
            {
                counterLoss = false;
            }
        }

        if (bWin)
        {
            // Winning a counter battle clears the stage's counter; the award label then reflects
            // whether the map itself still has one.
            if(userStage != null && userStage.hasCounter)
            {
                userStage.hasCounter = false;

                if (map.hasCounter)
                {
                    m_pobjAward.text = "0";
                    m_pobjCounter.gameObject.SetActive(true);
                }
                else
                {
                    m_pobjAward.text = "" + (mapData.Reward * map.Star / mapData.StarMax);
                    m_pobjCounter.gameObject.SetActive(false);

                    for (int i = 0; i != Singleton<MapDataBase>.Instance.MapArray.Length; ++i)
                    {
                        MapDataBase.MapData data2 = Singleton<MapDataBase>.Instance.MapArray[i];
                        UserMap userMap2 = UserData.Instance.Stages.GetMap(data2.ID);

                        if (userMap2 != null && userMap2.hasCounter)
                        {
                            break;
                        }
                    }
                }

                m_pobjChapterInstance.Refresh();
                // m_n32LastSelected is the button of the current map, as set by LoadMap.
                m_szobjButtons[m_n32LastSelected].SetUnLock(this);
            }
            // 战斗升星
            else if (int.Parse(result["StarUp"].ToString()) == 1)
            {
                // A star gain on a stage with no record is a first clear: the record is created,
                // the closing dialogue is flagged, and the next stage is announced if there is
                // one.
                if (userStage == null)
                {
                    bDialogue = true;
                    userStage = UserData.Instance.Stages.CreateStage(m_strBattleStageID);

                    MapDataBase.StageData nextStage = Singleton<MapDataBase>.Instance.GetStageData(stageData.Next);

                    // 大地图解锁需要延迟到完成对话，否则日志对话框会跳起来
                    if (stageData.isBoss)
                    {
                        // A boss clear finishes the map: the share prompt is flagged for later,
                        // and the next map's button is unlocked if that map is already active.
                        bMapClear = true;
                        UserMap nextMapInfo =
                            UserData.Instance.Stages.GetMap(mapData.Next);

                        MapDataBase.MapData nextMapData = Singleton<MapDataBase>.Instance.GetMapData(mapData.Next);

                        if(nextMapInfo != null && nextMapInfo.isActive)
                        {
                            // Visibility test against the sampled scroll x: for btnIndex 3 the
                            // range is -204 to 510 (102 * 2 and 102 * 5). Inside that range UnLock
                            // gets true, outside it gets false.
                            int btnIndex = int.Parse(m_szobjButtons[nextMapData.Rank].ID);

                            if(ox < -mapBtnBkLength * (btnIndex - 1) || ox > mapBtnBkLength * (maxCount - btnIndex)  )
                            {
                                m_szobjButtons[nextMapData.Rank].UnLock(this, false);    
                            }
                            else
                            {
                                m_szobjButtons[nextMapData.Rank].UnLock(this, true);
                            }                            
                        }
                    }

                    // 循环副本返回NULL
                    if (nextStage != null)
                    {
                        NoticeUI.Create("stageUnlocked", new string[] { nextStage.Name });
                    }
                }
                else
                {
                    // An existing record gains one star for each StarUp win.
                    userStage.Star++;
                }

                // Reaching the stage's level count announces the branch stage, if one is
                // configured.
                if(userStage.Star >= stageData.LevelCount)
                {
                    // 支线副本解锁
                    MapDataBase.StageData nextBranchStage = Singleton<MapDataBase>.Instance.GetStageData(stageData.NextBranch);
                    if(nextBranchStage != null)
                    {
                        NoticeUI.Create("stageUnlocked", new string[] { nextBranchStage.Name });
                    }
                }

                m_pobjChapterInstance.Refresh();

                m_pobjStarCount.text = "" + map.Star + "/" + mapData.StarMax;
                m_pobjAward.text = "" + (mapData.Reward * map.Star / mapData.StarMax);
            }
        }

        // Energy for the level just played: level 0 when there is no record, else level Star - 1
        // read after the star updates above, e.g. 2 stars charges level 1's cost.
        int energyCost = 0;
        if (userStage == null)
        {
            energyCost = stageData.GetLevel(0).Energy;
        }
        else
        {
            energyCost = stageData.GetLevel(userStage.Star - 1).Energy;
        }

        // Exp values come from the server result, so the Exp bonus entries below are not added a
        // second time.
        UserData.Instance.Info.Exp = int.Parse(result["Exp"].ToString());
        UserData.Instance.Info.PrevExp = int.Parse(result["PrevExp"].ToString());
        UserData.Instance.Info.NextExp = UserData.Instance.Info.NextExpParse(result["NextExp"].ToString());

        if (counterLoss == true)
        {
            UserData.Instance.Info.Energy = UserData.Instance.Info.Energy - energyCost;
        }
        
        int coins = 0;
        CardInfo eliteCard = null;

        // Bonus lists from up to three result keys are handled in the order Bonus, FirstBonusWin,
        // addBonus; missing, null or empty lists are skipped.
        Queue<JsonData> jsonBonusList = new Queue<JsonData>();
        if (result.Contains("Bonus")){ jsonBonusList.Enqueue(result["Bonus"]); }
        if (result.Contains("FirstBonusWin")){ jsonBonusList.Enqueue(result["FirstBonusWin"]); }
        if (result.Contains("addBonus")){ jsonBonusList.Enqueue(result["addBonus"]); }

        while(jsonBonusList.Count > 0)
        {
            JsonData jsonBonus = jsonBonusList.Dequeue();
            if(jsonBonus == null || jsonBonus.Count == 0){ continue; }

            for (int j = 0; j < jsonBonus.Count; j++)
            {
                string bonus = jsonBonus[j].ToString();

                // Entries have the form type_value: "Coins_250" adds 250 to the coin total, Exp
                // entries are dropped, and every other entry goes to the bonus window.
                if (bonus.StartsWith("Coins") || bonus.StartsWith("Exp"))
                {
                    if (bonus.StartsWith("Coins"))
                    {
                        coins += int.Parse(bonus.Split('_')[1]);
                    }
                }
                else
                {
                    if (bonus.StartsWith("Card"))
                    {
                        string cardID = bonus.Split('_')[1];
                        CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(cardID);

                        if (card != null)
                        {
                            // A card of 4 stars or more is kept for the share prompt, and with
                            // several such cards the last one wins; the player's highest card star
                            // is also raised.
                            if (card.Star >= 4)
                            {
                                eliteCard = card;
                            }

                            if (card.Star > UserData.Instance.Cards.MaxStar)
                            {
                                UserData.Instance.Cards.MaxStar = card.Star;
                            }
                        }
                    }

                    BonusShow.AddBonus(bonus);
                }
            }
        }

        // 金币，经验
        UserData.Instance.Info.Coins += coins;

        // 战斗结算结果
        BonusShow.Show((int ret1) =>
        {
            // The closing dialogue is queued only on a first clear.
            if (bDialogue)
            {
                if (stageData.DialoguePost != null && stageData.DialoguePost.Count > 0)
                {
                    DialogueShow.Add(stageData.DialoguePost);
                }
            }

            if (bMapClear)
            {
                // On the UC platform the share prompt is skipped; the dialogue and level check
                // below still run.
                if(!GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
                {
                    UISystem.Instance.CreateMessageBox("CommonWindows/SoftBlogMsgBox", UISystem.Layer.Layer_MessageBox_High, (GameObject layer) =>
                    {
                        SoftBlogMsgBox messageBox = layer.GetComponent<SoftBlogMsgBox>();
                        messageBox.Init("Push_weibo3", new string[] { mapData.Name, UserData.Instance.Info.InviteCode }, true);
                        messageBox.SetCallback((int ret) =>
                        {
                            // Only button result 4 claims the map-clear award; the callback is
                            // then removed.
                            if (ret != 4) return;

                            WWWForm form = new WWWForm();
                            form.AddField("MapStageId", mapData.ID);
                            HttpClient.Instance.Request("mapstage.php?do=AwardClear", form, (Response ret2) =>
                            {
                                if (!ret2.Success)
                                    return;

                                UserData.Instance.RequestUserInfo();
                            });

                            messageBox.SetCallback(null);
                        });
                    });
                }
            }
            else if (eliteCard != null)
            {
                // The elite card share prompt appears only when no map was cleared in this battle,
                // and never on the UC platform.
                if(!GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
                {
                    UISystem.Instance.CreateMessageBox("CommonWindows/SoftBlogMsgBox", UISystem.Layer.Layer_MessageBox_High, (GameObject layer) =>
                    {
                        SoftBlogMsgBox messageBox = layer.GetComponent<SoftBlogMsgBox>();
                        messageBox.Init("Push_weibo2", new string[] { eliteCard.StarLv, eliteCard.CardName, UserData.Instance.Info.InviteCode });
                    });
                }
            }

            // The queued dialogue runs after the prompts are created; its callback fires the map
            // guide event and refreshes user info when the server level is above the local one.
            DialogueShow.Show((int ret2) =>
            {
                Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterMapUI);

                // 是否升级
                if (int.Parse(result["UserLevel"].ToString()) > UserData.Instance.Info.Level)
                {
                    UserData.Instance.RequestUserInfo();
                }
            });
        });
    }

    public void Backward()
    {
        // Leaves the map screen and then notifies the main interface's back handler.
        UISystem.Instance.Backward(this.gameObject);
        MainInterface.OnBackButton();
    }

    private void OnBlackAlphaFinish()
    {
        // Hides the black plane once its fade has finished.
        m_texBlackPlane.gameObject.SetActive(false);
    }
}
