using UnityEngine;
using LitJson;

/// <summary>
/// Root of the main scene: the header, the deck panel and the buttons to the other screens. It asks
/// for the user info when it loads and builds the guides from the first reply.
/// </summary>
public class MainInterface : MonoBehaviour
{
    public UICardMain m_pobjCardMain;
    public UICardUserInfo m_pobjCardUserInfo;

    private bool m_bGuideInited = false;

    public static void OnBackButton()
    {
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.ClickButtonBack);
    }

    void OnLoad(UISystem.LoadOperation op)
    {
        op.bInLoading = true;
        UserData.Instance.RequestUserInfo();
    }

    /// <summary>Back from another screen, the header and deck are brought up to date.</summary>
    void OnRefresh(UISystem.LoadOperation op)
    {
        UserData.Instance.RequestUserInfo();
    }

    void OnGetUserInfo(Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success || UserData.Instance.Info == null)
        {
            return;
        }
        UpdateCardPanel();
        if (!m_bGuideInited)
        {
            m_bGuideInited = true;
            Singleton<GuideSystem>.Instance.InitGuideData();
            Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterMainUI);
        }
    }

    /// <summary>
    /// The slots the level opens, the level that opens the next one, and the default group's cards.
    /// </summary>
    private void UpdateCardPanel()
    {
        UserInfo info = UserData.Instance.Info;
        m_pobjCardUserInfo.updateUserInfo();
        m_pobjCardUserInfo.updateAck();
        int slots = UserInfo.CardSlotThatLevel(info.Level);
        int nextLevel = info.Level + 1;
        while (UserInfo.CardSlotThatLevel(nextLevel) == slots && nextLevel < info.Level + 100)
        {
            nextLevel++;
        }
        m_pobjCardMain.cleanEquipCards();
        m_pobjCardMain.setMaxEquipNum(slots, nextLevel);
        foreach (string id in UserData.Instance.CardGroup.GetUserCardIDs(info.DefaultGroup))
        {
            m_pobjCardMain.EquipCard(id);
        }
    }

    void OnClickMap()
    {
        UISystem.Instance.CreateLayer("MapStage/MapUI");
    }

    void OnClickStore()
    {
        UISystem.Instance.CreateLayer("Store/UIStore");
    }

    void OnClickAccount()
    {
        UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountManager");
    }

    void OnClickLogout()
    {
        GameClient.Instance.Logout();
    }
}

/// <summary>
/// The stage window: one button per level, the current one playable, and the other players'
/// records of the stage.
/// </summary>
public class StageUI : DetailUI
{
    public StringIDLabel m_labelName;
    public ButtonBattle[] m_pobjLevels;

    public override void Init(MapUI pMapUI, string stageID)
    {
        m_pobjMapUI = pMapUI;
        m_strStageID = stageID;
        Refresh();
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterStageUI);
    }

    private int Star
    {
        get
        {
            UserStage stage = UserData.Instance.Stages.GetStage(m_strStageID);
            return stage == null ? 0 : stage.Star;
        }
    }

    private void Refresh()
    {
        MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(m_strStageID);
        m_labelName.text = stageData.Name;
        for (int i = 0; i < m_pobjLevels.Length; i++)
        {
            m_pobjLevels[i].gameObject.SetActive(i < stageData.LevelCount);
            if (i < stageData.LevelCount)
            {
                m_pobjLevels[i].SetLevel(i);
                m_pobjLevels[i].Init(stageData, Star);
            }
        }
    }

    /// <summary>The window closes and the battle opens over the map, which settles its result.</summary>
    void OnClickBattle()
    {
        UISystem.Instance.Backward(gameObject);
        m_pobjMapUI.StartBattle(m_strStageID);
    }

    void OnClickRecord()
    {
        int star = Star;
        UISystem.Instance.CreateLayer("MapStage/StageRecordUI", delegate(GameObject layer)
        {
            layer.GetComponent<StageRecordUI>().Init(m_strStageID, star);
        });
    }
}

