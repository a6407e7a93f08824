/*
 * Drives an arena picker in which the thumbnail slides out and back in when the player steps to
 * the next or previous arena, and the arena name is revealed by widening a mask over it. NextArena
 * and PrevArena start an exit tween. Its "complete" listener swaps the thumbnail sprite and starts
 * the enter tween from the opposite side, and that tween's listener clears the tweening flag.
 * Update advances whichever tween is current and restarts the mask reveal whenever the name's
 * laid-out width changes. Init must run first, since it builds the four slide tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SinglePlayerArenaSelect : MonoBehaviour {

    [SerializeField]
    GameObject leftArrow;
    [SerializeField]
    GameObject rightArrow;
    [SerializeField]
    Image thumb;

    [SerializeField]
    GameObject headlineContainer;
    [SerializeField]
    RectTransform arenaNameMaskRect;
    [SerializeField]
    Text arenaName;
    [SerializeField]
    CanvasGroup arenaNameCanvasGroup;

    private bool _enabled = true;
    /// <summary>
    /// The setter shows or hides both arrow objects. The getter only reports the last value set,
    /// which starts at true even though the arrows have not been touched.
    /// </summary>
    public bool Enabled
    {
        get
        {
            return _enabled;
        }
        set
        {
            leftArrow.SetActive(value);
            rightArrow.SetActive(value);

            _enabled = value;
        }
    }

    private ArenaDesc currentArena;

    BasicTween exitRight;
    BasicTween exitLeft;
    BasicTween enterRight;
    BasicTween enterLeft;

    BasicTween maskTween;

    BasicTween currentTween;

    /// <summary>
    /// Set by NextArena or PrevArena and cleared when the enter tween completes; Update moves the
    /// thumbnail only while it is true.
    /// </summary>
    public bool tweening = false;

    public void Init( ArenaDesc arenaDescription )
    {
        arenaName.text = arenaDescription.ArenaName.ToUpper();
        // Toggling the object off and on makes Unity run OnDisable and OnEnable again on it and
        // its active children.
        gameObject.SetActive(false);
        gameObject.SetActive(true);

        // Exits move the thumbnail from 0 out to ±500 with an ease-in, and enters bring it from
        // ±500 back to 0 with an ease-out. Next pairs exitLeft with enterRight, so the new
        // thumbnail arrives from the right; Prev mirrors this.
        exitRight = new BasicTween(
                0f,
                500f,
                .15f,
                new EaseFuntion(Ease.QuartEaseIn),
                0f
            );

        exitLeft = new BasicTween(
                0f,
                -500f,
                .15f,
                new EaseFuntion(Ease.QuartEaseIn),
                0f
            );

        enterRight = new BasicTween(
               500f,
               0f,
               0.25f,
                new EaseFuntion(Ease.ExpoEaseOut),
               0f
           );

        enterLeft = new BasicTween(
               -500f,
               0f,
               0.25f,
                new EaseFuntion(Ease.ExpoEaseOut),
               0f
           );

        currentArena = arenaDescription;

        // The sprite is loaded by the thumbnail name of currentArena, which is why currentArena is
        // set on the line above.
        ChangeThumbSprite();
    }

    public void NextArena()
    {
        // Reset rewinds the shared exit tween so it can run again. The listener added here is
        // removed in onExitLeftComplete.
        tweening = true;
        exitLeft.Reset();
        currentTween = exitLeft;
        currentTween.AddEventListener( "complete", onExitLeftComplete );
    }

    public void PrevArena()
    {
        tweening = true;
        exitRight.Reset();
        currentTween = exitRight;
        currentTween.AddEventListener( "complete", onExitRightComplete );
    }

    void ChangeThumbSprite()
    {
        var spriteIcon = Resources.Load<Sprite>("UI/ArenaIcons/Thumbs/" + currentArena.Thumbnail);
        thumb.sprite = spriteIcon;
    }

    public void UpdateArena( ArenaDesc arenaDescription )
    {
        // Hiding the name's canvas group keeps the new text invisible until Update sees the width
        // change, rebuilds the mask tween and sets alpha back to 1.
        arenaName.text = string.Empty;
        arenaNameCanvasGroup.alpha = 0;
        arenaName.text = arenaDescription.ArenaName.ToUpper();
        // The thumbnail swap in the exit-complete handlers reads currentArena, so this must be set
        // before the exit tween finishes for the new arena's thumbnail to appear.
        currentArena = arenaDescription;
        // Forgets the width so Update restarts the reveal even for a name as wide as the last.
        currentArenaNameWidth = -1f;
    }

    float currentArenaNameWidth;

    public void Update()
    {
        if( tweening && currentTween != null )
        {
            // The tween's current value is used directly as the thumbnail's x offset.
            var slideX = currentTween.Update();
            thumb.transform.localPosition = new Vector3( slideX, 0f, 0f );
        }

        var textWidth = arenaName.GetComponent<RectTransform>().sizeDelta.x;

        // A new width, whether from new text or the -1 reset, starts a reveal from 0 to width +
        // 10. For example, a 200-wide name opens the mask to 210, with the height fixed at 100.
        if( textWidth != currentArenaNameWidth )
        {
            currentArenaNameWidth = textWidth;
            maskTween = new BasicTween(
                0,
                this.currentArenaNameWidth + 10,
                0.5f,
                new EaseFuntion( Ease.ExpoEaseOut ),
                0.1f
           );
            // The mask is set to the tween's start value in the same frame the text becomes
            // visible, so the name appears from a closed mask.
            arenaNameMaskRect.sizeDelta = new Vector2( maskTween.value, 100 );
            arenaNameCanvasGroup.alpha = 1;
        }

        // Once created, maskTween is never cleared, so it keeps being updated every frame after it
        // finishes.
        if( maskTween != null )
        {
            var maskSize = maskTween.Update();
            arenaNameMaskRect.sizeDelta = new Vector2( maskSize, 100 );

        }


    }

    void onExitLeftComplete()
    {
        currentTween.RemoveEventListener( "complete", onExitLeftComplete );
        enterRight.Reset();
        currentTween = enterRight;
        // Snaps the thumbnail to the enter tween's start (500) before the sprite swap, so the new
        // sprite first shows off to the side.
        thumb.transform.localPosition = new Vector3( currentTween.value, 0f, 0f );
        ChangeThumbSprite();
        currentTween.AddEventListener( "complete", onEnterRightComplete );
    }

    void onEnterRightComplete()
    {
        currentTween.RemoveEventListener( "complete", onEnterRightComplete );
        // Ends the slide with the thumbnail at the enter tween's end position, 0.
        currentTween = null;
        tweening = false;
    }

    void onExitRightComplete()
    {
        currentTween.RemoveEventListener( "complete", onExitRightComplete );
        enterLeft.Reset();
        currentTween = enterLeft;
        thumb.transform.localPosition = new Vector3( currentTween.value, 0f, 0f );
        ChangeThumbSprite();
        currentTween.AddEventListener( "complete", onEnterLeftComplete );
    }

    void onEnterLeftComplete()
    {
        currentTween.RemoveEventListener( "complete", onEnterLeftComplete );
        currentTween = null;
        tweening = false;
    }

    /// <summary>
    /// Reads and writes a CanvasGroup on this object, which is separate from arenaNameCanvasGroup.
    /// </summary>
    float Alpha
    {
        get
        {
            return gameObject.GetComponent<CanvasGroup>().alpha;
        }
        set
        {
            gameObject.GetComponent<CanvasGroup>().alpha = value;
        }
    }

}
