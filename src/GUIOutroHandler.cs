using UnityEngine;
using UnityEngine.UI;

namespace PigmentNS {

	/// <summary>
	/// The score screen on the HUD's outro panel: the level's time and the pigments got of five.
	/// It closes its panel after show_time seconds or on submit, which GUIHandler.ScoreScreenComplete
	/// reads.
	/// </summary>
	public class GUIOutroHandler : MonoBehaviour {
		public RectTransform panel;
		public Sprite pigment_enabled, pigment_disabled;
		public Image black_bar_top, black_bar_bot, black_screen;
		public float time_final;

		public Text text_time;
		public Image[] pigments = new Image[5];
		public float show_time = 3f;
		float close_time;

		public void InitShowScoreScreen() {
			panel.gameObject.SetActive(true);
			System.TimeSpan span = System.TimeSpan.FromSeconds(time_final);
			text_time.text = string.Format("{0:D2}:{1:D2}.{2:0}", (int)span.TotalMinutes, span.Seconds, span.Milliseconds / 100);
			for (int i = 0; i < pigments.Length; i++) {
				pigments[i].sprite = i < MainScript.m_instance.pixiesCollected ? pigment_enabled : pigment_disabled;
			}
			black_bar_top.color = black_bar_bot.color = Color.black;
			close_time = Time.time + show_time;
		}

		void Update() {
			if (Time.time > close_time || PlayerConfig.m_instance.PressedUISubmit()) {
				black_bar_top.color = black_bar_bot.color = Color.clear;
				panel.gameObject.SetActive(false);
			}
		}
	}
}
