/*
 * Store overlay for one arena. Init fills in the thumbnail and the upper-cased name, and Open and
 * Close toggle the object. Purchase starts a tween that Update uses to grow the product and glow
 * containers from 0.3 to full scale. Close drops the tween, so the containers keep whatever scale
 * they had until the next Purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StoreArenaOverlayDisplay : MonoBehaviour
{
    [SerializeField]
    GameObject productContainer;

    [SerializeField]
    Image arenaImage;

    [SerializeField]
    Text arenaNameText;

    [SerializeField]
    Text arenaDescriptionText;

    [SerializeField]
    GameObject glowContainer;

    [HideInInspector]
    public bool isOpen = false;

    public void Init( ArenaDesc arena )
    {
        
        this.arenaImage.sprite = Resources.Load<Sprite>( "UI/ArenaIcons/Thumbs/" + arena.Thumbnail );
        this.arenaNameText.text = arena.ArenaName.ToUpper();
    }



    public void Open()
    {
        this.gameObject.SetActive(true);
        this.isOpen = true;
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
        // With the tween cleared, Update stops changing either container's scale.
        this.purchaseScaleTween = null;
        this.isOpen = false;
    }



    BasicTween purchaseScaleTween;

    public void Update()
    {
        
        if( this.purchaseScaleTween != null )
        {
            float scale = this.purchaseScaleTween.Update();
            this.productContainer.transform.localScale = new Vector3( scale, scale, 1f );
            this.glowContainer.transform.localScale = new Vector3( scale, scale, 1f );
        }


    }

    public void Purchase()
    {
        this.purchaseScaleTween = new BasicTween(
             0.3f,
             1f,
             0.5f,
             new EaseFuntion( Ease.ExpoEaseOut ),
             0f
        );

        // Applying the start value at once shows both containers at 0.3 in the frame Purchase is
        // called, before Update runs.
        this.productContainer.transform.localScale = new Vector3( this.purchaseScaleTween.value, this.purchaseScaleTween.value, 1f );
        this.glowContainer.transform.localScale = new Vector3( this.purchaseScaleTween.value, this.purchaseScaleTween.value, 1f );
    }

}
