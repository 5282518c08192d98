#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Messages;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;

#endregion

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
	/// <summary>
	/// PIN entry page: starts the field devices on a background thread while the PIN is typed, then
	/// moves to the service pages, or back when cancelled or failed.
	/// </summary>
	public class PinEntryPagePresenter : BasePresenter, IPagePresenter
	{
		//State
		Cache<CacheKey, object>					cache;
		IPinEntryPage							view;
		IMediator								mediator;
		IContainer								container;
		RouteReadingSettings					settings;
		ITextDialogDisplayer					textDialogDisplayer;
		ICursorChanger							cursorChanger;
		IMenuHost								host;
		PinEntryPageModel 						model;
		/// <summary>
		/// Set when device start-up finished with errors or warnings before the progress view was
		/// shown, so the next OK press shows progress first.
		/// </summary>
		bool 									needsToViewProgress;
		bool 									completed;
		object 									locker;
		/// <summary>
		/// Cleared by the Back handler to stop the start-up loop between steps; the worker checks
		/// it after each step.
		/// </summary>
		bool 									executing;
		Thread executingThread;

		//Constructors
		public PinEntryPagePresenter(
			IPinEntryPage view,
			Cache<CacheKey, object> cache,
			IMediator mediator,
			ITextDialogDisplayer textDialogDisplayer,
			IContainer container,
			RouteReadingSettings settings,
			ICursorChanger cursorChanger
		)
		{
			this.view = view;
			this.cache = cache;
			this.mediator = mediator;
			this.container = container;
			this.textDialogDisplayer = textDialogDisplayer;
			this.settings = settings;
			this.cursorChanger = cursorChanger;
			this.needsToViewProgress = false;
			this.completed = false;
			this.locker = new object();


			model = new PinEntryPageModel();

			view.ChangeCulture(Resources.Culture);
			this.container.Inject<IIdentity>(model);
			//The Identity stuff is probably unnecessary, but doesn't hurt
			//Did this because I didn't want view to have dependency on RouteReadingLib.PrincipalModel
			this.view.DataContext = model;
			model.PropertyChanged			+= OnPropertyChanged;
			this.view.EnterButtonPressesd	+= OnEnterButtonPressed;

			this.mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
			this.mediator.Subscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
		}


		//Event Handlers
		void OnEnterButtonPressed(object sender, System.EventArgs e)
		{
			// Enter acts as OK only when OK is enabled, which needs a valid PIN or a finished
			// start-up.
			if(host.LeftEnabled) OnLeftSoftKeyPressed(new LeftSoftKeyPressed());
		}
		void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
		{
			//This bit of code keeps the presenter in reading mode instead of office mode after a successful log in.
			//But we need to do this regardless
			model.IsAuthenticated = true;

			//This is needed if we get to this point during PIN entry.
			if(!model.ShowProgress)
			{
				//If something bad happens during login then we need to display its progress
				if(!completed || needsToViewProgress)
				{
					// The wait cursor is shown only while start-up is still running with nothing
					// to review.
					if(!completed && !needsToViewProgress) cursorChanger.Change("WaitCursor");

					model.ShowProgress = true;
					//We have to reset lefteEnabled with this info, otherwise programmatic exit when PIN text is too short wil break the UI
					host.LeftEnabled = completed;
					host.RightEnabled = needsToViewProgress;
					needsToViewProgress = false;
					return;
				}
			}
			//I'm not sure the LeftEnable and RightEnabled are needed here anymore, but we can get through to this point
			//In the absence of login operation - in which case the menu is wrong, so reset it here.
			host.LeftEnabled = false;
			// Reached once start-up has completed with no pending progress to review, or while
			// progress is already shown.
			host.RightEnabled = false;
			mediator.Publish<ChangePage>(new ChangePage("Paged Services"));
		}
		bool CheckPIN()
		{
			// A PIN is valid with 3 to 7 characters inclusive; null counts as invalid.
			return model.PIN != null && model.PIN.Length >= 3 && model.PIN.Length <= 7;
		}
		void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			this.host.LeftEnabled = CheckPIN();
		}
		void OnRightSoftKeyPressed(RightSoftKeyPressed msg)
		{
			if (!completed)
			{
				// Cancelling stops the worker after the current step without waiting for it, then
				// disposes any manager the worker already cached.
				if (executingThread != null && executing)
				{
					executing = false;
					// The worker disposes a manager it has not cached yet when it sees the cancel.
					cursorChanger.Change("Default");
					if (cache.ContainsEntry<IServiceManager>())
					{
						cache.Get<IServiceManager>().SafeDispose();
						cache.Remove<IServiceManager>();
					}
				}
			}
			else
			{
				this.host.RightEnabled = false;
				this.host.LeftEnabled = false;
				// After completion the manager is cached unless start-up ended in errors, which
				// dispose and remove it.
				cache.Get<IServiceManager>().SafeDispose();
				cache.Remove<IServiceManager>();
			}
			mediator.Publish<BackPage>(new BackPage());
		}
		public void Attach(IMenuHost host)
		{
			this.host = host;

			// An existing manager means the page was entered on the way back, so it shuts the
			// devices down instead of asking for a PIN.
			bool hasDeviceManager = cache.ContainsEntry<IServiceManager>();

			this.host.LeftEnabled	= false;
			this.host.LeftText		= Resources.Ok;
			// Back stays disabled while devices are closing so the shutdown cannot be interrupted.
			this.host.RightEnabled	= !hasDeviceManager;
			this.host.RightText		= Resources.Back;
			model.ShowProgress = hasDeviceManager;
			this.host.Title = hasDeviceManager ? Resources.Closing_Devices : Resources.PinEntry_Title;

			host.Attach(view);

			executingThread = new Thread(() =>
			                             	{
			                             		if (hasDeviceManager)
			                             		{
			                             			// Cursor changes go through Invoke because this runs
			                             			// off the UI thread.
			                             			view.Invoke(() =>
			                             			            	{
			                             			            		cursorChanger.Change("WaitCursor");
			                             			            	});
			                             			cache.Get<IServiceManager>().SafeDispose();
			                             			cache.Remove<IServiceManager>();
			                             			mediator.Publish<BackPage>(new BackPage());
															view.Invoke(() =>
																			{
																				cursorChanger.Change("Default");
																			});
			                             			return;
			                             		}
			                             		IServiceManager manager = null;
			                             		try
			                             		{
			                             			executing = true;
			                             			IEnumerable<DeviceConfiguration> configurations = settings.GetDeviceConfigurations();
			                             			manager = container.GetInstance<IServiceManager>();
			                             			// Initialize returns the ordered steps; the view is
			                             			// bound to the same list so each Invalidate redraws
			                             			// their updated state.
			                             			IList<RenderedProgressStep> steps = manager.Initialize(configurations);
			                             			view.SteppedProgressDataSource = steps;
			                             			for (int i = 0;
			                             			     executing && i < steps.Count;
			                             			     i++)
			                             			{
			                             				steps[i].Execute();
			                             				view.Invalidate();
			                             			}
			                             			// The manager is cached even when steps failed, so
			                             			// later cleanup finds and disposes it.
			                             			if (!executing) { manager.SafeDispose(); return; }
			                             			cache.Set(manager);
			                             			view.Invoke(() =>
			                             			            	{
			                             			            		cursorChanger.Change("Default");
			                             			            	});
			                             			// After a cancel the Back handler owns cleanup and
			                             			// navigation, so the worker stops here.
			                             			if (!executing) return;
			                             			// Decided on the UI thread, so an OK pressed meanwhile either sees the
			                             			// start-up completed or has shown the progress this reads.
			                             			view.Invoke(() => {
			                             			if (steps.Any(item => item.ErrorType == ErrorType.Blocking))
			                             			{
			                             				// When progress isn't shown yet, errors are kept for
			                             				// the next OK press to reveal; OK stays disabled
			                             				// since completed stays false.
			                             				needsToViewProgress = !model.ShowProgress;
			                             				cache.Get<IServiceManager>().SafeDispose();
			                             				cache.Remove<IServiceManager>();

			                             				this.host.RightEnabled = true;
			                             			}
			                             			else if (steps.Any(item => item.ErrorType == ErrorType.Warning))
			                             			{
			                             				// Warnings still allow continuing: completed is set,
			                             				// so OK proceeds once the PIN is valid.
			                             				needsToViewProgress = !model.ShowProgress;

			                             				this.host.RightEnabled = true;
			                             				this.host.LeftEnabled = CheckPIN();
			                             				completed = true;
			                             			}
			                             			else if (model.ShowProgress)
			                             			{
			                             				// The user already pressed OK and is watching
			                             				// progress, so a clean start-up goes straight to the
			                             				// service pages.
			                             				this.host.RightEnabled = false;
			                             				this.host.LeftEnabled = false;
			                             				mediator.Publish<ChangePage>(new ChangePage("Paged Services"));
			                             			}
			                             			else
			                             			{
			                             				this.host.LeftEnabled = CheckPIN();
			                             				this.host.RightEnabled = true;
			                             				completed = true;
			                             			}
			                             			});
			                             		}
			                             		catch (Exception ex)
			                             		{
			                             			// Any failure during start-up shows the full
			                             			// exception text and returns to the previous page.
			                             			textDialogDisplayer.Show(ex.ToString(), Resources.Error, TextDialogButtons.OK);
			                             			this.host.LeftEnabled = false;
			                             			if (cache.ContainsEntry<IServiceManager>()) cache.Remove<IServiceManager>();
			                             			if (manager != null) manager.SafeDispose();
			                             			mediator.Publish<BackPage>(new BackPage());
			                             		}
			                             		executing = false;

			                             	});
			executingThread.Start();
		}


		//Overrides of BasePresenter
		protected override void DisposeManaged()
		{
			if(null != host)
			{
				host = null;
			}
			if(null != view)
			{
				view.EnterButtonPressesd -= OnEnterButtonPressed;
				view.Remove();
				view = null;
			}
			if(null != model)
			{
				model.PropertyChanged -= OnPropertyChanged;
				// Swapping in the null synchronizer keeps property changes raised later by the
				// worker from being marshalled to a disposed view.
				model.Synchronizer = NullSynchronizer.Instance;
				model = null;
			}
			if(null != mediator)
			{
				mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
				mediator.Unsubscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
				mediator = null;
			}
		}
	}
}
