/*
 * A button whose fill and outline are sized to fit its label. SetText starts a coroutine that
 * waits for the label to be laid out and then resizes both. Select holds the pressed look by
 * disabling the component so that later press and release calls are ignored, and DeSelect
 * re-enables it before releasing.
 */
using UnityEngine;
using System.Collections;

public class BattleHistoryButton : MonoBehaviour 
{
    [SerializeField]
    private GameObject label;
    [SerializeField]
    private GameObject outline;
    [SerializeField]
    private GameObject fill;

    public bool widthUpdated;

    public string battleType;
    //----------------------------------------------------------------------
    public void SetText( string value )
    {
        label.GetComponent<UnityEngine.UI.Text>().text = value.ToUpper();
        StartCoroutine(UpdatePanelWidth());
    }

    IEnumerator UpdatePanelWidth()
    {
        // Width exceeds 50 only once the label has a positive width, so this waits for layout to
        // size it.
        while(Width <= 50)
            yield return null;
        fill.GetComponent<RectTransform>().sizeDelta  = new Vector2 (Width, Height);
        outline.GetComponent<RectTransform>().sizeDelta  = new Vector2 (Width, Height);
        widthUpdated = true;
    }

    public float Width
    {
        get
        {
            // Label width plus 50 units of padding.
            return label.GetComponent<RectTransform>().sizeDelta.x + 50.0f;
        }
    }

    public float Height
    {
        get
        {
            return fill.GetComponent<RectTransform>().sizeDelta.y;
        }
    }

    public void OnPress()
    {
        if(!this.enabled)
        return;
        label.GetComponent<UnityEngine.UI.Text>().color = Color.black;
        fill.SetActive(true);
        outline.SetActive(false);
    }

    public void OnRelease()
    {
        if(!this.enabled)
        return;
        label.GetComponent<UnityEngine.UI.Text>().color = Color.white;
        fill.SetActive(false);
        outline.SetActive(true);
    }

    public void Select()
    {
        OnPress();
        this.enabled = false;
    }
    public void DeSelect()
    {
        // Must come first, or OnRelease would return early.
        this.enabled = true;
        OnRelease();
    }
}
