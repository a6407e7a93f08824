/*
 * Shows one player's name, blade name, level, spirit thumbnail and a 3D model of their three blade
 * parts in the lounge. BuildBlade takes the part objects from BladeManager and parents them under
 * the rotation holder, and Close destroys them, so each BuildBlade should be paired with a Close.
 * The Active flag dims the panel and hides its content. Open uses that flag to decide whether the
 * thumbnail gets the stored spirit id or an empty one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MultiplayerLoungePanel : MonoBehaviour
{
	[SerializeField]
	private SpiritThumbsController spiritThumb;
	[SerializeField]
	private GameObject contentContainer;
	[SerializeField]
	private Text userNameText;
	[SerializeField]
	private Text bladeNameText;
	[SerializeField]
	private Text levelText;
	[SerializeField]
	private GameObject bladeTiltHolder;
	[SerializeField]
	private GameObject bladeRotationHolder;
	
	/// <summary>
	/// Part objects owned by this panel from BuildBlade until Close destroys them.
	/// </summary>
	private List<GameObject> bladeParts;
	
	private bool _active = false;
	private string spiritID = string.Empty;
	
	public void SetPlayerDetails(string userName, string bladeName, string spiritID, int level)
	{
		this.spiritID = spiritID;
        
		levelText.text = level.ToString();
		// Removes every '#' from the displayed name.
		userNameText.text = userName.Replace("#", string.Empty);
		bladeNameText.text = bladeName.ToUpper();
		_active = true;
	}
	
	public void BuildBlade(BladePartId layerID, BladePartId diskID, BladePartId driverID)
	{
		// The holders are hidden and their rotations zeroed while the new parts are attached, so
		// the model starts unrotated.
		bladeTiltHolder.SetActive(false);
		bladeRotationHolder.SetActive(false);

		bladeTiltHolder.transform.localRotation = Quaternion.Euler(Vector3.zero);
		bladeRotationHolder.transform.localRotation = Quaternion.Euler(Vector3.zero);


		GameObject topPart = BladeManager.Instance.GetBladeTopObj(layerID);
		GameObject middlePart = BladeManager.Instance.GetBladeMiddleObj(diskID);
		GameObject bottomPart = BladeManager.Instance.GetBladeBottomObj(driverID);
		
		bladeParts = new List<GameObject>();
		bladeParts.Add(topPart);
		bladeParts.Add(middlePart);
		bladeParts.Add(bottomPart);
		
		foreach(GameObject part in bladeParts)
		{
			part.layer = gameObject.layer;
			part.transform.SetParent(bladeRotationHolder.transform);
			part.transform.localScale = Vector3.one;
		}
		
		Vector3 topPosition = Vector3.zero;
		Vector3 middlePosition = Vector3.zero;
		Vector3 bottomPosition = Vector3.zero;
		// Stacks the three parts via ModelComponent; the positions are applied after parenting, so
		// they are local to the holder.
		ModelComponent.GetPositions(topPart.transform, middlePart.transform, bottomPart.transform, out topPosition, out middlePosition, out bottomPosition);
		
		topPart.transform.localPosition = topPosition;
		middlePart.transform.localPosition = middlePosition;
		bottomPart.transform.localPosition = bottomPosition;
		
		// The parts were reset to scale 1 above, so this holder scale of 325 alone sets the
		// model's size in the panel.
		bladeRotationHolder.transform.localScale = new Vector3(325, 325, 325);
		
		bladeTiltHolder.SetActive(true);
		bladeRotationHolder.SetActive(true);
	}
	
	public void Open ()
	{
		this.gameObject.SetActive(true);
		spiritThumb.Close();
		// An inactive panel shows an empty thumbnail even if an earlier SetPlayerDetails stored an
		// id.
		if(_active)
		{
			spiritThumb.Init(spiritID);
		}
		else
		{
			spiritThumb.Init(string.Empty);
		}
		
		spiritThumb.Open(false);
	}
	
	public void Close ()
	{
		this.gameObject.SetActive(false);
		spiritThumb.Close();
		if(bladeParts != null)
		{
			foreach(GameObject part in bladeParts)
			{
				// Each part is detached before Destroy, which removes the object only at the end
				// of the frame.
				part.transform.SetParent(null);
				Destroy(part);
			}
			bladeParts = null;
		}
	}
	
	public bool Active
	{
		get
		{
			return _active;
		}
		set
		{
			// An inactive panel is drawn at half opacity; this requires a CanvasGroup on this
			// object.
			if(value)
			{ 
				GetComponent<CanvasGroup>().alpha = 1;
			}
			else
			{
				GetComponent<CanvasGroup>().alpha = .5f;
			}
			
			contentContainer.SetActive(value);
			
			_active = value;
		}
	}
}
