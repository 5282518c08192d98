/*
 * Pages through an endpoint's stored interval history and lists each status indicator alarm it
 * finds, with the span of reads that showed it. The left soft key starts, pauses, resumes or
 * reruns a background download that fetches reads 64 at a time and feeds each to StatusUpdate.
 * StatusUpdate opens a row when an alarm appears and closes it when a read lacks it. readIndex,
 * previousRead and the per-indicator model entries carry state across pages and pauses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.CellularIRCommands;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;
using StatusIndicator = CalvaVo.FieldSoftware.Orion.StatusIndicator;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
	public class OrionCellularStatusRetrievalPresenter : BasePresenter, IPagePresenter
	{
		IStatusRetrievalForm view;
		readonly IMediator mediator;
		readonly IDeviceManager deviceManager;
		readonly ITextDialogDisplayer textDialogDisplayer;
		IMenuHost host;
		StatusRetrievalDialogViewModel model;
		/// <summary>
		/// True while a worker is queued or running; it is set by the key handler and cleared by
		/// the worker.
		/// </summary>
		bool extracting;
		OrionCellularProfileRead previousRead;
		BindingList<StatusRetrievalViewModel> statusIndicators;

        /// <summary>
        /// Next history position to fetch. It survives a pause and is reset to 0 only when a pass
        /// reaches the end, so the next press then starts over.
        /// </summary>
        int readIndex;
        uint totalReadCount;

        /// <summary>
        /// The same BindingList is given to the model and to the view, so rows the worker adds or
        /// clears show up in the view.
        /// </summary>
        public OrionCellularStatusRetrievalPresenter(IStatusRetrievalForm view, IMediator mediator, 
			IDeviceManager deviceManager, ITextDialogDisplayer textDialogDisplayer)
		{
			this.view = view;
			this.mediator = mediator;
			this.deviceManager = deviceManager;
			this.textDialogDisplayer = textDialogDisplayer;
			model = new StatusRetrievalDialogViewModel();
			statusIndicators = new BindingList<StatusRetrievalViewModel>();
			model.StatusIndicators = statusIndicators;
			model.Synchronizer = view;
			view.DataContext = model;
			view.StatusIndicatorDataContext = statusIndicators;

			mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
		}

		/// <summary>
		/// Applies one read to each indicator, where a null entry means no open span. Example,
		/// newest first: t3 and t2 show alarm A and t1 does not. t3 opens the row with stop t3, t2
		/// changes nothing, and t1 closes it with start t2.
		/// </summary>
		void StatusUpdate(OrionCellularProfileRead read)
		{
			// Iterates a copy of the keys so the entries can be reassigned inside the loop.
			foreach (StatusIndicator indicator in new List<StatusIndicator>(model.StatusDownLoadModels.Keys))
			{ 
				if (model.StatusDownLoadModels[indicator] == null && read.Statuses.Contains(indicator))
				{
                    model.StatusDownLoadModels[indicator] = new StatusRetrievalViewModel(indicator.ToString(), "Detected");
					model.StatusIndicators.Add(model.StatusDownLoadModels[indicator]);
					// Set once from the read that first shows the alarm, the latest one since the
					// history comes newest first; the row's text is filled in only when a later
					// read lacks it.
					model.StatusDownLoadModels[indicator].StopDateTime = read.ReadingDate.Value;
				}
				else if (model.StatusDownLoadModels[indicator] != null && !read.Statuses.Contains(indicator))
				{
                    // The start time is the last (earliest) read that still showed the alarm and
                    // the stop time the first (latest) one, so it depends on previousRead being
                    // set at the end of every call.
                    model.StatusDownLoadModels[indicator].DateTimeDescription = string.Format("Start Time: {0} -Stop Time: {1}", previousRead.ReadingDate, model.StatusDownLoadModels[indicator].StopDateTime);
				    model.StatusDownLoadModels[indicator] = null;
				}
			}

			previousRead = read;
		}
		
		void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
		{
			// A second press while extracting pauses: the loop sees Canceled and stops after its
			// current page, leaving readIndex for resume. The worker clears extracting when it
			// ends, so a press before then pauses again instead of starting a second worker.
			if (extracting)
			{
				model.Canceled = true;
				host.LeftText = Resources.Continue;
				return;
			}

			extracting = true;
			host.LeftText = Resources.Pause;
            model.ProgressVisible = true;
			model.Canceled = false;
			// Queued to the thread pool, so the key handler returns at once while the IR transfer
			// runs.
			System.Threading.ThreadPool.QueueUserWorkItem(state =>
			                                {
			                                    deviceManager.Execute(textDialogDisplayer, view, new IRCommand(coms => {
			                                        var command = new HistoricalIntervalCommand(coms);
			                                        var pageSize = (byte) 64;
			                                        // A nonzero readIndex means a paused pass: the reset
			                                        // is skipped and reading resumes with the existing
			                                        // rows and open spans.
			                                        if (readIndex == 0)
			                                        {
			                                            //start download from beginning of eeprom
			                                            statusIndicators.Clear();
			                                            foreach (StatusIndicator indicator in new List<StatusIndicator>(model.StatusDownLoadModels.Keys))
			                                                model.StatusDownLoadModels[indicator] = null;
			                                            model.Progress = 0;
			                                            // MaxProgress is this count in 64-read pages; 130
			                                            // reads give 130 / 64 = 2.03, rounded up to 3.
			                                            totalReadCount = command.Count(Unit.Gal);
			                                            //pages
			                                            model.MaxProgress = (int) Math.Ceiling(totalReadCount / (double) pageSize);
			                                        }

			                                        model.UpdateTextVisible = false;
                                                    while (readIndex < totalReadCount && !model.Canceled)
			                                        {
                                                        // readIndex advances per read returned rather than
                                                        // per page, so the next page starts right after the
                                                        // last read received.
                                                        var reads = command.Get(Unit.Gal, (ushort) readIndex, pageSize);
                                                        foreach (var read in reads)
                                                        {
                                                            readIndex++;
                                                            StatusUpdate(read);
                                                        }

			                                            model.Progress += 1;
			                                            view.Invalidate();
			                                        }

                                                    // On a pause, readIndex and the rows are kept and
                                                    // the button keeps the Continue text set by the
                                                    // handler.
                                                    if (!model.Canceled)
                                                    {
                                                        readIndex = 0;
                                                        host.LeftText = Resources.Re_Run;
                                                        model.ProgressVisible = false;
                                                    }
			                                    }));
			                                    // Cleared once the command is over, run or refused.
			                                    extracting = false;
			                                });
		}

		/// <summary>
		/// The key handler writes host.LeftText, so Attach has to run before the first press.
		/// </summary>
		public void Attach(IMenuHost host)
		{
			this.host = host;
			host.RightEnabled = true;
			host.RightText = Resources.Back;
			host.LeftEnabled = true;
			host.LeftText = Resources.Start;
			host.Title = Resources.Status_Indicators;
			host.Attach(view);
		}

		protected override void DisposeManaged()
		{
			if (model != null)
			{
				// Detaches the model from the view before the view is removed and disposed.
				model.Synchronizer = NullSynchronizer.Instance;
			    model = null;
			}

			if (mediator != null)
			{
				mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
			}

			if (host != null)
			{
				host = null;
			}

			if (view != null)
			{
				view.Remove();
				view.SafeDispose();
				view = null;
			}
		}
	}
}
