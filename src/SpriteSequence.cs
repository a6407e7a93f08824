/*
 * Plays a frame-by-frame animation on a hidden child Image. It loads one Sprite per frame from
 * Resources using fileNameFormat, and Update advances a fractional frame counter by deltaTime ×
 * FPS while playing, then loops or stops at the end. In the editor outside play mode it only shows
 * frame 0. Play, Pause, Stop and Reset control that counter and the image's visibility.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SpriteSequence : MonoBehaviour
{
	public Color color = Color.white;

	public string fileNameFormat;
	public int frames = 9;
	public int FPS = 24;
	public bool loop;
	public bool startAt1 = true;
	public bool playOnEnable;

	int lastFrames;
	string lastFileNameFormat;

	Image image;

	List<Sprite> frameSprites = new List<Sprite>();

	int frame;
	bool playing;

	float currentFrame;

	void OnEnable()
	{
		image = gameObject.FindOrAddHidden<Image>("Image");
		image.rectTransform.anchorMin = new Vector2(0f, 0f);
		image.rectTransform.anchorMax = new Vector2(1f, 1f);
		image.rectTransform.anchoredPosition = new Vector2(0f, 0f);
		image.rectTransform.sizeDelta = new Vector2(0f, 0f);

		EnsureFramesAreLoaded();
		Stop();
		if(playOnEnable)
		{
			Play();
		}
	}

	void Start()
	{
		image = gameObject.FindHidden<Image>("Image");
		EnsureFramesAreLoaded();
		Stop();
		if(playOnEnable)
		{
			Play();
		}
	}

	void EnsureFramesAreLoaded()
	{
		// Reloads only when the format or frame count has changed since the last load, so a change
		// to startAt1 alone does not trigger a reload.
		if (this.lastFileNameFormat != this.fileNameFormat || this.lastFrames != this.frames)
		{
			this.lastFileNameFormat = this.fileNameFormat;
			this.lastFrames = this.frames;
			this.frameSprites.Clear();
			for (var i = 0; i < this.frames; ++i)
			{
				if (string.IsNullOrEmpty(fileNameFormat))
				{
					// Without a format, the list is padded with nulls so frame indices stay within
					// range.
					this.frameSprites.Add(null);
				}
				else
				{
					// With startAt1, nine frames load indices 1 to 9 instead of 0 to 8.
					var frameIndex = this.startAt1 ? i + 1 : i;
					var sprite = Resources.Load<Sprite>(string.Format(this.fileNameFormat, frameIndex));
					this.frameSprites.Add(sprite);
				}
			}
		}
	}

	/// <summary>
	/// The frame must be in 0 to frames - 1. Update's floor after wrapping keeps it there.
	/// </summary>
	void SetFrame(int frame)
	{
		image.sprite = frameSprites[frame];
	}

	void Update()
	{
		image.color = color;

		if (Application.isEditor && !Application.isPlaying)
		{
			SetImageEnabled(true);
			if (this.frames > 0) SetFrame(0);
			return;
		}

		if (this.playing && this.frames > 0)
		{
			// At 24 FPS and deltaTime 0.05, the counter gains 1.2 frames. With 9 frames and loop
			// on, a value of 9.6 wraps to 0.6, which shows frame 0; with loop off, Stop hides the
			// image.
			this.currentFrame += Time.deltaTime * this.FPS;
			if (currentFrame >= this.frames)
			{
				if (this.loop)
				{
					this.currentFrame %= this.frames;
				}
				else
				{
					this.Stop();
					return;
				}
			}
			this.SetFrame(Mathf.FloorToInt(this.currentFrame));
		}
	}

	public void Reset()
	{
		currentFrame = 0;
		Play();
	}

	public void Play()
	{
		playing = true;
		SetImageEnabled(true);
	}

	public void Pause()
	{
		playing = false;
	}

	public void Stop()
	{
		playing = false;
		currentFrame = 0;
		// Unlike Pause, which leaves the current frame showing, Stop rewinds and hides the image.
		SetImageEnabled(false);
	}

	void SetImageEnabled(bool enabled)
	{
		image.enabled = enabled;
	}
}
