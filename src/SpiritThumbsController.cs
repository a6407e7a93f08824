/*
 * Shows a spirit thumbnail. Init instantiates the prefab named by the id under a container, and
 * Open either makes the base panel and container visible at once or starts two scale tweens that
 * Update runs. The container tween's "complete" event calls OnOpen, which sets _open and stops
 * Update from animating. Close destroys the thumbnail and removes that listener. Open must come
 * before Update can animate, since the tweens are only built there.
 */
using UnityEngine;
using UnityEngine.UI;


public class SpiritThumbsController : MonoBehaviour
{
    [SerializeField]
    GameObject thumbContainer;

    [SerializeField]
    GameObject basePanel;

    BasicTween basePanelTween;
    BasicTween thumbTween;



    string _currentSpiritID = string.Empty;
    public string CurrentSpiritID
    {
        get
        {
            return _currentSpiritID;
        }
    }
    /// <summary>
    /// The instantiated copy, which is owned here and destroyed by Close.
    /// </summary>
    GameObject thumb;

    public void Init( string id )
    {
        _currentSpiritID = id;
        // If no prefab exists for the id, nothing is instantiated, but CurrentSpiritID still holds
        // the id.
        GameObject thumbPrefab = Resources.Load( "UI/SpiritThumbs/" + id ) as GameObject;
        if( thumbPrefab != null )
        {
            thumb = GameObject.Instantiate( thumbPrefab );
            thumb.transform.SetParent( thumbContainer.transform );
            thumb.transform.localScale = thumbContainer.transform.localScale;
            thumb.transform.localPosition = new Vector3( 0, 0, 0 );
        }
    }

    bool _animate = false;
    bool _open = false;
    public void Open( bool animate )
    {
        _animate = animate;
        if( _animate )
        {
            // Both parts start at alpha 0, and Update sets each back to 1 once its tween reports
            // HasStarted. The panel scales from 0.1 to 1 and the container from 0.3 to 1.
            basePanel.GetComponent<CanvasGroup>().alpha = 0;
            basePanelTween = new BasicTween(
                    0.1f,
                    1f,
                    0.25f,
                    new EaseFuntion( Ease.ExpoEaseOut ),
                    0f
                );

            basePanel.transform.localScale = new Vector3( basePanelTween.value, basePanelTween.value, 1f );

            thumbContainer.GetComponent<CanvasGroup>().alpha = 0;
            thumbTween = new BasicTween(
                    .3f,
                    1f,
                    0.35f,
                    new EaseFuntion( Ease.ExpoEaseOut ),
                    0.05f
                );

            thumbContainer.transform.localScale = new Vector3( thumbTween.value, thumbTween.value, 1f );

            // Only the container tween signals completion; the end of the panel tween is not
            // watched.
            thumbTween.AddEventListener( "complete", OnOpen );
        }
        else
        {
            basePanel.GetComponent<CanvasGroup>().alpha = 1;
            thumbContainer.GetComponent<CanvasGroup>().alpha = 1;
            OnOpen();
        }

        _open = false;
    }

    public void Close()
    {
        if( thumbTween != null )
        {
            // Removing the listener keeps a still-running tween from calling OnOpen after Close.
            thumbTween.RemoveEventListener( "complete", OnOpen );
        }
        if( thumb != null )
            Destroy( thumb );

        thumb = null;

        _open = false;

    }

    private void Update()
    {
        // Runs only during an animated open. After OnOpen sets _open, both scales stay at their
        // last values.
        if( _animate && !_open )
        {
            float panelScale = basePanelTween.Update();
            basePanel.transform.localScale = new Vector3( panelScale, panelScale, 1f );
            if( basePanelTween.HasStarted )
            {
                basePanel.GetComponent<CanvasGroup>().alpha = 1f;
            }

            float thumbScale = thumbTween.Update();
            thumbContainer.transform.localScale = new Vector3( thumbScale, thumbScale, 1f );
            if( thumbTween.HasStarted )
            {
                thumbContainer.GetComponent<CanvasGroup>().alpha = 1f;
            }
        }
    }

    void OnOpen()
    {
        _open = true;
        if( thumbTween != null )
        {
            thumbTween.RemoveEventListener( "complete", OnOpen );
        }
    }



}
