/*
 * Lists the strategy records for a stage. Init requests them for a stage and star count; the reply
 * handler closes loading, backs out on failure, then loads the record button prefab and adds one
 * button per returned entry to the grid.
 */
using UnityEngine;

public class StageRecordUI : MonoBehaviour {

    public UIGrid m_pobjGrid;
    GameObject m_pobjButtonPrefab;

    int m_n32StarCount;

    /// <summary>
    /// Marks the panel as loading; OnGetStageRecord calls OnLoadOK when the reply arrives.
    /// </summary>
    void OnLoad(UISystem.LoadOperation op)
    {
        op.bInLoading = true;
    }

    public void Init(string stageID, int starCount)
    {
        // Kept so each record button can be initialised with it once the reply arrives.
        m_n32StarCount = starCount;

        WWWForm form = new WWWForm();
        form.AddField("MapStageDetailId", stageID);
        form.AddField("Star", starCount);
        HttpClient.Instance.Request("mapstage.php?do=GetStrategy", form, OnGetStageRecord);
    }

    void OnTestLogin()
    {
        // Sends the same request with fixed values: stage detail 1 and 3 stars.
        m_n32StarCount = 3;

        WWWForm form = new WWWForm();
        form.AddField("MapStageDetailId", 1);
        form.AddField("Star", 3);
        HttpClient.Instance.Request("mapstage.php?do=GetStrategy", form, OnGetStageRecord);
    }

    void OnGetStageRecord(Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (!ret.Success)
        {
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        ResourceSystem.Load("GUI/MapStage/Prefabs/ButtonStageRecord", delegate(Object prefab) 
        {
            for (int i = 0; i < ret.Data.Count; i++)
            {
                GameObject obj = Instantiate(prefab) as GameObject;
                obj.transform.parent = m_pobjGrid.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;

                ButtonStageRecord br = obj.GetComponent<ButtonStageRecord>();
                // Each button gets its record entry and the star count plus one, e.g. 3 stars is
                // passed on as 4.
                br.Init(ret.Data[i], m_n32StarCount + 1);
            }
            // Runs inside the prefab load callback after all buttons exist, so the layout includes
            // every record.
            m_pobjGrid.Reposition();
        });
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(this.gameObject);
    }
}
