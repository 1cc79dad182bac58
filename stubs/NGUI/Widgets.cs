// Stand-in for the NGUI widgets: they keep their state (text, sprite, atlas, texture, alpha, fill)
// so the player can print it, and the buttons, grids and tweens act as NGUI's do.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}

/// <summary>
/// NGUI's input: a click reaches an active object with an enabled collider unless a nearer layer
/// (smaller z under the UI camera) holds an active full-screen collider.
/// </summary>
public class UICamera : MonoBehaviour
{
    public static GameObject selectedObject;
    public bool allowMultiTouch = true;

    /// <summary>z of an object under the UI camera: its own and its parents' local z added up.</summary>
    public static float Depth(GameObject go)
    {
        float z = 0;
        for (Transform t = go.transform; t != null && t.GetComponent<UICamera>() == null; t = t.parent)
            z += t.localPosition.z;
        return z;
    }

    public static bool IsBlocker(Collider c)
    {
        BoxCollider box = c as BoxCollider;
        return box != null && box.enabled && box.gameObject.activeInHierarchy && box.size.x >= Screen.width && box.size.y >= Screen.height;
    }

    public static bool IsReachable(GameObject go)
    {
        Collider c = go.GetComponent<Collider>();
        if (c == null || !c.enabled || !go.activeInHierarchy || Depth(go) >= 10000)
            return false;
        float z = Depth(go);
        foreach (Collider other in (Collider[])FindObjectsOfType(typeof(Collider)))
            if (IsBlocker(other) && Depth(other.gameObject) < z)
                return false;
        return true;
    }

    /// <summary>A tap on the object: OnClick when it is reachable; it becomes the selected object.</summary>
    public static bool Click(GameObject go)
    {
        if (!IsReachable(go))
            return false;
        selectedObject = go;
        UIInput input = go.GetComponent<UIInput>();
        if (input != null)
            input.selected = true;
        // Only OnClick is sent; NGUI's UICamera sends OnPress(true) and OnPress(false) to the
        // object before OnClick.
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        return true;
    }
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
}

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public virtual void MakePixelPerfect()
    {
    }
}

public class UILabel : UIWidget
{
    public UIFont font;
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName = string.Empty;
    public float fillAmount = 1.0f;
    /// <summary>The sprite's native size, taken by MakePixelPerfect.</summary>
    public Vector3 pixelSize = Vector3.one;

    public override void MakePixelPerfect()
    {
        // The scale comes from the pixelSize field; NGUI's UISprite takes it from the sprite's
        // rectangle in its atlas.
        transform.localScale = new Vector3(pixelSize.x, pixelSize.y, 1);
    }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;

    public override void MakePixelPerfect()
    {
        if (mainTexture != null)
            transform.localScale = new Vector3(mainTexture.width, mainTexture.height, 1);
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public string defaultText = string.Empty;
    public bool selected;

    public string text
    {
        get { return label != null ? label.text : string.Empty; }
        set { if (label != null) label.text = value; }
    }
}

public class UIButton : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color defaultColor = Color.white;

    public bool isEnabled
    {
        get { Collider c = collider; return c != null && c.enabled; }
        set { Collider c = collider; if (c != null) c.enabled = value; UpdateColor(value, true); }
    }

    void Awake()
    {
        if (tweenTarget == null)
            tweenTarget = gameObject;
    }

