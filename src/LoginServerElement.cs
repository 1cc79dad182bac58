/*
 * One selectable row in a server list. setServer stores the index and id, shows the name, and
 * selects the row when asked. Clicking an unselected row sends its id upward as
 * OnClickServerElement, and OnSelectServer sets the selected flag by comparing ids.
 */
using UnityEngine;

public class LoginServerElement : MonoBehaviour {

	public UISprite m_sprBackground;
	public UILabel m_labelServerName;
	
	private bool m_bIsSelect = false;
	private int m_n32Index = -1;
	private string m_strID = string.Empty;
	
	void Start() {
			UISprite[] uis = gameObject.transform.GetComponentsInChildren<UISprite>();
			foreach (UISprite sp in uis)
			{
					if (sp.atlas.name != "ui_text") continue;
					sp.MakePixelPerfect();
			}
	}

	public void setServer(int index, string id, string name, bool isSelect) {
		m_n32Index = index;
		m_strID = id;
		m_labelServerName.text = name;
		if (isSelect) {
			OnSelectServer(m_strID);
		}
	}

	void OnClick() {
			if (!m_bIsSelect) {
				SendMessageUpwards("OnClickServerElement", m_strID);
			}
	}

	void OnSelectServer(string id) {
		if(id.Equals(m_strID)){
			m_bIsSelect = true;
			m_sprBackground.spriteName = "itembox";
		} else {
			m_bIsSelect = false;
			m_sprBackground.spriteName = "itembox";
		}
	}
}
