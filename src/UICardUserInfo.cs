/*
 * Fills the player-profile panel's labels from UserData through write-only properties that format
 * values into UI labels. updateUserInfo sets name, remaining experience, stats, level, server name
 * and avatar. updateAck sets the default deck's number, attack and energy.
 */
using UnityEngine;

public class UICardUserInfo : MonoBehaviour 
{
    public UILabel m_uilabHeroName;
    public UILabel m_uilabExpNum;
    public UISprite m_uisprExpRed;
    public UILabel m_uilabHP;
    public UILabel m_uilabCost;
    public UILabel m_uilabGroupID;
    public UILabel m_uilabAck;
    public UILabel m_uilabEnergy;
    public UILabel m_uilabServerName;
    public UILabel m_uilabLevel;
    public UITexture m_uitexHeadImg;

    void Awake()
    {
    }

	public void updateUserInfo()
	{
        UserInfo userInfo = UserData.Instance.Info;

		HeroName = userInfo.NickName;
		// Shows experience still needed: NextExp 500 and Exp 320 display 180.
		ExpNum = userInfo.NextExp - userInfo.Exp;
		Hp = userInfo.HP;
		Cost = userInfo.LeaderShip;
		Energy = userInfo.Energy;

		Level = userInfo.Level;

        if (GameClient.Instance.isSpp)
        {
            ServerName = Renbemex.SPP.ServerName;
        }
        else
        {
            ServerName = UserPassportData.ServerName;
        }

		// Avatar variant index: 0 for male, 1 otherwise.
		HeadTexID(userInfo.Avatar, userInfo.isMale? 0 : 1);
	}

    public void updateAck()
    {
        UserInfo userInfo = UserData.Instance.Info;

        string[] arrCardGroups = UserData.Instance.CardGroup.GetUserCardGroupIDs();
        for (int i=0;i<arrCardGroups.Length;++i)
        {
            if (arrCardGroups[i] == userInfo.DefaultGroup)
            {
                // Group number is the 1-based position of the default group in the list; if it is
                // not found, the group labels keep their old values.
                GroupID = i+1;
                Attack = UserData.Instance.CardGroup.GetAttack(arrCardGroups[i]);
                // Overwrites the energy that updateUserInfo set from the user info with the deck's
                // energy.
                Energy = UserData.Instance.CardGroup.GetEnergy(arrCardGroups[i]);
                break;
            }
        }

        if (GameClient.Instance.isSpp)
        {
            ServerName = Renbemex.SPP.ServerName;
        }
        else
        {
            ServerName = UserPassportData.ServerName;
        }

    }
    public string HeroName { set { m_uilabHeroName.text = value; } }
    public int ExpNum { set { m_uilabExpNum.text = value.ToString(); } }
    public float ExpVal { set { m_uisprExpRed.fillAmount = value; } }
    public int Hp { set { m_uilabHP.text = value.ToString(); } }
    public int Cost { set { m_uilabCost.text = value.ToString(); } }
    public int GroupID { set { m_uilabGroupID.text = value.ToString(); } }
    public int Attack { set { m_uilabAck.text = value.ToString(); } }
    public int Energy { set { m_uilabEnergy.text = value.ToString(); } }
    public int Level { set { m_uilabLevel.text = value.ToString(); } }
    public string ServerName { set { m_uilabServerName.text = value; } }

    public void HeadTexID(string id, int sex)
	{
		// Unlike the card slot, this callback does not check for a newer request, so the last load
		// to finish sets the image.
		ResourceSystem.Load(Common.GetCardHeadPath(id, sex.ToString()), delegate(UnityEngine.Object asset) { 
			m_uitexHeadImg.mainTexture = asset as Texture;
        });
	}
}
