using UnityEngine;

/// <summary>
/// Frames form a doubly linked list ordered by frame number from mOldestFrame to mNewestFrame.
/// Spent frames go onto mUnusedFrames, a pool linked through mOlder.
/// </summary>
public abstract class NetworkVariableBase
{
	public class BaseFrame
	{
		public int mFrameNumber;
		public BaseFrame mOlder;
		public BaseFrame mNewer;
		public bool mAuthoritive;
	};

	public BaseFrame mNewestFrame;
	public BaseFrame mOldestFrame;
	public BaseFrame mUnusedFrames;
	public BaseFrame mInterpolatedFrame;
	public NetworkVariableBase mNextVariable;

	public int mId = -1;
	public int mLastAuthoritiveFrameNumber = -1;
	/// <summary>
	/// This is the minimum gap in frames between automatic sends; 1 sends every new frame.
	/// </summary>
	private int mFrequency = 1;
	private int mLastSendFrame = -1;
	public bool mAuthority = true;

	protected NetworkVariableBase()
	{
	}

	public void ForceSend()
	{
		// With -1 here, the next SendNewest sends even if the newest frame was already sent.
		mLastSendFrame = -1;
	}

	public void SendNewest()
	{
		if ( mAuthority &&
			mNewestFrame != null &&
			mLastSendFrame != mNewestFrame.mFrameNumber )
		{
			mLastSendFrame = mNewestFrame.mFrameNumber;
			NetworkVariableManager.Instance.SendVariable( this, mNewestFrame.mFrameNumber );
		}
	}

	public void SendPrevious()
	{
		if ( mAuthority && 
			mNewestFrame != null &&
			mNewestFrame.mOlder != null )
		{
			NetworkVariableManager.Instance.SendVariable( this, mNewestFrame.mOlder.mFrameNumber );
		}
	}

	public void AddLocalFrame( BaseFrame frame, int frameNum )
	{
		frame.mFrameNumber = frameNum;
		if ( mAuthority )
		{
			if ( mNewestFrame != null &&
				frameNum == mNewestFrame.mFrameNumber )
			{
				// replace newest
				frame.mNewer = null;
				if ( mNewestFrame.mOlder != null )
				{
					mNewestFrame.mOlder.mNewer = frame;
				}
				else
				{
					mOldestFrame = frame;
				}
				frame.mOlder = mNewestFrame.mOlder;
				mNewestFrame.mOlder = mUnusedFrames;
				mUnusedFrames = mNewestFrame;
				mNewestFrame = frame;
			}
			else
			{
				// Only the previous newest frame is kept, so after this append the authority holds
				// at most two frames.
				ClearAllButNewest();
				frame.mAuthoritive = true;
				frame.mOlder = mNewestFrame;
				if ( mNewestFrame != null )
				{
					mNewestFrame.mNewer = frame;
				}
				else
				{
					mOldestFrame = frame;
				}
				frame.mNewer = null;
				mNewestFrame = frame;
			}

			// A frame is sent only in multiplayer, and only once mFrequency frames have passed
			// since the last send. With a frequency of 3 and the last send at frame 10, frame 13
			// is sent.
			if ( frame.mFrameNumber - mLastSendFrame >= mFrequency &&
				NetworkConnectionManager.Instance.IsMultiplayer() )
			{
				mLastSendFrame = frame.mFrameNumber;
				NetworkVariableManager.Instance.SendVariable( this, frameNum );
			}
		}
		else
		{
			// Client predictions stay non-authoritative so that a later remote frame with the same
			// number can correct them.
			frame.mAuthoritive = false;
			if ( mNewestFrame == null )
			{
				mOldestFrame = mNewestFrame = frame;
				frame.mOlder = frame.mNewer = null;
			}
			else if ( frame.mFrameNumber > mNewestFrame.mFrameNumber )
			{
				// we haven't created frames for everything between our last and this one
				// they just haven't simulated that far yet
				frame.mNewer = null;
				frame.mOlder = mNewestFrame;
				mNewestFrame.mNewer = frame;
				mNewestFrame = frame;
			}
			else
			{
				// walk down to see where it fits
				BaseFrame iterFrame = mNewestFrame;
				while ( iterFrame != null )
				{
					if ( iterFrame.mFrameNumber == frame.mFrameNumber )
					{
						// already have this one
						frame.mOlder = mUnusedFrames;
						mUnusedFrames = frame;
						return;
					}
					else if ( iterFrame.mFrameNumber < frame.mFrameNumber )
					{
						// insert it here: after=iter
						frame.mNewer = iterFrame.mNewer;
						frame.mOlder = iterFrame;
						iterFrame.mNewer = frame;
						frame.mNewer.mOlder = frame;
						return;
					}

					iterFrame = iterFrame.mOlder;
				}

				// this one is older than all our existing frames
				frame.mOlder = null;
				frame.mNewer = mOldestFrame;
				mOldestFrame.mOlder = frame;
				mOldestFrame = frame;
			}
		}
	}

