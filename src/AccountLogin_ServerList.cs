/*
 * Shows a selectable list of game servers built from one of three sources: the GameServer list
 * passed in by the registration screen, SPP's server list, or the Master list on UC and KY. Each
 * Init variant clears the grid, adds one element per server and then repositions the grid. An
 * element is marked when its id equals m_strSelectID, so SetSelect has to run before Init for the
 * mark to appear. A click updates the selection and broadcasts SetSelect. On UC, OK also logs in
 * through Master.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Text;
using Evbebex.Renbemex;


public class AccountLogin_ServerList : MonoBehaviour
{
	/// <summary>
	/// Compared with each id in AddServer. Set by SetSelect or by a click.
	/// </summary>
	private string m_strSelectID = string.Empty;
	
	public GameObject m_objServerElement;
	public UIGrid m_objGrids;
	
	private void Start()
	{
		UISprite[] UIs = gameObject.transform.GetComponentsInChildren<UISprite>();

		foreach (UISprite obj in UIs)
		{
			if (obj.atlas.name != "ui_text")
				continue;
			
			obj.MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// Outside SPP, only UC and KY build a list here; other platforms wait for the opener to call
	/// Init.
	/// </summary>
	void OnLoad(UISystem.LoadOperation op)
	{
		
		if(GameClient.Instance.isSpp)
		{
			SPPInit();
		}
		else
		{
			if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC) || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY) )
				MasterInit();
		}
	}
	
	public void ClearServer()
	{
	}
	
	public void SetSelect(string id)
	{
		m_strSelectID = id;
	}
	
	public void Init(List<GameServer> gameServers)
	{
		//删除游戏服务器列表
		for (int i = 0; i < m_objGrids.transform.childCount; ++i)
		{
			GameObject.Destroy(m_objGrids.transform.GetChild(i).gameObject);
		}
		
		// Destroy takes effect only at the end of the frame, so detaching empties the grid at once
		// and keeps the old elements out of the reposition.
		m_objGrids.transform.DetachChildren();
		
		// A null list leaves the grid empty.
		for (int i= 0; gameServers != null && i < gameServers.Count; i++)
		{
			AddServer(i, gameServers[i].gsId, gameServers[i].gsName);
		}
		
		m_objGrids.repositionNow = true;
	}
	
	public void SPPInit()
	{
		for (int i = 0; i < this.m_objGrids.transform.childCount; ++i)
		{
			GameObject.Destroy(m_objGrids.transform.GetChild(i).gameObject);
		}
		
		m_objGrids.transform.DetachChildren();
		
		LitJson.JsonData servers = Renbemex.SPP.m_serverlist_data["serverlist"];
		
		for (int i= 0; i < servers.Count; i++)
		{
			AddServer(i, servers[i]["ServerId"].ToString(), servers[i]["ServerName"].ToString());
		}
		
		m_objGrids.repositionNow = true;
	}
	
	public void MasterInit()
	{
		for (int i = 0; i < this.m_objGrids.transform.childCount; ++i)
		{
			GameObject.Destroy(m_objGrids.transform.GetChild(i).gameObject);
		}
		
		m_objGrids.transform.DetachChildren();
		
		LitJson.JsonData servers = Master.masterServerListInfo;
		
		for (int i= 0; i < servers.Count; i++)
		{
			AddServer(i, servers[i]["GS_ID"].ToString(), servers[i]["GS_NAME"].ToString());
		}
		
		m_objGrids.repositionNow = true;
	}
	
	public void AddServer(int index, string id, string name)
	{
		GameObject serverElement = Instantiate(m_objServerElement) as GameObject;
		serverElement.transform.parent = m_objGrids.transform;
		// Position and scale are reset after parenting, so each element starts at the grid origin
		// at unit scale until the grid repositions it. The index is used only in the name.
		serverElement.transform.localPosition = Vector3.zero;
		serverElement.transform.localScale = Vector3.one;
		serverElement.name = "ServerElement_" + index;
		
		LoginServerElement obj = serverElement.GetComponent<LoginServerElement>();
		obj.setServer(index, id, name, id.Equals(this.m_strSelectID));
	}
	
	private void OnClickServerElement(string id)
	{
		m_strSelectID = id;
		//还需要告诉上次窗口，否则确定按钮还记得以前的数据
		BroadcastMessage("OnSelectServer", m_strSelectID, SendMessageOptions.DontRequireReceiver);
		// AccountLogin_Register has a matching public SetSelect(string), which moves its default
		// server to the clicked id.
		UISystem.Instance.BroadcastMessage("SetSelect", m_strSelectID);
	}
	
	/// <summary>
	/// Acts only on UC. It picks the entry with the selected id, or the last one if ids repeat, or
	/// null if none matches, and stores it with the saved Master_User JSON. It then runs Pselect
	/// and GameServerLogin in sequence. A Status other than 1 or a failed login ends loading with
	/// an error; success opens the nickname layer.
	/// </summary>
	private void OnClickOk()
	{
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC) )
		{
			LitJson.JsonData pp = null;
				 
			LitJson.JsonData servers = Master.masterServerListInfo;
			
			for( int i = 0; i < servers.Count; i++ )
			{
				if(servers[i]["GS_ID"].ToString().Equals(m_strSelectID))
				{
					pp = servers[i];
				}
			}
			
			
			
			string userjsondata = PlayerPrefs.GetString("Master_User",string.Empty);
			
			LitJson.JsonData divideJsonData = LitJson.JsonMapper.ToObject(userjsondata);
			
			UserPassportData.writeMaster(divideJsonData,pp);
		
			Master.Pselect(delegate(Response retPselect)
			{
				DebugLog.Log("GameClient.Instance.MLogin.Pselect bak");
				
				if( !retPselect.Status.Equals(1) )
				{
					DebugLog.Log("!retPselect.Success");
					//失败
					UISystem.Instance.OnLoadOK(this.gameObject);
					
					//MessageBox 通讯错误
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
					{
						Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
						msgBox.Init("http_io", "dialog_sclose");
						
					});
				}
				else
				{
				    DebugLog.Log("   -- retPselect.Success");
				
					//登录
					GameServerLogin.Login(delegate(Response retMpLogin)
					{
						DebugLog.Log("GameClient.Instance.MLogin.MpLogin bak");
							
						if(!retMpLogin.Success)
						{
							//失败
							UISystem.Instance.OnLoadOK(this.gameObject);
							
							//MessageBox 通讯错误
							UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
							{
								Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
								msgBox.Init("http_io", "dialog_sclose");
							});
						}
						else{
							//成功
							UISystem.Instance.OnLoadOK(this.gameObject);
					
							UISystem.Instance.CreateLayer("LoginRegister/SetNickUI");
						}
						
					});
				}
				
				
			});
		}
		
	}
	
	private void OnReturn()
	{
    	UISystem.Instance.Backward(this.gameObject);
	}
	
}
