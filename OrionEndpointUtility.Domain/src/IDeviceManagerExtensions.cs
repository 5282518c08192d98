using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    /// <summary>
    /// A set of methodes that allow the caller to retry a coms based action.
    /// </summary>
    public static class IDeviceManagerExtensions
    {
        ///<summary>
        ///Tries to execute the command passed as parameter. If it is unsuccessful, then
        ///displays the message with the reason on the <paramref name="textDialogDisplayer"/> and gives the 
        ///option to the user to retry or to cancel the operation.
        ///</summary>
        public static void Execute(this IDeviceManager manager, ITextDialogDisplayer textDialogDisplayer, ISynchronizer synchronizer, object command)
        {
            // The empty action means a declined retry ends quietly; errors are only reported
            // through the dialog.
            manager.Execute(textDialogDisplayer, synchronizer, command, () => { });
        }

        ///<summary>
        ///Tries to execute the command passed as parameter. If it is unsuccessful, then
        ///displays the message with the reason on the textDialogDisplayer and gives the 
        ///option to the user to retry or to execute the action on the <paramref name="onError"/>.
        ///</summary>
        public static void Execute(this IDeviceManager manager, ITextDialogDisplayer textDialogDisplayer, ISynchronizer synchronizer, object command, Action onError)
        {
            var shouldContinue = true;
            var wasExited = false;
            IList<Error> errors = new List<Error>();

            // Loops until the command returns no errors or the user answers No to the retry
            // prompt.
            while (shouldContinue)
            {
                Container.Instance.GetInstance<ICursorChanger>().Change("WaitCursor");
                errors = manager.Execute(command);
                shouldContinue = errors.Count > 0;
                if (shouldContinue)
                {
                    // The wait cursor is reset before the dialog so the technician is not shown a
                    // busy cursor while being asked.
                    Container.Instance.GetInstance<ICursorChanger>().Change("Default");
                    shouldContinue = textDialogDisplayer.ShowOn(synchronizer, errors.Select(item => item.Message).DelimitStrings(Environment.NewLine), Resources.Do_you_want_to_retry, TextDialogButtons.Yes | TextDialogButtons.No) == TextDialogResult.Yes;
                    // Cleared so the next pass starts from the errors of the new attempt only.
                    errors.Clear();
                    wasExited = !shouldContinue;
                }
            }

            // onError runs only when the user declined a retry, never after a success.
            if (wasExited && onError != null)
            {
                onError();
            }
            // Runs on every exit path that returns normally, so the cursor is always left at
            // Default.
            Container.Instance.GetInstance<ICursorChanger>().Change("Default");
        }

        ///<summary>
        ///Tries to connect to the device passed as parameter. If it is unsuccessful then, displays
        ///an error message on the textDialogDisplayer passed as parameter and allows
        ///the user to retry or cancel the operation.
        ///</summary>
        public static bool TryConnecting(this IDeviceManager manager, string deviceName, ITextDialogDisplayer textDialogDisplayer, ISynchronizer synchronizer)
        {
            return manager.TryConnecting(deviceName, textDialogDisplayer, synchronizer, true);
        }

        ///<summary>
        ///Tries to connect to the device passed as parameter. If it is unsuccessful then, displays
        ///an error message on the textDialogDisplayer passed as parameter and allows
        ///the user to retry or cancel the operation.
        ///</summary>
        public static bool TryConnecting(this IDeviceManager manager, string deviceName, ITextDialogDisplayer textDialogDisplayer, ISynchronizer synchronizer, bool showMessage)
        {
            // An existing connection is reused and no connect attempt or dialog happens.
            if (manager.IsConnected)
            {
                return true;
            }

            var shouldContinue = true;
            var result = false;
            while (shouldContinue)
            {
                Container.Instance.GetInstance<ICursorChanger>().Change("WaitCursor");
                var errors = manager.Connect();
                // Only FailureToInitializeDevice errors count as a failure; other error types are
                // treated as a successful connect. result and shouldContinue share the value, so
                // result holds the outcome of the last attempt.
                result = shouldContinue = errors.Any(item => item.Type == ErrorType.FailureToInitializeDevice);
                // With showMessage false a failure ends the loop after one attempt without asking
                // the user.
                if (shouldContinue && showMessage)
                {
                    Container.Instance.GetInstance<ICursorChanger>().Change("Default");
                    shouldContinue = textDialogDisplayer.ShowOn(synchronizer, 
                        errors.Select(item => item.Message).DelimitStrings(Environment.NewLine), 
                        string.Format(Resources.Error_Connecting, deviceName),
                        TextDialogButtons.Yes | TextDialogButtons.No) == TextDialogResult.Yes;
                }
                else
                {
                    shouldContinue = false;
                }
            }
            Container.Instance.GetInstance<ICursorChanger>().Change("Default");
            // result is true when the last attempt failed, so the method returns true only on a
            // connect with no initialization failure.
            return !result;
        }
    }
}
