/*
 * Sets up one level button of a stage from the player's star count, and SetLevel must run first.
 * Init removes the finish mark unless the stars exceed the level, greys levels above the stars,
 * and enables clicks only when they are equal.
 */
using UnityEngine;

public class ButtonBattle : MonoBehaviour
{
	public UISprite					m_pobjBackground;
	
	public UILabel					m_pobjOption;

	public GameObject				m_pobjFinish;
		
	int m_n32Level;

	public void SetLevel(int n32Level)
	{
		m_n32Level = n32Level;
	}
	
	public void Init(MapDataBase.StageData stageData, int n32Star)
	{
		MapDataBase.Level pobjLevel = stageData.GetLevel(m_n32Level);
		
		if (n32Star <= m_n32Level)
		{
			Destroy(m_pobjFinish.gameObject);
		}
		
		if (n32Star < m_n32Level)
		{
			m_pobjBackground.spriteName = "grey_bk";
		}
		if (n32Star == m_n32Level)
		{
			collider.enabled = true;
		}
		else
		{
			collider.enabled = false;
		}
		m_pobjOption.text = pobjLevel.AchievementText;
	}
}