	public void AddRemoteFrame( BaseFrame frame )
	{
		if ( !mAuthority )
		{
			// Remote frames are only accepted on the side without authority, and they count as
			// authoritative. The other side returns them to the pool.
			frame.mAuthoritive = true;
			if ( mNewestFrame != null )
			{
				if ( frame.mFrameNumber > mNewestFrame.mFrameNumber )
				{
					// just add it between
					frame.mNewer = null;
					frame.mOlder = mNewestFrame;
					mNewestFrame.mNewer = frame;
					mNewestFrame = frame;
				}
				else
				{
					// walk down to find the current one
					BaseFrame iterFrame = mNewestFrame;
					while ( iterFrame != null )
					{
						if ( iterFrame.mFrameNumber == frame.mFrameNumber )
						{
							// this frame already exists
							if ( !iterFrame.mAuthoritive )
							{
								// it's a little bit wrong
								// we need to calculate a blend from the difference in the old
								// predicted frame and the new corrected one
								BaseFrame correction = CreateCorrectionFrame( iterFrame, frame );

								// first one to correct goes from here to the next correct one
								BaseFrame frameCorrectIter = iterFrame;
								// The same delta is added to this frame and to each newer
								// non-authoritative frame, stopping at the first authoritative
								// one.
								while ( frameCorrectIter != null && !frameCorrectIter.mAuthoritive )
								{
									ApplyCorrection( frameCorrectIter, correction );
									frameCorrectIter = frameCorrectIter.mNewer;
								}

								correction.mOlder = mUnusedFrames;
								mUnusedFrames = correction;
								iterFrame.mAuthoritive = true;
							}

							// The incoming frame goes back to the pool; the existing frame keeps
							// its place in the list, now authoritative.
							frame.mOlder = mUnusedFrames;
							mUnusedFrames = frame;
							return;
						}
						else if ( iterFrame.mFrameNumber < frame.mFrameNumber )
						{
							// insert it here: after=iter
							frame.mNewer = iterFrame.mNewer;
							frame.mOlder = iterFrame;
							iterFrame.mNewer = frame;
							frame.mNewer.mOlder = frame;
							return;
						}

						iterFrame = iterFrame.mOlder;
					}

					// A frame older than every stored frame is dropped rather than inserted.
					frame.mOlder = mUnusedFrames;
					mUnusedFrames = frame;
				}
			}
			else
			{
				frame.mOlder = frame.mNewer = null;
				mNewestFrame = frame;
				mOldestFrame = frame;
			}
		}
		else
		{
			// ignore
			frame.mOlder = mUnusedFrames;
			mUnusedFrames = frame;
		}
	}

