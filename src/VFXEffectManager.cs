/*
 * Runs pooled particle emitters through a singleton that is created on first access. Initialize
 * must run first: it replaces any scene object named VFX with a new root, resets the caches and
 * looks up four particle shaders. Until then, most public calls return early. Playing an effect
 * loads or reuses a named emitter description, takes an emitter, a transform and a mesh from free
 * lists, picks a cached material variant and pushes the emitter onto the active list. Update steps
 * every active emitter and pools those that are no longer alive. Attractors reach emitters through
 * a shared id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class VFXEffectManager
{
    /// <summary>
    /// Shutdown clears the static reference, so the next access builds a new object that has not
    /// been initialized.
    /// </summary>
    public static VFXEffectManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new VFXEffectManager();
            }
            return s_Instance;
        }
    }

    public const int NO_ID = 99999999;

    private static VFXEffectManager s_Instance;
    /// <summary>
    /// Each free list is singly linked through the object's next field. Get pops the head, or
    /// allocates a new object when the list is empty. Return pushes onto the head.
    /// </summary>
    private VFXEmitter.VFXParticle mInactiveParticles = null;
    private VFXMesh mMeshes = null;
    /// <summary>
    /// New emitters go on at the head. UpdateEmitters walks this list and prunes it in the same
    /// pass.
    /// </summary>
    private VFXEmitter mActiveEmitters = null;
    private VFXEmitter mInactiveEmitters = null;
    private VFXAttractor mActiveAttractors = null;
    private VFXAttractor mInactiveAttractors = null;
    /// <summary>
    /// Keyed by the name that is appended to the Resources path VFX/Emitters/.
    /// </summary>
    private Dictionary<string, VFXEmitterDesc> mEmitterDescs = null;
    /// <summary>
    /// The key is the source material name plus blend and stretch suffixes, such as
    /// Spark_add_stretch, so one source can give up to four variants.
    /// </summary>
    private Dictionary<string, Material> mMaterials = null;
    private Transform mVFXParentObject = null;
    private VFXTransform mTransforms = null;
    /// <summary>
    /// Counts down from -1 on each GetInternalEmitterId call.
    /// </summary>
    private int mInternalEmitterId = -1;
    private bool mInitialized = false;
    /// <summary>
    /// Holds the wall-clock time of the last edit-mode update, used to derive the step length when
    /// the game isn't playing.
    /// </summary>
    private float mEditorTime;
    /// <summary>
    /// Shared scratch builder for resource paths and material keys. Each method that uses it resets
    /// Length first.
    /// </summary>
    private StringBuilder mStringBuilder;

    private GetSimulationTimeDelegate mSimulationTimeDelegate = null;

    private Shader mBlendShader = null;
    private Shader mAddShader = null;
    private Shader mBlendStretchShader = null;
    private Shader mAddStretchShader = null;

    public delegate float GetSimulationTimeDelegate();

    public bool Initialize()
    {
        GameObject obj = null;

        obj = GameObject.Find("VFX");

        // Rebuilds when the manager was never initialized or when the VFX root is gone from the
        // scene. Otherwise the call changes nothing and still returns true.
        if (!mInitialized || obj == null)
        {
            if (obj != null)
            {
                // Edit mode uses DestroyImmediate because deferred destruction is not allowed
                // outside play mode.
                if (!Application.isPlaying && Application.isEditor)
                {
                    MonoBehaviour.DestroyImmediate(obj);
                }
                else
                {
                    MonoBehaviour.DestroyObject(obj);
                }
            }

            mVFXParentObject = new GameObject("VFX").transform;
            // The emitter lists are dropped without calling Finish, so no finished delegate fires
            // for effects that were running.
            mActiveEmitters = null;
            mInactiveEmitters = null;
            // Pooled meshes and transforms lived under the old root and went with it.
            mMeshes = null;
            mTransforms = null;
            mEmitterDescs = new Dictionary<string, VFXEmitterDesc>();
            mMaterials = new Dictionary<string, Material>();
            mInitialized = true;
            mEditorTime = Time.realtimeSinceStartup;
            mStringBuilder = new StringBuilder(1024);

            // These are the shaders that GetMaterial puts on copied materials, chosen by blend
            // type and stretch.
            mBlendShader = Shader.Find("Red/VFX/Particle");
            mAddShader = Shader.Find("Red/VFX/ParticleAdd");
            mBlendStretchShader = Shader.Find("Red/VFX/ParticleVelStretch");
            mAddStretchShader = Shader.Find("Red/VFX/ParticleVelStretchAdd");
        }

        return true;
    }

    public void Shutdown()
    {
        GameObject obj = null;

        obj = GameObject.Find("VFX");

        if (obj != null)
        {
            if (!Application.isPlaying && Application.isEditor)
            {
                MonoBehaviour.DestroyImmediate(obj);
            }
            else
            {
                MonoBehaviour.DestroyObject(obj);
            }
        }

        // Only the static reference is cleared. The object built on the next Instance access needs
        // Initialize again.
        s_Instance = null;
    }

    public void Update(float dTime)
    {
        if (!mInitialized)
        {
            return;
        }
        else if (Application.isPlaying)
        {
            // A registered delegate replaces dTime entirely as the step length.
            if (mSimulationTimeDelegate == null)
            {
                UpdateEmitters(dTime);
            }
            else
            {
                UpdateEmitters(mSimulationTimeDelegate());
            }
        }
        else
        {
            // Measures real seconds since the previous edit-mode update. The first such call
            // measures from Initialize.
            float dt = Time.realtimeSinceStartup - mEditorTime;
            mEditorTime = Time.realtimeSinceStartup;
            UpdateEmitters(dt);
        }
    }

    public VFXEmitter PlayEmitterEffect(string name, int id, string layer, Vector3 pos, float delay, VFXFinishedDelegate finishedDelegate, object delegateArg)
    {
        if (!mInitialized)
        {
            return null;
        }

        // Each public overload funnels into the private one. This overload uses no parent and no
        // rotation.
        return PlayEmitterEffect(name, id, layer, null, pos, Vector3.zero, delay, finishedDelegate, delegateArg);
    }

    public VFXEmitter PlayEmitterEffect(string name, int id, string layer, Vector3 pos, Vector3 eulerAngles, float delay, VFXFinishedDelegate finishedDelegate, object delegateArg)
    {
        if (!mInitialized)
        {
            return null;
        }

        return PlayEmitterEffect(name, id, layer, null, pos, eulerAngles, delay, finishedDelegate, delegateArg);
    }

    /// <summary>
    /// Parents the emitter transform to parentObj and places it at that object's local origin.
    /// </summary>
    public VFXEmitter PlayEmitterEffect(string name, int id, string layer, GameObject parentObj, float delay, VFXFinishedDelegate finishedDelegate, object delegateArg)
    {
        if (!mInitialized)
        {
            return null;
        }

        return PlayEmitterEffect(name, id, layer, parentObj, Vector3.zero, Vector3.zero, delay, finishedDelegate, delegateArg);
    }

    /// <summary>
    /// Kills every active emitter with this id, not just the first. Nothing is unlinked here:
    /// emitters leave the list only in UpdateEmitters, once IsAlive is false.
    /// </summary>
    public void KillEmitter(int id, bool immediate)
    {
        if (!mInitialized)
        {
            return;
        }

        VFXEmitter emitterIter = null;

        emitterIter = mActiveEmitters;
        while (emitterIter != null)
        {
            if (emitterIter.Id == id)
            {
                emitterIter.Kill(immediate);
            }

            emitterIter = emitterIter.Next;
        }
    }

    /// <summary>
    /// Only forgets the cached description. Running emitters keep their reference, and the next
    /// play with this name loads from Resources again.
    /// </summary>
    public void UnloadEmitters(string name)
    {
        if (!mInitialized)
        {
            return;
        }
        if (mEmitterDescs.ContainsKey(name))
        {
            mEmitterDescs.Remove(name);
        }
    }

    /// <summary>
    /// If an attractor with this id is already listed, only its values change, so emitters linked
    /// earlier see the new values at once. Otherwise a pooled attractor is listed and linked to
    /// every running emitter with that id. Emitters started later pick it up in PlayEmitterEffect.
    /// </summary>
    public void ActivateAttractor(int id, Vector3 pos, float strength, float damping)
    {
        VFXAttractor attractor = null;
        VFXEmitter emitterIter = null;

        attractor = GetVFXAttractor(id);

        if (attractor != null)
        {
            attractor.mPos = pos;
            attractor.mStrength = strength;
            attractor.mDamping = damping;
        }
        else
        {
            attractor = GetVFXAttractor();
            attractor.mId = id;
            attractor.mPos = pos;
            attractor.mStrength = strength;
            attractor.mDamping = damping;

            attractor.mNext = mActiveAttractors;
            mActiveAttractors = attractor;

            emitterIter = mActiveEmitters;

            while (emitterIter != null)
            {
                if (emitterIter.Id == id)
                {
                    emitterIter.Attractor = attractor;
                }

                emitterIter = emitterIter.Next;
            }
        }
    }

    /// <summary>
    /// First unlinks every emitter with this id from the attractor, then removes the matching
    /// attractor and returns it to the pool.
    /// </summary>
    public void DeactivateAttractor(int id)
    {
        VFXAttractor attractorIter = null;
        VFXAttractor prevAttractor = null;
        VFXEmitter emitterIter = null;

        attractorIter = mActiveAttractors;
        prevAttractor = mActiveAttractors;

        while (attractorIter != null)
        {
            if (attractorIter.mId == id)
            {
                emitterIter = mActiveEmitters;
                while (emitterIter != null)
                {
                    if (emitterIter.Id == id)
                    {
                        emitterIter.Attractor = null;
                    }

                    emitterIter = emitterIter.Next;
                }

                // prevAttractor trails one node behind; equal iterators mean the match is the
                // head, so the head pointer moves.
                if (attractorIter != prevAttractor)
                {
                    prevAttractor.mNext = attractorIter.mNext;
                    ReturnVFXAttractor(attractorIter);
                    attractorIter = prevAttractor.mNext;
                }
                else
                {
                    prevAttractor = attractorIter.mNext;
                    ReturnVFXAttractor(attractorIter);
                    attractorIter = prevAttractor;
                    mActiveAttractors = prevAttractor;
                }
                // Stops after the first match. ActivateAttractor reuses an existing id, so it
                // never lists two attractors with the same id.
                break;
            }
            else
            {
                prevAttractor = attractorIter;
            }

            attractorIter = attractorIter.mNext;
        }
    }

    /// <summary>
    /// Passing null brings back the delta given to Update.
    /// </summary>
    public void SetSimulationTimeDelegate(GetSimulationTimeDelegate simulationTimeDelegate)
    {
        mSimulationTimeDelegate = simulationTimeDelegate;
    }

    /// <summary>
    /// The returned particle still carries its earlier field values and next link.
    /// </summary>
    public VFXEmitter.VFXParticle GetParticle()
    {
        if (mInactiveParticles == null)
        {
            mInactiveParticles = new VFXEmitter.VFXParticle();
            mInactiveParticles.mNext = null;
        }

        VFXEmitter.VFXParticle particle = mInactiveParticles;

        mInactiveParticles = mInactiveParticles.mNext;

        return particle;
    }

    public void ReturnParticle(VFXEmitter.VFXParticle particle)
    {
        particle.mNext = mInactiveParticles;
        mInactiveParticles = particle;
    }

    /// <summary>
    /// Post-decrement returns the current value, so calls yield -1, then -2, then -3, and these ids
    /// stay negative.
    /// </summary>
    public int GetInternalEmitterId()
    {
        return mInternalEmitterId--;
    }

    /// <summary>
    /// Builds a new container on every call, sized by the description's max particle count and
    /// field mask.
    /// </summary>
    public VFXParticleContainer GetParticleContainer(VFXEmitterDesc desc)
    {
        VFXParticleContainer particleContainer = new VFXParticleContainer();

        particleContainer.Initialize(desc.MaxNumParticles, desc.ParticleFieldMask);

        return particleContainer;
    }

    public void ReturnParticleContainer(VFXParticleContainer container)
    {
    }

    /// <summary>
    /// Reloads an already cached description and points every running emitter whose description has
    /// this name at the new asset. Names that were never loaded are ignored.
    /// </summary>
    public void PushEmitterDescChangesToEmitters(string name)
    {
        if (!mInitialized)
        {
            return;
        }

        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        
        if (!mEmitterDescs.ContainsKey(name))
        {
            return;
        }

        mEmitterDescs.Remove(name);
        
        mStringBuilder.Length = 0;
        mStringBuilder.Append("VFX/Emitters/");
        mStringBuilder.Append(name);
        
        VFXEmitterDesc emitterDesc = (VFXEmitterDesc)Resources.Load(mStringBuilder.ToString(), typeof(VFXEmitterDesc));
        
        // If the reload fails, the old entry is already removed and running emitters keep the old
        // object.
        if (emitterDesc)
        {
            emitterDesc.CalculateMaxParticleCountAndFieldMask();
            emitterDesc.DescName = name;
            
            mEmitterDescs.Add(name, emitterDesc);
            
            VFXEmitter iter = mActiveEmitters;

            while (iter != null)
            {
                if (iter.EmitterDesc.DescName == name)
                {
                    iter.EmitterDesc = emitterDesc;
                }

                iter = iter.Next;
            }
        }
    }

    /// <summary>
    /// An unknown name gives null and calls the finished delegate at once with delegateArg, so a
    /// caller waiting for completion still hears back.
    /// </summary>
    private VFXEmitter PlayEmitterEffect(string name, int id, string layer, GameObject parentObj, Vector3 pos, Vector3 eulerAngles, float delay, VFXFinishedDelegate finishedDelegate, object delegateArg)
    {
        VFXEmitter newEmitter = null;
        VFXEmitterDesc emitterDesc = null;
        
        emitterDesc = GetEmitterDesc(name);
        
        if (emitterDesc != null)
        {
            newEmitter = GetEmitter();
            newEmitter.EmitterTransform = GetVFXTransform();
            newEmitter.Initialize(emitterDesc, id, delay, finishedDelegate, delegateArg);
            newEmitter.EmitterMesh = GetMesh();
            newEmitter.EmitterMesh.SetLayer(layer);

            // World-space emitters parent their mesh to the emitter transform. Otherwise the mesh
            // stays under the VFX root.
            if (newEmitter.EmitterDesc.EmitSpace == VFXEmitterDesc.VFXEmitSpace.World)
            {
                newEmitter.EmitterMesh.ParentMeshToTransfrom(newEmitter.EmitterTransform.mGameObject.transform);
            }

            if (parentObj != null)
            {
                newEmitter.EmitterTransform.mGameObject.transform.parent = parentObj.transform;
            }

            // The rotation goes onto the transform that GetVFXTransform reset to identity, and the
            // position is set afterwards.
            newEmitter.EmitterTransform.mGameObject.transform.Rotate(eulerAngles);
            newEmitter.EmitterTransform.mGameObject.transform.localPosition = pos;

            // The material is null when MaterialName is empty or the source material can't be
            // loaded.
            newEmitter.EmitterMesh.mGameObject.GetComponent<Renderer>().material = GetMaterial(newEmitter.EmitterDesc.MaterialName, newEmitter.EmitterDesc.BlendType, (newEmitter.EmitterDesc.VelStretch > 0.0f));

            // Links an attractor that is already active with the same id, so effects started after
            // ActivateAttractor are affected too.
            VFXAttractor attractor = GetVFXAttractor(id);

            if (attractor != null)
            {
                newEmitter.Attractor = attractor;
            }

            newEmitter.Next = mActiveEmitters;
            mActiveEmitters = newEmitter;
        }
        else if (finishedDelegate != null)
        {
            finishedDelegate(delegateArg);
        }

        return newEmitter;
    }

    /// <summary>
    /// Dead emitters are finished, unlinked and pooled in the same pass. prevEmitter trails one
    /// node behind, and equal iterators mean the head is being removed.
    /// </summary>
    private void UpdateEmitters(float dtime)
    {
        VFXEmitter emitterIter = null;
        VFXEmitter prevEmitter = null;

        emitterIter = mActiveEmitters;
        prevEmitter = mActiveEmitters;

        while (emitterIter != null)
        {
            // Every emitter is updated before the alive check, so one that dies in this step still
            // gets its final update.
            emitterIter.UpdateEmitter(dtime);

            if (emitterIter.IsAlive())
            {
                prevEmitter = emitterIter;
                emitterIter = emitterIter.Next;
            }
            else
            {
                emitterIter.Finish();

                // A finish callback that plays an effect pushes it in front of the head; the new
                // emitters stay listed and the one before this emitter becomes its trailer.
                if (emitterIter == prevEmitter && mActiveEmitters != emitterIter)
                {
                    prevEmitter = mActiveEmitters;
                    while (prevEmitter.Next != emitterIter)
                    {
                        prevEmitter = prevEmitter.Next;
                    }
                }

                if (emitterIter != prevEmitter)
                {
                    prevEmitter.Next = emitterIter.Next;
                    ReturnEmitter(emitterIter);
                    emitterIter = prevEmitter.Next;
                }
                else
                {
                    // Removing the head: the next node becomes both the new head and the trailer,
                    // which keeps the two iterators equal for the next check.
                    prevEmitter = emitterIter.Next;
                    ReturnEmitter(emitterIter);
                    emitterIter = prevEmitter;
                    mActiveEmitters = prevEmitter;
                }
            }
        }
    }

    /// <summary>
    /// Loads the description on first use and caches it. A failed load isn't cached, so each later
    /// play with that name tries Resources again.
    /// </summary>
    private VFXEmitterDesc GetEmitterDesc(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        
        if (!mEmitterDescs.ContainsKey(name))
        {
            mStringBuilder.Length = 0;
            mStringBuilder.Append("VFX/Emitters/");
            mStringBuilder.Append(name);
            
            VFXEmitterDesc emitterDesc = (VFXEmitterDesc)Resources.Load(mStringBuilder.ToString(), typeof(VFXEmitterDesc));
            
            if (emitterDesc)
            {
                emitterDesc.CalculateMaxParticleCountAndFieldMask();
                emitterDesc.DescName = name;

                mEmitterDescs.Add(name, emitterDesc);
            }

        }

        if (mEmitterDescs.ContainsKey(name))
        {
            return mEmitterDescs[name];
        }

        return null;
    }

    /// <summary>
    /// A pooled emitter comes back as it was left. PlayEmitterEffect reinitializes it and gives it
    /// a new transform and mesh.
    /// </summary>
    private VFXEmitter GetEmitter()
    {
        if (mInactiveEmitters == null)
        {
            mInactiveEmitters = new VFXEmitter();
            mInactiveEmitters.Next = null;
        }

        VFXEmitter emitter = mInactiveEmitters;

        mInactiveEmitters = mInactiveEmitters.Next;

        return emitter;
    }

    /// <summary>
    /// The mesh and transform go back to their own pools before the emitter is pooled, so the three
    /// are reused separately.
    /// </summary>
    private void ReturnEmitter(VFXEmitter emitter)
    {
        ReturnMesh(emitter.EmitterMesh);
        emitter.EmitterMesh = null;
        ReturnVFXTransform(emitter.EmitterTransform);
        emitter.EmitterTransform = null;

        emitter.Next = mInactiveEmitters;
        mInactiveEmitters = emitter;
    }

    /// <summary>
    /// A new mesh starts under the VFX root. Position and rotation are reset on every hand-out
    /// because a returned mesh keeps a leftover local pose.
    /// </summary>
    private VFXMesh GetMesh()
    {
        if (mMeshes == null)
        {
            mMeshes = new VFXMesh();
            mMeshes.Initialize();
            mMeshes.ParentMeshToTransfrom(mVFXParentObject);
            mMeshes.mNext = null;
        }
        
        VFXMesh mesh = mMeshes;
        
        mMeshes = mMeshes.mNext;
        mesh.mGameObject.transform.localPosition = Vector3.zero;
        mesh.mGameObject.transform.localRotation = Quaternion.identity;
        
        return mesh;
    }

    private void ReturnMesh(VFXMesh mesh)
    {
        mesh.ParentMeshToTransfrom(mVFXParentObject);
        // Returned meshes are deactivated here, and GetMesh doesn't reactivate them.
        mesh.mGameObject.SetActive(false);
        mesh.mNext = mMeshes;
        mMeshes = mesh;
    }

    private VFXTransform GetVFXTransform()
    {
        if (mTransforms == null)
        {
            mTransforms = new VFXTransform();
            mTransforms.mGameObject = new GameObject("VFXTransform");
            mTransforms.mGameObject.transform.parent = mVFXParentObject;
            mTransforms.mNext = null;
        }
        
        VFXTransform transform = mTransforms;
        
        mTransforms = mTransforms.mNext;
        transform.mGameObject.transform.localPosition = Vector3.zero;
        transform.mGameObject.transform.localRotation = Quaternion.identity;
        
        return transform;
    }

    /// <summary>
    /// A returned transform goes back under the root but stays active and keeps its pose until
    /// GetVFXTransform resets it.
    /// </summary>
    private void ReturnVFXTransform(VFXTransform transform)
    {
        transform.mGameObject.transform.parent = mVFXParentObject;
        transform.mNext = mTransforms;
        mTransforms = transform;
    }

    private VFXAttractor GetVFXAttractor()
    {
        if (mInactiveAttractors == null)
        {
            mInactiveAttractors = new VFXAttractor();
            mInactiveAttractors.mNext = null;
        }

        VFXAttractor attractor = mInactiveAttractors;

        mInactiveAttractors = mInactiveAttractors.mNext;

        return attractor;
    }

    private VFXAttractor GetVFXAttractor(int id)
    {
        VFXAttractor attractorIter = null;

        attractorIter = mActiveAttractors;

        while (attractorIter != null)
        {
            if (attractorIter.mId == id)
            {
                return attractorIter;
            }

            attractorIter = attractorIter.mNext;
        }

        return null;
    }

    private void ReturnVFXAttractor(VFXAttractor attractor)
    {
        attractor.mNext = mInactiveAttractors;
        mInactiveAttractors = attractor;
    }

    /// <summary>
    /// Example: name Spark, additive, with stretch gives the key Spark_add_stretch and a copy of
    /// the Resources material Spark using the additive stretch shader. A missing source isn't
    /// cached, so later lookups retry the load and return null.
    /// </summary>
    private Material GetMaterial(string name, VFXEmitterDesc.VFXBlendType blendType, bool velocityStretch)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        mStringBuilder.Length = 0;
        mStringBuilder.Append(name);

        if (blendType == VFXEmitterDesc.VFXBlendType.Additive)
        {
            mStringBuilder.Append("_add");
        }
        else
        {
            mStringBuilder.Append("_blend");
        }

        if (velocityStretch)
        {
            mStringBuilder.Append("_stretch");
        }
        else
        {
            mStringBuilder.Append("_nostretch");
        }
        
        string finalName = mStringBuilder.ToString();

        if (!mMaterials.ContainsKey(finalName))
        {
            Material newMat;
            Material sourceMat = (Material)Resources.Load(name, typeof(Material));

            if (sourceMat != null)
            {
                // Works on a copy, so the shared source asset keeps its own shader.
                newMat = new Material(sourceMat);
                newMat.name = finalName;

                if (blendType == VFXEmitterDesc.VFXBlendType.Additive)
                {
                    if (velocityStretch)
                    {
                        newMat.shader = this.mAddStretchShader;
                    }
                    else
                    {
                        newMat.shader = this.mAddShader;
                    }
                }
                else
                {
                    if (velocityStretch)
                    {
                        newMat.shader = this.mBlendStretchShader;
                    }
                    else
                    {
                        newMat.shader = this.mBlendShader;
                    }
                }

                mMaterials.Add(finalName, newMat);
            }
        }

        Material result;
        mMaterials.TryGetValue(finalName, out result);
        return result;
    }
}
