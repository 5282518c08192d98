/*
 * Form contract that displays a list of active status indicator names passed in as strings.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IStatusIndicatorForm : IView, IDisposable, ISynchronizer
    {
        void Display(IList<string> activeIndicators);
    }
}
