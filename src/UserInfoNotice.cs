/*
 * Drives the main-screen player header. It fills level, name, currency, experience and avatar from
 * UserData, shows or removes badges for friend requests, new mail and salary awards, and keeps a
 * panel of activity buttons that can be opened and closed. The Response callbacks feed
 * OnUpdateUserInfo, and they and it call the per-activity Create and Destroy methods, some of them
 * deferred through GameClient.NextTick. m_activityStatusList records which activities are
 * available whether or not their buttons exist, and OnCommonActivity rebuilds the buttons from it
 * each time the panel opens. Level-gated buttons are disabled in Start for the "en" language and
 * passed to Common.availableBtn in OnUpdateUserInfo once the level is reached.
 */
using UnityEngine;

public class UserInfoNotice : MonoBehaviour
{
    public UILabel m_pobjLvLabel;

    public UILabel m_pobjNameLabel;

    public UILabel m_pobjGemLabel;

    public UILabel m_pobjCoinLabel;

    public UIButton m_pobjMenuButton;

    public GameObject m_PlayerHeader;

    public GameObject m_objAwardParent;

    public GameObject m_objAwardPrefab;

    public GameObject m_objPlayGround;

    public UITexture m_objHeaderPic;
    
    //头像上的红!
    public GameObject m_LabelNew;

    //菜单上的信封!
    public GameObject m_LabelSigh;
    /// <summary>
    /// Grid that holds the activity buttons; each Create method parents its copy here and calls
    /// Reposition.
    /// </summary>
    public UIGrid m_objActivityList;
    /// <summary>
    /// Panel whose active state follows beShowActivity in OnCommonActivity.
    /// </summary>
    public GameObject m_pObjCommon;

    /// <summary>
    /// Template copied for every activity button; its root needs a UIButtonMessage and a child
    /// UISprite.
    /// </summary>
    public GameObject m_pobjActivityItem;

    //活动
    private enum ActivityType
    {
        /// <summary>
        /// Each value is an index into m_activityStatusList, so the values 0 to 4 must stay within
        /// its length of five.
        /// </summary>
        Boss = 0,
        Thieve = 1,
        Chopshop = 2,
        Mistery = 3,
        Renload = 4,
    }

    /// <summary>
    /// Live copy of m_LabelNew on the social button, or null; OnUpdateUserInfo reads it to decide
    /// whether to queue a create or a remove.
    /// </summary>
    private GameObject m_objLabelNew = null;

    private GameObject m_objLabelSigh = null;

    /// <summary>
    /// Currently built activity buttons; each is null while its activity is unavailable or the
    /// panel is closed.
    /// </summary>
    private GameObject m_objBossNotice = null;

    private GameObject m_objThieveNotice = null;

    private GameObject m_objChopshopNotice = null;

    private GameObject m_objMisteryNotice = null;

    private GameObject m_objRenLoad = null;

    public UIButton m_btnCommon;

    private GameObject m_objAward = null;

    public UIGrid m_Gride;

    public GameObject m_btnStrength;

    public GameObject m_btnAtheletics;

    public GameObject m_btnScroll;

    public UISprite m_usExpIcon;

    public GameObject m_btnSocial;

    public UISprite m_btnCommonBk;

    public GameObject m_objCommonBtn;

    /// <summary>
    /// One flag per ActivityType: 1 while the activity is available, 0 otherwise. The flags outlive
    /// the buttons, which OnCommonActivity destroys and rebuilds from them.
    /// </summary>
    private int[] m_activityStatusList = new int[5];

    /// <summary>
    /// Loop bound used in Start; it equals the array length of five.
    /// </summary>
    int activityCount = 5;

    /// <summary>
    /// Written through ref by Common.setLevelfunctionName in Start (only for "en") and later handed
    /// to Common.availableBtn; for other languages they stay null.
    /// </summary>
    private GameObject m_objStrengthTarget;
    private GameObject m_objArenaTarget;
    private GameObject m_objMuseTarget;
    private string m_strStrengthFunction;
    private string m_strArenaFunction;
    private string m_strMuseFunction;

