/*
 * Keeps a UI image showing an icon for one player's blade. The icon is either the top part's
 * crest, or the bottom part's ability type shown as a plain icon or a ring. The six ability
 * textures are loaded from Resources once, and each Update turns the chosen texture into a sprite
 * only when it differs from the last one.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconSetter : MonoBehaviour {
	public enum IconSource {
		Spirit,
		Ability,
		AbilityRing,
	}
	public int Player = 1;
	public IconSource Source;

	private bool initialized;
	private Image image;
	private Texture2D lastTexture;
	private Texture2D attackIcon;
	private Texture2D defenseIcon;
	private Texture2D staminaIcon;
	private Texture2D attackRing;
	private Texture2D defenseRing;
	private Texture2D staminaRing;

	private BeyBlade GetBlade () {
		if (Player == 1) {
			return BladeManager.Instance.GetLocalBlade();
		} else if (Player == 2) {
			return BladeManager.Instance.GetRemoteBlade();
		} else {
			return null;
		}
	}

	Texture2D GetValue () {
		BeyBlade blade = GetBlade();
		if (blade == null) {
			return null;
		}

		switch (Source) {
		case IconSource.Spirit:
			return blade.Top.CrestTexture;
		
		case IconSource.Ability:
		case IconSource.AbilityRing:
			// Ability and AbilityRing share this lookup and differ only in which texture of each
			// pair they take.
			switch (blade.Bottom.AbilityType) {
			case Ability.AbilityType.ATTACK:
				return Source == IconSource.Ability ? attackIcon : attackRing;
			case Ability.AbilityType.DEFEND:
				return Source == IconSource.Ability ? defenseIcon : defenseRing;
			case Ability.AbilityType.STAMINA:
				return Source == IconSource.Ability ? staminaIcon : staminaRing;
			default:
				return null;
			}

		default:
			return null;
		}
	}

	// Use this for initialization
	void Start () {
		Initialize();
	}

	void OnEnable () {
		Initialize();
	}

	/// <summary>
	/// Start and OnEnable both call this. The flag limits loading to the first call, and the direct
	/// Update shows the right icon on the enabling frame instead of the next one.
	/// </summary>
	void Initialize () {
		if (!initialized) {
			image = GetComponent<Image>();
			attackIcon = Resources.Load<Texture2D>("UI/BattleDialog/BasicIcon_AttackV3");
			defenseIcon = Resources.Load<Texture2D>("UI/BattleDialog/BasicIcon_DefenseV3");
			staminaIcon = Resources.Load<Texture2D>("UI/BattleDialog/BasicIcon_StaminaV3");
			attackRing = Resources.Load<Texture2D>("UI/BattleDialog/Ring_Attack");
			defenseRing = Resources.Load<Texture2D>("UI/BattleDialog/Ring_Defense");
			staminaRing = Resources.Load<Texture2D>("UI/BattleDialog/Ring_Stamina");
			initialized = true;
		}
		Update();
	}

	// Update is called once per frame
	void Update () {
		// Builds a sprite covering the whole texture, pivoted at its centre. A missing blade or an
		// unknown ability clears the image.
		Texture2D tex = GetValue();
		if (tex != lastTexture) {
			lastTexture = tex;
			if (tex == null) {
				image.sprite = null;
			} else {
				image.sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), new Vector2(0.5f, 0.5f));
			}
		}
	}
}
