/*
 * Keeps one text view's font weight in line with the current theme and the user's light and dark
 * weight settings. The constructor attaches to the view's format map, shares baselines with other
 * controllers of the same map through FormatMapStates, and subscribes to theme, format mapping and
 * settings changes; Dispose removes all three. requestApply routes each request onto the view's
 * dispatcher thread, where ApplyScheduler coalesces them. apply then reads the settings, picks a
 * weight for the background, and writes the default and per-classification properties in one batch
 * update.
 */
using FontWeightConfig;
using Microsoft.FSharp.Core;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Utilities.UnifiedSettings;
using Scheduling;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace ThemeFontWeight
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    internal class ViewWeightController : IDisposable
    {
        internal IWpfTextView view;
        internal ISettingsReader reader;
        internal IClassificationFormatMap formatMap;
        internal Dispatcher dispatcher;
        /// <summary>
        /// Set by ApplyScheduler when it queues a callback; while true, further schedule requests
        /// queue nothing.
        /// </summary>
        internal bool pending;
        /// <summary>
        /// True only while apply writes to the map, including during EndBatchUpdate; the finally
        /// resets it even if a write throws.
        /// </summary>
        internal bool applying;
        internal FormatMapState state;
        internal FormatBaseline baselineDefault;
        internal Dictionary<IClassificationType, FormatBaseline> classificationBaselines;
        internal ThemeChangedEventHandler themeChanged;
        internal EventHandler<EventArgs> mappingChanged;
        internal IDisposable settingsChanged;

        internal ViewWeightController(IWpfTextView view, ISettingsReader reader, IClassificationFormatMap formatMap)
        {
            this.view = view;
            this.reader = reader;
            this.formatMap = formatMap;
            dispatcher = view.VisualElement.Dispatcher;
            // Only the first controller for a map creates the state; later controllers of the same
            // map receive that instance, so they share the same baseline objects.
            state = FormatMapStates.states.GetValue(formatMap, new ConditionalWeakTable<IClassificationFormatMap, FormatMapState>.CreateValueCallback(FormatMapStates.FormatMapStateFactory.Invoke));
            baselineDefault = state.BaselineDefault;
            classificationBaselines = state.ClassificationBaselines;
            // Theme, format mapping and either setting changing all lead to a new apply.
            themeChanged = new ThemeChangedEventHandler(new FormatMapCache.ThemeChangedHandler(this).Invoke);
            VSColorTheme.ThemeChanged += themeChanged;
            mappingChanged = new EventHandler<EventArgs>(new FormatMapCache.SettingsChangedHandler(this).Invoke);
            formatMap.ClassificationFormatMappingChanged += mappingChanged;
            settingsChanged = reader.SubscribeToChanges(new Action<SettingsUpdate>(new FormatMapCache.UnifiedSettingsChangedHandler(this).Invoke), Policy.LightSetting, Policy.DarkSetting);
        }

        void IDisposable.Dispose()
        {
            VSColorTheme.ThemeChanged -= themeChanged;
            formatMap.ClassificationFormatMappingChanged -= mappingChanged;
            // The subscription handle from the constructor is released here, ending settings
            // change notifications.
            settingsChanged.Dispose();
        }

        internal void apply()
        {
            if (view.IsClosed)
            {
                return;
            }

            // A failed read is logged and the pass ends without touching the map.
            FSharpResult<WeightSettings, string> result = Settings.read(reader);
            if (result.IsError)
            {
                ActivityLog.LogError("Theme Font Weight", result.ErrorValue);
                return;
            }

            WeightSettings settings = result.ResultValue;
            // The tool window background color decides whether the light or the dark weight is
            // used.
            System.Drawing.Color background = VSColorTheme.GetThemedColor(EnvironmentColors.ToolWindowBackgroundColorKey);
            bool isDark = Policy.isDarkBackground(background.R, background.G, background.B);
            FontWeight weight = FontWeight.FromOpenTypeWeight((int)Policy.selectWeight(isDark, settings));
            TextFormattingRunProperties currentDefault = formatMap.DefaultTextProperties;
            // Before deriving the new default, the stored original is refreshed from the current
            // default, with the format this code last applied passed in as well.
            baselineDefault.OriginalFormat = FontFormatting.restoreOwnedWeight(baselineDefault.OriginalFormat, baselineDefault.AppliedFormat, currentDefault);
            TextFormattingRunProperties shiftedDefault = FontFormatting.shiftDefault(weight, baselineDefault.OriginalFormat);

            // Classifications are visited in the map's current priority order; only those for
            // which the mapper returns a value produce an update.
            FormatMapCache.ClassificationWeightMapper mapper = new FormatMapCache.ClassificationWeightMapper(this, weight);
            List<Tuple<IClassificationType, TextFormattingRunProperties>> updates = new List<Tuple<IClassificationType, TextFormattingRunProperties>>();
            foreach (IClassificationType classificationType in formatMap.CurrentPriorityOrder)
            {
                FSharpOption<Tuple<IClassificationType, TextFormattingRunProperties>> update = mapper.Invoke(classificationType);
                if (update != null)
                {
                    updates.Add(update.Value);
                }
            }

            // The default is recorded as applied even when nothing is written below, so the next
            // pass's restoreOwnedWeight receives it.
            baselineDefault.AppliedFormat = shiftedDefault;
            // The map is written only if the default's weight format changed or at least one
            // classification needs an update; otherwise this pass writes nothing.
            if (!FontFormatting.sameWeightFormat(currentDefault, shiftedDefault) || updates.Count > 0)
            {
                applying = true;
                try
                {
                    // Batching groups the default and explicit property changes into one update,
                    // and EndBatchUpdate runs in finally so a failed write does not leave the
                    // batch open.
                    formatMap.BeginBatchUpdate();
                    try
                    {
                        formatMap.DefaultTextProperties = shiftedDefault;
                        foreach (Tuple<IClassificationType, TextFormattingRunProperties> update in updates)
                        {
                            formatMap.SetExplicitTextProperties(update.Item1, update.Item2);
                        }
                    }
                    finally
                    {
                        formatMap.EndBatchUpdate();
                    }
                }
                finally
                {
                    applying = false;
                }
            }
        }

        internal void requestApply()
        {
            // On the dispatcher thread the request goes straight to ApplyScheduler. From any other
            // thread a callback is posted to the dispatcher instead, unless the view is closed or
            // shutdown has started.
            if (dispatcher.CheckAccess())
            {
                ApplyScheduler.ScheduleApply(this, null);
                return;
            }

            if (!view.IsClosed && !dispatcher.HasShutdownStarted)
            {
                dispatcher.BeginInvoke(new Action(new FormatMapCache.ControllerRefreshCallback(this).Invoke), Array.Empty<object>());
            }
        }
    }
}
