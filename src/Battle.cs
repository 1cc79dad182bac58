/*
 * Fighter holds one side's hero HP and cards, parsed from player data. BattleRecordPlayer steps
 * through a record's rounds and their "Opps", waiting m_fOpInterval before each operation, and
 * passes each one to the static Action.S_Action. Action.Do changes the waits, states, HP or attack
 * of the card on whichever fighter owns the uuid, then refreshes both fighters, and each refresh
 * rebuilds that fighter's hand views from scratch. In a manual round, ActiveManualOp makes ready
 * cards clickable, ToggleCard flips their Selected flag, and ManualCards lists the selected ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// One side of a battle: the hero's HP and the cards in the deck, waiting in hand, on the field
/// or dead. Player data is {"NickName", "HP", "Cards": [{"UUID", "CardId", "Attack", "HP",
/// "Wait"}], "Runes": [{"UUID", "RuneId"}]}.
/// </summary>
public class Fighter : MonoBehaviour
{
    public enum CardState
    {
        Deck,
        Waiting,
        Battle,
        Dead,
    }

    public class Card
    {
        public string UUID;
        public string CardId;
        public int Attack;
        public int HP;
        public int Wait;
        public CardState State = CardState.Deck;
        /// <summary>
        /// Starts true, so a ready card is sent unless the player unticks it.
        /// </summary>
        public bool Selected = true;
    }

    public UILabel m_labelName;
    public UILabel m_labelHP;
    public UILabel m_labelWaiting;
    public UILabel m_labelBattle;
    /// <summary>The hand: one card object a waiting card, clickable while a manual round is open.</summary>
    public UIGrid m_pobjHand;
    public GameObject m_pobjCardPrefab;

    private int m_n32HP;
    private bool m_bManualOp = false;
    private List<Card> m_listCards = new List<Card>();

    public void Init(JsonData player)
    {
        // Clearing first means a second Init replaces this side's cards instead of adding to them.
        m_listCards.Clear();
        m_labelName.text = player["NickName"].ToString();
        m_n32HP = int.Parse(player["HP"].ToString());
        for (int i = 0; i < player["Cards"].Count; i++)
        {
            JsonData data = player["Cards"][i];
            Card card = new Card();
            card.UUID = data["UUID"].ToString();
            card.CardId = data["CardId"].ToString();
            card.Attack = int.Parse(data["Attack"].ToString());
            card.HP = int.Parse(data["HP"].ToString());
            card.Wait = int.Parse(data["Wait"].ToString());
            m_listCards.Add(card);
        }
        Refresh();
    }

    public Card GetCard(string uuid)
    {
        // Returns the first card with that UUID, or null when this side has none.
        return m_listCards.Find(c => c.UUID == uuid);
    }

    public int HP
    {
        get { return m_n32HP; }
        // The setter redraws, so a change such as Action's hero.HP += value shows at once.
        set { m_n32HP = value; Refresh(); }
    }

    /// <summary>Cards in hand whose wait is over: the ones a manual round can send.</summary>
    public List<Card> NeedEjectCards()
    {
        // Any wait of zero or below counts as over, so a negative wait also makes a card ready.
        return m_listCards.FindAll(c => c.State == CardState.Waiting && c.Wait <= 0);
    }

    /// <summary>The ready cards the player keeps selected, as "uuid_uuid".</summary>
    public string ManualCards
    {
        get
        {
            List<string> ids = new List<string>();
            foreach (Card card in NeedEjectCards())
            {
                if (card.Selected)
                {
                    ids.Add(card.UUID);
                }
            }
            // For example, if the ready cards are u1 (selected), u2 (not) and u5 (selected), this
            // gives "u1_u5"; with nothing selected it gives an empty string.
            return string.Join("_", ids.ToArray());
        }
    }

    public void ActiveManualOp(bool active)
    {
        m_bManualOp = active;
        Refresh();
    }

    void OnClickCard(GameObject card)
    {
        // Refresh names each hand view after its card's UUID, so the clicked object's name is the
        // uuid.
        ToggleCard(card.name);
    }

    /// <summary>While a manual round is open, a ready card is picked or put back.</summary>
    public void ToggleCard(string uuid)
    {
        Card card = GetCard(uuid);
        // Ignored outside a manual round, for an unknown uuid, and for a card that is not waiting
        // with its wait over.
        if (!m_bManualOp || card == null || !NeedEjectCards().Contains(card))
        {
            return;
        }
        card.Selected = !card.Selected;
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.ClickWaitingCard);
        Refresh();
    }

    public void Refresh()
    {
        m_labelHP.text = "HP " + m_n32HP;
        List<string> field = new List<string>();
        int waiting = 0;
        for (int i = 0; i < m_pobjHand.transform.childCount; i++)
        {
            // Destroy only takes effect after the current frame, so the old views are also
            // detached below to keep them out of this frame's Reposition.
            Destroy(m_pobjHand.transform.GetChild(i).gameObject);
        }
        m_pobjHand.transform.DetachChildren();
        foreach (Card card in m_listCards)
        {
            if (card.State == CardState.Battle)
            {
                field.Add(Describe(card));
            }
            if (card.State != CardState.Waiting)
            {
                continue;
            }
            waiting++;
            // This is the same test NeedEjectCards uses, and only ready cards show the [x] or [ ]
            // mark.
            bool ready = m_bManualOp && card.Wait <= 0;
            GameObject view = Instantiate(m_pobjCardPrefab) as GameObject;
            view.transform.parent = m_pobjHand.transform;
            view.transform.localPosition = Vector3.zero;
            view.transform.localScale = Vector3.one;
            view.name = card.UUID;
            view.GetComponentInChildren<UILabel>().text = Describe(card) + " wait " + card.Wait + (ready ? (card.Selected ? " [x]" : " [ ]") : string.Empty);
            // Only ready cards keep a collider, so only they can be clicked.
            view.GetComponent<Collider>().enabled = ready;
            view.GetComponent<UIButtonMessage>().target = gameObject;
        }
        m_pobjHand.Reposition();
        m_labelWaiting.text = "hand " + waiting;
        m_labelBattle.text = string.Join(" | ", field.ToArray());
    }

    private static string Describe(Card card)
    {
        CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(card.CardId);
        // A card whose id is not in the table falls back to the raw id; for example, uuid u7 with
        // id c3, attack 5 and HP 10 gives "u7 c3 5/10".
        return card.UUID + " " + (info != null ? info.CardName : card.CardId) + " " + card.Attack + "/" + card.HP;
    }
}

/// <summary>
/// Plays a battle record round by round, one operation at a time, then tells the battle screen
/// (OnPlayerFinish). The guides pause and resume it through its wrapper.
/// </summary>
public class BattleRecordPlayer : MonoBehaviour
{
    private class PlayerWrapper : IUIWrapper
    {
        public bool m_bPaused = false;
        public BattleRecordPlayer m_pobjPlayer;

        public void Pause() { m_bPaused = true; }
        public void Resume() { m_bPaused = false; }
        public bool IsPaused() { return m_bPaused; }
        /// <summary>
        /// Lets a guide step pick or put back an attacker card by its uuid, under the same rules as
        /// a click.
        /// </summary>
        public void Control(string msg) { m_pobjPlayer.GetComponent<BattleGround>().m_pobjAttacker.ToggleCard(msg); }
    }

    public float m_fOpInterval = 0.3f;

    private PlayerWrapper m_pobjWrapper = new PlayerWrapper();
    private int m_n32Playing = 0;

    public IUIWrapper Wrapper
    {
        get
        {
            // The back reference is set on every read, so the wrapper handed out always points at
            // this player.
            m_pobjWrapper.m_pobjPlayer = this;
            return m_pobjWrapper;
        }
    }

    public void Play(JsonData record)
    {
        // Each run keeps the counter value it started with. For example, Play gives run 1; a later
        // Pause or Play raises the counter to 2, and run 1 stops at its next check.
        m_n32Playing++;
        StartCoroutine(Playing(record, m_n32Playing));
    }

    /// <summary>Stops the record where it is; the rest is not played.</summary>
    public void Pause()
    {
        // This ends the current run by raising the counter; it does not set the wrapper's pause
        // flag. A later Play starts its record from the first round.
        m_n32Playing++;
    }

    public void ActiveManualOp(bool active)
    {
        GetComponent<BattleGround>().m_pobjAttacker.ActiveManualOp(active);
    }

    private IEnumerator Playing(JsonData record, int playing)
    {
        for (int i = 0; record != null && i < record.Count; i++)
        {
            JsonData ops = record[i]["Opps"];
            for (int j = 0; ops != null && j < ops.Count; j++)
            {
                // The wait also comes before the first operation.
                yield return new WaitForSeconds(m_fOpInterval);
                // While a guide holds the wrapper paused, this waits frame by frame, but it stops
                // waiting if a newer run has started.
                while (m_pobjWrapper.m_bPaused && playing == m_n32Playing)
                {
                    yield return null;
                }
                if (playing != m_n32Playing)
                {
                    yield break;
                }
                Action.S_Action.Do(ops[j]);
            }
        }
        // Only a run that was not superseded reports the finish. A null or empty record reports it
        // straight away.
        if (playing == m_n32Playing)
        {
            SendMessage("OnPlayerFinish");
        }
    }
}

/// <summary>
/// Carries out one recorded operation on the two fighters: {"Opp": code, "UUID": actor,
/// "Target": card uuid, or "attacker"/"defender" for a hero, "Value": n}.
/// </summary>
public class Action : MonoBehaviour
{
    public enum OpCode
    {
        Op_CardEnter = 1,
        Op_CardWaiting = 2,
        Op_CardReduceWait = 3,
        Op_Attack = 4,
        Op_CardHPVary = 5,
        Op_HeroHPVary = 6,
        Op_CardDie = 7,
        Op_CardATVary = 8,
        Op_TidyCard = 9,
        Op_CardRevive = 10,
        Op_CardReviveToWaiting = 11,
        Op_CardReviveToBattle = 12,
        Op_CardRemoveOut = 13,
        Op_CardBanish = 14,
        Op_TargetChangeWait = 15,
        Op_RuneDisable = 16,
        Op_Trap = 17,
        OP_ThunderStorm = 18,
        Op_FrostNova = 19,
        Op_Toxic = 20,
        Op_Fear = 21,
        Op_Rend = 22,
        OP_Burning = 23,
        Op_Confuse = 24,
        Op_ClickExit = 25,
        Op_Dialogue = 26,
    }

    public static Action S_Action;

    public UILabel m_labelLog;

    private Fighter Owner(string uuid)
    {
        BattleGround battle = GetComponent<BattleGround>();
        // Any uuid the attacker does not hold is looked up on the defender, so an unknown uuid
        // yields a null card.
        return battle.m_pobjAttacker.GetCard(uuid) != null ? battle.m_pobjAttacker : battle.m_pobjDefender;
    }

    public void Do(JsonData op)
    {
        OpCode code = (OpCode)int.Parse(op["Opp"].ToString());
        string uuid = op["UUID"].ToString();
        string target = op.Contains("Target") ? op["Target"].ToString() : string.Empty;
        // Target and Value are optional, and a missing Value counts as 0.
        int value = op.Contains("Value") ? int.Parse(op["Value"].ToString()) : 0;
        Fighter.Card card = Owner(uuid).GetCard(uuid);
        Fighter.Card targetCard = target == string.Empty ? null : Owner(target).GetCard(target);
        switch (code)
        {
            case OpCode.Op_CardWaiting:
            case OpCode.Op_CardReviveToWaiting:
                card.State = Fighter.CardState.Waiting;
                // Value is the new wait itself, not an amount to take off; the same holds for both
                // reduce-wait codes below.
                card.Wait = value;
                break;
            case OpCode.Op_CardReduceWait:
            case OpCode.Op_TargetChangeWait:
                card.Wait = value;
                break;
            case OpCode.Op_CardEnter:
            case OpCode.Op_CardReviveToBattle:
                card.State = Fighter.CardState.Battle;
                break;
            case OpCode.Op_CardHPVary:
                // HP and attack change by Value as a delta; for example, Value -3 on a card with
                // 10 HP leaves 7.
                card.HP += value;
                break;
            case OpCode.Op_CardATVary:
                card.Attack += value;
                break;
            case OpCode.Op_HeroHPVary:
                // Any target other than "attacker" changes the defender's hero.
                Fighter hero = target == "attacker" ? GetComponent<BattleGround>().m_pobjAttacker : GetComponent<BattleGround>().m_pobjDefender;
                hero.HP += value;
                break;
            case OpCode.Op_CardDie:
            case OpCode.Op_CardRemoveOut:
            case OpCode.Op_CardBanish:
                card.State = Fighter.CardState.Dead;
                break;
            case OpCode.Op_Dialogue:
                Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.BattleDialogue, GetComponent<BattleGround>().Wrapper);
                break;
        }
        // For example, code 5 with UUID u3, Target u9 and Value -4 logs "Op_CardHPVary u3 -> u9
        // -4"; a target or value of 0 is left out.
        m_labelLog.text = code + " " + uuid + (target == string.Empty ? string.Empty : " -> " + target) + (value != 0 ? " " + value : string.Empty);
        GetComponent<BattleGround>().m_pobjAttacker.Refresh();
        GetComponent<BattleGround>().m_pobjDefender.Refresh();
    }
}
