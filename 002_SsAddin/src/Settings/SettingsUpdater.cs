using System;
using System.Diagnostics;
using System.Windows.Forms;
using Seal.DesignPattern;
using Seal.Net;
using Seal.Slogger;
using SsOutlook;
using SsSettings;

// This file is for license use.

namespace SsAddin.Settings
{
    /// <summary>
    /// Update the local enviroment setting from server.
    /// </summary>
    public class SettingsUpdater : MessageWorker
    {
        /// <summary>
        /// Three steps of progress: the lock check, the need-update check and the download. Each
        /// finished step adds one; an early finish jumps straight to the total.
        /// </summary>
        private int TotalVolume;
        private int ProcessedVolume;

        GlobalSettings GSettings;
        BizLogic Logic;
        SscLogger Logger;

        Stopwatch Timer;
        /// <summary>
        /// Timeout for each server wait, in seconds, checked in doWait.
        /// </summary>
        private const int MAX_WAIT_SECONDS = 10;

        /// <summary>
        /// Get the flag that local enviroment setting files are updated.
        /// When this flag is true, should be notify the files are updated to main applocation.
        /// </summary>
        public bool Updated { get; private set; }

        /// <summary>
        /// Get the error message recognited during working.
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Generate the instance for the domain.
        /// </summary>
        /// <param name="logic">The BizLogic's instance</param>
        public SettingsUpdater(BizLogic logic, GlobalSettings global_settings)
        {
            this.Logic = logic;
            this.Logger = ((AddinLogic)logic).Logger;

            TotalVolume     = 3;
            ProcessedVolume = 0;
            Terminated      = false;
            GSettings       = global_settings;
            Updated         = false;
            Timer           = null;
        }

        /// <summary>
        /// Gets the domain total volume work.
        /// </summary>
        /// <returns>domain total volume work.</returns>
        public override int getTotalVolume()
        {
            return this.TotalVolume;
        }

        /// <summary>
        /// Gets the domain processed volume work.
        /// </summary>
        /// <returns>domain processed volume work.</returns>
        public override int getProcessedVolume()
        {
            return this.ProcessedVolume;
        }

        /// <summary>
        /// Invoke the preparation process before the major process work.
        /// </summary>
        protected override void PreviousStart()
        {
            // Starts as ABORTED. In this class only onUpdateFinished sets SUCCESS.
            WorkerResult = EWorkerResult.ABORTED;

            Logger?.debugLog($"{nameof(SettingsUpdater)}::PreviousStart");
        }

        /// <summary>
        /// Invoke the execute process before the major process work.
        /// </summary>
        protected override void PreviousExecute()
        {
            Logger?.debugLog($"{nameof(SettingsUpdater)}::{nameof(PreviousExecute)}");
            // Without lockable global settings there is nothing to fetch, so the worker finishes
            // at once with full progress.
            if ((null     == GSettings) ||
                (null     == GSettings.Data) ||
                (null     == GSettings.Data.SettingLock) ||
                (false    == GSettings.Data.SettingLock.Lockable))
            {
                this.ProcessedVolume = this.TotalVolume;
                base.SuccessfullyExit();
            }
            else
            {
                this.ProcessedVolume++;
            }
        }

        /// <summary>
        /// Invoke the clean up process after the preparation process.
        /// </summary>
        protected override void PreviousExit()
        {
            // Nothing to do now.
        }

        /// <summary>
        /// Invoke the preparation process before the major process work.
        /// </summary>
        protected override void WorkStart()
        {
            Logger?.debugLog($"{nameof(SettingsUpdater)}::WorkStart");
        }

        /// <summary>
        /// Invoke process for the major work.
        /// You must set the major function process at the WorkExecute.
        /// </summary>
        protected override void WorkExecute()
        {
            Logger?.debugLog($"{nameof(SettingsUpdater)}::WorkExecute");
            base.setNextStep(this.doCheckUpdate);
        }

        /// <summary>
        /// Invoke the clean up process after the major process.
        /// </summary>
        protected override void WorkExit()
        {
            Logger?.debugLog($"{nameof(SettingsUpdater)}::WorkExit");
        }

        /// <summary>
        /// The termination process start.
        /// </summary>
        protected override void ExitStart()
        {
            Logger?.debugLog($"{nameof(SettingsUpdater)}::ExitStart");
        }

        /// <summary>
        /// The termination process execution.
        /// </summary>
        protected override void ExitExecute()
        {
            Logger?.debugLog($"{nameof(SettingsUpdater)}::ExitExecute");
        }

