using System;

namespace Seal.DesignPattern
{
	/// <summary>
	/// Runs a work in three phases (Previous, Work, Exit), each of Start, Execute and Exit. The
	/// Work phase is skipped once the Previous phase has exited; in it the step set by setNextStep
	/// runs again and again until it is set to null, an exit is called or a cancel is asked for.
	/// The Exit phase always runs.
	/// </summary>
	public abstract class MessageWorker
	{
		public EWorkerResult WorkerResult { get; protected set; }
		public bool Terminated { get; protected set; }
		public bool Canceled { get; private set; }

		private Action NextStep;
		private bool Exited;

		public abstract int getTotalVolume();
		public abstract int getProcessedVolume();

		protected abstract void PreviousStart();
		protected abstract void PreviousExecute();
		protected abstract void PreviousExit();
		protected abstract void WorkStart();
		protected abstract void WorkExecute();
		protected abstract void WorkExit();
		protected abstract void ExitStart();
		protected abstract void ExitExecute();
		protected abstract void ExitExit();

		/// <summary>
		/// Runs the worker on the calling thread until it ends.
		/// </summary>
		public void run()
		{
			Exited = false;
			PreviousStart();
			PreviousExecute();
			PreviousExit();
			if (!Exited)
			{
				WorkStart();
				WorkExecute();
				while (!Exited && null != NextStep)
				{
					if (Canceled)
					{
						WorkerResult = EWorkerResult.CANCELED;
						break;
					}
					NextStep();
				}
				WorkExit();
			}
			ExitStart();
			ExitExecute();
			ExitExit();
		}

		/// <summary>
		/// Asks the running worker to stop before its next step.
		/// </summary>
		public void cancel()
		{
			Canceled = true;
		}

		protected void setNextStep(Action step)
		{
			NextStep = step;
		}

		protected void SuccessfullyExit()
		{
			exit(EWorkerResult.SUCCESS);
		}

		protected void AbortExit()
		{
			exit(EWorkerResult.ABORTED);
		}

		protected void ErrorExit()
		{
			exit(EWorkerResult.ERROR);
		}

		private void exit(EWorkerResult result)
		{
			WorkerResult = result;
			Exited = true;
		}
	}
}
