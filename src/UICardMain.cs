/*
 * Owns the row of card slots and tracks which slot holds each card. Start locks every slot and
 * gives each its index. setMaxEquipNum then unlocks the first slots, locks the rest and may play
 * an unlock effect. EquipCard and UnEquipCard fill and clear slots through an id-to-index map.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICardMain : MonoBehaviour 
{
    private int m_n32MaxEquipNum = 0;
    public UICardGroupElement[] m_UICardGroupElements;
    /// <summary>
    /// Maps a card id to the slot index it was placed in, so UnEquipCard can find it.
    /// </summary>
    private Dictionary<string, int> m_dicEquipRunes = new Dictionary<string, int>();
    private Effect m_pobjChapterEffect = null;

	void Start () 
    {
        for (int i = 0; i < m_UICardGroupElements.Length; ++i)
        {
            m_UICardGroupElements[i].setLock(true);
            m_UICardGroupElements[i].Pos = i;
        }
	}

    public void EquipCard(string id)
    {
        for (int i = 0; i < m_UICardGroupElements.Length; ++i)
        {
            // Fills the first slot that is unlocked and empty, in array order.
            if (!m_UICardGroupElements[i].IsLock && !m_UICardGroupElements[i].IsEquipRune)
            {
                m_UICardGroupElements[i].setCardID(id);
                m_dicEquipRunes[id] = i;
                return;
            }
        }
        // No free slot: nothing is placed and the map is unchanged.
        DebugLog.LogWarning("UICardMain->EquipRune err...." + id);
    }

    public void UnEquipCard(string id)
    {
        if (m_dicEquipRunes.ContainsKey(id))
        { 
            m_UICardGroupElements[m_dicEquipRunes[id]].setCardID(null);
        }
        else
        {
            DebugLog.LogError("UICardMain->UnEquipRune err....");
        }
    }

    public void setMaxEquipNum(int num, int nextLevel)
    {
        m_n32MaxEquipNum = num;
        // Clamps to the slot count: num 7 with 5 slots gives end 5; num 3 gives end 3, so slots 3
        // and 4 stay locked.
        int end = num > m_UICardGroupElements.Length ? m_UICardGroupElements.Length : num;
        for (int i = 0; i < end; i++)
        {
            if (m_UICardGroupElements[i].IsLock)
            {
                m_UICardGroupElements[i].SetEmptyCard();
            }
        }
        // The unlock effect is considered only when the player's level has risen since the last
        // recorded level.
        if (end > 0 && UserData.Instance.m_n32TagLevel_Card < UserData.Instance.Info.Level)
        {
        int levelSlot = UserInfo.CardSlotThatLevel(UserData.Instance.Info.Level -1);
			// The effect plays only when the slot count for the previous level differs from num,
			// and it is attached to the last unlocked slot.
			if (levelSlot != num) {
				Effect.Create("Misc/Unlock", delegate(Effect effect) {
					m_pobjChapterEffect = effect;
					m_pobjChapterEffect.transform.parent = m_UICardGroupElements[end - 1].transform;
					m_pobjChapterEffect.transform.localPosition = Vector3.zero;
					m_pobjChapterEffect.transform.localScale = Vector3.one;
					m_pobjChapterEffect.SetCallback(() => {
						DestroyEffect();
					});
				});
			}
        }
		// Recording the level keeps later calls at the same level from replaying the effect.
		UserData.Instance.m_n32TagLevel_Card =  UserData.Instance.Info.Level;
        if (end < m_UICardGroupElements.Length)
        {
            for (int i = end; i < m_UICardGroupElements.Length;i++ )
            {
                m_UICardGroupElements[i].setLock(true);
            }
            // The first locked slot shows the level that unlocks it.
            m_UICardGroupElements[end].SetNextLevel(nextLevel);
        }
    }

	private void DestroyEffect()
	{
	    // Guard so a repeated callback does nothing.
	    if (m_pobjChapterEffect == null) return;
	    GameObject.Destroy(m_pobjChapterEffect.gameObject);
	    m_pobjChapterEffect = null;
	}
    /// <summary>
    /// Locks every slot; the id-to-index map is left as it is.
    /// </summary>
    public void cleanEquipCards()
    {
        for (int i = 0; i < m_UICardGroupElements.Length; ++i)
        {
            m_UICardGroupElements[i].setLock(true);
        }
    }
}
