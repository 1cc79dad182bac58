/*
 * Runs the character creation screen, with a nickname field, a male or female choice and, for chs,
 * a random name button. OnLoad loads three name tables in a chain, reports lost point 1, and when
 * the last table arrives ends loading and selects male. OnClickStart checks the name and posts it
 * with the sex and any invite code. OnAckEnterGame, after an extra Master.Pcheck on master builds,
 * saves loginedGame, reports lost point 2 and loads the update scene.
 */
using UnityEngine;
using LitJson;

public class SetNickInterface : MonoBehaviour
{
	public UISprite m_objWomanBackground;
	public UISprite m_objManBackground;
	public UIInput m_objName;
	public UIInput m_objCode;
	public GameObject m_objRandomButton;
	public GameObject m_objLeft;
	public GameObject m_objRight;

	public float m_fKeyboardHeight = 250.0f;
	
	JsonData m_objLastNameTable;
	JsonData m_objManNameTable;
	JsonData m_objWomanNameTable;
	
	int m_n32Sex; // 性别，0为male，1为female
	
	void OnLoad(UISystem.LoadOperation op)
	{
			m_objCode.text = string.Empty;

			if (GameClient.Instance.m_strLanguage == "chs") 
			{
				m_objRandomButton.SetActive(true);
			}

			string filename = "last_name_" + Singleton<LanguageSystem>.Instance.CurrentLanguage;
			// The three name tables load one after another. OnLoadOK and the first random name
			// wait for the last of them, so OnClickRandom never meets a table that is not there.
			ResourceSystem.Load("Language/" + filename, delegate(Object asset) {
					// If a table asset is missing, the chain ends at that step, before OnLoadOK
					// and the default selection.
					if (asset == null) return;
					TextAsset objTextAsset = asset as TextAsset;
					m_objLastNameTable = JsonMapper.ToObject(objTextAsset.text);
					Resources.UnloadAsset(objTextAsset);
					
					filename = "man_name_" + Singleton<LanguageSystem>.Instance.CurrentLanguage;
					ResourceSystem.Load("Language/" + filename, delegate(Object asset1) {
							if (asset1 == null) return;
							objTextAsset = asset1 as TextAsset;
							m_objManNameTable = JsonMapper.ToObject(objTextAsset.text);
							Resources.UnloadAsset(objTextAsset);
							
							filename = "woman_name_" + Singleton<LanguageSystem>.Instance.CurrentLanguage;
							ResourceSystem.Load("Language/" + filename, delegate(Object asset2) {
									if (asset2 == null) return;
									objTextAsset = asset2 as TextAsset;
									m_objWomanNameTable = JsonMapper.ToObject(objTextAsset.text);
									Resources.UnloadAsset(objTextAsset);

									UISystem.Instance.OnLoadOK(gameObject);
									// Selecting male runs OnClickRandom for "chs".
									OnClickMan();
							});
					});
			});

			WWWForm form = new WWWForm();
			form.AddField("LostPoint", "1"); // 统计已经创建角色
			HttpClient.Instance.Request("user.php?do=EditLostPoint", form, OnAckLostPoint);
	}

	
	void OnAckLostPoint(Response res) {
		DebugLog.Log ("Receive Lost Point ");
	}


	void Update() 
	{
		// Every frame, while the name field has focus, the panel is lifted to m_fKeyboardHeight
		// (250 by default) and the side objects are hidden. Otherwise the panel returns to y 0 and
		// they are shown again.
		Vector3 v3 = transform.localPosition;
		if (m_objName.selected) 
		{
			v3.y = m_fKeyboardHeight;
			m_objLeft.SetActive(false);
			m_objRight.SetActive(false);
		}
		else
		{
			m_objLeft.SetActive(true);
			m_objRight.SetActive(true);
			v3.y = 0;
		}
		transform.localPosition = v3;
	}
	
