using UnityEngine;

/// <summary>
/// Per-blade render hooks that BeyBlade forwards from OnPreCull and OnPostRender: the blade's
/// parts are drawn at the model's brightness, and set back to 1 once the frame is drawn.
/// </summary>
public class RenderEffectComponent
{
    private BeyBlade mBlade;

    public void Initialize(BeyBlade blade)
    {
        mBlade = blade;
    }

    public void OnPreCull()
    {
        SetBrightness(mBlade.ModelComponent.Brightness);
    }

    public void OnPostRender()
    {
        SetBrightness(1.0f);
    }

    private void SetBrightness(float brightness)
    {
        ModelComponent model = mBlade.ModelComponent;
        foreach (Transform piece in new Transform[] { model.TopPiece, model.MiddlePiece, model.BottomPiece })
        {
            MeshRenderer renderer = piece.GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                foreach (Material material in renderer.materials)
                {
                    material.SetFloat("_Brightness", brightness);
                }
            }
        }
    }
}