        /// <summary>
        /// The termination process end.
        /// </summary>
        protected override void ExitExit()
        {
            Logger?.debugLog($"{nameof(SettingsUpdater)}::ExitExecute");

            // A success that arrives after a cancel request is reported as CANCELED.
            if ((EWorkerResult.SUCCESS == WorkerResult) && (true == Canceled))
            {
                WorkerResult = EWorkerResult.CANCELED;
            }

            // Setting Terminated stops the timeout check in doWait.
            Terminated = true;
        }
        #region Action functions

        /// <summary>
        /// Check updates.
        /// </summary>
        private void doCheckUpdate()
        {
            Logger?.traceLog($"license working :start checking need to update");

            // Subscribes before the request is sent, so a result raised during CheckNeedUpdate is
            // not missed. The handler removes itself.
            this.GSettings.CheckNeedUpdateFinished += this.onCheckNeedUpdateFinished;
            this.GSettings.CheckNeedUpdate(this.Logic);
            // The timer starts after the request is issued and is stopped by the completion
            // handler.
            this.Timer = new Stopwatch();
            this.Timer.Start();

            this.setNextStep(this.doWait);
        }

        /// <summary>
        /// Wait to finish.
        /// </summary>
        private void doWait()
        {
            // Pumps Windows Forms messages, so completion events on the UI thread can run while
            // this step polls.
            Application.DoEvents();
            if (    (false == Terminated) 
                 && (null != Timer))
            {
                TimeSpan t = Timer.Elapsed;
                // Compares the Seconds component of the elapsed time with MAX_WAIT_SECONDS. Past
                // that limit the worker aborts with a timeout message.
                if (MAX_WAIT_SECONDS < t.Seconds)
                {
                    Logger?.traceLog($"license working :Update license timeouted.");
                    ErrorMessage = "Update license timeouted.";
                    base.AbortExit();
                }
            }
        }
        #endregion

        #region Event handler functions

        /// <summary>
        /// Handle the when finished to check update.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event parameters.</param>
        private void onCheckNeedUpdateFinished(object sender, SettingEventArgs e)
        {
            // Unsubscribes first, so repeated runs do not stack handlers on the shared settings
            // object.
            this.GSettings.CheckNeedUpdateFinished -= this.onCheckNeedUpdateFinished;
            Logger?.debugLog($"{nameof(SettingsUpdater)}::{nameof(onCheckNeedUpdateFinished)}");

            // Stops the timer, so doWait cannot time out once the answer has arrived.
            this.Timer?.Stop();

            // A non-empty message means the check failed. Otherwise Flag tells whether newer
            // settings exist on the server.
            if (!string.IsNullOrEmpty(e.Message))
            {
                Logger?.traceLog($"license working :response error : {e.Message}");
                this.setNextStep(null);
                ErrorMessage = e.Message;
                base.ErrorExit();
            }
            else if(e.Flag)
            {
                Logger?.traceLog($"license working :Need to update!");
                this.setNextStep(this.doUpdate);
                this.ProcessedVolume++;
            }
            else
            {
                Logger?.debugLog($"license working :No need to update.");
                this.setNextStep(null);
                this.ProcessedVolume = this.TotalVolume;
                base.SuccessfullyExit();
            }
        }

        /// <summary>
        /// Update the local setting file with you do some thing.
        /// </summary>
        private void doUpdate()
        {
            Logger?.traceLog($"license updating:start to update!");

            this.GSettings.UpdateFinished += this.onUpdateFinished;
            this.GSettings.ReadFromServer(this.Logic);
            // Stopwatch.Start resumes without a reset, so elapsed time carries on from the check
            // step.
            this.Timer.Start();

            this.setNextStep(this.doWait);
        }

        /// <summary>
        /// Handle the when finished to check update.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event parameters.</param>
        private void onUpdateFinished(object sender, SettingEventArgs e)
        {
            Logger?.traceLog($"license updating:finished to update!");
            GSettings.UpdateFinished -= this.onUpdateFinished;

            if(!string.IsNullOrEmpty(e.Message))
            {
                Logger?.traceLog($"license updater: error by "+ e.Message);
                ErrorMessage = e.Message;
                base.ErrorExit();
            }
            else
            {
                // The only place this class reports SUCCESS.
                WorkerResult = EWorkerResult.SUCCESS;

                Logger?.traceLog($"license updating:update finished!");

                this.Updated = true;
                this.ProcessedVolume++;
            }
            // Cleared in both branches, so doWait is no longer scheduled.
            this.setNextStep(null);
        }
        #endregion
    }
}
