/*
 * Plays an animation from one texture split into a grid by moving a RawImage's uvRect to one cell
 * per frame. In Cells mode, width and height are the column and row counts; in Pixels mode, they
 * are a cell's size in texels. Each frame, Update copies texture and color to the hidden RawImage,
 * waits out an optional delay, then advances the frame counter at FPS, looping or stopping at the
 * end. In the editor outside play mode it shows frame 0.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SpriteSheet : MonoBehaviour
{
	public enum Mode
	{
		Cells,
		Pixels,
	}

	public Texture texture;
	public Mode mode;
	public Color color = Color.white;

	public int width = 3;
	public int height = 3;

	public int frames = 9;
	public int FPS = 24;
	public float delay;
	public bool loop;
	public bool playOnEnable;

	RawImage rawImage;

	int frame;
	bool playing;

	float currentFrame;
	float delayCounter;

	void OnEnable()
	{
		rawImage = gameObject.FindOrAddHidden<RawImage>("RawImage");
		rawImage.rectTransform.anchorMin = new Vector2(0f, 0f);
		rawImage.rectTransform.anchorMax = new Vector2(1f, 1f);
		rawImage.rectTransform.anchoredPosition = new Vector2(0f, 0f);
		rawImage.rectTransform.sizeDelta = new Vector2(0f, 0f);
		Stop();
		if(playOnEnable)
		{
			Play();
		}
	}

	void Start()
	{
		rawImage = gameObject.FindHidden<RawImage>("RawImage");
		Stop();
		if(playOnEnable)
		{
			Play();
		}
	}

	void SetFrame(int frame)
	{
		// Does nothing without a texture or with a non-positive cell size. A negative frame hides
		// the image, which is how the delay is shown.
		if (this.rawImage.texture != null && this.width > 0 && this.height > 0)
		{
			if (frame < 0)
			{
				SetImageEnabled(false);
				return;
			}

			var width = this.rawImage.texture.width;
			var height = this.rawImage.texture.height;
			int framesWidth;
			int framesHeight;
			float cellWidth;
			float cellHeight;
			if (this.mode == Mode.Cells)
			{
				framesWidth = this.width;
				framesHeight = this.height;
				cellWidth = 1f / this.width;
				cellHeight = 1f / this.height;
			}
			else
			{
				// A 512×256 texture with 128×128 cells gives 4 columns and 2 rows, and cells of
				// 0.25 × 0.5 in UV space. The division is integer division before the floor.
				framesWidth = Mathf.FloorToInt(width / this.width);
				framesHeight = Mathf.FloorToInt(height / this.height);
				cellWidth = (float)this.width / width;
				cellHeight = (float)this.height / height;
			}

			// Frames run left to right, then top to bottom, so frame 5 in a 4-wide grid is x 1, y
			// 1. Frames past the last row hide the image.
			var x = frame % framesWidth;
			var y = frame / framesWidth;
			if (y >= framesHeight)
			{
				SetImageEnabled(false);
				return;
			}

			var xf = x * cellWidth;
			// UV origin is bottom-left, so row y's lower edge is 1 - (y + 1) × cellHeight. For
			// example, row 0 of 2 rows starts at 0.5.
			var yf = 1 - (y + 1) * cellHeight;
			this.rawImage.uvRect = new Rect(xf, yf, cellWidth, cellHeight);
			SetImageEnabled(true);
		}
	}

	void Update()
	{
		rawImage.texture = texture;
		rawImage.color = color;

		if (Application.isEditor && !Application.isPlaying)
		{
			SetImageEnabled(true);
			SetFrame(0);
			return;
		}
		else if(playing && frames > 0 )
		{

			// While the delay runs, nothing is shown and the frame counter does not move. Stop and
			// Reset set delayCounter back to 0.
			if( this.delay > 0 && this.delayCounter < this.delay )
			{
				this.delayCounter += Time.deltaTime;
				SetFrame(-1);
				return;
			}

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
		this.delayCounter = 0;
		currentFrame = 0;
		Play();
	}

	public void Play()
	{
		playing = true;
		// With a delay, the image stays hidden after Play until the delay passes and SetFrame
		// shows it.
		SetImageEnabled(this.delay <= 0);
	}

	public void Pause()
	{
		playing = false;
	}

	public void Stop()
	{
		playing = false;
		this.delayCounter = 0;
		currentFrame = 0;
		SetImageEnabled(false);
	}

	void SetImageEnabled(bool enabled)
	{
		rawImage.enabled = enabled;
	}
}
