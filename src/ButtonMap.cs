/*
 * One button in the map list. The ID setter mirrors the map ID into its label. UnLock and
 * SetUnLock bind the owning MapUI, clear the locked flag, show the counter-attack badge from the
 * user's map record and reapply the selection styling. OnClick asks the map to load this map once
 * it is unlocked. A tip effect may be added on unlock and is removed on click, on selection, or by
 * Update after about one second.
 */
using UnityEngine;

public class ButtonMap : MonoBehaviour
{
    private string m_strMapID;
    public UISprite m_pobjBackground;
    public UILabel m_pobjID;
    public UIButton m_pobjButton;
    public UISprite m_pobjCounterAttack;
    public Color m_colorSelected;
    public Color m_colorUnSelected;
    public float m_fHeightAdjust;

    /// <summary>
    /// Kept so SetUnLock can reapply the current styling and UnLock can skip the effect on the
    /// selected button.
    /// </summary>
    private bool m_bSelected = false;

    /// <summary>
    /// Countdown for the tip effect: it starts at 0 and goes negative while an effect is flagged.
    /// </summary>
    private float mTime = 0;
    private bool bHaveEffect = false;

    [HideInInspector]
    public MapUI m_pobjMap;
    private Effect m_pobjButtonEffect;

    public string ID
    {
        get
        {
            return m_strMapID;
        }

        set
        {
            m_strMapID = value;
            m_pobjID.text = value;
        }
    }

    public bool HaveEffect
    {
        get { return bHaveEffect; }
        set { bHaveEffect = value; }
    }

    /// <summary>
    /// Starts locked, so clicks are ignored until SetUnLock runs.
    /// </summary>
    private bool m_bLocked = true;

    public void SetUnLock(MapUI pMap)
    {
        m_pobjMap = pMap;
        m_bLocked = false;
        m_pobjBackground.spriteName = "valid_map_bk";
        if (UserData.Instance.Stages.GetMap(ID).hasCounter)
        {
            m_pobjCounterAttack.gameObject.SetActive(true);
        }
        else
        {
            m_pobjCounterAttack.gameObject.SetActive(false);
        }

        // For a selected button, reapplying the stored selection replaces the "valid_map_bk"
        // sprite set above with "select_map_bk".
        OnSelected(m_bSelected);
    }

    void Update()
    {
        if (HaveEffect)
        {
            // mTime drops by deltaTime each frame from 0, so the effect is removed once about one
            // second has passed; the timer then resets to 0 for the next effect.
            if (mTime <= -1)
            {
                DestroyEffect();
                HaveEffect = false;
                mTime = 0;
            }
            else
            {
                mTime -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// The effect is started before SetUnLock, and only on a button that is not selected.
    /// </summary>
    public void UnLock(MapUI pMap, bool beCreateEffect)
    {
        if (beCreateEffect && !m_bSelected)
        {
            CreateEffect();
            HaveEffect = true;
        }
        SetUnLock(pMap);
    }

    void OnClick()
    {
        DestroyEffect();

        if (m_bLocked || m_pobjMap == null)
        {
            return;
        }

        m_pobjMap.LoadMap(m_strMapID);
    }

    public void OnSelected(bool selected)
    {
        // Selecting a button removes its tip effect.
        if (selected)
        {
            DestroyEffect();
            m_pobjButton.defaultColor = m_colorSelected;
           m_pobjBackground.spriteName = "select_map_bk";
        }
        else
        {
            m_pobjButton.defaultColor = m_colorUnSelected;
            m_pobjBackground.spriteName = "valid_map_bk";
        }
        m_bSelected = selected;
        // Refreshes the button colour so the new default colour is shown at once.
        m_pobjButton.UpdateColor(true, true);
    }

    private void CreateEffect()
    {
        // Only an already stored effect is checked, because creation completes later through the
        // callback.
        if (m_pobjButtonEffect != null)
        {
            return;
        }

        Effect.Create("Misc/Square_tip", delegate(Effect effect)
        {
            m_pobjButtonEffect = effect;
            m_pobjButtonEffect.transform.parent = transform;
            m_pobjButtonEffect.transform.localPosition = Vector3.zero;
            m_pobjButtonEffect.transform.localScale = Vector3.one;
        });
    }

    private void DestroyEffect()
    {
        if (m_pobjButtonEffect == null)
        {
            return;
        }

        Destroy(m_pobjButtonEffect.gameObject);
        m_pobjButtonEffect = null;
    }
}
