/*
 * Stages the match result scene. Init moves the local blade under bladeContainer and turns on the
 * glow, fog and stadium variants for the result headline, with a draw using the victory set. Open
 * fades the screen and creates three tweens, which Update then applies each frame to the blade,
 * glow and stadium Z positions. Init must run before Open, because it sets model and activeGlow.
 * The fog objects are repositioned every frame whether or not the scene is open.
 */
using UnityEngine;

public class MatchResults : MonoBehaviour
{
    public float fadeEaseTime = 0.75f;

    public float bladeEaseTime = 0.75f;

    public float stadiumEaseTime = 2.5f;

    public float beginGlowZ = 8.0f;
    public float endGlowZ = 3.5f;
    public float glowY;

    public float beginBladeZ = 6.0f;
    public float endBladeZ = 1.5f;
    public float bladeY = -0.15f;

    public float beginStadiumZ = 1.0f;

    public float bladeFuse;
    public float glowFuse;

    public float glowEaseTime = 0.75f;

    [SerializeField]
    private GameObject bladeContainer;
    [SerializeField]
    private GameObject victoryGlow;
    [SerializeField]
    private GameObject defeatGlow;
    [SerializeField]
    private GameObject stadium;
    [SerializeField]
    private GameObject stadiumVictory;
    [SerializeField]
    private GameObject stadiumDefeat;

    [SerializeField]
    private GameObject fogVictory;
    [SerializeField]
    private GameObject fogDefeat;

    private float bladeX = 0.0f;
    private float glowX = 0.0f;
    private GameObject activeGlow;

    private MatchResultModel model;

    private BasicTween bladeTween;
    private BasicTween glowTween;
    private BasicTween stadiumTween;

    private bool _open;

    public void Init()
    {
        // Parent the existing Blade into this scene
        BladeManager.Instance.GetLocalBlade().transform.parent = bladeContainer.transform;

        model = MatchResultModel.Instance;

        // make all inactive
        victoryGlow.SetActive(false);
        defeatGlow.SetActive(false);

        fogVictory.SetActive(false);
        fogDefeat.SetActive(false);
        stadiumVictory.SetActive(false);
        stadiumDefeat.SetActive(false);

        // Matched against exact headline string IDs from the result model.
        switch(model.Result.headlineID)
        {
            case "battle_results_victory_headline":
                activeGlow = victoryGlow;

                fogVictory.SetActive(true);
                stadiumVictory.SetActive(true);

                break;

            case "battle_results_defeat_headline":
                activeGlow = defeatGlow;

                fogDefeat.SetActive(true);
                stadiumDefeat.SetActive(true);

                break;

            case "battle_results_draw_headline":

                activeGlow = victoryGlow ;
                fogVictory.SetActive(true);
                stadiumVictory.SetActive(true);
                break;
        }
        activeGlow.SetActive(true);

        // is closed by default
        _open = false;
    }

    public void Open()
    {
        UIManager.Instance.FadeOut(true, false, 0.0f, null);
        UIManager.Instance.FadeIn(true, false, fadeEaseTime, null);

        // With the inspector defaults the blade is given Z 6 to 1.5 and the glow 8 to 3.5, each
        // over 0.75 with exponential ease-out.
        bladeTween = new BasicTween(beginBladeZ, endBladeZ, bladeEaseTime, new EaseFuntion(Ease.ExpoEaseOut), bladeFuse);
        // Places each object at its tween's current value immediately rather than waiting for the
        // first Update.
        model.CurrentBeyBlade.SetPosition(new Vector3(bladeX, bladeY, bladeTween.value));

        glowTween = new BasicTween(beginGlowZ, endGlowZ, glowEaseTime, new EaseFuntion(Ease.ExpoEaseOut), glowFuse);
        activeGlow.transform.localPosition = new Vector3(glowX, glowY, glowTween.value);

        // The stadium always targets a fixed Z of 10 over stadiumEaseTime, with a quartic ease-out
        // and a zero last argument.
        stadiumTween = new BasicTween(beginStadiumZ, 10.0f, stadiumEaseTime, new EaseFuntion(Ease.QuartEaseOut), 0);
        stadium.transform.localPosition = new Vector3(0, 0, stadiumTween.value);

        _open = true;
    }

    public void Close()
    {
        // Deactivates at once, since Destroy only takes effect at the end of the frame.
        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    public void Update()
    {
        // Tweens exist only after Open, so this flag keeps Update from touching them before then.
        if (_open)
        {
            float bladeZ = bladeTween.Update();
            model.CurrentBeyBlade.SetPosition(new Vector3(bladeX, bladeY, bladeZ));

            float glowZ = glowTween.Update();
            activeGlow.transform.localPosition = new Vector3(glowX, glowY, glowZ);

            float stadiumZ = stadiumTween.Update();
            stadium.transform.localPosition = new Vector3(0, 0, stadiumZ);
        }

        float w = Screen.width;
        float h = Screen.height;
        // The point is horizontally centred, two screen heights below the bottom edge and 5 units
        // from the camera, and it is assigned as both fogs' local position.
        Vector3 fogPosition = Camera.main.ScreenToWorldPoint(new Vector3(w / 2, -h * 2, 5));
        fogDefeat.gameObject.transform.localPosition = new Vector3(fogPosition.x , fogPosition.y ,fogPosition.z );
        fogVictory.gameObject.transform.localPosition = new Vector3(fogPosition.x , fogPosition.y ,fogPosition.z );
    }

    public bool IsOpen
    {
        get { return _open; }
    }
}
