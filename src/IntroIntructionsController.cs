/*
 * Holds a two-stage text pulse built from BasicTween objects, with flags recording which stage is
 * current.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroIntructionsController : MonoBehaviour
{
	//--------------------------------------------------
	// Set in inspector
	//--------------------------------------------------
	[SerializeField] private GameObject container;

	//--------------------------------------------------
	// Members
	//--------------------------------------------------
	private BasicTween scaleTween;
	private BasicTween bounceTween;
	private bool scaling;
	private bool bouncing;

	private static float WAIT_TIME = 3.5f;

	private float waitTimer = WAIT_TIME;

	private void Update()
	{
	}

	/// <summary>
	/// Stage one scales from 1 to 1.1 over 0.25 s; its completion handler starts stage two.
	/// </summary>
	private void AnimateText()
	{
		scaleTween = new BasicTween(1, 1.1f, 0.25f, new EaseFuntion(Ease.QuartEaseInOut));
		scaleTween.AddEventListener("complete",onScaleComplete);

		scaling = true;
		bouncing = false;
	}

	/// <summary>
	/// Detaches itself, then starts the bounce from 1.1 back to 1 over 0.75 s.
	/// </summary>
	private void onScaleComplete()
	{
		scaleTween.RemoveEventListener("complete",onScaleComplete);

		bounceTween = new BasicTween(1.1f, 1, 0.75f, new EaseFuntion(Ease.BounceEaseOut));

		scaling = false;
		bouncing = true;
	}
}
