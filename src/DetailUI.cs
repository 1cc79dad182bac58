/*
 * Base for stage detail panels opened by MapUI: subclasses implement Init, and OnReturn closes the
 * panel through UISystem.
 */
using UnityEngine;

public abstract class DetailUI : MonoBehaviour
{
    protected string m_strStageID;
    protected MapUI m_pobjMapUI;

    // 初始化UI
    public abstract void Init(MapUI pMapUI, string stageID);

    // 返回按钮
    protected void OnReturn()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    // 刷新数值
    public virtual void OnRefresh(UISystem.LoadOperation op)
    {
    }
}
