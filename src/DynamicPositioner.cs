/*
 * Places an element to the right of a reference RectTransform: Position records whether that rect
 * has a nonzero width yet, and GetPositionX adds its width and spacingX to its local x.
 */
using UnityEngine;
using UnityEngine.UI;

public class DynamicPositioner {
	
	RectTransform lastRect;
	float spacingX;
	float spacingY;
	Vector2 beginPosition;

	public bool isPositioned;

	public DynamicPositioner (RectTransform lastRect, float spacingX = 0, float spacingY = 0)
	{
		this.lastRect = lastRect;
		this.spacingX = spacingX;
		this.spacingY = spacingY;
	}

	public void Position()
	{
		if(lastRect.rect.width > 0)
		{
			isPositioned = true;
		}
		else
		{
			isPositioned = false;
		}
	}

	public float GetPositionX()
	{
		return lastRect.transform.localPosition.x + lastRect.rect.width + spacingX;
	}
}
