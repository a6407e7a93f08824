using UnityEngine;	// Debug.LogError
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Unit of work run repeatedly until DoWork returns true. A job only runs once all its dependencies
/// have been cleared.
/// </summary>
public abstract class Job
{
	protected Job() {}
	
	public bool HasDependency
	{
		get	{ return (mDependencies != null && mDependencies.Count > 0); }
	}
	
	public virtual void	Destroy() {}
	public abstract bool DoWork();
	
	/// <summary>
	/// Adding the same job twice has no effect, so one completion clears it.
	/// </summary>
	public void AddDependency(Job dependency)
	{
		if (mDependencies == null)
		{
			mDependencies = new List<Job>();
		}

		// Only add a dependency once!
		int count = mDependencies.Count;
		for (int i = 0; i < count; ++i)
		{
			if (mDependencies[i] == dependency)
				return;
		}
		mDependencies.Add(dependency);
	}
	
	public void ClearDependency(Job dependency)
	{
		if (mDependencies != null)
		{
			int count = mDependencies.Count;
			for (int i = 0; i < count; ++i)
			{
				if (mDependencies[i] == dependency)
				{
					mDependencies.Remove(mDependencies[i]);
					return;
				}
			}
		}
	}
	
	private List<Job>	mDependencies;
}

public class DelegateJob : Job
{
	public delegate void	DoWorkDelegate();
	
	public DelegateJob(DoWorkDelegate workDelegate)
	{
		mDelegate = workDelegate;
	}

	public override bool DoWork()
	{
		mDelegate();
		return true;
	}
	
	private DoWorkDelegate	mDelegate;
}


/// <summary>
/// Lazy singleton with a main thread queue drained one step per Update and one background worker
/// thread. Initialize must be called on the main thread before use.
/// </summary>
public class JobQueue
{
	private class WorkerThread
	{
		public WorkerThread()
		{
			mSignal = new AutoResetEvent(false);
			mThread = new Thread(Worker);
			mThread.Start();
		}
		
		public void Wake()
		{
			mSignal.Set();
		}
		
		public void Terminate()
		{
			mAlive = false;
			mSignal.Set();
			mThread.Join();
		}
		
		/// <summary>
		/// Runs ready background jobs; an unfinished job goes to the back of the queue, and the
		/// thread sleeps on the signal when nothing is ready.
		/// </summary>
		private void Worker()
		{
			while (mAlive)
			{
				Job waitingJob = JobQueue.Instance.GetReadyBackgroudThreadJob();
				if(waitingJob != null)
				{
					bool finished = waitingJob.DoWork();
					if (finished)
					{
						JobQueue.Instance.ClearDependencyFromWaitingJobs(waitingJob);
					}
					else
					{
						JobQueue.Instance.AddBackgroundJob(waitingJob);
					}
				}
				else
				{
					// AutoResetEvent keeps a Set made while the worker is busy, so a wake between
					// the check and the wait is not lost.
					mSignal.WaitOne();
				}
			}
		}
		
		private AutoResetEvent	mSignal;
		private Thread			mThread;
		private bool			mAlive = true;
	}

	//----------------------------

	private class SwitchToMainThreadJob : Job
	{
		public SwitchToMainThreadJob(Job mainThreadJob)
		{
			mSignal = new AutoResetEvent(false);
			mMainThreadJob = mainThreadJob;
		}
		
		public AutoResetEvent Signal
		{
			get {return mSignal;} 
		}
		
		/// <summary>
		/// Shutdown calls Destroy so a thread blocked on this wrapper is released even though the
		/// job never finished.
		/// </summary>
		public override void Destroy()
		{
			mSignal.Set();
		}
		
		public override bool DoWork()
		{
			bool finished = mMainThreadJob.DoWork();
			if (finished)
			{
				mSignal.Set();
			}
			return finished;
		}

		private AutoResetEvent	mSignal;
		private Job				mMainThreadJob;
	}
	
