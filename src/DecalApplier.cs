/*
 * On start, gives every material on this object's and its children's mesh renderers whose name
 * contains MaterialName the DecalTexture as _MainTex; a null MaterialName skips this.
 */
using UnityEngine;

public class DecalApplier : MonoBehaviour 
{
	public string MaterialName;
	public Texture2D DecalTexture;

	void Start () 
	{
		if (MaterialName != null)
		{
			MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
			for (int i=0; i<renderers.Length; ++i)
			{
				for (int j=0; j<renderers[i].materials.Length; ++j)
				{
					if (renderers[i].materials[j].name.Contains(MaterialName))
					{
						renderers[i].materials[j].SetTexture("_MainTex", DecalTexture);
					}
				}
			}
		}
	}
}