/// <summary>
/// One floor of a maze: its rooms ({"Items": [{"Type", "Done"}]}); a room not yet done starts its
/// battle.
/// </summary>
public class MazeShow : MonoBehaviour
{
    public UILabel m_labelFloor;
    public UIGrid m_pobjGrid;
    public GameObject m_pobjItemPrefab;

    private string m_strStageID;
    private string m_strMapID;
    private int m_n32Floor;

    public string MapID { get { return m_strMapID; } }
    public int Floor { get { return m_n32Floor; } }

    void OnLoad(UISystem.LoadOperation op)
    {
        op.bInLoading = true;
    }

    public void Init(string stageID, int floor)
    {
        m_strStageID = stageID;
        m_strMapID = Singleton<MapDataBase>.Instance.GetStageData(stageID).MapID;
        m_n32Floor = floor;
        RequestFloor();
    }

    private void RequestFloor()
    {
        WWWForm form = new WWWForm();
        form.AddField("MapStageId", m_strMapID);
        form.AddField("Layer", m_n32Floor);
        HttpClient.Instance.Request("maze.php?do=Info", form, OnGetFloor);
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterMazeEntrance);
    }

    void OnGetFloor(Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        m_n32Floor = int.Parse(ret.Data["Layer"].ToString());
        m_labelFloor.text = StringIDLabel.FormatText(Singleton<LanguageSystem>.Instance.IDTable.GetUIString("curLayer"), new string[] { m_n32Floor.ToString() });
        for (int i = 0; i < m_pobjGrid.transform.childCount; i++)
        {
            Destroy(m_pobjGrid.transform.GetChild(i).gameObject);
        }
        m_pobjGrid.transform.DetachChildren();
        JsonData items = ret.Data["Items"];
        for (int i = 0; i < items.Count; i++)
        {
            GameObject item = Instantiate(m_pobjItemPrefab) as GameObject;
            item.transform.parent = m_pobjGrid.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.name = "Item" + i;
            item.SetActive(true);
            bool done = items[i]["Done"].ToString() == "1";
            item.GetComponentInChildren<UILabel>().text = items[i]["Type"].ToString() + (done ? " (done)" : string.Empty);
            item.GetComponent<Collider>().enabled = !done;
            item.GetComponent<UIButtonMessage>().target = gameObject;
        }
        m_pobjGrid.Reposition();
    }

    void OnClickItem(GameObject item)
    {
        int index = int.Parse(item.name.Substring("Item".Length));
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.MazeStairsExplore);
        UISystem.Instance.CreateLayer("Battle/BattleGround", delegate(GameObject layer)
        {
            layer.GetComponent<BattleGround>().StartMazeBattle(this, index, OnBattleResult);
        });
    }

    private void OnBattleResult(bool bWin, JsonData result)
    {
        UserData.Instance.RequestUserInfo();
        RequestFloor();
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}

/// <summary>
/// Clears a maze on the server for card users and shows what it brought.
/// </summary>
public class AutoMazeInterface : MonoBehaviour
{
    public UILabel m_labelResult;

    void OnLoad(UISystem.LoadOperation op)
    {
        op.bInLoading = true;
    }

    public void Init(string stageID)
    {
        WWWForm form = new WWWForm();
        form.AddField("MapStageId", Singleton<MapDataBase>.Instance.GetStageData(stageID).MapID);
        HttpClient.Instance.Request("maze.php?do=AutoClear", form, OnAutoClear);
    }

    void OnAutoClear(Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        m_labelResult.text = StringIDLabel.FormatText(Singleton<LanguageSystem>.Instance.IDTable.GetUIString("autoMazeResult"),
            new string[] { ret.Data["Coins"].ToString(), ret.Data["Exp"].ToString() });
        UserData.Instance.RequestUserInfo();
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}

/// <summary>
/// The master passport's login info.
/// </summary>
public class MasterInfo
{
    public JsonData uinfo;
}

/// <summary>
/// The update scene. There is no patch to download here: the patch version the server announced is
/// taken as installed and the game goes on to the main scene.
/// </summary>
public class UpdateScene : MonoBehaviour
{
    void Start()
    {
        GameClient.Instance.UpdatePatchVersion();
        GameClient.Instance.LoadScene("main");
    }
}
