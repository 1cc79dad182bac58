/*
 * Runs the logo screen. Start shows the version, plays the main music and loads the login
 * background effect under the background texture. OnFadeIn plays the text tween and enables the
 * background collider so that taps register after the fade. OnClick disables that collider before
 * loading the login scene and recording an open event.
 */
using UnityEngine;

public class LogoScene : MonoBehaviour
{
		public TweenColor m_pobjText;
		public UITexture m_pobjBackground;
		public UILabel m_pobjVersion;
		// ui bg villain
		private GameObject m_pobjBackgroundCamera;
		private Camera m_3dCamera;

		void Start()
		{
				string version = "ver: " + GameClient.Instance.m_strGameVersion;
				m_pobjVersion.text = version;
				GameClient.Instance.PlayMainSound();

				ResourceSystem.Load("Effects/Scene_Main/Login", delegate(UnityEngine.Object asset) {
						GameObject pobjEffect = (GameObject)Instantiate(asset);
						m_pobjBackgroundCamera = pobjEffect;
						pobjEffect.transform.parent = m_pobjBackground.transform;
						
						m_3dCamera = pobjEffect.GetComponentInChildren<Camera>();
				});
		}

		void OnFadeIn()
		{
				m_pobjText.Play(true);
				    
				m_pobjBackground.GetComponent<Collider>().enabled = true;
		}
		
		void OnClick()
		{
				m_pobjBackground.GetComponent<Collider>().enabled = false;
				GameClient.Instance.LoadScene("login");
				MATPlugins.MATtrackAction(MATPlugins.EventID.Open, 0);
		}
}