    public void UpdateColor(bool shouldBeEnabled, bool immediate)
    {
        // The immediate argument is ignored, and the colour is set at once to a fixed grey; NGUI's
        // UIButton tweens to its disabledColor unless immediate is true.
        UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
        if (w != null)
            w.color = shouldBeEnabled ? defaultColor : new Color(0.5f, 0.5f, 0.5f, defaultColor.a);
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;
    public bool includeChildren;

    /// <summary>
    /// Only a click fires the message; NGUI's UIButtonMessage has a trigger setting that can also
    /// fire it on hover, press, release or double-click.
    /// </summary>
    void OnClick()
    {
        if (string.IsNullOrEmpty(functionName))
            return;
        GameObject go = target != null ? target : gameObject;
        if (includeChildren)
            go.BroadcastMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        else
            go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;
    public bool horizontal = true;
    public bool repositionNow;

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>Orders the active children by name and lays them out cell by cell.</summary>
    public void Reposition()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
            if (transform.GetChild(i).gameObject.activeSelf)
                list.Add(transform.GetChild(i));
        // Children are always sorted by name; NGUI's UIGrid sorts only when its sorted flag is set
        // and otherwise keeps the child order.
        list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        for (int i = 0; i < list.Count; i++)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0, pos = maxPerLine > 0 ? i % maxPerLine : i;
            float z = list[i].localPosition.z;
            list[i].localPosition = horizontal ? new Vector3(cellWidth * pos, -cellHeight * line, z) : new Vector3(cellWidth * line, -cellHeight * pos, z);
        }
    }
}

public class UIPanel : MonoBehaviour
{
    public Vector4 clipRange;
    public float alpha = 1.0f;
}

public class UIDraggablePanel : MonoBehaviour
{
    public void ResetPosition()
    {
        transform.localPosition = Vector3.zero;
    }

    public void RestrictWithinBounds(bool instant)
    {
    }
}

public class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public Style style = Style.Once;
    public float duration = 1.0f;
    public GameObject eventReceiver;
    public string callWhenFinished;
    private float m_fFactor;
    private bool m_bForward = true;

    /// <summary>The player waits for a tween that ends within a second.</summary>
    static UITweener()
    {
        Engine.Tweening = () => {
            foreach (UITweener t in (UITweener[])FindObjectsOfType(typeof(UITweener)))
                if (t.enabled && t.style == Style.Once && (1 - t.m_fFactor) * t.duration <= 1.0f)
                    return true;
            return false;
        };
    }

    public void Play(bool forward)
    {
        m_bForward = forward;
        m_fFactor = 0;
        enabled = true;
        Sample(0);
    }

    public void Reset()
    {
        m_fFactor = 0;
        Sample(m_bForward ? 0 : 1);
    }

    void Start()
    {
        Sample(m_bForward ? 0 : 1);
    }

    void Update()
    {
        m_fFactor += duration > 0 ? Time.deltaTime / duration : 1;
        if (m_fFactor < 1)
        {
            Sample(m_bForward ? m_fFactor : 1 - m_fFactor);
            return;
        }
        if (style == Style.Once)
        {
            Sample(m_bForward ? 1 : 0);
            enabled = false;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            return;
        }
        m_fFactor -= 1;
        if (style == Style.PingPong)
            m_bForward = !m_bForward;
        Sample(m_bForward ? m_fFactor : 1 - m_fFactor);
    }

    protected virtual void Sample(float factor)
    {
    }

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
            comp = go.AddComponent<T>();
        comp.duration = duration;
        comp.style = Style.Once;
        comp.m_bForward = true;
        comp.m_fFactor = 0;
        comp.enabled = true;
        return comp;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Sample(float factor)
    {
        float a = from + (to - from) * factor;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
            panel.alpha = a;
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.alpha = a;
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        UIPanel panel = go.GetComponent<UIPanel>();
        UIWidget widget = go.GetComponent<UIWidget>();
        comp.from = panel != null ? panel.alpha : widget != null ? widget.alpha : 1f;
        comp.to = alpha;
        return comp;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void Sample(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.color = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor, from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
    }
}

public static class NGUITools
{
    public static float soundVolume = 1.0f;

    public static void AddWidgetCollider(GameObject go)
    {
        // The box keeps BoxCollider's default size; NGUI's AddWidgetCollider fits it to the
        // widget's bounds, which matters to IsBlocker's full-screen test.
        if (go.GetComponent<Collider>() == null)
            go.AddComponent<BoxCollider>();
    }
}
