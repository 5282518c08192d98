/*
 * Wraps device-manager calls in a retry loop driven by a Yes/No dialog, with a wait cursor shown
 * while the device works. Execute repeats a command until it returns no errors or the user
 * declines. TryConnecting repeats a connect until no Failure-type error comes back or the user
 * declines. Both fetch the cursor changer from the container on each use and restore the default
 * cursor before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.ESeriesProgrammer.Properties;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer
{
	public static class IDeviceManagerExtensions
	{
		/// <summary>
		/// Passes an empty error callback, so declining a retry has no further effect.
		/// </summary>
		public static void Execute( this IDeviceManager manager, ITextDialogDisplayer textDialogDisplayer, ISynchronizer synchronizer, object command )
		{
			manager.Execute( textDialogDisplayer, synchronizer, command, () =>
			{
			});
		}

		/// <summary>
		/// Any returned error, of any type, brings up the retry prompt; onError runs only when the
		/// user answers No, never after a success.
		/// </summary>
		public static void Execute( this IDeviceManager manager, ITextDialogDisplayer textDialogDisplayer, ISynchronizer synchronizer, object command, Action onError )
		{
			var retry = true;
			var canceled = false;

			IList< Error > errors = new List< Error >();

			while ( retry )
			{
				Container.Instance.GetInstance< ICursorChanger >().Change( "WaitCursor" );

				errors = manager.Execute( command );
				retry = errors.Count > 0;

				if ( retry )
				{
					Container.Instance.GetInstance< ICursorChanger >().Change( "Default" );

					var response = textDialogDisplayer.ShowOn( synchronizer,
						string.Join( Environment.NewLine, errors.Select( item => item.Message ) ),
						"Do you want to retry?", TextDialogButtons.No | TextDialogButtons.Yes );

					retry = response == TextDialogResult.Yes;
					errors.Clear();
					canceled = !retry;
				}
			}

			if ( canceled && onError != null )
			{
				onError();
			}

			Container.Instance.GetInstance< ICursorChanger >().Change( "Default" );
		}

		public static bool TryConnecting( this IDeviceManager manager, string deviceName, ITextDialogDisplayer textDialogDisplayer, ISynchronizer synchronizer )
		{
			return manager.TryConnecting( deviceName, textDialogDisplayer, synchronizer, true );
		}

		public static bool TryConnecting( this IDeviceManager manager, string deviceName, ITextDialogDisplayer textDialogDisplayer, ISynchronizer synchronizer, bool showMessage )
		{
			if ( manager.IsConnected )
			{
				return true;
			}

			var retry = true;
			var canceled = false;

			while ( retry )
			{
				Container.Instance.GetInstance< ICursorChanger >().Change( "WaitCursor" );

				var errors = manager.Connect();

				// Only Failure errors count, so other error types leave the connection treated as
				// made: a single Information error returns true with no prompt.
				canceled = errors.Any( item => item.Type == ErrorType.Failure );
				retry = canceled;

				// With showMessage false, a failure ends the loop after one attempt.
				if ( retry && showMessage )
				{
					Container.Instance.GetInstance< ICursorChanger >().Change( "Default" );

					var response = textDialogDisplayer.ShowOn( synchronizer,
						string.Join( Environment.NewLine, errors.Select( item => item.Message ) ),
						string.Format( Resources.Error_Connecting, deviceName ),
						TextDialogButtons.No | TextDialogButtons.Yes );

					retry = response == TextDialogResult.Yes;
				}
				else
				{
					retry = false;
				}
			}

			Container.Instance.GetInstance< ICursorChanger >().Change( "Default" );

			// True when the last attempt had no Failure, including a success after an accepted
			// retry.
			return !canceled;
		}
	}
}
