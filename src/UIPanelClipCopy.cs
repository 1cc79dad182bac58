/*
 * Each frame copies the clip rectangle of the nearest ancestor UIPanel onto this object's UIPanel.
 * The clip centre is moved into this object's local space, and the width and height are kept
 * unchanged.
 */
using UnityEngine;

public class UIPanelClipCopy : MonoBehaviour {
    private UIPanel m_TargetPanel;
    private UIPanel m_MyPanel;

    void Start ()
    {	
        m_MyPanel       = gameObject.GetComponent<UIPanel>();
        Transform root  = null;
        root            = transform.parent;
        // The loop stops before it checks the hierarchy root itself.
        while( root != transform.root )
        {
            m_TargetPanel = root.GetComponent<UIPanel>();
            if ( m_TargetPanel != null )
            {
                break;
            }
            root        = root.parent;
        }
	}
	
	void Update () {
        Vector3 pos     = Vector3.zero;
        pos.x           = m_TargetPanel.clipRange.x;
        pos.y           = m_TargetPanel.clipRange.y;
        // The centre goes from target-local space to world space to own-local space. If this
        // object sits 10 units right of the target with no scale, a centre of (0, 0) becomes (-10,
        // 0).
        Vector3 newPos  = m_TargetPanel.transform.TransformPoint( pos );
        Vector3 localPos= this.transform.InverseTransformPoint( newPos );
        Vector4 clip    = new Vector4(localPos.x, localPos.y, m_TargetPanel.clipRange.z, m_TargetPanel.clipRange.w);
        m_MyPanel.clipRange = clip;
	}
}
