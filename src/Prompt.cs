/*
 * Draws a message over a background that grows sideways while the text reveals character by
 * character; it also runs in edit mode. OnEnable finds or creates hidden Background and Text
 * children, styles them, then either starts the animation or sets it to its start, before sizing.
 * Update resizes whenever the message, font, size, style or padding differ from the values last
 * applied. While timer is set, Update turns the time elapsed after animationDelay, over
 * animationTime, into a ratio from 0 to 1. SetAnimationRatio eases that ratio, scales the
 * background's width by it and limits the visible characters by their breakpoints.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[ExecuteInEditMode]
public partial class Prompt : MonoBehaviour {
	Image background;
	AnimatedText text;
	List<float> characterPositions = new List<float>();
	List<float> characterBreakpoints = new List<float>();

	string lastMessage;
	float lastVerticalPadding;
	float lastHorizontalPadding;
	TextGenerator generator;

    public Font font;

    public string message = "MESSAGE TEXT";
    public int fontSize = 75;
    public FontStyle fontStyle = FontStyle.Normal;
    
	public float verticalPadding = 0.15f;
	public float horizontalPadding = 0.2f;
	public float animationTime = 0.5f;
	public float animationDelay;
	public bool startImmediately = true;
	
	/// <summary>
	/// Null means no animation is running, so Update leaves the ratio alone.
	/// </summary>
	float? timer = null;

    void OnEnable() {
        background = gameObject.FindOrAddHidden<Image>("Background");
        background.sprite = Resources.Load<Sprite>("UI/Common/PromptBG");
        // A left-centre pivot makes the x scale grow from the left edge.
        background.rectTransform.pivot = new Vector2(0, 0.5f);
        
        text = gameObject.FindOrAddHidden<AnimatedText>("Text");
        text.color = new Color(0.7921569f, 0.9176471f, 1f, 1);
        text.color = Color.white;
        text.alignment = TextAnchor.MiddleCenter;
        text.horizontalOverflow = HorizontalWrapMode.Overflow;
        text.verticalOverflow = VerticalWrapMode.Overflow;
        
        if (startImmediately)
            StartAnimating();
        else
            SetAnimationRatio(0);
		ResizeBounds();
	}


	void Start() {
        background = gameObject.FindHidden<Image>("Background");
        text = gameObject.FindHidden<AnimatedText>("Text");
	}

	public void StartAnimating() {
		timer = 0;
		
		SetAnimationRatio(0);
		
	}
	void SetAnimationRatio(float ratio) {
        // Outside play mode nothing is scaled or hidden, so the full prompt shows in the editor.
        if (Application.isEditor && !Application.isPlaying) return;
        
		float p = EasingFunctions.QuadraticEaseInOut(ratio);
		background.rectTransform.localScale = new Vector3(p, 1, 1);
		
		// The timer is cleared once past delay plus time, which stops Update from advancing it.
		if(timer > animationTime + animationDelay) {
			timer = null;
		}
		
		int count = characterPositions.Count;
		for(int i = 0; i < characterPositions.Count; i++) {
			// Shows the characters before the first breakpoint above p. For example, breakpoints
			// 0.2, 0.5 and 0.8 with p = 0.6 show two characters.
			if(p < characterBreakpoints[i]) {
				count = i;
				break;
			}
		}
		text.SetMaxCharacters(count);
		
		
	}
	// Update is called once per frame
	void Update () {
        if (this.message != this.lastMessage || this.font != null && this.font != this.text.font ||
            this.fontSize != this.text.fontSize || this.fontStyle != this.text.fontStyle ||
            this.lastVerticalPadding != this.verticalPadding || this.lastHorizontalPadding != this.horizontalPadding) {
			ResizeBounds();
		}
		
		if(timer != null) {
			timer += Time.deltaTime;
			
			// For example, with delay 0.1, time 0.5 and timer 0.35 the ratio is 0.5. Before the
			// delay it clamps to 0.
			float ratio = Mathf.Clamp01( ( (float)timer - animationDelay) / animationTime );
			SetAnimationRatio(ratio);
		}
	}
}
