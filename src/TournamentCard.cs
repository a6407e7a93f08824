/*
 * Fills one tournament opponent card with part names, levels and spirit icons, and animates its
 * dimmers and completed check.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentCard : MonoBehaviour {
	public Text TopName;
	public Text TopLevel;
	public Text MiddleName;
	public Text MiddleLevel;
	public Text BottomName;
	public Text BottomLevel;
	public GameObject BossBorder;
	public SpiritIcon Spirit;
	public SpiritIcon DarkSpirit;
	public CanvasGroup Dimmer;
	public CanvasGroup SpiritDimmer;
	public CanvasGroup BossDimmer;
	public CanvasGroup CompletedCheck;

	private bool boss;
	
	/// <summary>
	/// Stores isBoss for later MarkComplete and Reveal calls, so this must be called first. Each
	/// overlay's alpha is set directly: the boss dimmer shows only when the card is both dimmed and
	/// a boss.
	/// </summary>
	public void LoadOpponent(BladeDescription description, bool isBoss, bool dim, bool completed) {
		boss = isBoss;

		TopName.text = BladeManager.Instance.GetTopPartName(description.Top.ObjectName);
		TopLevel.text = description.TopLevel.ToString();

		MiddleName.text = BladeManager.Instance.GetMiddlePartName(description.Middle.ObjectName);
		MiddleLevel.text = description.MiddleLevel.ToString();

		BottomName.text = BladeManager.Instance.GetBottomPartName(description.Bottom.ObjectName);
		BottomLevel.text = description.BottomLevel.ToString();

		BossBorder.SetActive(isBoss);
		BladeLayer top = BladeManager.Instance.GetBladeTop(description.Top);
		Spirit.iconName = top.SpiritThumb;
		DarkSpirit.iconName = top.SpiritThumb;

		Dimmer.alpha = dim ? 1.0f : 0.0f;
		SpiritDimmer.alpha = completed ? 1.0f : 0.0f;
		BossDimmer.alpha = (dim && isBoss) ? 1.0f : 0.0f;
		CompletedCheck.alpha = completed ? 1.0f : 0.0f;
	}

	/// <summary>
	/// Zeroes the overlays, then calls FadeIn on the dimmers at the given delay. The check follows
	/// 0.5 s later, and its scale animates from 4x down to 1x starting 0.6 s after the delay.
	/// </summary>
	public void MarkComplete(float delay) {
		Dimmer.alpha = 0.0f;
		SpiritDimmer.alpha = 0.0f;
		CompletedCheck.alpha = 0.0f;
		
		float overallDelay = delay;
		Dimmer.gameObject.FadeIn(0.25f, EaseMode.Out, EaseType.Quadratic, overallDelay);
		if (boss) {
			overallDelay = delay;
			BossDimmer.gameObject.FadeIn(0.25f, EaseMode.Out, EaseType.Quadratic, overallDelay);
		}
		overallDelay = delay;
		SpiritDimmer.gameObject.FadeIn(0.25f, EaseMode.Out, EaseType.Quadratic, overallDelay);
		overallDelay = delay + 0.5f;
		CompletedCheck.gameObject.FadeIn(0.33f, EaseMode.In, EaseType.Quadratic, overallDelay);
		CompletedCheck.gameObject.AnimateScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 0.25f, EaseMode.Out, EaseType.Quadratic, new Vector3(4.0f, 4.0f, 1.0f), delay + 0.6f);
	}

	/// <summary>
	/// Calls FadeOut on the dimmer, and on the boss dimmer for boss cards, after the given delay.
	/// </summary>
	public void Reveal(float delay) {
		float overallDelay = delay;
		Dimmer.gameObject.FadeOut(0.25f, EaseMode.Out, EaseType.Quadratic, overallDelay);
		if (boss) {
			overallDelay = delay;
			BossDimmer.gameObject.FadeOut(0.25f, EaseMode.Out, EaseType.Quadratic, overallDelay);
		}
	}
}
