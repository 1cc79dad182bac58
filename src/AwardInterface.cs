/*
 * Shows the player's pending award records and claims them all at once. OnLoad marks the layer
 * busy and requests the list; OnAckGetAwards ends loading, backs out on error, builds one row per
 * entry under the grid while summing coins, gems and tickets by type, then lays out the grid.
 * OnClickReceive asks the server to pay out, and OnAckReceive adds the sums gathered at load time
 * to the local user data. The receive step therefore relies on the list having been loaded first.
 */
using UnityEngine;
using LitJson;

public class AwardInterface : MonoBehaviour
{
	public UIGrid m_objGrids;
	public GameObject m_objAwardRecordPrefab;
	public UILabel m_labelCount;		// 显示目前已有多少条礼金记录
	
	string m_strCash;
	GameObject[] m_objRecords;			// 所有的礼金记录
	int m_n32Coins;
	int m_n32Gem;
	int m_n32Ticket;

	void OnLoad(UISystem.LoadOperation op) {
		op.bInLoading = true;
			HttpClient.Instance.Request("user.php?do=GetUserSalary", null, OnAckGetAwards);
	}
	
	void OnAckGetAwards(Response res)
	{		
			UISystem.Instance.OnLoadOK(gameObject);
			if (res.NetError || !res.Success)
			{
					UISystem.Instance.Backward(gameObject);
					return;
			}

			// The array is sized to the full list, so the entries skipped below stay null and
			// indices still match the server list.
			m_objRecords = new GameObject[res.Data["SalaryInfos"].Count];
			for (int i = 0; i < res.Data["SalaryInfos"].Count; i++)
			{
					if (res.Data["SalaryInfos"][i]["AwardType"].ToString() == "7")
					{
						continue;
					}

					m_objRecords[i] = Instantiate(m_objAwardRecordPrefab) as GameObject;
					m_objRecords[i].transform.parent = m_objGrids.transform;
                m_objRecords[i].transform.localPosition = Vector3.zero;
                m_objRecords[i].transform.localScale = Vector3.one;
					// The row name is zero-padded to five digits, such as 00003 for index 3, so
					// names sort in list order.
					m_objRecords[i].name = i.ToString("00000");
					
					// Type 1 adds to coins, 2 to gems and 3 to tickets. Any other type still gets
					// a row but adds to no sum.
					if (res.Data["SalaryInfos"][i]["AwardType"].ToString() == "1")
					{
							m_n32Coins += int.Parse(res.Data["SalaryInfos"][i]["AwardValue"].ToString());
					}
					else if (res.Data["SalaryInfos"][i]["AwardType"].ToString() == "2")
					{
							m_n32Gem += int.Parse(res.Data["SalaryInfos"][i]["AwardValue"].ToString());
					}
					else if (res.Data["SalaryInfos"][i]["AwardType"].ToString() == "3")
					{
							m_n32Ticket += int.Parse(res.Data["SalaryInfos"][i]["AwardValue"].ToString());
					}
					m_objRecords[i].GetComponent<AwardPrefab>().Init(res.Data["SalaryInfos"][i]);
			}
			
			m_objGrids.Reposition();
			
			m_labelCount.text = res.Data["SalaryInfos"].Count.ToString() + "/50";
	}

	void OnClickReceive()
	{
		HttpClient.Instance.Request("user.php?do=AwardSalary",  null, OnAckReceive);
		UISystem.Instance.ShowLoading(gameObject);
	}
	
	void OnAckReceive(Response res)
	{
			UISystem.Instance.OnLoadOK(gameObject);
			if (res.NetError || !res.Success)
			{
					return;
			}
			
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
					Alpha_MsgBox pobjMsgBox = layer.GetComponent<Alpha_MsgBox>();
					pobjMsgBox.Init("award_success", "dialog_sclose");
					pobjMsgBox.SetCallback(click);
			});
			
			// The gem sum goes into the Cash field. A sum of zero leaves its field unchanged.
			UserData.Instance.Info.SalaryCount = 0;
			if (m_n32Coins != 0)
			{
					UserData.Instance.Info.Coins += m_n32Coins;
			}
			
			if (m_n32Gem != 0)
			{
					UserData.Instance.Info.Cash += m_n32Gem;
			}
			
			if (m_n32Ticket != 0)
			{
					UserData.Instance.Info.Ticket += m_n32Ticket;
			}
	}
	
	void click(int ret) 
	{
			OnClickBack();
	}
	
	void OnClickBack()
	{
			UISystem.Instance.Backward(gameObject);
	}
}
