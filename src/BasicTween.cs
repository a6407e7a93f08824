using UnityEngine;

/// <summary>
/// A float that eases from one value to another over a duration, after an optional fuse delay.
/// It is stepped by calling Update once a frame and dispatches "complete" once when it ends.
/// </summary>
public class BasicTween : EventDispatcher
{
	/// <summary>
	/// value holds from straight away, so callers can apply the start before the first Update.
	/// </summary>
	public BasicTween(float from, float to, float duration, EaseFuntion ease, float fuse = 0)
	{
		mFrom = from;
		mTo = to;
		mDuration = duration;
		mEase = ease;
		mFuse = fuse;
		Reset();
	}

	public float value
	{
		get { return mValue; }
	}

	/// <summary>
	/// True once the fuse has burnt down.
	/// </summary>
	public bool HasStarted
	{
		get { return mHasStarted; }
	}

	public bool IsComplete
	{
		get { return mIsComplete; }
	}

	/// <summary>
	/// Advances by this frame's time and returns the new value; once complete it stays at the end
	/// value.
	/// </summary>
	public float Update()
	{
		if (mIsComplete)
			return mValue;

		mTime += Time.deltaTime;
		if (mTime < mFuse)
			return mValue;

		mHasStarted = true;
		float t = mTime - mFuse;
		if (t >= mDuration)
		{
			mValue = mTo;
			mIsComplete = true;
			DispatchEvent(COMPLETE);
		}
		else
		{
			mValue = mEase(t, mFrom, mTo - mFrom, mDuration);
		}
		return mValue;
	}

	/// <summary>
	/// Rewinds to the start value, fuse included.
	/// </summary>
	public void Reset()
	{
		mTime = 0.0f;
		mValue = mFrom;
		mHasStarted = false;
		mIsComplete = false;
	}

	private float mFrom;
	private float mTo;
	private float mDuration;
	private EaseFuntion mEase;
	private float mFuse;
	private float mTime;
	private float mValue;
	private bool mHasStarted;
	private bool mIsComplete;
}
