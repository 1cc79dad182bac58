/*
 * Clicking this object opens the award interface layer through UISystem.
 */
using UnityEngine;

public class AwardHint : MonoBehaviour
{		
		void OnClick()
		{
				UISystem.Instance.CreateLayer("MainInterface/Award/AwardInterface");
		}
}
