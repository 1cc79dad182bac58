/*
 * Shows the maze entry panel for a stage. Init labels the panel from stage data and requests the
 * maze state for the stage's map; OnGetMazeData caches the reply in m_pobjMazeInfo and switches
 * between a passed state and a current-floor state. The button handlers all read that cached
 * reply: starting opens MazeShow at the current layer or shows a passed notice, a reset is sent
 * free when FreeReset is above zero or after a paid confirmation, and auto clear is limited to
 * card users. A successful reset shows a notice, charges the reset cash locally when it was not
 * free, and requests the maze state again.
 */
using UnityEngine;
using LitJson;

public class MazeUI : MonoBehaviour 
{
    public StringIDLabel    m_pobjName;
    public GameObject       m_pobjHint;
    public UIButton         m_pobjMazeButton;
    public StringIDLabel    m_pobjLabelFloor;
    public StringIDLabel    m_pobjLabelBrief;

    private string           m_strStageID;
    private string           m_strMazeMapID;
    private UISprite        m_pobjButtonBackground;
    /// <summary>
    /// Last maze.php Show reply, read for Layer, Clear, FreeReset and ResetCash; it is null until
    /// the first successful reply arrives.
    /// </summary>
    private JsonData        m_pobjMazeInfo;

    void OnLoad(UISystem.LoadOperation op)
    {
        // Sprites from the "ui_text" atlas are resized to their native pixel size; all other
        // sprites are left unchanged.
        UISprite[] l = base.gameObject.transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite tempUISprite in l)
        {
            if (tempUISprite.atlas.name != "ui_text") continue;
            tempUISprite.MakePixelPerfect();
        }

