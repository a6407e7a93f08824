/*
 * Gives a UI button tactile feedback and a click event: pressing plays optional audio cues, snaps
 * the container to 90% scale, hides the sheen and tints images and text, while releasing restores
 * colours and starts a BasicTween that Update applies to the container's scale until it completes.
 * Clicks reach listeners through the EventDispatcher built in Init, which Start calls and which
 * runs once. Disable and Enable gate the input methods and the EventTrigger; TintText remembers
 * each label's colours for switching back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class SnappyButton : MonoBehaviour {

	/// <summary>
	/// Makes Update size hitRect to the text every frame; with rightAlignIcon it also lays text and
	/// icon out side by side.
	/// </summary>
	public bool resizeHitToText;
	public bool rightAlignIcon;
	
	[HideInInspector]
	public EventDispatcher dispatch;
	[SerializeField]
	private GameObject container;
	[SerializeField]
	protected Image backing;
	[SerializeField]
	protected Image icon;
	[SerializeField]
	protected EventTrigger eventTrigger;
	public Image[] tintedImages;
	
	[SerializeField]
	private Text text;
	[SerializeField]
	private Text[] tintedTextFields;
	[SerializeField]
	private GameObject sheen;
	[SerializeField]
	private Color tintColor;
	
	[SerializeField]
	private RectTransform hitRect;

	[SerializeField]
	private string audioCue = string.Empty;
	[SerializeField]
	private string audioCueSecondary = string.Empty;

	private static readonly string AUDIO_PATH = "Audio/Cues/";
	
	private Vector3 pressScale = new Vector3(0.9f, 0.9f, 0.9f);
	
	protected List<Image> tintableImages;
	
	private BasicTween scaleTween;
	
	private List<TintText> tintableText;
	
	/// <summary>
	/// Pairs OnRelease with an earlier OnPress, so pointer exit or a stray release without a press
	/// does nothing.
	/// </summary>
	private bool _pressed;
	private bool _init;
	private bool _enabled = true;

	public void Start () {
		Init ();
	}
	
	public virtual void Init()
	{
		// Init may run before Start; the guard stops a second run rebuilding the lists and
		// dispatcher, which would drop listeners.
		if (_init) {
			return;
		}

		// Allow to tap container/parent
		if (eventTrigger == null) {
			eventTrigger = GetComponent<EventTrigger>();
		}

		// dispatch stays null until Init runs, so listeners must be added after it.
		dispatch = new EventDispatcher();
		
		tintableImages = new List<Image>();
		if(backing != null)
			tintableImages.Add(backing);
		if(icon != null)
			tintableImages.Add(icon);
		if(tintedImages != null)
		{
			for(int i = 0; i < tintedImages.Length; i++)
				tintableImages.Add(tintedImages[i]);
		}
			
		tintableText = new List<TintText>();
		if(text != null)
		{
			// Each TintText captures the label's current colour as the one to restore, so a label
			// recoloured after Init reverts to the older colour.
			tintableText.Add(new TintText(text, text.color, tintColor, text.GetComponent<Outline>()));				
		}
			
		if(tintedTextFields != null)
		{
			foreach(var textField in tintedTextFields)
			{
				tintableText.Add(new TintText(textField, textField.color, tintColor, textField.GetComponent<Outline>()));
			}
		}

		_init = true;
	}

	public Vector2 Scale
	{
		get {return new Vector2(container.transform.localScale.x, container.transform.localScale.y);}
	}

	private void Update()
	{
		if (scaleTween != null && !scaleTween.IsComplete) {
			float scale = scaleTween.Update ();
			container.transform.localScale = new Vector3 (scale, scale, 1);
		}

		if (resizeHitToText && !rightAlignIcon) {
			hitRect.sizeDelta = text.GetComponent<RectTransform> ().sizeDelta;
		}

		if (resizeHitToText && rightAlignIcon) {
			float textWidth = text.GetComponent<RectTransform> ().sizeDelta.x;
			float iconWidth = icon.GetComponent<RectTransform> ().sizeDelta.x;
			float padding = 10;
			float totalWidth = textWidth + iconWidth + padding;

			// Text goes to minus half the combined width and the icon after it plus 10 padding:
			// text 100 and icon 20 wide give total 130, text x -65, icon x -65 + 100 + 10 = 45;
			// only x changes.
			float textCenter = -totalWidth / 2;
			float iconCenter = textCenter + textWidth + padding;

			text.transform.localPosition = new Vector3 (textCenter, text.transform.localPosition.y, 0);
			icon.transform.localPosition = new Vector3 (iconCenter, icon.transform.localPosition.y, 0);

			hitRect.sizeDelta = new Vector2 (totalWidth, hitRect.sizeDelta.y);
		}

	}


	public virtual void OnClick()
	{
		if (!_enabled) {
			return;
		}

		dispatch.DispatchEvent(EventDispatcher.CLICK);
	}

	public void OnPress()
	{
		if (!_enabled) {
			return;
		}

		if (audioCue != string.Empty) {
			AudioManager.Instance.PlayCue (AUDIO_PATH + audioCue, useCriticalChannels:true);
		}

		if (audioCueSecondary != string.Empty) {
			AudioManager.Instance.PlayCue (AUDIO_PATH + audioCueSecondary, useCriticalChannels:true);
		}

		// Dropping the tween stops any running release animation, so Update no longer overrides
		// the pressed scale.
		scaleTween = null;
		container.transform.localScale = pressScale;

		if(sheen != null)
			sheen.SetActive(false);

		TintImages(true);
		TintText(true);

		_pressed = true;
	}

	public void OnRelease()
	{
		if (!_enabled) {
			return;
		}

		// Skips release work when no press is pending, as after OnPointerExit has already
		// released.
		if (!_pressed) {
			return;
		}

		if(sheen != null)
			sheen.SetActive(true);

		TintImages(false);
		TintText(false);

		scaleTween = new BasicTween(pressScale.x, 1, 0.35f, Ease.QuintEaseOut);

		_pressed = false;
	}
	
	public void OnPointerExit()
	{
		if (!_enabled) {
			return;
		}

		if(_pressed)
			OnRelease();
	}

	public void Disable(bool tint = true)
	{
		if (!_enabled) {
			return;
		}

		// With tint false colours stay as they are, yet Enable still resets them to untinted.
		if(tint) {
			TintImages(true);
			TintText(true);
		}


		_enabled = false;
		if(eventTrigger != null)
			eventTrigger.enabled = false;
	}

	public void Enable()
	{
		if (_enabled) {
			return;
		}

		TintImages(false);
		TintText(false);


		_enabled = true;
		if(eventTrigger != null)
			eventTrigger.enabled = true;
	}
	
	private void TintImages(bool tint)
	{
		for(int i = 0; i < tintableImages.Count; i++)
		{
			if(tint)
				tintableImages[i].color = tintColor;
			else
				tintableImages[i].color = Color.white;
		}
	}
	
	private void TintText(bool tint)
	{
		for(int i = 0; i < tintableText.Count; i++)
		{
			tintableText[i].Tint(tint);
		}
	}
}

public class TintText
{
	public TintText(Text text, Color initialColor, Color tintColor, Outline outline = null)
	{
		this.text = text;
		this.initialColor = initialColor;
		this.tintColor = tintColor;
		this.outline = outline;
		// The outline keeps its own alpha in both states; only its RGB follows the text colour.
		if(outline != null)
			outlineAlpha = outline.effectColor.a;
	}
	
	private Text text;
	private Color tintColor;
	private Color initialColor;
	private Outline outline;
	private float outlineAlpha;
	
	public void Tint(bool tint)
	{
		if(tint)
		{
			text.color = tintColor;
			if(outline != null)
			{
				Color color = tintColor;
				color.a = outlineAlpha;
				outline.effectColor = color;
			}
			
		}
		else
		{
			text.color = initialColor;
			if(outline != null)
			{
				Color color = initialColor;
				color.a = outlineAlpha;
				outline.effectColor = color;
			}
		}

	}
}