    private Effect m_objActivityEffect;
    /// <summary>
    /// Set once OnShowCommon has revealed the common activity button, so later activities do not
    /// reveal it again; nothing here resets it.
    /// </summary>
    private bool beActiveActivity = false;
    /// <summary>
    /// Whether the activity panel is open, toggled by OnCommonActivity; while false the Create
    /// methods only set flags and build no button.
    /// </summary>
    private bool beShowActivity = false;
    private int m_activityCount = 0;

    void Start()
    {
        // Marks every activity unavailable before any callback arrives.
        for (int i = 0; i < activityCount; i++)
        {
            m_activityStatusList[i] = 0;
        }

        // Common.setLevelfunctionName gets the OnUnLock handler name and this gameObject and
        // writes the ref fields, which are later given to Common.availableBtn.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            Common.disabledBtn(m_btnStrength);
            Common.disabledBtn(m_btnAtheletics);
            Common.disabledBtn(m_btnScroll);

            Common.setLevelfunctionName(m_btnStrength, "OnUnLock7", gameObject, ref m_objStrengthTarget,
                ref m_strStrengthFunction);
            Common.setLevelfunctionName(m_btnAtheletics, "OnUnLock11", gameObject, ref m_objArenaTarget,
                ref m_strArenaFunction);
            Common.setLevelfunctionName(m_btnScroll, "OnUnLock21", gameObject, ref m_objMuseTarget,
                ref m_strMuseFunction);
        }
    }

    void OnGetUserInfo(Response ret)
    {
        // A failed response leaves the labels at their previous values; only success refreshes
        // them from UserData.Instance.Info.
        if (!ret.Success)
        {
            DebugLog.Log("Get User Info failure");

            return;
        }

        OnUpdateUserInfo();
    }

    void OnGetPlayGround(Response2 res)
    {
        if (!res.Success)
        {
            return;
        }

        // A stat of "0" always hides the entry; any other value shows it only from level 10 up and
        // otherwise leaves its state unchanged, so stat "1" at level 9 keeps whatever state it
        // had.
        if (res.Data["stat"].ToString() == "0")
        {
            m_objPlayGround.SetActive(false);
        }
        else
        {
            if (UserData.Instance.Info.Level >= 10)
            {
                m_objPlayGround.SetActive(true);
            }

        }

        // Runs after either branch so the grid closes or opens the gap left by the entry.
        m_Gride.Reposition();
    }

    /// <summary>
    /// The beShow argument is not read. The effect is created asynchronously; its callback parents
    /// it under m_btnCommon at unit scale and local offset (0, -2, 0) and keeps it in
    /// m_objActivityEffect.
    /// </summary>
    void OnShowCommon(bool beShow)
    {

        m_objCommonBtn.gameObject.SetActive(true);
        beActiveActivity = true;

        Effect.Create("fx_activity_1", delegate(Effect effect)
        {
            m_objActivityEffect = effect;
            m_objActivityEffect.transform.parent = m_btnCommon.gameObject.transform;
            m_objActivityEffect.transform.localScale = Vector3.one;
            m_objActivityEffect.transform.localPosition = new Vector3(0, -2, 0);
            
        });
    }

    void OnCommonShowOver()
    {
    }

    /// <summary>
    /// The ret argument is not read; the state comes from UserData.Instance.Thieves, and only its
    /// first entry decides.
    /// </summary>
    void OnGetThieves(Response ret)
    {
        ThievesInfo info = UserData.Instance.Thieves;

        if (info != null && info.Count > 0)
        {
            // An alive first thief with positive FleeTime queues the button. An alive thief with
            // FleeTime of exactly 0 matches neither branch, so the current state is kept.
            if (info.Get(0) != null && !info.Get(0).isDead && info.Get(0).FleeTime > 0 && m_objThieveNotice == null)
            {
                GameClient.Instance.NextTick(CreateThievesNotice);
            }

            if (info.Get(0) != null)
            {
                if (info.Get(0).isDead || info.Get(0).FleeTime < 0)
                {
                    GameClient.Instance.NextTick(DestroyThievesNotice);
                }
            }
        }
        else
        {
            // With no thieves, removal is queued only when the flag still marks the activity
            // available.
            if (m_activityStatusList[(int)ActivityType.Thieve] == 1)
            {
                GameClient.Instance.NextTick(DestroyThievesNotice);
            }
        }
    }

    /// <summary>
    /// Same flow as the other four Create methods: return if the button exists, mark the activity
    /// available, reveal the common button on first use, then build the button only while the panel
    /// is open.
    /// </summary>
    void CreateThievesNotice()
    {
        if (m_objThieveNotice != null)
        {
            return;
        }

        // The Destroy methods clear this flag, so a stopped event is not rebuilt when the panel is
        // toggled.
        m_activityStatusList[(int)ActivityType.Thieve] = 1;
        // The first activity to become available reveals the common button even while the panel is
        // closed.
        if (!beActiveActivity)
        {
            OnShowCommon(true);
        }

        // With the panel closed only the flag is kept; OnCommonActivity builds the button from it
        // when the panel opens.
        if (!beShowActivity)
        {
            return;
        }


        // The zero local position is only a start; the grid's Reposition at the end places the
        // button among the others.
        m_objThieveNotice = (GameObject)GameObject.Instantiate(m_pobjActivityItem);

        m_objThieveNotice.name = "thief_button";
        m_objThieveNotice.transform.parent = m_objActivityList.transform;
        m_objThieveNotice.transform.localPosition = new Vector3(0, 0, 0);
        m_objThieveNotice.transform.localScale = Vector3.one;


        UISprite fs = m_objThieveNotice.transform.GetComponentInChildren<UISprite>();
        fs.spriteName = "thieve";
        // UIButtonMessage sends the named function to this gameObject on click, so the string must
        // match the receiving method's name.
        m_objThieveNotice.transform.GetComponent<UIButtonMessage>().target = gameObject;
        m_objThieveNotice.transform.GetComponent<UIButtonMessage>().functionName = "OnClickThieveWar";

        m_objActivityList.Reposition();
    }

    /// <summary>
    /// Works when no button exists; the grid is repositioned only when one was removed.
    /// </summary>
    void DestroyThievesNotice()
    {
        m_activityStatusList[(int)ActivityType.Thieve] = 0;
        if (m_objThieveNotice != null)
        {
            Destroy(m_objThieveNotice);
            m_objThieveNotice = null;
            m_objActivityList.Reposition();
        }
    }

    /// <summary>
    /// In this file it is queued from OnUpdateUserInfo when info.Boss is set and the "boss" entry
    /// of the language table is not "0".
    /// </summary>
    void CreateBossLabel()
    {
        if (m_objBossNotice != null)
        {
            return;
        }

        m_activityStatusList[(int)ActivityType.Boss] = 1;
        if (!beActiveActivity)
        {
            OnShowCommon(true);
        }

        if (!beShowActivity)
        {
            return;
        }


        m_objBossNotice = (GameObject)GameObject.Instantiate(m_pobjActivityItem);

        m_objBossNotice.name = "boss_button";
        m_objBossNotice.transform.parent = m_objActivityList.transform;
        m_objBossNotice.transform.localPosition = new Vector3(0, 0, 0);
        m_objBossNotice.transform.localScale = Vector3.one;


        UISprite fs = m_objBossNotice.transform.GetComponentInChildren<UISprite>();
        fs.spriteName = "boss";
        m_objBossNotice.GetComponent<UIButtonMessage>().target = gameObject;
        m_objBossNotice.GetComponent<UIButtonMessage>().functionName = "OnClickBossWar";

        m_objActivityList.Reposition();
    }

    void DestroyBossLabel()
    {
        m_activityStatusList[(int)ActivityType.Boss] = 0;
        if (m_objBossNotice != null)
        {
            Destroy(m_objBossNotice);
            m_objBossNotice = null;
            m_objActivityList.Reposition();
        }
    }

    /// <summary>
    /// Unlike boss and thief, OnUpdateUserInfo calls this directly rather than through NextTick, so
    /// the button appears in the same call.
    /// </summary>
    void CreateChopshopNotice()
    {
        if (m_objChopshopNotice != null)
        {
            return;
        }

        m_activityStatusList[(int)ActivityType.Chopshop] = 1;
        if (!beActiveActivity)
        {
            OnShowCommon(true);
        }

        if (!beShowActivity)
        {
            return;
        }


        m_objChopshopNotice = (GameObject)GameObject.Instantiate(m_pobjActivityItem);

        m_objChopshopNotice.name = "chopshop_button";
        m_objChopshopNotice.transform.parent = m_objActivityList.transform;
        m_objChopshopNotice.transform.localPosition = new Vector3(0, 0, 0);
        m_objChopshopNotice.transform.localScale = Vector3.one;


        UISprite fs = m_objChopshopNotice.transform.GetComponentInChildren<UISprite>();
        fs.spriteName = "miao_shop";
        m_objChopshopNotice.GetComponent<UIButtonMessage>().target = gameObject;
        m_objChopshopNotice.GetComponent<UIButtonMessage>().functionName = "OnClickChopShopBtn";

        m_objActivityList.Reposition();
    }

    void DestroyChopshopNotice()
    {
        m_activityStatusList[(int)ActivityType.Chopshop] = 0;
        if (m_objChopshopNotice != null)
        {
            Destroy(m_objChopshopNotice);
            m_objChopshopNotice = null;
            m_objActivityList.Reposition();
        }
    }

    /// <summary>
    /// OnUpdateUserInfo reaches this only under the "chs" language when openMysticalMaze is "1".
    /// </summary>
    void CreateMisteryNotice()
    {
        if (m_objMisteryNotice != null)
        {
            return;
        }

        m_activityStatusList[(int)ActivityType.Mistery] = 1;
        if (!beActiveActivity)
        {
            OnShowCommon(true);
        }

        if (!beShowActivity)
        {
            return;
        }



        m_objMisteryNotice = (GameObject)GameObject.Instantiate(m_pobjActivityItem);

        m_objMisteryNotice.name = "mistery_button";
        m_objMisteryNotice.transform.parent = m_objActivityList.transform;
        m_objMisteryNotice.transform.localPosition = new Vector3(0, 0, 0);
        m_objMisteryNotice.transform.localScale = Vector3.one;


        UISprite fs = m_objMisteryNotice.transform.GetComponentInChildren<UISprite>();
        fs.spriteName = "mistery";
        m_objMisteryNotice.GetComponent<UIButtonMessage>().target = gameObject;
        m_objMisteryNotice.GetComponent<UIButtonMessage>().functionName = "OnClickMysticMaze";

        m_objActivityList.Reposition();
    }

    void DestroyMisteryNotice()
    {
        m_activityStatusList[(int)ActivityType.Mistery] = 0;
        if (m_objMisteryNotice != null)
        {
            Destroy(m_objMisteryNotice);
            m_objMisteryNotice = null;
            m_objActivityList.Reposition();
        }
    }

    /// <summary>
    /// Same flow for the Renload slot; OnUpdateUserInfo calls it while JourneyActStatus isOpen is
    /// true under "chs".
    /// </summary>
    void CreateRenLoadNotice()
    {
        if (m_objRenLoad != null)
        {
            return;
        }

        m_activityStatusList[(int)ActivityType.Renload] = 1;
        if (!beActiveActivity)
        {
            OnShowCommon(true);
        }

        if (!beShowActivity)
        {
            return;
        }


        m_objRenLoad = (GameObject)GameObject.Instantiate(m_pobjActivityItem);

        m_objRenLoad.name = "load_button";
        m_objRenLoad.transform.parent = m_objActivityList.transform;
        m_objRenLoad.transform.localPosition = new Vector3(0, 0, 0);
        m_objRenLoad.transform.localScale = Vector3.one;


        UISprite fs = m_objRenLoad.transform.GetComponentInChildren<UISprite>();
        fs.spriteName = "ren_load";
        m_objRenLoad.GetComponent<UIButtonMessage>().target = gameObject;
        m_objRenLoad.GetComponent<UIButtonMessage>().functionName = "OnClickJourney";

        m_objActivityList.Reposition();
    }

    void DestroyRenLoadNotice()
    {
        m_activityStatusList[(int)ActivityType.Renload] = 0;
        if (m_objRenLoad != null)
        {
            Destroy(m_objRenLoad);
            m_objRenLoad = null;
            m_objActivityList.Reposition();
        }
    }

    /// <summary>
    /// Re-lays out the main button grid; OnRefresh also goes through here.
    /// </summary>
    void RefreshGrid()
    {
        m_Gride.Reposition();
    }

    void RefreshActivityGrid()
    {
        m_objActivityList.Reposition();
    }

    /// <summary>
    /// Adds one envelope badge, copied from m_LabelSigh, to the menu button at local (-63, 13, -3);
    /// the null guard stops duplicates when several NextTick calls were queued before the first one
    /// ran.
    /// </summary>
    void CreateNewMailLabel()
    {
        if (m_objLabelSigh != null)
        {
            return;
        }

        m_objLabelSigh = (GameObject)GameObject.Instantiate(m_LabelSigh);
        m_objLabelSigh.transform.parent = m_pobjMenuButton.transform;
        m_objLabelSigh.transform.localPosition = new Vector3(- 63, 13, -3);
        m_objLabelSigh.transform.localScale = Vector3.one;
    }

    void OnRefresh()
    {
        RefreshGrid();
    }

    /// <summary>
    /// The field is not reset here; once the destroy completes, Unity's overloaded equality makes
    /// it compare equal to null, which is what the checks in CreateNewMailLabel and
    /// OnUpdateUserInfo then see.
    /// </summary>
    void DestroyNewMailLabel()
    {
        if (m_objLabelSigh != null)
        {
            Destroy(m_objLabelSigh);
        }
    }

    /// <summary>
    /// Same as the mail badge, but copied from m_LabelNew onto the social button at local (-86, 0,
    /// 0).
    /// </summary>
    void CreateNewFriendLabel()
    {
        if (m_objLabelNew != null)
        {
            return;
        }

        m_objLabelNew = (GameObject)GameObject.Instantiate(m_LabelNew);
        m_objLabelNew.transform.parent = m_btnSocial.transform;
        m_objLabelNew.transform.localPosition = new Vector3(  - 86, 0, 0);
        m_objLabelNew.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Like DestroyNewMailLabel, leaves the field to Unity's destroyed-object null comparison.
    /// </summary>
    void DestroyNewFriendLabel()
    {
        if (m_objLabelNew != null)
        {
            Destroy(m_objLabelNew);
        }
    }

    /// <summary>
    /// Puts one award marker under m_objAwardParent at z -1, then MakePixelPerfect sizes its root
    /// UISprite to the sprite's pixel size.
    /// </summary>
    void CreateAward()
    {
        if (m_objAward != null)
        {
            return;
        }

        m_objAward = Instantiate(m_objAwardPrefab) as GameObject;
        m_objAward.transform.parent = m_objAwardParent.transform;
        m_objAward.transform.localPosition = new Vector3(0, 0, -1);
        m_objAward.GetComponent<UISprite>().MakePixelPerfect();
    }

    void DestroyAward()
    {
        if (m_objAward != null)
        {
            Destroy(m_objAward);
        }
    }

    /// <summary>
    /// Toggles the activity panel. Every existing button is destroyed first; on opening, one button
    /// is rebuilt for each flag set to 1, and on closing none are built while the flags stay as
    /// they were.
    /// </summary>
    void OnCommonActivity()
    {
        beShowActivity = !beShowActivity;

        m_pObjCommon.gameObject.SetActive(beShowActivity);

        // The fields are not nulled after Destroy; rebuilt buttons overwrite them, and the rest
        // compare equal to null once Unity finishes the destroy.
        if (m_objBossNotice != null)
        {
            Destroy(m_objBossNotice);
        }

        if (m_objChopshopNotice != null)
        {
            Destroy(m_objChopshopNotice);
        }

        if (m_objMisteryNotice != null)
        {
            Destroy(m_objMisteryNotice);
        }

        if (m_objRenLoad != null)
        {
            Destroy(m_objRenLoad);
        }

        if (m_objThieveNotice != null)
        {
            Destroy(m_objThieveNotice);
        }

        // These blocks repeat the build steps of the Create methods without touching the flags or
        // the common button. With Boss and Thieve flagged and the panel closed, one call builds
        // boss_button then thief_button, and the next destroys both and keeps both flags.
        if (beShowActivity)
        {
            if (m_activityStatusList[(int)ActivityType.Boss] == 1)
            {
                m_objBossNotice = (GameObject)GameObject.Instantiate(m_pobjActivityItem);

                m_objBossNotice.name = "boss_button";
                m_objBossNotice.transform.parent = m_objActivityList.transform;
                m_objBossNotice.transform.localPosition = new Vector3(0, 0, 0);
                m_objBossNotice.transform.localScale = Vector3.one;


                UISprite fs = m_objBossNotice.transform.GetComponentInChildren<UISprite>();
                fs.spriteName = "boss";
                m_objBossNotice.GetComponent<UIButtonMessage>().target = gameObject;
                m_objBossNotice.GetComponent<UIButtonMessage>().functionName = "OnClickBossWar";

                m_objActivityList.Reposition();
            }

            if (m_activityStatusList[(int)ActivityType.Chopshop] == 1)
            {
                m_objChopshopNotice = (GameObject)GameObject.Instantiate(m_pobjActivityItem);

                m_objChopshopNotice.name = "chopshop_button";
                m_objChopshopNotice.transform.parent = m_objActivityList.transform;
                m_objChopshopNotice.transform.localPosition = new Vector3(0, 0, 0);
                m_objChopshopNotice.transform.localScale = Vector3.one;


                UISprite fs = m_objChopshopNotice.transform.GetComponentInChildren<UISprite>();
                fs.spriteName = "miao_shop";
                m_objChopshopNotice.GetComponent<UIButtonMessage>().target = gameObject;
                m_objChopshopNotice.GetComponent<UIButtonMessage>().functionName = "OnClickChopShopBtn";

                m_objActivityList.Reposition();
            }

            if (m_activityStatusList[(int)ActivityType.Mistery] == 1)
            {
                m_objMisteryNotice = (GameObject)GameObject.Instantiate(m_pobjActivityItem);

                m_objMisteryNotice.name = "mistery_button";
                m_objMisteryNotice.transform.parent = m_objActivityList.transform;
                m_objMisteryNotice.transform.localPosition = new Vector3(0, 0, 0);
                m_objMisteryNotice.transform.localScale = Vector3.one;


                UISprite fs = m_objMisteryNotice.transform.GetComponentInChildren<UISprite>();
                fs.spriteName = "mistery";
                m_objMisteryNotice.GetComponent<UIButtonMessage>().target = gameObject;
                m_objMisteryNotice.GetComponent<UIButtonMessage>().functionName = "OnClickMysticMaze";

                m_objActivityList.Reposition();
            }

            if (m_activityStatusList[(int)ActivityType.Renload] == 1)
            {
                m_objRenLoad = (GameObject)GameObject.Instantiate(m_pobjActivityItem);

                m_objRenLoad.name = "load_button";
                m_objRenLoad.transform.parent = m_objActivityList.transform;
                m_objRenLoad.transform.localPosition = new Vector3(0, 0, 0);
                m_objRenLoad.transform.localScale = Vector3.one;


                UISprite fs = m_objRenLoad.transform.GetComponentInChildren<UISprite>();
                fs.spriteName = "ren_load";
                m_objRenLoad.GetComponent<UIButtonMessage>().target = gameObject;
                m_objRenLoad.GetComponent<UIButtonMessage>().functionName = "OnClickJourney";

                m_objActivityList.Reposition();
            }

            if (m_activityStatusList[(int)ActivityType.Thieve] == 1)
            {
                m_objThieveNotice = (GameObject)GameObject.Instantiate(m_pobjActivityItem);

                m_objThieveNotice.name = "thief_button";
                m_objThieveNotice.transform.parent = m_objActivityList.transform;
                m_objThieveNotice.transform.localPosition = new Vector3(0, 0, 0);
                m_objThieveNotice.transform.localScale = Vector3.one;


                UISprite fs = m_objThieveNotice.transform.GetComponentInChildren<UISprite>();
                fs.spriteName = "thieve";
                m_objThieveNotice.transform.GetComponent<UIButtonMessage>().target = gameObject;
                m_objThieveNotice.transform.GetComponent<UIButtonMessage>().functionName = "OnClickThieveWar";

                m_objActivityList.Reposition();
            }
        }

        

    }

    /// <summary>
    /// Refreshes the header from UserData.Instance.Info, and a null Info leaves the display
    /// untouched. Each section compares the data with what is already shown and only creates or
    /// removes what differs.
    /// </summary>
    void OnUpdateUserInfo()
    {
        UserInfo info = UserData.Instance.Info;

        if (info == null)
        {
            return;
        }

        m_pobjLvLabel.text = "Lv:" + info.Level;

        m_pobjGemLabel.text = info.Cash.ToString();

        m_pobjCoinLabel.text = info.Coins.ToString();

        m_pobjNameLabel.text = info.NickName;

        m_usExpIcon.GetComponent<ControlExp>().SetFill();

        // The avatar loads asynchronously and is assigned in the callback; if the asset is not a
        // Texture, the as cast gives null.
        ResourceSystem.Load(Common.GetCardHeadPath(UserData.Instance.Info.Avatar, UserData.Instance.Info.Sex.ToString()), delegate(Object asset)
		{
		    m_objHeaderPic.mainTexture = asset as Texture;
		});


        // Badges follow their counts: a positive count queues creation when no badge exists, and
        // zero queues removal when one does, both on the next tick.
        if (info.FriendApplyNum > 0)
        {
            if (m_objLabelNew == null)
            {
                GameClient.Instance.NextTick(CreateNewFriendLabel);
            }
        }
        else
        {
            if (m_objLabelNew != null)
            {
                GameClient.Instance.NextTick(DestroyNewFriendLabel);
            }
        }

        if (info.NewEmail > 0)
        {
            if (m_objLabelSigh == null)
            {
                GameClient.Instance.NextTick(CreateNewMailLabel);
            }
        }
        else
        {
            if (m_objLabelSigh != null)
            {
                GameClient.Instance.NextTick(DestroyNewMailLabel);
            }
        }

        // The boss button needs both info.Boss and a "boss" entry that is not the string "0". The
        // entry is compared as text, so "00" counts as enabled, and a missing key only logs an
        // error.
        if (info.Boss)
        {
            if (FunctionCtlSystem.m_objLanguageTable != null)
            {
                if (FunctionCtlSystem.m_objLanguageTable.Contains("boss"))
                {
                    int num = FunctionCtlSystem.m_objLanguageTable["boss"].ToString() == "0" ? 0 : 1;
                    if (num != 0 && m_objBossNotice == null)
                    {
                        GameClient.Instance.NextTick(CreateBossLabel);
                    }
                }
                else
                {
                    Debug.LogError("Can't find key: boss in FunctionCtlSystem");
                }
            }
        }
        else
        {
            // When info.Boss is false, removal is queued only if the flag is set, whatever the
            // language table holds.
            if (m_activityStatusList[(int)ActivityType.Boss] == 1)
            {
                GameClient.Instance.NextTick(DestroyBossLabel);
            }
        }

        // A positive SalaryCount queues the award marker and a count of exactly 0 removes it;
        // negative counts change nothing.
        if (info.SalaryCount > 0 && m_objAward == null)
        {
            if (m_objAward == null)
            {
                GameClient.Instance.NextTick(CreateAward);
            }
        }
        else if (info.SalaryCount == 0 && m_objAward != null && m_objAward != null)
        {
            GameClient.Instance.NextTick(DestroyAward);
            
        }

        // Here the "chopshop" entry goes through int.Parse, so "00" counts as disabled and
        // non-numeric text throws FormatException. The button follows DevoteActStatus maze only
        // when that key exists; otherwise the current state is kept.
        if (FunctionCtlSystem.m_objLanguageTable != null)
        {
            if (FunctionCtlSystem.m_objLanguageTable.Contains("chopshop"))
            {
                int num = int.Parse(FunctionCtlSystem.m_objLanguageTable["chopshop"].ToString()) == 0 ? 0 : 1;
                if (num != 0 && info.m_pobjData.Contains("DevoteActStatus") && info.m_pobjData["DevoteActStatus"].Contains("maze"))
                {
                    if ((bool)info.DevoteActStatus["maze"])
                    {
                        CreateChopshopNotice();
                    }
                    else
                    {
                        DestroyChopshopNotice();
                    }
                }
            }
            else
            {
                Debug.LogError("Can't find key: chopshop in FunctionCtlSystem");
            }
        }

        if (FunctionCtlSystem.m_objLanguageTable != null)
        {
            // A table without the "arcane tower" key leaves the mystic maze entry as it is.
            if(FunctionCtlSystem.m_objLanguageTable.Contains("arcane tower") && ((int.Parse(FunctionCtlSystem.m_objLanguageTable["arcane tower"].ToString()) == 0) ? 0 : 1) != 0)
            {
                if(info.m_pobjData.Contains("openMysticalMaze"))
                {
                    // The maze button changes only under "chs" and only when openMysticalMaze is
                    // present; "1" creates it and any other text removes it.
                    if(Singleton<LanguageSystem>.Instance.CurrentLanguage == "chs")
                    {
                        //  可以开放！
                        if(info.m_pobjData["openMysticalMaze"].ToString() == "1")
                        {
                            CreateMisteryNotice();
                        }
                        else 
                        {
                            DestroyMisteryNotice();
                        }
                    }
                }
            }
        }

        // Unlock levels: strength at 4 for "en" and 7 otherwise, arena at 11, scroll at 21, the
        // same numbers OnUnLock7, OnUnLock11 and OnUnLock21 show. Level 5 in "en" passes strength
        // only, and a lower level never disables a button here.
        if ((GameClient.Instance.m_strLanguage == "en" && info.Level >= 4) || GameClient.Instance.m_strLanguage != "en" && info.Level >= 7)
        {
            Common.availableBtn(m_btnStrength, m_objStrengthTarget, m_strStrengthFunction);
        }
        
        if(info.Level >= 11)
        {
            Common.availableBtn(m_btnAtheletics, m_objArenaTarget, m_strArenaFunction);
        }

        if(info.Level >= 21)
        {
            Common.availableBtn(m_btnScroll, m_objMuseTarget, m_strMuseFunction);
        }

        // The isOpen value is cast straight to bool, and only under "chs" does it create or remove
        // the journey button.
        if (info.m_pobjData.Contains("JourneyActStatus"))
        {
            if (Singleton<LanguageSystem>.Instance.CurrentLanguage == "chs")
            {
                if ((bool)info.m_pobjData["JourneyActStatus"]["isOpen"])
                {
                    CreateRenLoadNotice();
                }
                else
                {
                    DestroyRenLoadNotice();
                }
            }
        }
    }


    /// <summary>
    /// Opens the shared Alpha_MsgBox with the unlockButtonLevel text and fills its one format
    /// argument with the required level, "4" for "en" and "7" otherwise, matching the strength gate
    /// in OnUpdateUserInfo.
    /// </summary>
    void OnUnLock7()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();

            string[] arg = new string[1];
            if (GameClient.Instance.m_strLanguage == "en")
            {
                arg[0] = "4";
            }
            else
            {
                arg[0] = "7";
            }

            component.Init("unlockButtonLevel", "dialog_sclose");
            component.setFormatInfo(arg);

        });
    }

    /// <summary>
    /// Same message for the arena button with level 11.
    /// </summary>
    void OnUnLock11()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();

            string[] arg = new string[1];
            arg[0] = "11";
            component.Init("unlockButtonLevel", "dialog_sclose");
            component.setFormatInfo(arg);

        });
    }
    /// <summary>
    /// Same message for the scroll button with level 21.
    /// </summary>
    void OnUnLock21()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();

            string[] arg = new string[1];
            arg[0] = "21"; 
            component.Init("unlockButtonLevel", "dialog_sclose");
            component.setFormatInfo(arg);

        });
    }
}