	/// <summary>
	/// Returns null when the list is empty, an exact match when there is one, and the nearest end
	/// frame when frameNum lies outside the stored range. Otherwise it blends the two neighbours:
	/// frames 10 and 14 give an amount of 0.5 for frame 12. The blend lives in the shared
	/// mInterpolatedFrame and is overwritten by the next call.
	/// </summary>
	public BaseFrame GetInterpolatedFrame( int frameNum )
	{
		BaseFrame frameOne = null;
		if ( mOldestFrame != null &&
			mOldestFrame.mFrameNumber <= frameNum )
		{
			// go forward until we find the right one
			frameOne = mOldestFrame;
			while ( frameOne.mNewer != null && frameOne.mNewer.mFrameNumber <= frameNum )
			{
				frameOne = frameOne.mNewer;
			}

			if ( frameOne.mFrameNumber == frameNum )
			{
				// exact match
				return frameOne;
			}
		}

		BaseFrame frameTwo = null;
		if ( mNewestFrame != null &&
			mNewestFrame.mFrameNumber >= frameNum )
		{
			frameTwo = mNewestFrame;
			while ( frameTwo.mOlder != null && frameTwo.mOlder.mFrameNumber >= frameNum )
			{
				frameTwo = frameTwo.mOlder;
			}

			if ( frameTwo.mFrameNumber == frameNum )
			{
				// exact match
				return frameTwo;
			}
		}

		if ( frameTwo == null )
		{
			return frameOne;
		}
		else if ( frameOne == null )
		{
			return frameTwo;
		}
		else
		{
			float frameOneNum = frameOne.mFrameNumber;
			float frameTwoNum = frameTwo.mFrameNumber;
			float amount = (frameNum - frameOneNum) / (frameTwoNum - frameOneNum);
			CreateInterpolatedFrame( ref mInterpolatedFrame, frameOne, frameTwo, amount );
			return mInterpolatedFrame;
		}
	}

	public BaseFrame GetFrame( int frameNum )
	{
		// exact
		BaseFrame frame = mNewestFrame;
		while ( frame != null )
		{
			if ( frame.mFrameNumber == frameNum )
			{
				return frame;
			}
			frame = frame.mOlder;
		}

		return null;
	}

	public void Reset()
	{
		ClearAllFrames();
		mLastAuthoritiveFrameNumber = -1;
		mLastSendFrame = -1;
	}

	public void SetFrequency( int frequency )
	{
		mFrequency = frequency;
	}

	public void CleanOldFrames( int currentFrameNum )
	{
		// This is the client. We want to delete all frames older than the ones we've predicted.
		if ( !mAuthority )
		{
			// find the oldest frame that has been calculated
			BaseFrame frame = mNewestFrame;
			while ( frame != null && frame.mFrameNumber > currentFrameNum )
			{
				frame = frame.mOlder;
			}

			if ( frame != null )
			{
				// find the most recent one that is authoritive
				while ( frame != null && !frame.mAuthoritive )
				{
					frame = frame.mOlder;
				}

				// delete all before
				if ( frame != null )
				{
					// The newest authoritative frame at or before currentFrameNum becomes the
					// oldest; every frame before it goes to the pool.
					mLastAuthoritiveFrameNumber = frame.mFrameNumber;
					while ( frame.mOlder != null )
					{
						BaseFrame oldFrame = frame.mOlder;
						frame.mOlder = frame.mOlder.mOlder;
						oldFrame.mOlder = mUnusedFrames;
						mUnusedFrames = oldFrame;
					}
					mOldestFrame = frame;
				}
			}
		}
	}

	private void ClearAllFrames()
	{
		while ( mNewestFrame != null )
		{
			BaseFrame frame = mNewestFrame;
			mNewestFrame = mNewestFrame.mOlder;
			frame.mOlder = mUnusedFrames;
			mUnusedFrames = frame;
		}
		mOldestFrame = null;
	}

	private void ClearAllButNewest()
	{
		if ( mNewestFrame != null && mNewestFrame.mOlder != null )
		{
			BaseFrame frame = mNewestFrame.mOlder;
			while ( frame.mOlder != null )
			{
				BaseFrame oldFrame = frame.mOlder;
				frame.mOlder = frame.mOlder.mOlder;
				oldFrame.mOlder = mUnusedFrames;
				mUnusedFrames = oldFrame;
			}
			mOldestFrame = frame;
		}
	}

	public abstract void CreateInterpolatedFrame( ref BaseFrame result, BaseFrame frameOne, BaseFrame frameTwo, float amount );

	public abstract BaseFrame CreateCorrectionFrame( BaseFrame incorrect, BaseFrame correct );

	public abstract void ApplyCorrection( BaseFrame target, BaseFrame correction );

	public abstract void WriteData( byte[] data, ref int offset, int frameNum );

	public abstract BaseFrame ReadData( int frameNumber, byte[] data, ref int offset );

	public abstract int GetDataSize();
}
