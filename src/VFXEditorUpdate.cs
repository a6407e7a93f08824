using UnityEngine;

/// <summary>
/// Runs in edit mode too, so effects advance without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class VFXEditorUpdate : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
	
    }
	
    // Update is called once per frame
    void Update()
    {
        VFXEffectManager.Instance.Update(Time.deltaTime);
    }
}
