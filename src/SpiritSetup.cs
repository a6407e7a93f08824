using UnityEngine;

/// <summary>
/// Base of the spirit moves' setups after WyvernSetup's pattern: the attacker is placed mDist out
/// from the arena centre and glows with a trail, the rival is pinned circling the arena centre, and
/// the camera looks from the attacker at the rival. It finishes at once.
/// </summary>
public abstract class SpiritSetup : BaseAI
{
    private readonly float mDist;
    private readonly Color mTrailStart;
    private readonly Color mTrailEnd;

    protected SpiritSetup(float dist, Color trailStart, Color trailEnd)
    {
        mDist = dist;
        mTrailStart = trailStart;
        mTrailEnd = trailEnd;
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        base.Start(blade1, blade2);

        PlaceAt(blade1, new Vector3(0.0f, 0.0f, mDist));
        blade1.MoveComponent.SetMovmement(BaseMovement.MovementType.NUMTYPES);
        blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

        PlaceAt(blade2, Vector3.zero);

        PlaySpiritEffects();

        TrailManager.Instance.CreateEmitter(blade1.CenterEmitter, new Vector3(0f, -0.1f, 0f), 0.4f, 1f, true, mTrailStart, mTrailEnd);

        Circle(blade2, Vector3.zero, 0.025f);
        blade2.MoveComponent.OverrideDrivingForce(true, 2.5f);
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, blade1.transform, blade2.transform, 0f,
                new Vector3(2f, 0.75f, 0f), new Vector3(3f, 0.75f, 0f));

        FinishSpiritAnim();
    }

    public override bool Update(float dTime)
    {
        // Finishes at once; all setup happens in Start.
        return false;
    }

    public override void Stop(bool earlyStop)
    {
        // The spirit effects run on into the attack, whose Stop kills them.
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
