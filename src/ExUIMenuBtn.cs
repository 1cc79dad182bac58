/*
 * Menu button for one payment channel. Awake loads a goods-element prefab that CreateElement later
 * instantiates, and Init gives the button its Index and pay ID. SetMenuSelect swaps the sprite by
 * comparing an index with its own, and a click sends that Index upward to one of two handlers
 * chosen by the channel string.
 */
using UnityEngine;
using System;

public class ExUIMenuBtn : MonoBehaviour {
	public UISprite		m_btnSprite;
	public string		m_strID;
	public string		m_strChannel;
	public string m_strNormalSprite = "button_rect_cyan";

	
	public string m_strSelectSprite = "button_rect_blue";
	
	private bool		m_bIsSelect = false;
	
	public GameObject m_ElementObj;
	
	private int m_n32Index = -1;
	
	void Awake(){
		
		var path = "GUI/Store/RechargeGoods";
		if(GameClient.Instance.m_strLanguage == "ru"){
			path = "GUI/Store/RechargeGoods_ru";
		}
		ResourceSystem.Load(path,delegate(UnityEngine.Object prefab) {
			// CreateElement instantiates this field, so it must not be called before this load
			// callback has run.
			m_ElementObj = prefab as GameObject;
		});
	}
	
	// Use this for initialization
	public void Init (int index , string id) {
		m_n32Index = index;
		m_strID = id ;
		// Prefixes the index to the current name; ExUIMenuGroups renames first, so Index 0 on
		// channel UCPAY ends up named 00UCPAY.
		name = m_n32Index.ToString() + name;
	}
	
	public GameObject CreateElement(GoodsData parameter) {
	    GameObject element = GameObject.Instantiate(m_ElementObj) as GameObject;
		element.SendMessage("InitGoods",parameter,SendMessageOptions.DontRequireReceiver);
		return element;
	}
	
	public void SetMenuSelect(int index){
			m_bIsSelect = index == m_n32Index;
			if(index == m_n32Index)
			{
				m_btnSprite.spriteName = m_strSelectSprite;
			}
			else
			{
				m_btnSprite.spriteName = m_strNormalSprite;
			}
	}
	
	void OnClick(){
			if(m_strChannel == "ALIPAY")
			{
				SendMessageUpwards("OnClickALIMenu",m_n32Index,SendMessageOptions.RequireReceiver);
			}else{
				SendMessageUpwards("OnClickMenu",m_n32Index,SendMessageOptions.RequireReceiver);
			}
	}

	public bool  IsSelect{

			get{
				return m_bIsSelect;
			}
			
	}
	
	public string PayChannel{
		get{
			return m_strChannel;
		}
	}
	
	public string PayID{
		get{
			return m_strID;
		}
	}
	
	public int Index{
		get{
			return m_n32Index;
		}
	}
}
