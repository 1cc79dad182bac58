/*
 * Manages the game's UI as a stack of layers under the UI camera, plus a queue of message boxes, a
 * queue of notices, one dialog guide box and a loading overlay, all held by a singleton that is
 * created on first use. CreateLayer loads a prefab from under "GUI/" and registers it by the last
 * segment of its path in both a name dictionary and an ordered list. LoadLayer then shows the new
 * top layer and moves the others to the hide depth. Backward and BacktoRoot pop layers and refresh
 * the one uncovered. OnPreChangeScene clears all state and makes most calls refuse work until
 * OnPostChangeScene binds the new scene's roots. s_LoadOK counts loading-overlay requests, and
 * OnLoadOK settles them one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISystem
{
    /// <summary>
    /// Values are local Z positions under the UI camera. The negative ones stack overlays by depth.
    /// HideLayer and CreateMessageBox move an object to Layer_Hide to take it out of view without
    /// deactivating it.
    /// </summary>
    public enum Layer : int
    {
        Layer_Hide           = 100000,
        Layer_Normal         = 0,
        Layer_MessageBox_Low = -500,
        Layer_Notice         = -600,
        Layer_MessageBox_Medium = -700,
        Layer_Loading        = -800,
        Layer_MessageBox_High= -900,
        Layer_MessageBox_Top = -1000,
    };

    /// <summary>
    /// ShowLoading and ShowLoading2 raise this by one per overlay request. OnLoadOK lowers it,
    /// clamps it at 0, and does its work only once it reaches 0. OnPreChangeScene resets it.
    /// </summary>
    static public int s_LoadOK = 0;//是否有短时间内请求同一界面资源

    static private UISystem s_Instance = null;
    /// <summary>
    /// Later scenes reuse this instance: OnPostChangeScene binds it to the new roots instead of
    /// creating a new one.
    /// </summary>
    static public UISystem Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new UISystem();
                s_Instance.FindUIRoots();
            }
            return s_Instance;
        }
    }
    
    private UIRoot m_pobjUIRoot = null;
    public UIRoot uiRoot {get { return m_pobjUIRoot;}}

    private UIRoot m_pobjDebugRoot = null;
    private UIRoot m_pobjProfilerRoot = null;

    private UICamera m_pobjUICamera = null;
    public UICamera uiCamera { get { return m_pobjUICamera;} }

    /// <summary>
    /// The dictionary and the list hold the same layers and are always changed together. Keys are
    /// the last path segment, so two paths ending in the same name count as one layer.
    /// </summary>
    private Dictionary<string, GameObject> m_dictLayers = new Dictionary<string, GameObject>(); // Find layer with name
    /// <summary>
    /// Index 0 is the origin layer found under the camera by FindUIRoots.
    /// </summary>
    private List<GameObject>               m_listLayers = new List<GameObject>();               // the last one on top

    /// <summary>
    /// Only one dialog guide box is tracked. While it is set, Escape offers the quit prompt instead
    /// of popping a layer.
    /// </summary>
    private GameObject m_objDialogGuide = null;

    private GameObject m_pobjDisableBox     = null; // For disable other control when some ui in front

    /// <summary>
    /// Served first in, first out: only the front box is visible, and later boxes wait at
    /// Layer_Hide until DestroyMessageBox removes the ones ahead of them.
    /// </summary>
    private Queue<GameObject>              m_pqueMessageBox = new Queue<GameObject>(); // MessageBox stack
    /// <summary>
    /// Also first in, first out: only the front notice is active.
    /// </summary>
    private Queue<GameObject>              m_queNotices     = new Queue<GameObject>(); // Notice in front always

    private GameObject m_pobjLoadingUI      = null;                     // LoadingUI
    /// <summary>
    /// Static and shared. ShowLoading and ShowLoading2 set it, and OnLoadOK or Wait clears it after
    /// removing the overlay.
    /// </summary>
    public static bool          m_bInLoading    = false;              // Actually in loading

    private bool       m_bRequestLoading    = false; // Some load request find in loading
    /// <summary>
    /// True between OnPreChangeScene and OnPostChangeScene. Most public methods log a warning and
    /// do nothing while it is set.
    /// </summary>
    private bool       m_bInChanging        = false; // in changing scene

    /// <summary>
    /// Returns null before any layer has been registered.
    /// </summary>
    public  GameObject Root { get { return m_listLayers != null && m_listLayers.Count > 0 ? m_listLayers[0] : null;} }
    public  GameObject Top { get { return m_listLayers != null && m_listLayers.Count > 0 ? m_listLayers[m_listLayers.Count - 1] : null;} }
    /// <summary>
    /// True when only the origin layer is on the stack.
    /// </summary>
    public  bool       InRoot { get { return m_listLayers.Count == 1; } }
    public  bool       InChanging { get { return m_bInChanging; } }

    /// <summary>
    /// Records which method created the current overlay: ShowLoading sets true, ShowLoading2 sets
    /// false.
    /// </summary>
    public static bool s_loadingTyp = false;

    /// <summary>
    /// Of the UIRoots not tagged Debug or Profiler, the last one found becomes the main root, with
    /// a warning if there are several. The method then sets up that root's UICamera, keeps exactly
    /// one camera child as the origin layer and runs LoadLayer on it. It returns early, leaving the
    /// stack empty, when no UIRoot or UICamera is found.
    /// </summary>
    void FindUIRoots() // Called when LoadScene()
    {
        UIRoot[] objs = (UIRoot[])UnityEngine.Object.FindObjectsOfType(typeof(UIRoot));
        foreach (UIRoot obj in objs)
        { // UIRoot in Debug folder and UIRoot in Normal folder must have tag, or can't distinguish
            if (obj.tag == "Debug")
            { // Debug folder
                m_pobjDebugRoot = obj;
                continue;
            }

            if (obj.tag == "Profiler")
            {//The root of profiler.
                m_pobjProfilerRoot = obj;
                continue;
            }
            // Should warn have mul UIRoot but except Debug UIRoot
            if (m_pobjUIRoot != null)
            {
                DebugLog.LogWarning("UIRoot has more than 1!");
            }
            m_pobjUIRoot = obj;
        }
        
        // For there is no or unexpected UIRoots
        if (m_pobjUIRoot == null)
        {
            DebugLog.LogWarning("No UIRoot found!");
            return;
        }

        m_pobjUICamera = m_pobjUIRoot.GetComponentInChildren<UICamera>();
        if (m_pobjUICamera == null)
        {
            DebugLog.LogWarning("No UICamera found!");
            return;
        }

        // Clearing only depth lets this camera draw on top of what other cameras rendered, without
        // erasing it.
        m_pobjUICamera.camera.nearClipPlane = -5.0f;
        m_pobjUICamera.camera.farClipPlane = 0.5f;
        m_pobjUICamera.camera.clearFlags = CameraClearFlags.Depth;

        UnuseMouse();
        m_dictLayers.Clear(); // Must do before FindOriginLayer
        m_listLayers.Clear(); // Must do before FindOriginLayer

        // Walks from the last child and destroys each extra one until one remains, which becomes
        // index 0. Example: children A, B, C destroys C, then B, and keeps A. DestroyImmediate is
        // needed because Destroy is deferred to the end of the frame, so childCount would never
        // drop and the loop would not end.
        while (m_pobjUICamera.transform.childCount > 0)
        {//Find origin invisiable layer, it's the only one
            GameObject objLayer = m_pobjUICamera.transform.GetChild(m_pobjUICamera.transform.childCount - 1).gameObject;
            if (m_pobjUICamera.transform.childCount == 1)
            {
                m_dictLayers.Add(objLayer.name, objLayer);
                m_listLayers.Add(objLayer);
                break;
            }
            else
            {
                DebugLog.LogWarning("Multiple origin layer in scene " + Application.loadedLevelName + "! Have destroy " + objLayer.name);
                UnityEngine.Object.DestroyImmediate(objLayer);
            }
        }

        // There must be one normal Layer in Root
        LoadLayer();
    }

    // Should destory UISystem when scene change finish, UISystem's static ref may aviod destory itself.
    // So we do it in OnPreChangeScene to ensert new Instance if called in the destory....., or using DontDestroyOnLoad
    public void OnPreChangeScene()
    {
        // The flag is raised first so other entry points reject calls. The references below are
        // dropped without destroying their objects.
        m_bInChanging = true;

        m_dictLayers.Clear();

        m_listLayers.Clear();

        m_pqueMessageBox.Clear();

        m_queNotices.Clear();

        m_pobjLoadingUI = null;
        m_bInLoading = false;
        // OnLoadOK returns early while changing, so counts from requests still in flight are
        // discarded here.
        s_LoadOK = 0;

        m_pobjQuitMessageBox = null;

        m_objDialogGuide = null;
    }
    // Find UIRoots and check
    public void OnPostChangeScene()
    { // It will FindOriginLayer in the UIRoot
        // Clears the flag, then binds the new scene's roots, which rebuilds the stack with only
        // that scene's origin layer.
        m_bInChanging = false;
        FindUIRoots();
    }

    private void CheckInput() // Should check in OnUpdate
    {
        // Check UI input wheather changed
        if (UICamera.selectedObject == m_pobjLastInput)
        {
            return;
        }

        // no input or input was set null
        if (UICamera.selectedObject == null)
        {
            return;
        }

        UIInput input = UICamera.selectedObject.GetComponent<UIInput>();
        if (input == null)
        {
            return;
        }

        input.selected = false;
        DebugLog.Log("Create Input Instance");

        EnableControl(false);

        return;
    }

    /// <summary>
    /// Holds the quit-confirmation box created by OnUpdate. It stays outside m_pqueMessageBox:
    /// Escape cancels it, and DestroyMessageBox checks for it before looking at the queue.
    /// </summary>
    GameObject m_pobjQuitMessageBox = null;
    GameObject m_pobjLastInput = null;

    /// <summary>
    /// Handles Escape in priority order. A handler in GameClient's Utils may consume the key.
    /// Otherwise an open quit box gets OnCancelButton, else the front queued message box is
    /// cancelled, else the quit prompt opens or the top layer is popped.
    /// </summary>
    public void OnUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(GameClient.Instance.Utils.OnBackKeyPressed())
            {
                return;
            }

            if (m_pobjQuitMessageBox != null)
            {
                m_pobjQuitMessageBox.SendMessage("OnCancelButton");
            }
            else
            {

                if (m_pqueMessageBox.Count > 0)
                {
                    MessageBox messageBox = m_pqueMessageBox.Peek().GetComponent<MessageBox>();
                    messageBox.Cancel(true);
                }
                else
                {
                    BattleGround bg = Top.GetComponent<BattleGround>();
                    // The quit prompt is offered during any guide, while a dialog guide box is
                    // open, while loading, at the root layer, or on a top layer carrying a
                    // BattleGround.
                    if (Singleton<GuideSystem>.Instance.InAnyGuide || m_objDialogGuide != null || m_bInLoading || Top == Root
                        || bg != null)//战场界面也可退出
                    {//提示是否退出游戏
                        if (m_pobjQuitMessageBox == null)
                        {
                            // A battle is paused before the prompt opens and is resumed only if
                            // the player declines.
                            if (bg != null)
                                bg.Wrapper.Pause();
                            // Goes through _createMessageBox rather than CreateMessageBox, so the
                            // box is drawn at the top depth and is never queued.
                            _createMessageBox("CommonWindows/Agree_Cancel_MsgBox", Layer.Layer_MessageBox_Top, delegate(GameObject layer)
                            {
                                m_pobjQuitMessageBox = layer;

                                Agree_Cancel_MsgBox messageBox = layer.GetComponent<Agree_Cancel_MsgBox>();

                                messageBox.OnLoad(true);

                                messageBox.Init("app_back");

                                messageBox.SetCallback((int ret) =>
                                                           {
                                                               // 1 means the player confirmed quitting.
                                                               if (ret == 1)
                                                               {
                                                                   //退出游戏
                                                                   QuitApp();
                                                               }
                                                               else
                                                               {
                                                                   if(bg != null)
                                                                       bg.Wrapper.Resume();
                                                               }
                                                           });
                            });
                            // Returning here skips the pop below, even when the top layer is not
                            // the root.
                            return;
                        }
                    }

                    // Backward with Top as its source always passes its own child check, so this
                    // pops one layer and refreshes the one below.
                    if (Top != Root && bg == null)
                    {
                        Backward(Top);
                    }
                }
            }
        }
    }

    void OnQuit(int ret)
    {
        // Same rule as the prompt callback: 1 quits.
        if (ret == 1)
        {
            QuitApp();
        }
    }

    /// <summary>
    /// Calls the platform SDK's exit when that platform is active and its init field is 0, then
    /// calls Application.Quit, which does nothing in the editor.
    /// </summary>
    private void QuitApp()
    {
        if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC) && GameClient.Instance.SppUCSDKInited == 0)
        {
            UCGameSdk.exitSDK();
        }
        Application.Quit();
    }

    /// <summary>
    /// Turns off multi-touch on every UICamera in the scene. It changes no mouse setting.
    /// </summary>
    private void UnuseMouse() // Called when to find UIRoot/UICamera
    {
        UICamera[] uis = (UICamera[])UnityEngine.Object.FindObjectsOfType(typeof(UICamera));
        foreach (UICamera uc in uis)
        {//should been 1
            DebugLog.Log(uc.name+": Unuse Mouse and disable MultiTouch");
            uc.allowMultiTouch = false;
        }
    }

    /// <summary>
    /// Disabling creates one input-blocking board under the UI camera at Z -1000 + 5 = -995, just
    /// behind the top message-box depth. Further disables reuse that board, and enabling destroys
    /// it. Calls do not nest: one enable undoes any number of disables.
    /// </summary>
    public void EnableControl(bool enable)
    {
        if (enable)
        {
            if (m_pobjDisableBox != null)
            {
                UnityEngine.Object.Destroy(m_pobjDisableBox);
            }

            m_pobjDisableBox = null;
        }
        else if (m_pobjDisableBox == null)
        {
            GameObject prefab = Resources.Load("GUI/Internal/_static_board") as GameObject;
            m_pobjDisableBox = UnityEngine.Object.Instantiate(prefab) as GameObject;
            m_pobjDisableBox.transform.parent = uiCamera.transform;
            m_pobjDisableBox.transform.localPosition = new Vector3(0.0f, 0.0f, (int)Layer.Layer_MessageBox_Top + 5.0f);
            m_pobjDisableBox.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Compares only the last path segment with the top layer's name. A path that is empty or only
    /// separators leaves names empty, and the indexing throws.
    /// </summary>
    public bool InLayer(string name)
    {
        char[] spliter = { '/', '\\' };
        string[] names = name.Split(spliter, StringSplitOptions.RemoveEmptyEntries); 
        string layerName = names[names.Length - 1];

        return Top.name == layerName;
    }

    /// <summary>
    /// Looks anywhere in the stack, not only at the top.
    /// </summary>
    public bool HasLayer(string name)
    {
        char[] spliter = { '/', '\\' };
        string[] names = name.Split(spliter, StringSplitOptions.RemoveEmptyEntries);
        string layerName = names[names.Length - 1];

        return m_dictLayers.ContainsKey(layerName);
    }

    /// <summary>
    /// True only for the layer at index 0.
    /// </summary>
    public bool IsRootLayer(string name)
    {
        char[] spliter = { '/', '\\' };
        string[] names = name.Split(spliter, StringSplitOptions.RemoveEmptyEntries);
        string layerName = names[names.Length - 1];

        return Root.name == layerName;
    }

    // Use paramter of string for LuaIntegration, use of cs with CreateLayer(path, delegate(...){}) is also ok
    public void CreateLayer(string path)
    {
        // The path-only form shows the loading overlay first. WaitExecution creates the layer
        // later, with no callback.
        ShowLoading2(path);
    }
    /// <summary>
    /// Receives the created object, or null on many failure paths such as a scene change.
    /// </summary>
    public delegate void OnLayerCreate(GameObject layer);
    /// <summary>
    /// Layer identity is the last path segment. Requesting a name that is already on the stack
    /// returns the existing layer without moving it to the top. If the prefab is missing, the
    /// callback is never invoked. A request by path (no callback) ends its loading count with
    /// OnLoadOK when no new layer is made.
    /// </summary>
    public void CreateLayer(string path, OnLayerCreate cb)
    {
        // During a scene change, the callback gets null at once.
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't CreateLayer when changing scene hasn't finished");
            if (cb != null)
            {
                cb(null);
            }
            return;
        }

        char[] spliter = {'/', '\\'};
		string[] names = path.Split(spliter, StringSplitOptions.RemoveEmptyEntries); 
        string layerName = names[names.Length-1];

        GameObject layer = null;
        if (m_dictLayers.TryGetValue(layerName, out layer))
        {
            DebugLog.LogWarning("Layer " + layerName + " has already in the stack and try to create again");
            if (cb != null)
            {
                cb(layer);
            }
            else
            {
                OnLoadOK(layer);
            }
            return;
        }

        ResourceSystem.Load("GUI/" + path, delegate(UnityEngine.Object prefab)
        {
            if (prefab == null)
            {
                DebugLog.LogWarning("GUI prefab GUI/" + path + " could not found!");
                if (cb == null)
                {
                    OnLoadOK(null);
                }
                return;
            }

            layer = UnityEngine.Object.Instantiate(prefab) as GameObject;
            layer.transform.parent = m_pobjUICamera.transform; // Must before check BindAttribute in Universal_Box
            layer.transform.localScale = Vector3.one;
            layer.transform.localPosition = Vector3.zero;
            layer.transform.localEulerAngles = Vector3.zero;
            // Renaming the instance to the segment keeps layer.name equal to its dictionary key,
            // which DestroyLayer relies on to find and remove it.
            layer.name = layerName;

            m_dictLayers.Add(layerName, layer);
            m_listLayers.Add(layer);

            // LoadLayer runs on the new top and decides whether the layers below are hidden now or
            // after OnLoadOK.
            LoadLayer();

            if (cb != null)
            {
                cb(layer);
            }
        });
    }

    /// <summary>
    /// The position check means OnHide is sent only when the layer actually moves. The layer stays
    /// active, so ShowLayer can bring it back by resetting its Z.
    /// </summary>
    private void HideLayer(GameObject layer) // Hide Layer if layer doesn't destroy when open next ui
    {
        Vector3 posHide = new Vector3(0, 0, (int)Layer.Layer_Hide);
        if (layer.transform.localPosition != posHide)
        {
            layer.transform.localPosition = posHide; // Move away to the far front!!!
                                                    // Start of Z:0 to open direction -Z
            layer.SendMessage("OnHide", SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// Passed through SendMessage to the layer's OnLoad or OnRefresh handler, which can write back
    /// to it. Setting bInLoading keeps the layer hidden until OnLoadOK. Setting bResetSprite to
    /// false skips the pixel-perfect pass.
    /// </summary>
    public class LoadOperation
    {
        public bool bInLoading = false;
        public bool bResetSprite = true;
    }
    /// <summary>
    /// Returns true when the new top layer reported that it is still loading. Example: on stack
    /// [root, A], if A sets bInLoading, A moves to Layer_Hide and root stays visible until OnLoadOK
    /// shows A and hides root. If A does not set it, every lower layer is hidden and A is shown at
    /// once.
    /// </summary>
    private bool LoadLayer() // Cancel if Loading
    {
        LoadOperation loadOperation = new LoadOperation();
        m_listLayers[m_listLayers.Count - 1].SendMessage("OnLoad", loadOperation, SendMessageOptions.DontRequireReceiver);
		// When the language string is not "chs", sprites from the atlas named "ui_text" and
		// textures whose names start with "text" are resized to their pixel-perfect size.
		if( loadOperation.bResetSprite && GameClient.Instance.m_strLanguage != "chs" )
		{
			UISprite[] sprite_array = m_listLayers[m_listLayers.Count - 1].transform.GetComponentsInChildren<UISprite>();
			
			foreach( UISprite sp in sprite_array )
			{					
				if( sp.atlas.name != "ui_text" )
					continue;
				sp.MakePixelPerfect();
			}
			UITexture[] texture_array = m_listLayers[m_listLayers.Count - 1].transform.GetComponentsInChildren<UITexture>();
			
			foreach( UITexture sp in texture_array )
			{
				if( sp.name.StartsWith("text") )
					sp.MakePixelPerfect();
			}
		}
        if (!loadOperation.bInLoading)
        {
            // Hide all other layers
            for (int i = 0; i < m_listLayers.Count - 1; ++i)
            {
                HideLayer(m_listLayers[i]);
            }
            // Show this layer
            ShowLayer(m_listLayers[m_listLayers.Count-1]);
            return false;
        }
        // Not in Normal Layer(Loading now)
        if (m_listLayers.Count > 1)
        {
            // A lone root layer is never hidden here, so something stays in view while it loads.
            HideLayer(m_listLayers[m_listLayers.Count-1]);
        }
        return true;
    }
    /// <summary>
    /// Shows the layer before sending OnRefresh, so a layer uncovered by a pop is visible whatever
    /// its handler reports.
    /// </summary>
    private void RefreshLayer(GameObject layer) 
    {
        LoadOperation loadOperation = new LoadOperation();
        ShowLayer(layer);
        layer.SendMessage("OnRefresh", loadOperation, SendMessageOptions.DontRequireReceiver);
        if (!loadOperation.bInLoading)
        {
            return;
        }
    }
    /// <summary>
    /// Resets Z to 0 and calls SetActive(true) on the layer if it is not active in the hierarchy.
    /// </summary>
    private void ShowLayer(GameObject layer) // Show Layer when OnRefresh
    {
        layer.transform.localPosition = Vector3.zero; // Move back!!!

        if (!layer.activeInHierarchy)
        {
            layer.SetActive(true);
        }
    }

    private void DestroyLayer(string path) // has should be in Lua
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't DestroyLayer when changing scene hasn't finished");
            return;
        }

        char[] spliter = { '/', '\\' };
        string[] names = path.Split(spliter, StringSplitOptions.RemoveEmptyEntries);
        string layerName = names[names.Length - 1];

        GameObject layer = null;
        if (m_dictLayers.TryGetValue(layerName, out layer))
        {
            DestroyLayer(layer);
        }
    }

    /// <summary>
    /// Removes the layer from both collections by its name, then destroys it immediately so it also
    /// leaves the camera's children within the same frame.
    /// </summary>
    private void DestroyLayer(GameObject layer)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't DestroyLayer when changing scene hasn't finished");
            return;
        }

        // A layer whose name does not match a key is left in place and only logged.
        if (m_dictLayers.ContainsKey(layer.name))
        {
            m_dictLayers.Remove(layer.name);
            m_listLayers.Remove(layer);

            UnityEngine.Object.DestroyImmediate(layer);
        }
        else
        {
            DebugLog.LogWarning("Try to destroy an unexist layer!");
        }
    }

    /// <summary>
    /// Pops the top layer only when source lies inside it and at least one other layer remains,
    /// then refreshes and returns the new top. Otherwise it logs and returns null. Example: on
    /// stack [root, A, B], a button inside B leaves [root, A] and returns A.
    /// </summary>
    public GameObject Backward(GameObject source)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't DestroyLayer when changing scene hasn't finished");
            return null;
        }

        if (m_listLayers.Count > 1 && source.transform.IsChildOf(m_listLayers[m_listLayers.Count - 1].transform))
        {
            DestroyLayer(m_listLayers[m_listLayers.Count - 1]);
            RefreshLayer(m_listLayers[m_listLayers.Count - 1]);
            return m_listLayers[m_listLayers.Count - 1];
        }
        else if (m_listLayers.Count == 1 && source.transform.IsChildOf(m_listLayers[m_listLayers.Count - 1].transform))
        {
            DebugLog.LogWarning("Have backward to the root layer");
        }
        else if (!source.transform.IsChildOf(m_listLayers[m_listLayers.Count - 1].transform))
        {
            DebugLog.LogError("Backward operation from wrong layer");
        }

        return null;
    }

    /// <summary>
    /// backward to special Layer
    /// </summary>
    public GameObject Backward(string name)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't DestroyLayer when changing scene hasn't finished");
            return null;
        }

        // Destroys every layer above the named one, then refreshes it. Example: on [root, A, B,
        // C], "X/A" destroys C and then B, leaving A on top and returning it. Naming the current
        // top destroys nothing and only refreshes it.
        if (m_listLayers.Count > 1)
        {
            char[] spliter = { '/', '\\' };
            string[] names = name.Split(spliter, StringSplitOptions.RemoveEmptyEntries);
            string layerName = names[names.Length - 1];

            GameObject layer = null;
            if (m_dictLayers.TryGetValue(layerName, out layer))
            {
                int index = m_listLayers.LastIndexOf(layer);
                while (m_listLayers.Count > index + 1)
                {
                    DestroyLayer(m_listLayers[m_listLayers.Count - 1]);
                }
                RefreshLayer(layer);
                return layer;
            }
            else
            {
                DebugLog.LogError("Try to backward to an unexist layer");
            }
        }
        else if (m_listLayers.Count == 1)
        {
            DebugLog.LogWarning("Have backward to the root layer");
        }

        return null;
    }

    /// <summary>
    /// Pops down to index 0 and refreshes it. With only the root present, it does nothing, not even
    /// a refresh.
    /// </summary>
    public void BacktoRoot()
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't DestroyLayer when changing scene hasn't finished");
            return;
        }
        if (m_listLayers.Count > 1)
        {
            while (m_listLayers.Count > 1)
            {
                DestroyLayer(m_listLayers[m_listLayers.Count - 1]);
            }
            RefreshLayer(m_listLayers[0]);
        }
    }

    /// <summary>
    /// Uses the lowest message-box depth.
    /// </summary>
    public void CreateMessageBox(string path, OnLayerCreate cb)
    {
        CreateMessageBox(path, Layer.Layer_MessageBox_Low, cb);
    }

    /// <summary>
    /// Only the front box of the queue is shown. A box created while others wait gets OnLoad(false)
    /// and the hide depth. When the load fails, the inner callback returns before cb, so cb is
    /// never called with null here.
    /// </summary>
    public void CreateMessageBox(string path, Layer layerIndex, OnLayerCreate cb)
    {
        _createMessageBox(path, layerIndex, delegate(GameObject layer)
        {
      if (layer == null)
      {
        return;
      }
      MessageBox message_box = layer.GetComponent<MessageBox>();
      if (m_pqueMessageBox.Count > 0)
      {
        message_box.OnLoad(false);
        layer.transform.localPosition = new Vector3(0, 0, (int)Layer.Layer_Hide);
      }
      else
      {
        message_box.OnLoad(true);
      }
      m_pqueMessageBox.Enqueue(layer);
      cb(layer);
        });
    }
    /// <summary>
    /// Places the box at the depth given by layerIndex and names it by its last path segment. A
    /// blocking board is added as its child. The box is not queued; the caller decides that.
    /// </summary>
    private void _createMessageBox(string path, Layer layerIndex, OnLayerCreate cb)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't MessageBox when changing scene hasn't finished");
            cb(null);
            return;
        }

        char[] spliter = { '/', '\\' };
        string[] names = path.Split(spliter, StringSplitOptions.RemoveEmptyEntries);
        string boxName = names[names.Length - 1];

        ResourceSystem.Load("GUI/" + path, delegate(UnityEngine.Object prefab)
        {
            if (prefab == null)
            {
                DebugLog.LogWarning("GUI prefab GUI/" + path + " could not found!");
                cb(null);
                return;
            }

            GameObject pobjBox = UnityEngine.Object.Instantiate(prefab) as GameObject;
            pobjBox.transform.parent = m_pobjUICamera.transform;
            pobjBox.transform.localScale = Vector3.one;
            pobjBox.transform.localPosition = new Vector3(0.0f, 0.0f, (int)layerIndex);
            pobjBox.transform.localEulerAngles = Vector3.zero;
            pobjBox.name = boxName;

            //Exclusive all other control when the message box popup
            GameObject prefab1 = Resources.Load("GUI/Internal/_static_board") as GameObject;
            GameObject pobjDisable = UnityEngine.Object.Instantiate(prefab1) as GameObject;
            pobjDisable.transform.parent = pobjBox.transform;
            pobjDisable.transform.localPosition = Vector3.zero;
            pobjDisable.transform.localScale = Vector3.one;

            MessageBox comp = pobjBox.GetComponent<MessageBox>();
            // DestroyMessageBox reads this back to move a waiting box from Layer_Hide to its own
            // depth.
            comp.Layer = layerIndex;
            
            cb(pobjBox);

        });
    }

    /// <summary>
    /// The quit box is checked first and destroyed outside the queue. Any other box must be the
    /// front of the queue, or a child of it, to be removed. After removal, the next box returns to
    /// its saved depth and gets OnRefresh.
    /// </summary>
    public void DestroyMessageBox(GameObject pobjBox)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't MessageBox when changing scene hasn't finished");
            return;
        }
        //hint to exit game
        if (m_pobjQuitMessageBox != null && pobjBox != null && pobjBox.transform.IsChildOf(m_pobjQuitMessageBox.transform))
        {
            UnityEngine.Object.Destroy(m_pobjQuitMessageBox);
            m_pobjQuitMessageBox = null;

            return;
        }

        if (m_pqueMessageBox == null || m_pqueMessageBox.Count == 0 || !pobjBox.transform.IsChildOf(m_pqueMessageBox.Peek().transform))
        {
            DebugLog.LogError("Try to destroy an not top MessageBox");
            return;
        }

        UnityEngine.Object.Destroy(m_pqueMessageBox.Dequeue());

        if (m_pqueMessageBox.Count > 0)
        {
            MessageBox box = m_pqueMessageBox.Peek().GetComponent<MessageBox>();
            box.transform.localPosition = new Vector3(0f, 0f, (int)box.Layer);
            box.OnRefresh();
        }
    }

    /// <summary>
    /// When flag is true, the tracking field is cleared after the request is made. If the box was
    /// already created by then, it is untracked: Escape and later guide requests act as if none
    /// were open, and DestroyGuideDialog will not match it.
    /// </summary>
    public void CreateDialogGuideBox(string path, bool flag, OnLayerCreate cb)
    {
        CreateDialogGuideBox(path, cb);
        if (flag)
        {
            m_objDialogGuide = null;
        }
    }

    /// <summary>
    /// A second request while a box is tracked gets null. Input is blocked with
    /// EnableControl(false) when the request starts and unblocked once the box is placed at the
    /// medium message-box depth.
    /// </summary>
    public void CreateDialogGuideBox(string path, OnLayerCreate cb)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't DialogGuide when changing scene hasn't finished");
            cb(null);
            return;
        }

        if (m_objDialogGuide != null)
        {
            cb(null);
            return;
        }

        EnableControl(false);

        char[] spliter = { '/', '\\' };
        string[] names = path.Split(spliter, StringSplitOptions.RemoveEmptyEntries);
        string boxName = names[names.Length - 1];

        ResourceSystem.Load("GUI/" + path, delegate(UnityEngine.Object prefab)
        {
            if (prefab == null)
            {
                DebugLog.LogWarning("GUI prefab GUI/" + path + " could not found!");
                cb(null);
                return;
            }

            m_objDialogGuide = UnityEngine.Object.Instantiate(prefab) as GameObject;
            m_objDialogGuide.transform.parent = m_pobjUICamera.transform;
            m_objDialogGuide.transform.localScale = Vector3.one;
            m_objDialogGuide.transform.localPosition = new Vector3(0.0f, 0.0f, (int)Layer.Layer_MessageBox_Medium);
            m_objDialogGuide.transform.localEulerAngles = Vector3.zero;
            m_objDialogGuide.name = boxName;
            EnableControl(true);
            cb(m_objDialogGuide);
        });
    }

    /// <summary>
    /// Only the tracked box is destroyed. Any other object is logged and kept.
    /// </summary>
    public void DestroyGuideDialog(GameObject pobjBox)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't DialogGuide when changing scene hasn't finished");
            return;
        }

        if (m_objDialogGuide != null && pobjBox == m_objDialogGuide)
        {
            UnityEngine.Object.Destroy(m_objDialogGuide);
            m_objDialogGuide = null;
        }
        else
        {
            DebugLog.LogWarning("Try to destroy an unmatched DialogGuide");
            return;
        }
    }

    /// <summary>
    /// Notices are queued at the Notice depth. Any notice after the first starts inactive until
    /// DestroyNotice reaches it.
    /// </summary>
    public void CreateNotice(OnLayerCreate cb)
    {
        ResourceSystem.Load("GUI/CommonWindows/NoticeUI", delegate(UnityEngine.Object prefab)
		{
        	GameObject pobjBox = UnityEngine.Object.Instantiate(prefab) as GameObject;
      		pobjBox.transform.parent = m_pobjUICamera.transform;
       		pobjBox.transform.localScale = Vector3.one;
      		pobjBox.transform.localPosition = new Vector3(0,0,(int)UISystem.Layer.Layer_Notice);
      		pobjBox.transform.localEulerAngles = Vector3.zero;

        	m_queNotices.Enqueue(pobjBox);

      		if (m_queNotices.Count > 1)
      		{
      			pobjBox.SetActive(false);
      		}

      		cb(pobjBox);
        });

    }

    /// <summary>
    /// Only the front notice can be removed. Removing it activates the next one.
    /// </summary>
    public void DestroyNotice(GameObject notice)
    {
        if (m_queNotices.Count > 0 && m_queNotices.Peek() == notice)
        {
            UnityEngine.Object.Destroy(notice);
            m_queNotices.Dequeue();

            if (m_queNotices.Count > 0)
            {
                m_queNotices.Peek().SetActive(true);
            }
        }
        else
        {
            DebugLog.LogWarning("Try to destroy an unmatched NoticeUI");
        }
    }

    /// <summary>
    /// pobjLayer only decides whether to warn. The overlay is requested in any case, and null skips
    /// the check.
    /// </summary>
    public void ShowLoading(GameObject pobjLayer)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't ShowLoading when changing scene hasn't finished");
            return;
        }


        if (pobjLayer != null && !pobjLayer.transform.IsChildOf(m_listLayers[m_listLayers.Count - 1].transform))
        {
            DebugLog.LogWarning("ShowLoading not happen on the top layer");
        }
		ShowLoading() ;

    }
    /// <summary>
    /// Sets m_bInLoading before the load so repeated calls return at once. If the flag was cleared
    /// by the time the prefab arrives, nothing is created or counted.
    /// </summary>
    private void ShowLoading()
    {
		if(m_bInLoading)
			return ;

		m_bInLoading = true ;
		ResourceSystem.Load("GUI/CommonWindows/LoadingUI", delegate(UnityEngine.Object prefab)
		{
			if(m_bInLoading == false)
			{
				return ;
			}
			s_LoadOK = s_LoadOK + 1;
        	m_pobjLoadingUI = UnityEngine.Object.Instantiate(prefab) as GameObject;
        	m_pobjLoadingUI.transform.parent = m_pobjUICamera.transform;
        	m_pobjLoadingUI.transform.localScale = Vector3.one;
        	m_pobjLoadingUI.transform.localPosition = new Vector3(0,0,(int)UISystem.Layer.Layer_Loading);
        	m_pobjLoadingUI.transform.localEulerAngles = Vector3.zero;
        	s_loadingTyp = true;
		});
    }

    /// <summary>
    /// Delays layer creation so the overlay can fade in first. The null callback makes CreateLayer
    /// settle the count through OnLoadOK when the layer already exists or its prefab is missing.
    /// </summary>
    IEnumerator WaitExecution(float waitTime, string path)
    {
        yield return new WaitForSeconds(waitTime);

        CreateLayer(path, null);
    }
    /// <summary>
    /// Every call counts one request. The first creates the overlay, fades it in over 0.2 s and
    /// creates the layer after 0.2 s. Later calls, while the overlay exists, wait for the delay
    /// returned by its LoadingUI.OnShortLoadOver. Example: two quick CreateLayer(path) calls raise
    /// s_LoadOK to 2, so the first OnLoadOK only lowers it to 1 and the overlay stays until the
    /// second.
    /// </summary>
    void ShowLoading2(string path)
    {
        ResourceSystem.Load("GUI/CommonWindows/LoadingUI", delegate(UnityEngine.Object prefab)
        {

            s_LoadOK = s_LoadOK + 1;

            if (m_bInLoading == false)
            {
                m_pobjLoadingUI = UnityEngine.Object.Instantiate(prefab) as GameObject;
                m_pobjLoadingUI.transform.parent = m_pobjUICamera.transform;
                m_pobjLoadingUI.transform.localScale = Vector3.one;
                m_pobjLoadingUI.transform.localPosition = new Vector3(0, 0, (int)UISystem.Layer.Layer_Loading);
                m_pobjLoadingUI.transform.localEulerAngles = Vector3.zero;

                m_bInLoading = true;
                TweenAlpha p = TweenAlpha.Begin(m_pobjLoadingUI, 0.2f, 1);
                p.from = 0;
                s_loadingTyp = false;
                // Coroutines run on the UICamera component because this class is not a
                // MonoBehaviour.
                m_pobjUICamera.StartCoroutine(WaitExecution(0.2f, path));
            }
            else
            {
                LoadingUI loadingUI = m_pobjLoadingUI.GetComponent<LoadingUI>();

                m_pobjUICamera.StartCoroutine(WaitExecution(loadingUI.OnShortLoadOver(), path));
            }
        });
    }

    /// <summary>
    /// Settles one overlay request. Example: 2 becomes 1 and returns; the next call takes 1 to 0
    /// and continues; a call at 0 goes to -1 and is clamped back to 0.
    /// </summary>
    public void OnLoadOK(GameObject pobjLayer)
    {
        if (m_bInChanging)
        {
            return;
        }

        s_LoadOK = s_LoadOK - 1;
        if (s_LoadOK <= 0)
        {
            s_LoadOK = 0;
        }
        else
        {
            return;
        }

        // The layer is shown only when pobjLayer lies inside the top layer. Null or another layer
        // skips this step, but the overlay is still removed.
        if (pobjLayer != null && pobjLayer.transform.IsChildOf(m_listLayers[m_listLayers.Count - 1].transform))
        {
            // Hide all other layers
            for (int i = 0; i < m_listLayers.Count - 1; ++i)
            {
                HideLayer(m_listLayers[i]);
            }
            // Show this layer
            ShowLayer(m_listLayers[m_listLayers.Count - 1]);
        }

        if (m_bInLoading && m_pobjLoadingUI != null)
        {

            // When LoadingUI.s_isDestroy is false, the overlay is removed at once. Otherwise Wait
            // fades it out first, and m_bInLoading stays true until Wait ends.
            if (LoadingUI.s_isDestroy == false)
            {
                m_bInLoading = false;
                UnityEngine.Object.Destroy(m_pobjLoadingUI);
                m_pobjLoadingUI = null;
            }
            else
            {
                UIPanel Alpha = m_pobjLoadingUI.GetComponent<UIPanel>();//渐隐的时间不确定，因此将等待该时间和渐隐的时间。
                // Remaining fade-in time. The fade-in goes from alpha 0 to 1 in 0.2 s, so at alpha
                // 0.75 the wait is (1 - 0.75) * 0.2 = 0.05 s.
                float time = (1 - (Alpha.alpha)) * 0.2f;
                m_pobjUICamera.StartCoroutine(Wait(time));
            }
        }
    }

    /// <summary>
    /// Tweens the overlay's alpha from 1 to 0 over 0.5 s.
    /// </summary>
    private void FadeOutLoadingUI()
    {
        if (m_pobjLoadingUI != null)
        {
            TweenAlpha p = TweenAlpha.Begin(m_pobjLoadingUI, 0.5f, 0);
            p.from = 1;
        }
    }

    /// <summary>
    /// Waits out the fade-in, fades out over 0.5 s, then destroys the overlay and clears the flag.
    /// Until then, ShowLoading returns early.
    /// </summary>
    IEnumerator Wait(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        
        FadeOutLoadingUI();

        yield return new WaitForSeconds(0.5f);

        UnityEngine.Object.Destroy(m_pobjLoadingUI);
        m_bInLoading = false;
        m_pobjLoadingUI = null;
    }

    /// <summary>
    /// Sends to every receiver under the main UI root only, not the Debug or Profiler roots. A
    /// missing receiver is not an error.
    /// </summary>
    public void BroadcastMessage(string function, object param)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't BroadcastMessage when changing scene hasn't finished");
            return;
        }

        if(m_pobjUIRoot != null)
            m_pobjUIRoot.BroadcastMessage(function, param, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Same as above, without a parameter.
    /// </summary>
    public void BroadcastMessage(string function)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't BroadcastMessage when changing scene hasn't finished");
            return;
        }

        if(m_pobjUIRoot != null)
            m_pobjUIRoot.BroadcastMessage(function, SendMessageOptions.DontRequireReceiver);
    }
}
