/*
 * Single page indicator dot. Activate and Deactivate toggle only the active dot object and keep
 * IsActive in step with it. The inactive dot is never changed here. Width is read from the
 * inactive dot's RectTransform size, and Index returns the value passed to Init.
 */
using UnityEngine;

public class PaginationDot : MonoBehaviour
{
    [SerializeField]
    private GameObject activeDot;
    [SerializeField]
    private GameObject inactiveDot;

    private int _index;
    private bool _isActive;

    public PaginationDot()
    {
    }

    public void Init(int index)
    {
        _index = index;
    }

    public float Width
    {
        get
        {
            return inactiveDot.GetComponent<RectTransform>().sizeDelta.x;
        }
    }

    public int Index
    {
        get 
        {
            return _index;
        }
    }

    public void Activate()
    {
        activeDot.SetActive(true);
        _isActive = true;
    }

    public void Deactivate()
    {
        activeDot.SetActive(false);
        _isActive = false;
    }

    public bool IsActive
    {
        get 
        {
            return _isActive;
        }
    }
}
