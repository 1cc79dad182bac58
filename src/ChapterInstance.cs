/*
 * Builds and maintains the horizontal row of stage buttons for the map selected in MapUI. Init
 * creates one ButtonChapter per stage, orders them as active maze stages, then active battle
 * stages, then inactive stages, and keys each button by its stage index. Refresh reapplies that
 * order through object names, updates lock state and stars, and plays the unlock effect on the
 * newly opened stage, scrolling it into view. The arrow handlers scroll by one button width, and
 * after a short delay Update shows or hides the arrows from the panel offset. Init must run before
 * Refresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChapterInstance : MonoBehaviour
{
    public GameObject m_pobjButtonPrefab;
    public GameObject m_pobjChapter;
    public Transform m_pobjContent;
    public UIButton m_pobjBtnLeft;
    public UIButton m_pobjBtnRight;

    private MapUI m_pobjMap;
    /// <summary>
    /// Keys are stage indices within the map, not display positions.
    /// </summary>
    private Dictionary<int, GameObject> m_dictBtnChapter;
    /// <summary>
    /// Init resets this to -1 and adds one per active stage, so it ends at the active count minus
    /// one; Refresh treats index m_n32LastChapter + 1 as the newly opened stage.
    /// </summary>
    private int m_n32LastChapter = -1;
    private Dictionary<int, GameObject> m_dictActiveBtnChapter;



    /// <summary>
    /// Width of one button in scroll units; both the arrows and the automatic scroll move by this
    /// amount.
    /// </summary>
    private float mapBtnBkLength = 175f;
    /// <summary>
    /// Horizontal scroll offset; CheckButtonState derives it from the negated panel x position.
    /// </summary>
    private float ox;
    /// <summary>
    /// Delay before Update starts checking the arrows; once it reaches 0, they are checked every
    /// frame.
    /// </summary>
    private float mTime = 0.3f;
    private int mapDataCount;
    /// <summary>
    /// Number of buttons treated as visible at once when Refresh scrolls automatically.
    /// </summary>
    private int maxCount = 5;
    private float uiGridCellWidth;


    private bool showLeftBtn()
    {
        // The left arrow hides within 5 units of the start; for example, ox 3 hides it and ox 175
        // shows it.
        if (Mathf.Abs(ox) <= 5.0f)
        {
            return false;
        }
        return true;
    }

    private bool showRightBtn()
    {
        // 880 is taken as the visible width; the right arrow hides when the scrolled offset is
        // within 5 units of the row's end, or the row is narrower than the view.
        if ((uiGridCellWidth * mapDataCount) - ox - 880 <= 5.0f)
        {
            return false;
        }
        return true;
    }

    void Start()
    {
        ox = 0;

    }

    private void CheckButtonState()
    {
        // The panel moves left as the row scrolls right, so the negated x gives the offset.
        ox = -m_pobjChapter.transform.localPosition.x;

        if (!showLeftBtn())
        {
            m_pobjBtnLeft.gameObject.SetActive(false);
        }
        else
        {
            m_pobjBtnLeft.gameObject.SetActive(true);
        }
        if (!showRightBtn())
        {
            m_pobjBtnRight.gameObject.SetActive(false);
        }
        else
        {
            m_pobjBtnRight.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        if (mTime <= 0)
        {
            CheckButtonState();
        }
        else
        {
            mTime -= Time.deltaTime;
        }
    }

    #region Chapter
    /// <summary>
    /// Removes and destroys the entries stored under keys 0 to Count-1. DestroyImmediate removes
    /// the objects at once, before Init adds replacements under the same parent.
    /// </summary>
    private void DestroyChapters(ref Dictionary<int, GameObject> dict)
    {
        int all = dict.Count;
        GameObject bc;
        for (int i = 0; i < all; ++i)
        {
            if (dict.TryGetValue(i, out bc))
            {
                dict.Remove(i);
                DestroyImmediate(bc);
            }
        }
    }

    public void Init(MapUI pMap)
    {
        m_n32LastChapter = -1;
        m_pobjMap = pMap;

        if (m_dictBtnChapter == null)
        {
            m_dictBtnChapter = new Dictionary<int, GameObject>();
        }
        else
        {
            DestroyChapters(ref m_dictBtnChapter);
        }

        // SelectMapID decides which map's stages are built.
        MapDataBase.MapData mapData =
            Singleton<MapDataBase>.Instance.GetMapData(pMap.SelectMapID);

         mapDataCount =
            mapData.StageCount;

        List<int> mazeData = new List<int>();
        List<int> battleData = new List<int>();
        List<int> inactiveData = new List<int>();

        for (int i = 0; i < mapDataCount; ++i)
        {
            MapDataBase.StageData stageData =
                mapData.Get(i);

            // Inactive stages are set aside and do not count toward m_n32LastChapter.
            if (!UserData.Instance.Stages.IsStageActive(stageData.ID))
            {
                inactiveData.Add(i);
                continue;
            }

            if (stageData.isMaze)
            {
                mazeData.Add(i);
            }
            else
            {
                battleData.Add(i);
            }
            ++m_n32LastChapter;
        }
        // Running display index; for example, 2 maze, 3 battle and 1 inactive stage give names 00
        // to 05, with the maze stages first.
        int name = 0;

        for (int i = 0; i < mazeData.Count; ++i)
        {
            int index = mazeData[i];
            MapDataBase.StageData stageData =
                mapData.Get(index);

            AttachChapter(stageData, name++, index);
        }
        for (int i = 0; i < battleData.Count; ++i)
        {
            int index = battleData[i];
            MapDataBase.StageData stageData =
                mapData.Get(index);

            AttachChapter(stageData, name++, index);
        }

        for (int i = 0; i < inactiveData.Count; ++i)
        {
            int index = inactiveData[i];
            MapDataBase.StageData stageData =
                mapData.Get(index);

            AttachChapter(stageData, name++, index);
        }

        // Refresh reorders the row only by renaming buttons, so the grid is relied on to order
        // children by name; the two-digit padding keeps "02" before "10".
        m_pobjContent.GetComponent<UIGrid>().repositionNow = true;
         // Read for showRightBtn's row-width calculation.
         uiGridCellWidth = m_pobjContent.GetComponent<UIGrid>().cellWidth;
    }

    /// <summary>
    /// Reuses the buttons built by Init, along with Init's mapDataCount, and only renames and
    /// updates them.
    /// </summary>
    public void Refresh()
    {
        MapDataBase.MapData mapData =
            Singleton<MapDataBase>.Instance.GetMapData(m_pobjMap.SelectMapID);
        MapDataBase.StageData stageData=null;
        UserStage userData=null;
        int starCount = 0;


        int highestStage=-1;

        List<int> maze = new List<int>();
        List<int> battle = new List<int>();
        List<int> inactive = new List<int>();

        for (int i = 0; i < mapDataCount; ++i)
        {
            stageData = mapData.Get(i);

            if (!UserData.Instance.Stages.IsStageActive(stageData.ID))
            {
                inactive.Add(i);
                continue;
            }
            if (stageData.isMaze)
            {
                maze.Add(i);
            }
            else
            {
                battle.Add(i);
            }
        }

        {
            // Stages can move between groups after Init, so the existing buttons are renamed into
            // the same maze, battle, inactive order.
            int name = 0;
            int index = 0;
            for (int i = 0; i < maze.Count; ++i)
            {
                index = maze[i];
                GameObject btnStage = null;
                if (m_dictBtnChapter.TryGetValue(index, out btnStage))
                {
                    if (name >= 10)
                        btnStage.name = name + "ChapterButton";
                    else
                        btnStage.name = "0" + name + "ChapterButton";
                    ++name;
                }
            }
            for (int i = 0; i < battle.Count; ++i)
            {
                index = battle[i];
                GameObject btnStage = null;
                if (m_dictBtnChapter.TryGetValue(index, out btnStage))
                {
                    if (name >= 10)
                        btnStage.name = name + "ChapterButton";
                    else
                        btnStage.name = "0" + name + "ChapterButton";
                    ++name;
                }
            }
            for (int i = 0; i < inactive.Count; ++i)
            {
                index = inactive[i];
                GameObject btnStage = null;
                if (m_dictBtnChapter.TryGetValue(index, out btnStage))
                {
                    if (name >= 10)
                        btnStage.name = name + "ChapterButton";
                    else
                        btnStage.name = "0" + name + "ChapterButton";
                    ++name;
                }
            }
        }

        m_pobjContent.GetComponent<UIGrid>().repositionNow = true;
        for (int i = 0; i < mapDataCount; ++i)
        {
            stageData = mapData.Get(i);
            userData = UserData.Instance.Stages.GetStage(stageData.ID);
            starCount = userData == null ? 0 : userData.Star;
            GameObject btnStage = null;
            if (m_dictBtnChapter.TryGetValue(i, out btnStage))
            {
                // A stage at index m_n32LastChapter + 1 that is now active counts as newly opened.
                // For example, 4 active stages at Init give 3, so index 4 turning active gets the
                // effect, and its SetUnlock waits for the effect callback.
                if (i == m_n32LastChapter + 1
                    && UserData.Instance.Stages.IsStageActive(stageData.ID))
                {
                    highestStage = i;
                    ButtonChapter newChapter =
                        btnStage.GetComponent<ButtonChapter>();
                    newChapter.CreateEffect(
                        delegate()
                        {
                            newChapter.SetUnlock(
                                stageData,
                                starCount
                                );
                        });
                }
                else
                {
                    // Every other button is updated at once and shown locked when its stage is
                    // inactive.
                    ButtonChapter btnChapter =
                        btnStage.GetComponent<ButtonChapter>();
                    btnChapter.SetUnlock(
                        stageData,
                        starCount,
                        !UserData.Instance.Stages.IsStageActive(stageData.ID)
                        );
                }
            }
        }

        if (highestStage != -1)
        {
            
            stageData =
                mapData.Get(highestStage);
            userData = UserData.Instance.Stages.GetStage(stageData.ID);
            starCount = userData == null ? 0 : userData.Star;

            GameObject btnStage;
            if (m_dictBtnChapter.TryGetValue(highestStage, out btnStage))
            {
                // Scrolls only when the stage index lies beyond the first maxCount slots and the
                // offset does not already reach it; with maxCount 5, highestStage 7 needs ox of at
                // least 3 × 175 = 525, so an ox of 0 is moved to 525.
                if (highestStage > maxCount - 1
                    && ((ox - (highestStage - maxCount + 1) * mapBtnBkLength) < 0))
                {
                    ox = mapBtnBkLength * (highestStage - maxCount + 1);
                    Moving(ox);
                }

                ButtonChapter btnChapter = btnStage.GetComponent<ButtonChapter>();
                btnChapter.CreateEffect(
                    delegate()
                    {
                        btnChapter.SetUnlock(
                            stageData,
                            starCount
                            );
                    });
            }
            // Advances the count of active stages by one per newly opened stage, so each Refresh
            // expects at most one.
            ++m_n32LastChapter;
        }
    }

    /// <summary>
    /// nameId sets the display order through the object name, and index is the dictionary key;
    /// Dictionary.Add throws on a repeated key, so Init clears the dictionary first.
    /// </summary>
    private void AttachChapter(MapDataBase.StageData stageData, int nameId, int index)
    {
        UserStage userData = UserData.Instance.Stages.GetStage(stageData.ID);
        int starCount = userData == null ? 0 : userData.Star;

        GameObject instClone =
            Instantiate(m_pobjButtonPrefab) as GameObject;
        instClone.transform.parent = m_pobjContent;
        instClone.transform.localScale = Vector3.one;
        instClone.transform.localPosition = Vector3.zero;
        if (nameId >= 10)
            instClone.name = nameId.ToString() + "ChapterButton";
        else
            instClone.name = "0" + nameId.ToString() + "ChapterButton";
        ButtonChapter btnChapter =
            instClone.GetComponent<ButtonChapter>();
        btnChapter.Init(m_pobjMap);
        btnChapter.SetUnlock(
            stageData,
            starCount,
            !UserData.Instance.Stages.IsStageActive(stageData.ID)
            );
        m_dictBtnChapter.Add(index, instClone);
    }


    void OnLeftButton()
    {
        if(!showLeftBtn())
        {
            return;
        }
        // Each press scrolls one button width, and only while the matching arrow would be shown.
        ox -= mapBtnBkLength;
        Moving(ox);
    }

    void OnRightButton()
    {
        if (!showRightBtn())
        {
            return;
        }
        // Same step to the right, guarded by the right-arrow test.
        ox += mapBtnBkLength;
        Moving(ox);

    }

    /// <summary>
    /// Moves the panel transform and its clip range in opposite directions so the content scrolls:
    /// with clip x 0 and an offset of 175, the panel moves by -175 and the clip x becomes 175.
    /// RestrictWithinBounds then keeps the panel inside its content bounds.
    /// </summary>
    void Moving(float offset)
    {
        Vector4 v4= m_pobjChapter.GetComponent<UIPanel>().clipRange;
        Vector3 position = m_pobjChapter.GetComponent<UIPanel>().transform.localPosition;

        position.x+=v4.x-offset;
        m_pobjChapter.GetComponent<UIPanel>().transform.localPosition = position;

        v4.x = offset;
        m_pobjChapter.GetComponent<UIPanel>().clipRange = v4;

        m_pobjChapter.GetComponent<UIDraggablePanel>().RestrictWithinBounds(false);
    }
    #endregion

}
