/*
 * Persistent singleton that starts the client's subsystems, holds the login, channel and service
 * settings, and routes shared HTTP results. Start wires HttpClient to ErrorHandler, ErrorHandler2
 * and MessageFilter, then sets up the login back ends, sharing and, for UC master builds, the UC
 * SDK. MessageFilter compares each server patch version with the saved local one and sends the
 * player to the "update" scene once m_bUpdating is false. UpdatePatchVersion saves the new
 * version, and Logout sets m_bUpdating again. Settings can be overridden from JSON by
 * readFileCallback, and other code uses NextTick, LoadScene and GC for deferred calls, scene
 * changes and throttled asset unloading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using HTMLEngine;
using HTMLEngine.Unity3D;
using cn.sharesdk.unity3d;
using LitJson;

/// <summary>
/// Only one instance is kept: Awake destroys any copy that is not the one returned by Instance, and
/// that one survives scene loads.
/// </summary>
public class GameClient : MonoBehaviour
{
    #region --------属性--------
    /// <summary>
    /// 登录入口
    /// </summary>
    public enum LoginEntry
    {
        Passport,   // 通行证登录入口
        Master,     // Master登录
        Spp,        // 谜之密支付
    }
    /// <summary>
    /// Selects the login back end: isPassport, isMaster and isSpp read it, and Start and Logout
    /// branch on it.
    /// </summary>
    public LoginEntry m_eLoginEngry = LoginEntry.Spp;

    /// <summary>
    /// 大平台类型
    /// </summary>
    public enum MasterPlatform
    {
        /// <summary>
        /// Values are bit flags so several platforms can share one field; for example QQ_MSDK | UC
        /// is 1 | 8 = 9, and hasPlatform(UC) tests 9 &amp; 8 = 8, which is nonzero, so it returns
        /// true.
        /// </summary>
        QQ_MSDK = 1 << 0,   // QQ
        WeiXin = 1 << 1,   // 微信
        YKH = 1 << 2,   // 游卡会
        UC = 1 << 3,   // UCGame
        KY = 1 << 4,   // 腾讯应用宝
    }
    /// <summary>
    /// Only consulted while the entry is Master, because hasPlatform(MasterPlatform) also requires
    /// isMaster; with the default Spp entry the UC setup in Start is skipped.
    /// </summary>
    public MasterPlatform m_eMasterPlatforms = MasterPlatform.UC;

    /// <summary>
    /// 平台类型,电信渠道不能附带的渠道会没有ID传下来,影响登陆
    /// </summary>
    public enum PassportPlatform
    {
        /// <summary>
        /// None is zero, so when it is the only value hasPlatform returns false for every passport
        /// platform.
        /// </summary>
        None = 0,
        Facebook = 1 << 0,
        VK = 1 << 1,
    }
    /// <summary>
    /// 平台类型，用来区分不同登录方式
    /// </summary>
    [SerializeField]
    public enum PlatType
    {
        Plat_MELVOFEN,
        Plat_Braririx,
    }

    /// <summary>
    /// 升级类型
    /// </summary>
    public enum UpgradeType
    {
        /// <summary>
        /// Read through the FullClient and DynamicUpgrading properties; StaticUpgrading is the
        /// default and has no property of its own.
        /// </summary>
        FullClient,
        StaticUpgrading,
        DynamicUpgrading,
    }

    public PassportPlatform m_ePassportPlatforms = PassportPlatform.None;

    /// <summary>
    /// Overwritten by readFileCallback from the "OpenMTA" key, where any nonzero number turns it
    /// on.
    /// </summary>
    public bool m_bOpenMTA = false;

    /// <summary>
    /// When true, UDID returns m_strTestUDID instead of the device identifier, and PassPort.Init in
    /// Start receives that value.
    /// </summary>
    public bool m_bUseFakeUDID = false;

    public bool m_bQuitIfUpdateFailed = true;           //更新失败是否退出

    /// <summary>
    /// Takes effect only in the editor, through IsLocalTest, and the test login callbacks in Start
    /// set it back to false after the first login.
    /// </summary>
    public bool m_bLocalTest = false;                   //本地服务器

    public bool m_bEditorForcePlesureGround = false;    //是否强制进入乐园

    public bool m_bEditorUsePatch = true;               //是否用下载下来的Patch包
    public bool m_bGuideStepSimulate = false;           //是否开启引导模拟

    public bool m_bFakeVIP = false;

    /// <summary>
    /// Real time of the last asset unload; GC(bool) measures m_fGCInterval from here.
    /// </summary>
    protected float m_fLastGCTime = 0.0f;

    /// <summary>
    /// Created on first use by Utils.
    /// </summary>
    protected Connector m_pobjPlugin = null;


    protected HttpClient.OnResponse m_pfunLoginCallback = null;

    /// <summary>
    /// Server patch version, set from each successful response's "http" version in MessageFilter;
    /// the local copy is the installed version saved under the "PatchVersion" key, and the two
    /// differ while an update is pending.
    /// </summary>
    protected int m_n32HttpVersion = 0;
    protected int m_n32LocalHttpVersion = 0;

    public PlatType m_PlatType;

    public enum UCSppInitStatus
    {
        Inited = 0,
        InitFailed = 1,
        Uninited = 2,
    }
    /// <summary>
    /// Starts as Uninited until the UC SDK reports back through initSDKCallback.
    /// </summary>
    public UCSppInitStatus SppUCSDKInited = UCSppInitStatus.Uninited;

    private AndroidJavaClass commonUtilAndroidClasss;

    private AndroidJavaObject mainActivity;

    private AndroidJavaClass jc;
    #endregion
    #region --------配置--------
    /// <summary>
    /// Defaults that readFileCallback may replace; Start hands the login URL to PassPort and SPP
    /// once, so a later change does not reach those inits.
    /// </summary>
    public string m_strPassPortLoginURL = "http://203.0.113.10:8080/pp/";
    public string m_strPassPortPayURL = "http://pay-portal.example/pp/";
    public string m_strMasterLoginURL = "http://t0.game-one.example/";

    public string m_strPleasureGroundURL = "http://playground.game-one.example/";
    public string m_strHost = "http://172.16.10.200/";

    /// <summary>
    /// Start passes these identity strings to PassPort and SPP before its UC branch rewrites
    /// several of them, so those inits receive the values held at that moment.
    /// </summary>
    public string m_strGameName = "HXHY_DROID_CHS";
    public string m_strOrigin = "WP8";
    public string m_strLocale = "ZH_CN";
    public string m_strLanguage = "chs";
    public string m_strClientType = "wp8";
    public string m_strReleaseChannel = "wp8";
    public string m_strChannel = "MELVOFEN";
    public string m_strGameVersion = "1.2.0";
    public string m_strBuildTime = "2013-07-31 20:30:00";
    public string m_strSupportEmail = "support@game-two.example";

    //充值url
    public string m_strPayCenterUrl = string.Empty;
    //充值回执url
    public string m_strReceiptUrl = string.Empty;

    public string m_strSinaAppKey = "YOUR_WEIBO_APP_KEY";
    public string m_strSinaAppSectret = "YOUR_WEIBO_APP_SECRET";
    public string m_strSinaRedirectUrl = "http://t0.game-two.example/weibo.php";

    /// <summary>
    /// Default stage count, replaced by the "MapCount" config value.
    /// </summary>
    public int m_n32MapStageNum = 10;
    #endregion

    #region --------公开成员--------

    /// <summary>
    /// Seconds that must pass between automatic unloads started from Update.
    /// </summary>
    public float m_fGCInterval = 30.0f;

    public string m_deviceMac = string.Empty;  

    // 假UDID
    public string m_strTestUDID = string.Empty;


    public UpgradeType m_eUpgradeType = UpgradeType.StaticUpgrading;
    public string m_strTestUserName = string.Empty;
    public string m_strTestPassword = "YOUR_TEST_PASSWORD";
    public bool m_bConnectTcp = true;
    public bool m_bEditorLoadLocalPackages = true;
    // 当前策略认为服务器版本与本地不同就是新版本
    protected bool m_bUpdating = true;
    private static GameClient _instance = null;
    /// <summary>
    /// Lazily resolves the instance: it reuses a GameClient found in the scene or creates one on a
    /// new object, then renames it "GameClient" and marks it DontDestroyOnLoad; ShareSDK callbacks
    /// are addressed to that object name.
    /// </summary>
    public static GameClient Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GameClient)) as GameClient;

                if (_instance == null)
                {
                    GameObject obj = new GameObject();
                    _instance = obj.AddComponent<GameClient>();
                }
                _instance.gameObject.name = "GameClient";
                GameObject.DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    public bool isPassport { get { return m_eLoginEngry == LoginEntry.Passport; } }
    public bool isMaster { get { return m_eLoginEngry == LoginEntry.Master; } }
    public bool isSpp { get { return m_eLoginEngry == LoginEntry.Spp; } }

    /// <summary>
    /// True only for the passport entry with the given flag set; with None stored it is always
    /// false.
    /// </summary>
    public bool hasPlatform(PassportPlatform platform) {
        return isPassport && (m_ePassportPlatforms & platform) != 0;
    }
    public bool hasPlatform(MasterPlatform platform)
    {
        return isMaster && (m_eMasterPlatforms & platform) != 0;
    }

    /// <summary>
    /// Query fragment starting with "&amp;" for appending to request URLs; the build time is
    /// URL-escaped because it contains spaces and colons.
    /// </summary>
    public string Param
    {
        get
        {
            //该Passport的为了做发的时候兼容Param
            return "&OpenCardChip=1&phpp=" + m_strOrigin + "&phpl=" + m_strLocale + "&pvc=" + m_strGameVersion + "&pvb=" +
                                WWW.EscapeURL(m_strBuildTime);
        
        }
    }

    /// <summary>
    /// Shorter fragment carrying only the origin and locale, under its own parameter names.
    /// </summary>
    public string SppParam
    {
        get
        {
            return "&myp=" + m_strOrigin + "&myl=" + m_strLocale;
        }
    }


    public string UDID
    {
        get
        {
            if (m_bUseFakeUDID)
                return m_strTestUDID;
			return SystemInfo.deviceUniqueIdentifier;
        }
    }
    
    public bool FullClient
    {
        get { return m_eUpgradeType == UpgradeType.FullClient; }
    }

    public bool DynamicUpgrading
    {
        get { return m_eUpgradeType == UpgradeType.DynamicUpgrading; }
    }

    public bool QuitIfUpdateFailed
    {
        get { return m_bQuitIfUpdateFailed; }
    }

    /// <summary>
    /// Requires the editor, so a build with m_bLocalTest left on still takes the normal login path.
    /// </summary>
    public bool IsLocalTest
    {
        get { return Application.isEditor && m_bLocalTest; }
    }

    public bool EditorNotUsePatch
    {
        get { return Application.isEditor && !m_bEditorUsePatch; }
    }

    /// <summary>
    /// Creates the Connector on first access and hands back the same one afterwards.
    /// </summary>
    public Connector Utils
    {
        get
        {
            if (m_pobjPlugin == null)
            {
                m_pobjPlugin = new Connector();
            }
            return m_pobjPlugin;
        }
    }

    public int HttpVersion
    {
        get { return m_n32HttpVersion; }
    }

    public int LocalHttpVersion
    {
        get { return m_n32LocalHttpVersion; }
    }

    /// <summary>
    /// Any difference counts as new, not only a higher number: local 5 against server 4 also
    /// returns true.
    /// </summary>
    public bool HasNewVersion
    {
        get { return m_n32HttpVersion != m_n32LocalHttpVersion; }
    }
    #endregion

    /// <summary>
    /// Reading Instance here may find this object or an earlier one; if another one wins, this
    /// duplicate is removed at once so only one client runs.
    /// </summary>
    void Awake()
    {
        if (Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
    }

    void Start()
    {
        // Skipped outside play mode, so nothing is initialised or registered during edit-time
        // calls.
        if (!Application.isPlaying)
            return;

        SetFPS(false);

        //用于把Thread的消息中转到主线程执行
        Loom.Current.Init();

        // 屏幕永不黑屏
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // 游戏音效
        AudioSystem.Instance.Init();
        Singleton<LanguageSystem>.Instance.Init();

        Singleton<RenbemexSDK>.Instance.InitRenbemexSDK();

        UserPassportData.Init();

        FunctionCtlSystem.Init();

        // -1 marks "no saved patch": both sides start equal, so HasNewVersion stays false until
        // MessageFilter stores a server value; then server 3 against local -1 reads as a new
        // version.
        m_n32HttpVersion = -1;
        m_n32LocalHttpVersion = -1;
        if (PlayerPrefs.HasKey("PatchVersion"))
        {
            m_n32HttpVersion = PlayerPrefs.GetInt("PatchVersion");
            m_n32LocalHttpVersion = m_n32HttpVersion;
        }

        // Every HttpClient result flows through these handlers: the two error handlers show
        // failure boxes, and the filter handles achievements and version checks.
        HttpClient.Instance.SetErrorHandler(ErrorHandler);
        HttpClient.Instance.SetErrorHandler2(ErrorHandler2);
        HttpClient.Instance.SetFilter(MessageFilter);

        // UISystem
        if (UISystem.Instance == null)
            DebugLog.LogError("UISystem Init Error");

        // 富文本 
        HtEngine.RegisterLogger(new Unity3DLogger());
        // Configures the rich-text engine before any UI renders HTML text: errors are logged only,
        // NGUI draws the output, and the default font and size are set.
        HtEngine.LogLevel = HtLogLevel.Error;
        HtEngine.RegisterDevice(new HTMLEngine.NGUI.NGUIDevice());
        HtEngine.DefaultFontFace = "Font_chat_common";
        HtEngine.DefaultFontSize = 31;

        // SPP is initialised with the same values as PassPort, but only for the Spp entry.
        Renbemex.PassPort.Init(m_strPassPortLoginURL, UDID, m_strClientType, m_strReleaseChannel,
                        m_strGameName, m_strLocale, m_strOrigin);
        if (isSpp)
            Renbemex.SPP.Init(m_strPassPortLoginURL, UDID, m_strClientType, m_strReleaseChannel,
                        m_strGameName, m_strLocale, m_strOrigin);

        DebugLog.Log("UDID " + UDID);

        // Whenever passport data is saved, the user id is sent to MATPlugins on a later frame
        // through NextTick, not inside the save event.
        UserPassportData.m_EvSavePassPort += delegate
        {
            GameClient.Instance.NextTick(delegate() { MATPlugins.MATSetUserID(UserPassportData.Uid); });
        };

        // 安装标记
        if (!PlayerPrefs.HasKey("InstallGame"))
        {
            // The key is written only on first launch, so its presence marks an existing install.
            PlayerPrefs.SetString("InstallGame", "true");
        }

        // 本地测试
        if (IsLocalTest && isPassport)
        {
            // An empty test user name logs in by device id, otherwise by name and password; both
            // paths then log in to the game server and tell the UI with "OnTestLogin".
            if (string.IsNullOrEmpty(m_strTestUserName))
            {
                Renbemex.PassPort.LoginByUdid
                (
                    delegate (Renbemex.CallbackData data)
                    {
                        GameServerLogin.Login(delegate(Response ret)
                        {
                            UISystem.Instance.BroadcastMessage("OnTestLogin");   
                            // 只登录一次，再登录请到用户中心
                            m_bLocalTest = false;
                        });
                    }
                );
            }
            else
            {
                Renbemex.PassPort.LoginByUserName
                (
                    m_strTestUserName,
                    m_strTestPassword,
                    delegate (Renbemex.CallbackData data)
                    {
                        GameServerLogin.Login(delegate(Response ret)
                        {
                            UISystem.Instance.BroadcastMessage("OnTestLogin");   
                            // 只登录一次，再登录请到用户中心
                            m_bLocalTest = false;
                        });
                    }
                );
            }
        }
        else
        {            
            
        }

        // ShareSDK sends its results to the object with this name, which matches the name set by
        // Instance.
        ShareSDK.setCallbackObjectName("GameClient");
        ShareSDK.open("YOUR_SHARESDK_APP_KEY");

        // Builds the Sina Weibo settings from the current key, secret and redirect fields, so
        // overrides from readFileCallback count only if they arrive before Start.
        Hashtable sinaConf = new Hashtable();
        sinaConf.Add("app_key", m_strSinaAppKey);
        sinaConf.Add("app_secret", m_strSinaAppSectret);
        sinaConf.Add("redirect_uri", m_strSinaRedirectUrl); 
        ShareSDK.setPlatformConfig(PlatformType.SinaWeibo, sinaConf);

        // Runs only for the Master entry with the UC flag; it switches the identity strings to the
        // UC values and then starts the UC SDK.
        if (hasPlatform(MasterPlatform.UC))
        {
            m_strMasterLoginURL = "http://master.game-two.example/";
            m_strGameName = "CARD-HYRZ-TEST";
            m_strOrigin = "ANDROID_UC_HY";
            m_strLocale = "ZH_CN_HY";
            m_strLanguage = "chs";
            m_strClientType = "android";
            m_strReleaseChannel = "android";
            //注意：以下代码段为SDK接入必须实现的方法!!!

            //对sdk日志过滤等级进行设置，在接入SDK阶段建议设置为debug模式，以方便log信息查看和问题定位
            UCGameSdk.setLogLevel(UCConfig.logLevel);

            //设置游戏画面方向，必须与后台配置的方向一致
            UCGameSdk.setOrientation(UCConfig.orientation);

            //设置登陆界面风格
            //0,横版带logo,1竖版带logo,2横版,3竖版
            UCGameSdk.setLoginUISwitch(UCConfig.loginUISwitch);


            //对所有平台初始化sdk
            //游戏每次启动时，必须先初始化sdk. debugMode: true则开启调试模式，false则取消；logLevel: 设置sdk的log输出等级
            //cpid、gameid、serverid为必需字段
            //servername 为游戏服的名称，当接入游戏论坛时，该字段为必需字段，其他情况下服务器名称可忽略。
            //enablePayHistory为true时，表示接入UC历史记录功能。
            //enableLogout为true时，表示接入游戏退出功能，游戏需要接入quit方法。
            UCGameSdk.initSDK
            (
            UCConfig.debugMode, UCConfig.logLevel,
            UCConfig.cpid, UCConfig.gameid, UCConfig.serverid, UCConfig.servername,
            UCConfig.enablePayHistory, UCConfig.enableLogout
            );
        }
    }

    //设置游戏的FPS
    private void SetFPS(bool isPause)
    {
        // Drops to 1 frame per second while paused to save power and runs at 30 otherwise.
        Application.targetFrameRate = isPause ? 1 : 30;
    }

    void OnApplicationPause(bool isPause)
    {
        SetFPS(isPause);

        if (isPause)
        {            
            setNotification();
        }
        else
        {            
            cancelNotification();
        }        
    }

    void OnApplicationQuit()
    {
		setNotification();
    }

	//设置本地推送
	void setNotification()
	{
	}

	//取消本地推送
	void cancelNotification()
	{
	}

    /// <summary>
    /// Call after a patch has been applied: the local version becomes the server version and is
    /// saved, and version checks in MessageFilter start again.
    /// </summary>
    public void UpdatePatchVersion()
    {
        m_bUpdating = false;
        m_n32LocalHttpVersion = m_n32HttpVersion;
        PlayerPrefs.SetInt("PatchVersion", m_n32HttpVersion);
        PlayerPrefs.Save();
    }

    public void GC()
    {
        GC(false);
    }

    /// <summary>
    /// Unloads assets when more than m_fGCInterval seconds have passed or when forced; for example,
    /// with a 30 s interval and a last unload at 100 s, a call at 125 s does nothing and one at 131
    /// s unloads. Only a forced call also runs a managed collection.
    /// </summary>
    public void GC(bool bForce)
    {
        if ((Time.realtimeSinceStartup - m_fLastGCTime) > m_fGCInterval || bForce)
        {
            ImmediateGC();
        }

        if (bForce)
        {
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Resets the timer before unloading, so the next automatic unload waits a full interval.
    /// </summary>
    public void ImmediateGC()
    {
        m_fLastGCTime = Time.realtimeSinceStartup;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// UI ticks every frame; outside battle the client may also unload assets and, on any key press
    /// after the user info has timed out, ask for fresh user info.
    /// </summary>
    void Update()
    {
        UISystem.Instance.OnUpdate();

        if (!UserData.Instance.InBattle)
        {
            GC();
            if (Input.anyKeyDown && UserData.Instance.UserInfoTimeout)
            {
                UserData.Instance.RequestUserInfo();
            }
        }
    }

    private void PreChangeScene()
    {
        UISystem.Instance.OnPreChangeScene();
    }

    private void PostChangeScene()
    {
        UISystem.Instance.OnPostChangeScene();
    }

    /// <summary>
    /// Unity calls this after a scene loads, which closes the UI change begun by PreChangeScene in
    /// LoadScene.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        PostChangeScene();
    }

    /// <summary>
    /// A second request while the UI reports a change in progress is dropped with a warning, so
    /// pre- and post-change calls stay paired.
    /// </summary>
    public void LoadScene(string sceneName)
    {
        if (UISystem.Instance.InChanging)
        {
            DebugLog.LogWarning("Don't load scene when another load operation in progress!");
            return;
        }

        PreChangeScene();
        Application.LoadLevelAsync(sceneName);
    }

    /// <summary>
    /// A delay of exactly 0 waits one frame; any other value waits that many seconds using
    /// WaitForSeconds.
    /// </summary>
    static protected IEnumerator DelayCall(Callback cb, float delay)
    {
        if (delay == 0.0f)
            yield return null;
        else
            yield return new WaitForSeconds(delay);

        cb();
    }

    static protected IEnumerator DelayCall(CallbackInt cb, int ret, float delay)
    {
        if (delay == 0.0f)
            yield return null;
        else
            yield return new WaitForSeconds(delay);

        cb(ret);
    }

    /// <summary>
    /// Null callbacks are ignored; the coroutine runs on this persistent object, so it carries on
    /// across scene loads.
    /// </summary>
    public void NextTick(CallbackInt func, int ret, float delay)
    {
        if (func != null)
            StartCoroutine(DelayCall(func, ret, delay));
    }

    public void NextTick(Callback func)
    {
        NextTick(func, 0.0f);
    }

    /// <summary>
    /// With a delay of 0.0f the callback runs on the next frame and not at once.
    /// </summary>
    public void NextTick(Callback func, float delay)
    {
        if (func != null)
            StartCoroutine(DelayCall(func, delay));
    }


    /// <summary>
    /// 退出登录
    /// </summary>
    public void Logout()
    {
        // Blocks the version check until the next patch is applied after logging in again.
        m_bUpdating = true;

        // 通知Passport登出
        if (isPassport)
        {
            UserPassportData.deletePassPort();
        }
        else if (isMaster)
        {
            UserPassportData.deleteMaster();

            // The UC SDK logout is requested only when the Master entry has the UC flag.
            if (Instance.hasPlatform(MasterPlatform.UC))
                UCGameSdk.logout();
        }
        else if (isSpp)
        {
            UserPassportData.deleteSPP();
        }
        // Player data, chat and guide state are cleared before the login scene loads so nothing
        // from the old account remains.
        UserData.Instance.Clear();
        ChatCenter.Instance.Disconnect();
        ChatCenter.Instance.ClearChat();
        Singleton<GuideSystem>.Instance.Clear();

        Instance.LoadScene("login");
    }

    /// <summary>
    /// Loads the main background music only if it is not already playing, and starts it when the
    /// asset load finishes.
    /// </summary>
    public void PlayMainSound()
    {
        if (!AudioSystem.IsPlaying(AudioSystem.Sound_BGM_Main))
        {
            ResourceSystem.Load(AudioSystem.Sound_BGM_Main,
                                delegate(UnityEngine.Object asset)
                                {
                                    AudioSystem.PlayBGM(asset as AudioClip, AudioSystem.Sound_BGM_Main);
                                }
                                );
        }
    }

    /// <summary>
    /// Shared by both error handlers so that only one error box is open at a time; it is cleared
    /// when the box reports its result.
    /// </summary>
    bool m_bHasErrorBox = false;
    /// <summary>
    /// Shows the general network error box for any response passed in, unless an error box is
    /// already open.
    /// </summary>
    void ErrorHandler(Response ret)
    {
        if (m_bHasErrorBox)
            return;

        m_bHasErrorBox = true;

        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
                                           UISystem.Layer.Layer_MessageBox_High,
                                                delegate(GameObject layer)
                                                {
                                                    Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                                                    msgBox.Init("http_io", "dialog_sclose");
                                                    msgBox.SetCallback(delegate(int ret2)
                                                    {
                                                        m_bHasErrorBox = false;
                                                    });
                                                }
                                                );
    }

    /// <summary>
    /// Successful results are ignored. A network error shows the "http_io" text, and code 10006
    /// resets the flag and shows nothing. Any other code picks the text key "arcade_" plus the
    /// code, so Ret 2001 uses "arcade_2001".
    /// </summary>
    void ErrorHandler2(Response2 ret)
    {
        if (ret.Success)
            return;

        if (m_bHasErrorBox)
            return;

        m_bHasErrorBox = true;

        if (ret.NetError)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
                                            UISystem.Layer.Layer_MessageBox_High,
                                            delegate(GameObject layer)
                                            {
                                                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                                                msgBox.Init("http_io", "dialog_sclose");
                                                msgBox.SetCallback(delegate(int ret2)
                                                {
                                                    m_bHasErrorBox = false;
                                                });
                                            }
                                            );
            return;
        }
        else if (ret.Ret == 10006)
        {
            m_bHasErrorBox = false;
            return;
        }
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
                                           UISystem.Layer.Layer_MessageBox_High,
                                           delegate(GameObject layer)
                                           {
                                                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                                                msgBox.Init("arcade_" + ret.Ret, "dialog_sclose");
                                                msgBox.SetCallback(delegate(int ret2)
                                                {
                                                    m_bHasErrorBox = false;
                                                });
                                            }
                                           );
    }

    /// <summary>
    /// A failed response shows the server's own error message, without checking or setting
    /// m_bHasErrorBox. A successful one shows one notice per achievement and then runs the
    /// patch-version check.
    /// </summary>
    void MessageFilter(Response ret)
    {
        if (!ret.Success)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
                                           UISystem.Layer.Layer_MessageBox_High,
                                           delegate(GameObject layer)
                                           {
                                               Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                                               msgBox.Init(string.Empty, "dialog_sclose");
                                               msgBox.setInfoText(ret.ErrorMessage);
                                           }
                                           );
            return;
        }

        if (ret.Achievements != null && ret.Achievements.Count > 0)
        {
            DebugLog.Log(ret.Achievements.ToJson());
            for (int i = 0; i < ret.Achievements.Count; i++)
            {
                NoticeUI.Create("恭喜您，获得成就:$0", ret.Achievements[i]["Name"].ToString());
            }
        }

        if (ret.Version != null)
        {
            // int.Parse throws if the "http" value is not an integer, which stops the check for
            // this response.
            m_n32HttpVersion = int.Parse(ret.Version["http"].ToString());
            // Saved 4, server 5 and m_bUpdating false: the flag is set so later responses cannot
            // start the update again, battle state is cleared, the response is marked as new, and
            // the "update" scene loads.
            if (!m_bUpdating && HasNewVersion)
            {
                // 没更新过，Patch版本不一致，认为是新版本
                m_bUpdating = true;
                UserData.Instance.InBattle = false;
                ret.HasNewVersion = true;
                LoadScene("update");
            }

        }
    }

    /// <summary>
    /// Only prints the outcome: success logs the shared content as JSON, and failure logs the error
    /// code and message.
    /// </summary>
    public static void ShareResultHandler(ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable shareInfo, Hashtable error, bool end) 
    {
        if (state == ResponseState.Success)
        {
            print("share result :");
            print(MiniJSON.jsonEncode(shareInfo));
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! error code = " + error["error_code"]
                + "; error msg = " + error["error_msg"]);      
        }
    }
    #region 读取config文件
    public void logOutCallBack(string ret)
    {
    }
    // UC SDK 初始化结果: "0" 成功
    public void initSDKCallback(string ret)
    {
        // Only the exact string "0" counts as success; any other reply, including an empty one, is
        // recorded as a failed init.
        SppUCSDKInited = ret == "0" ? UCSppInitStatus.Inited : UCSppInitStatus.InitFailed;
    }
    #region 关闭充值界面回调函数
    public void closePayCallback(string ret)
    {
    }
    #endregion
    /// <summary>
    /// Empty input is ignored; otherwise each key present in the JSON replaces one setting and
    /// missing keys keep their current values.
    /// </summary>
    public void readFileCallback(string str)
    {
        if (string.IsNullOrEmpty(str))
               return;

        // 解析登录界面服务器信息
        LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(str);
        if (jsonData == null)
            return;

        // Keys are handled one by one, so a throw from a later key leaves the settings read before
        // it already changed.
        if (jsonData.Contains("Passport"))
            m_strPassPortLoginURL = jsonData["Passport"].ToString();

        if(jsonData.Contains("PassportPay"))
            m_strPassPortPayURL =jsonData["PassportPay"].ToString();

        if (jsonData.Contains("GameName"))
            m_strGameName = jsonData["GameName"].ToString();

        if (jsonData.Contains("Origin"))
            m_strOrigin = jsonData["Origin"].ToString();

        if (jsonData.Contains("Plat"))
            UserPassportData.Plat = jsonData["Plat"].ToString();

        if (jsonData.Contains("Locale"))
            m_strLocale = jsonData["Locale"].ToString();

        if (jsonData.Contains("Language"))
            m_strLanguage = jsonData["Language"].ToString();

        if (jsonData.Contains("Master"))
            m_strMasterLoginURL = jsonData["Master"].ToString();

        if (jsonData.Contains("Platform"))
            m_strClientType = jsonData["Platform"].ToString();

        if (jsonData.Contains("Channel"))
            m_strChannel = jsonData["Channel"].ToString();

        if (jsonData.Contains("WeiboAppKey"))
            m_strSinaAppKey = jsonData["WeiboAppKey"].ToString();

        if (jsonData.Contains("WeiboAppSecret"))
            m_strSinaAppSectret = jsonData["WeiboAppSecret"].ToString();

        if (jsonData.Contains("WeiboRedirectUrl"))
            m_strSinaRedirectUrl = jsonData["WeiboRedirectUrl"].ToString();

        if (jsonData.Contains("WeiBoUrl"))
            GameMenu.m_WeiBoUrl = jsonData["WeiBoUrl"].ToString();

        if (jsonData.Contains("ForumUrl"))
            GameMenu.m_ForumUrl = jsonData["ForumUrl"].ToString();

        // int.Parse throws on a non-integer "MapCount", which stops the remaining keys from being
        // read.
        if (jsonData.Contains("MapCount"))
            m_n32MapStageNum = int.Parse(jsonData["MapCount"].ToString());

        if (jsonData.Contains("PlayGroundUrl"))
            m_strPleasureGroundURL = jsonData["PlayGroundUrl"].ToString();

        // Any nonzero number enables the flag and 0 disables it; text that is not an integer
        // throws here.
        if (jsonData.Contains("OpenMTA"))
            m_bOpenMTA = int.Parse(jsonData["OpenMTA"].ToString()) == 0 ? false : true;

        if (jsonData.Contains("PayCenter"))
            m_strPayCenterUrl = jsonData["PayCenter"].ToString();

        if (jsonData.Contains("ReceiptUrl"))
            m_strReceiptUrl = jsonData["ReceiptUrl"].ToString();

    }
    #endregion
}
