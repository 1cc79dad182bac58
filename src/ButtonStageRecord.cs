/*
 * Shows one player's stage record entry from JSON (nickname, level and record URL) and trims its
 * star objects down to the earned count; clicking opens the battle layer and plays the record from
 * that URL.
 */
using UnityEngine;
using LitJson;

public class ButtonStageRecord : MonoBehaviour
{
    public UILabel m_pobjName;
    public UILabel m_pobjLevel;
    public GameObject[] m_pobjStars;

    private string m_strUrl;

    public void Init(JsonData data, int starCount)
    {
        m_pobjName.text = data["NickName"].ToString();
        m_pobjLevel.text = "LV." + data["Level"].ToString();
        // The client's Param string is appended to the record URL.
        m_strUrl = data["Url"].ToString() + GameClient.Instance.Param;

        // Clamp, then destroy from the end; with 3 stars and starCount 1, indices 2 and 1 are
        // destroyed and index 0 stays.
        if(starCount > m_pobjStars.Length)
            starCount = m_pobjStars.Length;
        for (int i = m_pobjStars.Length - 1; i >= starCount; --i)
        {
            Destroy(m_pobjStars[i]);
        }
    }

    private void OnClick()
    {
        UISystem.Instance.CreateLayer(
            "Battle/BattleGround",
            delegate(GameObject layer)
            {
                BattleGround pScript = layer.GetComponent<BattleGround>();
                pScript.StartStageRecord(m_strUrl, null);
            });
    }
}
