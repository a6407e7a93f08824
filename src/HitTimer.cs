/*
 * Runs a timed-tap prompt. After Delay seconds, an indicator shrinks from MaxScale to 1 while
 * fading in over TotalTime, and Click grades how close to that moment the tap came. Click fires
 * Done, writes the score in milliseconds and shows Success or Fail; Reset rearms the prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class HitTimer : MonoBehaviour {
	public event EventHandler Done;

	public Image Indicator;
	public Text Feedback;

	public GameObject Active;
	public GameObject Success;
	public GameObject Fail;

	public float Delay;
	public float MaxScale = 8f;
	public float TotalTime = 2.5f;
	public float ScaleSpeed = 2f;
	public float OpacitySpeed = 3f;

	private bool clicked;
	private float time;
	private float wait;

	// Use this for initialization
	void Start () {
		Reset();
	}

	// Update is called once per frame
	void Update () {
		if (wait < Delay) {
			wait += Time.deltaTime;
			return;
		}

		if (!clicked) {
			time += Time.deltaTime;
			// Example with the defaults at time 1.25: p = 0.5² = 0.25, scale = 0.75 × 7 + 1 =
			// 6.25, and opacity = 0.25³ ≈ 0.016.
			float p = Mathf.Pow(time / TotalTime, ScaleSpeed);
			p = Mathf.Min(1, p);
			float scale = (1-p) * (MaxScale - 1) + 1;
			Indicator.transform.localScale = new Vector3(scale, scale, scale);

			float opacity = Mathf.Min(1, p);
			opacity = Mathf.Pow(opacity, OpacitySpeed);
			Color c = Indicator.color;
			Indicator.color = new Color(c.r, c.g, c.b, opacity);

			// Fails the prompt automatically once it is more than 100 ms late.
			if (GetRawScore() < -100) {
				Click();
			}
		}
	}

	public int GetRawScore () {
		// Milliseconds left until TotalTime, negative when late and truncated toward zero. A click
		// during the Delay scores 2500 with the defaults and fails.
		return (int) ((TotalTime - time) * 1000);
	}

	public void SetOpacity (float value) {
		Color c = Indicator.color;
		Indicator.color = new Color(c.r, c.g, c.b, value);
	}

	public void Click () {
		if (!clicked) {
			clicked = true;
			SetOpacity(0);
			if (Done != null) {
				Done(this, EventArgs.Empty);
			}
			int score = GetRawScore();
			if (Feedback != null) {
				Feedback.text = score.ToString();
			}
			// The success window runs from 74 ms early to 49 ms late.
			if (score < 75 && score > -50) {
				SetActive(Success);
			} else {
				SetActive(Fail);
			}
		}
	}

	public void SetActive (GameObject activeObject) {
		if (Active != null) {
			Active.SetActive(Active == activeObject);
		}
		if (Success != null) {
			Success.SetActive(Success == activeObject);
		}
		if (Fail != null) {
			Fail.SetActive(Fail == activeObject);
		}
	}

	public bool IsDone () {
		return clicked;
	}

	public void Reset () {
		clicked = false;
		time = 0;
		wait = 0;
		SetOpacity(0);
		if (Feedback != null) {
			Feedback.text = string.Empty;
		}
		SetActive(Active);
	}
}