	void OnClickStart()
	{
			// CheckStringIllegal, given the label font, must return true for the name to be sent.
			// A false result shows the name error box and sends nothing.
			if (!Common.CheckStringIllegal(m_objName.text, m_objName.label.font))
			{
					RenbemexSDK.ShowAlphaMsgBox("login_gameNameErr");
					return;
			}

			WWWForm form = new WWWForm();
			form.AddField("NickName", m_objName.text);
			// An invite code is added only when one is stored.
			if (!string.IsNullOrEmpty(UserPassportData.Invitation))
			{
					form.AddField("InviteCode", UserPassportData.Invitation);
			}
			
			form.AddField("Sex", m_n32Sex.ToString());

			HttpClient.Instance.Request("user.php?do=EditNickName", form, OnAckEnterGame);

			UISystem.Instance.ShowLoading(gameObject);
	}
	
	void OnAckEnterGame(Response res)
	{
			UISystem.Instance.OnLoadOK(gameObject);
			if (!res.Success)
			{
					// A server rejection clears the typed name so the player enters a new one.
					m_objName.text = string.Empty;
					return;
			}
			
			if (GameClient.Instance.isMaster)
			{
					// The Pcheck result is handled inside the callback, and a failure clears the
					// name the same way.
					Master.Pcheck(delegate(Response retPcheck) {
							UISystem.Instance.OnLoadOK(gameObject);
							if (!retPcheck.Success)
							{
									m_objName.text = string.Empty;
									return;
							}

							UISystem.Instance.OnLoadOK(gameObject);
							// loginedGame marks a finished registration, and the privacy boxes in
							// the login screen check for it on later runs.
							PlayerPrefs.SetString("loginedGame", "true");
							PlayerPrefs.Save();
		
						WWWForm form = new WWWForm();
						form.AddField("LostPoint", "2"); // 统计已经保存创建角色步骤
						// The second lost point report is sent without a reply handler.
						HttpClient.Instance.Request("user.php?do=EditLostPoint", form, null);

							GameClient.Instance.LoadScene("update");
					});
			}
			else
			{
					PlayerPrefs.SetString("loginedGame", "true");
					PlayerPrefs.Save();
		
					WWWForm form = new WWWForm();
					form.AddField("LostPoint", "2"); // 统计已经保存创建角色步骤
					HttpClient.Instance.Request("user.php?do=EditLostPoint", form, null);
		
					GameClient.Instance.LoadScene("update");

					// Only this non-master path records the Register event.
					DebugLog.LogWarning("--------Register-----------");
					MATPlugins.MATtrackAction(MATPlugins.EventID.Register, 0);
			}
	}   
	
	void OnClickWoman()
	{
			// The selected sex uses its _2 background sprite and the other option uses _1.
			m_n32Sex = 1;
			m_objManBackground.spriteName = "background_male_1";
			m_objWomanBackground.spriteName = "background_female_2";
			m_objWomanBackground.MakePixelPerfect();
			m_objManBackground.MakePixelPerfect();
			if (GameClient.Instance.m_strLanguage == "chs") 
			{
					OnClickRandom();
			}
	}

	void OnClickRandom()
	{
			// The name is one random surname plus one given name from the table for the current
			// sex. Random.Range with int bounds excludes the upper bound, so a table of 10 names
			// gives indices 0 to 9.
			string strName = m_objLastNameTable["name"][Random.Range(0, m_objLastNameTable["name"].Count)].ToString();
			if (m_n32Sex == 0) // male
			{
					strName += m_objManNameTable["name"][Random.Range(0, m_objManNameTable["name"].Count)].ToString();
			}
			else
			{
					strName += m_objWomanNameTable["name"][Random.Range(0, m_objWomanNameTable["name"].Count)].ToString();
			}
			
			m_objName.text = strName;
	}
	
	void OnClickMan()
	{
			// Male is 0, and OnClickRandom reads this value to choose the given-name table.
			m_n32Sex = 0;
			m_objManBackground.spriteName = "background_male_2";
			m_objWomanBackground.spriteName = "background_female_1";
			m_objWomanBackground.MakePixelPerfect();
			m_objManBackground.MakePixelPerfect();
			if (GameClient.Instance.m_strLanguage == "chs") 
			{
					OnClickRandom();
			}
	}
}
