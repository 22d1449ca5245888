/*
 * Queues a background-priority callback for a controller on its view's dispatcher. Nothing is
 * queued if one is already pending, the view is closed, or the dispatcher is shutting down.
 */
using FontWeightConfig;
using Microsoft.FSharp.Core;
using System;
using System.Windows.Threading;
using ThemeFontWeight;

namespace Scheduling
{
    internal static class ApplyScheduler
    {
        internal static void ScheduleApply(ViewWeightController controller, Unit unit)
        {
            if (!controller.pending && !controller.view.IsClosed && !controller.dispatcher.HasShutdownStarted)
            {
                // Stays set after queuing, so repeat calls add nothing more.
                controller.pending = true;
                controller.dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(new FormatMapCache.ApplyWeightCallback(controller).Invoke));
            }
        }
    }
}
