/*
 * Fills one recharge-shop item from a GoodsData record and tracks whether it is the selected item.
 * InitGoods picks between two layouts. A regular product shows its price, points and name. A YiBao
 * product hides the price and points and takes its icon and localized name from a matching entry
 * in ExUIMenuGroups.m_yiBaoPayName. A click sends the goods index up the hierarchy as
 * OnClickRechargeGoods. An OnSelectRechargeGoods message carrying an index switches the background
 * between the selected and grey sprites.
 */
using UnityEngine;

public class RechargeGoods : MonoBehaviour {
    public UISprite         m_sprBackGroud;
    public UILabel          m_labelNum;
    public UILabel          m_labelPrice;
    public UISprite         m_sprIcon;
    public UISprite         m_sprIcon1;
    public StringIDLabel    m_labelName;
    public StringIDLabel    m_labelDescribe;

    private GoodsData       m_GoodsData;
    /// <summary>
    /// Starts false, so a first SetSelect(false) leaves the background sprite as the prefab set it.
    /// </summary>
    private bool            m_bIsSelect;

    public void InitGoods( GoodsData parameter ) {

#region 初始化货币id转货币符号
        m_GoodsData = parameter;
        // The upper-cased currency code is joined to the price with no space, so "usd" and 4.99
        // give "USD4.99".
        m_labelPrice.text = parameter.productDefaultCurrency.ToUpper() + parameter.productDefaultPrice;
#endregion

#region 初始化显示
        string productName      = string.Empty;
        if ( !parameter.payID.Equals( ExUIMenuGroups.m_YiBaoPayID ) ) {
            productName         = parameter.productName;
            m_sprIcon.gameObject.SetActive( true );
            m_sprIcon1.gameObject.SetActive( false );
        }
        else {
            m_labelPrice.gameObject.SetActive( false );
            m_labelNum  .gameObject.SetActive( false );
            string spriteName       = string.Empty;
            // Every entry is checked and the loop does not break, so if several entries equal the
            // product name the last one wins. Sprite names follow the entry index, so a match at
            // index 2 gives "yibaoGoods_2".
            for ( int i = 0 ; i < ExUIMenuGroups.m_yiBaoPayName.Length ; ++i ) {
                if ( ExUIMenuGroups.m_yiBaoPayName[i].Equals( m_GoodsData.productName ) ) {
                    spriteName      = "yibaoGoods_" + i.ToString();
                    productName     = Singleton<LanguageSystem>.Instance.IDTable.GetUIString( "yibaoPay_" + ExUIMenuGroups.m_yiBaoPayName[ i ] );
                }
            }
            if ( !string.IsNullOrEmpty( spriteName ) ) {
                m_sprIcon1.spriteName = spriteName;
                m_sprIcon.gameObject.SetActive( false );
                m_sprIcon1.gameObject.SetActive( true );
            }
            else {
                // With no matching entry the name stays empty and the default icon is shown.
                m_sprIcon.gameObject.SetActive( true );
                m_sprIcon1.gameObject.SetActive( false );
            }
        }
        m_labelName.text        = productName;
        // Product ids containing "cashpackage" show remaining days instead of points.
        // TimeSpan.Days drops partial days, so 2 days 23 hours reads 2, and an expiry at or before
        // now reads 0.
        if ( -1 != parameter.productId.IndexOf( "cashpackage" ) ) {
            int nLeftDays           = 0;
            if ( UserData.Instance.Info.CardExpire > System.DateTime.Now ) {
                System.TimeSpan nSpan   = UserData.Instance.Info.CardExpire - System.DateTime.Now;
                nLeftDays               = nSpan.Days;
            }
            m_labelNum.text         = string.Empty;
            m_labelDescribe.stringID= "月卡购买介绍";
            m_labelDescribe.Format( new string[] { nLeftDays.ToString() } );
        }
        else {
            // Format arguments for "rechargeGoodsDescribe" are, in order, the price, the localized
            // currency name and the points.
            string[] arrString      = new string[3];
            arrString[0]            = parameter.productDefaultPrice.ToString();
            // Starts as the CNY string, so currency codes outside the four cases below still get a
            // currency name.
            arrString[1]            = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("currency_CNY");
            switch ( parameter.productDefaultCurrency.ToUpper() ) {
                case "CNY":
                    arrString[1]    = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("currency_CNY");
                    break;
                case "USD":
                    arrString[1]    = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("currency_USD");
                    break;
                case "JPY":
                    arrString[1]    = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("currency_JPY");
                    break;
                case "EUR":
                    arrString[1]    = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("currency_EUR");
                    break;
            }
            arrString[ 2 ]          = parameter.productPoint;
            m_labelDescribe.stringID= "rechargeGoodsDescribe";
            m_labelDescribe.Format( arrString );
            m_labelNum.text         = parameter.productPoint;
        }
        // Removing a UIPanel on the item lets its widgets be drawn by an ancestor panel, because
        // NGUI widgets attach to the nearest panel above them.
        UIPanel panel = gameObject.GetComponent<UIPanel>();
        if ( panel != null ) {
            Destroy( panel );
        }
#endregion
    }

    public void SetSelect( bool bSelect ) {
        // The sprite changes only when the state flips, so repeated calls with the same value do
        // nothing.
        if ( m_bIsSelect != bSelect ) {
            m_bIsSelect = bSelect;
            if ( m_bIsSelect ) {
                m_sprBackGroud.spriteName = "reel";
            }
            else {
                m_sprBackGroud.spriteName = "reel_grey";
            }
        }
    }

    void OnClick() {
        // Requires InitGoods to have run first, because the index sent is the one stored there.
        SendMessageUpwards("OnClickRechargeGoods", m_GoodsData.index);
    }

    void OnSelectRechargeGoods( int index ) {
        
        // Each item compares the received index with its own, so only an item with that index
        // becomes selected and the others go grey.
        if ( index == m_GoodsData.index ) {

            SetSelect(true);
        } else {
            SetSelect(false);
        }

    }
}
