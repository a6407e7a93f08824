using UnityEngine;

/// <summary>
/// Loads the arena descriptions and the stadium, keeps the current arena, and gives the floor
/// height of the bowl the blades spin in.
/// </summary>
public class ArenaManager
{
	private static ArenaManager s_Instance;

	public static ArenaManager Instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = new ArenaManager();

			return s_Instance;
		}
	}

	/// <summary>
	/// The floor is a bowl centred on the origin whose height grows with the square of the flat
	/// distance from the centre: 0 at the centre, 1 at radius 8.
	/// </summary>
	const float kBowlCurve = 1.0f / 64.0f;

	ArenaDesc[] mArenaDescs;
	int mCurrentArena;
	GameObject mArenaRoot;
	Animator mAnimator;

	/// <summary>
	/// The stadium object; its transform is the centre the intro and launch cameras circle.
	/// </summary>
	public GameObject ArenaRoot
	{
		get
		{
			return mArenaRoot;
		}
	}

	/// <summary>
	/// Loads every arena (in file name order) and the stadium, which starts hidden, on the first
	/// arena.
	/// </summary>
	public void Initialize()
	{
		mArenaDescs = Resources.LoadAll<ArenaDesc>("Arenas/Descs");
		mArenaRoot = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Arenas/Arena"));
		mAnimator = mArenaRoot.GetComponent<Animator>();
		mArenaRoot.SetActive(false);
		mCurrentArena = 0;
	}

	public ArenaDesc[] GetArenaDescs()
	{
		return mArenaDescs;
	}

	/// <summary>
	/// The arena with this id, or null.
	/// </summary>
	public ArenaDesc GetArenaDescs(int id)
	{
		for (int i = 0; i < mArenaDescs.Length; i++)
		{
			if (mArenaDescs[i].Id == id)
				return mArenaDescs[i];
		}
		return null;
	}

	/// <summary>
	/// Index of the current arena in GetArenaDescs().
	/// </summary>
	public int GetCurrentArena()
	{
		return mCurrentArena;
	}

	public int GetCurrentArenaId()
	{
		return mArenaDescs[mCurrentArena].Id;
	}

	/// <summary>
	/// An unknown id keeps the current arena.
	/// </summary>
	public void SetCurrentArena(int id)
	{
		for (int i = 0; i < mArenaDescs.Length; i++)
		{
			if (mArenaDescs[i].Id == id)
				mCurrentArena = i;
		}
	}

	public void ShowArena(bool show)
	{
		mArenaRoot.SetActive(show);
	}

	/// <summary>
	/// Plays the stadium's one-second light-up animation over the given duration.
	/// </summary>
	public void PlayIntroAnim(float duration)
	{
		mAnimator.SetFloat("IntroSpeed", 1.0f / duration);
		mAnimator.Play("Intro", 0, 0.0f);
	}

	/// <summary>
	/// Holds the stadium dark until the next intro animation.
	/// </summary>
	public void DarkenArena()
	{
		mAnimator.Play("Dark", 0, 0.0f);
	}

	/// <summary>
	/// Flashes the stadium glow to the brightness, fading back over the duration.
	/// </summary>
	public void SetGlowBrightness(float brightness, float duration)
	{
		mAnimator.SetFloat("GlowBrightness", brightness);
		mAnimator.SetFloat("GlowSpeed", 1.0f / duration);
		mAnimator.SetTrigger("Glow");
	}

	public float GetGroundYValueAtLocation(Vector3 pos)
	{
		return kBowlCurve * (pos.x * pos.x + pos.z * pos.z);
	}
}
