/*
 * Holds the headline and six stat meters for the current blade and keeps them in step with
 * BladeRoomModel. Init subscribes to the model's "bladeChange" event and, on the first call only,
 * sets up the slides. Open cascades the headline and meters in, Close starts and snaps them shut,
 * and Exit drops the subscription. Each blade change pushes the six stat values into the meters'
 * tweens.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BladeRoomStats : MonoBehaviour {
    
    [SerializeField]
    private GameObject headline;

    [SerializeField]
    private BladeRoomStatController attackStats;

    [SerializeField]
    private BladeRoomStatController burstStats;

    [SerializeField]
    private BladeRoomStatController defenseStats;

    [SerializeField]
    private BladeRoomStatController weightStats;

    [SerializeField]
    private BladeRoomStatController agilityStats;

    [SerializeField]
    private BladeRoomStatController staminaStats;

    [SerializeField]
    private BladeRoomTypeIconGroup icons;

    private SlidePanel headlineSlide;

    private BladeRoomModel model;

    private List<BladeRoomStatController> statControllers;
    private List<SlidePanel> slidePanels;

    private bool _open;
    private bool _init;

    public void Init() {

        model = BladeRoomModel.Instance;
        // This runs before the guard, so calling Init after Exit subscribes again; Exit is the
        // only place here that unsubscribes.
        model.AddEventListener("bladeChange", OnBladeChange);

        if(_init) {
            ///already initted
            return;
        }

        headline.AddComponent<SlidePanel>();
        headlineSlide = headline.GetComponent<SlidePanel>();
        headlineSlide.Init(0, 613, headline.transform.localPosition.y, headline.transform.localPosition.y);

        statControllers = new List<BladeRoomStatController>();

        statControllers.Add(attackStats);
        statControllers.Add(burstStats);
        statControllers.Add(defenseStats);
        statControllers.Add(weightStats);
        statControllers.Add(agilityStats);
        statControllers.Add(staminaStats);

        for(int i = 0; i < statControllers.Count; i++) {
            // Each controller creates its slideTween in Init, so this loop has to run before the
            // slideTween fields are read below.
            statControllers[i].Init();
        }

        slidePanels = new List<SlidePanel>();

        slidePanels.Add(headlineSlide);
        slidePanels.Add(attackStats.slideTween);
        slidePanels.Add(burstStats.slideTween);
        slidePanels.Add(defenseStats.slideTween);
        slidePanels.Add(weightStats.slideTween);
        slidePanels.Add(agilityStats.slideTween);
        slidePanels.Add(staminaStats.slideTween);

        _init = true;
    }

    public void Open(float fuse = 0) {

        
        gameObject.SetActive(true);
        // The object is activated before this check, so a repeated Open still shows it but does
        // not restart the cascade.
        if(_open) {
            return;
        }
        
        for(int i = 0; i < slidePanels.Count; i++) {
            // With fuse 0.2, the headline starts at 0.2 and the stamina meter, the seventh slide,
            // starts at 0.5.
            slidePanels[i].Open(fuse + i * 0.05f, 0);
        }

        _open = true;
        icons.gameObject.SetActive(true);
    }

    public void Close() {
        for(int i = 0; i < slidePanels.Count; i++) {
            //snap each panel closed right after starting the close
            slidePanels[i].Close(i * 0.05f, 0, true);
            slidePanels[i].SnapClose();
        }

        _open = false;
        icons.gameObject.SetActive(false);
    }

    void OnBladeChange() {
        attackStats.SetStat(model.CurrentBlade.stats.Attack);
        staminaStats.SetStat(model.CurrentBlade.stats.Stamina);
        defenseStats.SetStat(model.CurrentBlade.stats.Defense);
        weightStats.SetStat(model.CurrentBlade.stats.Weight);
        agilityStats.SetStat(model.CurrentBlade.stats.Agility);
        burstStats.SetStat(model.CurrentBlade.stats.Burst);
    }

    public void Exit() {
        model.RemoveEventListener("bladeChange", OnBladeChange);

        for(int i = 0; i < slidePanels.Count; i++) {
            slidePanels[i].Exit();
        }

        // Clearing the flag lets the next Open run the cascade again.
        _open = false;
    }
}
