/*
 * Store overlay for one blade. Init takes a blade object whose first three children hold the ring,
 * disk and driver parts. It moves the blade into the product container, shows the names and summed
 * stats, and picks a type icon. Open and Close show and hide the overlay. The product container
 * stays hidden until a 0.3-second countdown in Update runs out, and both Init and Open restart
 * that countdown. Each frame, Update also centres the type icon and name as one row, and after
 * Purchase it spins the blade and scales the container and glow.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StoreBladeOverlayDisplay : MonoBehaviour {

    [SerializeField]
    GameObject productContainer;

    [SerializeField]
    Text bladeNameText;

    [SerializeField]
    Text bladeDescriptionText;

    [SerializeField]
    GameObject bladeTypeIconContainer;

    [SerializeField]
    RectTransform bladeTypeIconRect;

    [SerializeField]
    GameObject glowContainer;

    [SerializeField]
    BladeRoomStatController attackStats;

    [SerializeField]
    BladeRoomStatController defenseStats;

    [SerializeField]
    BladeRoomStatController staminaStats;

    [SerializeField]
    BladeRoomStatController weightStats;

    [SerializeField]
    BladeRoomStatController agilityStats;

    [SerializeField]
    BladeRoomStatController burstStats;

    [SerializeField]
    GameObject attackIcon;

    [SerializeField]
    GameObject staminaIcon;

    [SerializeField]
    GameObject defenseIcon;

    [SerializeField]
    GameObject balanceIcon;

 	/// <summary>
 	/// The blade from Init. Purchase and Update read its transform, so Purchase needs Init to have
 	/// run first.
 	/// </summary>
 	[HideInInspector]
	public GameObject product;

	[HideInInspector]
	public bool isOpen = false;

    public void Init(GameObject blade)
    {
        this.product = blade;

        // Any previous product under the container is destroyed. Unity defers Destroy to the end
        // of the frame, so the loop still visits every child.
        this.ClearBladeContainer();

        this.productDelay = PRODUCT_DELAY_TIME;

        // Child order matters: index 0 is the ring, 1 the disk and 2 the driver. The disk and
        // driver are fetched as BladeDisk and BladeDriver but held as BladePart.
        BladePart ring = blade.transform.GetChild(0).GetComponent<BladePart>();
        BladePart disk = blade.transform.GetChild(1).GetComponent<BladeDisk>();
        BladePart driver = blade.transform.GetChild(2).GetComponent<BladeDriver>();

        this.bladeNameText.text = ring.PartName.ToUpper();
        this.bladeDescriptionText.text = (disk.PartName + " | " + driver.PartName).ToUpper();

        blade.transform.SetParent(this.productContainer.transform);
        // Fixed placement: scaled 800 times, moved to (0, -180, -150) and tilted -15 degrees about
        // x. Purchase keeps this x tilt while spinning.
        blade.transform.localScale = new Vector3(800, 800, 800);
        blade.transform.localPosition = new Vector3(0, -180, -150);
        blade.transform.localEulerAngles = new Vector3(-15, 0, 0);
        // Only the root's layer is set; child objects keep their own layers.
        blade.layer = this.gameObject.layer;

        // Each stat is the sum over the three parts, for example attack 3 + 2 + 1 = 6.
        var attackTotal = ring.AttackAmount + disk.AttackAmount + driver.AttackAmount;
        var defenseTotal = ring.DefenseAmount + disk.DefenseAmount + driver.DefenseAmount;
        var staminaTotal = ring.StaminaAmount + disk.StaminaAmount + driver.StaminaAmount;

        var weightTotal = ring.WeightAmount + disk.WeightAmount + driver.WeightAmount;
        var agilityTotal = ring.AgilityAmount + disk.AgilityAmount + driver.AgilityAmount;
        var burstTotal = ring.BurstAmount + disk.BurstAmount + driver.BurstAmount;

        this.attackStats.SetStat(attackTotal);
        this.defenseStats.SetStat(defenseTotal);
        this.staminaStats.SetStat(staminaTotal);

        this.weightStats.SetStat(weightTotal);
        this.agilityStats.SetStat(agilityTotal);
        this.burstStats.SetStat(burstTotal);

        // Only attack, defense and stamina decide the type icon.
        this.SetTypeIcons(attackTotal, defenseTotal, staminaTotal);

        blade.SetActive(true);
    }



    public void Open()
    {
        this.productDelay = PRODUCT_DELAY_TIME;
        this.gameObject.SetActive(true);
        this.isOpen = true;
    }

    public void Close()
    {
        // Hiding the product container means it reappears only after the next Open or Init
        // countdown runs out.
        this.productContainer.SetActive(false);
        this.gameObject.SetActive(false);
        this.isOpen = false;
    }

    BasicTween purchaseRotationTween;
    BasicTween purchaseScaleTween;

    const float PRODUCT_DELAY_TIME = .3f;
    float productDelay;

    public void Update()
    {
        // Lays out the icon, 15 units of padding and the name as one row centred on 0. For
        // example, a 40-wide icon at scale 1 and a 200-wide name give a total of 255, putting the
        // icon at -127.5 and the text at -72.5.
        var bladeTypeIconWidth = bladeTypeIconRect.sizeDelta.x * bladeTypeIconContainer.transform.localScale.x;
        var bladeNameTextWidth = bladeNameText.GetComponent<RectTransform>().sizeDelta.x;
        var padding = 15f;

        var totalWidth = bladeTypeIconWidth + padding + bladeNameTextWidth;

        var iconXPosition = -totalWidth / 2;
        var textXPosition = iconXPosition + bladeTypeIconWidth + padding;

        // This Vector3 has two arguments, so its z is 0.
        bladeTypeIconContainer.transform.localPosition = new Vector3(
            iconXPosition,
            this.bladeTypeIconContainer.transform.localPosition.y
        );
        
        bladeNameText.gameObject.transform.localPosition = new Vector3(
            textXPosition,
            bladeNameText.gameObject.transform.localPosition.y,
            0f
        );
        
        // Purchase sets both tweens together, so checking the rotation tween alone covers the
        // scale tween too.
        if( this.purchaseRotationTween != null )
        {
            var rotationY = purchaseRotationTween.Update();
            product.transform.localEulerAngles = new Vector3( product.transform.localEulerAngles.x, rotationY, 0f  );

            float scale = this.purchaseScaleTween.Update();
            this.productContainer.transform.localScale = new Vector3( scale, scale, 1f );
            this.glowContainer.transform.localScale = new Vector3( scale, scale, 1f );
        }

        // Once the countdown reaches zero, the container is activated again every frame, until
        // Init or Open restarts it.
        if( productDelay > 0f )
        {
            productDelay -= Time.deltaTime;
        }
        else
        {
            productContainer.SetActive( true );
        }
    }

    private void ClearBladeContainer()
    {
        foreach( Transform t in this.productContainer.transform )
        {
            Destroy( t.gameObject );
        }
    }

    private void SetTypeIcons(float attack, float defense, float stamina)
    {
        // A type wins only when it is strictly greater than both others. Any tie for the highest
        // value, such as attack 5, defense 5 and stamina 2, shows the balance icon.
        if (attack > defense && attack > stamina)
        {
            this.attackIcon.SetActive(true);
            this.defenseIcon.SetActive(false);
            this.staminaIcon.SetActive(false);
            this.balanceIcon.SetActive(false);
        }
        else if (defense > attack && defense > stamina)
        {
            this.attackIcon.SetActive(false);
            this.defenseIcon.SetActive(true);
            this.staminaIcon.SetActive(false);
            this.balanceIcon.SetActive(false);
        }
        else if (stamina > attack && stamina > defense)
        {
            this.attackIcon.SetActive(false);
            this.defenseIcon.SetActive(false);
            this.staminaIcon.SetActive(true);
            this.balanceIcon.SetActive(false);
        }
        else 
        {
            this.attackIcon.SetActive(false);
            this.defenseIcon.SetActive(false);
            this.staminaIcon.SetActive(false);
            this.balanceIcon.SetActive(true);
        }
    }

    public void Purchase()
    {
        // Spins the blade about y from 0 to 720 degrees, which is two full turns, with an
        // ease-out.
        this.purchaseRotationTween = new BasicTween(
                0f,
                720,
                0.75f,
                new EaseFuntion( Ease.ExpoEaseOut ),
                0f
            );

        product.transform.localEulerAngles = new Vector3 ( product.transform.localEulerAngles.x, this.purchaseRotationTween.value, 0f );

        // The scale tween starts at PRODUCT_DELAY_TIME's value, 0.3, and grows to 1. Only the
        // product container is set to the start scale here; the glow is scaled once Update runs.
        this.purchaseScaleTween = new BasicTween(
                PRODUCT_DELAY_TIME,
                1f,
                0.5f,
                new EaseFuntion( Ease.ExpoEaseOut ),
                0f
            );

        this.productContainer.transform.localScale = new Vector3( this.purchaseScaleTween.value, this.purchaseScaleTween.value, 1f );
    }

}
