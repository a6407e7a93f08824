using UnityEngine;

/// <summary>
/// A running emitter, pooled by VFXEffectManager. After its delay it emits particles at its
/// descriptor's rate for the descriptor's duration, moves them (pulled by its attractor, if any),
/// ends each at the end of its life and writes the living ones into its mesh. It is alive until
/// emission has stopped and its last particle has died.
/// </summary>
public class VFXEmitter
{
    /// <summary>
    /// One particle, in the emitter's space; pooled by VFXEffectManager through mNext.
    /// </summary>
    public class VFXParticle
    {
        public Vector3 mPos;
        public Vector3 mVel;
        public float mAge;
        public VFXParticle mNext;
    }

    public VFXEmitter Next;
    public int Id;
    public VFXEmitterDesc EmitterDesc;
    public VFXMesh EmitterMesh;
    public VFXTransform EmitterTransform;
    public VFXAttractor Attractor;

    private VFXParticle mParticles = null;
    private int mNumParticles = 0;
    private VFXParticleContainer mContainer = null;
    private float mDelay;
    private float mEmitTime;
    private float mEmitCount;
    private bool mEmitting;
    private VFXFinishedDelegate mFinishedDelegate = null;
    private object mDelegateArg = null;

    public void Initialize(VFXEmitterDesc desc, int id, float delay, VFXFinishedDelegate finishedDelegate, object delegateArg)
    {
        EmitterDesc = desc;
        Id = id;
        Attractor = null;
        mParticles = null;
        mNumParticles = 0;
        mContainer = VFXEffectManager.Instance.GetParticleContainer(desc);
        mDelay = delay;
        mEmitTime = 0.0f;
        mEmitCount = 0.0f;
        mEmitting = true;
        mFinishedDelegate = finishedDelegate;
        mDelegateArg = delegateArg;
    }

    public void UpdateEmitter(float dTime)
    {
        if (mDelay > 0.0f)
        {
            mDelay -= dTime;

            if (mDelay > 0.0f)
            {
                return;
            }

            // The part of the step left after the delay runs.
            dTime = -mDelay;
            mDelay = 0.0f;
        }

        UpdateParticles(dTime);

        if (mEmitting)
        {
            Emit(dTime);
        }

        FillMesh();
    }

    public bool IsAlive()
    {
        return mDelay > 0.0f || mEmitting || mParticles != null;
    }

    /// <summary>
    /// Stops emission; immediate also ends every living particle at once.
    /// </summary>
    public void Kill(bool immediate)
    {
        mDelay = 0.0f;
        mEmitting = false;

        if (immediate)
        {
            while (mParticles != null)
            {
                VFXParticle next = mParticles.mNext;
                VFXEffectManager.Instance.ReturnParticle(mParticles);
                mParticles = next;
            }

            mNumParticles = 0;
        }
    }

    /// <summary>
    /// Called by the manager once the emitter is no longer alive.
    /// </summary>
    public void Finish()
    {
        VFXEffectManager.Instance.ReturnParticleContainer(mContainer);
        mContainer = null;

        VFXFinishedDelegate finishedDelegate = mFinishedDelegate;
        object delegateArg = mDelegateArg;

        mFinishedDelegate = null;
        mDelegateArg = null;

        if (finishedDelegate != null)
        {
            finishedDelegate(delegateArg);
        }
    }

    private void UpdateParticles(float dTime)
    {
        Transform emitterTransform = EmitterTransform.mGameObject.transform;
        bool local = (EmitterDesc.EmitSpace == VFXEmitterDesc.VFXEmitSpace.Local);
        Vector3 attractorPos = Vector3.zero;

        if (Attractor != null)
        {
            attractorPos = local ? emitterTransform.InverseTransformPoint(Attractor.mPos) : Attractor.mPos;
        }

        VFXParticle prev = null;
        VFXParticle iter = mParticles;

        while (iter != null)
        {
            VFXParticle next = iter.mNext;

            iter.mAge += dTime;

            if (iter.mAge >= EmitterDesc.ParticleLife)
            {
                if (prev == null)
                {
                    mParticles = next;
                }
                else
                {
                    prev.mNext = next;
                }

                VFXEffectManager.Instance.ReturnParticle(iter);
                mNumParticles--;
            }
            else
            {
                if (Attractor != null)
                {
                    iter.mVel += (attractorPos - iter.mPos) * (Attractor.mStrength * dTime);
                    iter.mVel -= iter.mVel * Mathf.Min(1.0f, Attractor.mDamping * dTime);
                }

                iter.mPos += iter.mVel * dTime;
                prev = iter;
            }

            iter = next;
        }
    }

    private void Emit(float dTime)
    {
        // Emission stops at the end of the duration, within this step.
        if (EmitterDesc.Duration > 0.0f && mEmitTime + dTime >= EmitterDesc.Duration)
        {
            dTime = EmitterDesc.Duration - mEmitTime;
            mEmitting = false;
        }

        mEmitTime += dTime;
        mEmitCount += EmitterDesc.EmitRate * dTime;

        Transform emitterTransform = EmitterTransform.mGameObject.transform;
        bool local = (EmitterDesc.EmitSpace == VFXEmitterDesc.VFXEmitSpace.Local);

        while (mEmitCount >= 1.0f)
        {
            mEmitCount -= 1.0f;

            // A full container drops the particle.
            if (mNumParticles < mContainer.mPositions.Length)
            {
                VFXParticle particle = VFXEffectManager.Instance.GetParticle();

                particle.mAge = 0.0f;
                particle.mPos = local ? Vector3.zero : emitterTransform.position;
                particle.mVel = local ? EmitterDesc.StartVelocity : emitterTransform.TransformDirection(EmitterDesc.StartVelocity);
                particle.mNext = mParticles;
                mParticles = particle;
                mNumParticles++;
            }
        }
    }

    /// <summary>
    /// One point a container slot, in the mesh's space; empty slots are clear.
    /// </summary>
    private void FillMesh()
    {
        Transform emitterTransform = EmitterTransform.mGameObject.transform;
        Transform meshTransform = EmitterMesh.mGameObject.transform;
        bool local = (EmitterDesc.EmitSpace == VFXEmitterDesc.VFXEmitSpace.Local);
        int i = 0;

        for (VFXParticle iter = mParticles; iter != null; iter = iter.mNext, i++)
        {
            Vector3 pos = local ? emitterTransform.TransformPoint(iter.mPos) : iter.mPos;

            mContainer.mPositions[i] = meshTransform.InverseTransformPoint(pos);
            mContainer.mColors[i] = Color.white;

            if (mContainer.mVelocities != null)
            {
                Vector3 vel = local ? emitterTransform.TransformDirection(iter.mVel) : iter.mVel;
                mContainer.mVelocities[i] = meshTransform.InverseTransformDirection(vel);
            }
        }

        for (; i < mContainer.mColors.Length; i++)
        {
            mContainer.mColors[i] = Color.clear;
        }

        Mesh mesh = EmitterMesh.mMesh;

        mesh.Clear();
        mesh.vertices = mContainer.mPositions;
        mesh.colors = mContainer.mColors;

        if (mContainer.mVelocities != null)
        {
            mesh.normals = mContainer.mVelocities;
        }

        mesh.SetIndices(mContainer.mIndices, MeshTopology.Points, 0);

        // A mesh from the pool comes back hidden.
        if (!EmitterMesh.mGameObject.activeSelf)
        {
            EmitterMesh.mGameObject.SetActive(true);
        }
    }
}
