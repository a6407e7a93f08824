using System.Collections;
using UnityEngine;

/// <summary>
/// The burst finish: the three parts leave the blade and fly apart, each thrown outwards and
/// upwards a third of a turn from the next, and fall until they lie on the arena floor.
/// </summary>
public class ExplodeComponent
{
    private const float k_BurstSpeed = 3.0f;
    private const float k_BurstLift = 4.0f;
    /// <summary>
    /// The engine's default gravity.
    /// </summary>
    private const float k_Gravity = 9.81f;

    private BeyBlade mBlade;
    private bool mExploding;

    public void Initialize(BeyBlade blade)
    {
        mBlade = blade;
        mExploding = false;
    }

    /// <summary>
    /// Stops the flight; ModelComponent.Reset puts the parts back together.
    /// </summary>
    public void Reset()
    {
        mExploding = false;
    }

    public void Explode()
    {
        mExploding = true;
        Transform[] pieces = new Transform[] { mBlade.ModelComponent.TopPiece, mBlade.ModelComponent.MiddlePiece, mBlade.ModelComponent.BottomPiece };
        Vector3[] velocities = new Vector3[pieces.Length];
        for (int i = 0; i < pieces.Length; i++)
        {
            pieces[i].SetParent(null, true);
            velocities[i] = Quaternion.Euler(0.0f, 120.0f * i, 0.0f) * Vector3.forward * k_BurstSpeed + Vector3.up * k_BurstLift;
        }
        mBlade.StartCoroutine(Fly(pieces, velocities));
    }

    public void Destroy()
    {
        mExploding = false;
    }

    /// <summary>
    /// Runs on the game's clock, so the flight follows the battle's slow motion.
    /// </summary>
    private IEnumerator Fly(Transform[] pieces, Vector3[] velocities)
    {
        while (mExploding)
        {
            float dTime = Time.deltaTime;
            for (int i = 0; i < pieces.Length; i++)
            {
                Vector3 pos = pieces[i].position;
                float ground = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
                if (pos.y > ground || velocities[i].y > 0.0f)
                {
                    velocities[i].y -= k_Gravity * dTime;
                    pos += velocities[i] * dTime;
                    ground = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
                    if (pos.y <= ground)
                    {
                        pos.y = ground;
                        velocities[i] = Vector3.zero;
                    }
                    pieces[i].position = pos;
                }
            }
            yield return null;
        }
    }
}
