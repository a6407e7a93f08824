/*
 * Stages the Wyvern spirit move within Start. blade1 is brightened and given a trail at distance
 * 5, blade2 circles tightly at the origin with an overridden driving force, and a first-person
 * camera is set between them. Update ends at once.
 */
using UnityEngine;

public class WyvernSetup : BaseAI
{
    public WyvernSetup()
        : base()
    {
    }

    public override void Start(BeyBlade blade1, BeyBlade blade2)
    {
        mBlade1 = blade1;
        mBlade2 = blade2;

        // set position
        Vector3 p1 = new Vector3(0.0f, 0.0f, 5.0f);
        // Distance 5 matches mDist at the start of WyvernAttack.
        blade1.MoveComponent.Teleport(p1, Vector3.zero, true);
        mBlade1.MoveComponent.SetMovmement(BaseMovement.MovementType.NUMTYPES);
        blade1.ModelComponent.SetMaterialBrightness(3.0f, 2.0f);

        blade2.MoveComponent.Teleport(Vector3.zero, Vector3.zero, true);

        PlaySpiritEffects();

        TrailManager.Instance.CreateEmitter(blade1.CenterEmitter, new Vector3(0f, -0.1f, 0f), 0.4f, 1f, true,
                new Color(1f, 0f, 1f, 0.25f), new Color(0f, 0f, 0.5f, 1f));

        CircleMovement circle = (CircleMovement)mBlade2.MoveComponent.SetMovmement(BaseMovement.MovementType.CIRCLE);
        circle.SetTargetPos(Vector3.zero);
        circle.SetRadius(0.025f);
        mBlade2.MoveComponent.OverrideDrivingForce(true, 2.5f);
        CameraManager.Instance.SetCamera(BaseCamera.CameraType.FIRSTPERSON, blade1.transform, blade2.transform, 0f,
                new Vector3(2f, 0.75f, 0f), new Vector3(3f, 0.75f, 0f));

        FinishSpiritAnim();
    }

    public override bool Update(float dTime)
    {
        return false;
    }

    /// <summary>
    /// WyvernAttack.Stop destroys the CenterEmitter trail and clears the driving-force override.
    /// </summary>
    public override void Stop(bool earlyStop)
    {
        if (earlyStop)
        {
            KillSpiritEffects(false);
        }
    }
}