	//--------------------------------------------------

	private const int	k_NumBackGroundThreads = 1;

	public static JobQueue Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new JobQueue();
            }
            return s_Instance;
        }
    }
	
	public bool Initialize()
	{
		mMainThreadId = Thread.CurrentThread.ManagedThreadId;
		mMainThreadLockObject = new object();
		mBackgroundThreadLockObject = new object();
		mMainThreadWaitingJobs = new List<Job>();
		mBackgroundThreadWaitingJobs = new List<Job>();
		mBackgroundThreads = new WorkerThread[k_NumBackGroundThreads];
		for (int i = 0; i < k_NumBackGroundThreads; ++i)
		{
			mBackgroundThreads[i] = new WorkerThread();
		}
		
		return true;
	}
	
	public void Shutdown()
	{
		// Waiting wrappers are released before the workers are joined.
		int count = mMainThreadWaitingJobs.Count;
		for (int i = 0; i < count; ++i)
		{
			mMainThreadWaitingJobs[i].Destroy();
		}
		
		// Terminate threads
		for (int i = 0; i < k_NumBackGroundThreads; ++i)
		{
			// Terminate joins the thread, so this blocks until the worker's current DoWork
			// returns.
			mBackgroundThreads[i].Terminate();
		}
				
		// Destroy contents
		mMainThreadLockObject = null;
		mBackgroundThreadLockObject = null;
		mMainThreadWaitingJobs = null;
		mBackgroundThreadWaitingJobs = null;
		mBackgroundThreads = null;
		mMainThreadActiveJob = null;
	}

	public void Update(float dTime)
	{
		// Queue lists are null before Initialize and after Shutdown; every entry point checks this
		// and then does nothing.
		if (mMainThreadWaitingJobs != null)
		{
			// Find next available job on this thread
			if (mMainThreadActiveJob == null)
			{
				mMainThreadActiveJob = GetReadyMainThreadJob();
			}
			
			// Do some work
			if (mMainThreadActiveJob != null)
			{
				// Only one DoWork step per frame, so a long job shares the main thread with other
				// ready jobs.
				bool finished = mMainThreadActiveJob.DoWork();
				
				// Put back at the end of the queue if not done yet
				if(!finished)
				{
					AddMainThreadJob(mMainThreadActiveJob, false);
				}
				else
				{
					ClearDependencyFromWaitingJobs(mMainThreadActiveJob);
				}
				
				mMainThreadActiveJob = null;
			}
		}
	}
	
	// AddBackgroundJob
	//
	// Adds a job to the background thread that will run asynchronously. Progress can be
	// checked by checking when dependencies are cleared.
	public void AddBackgroundJob(Job job)
	{
		if (mMainThreadWaitingJobs != null)
		{
			bool immediatelyAvailable = false;
			lock (mBackgroundThreadLockObject)
			{
				mBackgroundThreadWaitingJobs.Add(job);
				// A job with dependencies waits until ClearDependencyFromWaitingJobs wakes the
				// worker.
				immediatelyAvailable = !job.HasDependency;
			}
			
			if (immediatelyAvailable)
			{
				// Wake up background threads!
				WakeUpBackgroundThreads();
			}
		}
	}
	
	// AddMainThreadJob
	//
	// Adds a job to the main thread queue. If forceSynchronous is true and the caller is on the
	// main thread, the job is not queued but runs synchronously until it is finished and then
	// returns. If forceSynchronous is true and the caller is on another thread, the job is queued
	// and the calling thread waits until it is complete.
	//
	// NOTE: A job forced to run synchronously on the main thread must not be dependent on any
	// other jobs as otherwise it will stop and return without completing. This is because forcing
	// a job to run synchronously, even if it has dependencies, could lead to a deadlock.
	public void AddMainThreadJob(Job job, bool forceSynchronous)
	{
		if (mMainThreadWaitingJobs != null)
		{
			if (!forceSynchronous)
			{
				lock (mMainThreadLockObject)
				{
					mMainThreadWaitingJobs.Add(job);
				}
			}
			else
			{
				if (Thread.CurrentThread.ManagedThreadId != mMainThreadId)
				{
					// If job is being forced to execute synchronously then the calling thread is 
					// told to wait until it is complete before continuing.
				    SwitchToMainThreadJob wrapperJob = new SwitchToMainThreadJob(job);
                            lock (mMainThreadLockObject)
                            {
                                mMainThreadWaitingJobs.Add(wrapperJob);
                            }

					// Blocks the calling thread until the main thread completes the job or
					// Shutdown runs.
					wrapperJob.Signal.WaitOne();
				}
				else
				{
					bool completed = false;
					while(!completed)
					{
						completed = job.DoWork();
						
						// NOTE: Execute is aborted if job has dependencies - a job that was run
						// synchronously must not be dependent on other jobs or else it could
						// cause a deadlock.
						if (!completed && job.HasDependency)
						{
							Debug.LogError ("Job that was run synchronously on the main thread attempted to wait on dependencies which is not supported");
							break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Called when a job finishes; removes it from every waiting job's dependencies and wakes the
	/// worker only if a background job just became ready.
	/// </summary>
	private void ClearDependencyFromWaitingJobs(Job job)
	{
		bool wakeBackgroundThread = false;
		int count = 0;

		lock (mMainThreadLockObject)
		{
			count = mMainThreadWaitingJobs.Count;
			for (int i = 0; i < count; ++i)
			{
				mMainThreadWaitingJobs[i].ClearDependency(job);
			}
		}
		
		lock (mBackgroundThreadLockObject)
		{
			count = mBackgroundThreadWaitingJobs.Count;
			for (int i = 0; i < count; ++i)
			{
				bool hadDependency = mBackgroundThreadWaitingJobs[i].HasDependency;
				mBackgroundThreadWaitingJobs[i].ClearDependency(job);
				if (hadDependency && !mBackgroundThreadWaitingJobs[i].HasDependency)
				{
					wakeBackgroundThread = true;
				}
			}
		}
		
		if (wakeBackgroundThread)
		{
			WakeUpBackgroundThreads();
		}	
	}
	
	private void WakeUpBackgroundThreads()
	{
		for (int i = 0; i < k_NumBackGroundThreads; ++i)
		{
			mBackgroundThreads[i].Wake();
		}
	}
	
	/// <summary>
	/// Returns the first ready job in queue order, or null if every waiting job still has
	/// dependencies.
	/// </summary>
	private Job GetReadyMainThreadJob()
	{
		lock (mMainThreadLockObject)
		{
			int count = mMainThreadWaitingJobs.Count;
			for (int i = 0; i < count; ++i)
			{
				if (!mMainThreadWaitingJobs[i].HasDependency)
				{
					Job job= mMainThreadWaitingJobs[i];
					mMainThreadWaitingJobs.Remove(job);
					return job;
				}
			}
		}
		
		return null;
	}
	
	private Job GetReadyBackgroudThreadJob()
	{
		lock (mBackgroundThreadLockObject)
		{
			int count = mBackgroundThreadWaitingJobs.Count;
			for (int i = 0; i < count; ++i)
			{
				if (!mBackgroundThreadWaitingJobs[i].HasDependency)
				{
					Job job= mBackgroundThreadWaitingJobs[i];
					mBackgroundThreadWaitingJobs.Remove(job);
					return job;
				}
			}
		}
		
		return null;
	}
	
	//------------

	private static JobQueue	s_Instance;
	
	private List<Job>		mMainThreadWaitingJobs;
	private List<Job>		mBackgroundThreadWaitingJobs;

	private object			mMainThreadLockObject;
	private object			mBackgroundThreadLockObject;
	
	private WorkerThread[]	mBackgroundThreads;
	
	private Job				mMainThreadActiveJob;
	
	private int				mMainThreadId;
}
