/*
 * Drives one stage button in a map's chapter row. Init binds the owning MapUI once. SetUnlock
 * fills the visuals, either as a locked placeholder or with the stage's picture, stars, counter
 * badge, type icon, name and number. OnClick asks the map to load the stored stage, but only when
 * unlocked. CreateEffect plays an unlock effect under the button and, when the effect signals
 * completion, removes it and then runs the caller's callback.
 */
using UnityEngine;

public class ButtonChapter : MonoBehaviour
{
    public UISprite m_pobjChapterBK;
    public UILabel m_pobjName;
    public UILabel m_pobjNum;
    public UITexture m_pobjLevelPic;
    public UISprite m_pobjIconType;
    public UISprite m_pobjCounter;
    public GameObject m_pobjStar;
    public UITexture m_pobjChapterUTBk;
    public UISprite[] m_pobjArrayStar = new UISprite[3];

    private MapUI m_pobjMap;

    private bool m_bInited = false;
    private bool m_bLock = false;
    private string m_strStageID;

    private Effect m_pobjChapterEffect;

    private int defaultStarCount = 3;

    public delegate void Callback();

    /// <summary>
    /// Only the first call takes effect, so a later call with a different MapUI keeps the first
    /// map.
    /// </summary>
    public void Init(MapUI pMap)
    {
        if (m_bInited)
        {
            return;
        }

        m_bInited = true;

        m_pobjMap = pMap;
    }

    /// <summary>
    /// Shorthand for showing the stage as unlocked.
    /// </summary>
    public void SetUnlock(MapDataBase.StageData data, int starCount)
    {
        SetUnlock(data, starCount, false);
    }

    public void SetUnlock(MapDataBase.StageData data, int starCount, bool beLock)
    {
        // Stored so OnClick can refuse to load a locked stage.
        m_bLock = beLock;

        // The counter badge is hidden on every call and shown again further down only for an
        // unlocked stage whose user record has a counter.
        m_pobjCounter.gameObject.SetActive(false);
        if (beLock)
        {
            // ResourceSystem.Load delivers the texture through the callback, so the background
            // changes whenever loading completes, possibly after this method returns.
            ResourceSystem.Load(
                "Imgs/Maps/invalid_level_bk",
                delegate(Object texture) 
                {
                    m_pobjChapterUTBk.mainTexture = texture as Texture;
                });

            m_pobjName.gameObject.SetActive(false);
            m_pobjNum.gameObject.SetActive(false);
            m_pobjIconType.gameObject.SetActive(false);

            // The locked path returns before m_strStageID is set and leaves the picture and stars
            // as they were; OnClick is then blocked by m_bLock.
            return;
        }
        else
        {
            ResourceSystem.Load(
                "Imgs/Maps/valid_level_bk",
                delegate(Object texture)
                {
                    m_pobjChapterUTBk.mainTexture = texture as Texture;
                });
        }

        // The language table entry for the stage ID supplies the suffix of the head image path.
        string tmp =
            StringIDTable.m_objLanguageTable[data.ID].ToString();

        m_pobjLevelPic.gameObject.SetActive(true);
        ResourceSystem.Load(
                "Imgs/Cards/Heads/img_photoCard_" + tmp,
                delegate(Object texture)
                {
                    m_pobjLevelPic.mainTexture = texture as Texture;
                }); 

        // Maze stages get no star row. For other stages the first starCount sprites switch to
        // "star"; for example, starCount 2 changes indices 0 and 1 and leaves index 2 as it was.
        if (!data.isMaze)
        {
            m_pobjStar.gameObject.SetActive(true);
            for (int i = 0; i < starCount; ++i)
            {
                m_pobjArrayStar[i].spriteName = "star";
            }
        }
        m_strStageID = data.ID;
         gameObject.SetActive(true);
         UserStage stage = UserData.Instance.Stages.GetStage(data.ID);
         if (stage != null && stage.hasCounter)
         {
             m_pobjCounter.gameObject.SetActive(true);
         }
         // An empty type means no icon, so any stage type not listed in the switch hides the icon.
         string type = string.Empty;
         switch ((MapDataBase.EStageType)data.Type)
         {
             case MapDataBase.EStageType.BattleCrown:
                 type = "icon_crown_disable";
                 break;
             case MapDataBase.EStageType.MazeBattle:
                 type = "icon_crown";
                 break;
             case MapDataBase.EStageType.MazeTreasure:
                 type = "icon_treasure";
                 break;
         }
         if (string.IsNullOrEmpty(type))
         {
             m_pobjIconType.gameObject.SetActive(false);
         }
         else
         {
             m_pobjIconType.gameObject.SetActive(true);
             m_pobjIconType.spriteName = type;
         }
        m_pobjName.gameObject.SetActive(true);
        m_pobjName.text = data.Name;
        m_pobjNum.gameObject.SetActive(true);
        // Map ID plus the 1-based rank; MapID "3" with Rank 0 shows "3-1".
        m_pobjNum.text = data.MapID + "-" + (data.Rank + 1);
    }

    private void OnClick()
    {
        // Any playing unlock effect is removed first, even when the click is then ignored.
        DestroyEffect();

        if (m_bLock || m_pobjMap == null)
        {
            return;
        }

        m_pobjMap.LoadStage(m_strStageID);
    }

    #region Effect

    /// <summary>
    /// Returns early while a stored effect exists. Creation is asynchronous; the effect is parented
    /// at zero offset and unit scale. On completion the effect is destroyed before cb runs, so cb
    /// (such as a deferred SetUnlock) acts on a button without it.
    /// </summary>
    public void CreateEffect(Callback cb)
    {
        if (m_pobjChapterEffect != null)
        {
            return;
        }

        Effect.Create("Misc/Unlock", delegate(Effect effect)
        {
            m_pobjChapterEffect = effect;
            m_pobjChapterEffect.transform.parent = transform;
            m_pobjChapterEffect.transform.localPosition = Vector3.zero;
            m_pobjChapterEffect.transform.localScale = Vector3.one;

            m_pobjChapterEffect.SetCallback(
                delegate()
                {
                    DestroyEffect();

                    if (cb != null)
                    {
                        cb();
                    }
                }
                );
        });
    }

    /// <summary>
    /// The null check makes repeated calls harmless, and clearing the field lets CreateEffect run
    /// again.
    /// </summary>
    private void DestroyEffect()
    {
        if (m_pobjChapterEffect == null)
        {
            return;
        }

        Destroy(m_pobjChapterEffect.gameObject);
        m_pobjChapterEffect = null;
    }

    #endregion
}