        op.bInLoading = true;
    }

    public void OnRefresh(UISystem.LoadOperation op)
    {
        // Keeps the panel loading and requests the maze state again; OnGetMazeData closes the
        // load.
        op.bInLoading = true;

        WWWForm form = new WWWForm();
        MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(m_strStageID);
        form.AddField("MapStageId", stageData.MapID);
        HttpClient.Instance.Request("maze.php?do=Show", form, OnGetMazeData);
    }

    void Start () 
    {
    }

    public void Init(string stageID)
    {
        m_pobjLabelBrief.stringID = "mazeInfo";
        m_strStageID = stageID;

        MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(stageID);
        m_strMazeMapID = stageData.MapID;
        // The language key is the map plus the 1-based rank, e.g. map "2" with rank 0 gives
        // "Crossing2_1"; OnResetResponse builds the same key.
        m_pobjName.stringID = "Crossing" + stageData.MapID + "_" + (stageData.Rank+1);
        Vector3 pos = m_pobjName.transform.localPosition;
        pos.z = -0.5f;
        m_pobjName.transform.localPosition = pos;

        // Background sprite of the maze button, switched between "reel" and "reel_grey" by
        // OnGetMazeData.
        m_pobjButtonBackground = m_pobjMazeButton.tweenTarget.GetComponent<UISprite>();

        UISystem.Instance.ShowLoading(this.gameObject);
        WWWForm form = new WWWForm();
        form.AddField("MapStageId", m_strMazeMapID);
        HttpClient.Instance.Request("maze.php?do=Show", form, OnGetMazeData);
    }

    void OnGetMazeData(Response ret)
    {
        // Loading is closed before the success check, and a failed reply closes the whole panel.
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (!ret.Success)
        {
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        m_pobjMazeInfo = ret.Data;

        MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(m_strStageID);
        MapDataBase.MapData mapData = Singleton<MapDataBase>.Instance.GetMapData(stageData.MapID);

        int layer = int.Parse(m_pobjMazeInfo["Layer"].ToString());

        // Clear equal to 1 marks the maze as passed: the button turns grey and the hint shows only
        // while free resets remain.
        bool cleared = m_pobjMazeInfo["Clear"].Equals(1);
        if (cleared)
        {
            m_pobjLabelFloor.stringID = "passed";
            m_pobjButtonBackground.spriteName = "reel_grey";
            if (int.Parse(m_pobjMazeInfo["FreeReset"].ToString()) > 0)
            {
                m_pobjHint.gameObject.SetActive(true);
            }
            else
            {
                m_pobjHint.gameObject.SetActive(false);
            }
        }
        else
        {
            m_pobjHint.gameObject.SetActive(false);

            m_pobjLabelFloor.gameObject.SetActive(true);
            m_pobjLabelFloor.stringID = "curLayer";
            m_pobjLabelFloor.Format(new string[] { "" + layer });        
            m_pobjButtonBackground.spriteName = "reel";
        }

        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterMaze);
    }

    void OnStartMaze()
    {
        // A passed maze cannot be entered; otherwise MazeShow opens at the layer from the cached
        // reply.
        bool cleared = m_pobjMazeInfo["Clear"].Equals(1);
        if (cleared)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/OK_MsgBox", delegate(GameObject layer)
            {
                layer.SendMessage("Init", "mazePass");
            });
            return;
        }

        UISystem.Instance.CreateLayer("Maze/MazeShow", delegate(GameObject layer)
        {
            MazeShow rw = layer.GetComponent<MazeShow>();
            rw.Init(m_strStageID, int.Parse(m_pobjMazeInfo["Layer"].ToString()));
        });
    }

    void OnResetMaze()
    {
        // Free resets go straight to the server; otherwise a confirm box shows the ResetCash
        // price, and OnConfirmReset sends the request on button 1.
        if (int.Parse(m_pobjMazeInfo["FreeReset"].ToString()) > 0)
        {
            UISystem.Instance.ShowLoading(this.gameObject);
            WWWForm form = new WWWForm();
            form.AddField("MapStageId", m_strMazeMapID);
            HttpClient.Instance.Request("maze.php?do=Reset", form, OnResetResponse);
        }
        else
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_Buy_MsgBox", delegate(GameObject layer)
            {
                Agree_Cancel_Buy_MsgBox msgBox = layer.GetComponent<Agree_Cancel_Buy_MsgBox>();
                msgBox.SetCallback(OnConfirmReset);
                msgBox.Init("mazeResetCost", new string[] { m_pobjMazeInfo["ResetCash"].ToString() });
            });
        }
    }

    void OnAutoMaze()
    {
        // Auto clear is limited to card users; other users get a notice box instead of the
        // interface.
        if (!UserData.Instance.Info.isCardUser)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();
                mb.Init("notOpenAutoClearMaze", "dialog_sclose");
            });
            return;
        }

        UISystem.Instance.CreateLayer("Maze/AutoMazeInterface", delegate(GameObject obj)
        {
            AutoMazeInterface mazeInterface = obj.GetComponent<AutoMazeInterface>();
            mazeInterface.Init(m_strStageID);
        });
    }

    private void OnConfirmReset(int ret)
    {
        if (ret == 1)
        {
            UISystem.Instance.ShowLoading(this.gameObject);
            WWWForm form = new WWWForm();
            form.AddField("MapStageId", m_strMazeMapID);
            HttpClient.Instance.Request("maze.php?do=Reset", form, OnResetResponse);
        }
    }

    private void OnResetResponse(Response ret)
    {
        if (ret.Success)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/OK_MsgBox", delegate(GameObject layer)
            {
                layer.SendMessage("Init", "mazeReset");
                string[] arr = new string[1];
                MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(m_strStageID);
                string name = "Crossing" + stageData.MapID + "_" + (stageData.Rank + 1).ToString();
                arr[0] = StringIDTable.m_objLanguageTable[name].ToString();
                layer.SendMessage("Format", arr);
            });

            // Cash is deducted using the reply from before the reset, because m_pobjMazeInfo is
            // replaced only when the Show request below returns.
            if (int.Parse(m_pobjMazeInfo["FreeReset"].ToString()) <= 0)
            {
                int resetCash = int.Parse(m_pobjMazeInfo["ResetCash"].ToString());
                UserData.Instance.Info.Cash -= resetCash;
            }

            // Loading stays up until OnGetMazeData runs; on a failed reset it is closed in the
            // else branch.
            UISystem.Instance.ShowLoading(this.gameObject);

            WWWForm form = new WWWForm();
            MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(m_strStageID);
            form.AddField("MapStageId", stageData.MapID);
            HttpClient.Instance.Request("maze.php?do=Show", form, OnGetMazeData);
        }
        else
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
        }
    }

    void Backward()
    {
        UISystem.Instance.Backward(this.gameObject);
    }
}
