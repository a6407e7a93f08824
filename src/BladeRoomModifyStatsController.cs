/*
 * Drives a pop-up of six stat bars that preview how a change would move each stat. Init wraps
 * every serialized panel in a SlidePanel and leaves the object inactive, so it must run before
 * Open or Close. Open then starts the panels with delays that grow with list index, and
 * UpdateStats feeds each panel's UIStatBar a base value and a difference.
 */
using System.Collections.Generic;
using UnityEngine;

public class BladeRoomModifyStatsController : MonoBehaviour {

    [SerializeField]
    private GameObject attackStatPanel;

    [SerializeField]
    private GameObject burstStatPanel;

    [SerializeField]
    private GameObject defenseStatPanel;

    [SerializeField]
    private GameObject weightStatPanel;

    [SerializeField]
    private GameObject agilityStatPanel;

    [SerializeField]
    private GameObject staminaStatPanel;

    private List<GameObject> panelGameObjects;

    /// <summary>
    /// Parallel to panelGameObjects: entry i is the SlidePanel added to the i-th panel, and that
    /// index also sets its offset and its delays.
    /// </summary>
    private List<SlidePanel> panels;

    public void Init() {

        panelGameObjects = new List<GameObject>();

        panelGameObjects.Add(attackStatPanel);
        panelGameObjects.Add(burstStatPanel);
        panelGameObjects.Add(defenseStatPanel);
        panelGameObjects.Add(weightStatPanel);
        panelGameObjects.Add(agilityStatPanel);
        panelGameObjects.Add(staminaStatPanel);

        panels = new List<SlidePanel>();

        for(int i = 0; i < panelGameObjects.Count; i++) {
            GameObject panelGameObject = panelGameObjects[i];
            panelGameObject.AddComponent<SlidePanel>();

            SlidePanel panel = panelGameObject.GetComponent<SlidePanel>();
            // Both x values are the current x, and the second y lies below the current one by 500
            // plus 10 per index, so the attack panel gets 500 and the stamina panel (index 5) gets
            // 550.
            panel.Init(panelGameObject.transform.localPosition.x, panelGameObject.transform.localPosition.x, panelGameObject.transform.localPosition.y, panelGameObject.transform.localPosition.y - (500f + i * 10f));

            panels.Add(panel);
        }

        gameObject.SetActive(false);
    }

    public void Open() {
        gameObject.SetActive(true);

        for(int i = 0; i < panels.Count; i++) {
            // Both arguments scale with index, so the panel at index 3 gets 0.15 and 0.3, and the
            // list order fixes the cascade.
            panels[i].Open(i * 0.05f, i * 0.1f);
        }
    }

    public void Close() {
        gameObject.SetActive(false);

        for(int i = 0; i < panels.Count; i++) {
            panels[i].Close(0, 0, false);
        }
    }

    public void UpdateStats(BladeManager.BladeStats currentStats, BladeManager.BladeStats modifiedStats, bool animate) {
        // The second argument is a difference, not a target: current attack 40 and modified 55
        // pass 40 and 15, and a lowering change passes a negative number.
        attackStatPanel.GetComponent<UIStatBar>().SetValue(currentStats.Attack, modifiedStats.Attack - currentStats.Attack, animate);
        burstStatPanel.GetComponent<UIStatBar>().SetValue(currentStats.Burst, modifiedStats.Burst - currentStats.Burst, animate);
        defenseStatPanel.GetComponent<UIStatBar>().SetValue(currentStats.Defense, modifiedStats.Defense - currentStats.Defense, animate);
        weightStatPanel.GetComponent<UIStatBar>().SetValue(currentStats.Weight, modifiedStats.Weight - currentStats.Weight, animate);
        agilityStatPanel.GetComponent<UIStatBar>().SetValue(currentStats.Agility, modifiedStats.Agility - currentStats.Agility, animate);
        staminaStatPanel.GetComponent<UIStatBar>().SetValue(currentStats.Stamina, modifiedStats.Stamina - currentStats.Stamina, animate);
    }
}
