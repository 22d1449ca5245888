/*
 * Keeps editor text weights in line with the theme for each view. A mapper turns one
 * classification into an optional new format, callbacks move an apply onto the UI thread, and
 * handlers request an apply when the theme, settings or unified settings change. The mapper keeps
 * a FormatBaseline per classification in the controller. Before each shift it recomputes the
 * original format from the stored original and the format it last applied. ViewListenerState wires
 * up a new view: it waits for the settings reader, builds a ViewWeightController on the UI thread
 * and disposes it when the view closes. A weakly keyed table holds one FormatMapState per
 * classification format map.
 */
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Utilities.UnifiedSettings;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using ThemeFontWeight;

namespace FontWeightConfig
{
    internal static partial class FormatMapCache
    {
        /// <summary>
        /// F# function value from a classification to an optional pair of that classification and
        /// its new run properties. Each call also updates the controller's stored baseline for the
        /// classification, so a result depends on earlier calls as well as on the map's current
        /// contents.
        /// </summary>
        [Serializable]
        internal sealed class ClassificationWeightMapper : FSharpFunc<IClassificationType, FSharpOption<Tuple<IClassificationType, TextFormattingRunProperties>>>
        {
            /// <summary>
            /// Controller whose format map, classification baselines, default baseline and shared
            /// state the mapper reads and updates.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ThemeFontWeight.ViewWeightController @this;

            /// <summary>
            /// Weight chosen for the current pass; it is passed unchanged to shiftClassification
            /// for every classification this mapper sees.
            /// </summary>
            public FontWeight weight;

            [DebuggerNonUserCode]
            internal ClassificationWeightMapper(ThemeFontWeight.ViewWeightController @this, FontWeight weight)
            {
                this.@this = @this;
                this.weight = weight;
            }

            public override FSharpOption<Tuple<IClassificationType, TextFormattingRunProperties>> Invoke(IClassificationType classification)
            {
                // A null classification returns null, which is F# None, so nothing is written for
                // it. The flag lives on the shared state, so the warning is logged once for that
                // state rather than once per skipped definition.
                if (classification == null)
                {
                    if (!@this.state.MissingClassificationReported)
                    {
                        @this.state.MissingClassificationReported = true;
                        ActivityLog.LogWarning("Theme Font Weight", "Skipping format definitions whose classification types are not registered in this VS instance.");
                    }

                    return null;
                }

                // Explicit properties are read fresh on every call, so changes made to the map
                // since the last pass are taken into account.
                TextFormattingRunProperties explicitTextProperties = @this.formatMap.GetExplicitTextProperties(classification);
                FormatBaseline baseline;
                // A stored baseline means this classification was shifted before, and the map's
                // current explicit format may still carry that shift. The original is therefore
                // rebuilt from the stored original, the last applied format and the current
                // explicit properties.
                if (@this.classificationBaselines.TryGetValue(classification, out baseline))
                {
                    TextFormattingRunProperties restored = FontFormatting.restoreOwnedWeight(baseline.OriginalFormat, baseline.AppliedFormat, explicitTextProperties);
                    // The effective format is rebuilt only when the restored format sets a
                    // typeface or a bold flag; otherwise the effective format from the earlier
                    // pass is kept.
                    if (!restored.TypefaceEmpty || !restored.BoldEmpty)
                    {
                        // A missing typeface falls back to the default baseline's original
                        // typeface. For example, if the restored format has no typeface and Bold
                        // is true, the result uses the default typeface's family, style and
                        // stretch with weight Bold. If the bold flag is also unset, the typeface
                        // keeps its own weight.
                        Typeface typeface = (restored.TypefaceEmpty ? @this.baselineDefault.OriginalFormat.Typeface : restored.Typeface);
                        FontWeight fontWeight = (restored.BoldEmpty ? typeface.Weight : (restored.Bold ? FontWeights.Bold : FontWeights.Normal));
                        baseline.EffectiveFormat = restored.SetTypeface(new Typeface(typeface.FontFamily, typeface.Style, fontWeight, typeface.Stretch));
                    }

                    // The original format is replaced on every pass, so the next call restores
                    // against this pass's original rather than the first one seen.
                    baseline.OriginalFormat = restored;
                }
                else
                {
                    // On the first sight of a classification, the baseline is built from both its
                    // explicit properties and the fully resolved text properties from the map, and
                    // is then stored for later passes.
                    baseline = new FormatBaseline(explicitTextProperties, @this.formatMap.GetTextProperties(classification));
                    @this.classificationBaselines.Add(classification, baseline);
                }

                // The shift uses this pass's weight on the effective and original formats. Its
                // result is recorded as the applied format so that the next pass can restore from
                // it.
                TextFormattingRunProperties shifted = FontFormatting.shiftClassification(weight, baseline.EffectiveFormat, baseline.OriginalFormat);
                baseline.AppliedFormat = shifted;
                // When the shift leaves typeface and bold matching what the map already holds
                // explicitly, None is returned and no write happens for this classification.
                if (FontFormatting.sameWeightFormat(explicitTextProperties, shifted))
                {
                    return null;
                }

                return FSharpOption<Tuple<IClassificationType, TextFormattingRunProperties>>.Some(new Tuple<IClassificationType, TextFormattingRunProperties>(classification, shifted));
            }
        }

        /// <summary>
        /// Runs one scheduled apply for a controller.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilerGenerated]
        internal sealed class ApplyWeightCallback
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ThemeFontWeight.ViewWeightController @this;

            public ApplyWeightCallback(ThemeFontWeight.ViewWeightController @this)
            {
                this.@this = @this;
            }

            internal void Invoke()
            {
                // Pending is cleared when the apply is queued, not after it has run, so the
                // controller stops counting this apply as outstanding from this point on.
                @this.pending = false;
                // The task is started on the joinable task factory and handed to FileAndForget, so
                // a failure is reported under the given name instead of reaching the caller. The
                // work goes through o.Invoke to reach the UI thread.
                VsTaskLibraryHelper.FileAndForget(ThreadHelper.JoinableTaskFactory.RunAsync(new Func<Task>(new o(@this).Invoke)), "ThemeFontWeight/ApplyWeight");
            }
        }

        /// <summary>
        /// Holds the controller so that the queued task can switch to the main thread and then call
        /// apply.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilerGenerated]
        internal sealed class o
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ThemeFontWeight.ViewWeightController @this;

            public o(ThemeFontWeight.ViewWeightController @this)
            {
                this.@this = @this;
            }

            /// <summary>
            /// The format map may only be touched on the UI thread, so the apply runs there.
            /// </summary>
            internal async Task Invoke()
            {
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                @this.apply();
            }
        }

        /// <summary>
        /// Refresh entry point that goes through the scheduler instead of calling apply directly.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilerGenerated]
        internal sealed class ControllerRefreshCallback
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ThemeFontWeight.ViewWeightController @this;

            public ControllerRefreshCallback(ThemeFontWeight.ViewWeightController @this)
            {
                this.@this = @this;
            }

            internal void Invoke()
            {
                // The controller is scheduled with null as the second argument.
                Scheduling.ApplyScheduler.ScheduleApply(@this, null);
            }
        }

        /// <summary>
        /// Handler for theme changes; the event data is ignored and every theme change requests an
        /// apply.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilerGenerated]
        internal sealed class ThemeChangedHandler
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ThemeFontWeight.ViewWeightController @this;

            public ThemeChangedHandler(ThemeFontWeight.ViewWeightController @this)
            {
                this.@this = @this;
            }

            internal void Invoke(ThemeChangedEventArgs e)
            {
                @this.requestApply();
            }
        }

        [Serializable]
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilerGenerated]
        internal sealed class SettingsChangedHandler
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ThemeFontWeight.ViewWeightController @this;

            public SettingsChangedHandler(ThemeFontWeight.ViewWeightController @this)
            {
                this.@this = @this;
            }

            internal void Invoke(object sender, EventArgs e)
            {
                // Events raised while the controller is applying are ignored, so changes made
                // during an apply do not request another one.
                if (!@this.applying)
                {
                    @this.requestApply();
                }
            }
        }

        [Serializable]
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilerGenerated]
        internal sealed class UnifiedSettingsChangedHandler
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ThemeFontWeight.ViewWeightController @this;

            public UnifiedSettingsChangedHandler(ThemeFontWeight.ViewWeightController @this)
            {
                this.@this = @this;
            }

            internal void Invoke(SettingsUpdate update)
            {
                // Every unified-settings update requests an apply, whichever setting it concerns.
                @this.requestApply();
            }
        }

        /// <summary>
        /// Add half of an add and remove pair for ClassificationFormatMappingChanged on one format
        /// map. The null return is F# unit.
        /// </summary>
        [Serializable]
        internal sealed class FormatMapChangedAttacher : FSharpFunc<EventHandler<EventArgs>, Microsoft.FSharp.Core.Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IClassificationFormatMap eventTarget;

            [DebuggerNonUserCode]
            internal FormatMapChangedAttacher(IClassificationFormatMap eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Microsoft.FSharp.Core.Unit Invoke(EventHandler<EventArgs> eventDelegate)
            {
                eventTarget.ClassificationFormatMappingChanged += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Remove half matching FormatMapChangedAttacher; it detaches the same delegate instance
        /// from the same map.
        /// </summary>
        [Serializable]
        internal sealed class FormatMapChangedDetacher : FSharpFunc<EventHandler<EventArgs>, Microsoft.FSharp.Core.Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IClassificationFormatMap eventTarget;

            [DebuggerNonUserCode]
            internal FormatMapChangedDetacher(IClassificationFormatMap eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Microsoft.FSharp.Core.Unit Invoke(EventHandler<EventArgs> eventDelegate)
            {
                eventTarget.ClassificationFormatMappingChanged -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Bridges a curried F# callback to a .NET (sender, args) delegate. InvokeFast applies both
        /// arguments in one call instead of building a partial application first.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilerGenerated]
        internal sealed class CallbackEventAdapter
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<EventArgs, Microsoft.FSharp.Core.Unit>> callback;

            public CallbackEventAdapter(FSharpFunc<object, FSharpFunc<EventArgs, Microsoft.FSharp.Core.Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, EventArgs e)
            {
                FSharpFunc<object, EventArgs>.InvokeFast<Microsoft.FSharp.Core.Unit>(callback, sender, e);
            }
        }

        /// <summary>
        /// Wraps an F# callback in a new CallbackEventAdapter and returns it as an
        /// EventHandler&lt;EventArgs&gt;. Each call makes a new delegate, so removing a handler
        /// needs the same delegate instance that was added.
        /// </summary>
        [Serializable]
        internal sealed class CallbackHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Microsoft.FSharp.Core.Unit>>, EventHandler<EventArgs>>
        {
            /// <summary>
            /// A single shared instance is enough because the factory holds no state.
            /// </summary>
            internal static readonly CallbackHandlerFactory Instance = new CallbackHandlerFactory();

            [DebuggerNonUserCode]
            internal CallbackHandlerFactory()
            {
            }

            public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Microsoft.FSharp.Core.Unit>> callback)
            {
                CallbackEventAdapter adapter = new CallbackEventAdapter(callback);
                return adapter.Invoke;
            }
        }

        /// <summary>
        /// Add half of a second add and remove pair for ClassificationFormatMappingChanged; the
        /// null return is F# unit.
        /// </summary>
        [Serializable]
        internal sealed class FormatMapChangedSubscriber : FSharpFunc<EventHandler<EventArgs>, Microsoft.FSharp.Core.Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IClassificationFormatMap eventTarget;

            [DebuggerNonUserCode]
            internal FormatMapChangedSubscriber(IClassificationFormatMap eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Microsoft.FSharp.Core.Unit Invoke(EventHandler<EventArgs> eventDelegate)
            {
                eventTarget.ClassificationFormatMappingChanged += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Remove half matching FormatMapChangedSubscriber.
        /// </summary>
        [Serializable]
        internal sealed class FormatMapChangedUnsubscriber : FSharpFunc<EventHandler<EventArgs>, Microsoft.FSharp.Core.Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IClassificationFormatMap eventTarget;

            [DebuggerNonUserCode]
            internal FormatMapChangedUnsubscriber(IClassificationFormatMap eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Microsoft.FSharp.Core.Unit Invoke(EventHandler<EventArgs> eventDelegate)
            {
                eventTarget.ClassificationFormatMappingChanged -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Same curried callback bridge as CallbackEventAdapter, created by
        /// CallbackEventHandlerFactory.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilerGenerated]
        internal sealed class CallbackEventHolder
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<EventArgs, Microsoft.FSharp.Core.Unit>> callback;

            public CallbackEventHolder(FSharpFunc<object, FSharpFunc<EventArgs, Microsoft.FSharp.Core.Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, EventArgs e)
            {
                FSharpFunc<object, EventArgs>.InvokeFast<Microsoft.FSharp.Core.Unit>(callback, sender, e);
            }
        }

        /// <summary>
        /// Produces EventHandler&lt;EventArgs&gt; delegates from F# callbacks through
        /// CallbackEventHolder; it is stateless and shared through Instance.
        /// </summary>
        [Serializable]
        internal sealed class CallbackEventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Microsoft.FSharp.Core.Unit>>, EventHandler<EventArgs>>
        {
            internal static readonly CallbackEventHandlerFactory Instance = new CallbackEventHandlerFactory();

            [DebuggerNonUserCode]
            internal CallbackEventHandlerFactory()
            {
            }

            public override EventHandler<EventArgs> Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Microsoft.FSharp.Core.Unit>> callback)
            {
                CallbackEventHolder holder = new CallbackEventHolder(callback);
                return holder.Invoke;
            }
        }

        /// <summary>
        /// Setup state for one view; Listener supplies the settings service and the format-map
        /// service.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilerGenerated]
        internal sealed class ViewListenerState
        {
            public ThemeFontWeight.FontWeightViewListener Listener;

            public IWpfTextView view;

            public ViewListenerState(ThemeFontWeight.FontWeightViewListener listener, IWpfTextView view)
            {
                this.Listener = listener;
                this.view = view;
            }

            /// <summary>
            /// Sets up one view: waits for the settings reader, then on the UI thread creates the
            /// view's controller, disposes it when the view closes and requests the first apply.
            /// </summary>
            internal async Task Invoke()
            {
                ISettingsReader reader = await Listener.settingsService.GetReaderAsync();
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                // A view closed while the reader was loading gets no controller.
                if (view.IsClosed)
                {
                    return;
                }

                // The format map is fetched for this view from the service. The controller gets
                // the view, the reader loaded above and this map.
                IClassificationFormatMap formatMap = Listener.formatMapService.GetClassificationFormatMap(view);
                ThemeFontWeight.ViewWeightController controller = new ThemeFontWeight.ViewWeightController(view, reader, formatMap);
                // CreateEvent builds an event from the Closed add and remove pair and the handler
                // factory. AddToObservable subscribes ControllerDisposer to it, so closing the
                // view disposes the controller.
                CommonExtensions.AddToObservable(Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new ViewClosedAttacher(view), new ViewClosedDetacher(view), ClosedEventHandlerFactory.Instance), new ControllerDisposer(controller));
                // The first apply is requested as soon as the controller is wired, without waiting
                // for a theme or settings event.
                controller.requestApply();
            }
        }

        /// <summary>
        /// Add half for the view's Closed event, used with ClosedEventHandlerFactory; the null
        /// return is F# unit.
        /// </summary>
        [Serializable]
        internal sealed class ViewClosedAttacher : FSharpFunc<EventHandler, Microsoft.FSharp.Core.Unit>
        {
            public IWpfTextView view;

            [DebuggerNonUserCode]
            internal ViewClosedAttacher(IWpfTextView view)
            {
                this.view = view;
            }

            public override Microsoft.FSharp.Core.Unit Invoke(EventHandler eventDelegate)
            {
                view.Closed += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Remove half for the view's Closed event.
        /// </summary>
        [Serializable]
        internal sealed class ViewClosedDetacher : FSharpFunc<EventHandler, Microsoft.FSharp.Core.Unit>
        {
            public IWpfTextView view;

            [DebuggerNonUserCode]
            internal ViewClosedDetacher(IWpfTextView view)
            {
                this.view = view;
            }

            public override Microsoft.FSharp.Core.Unit Invoke(EventHandler eventDelegate)
            {
                view.Closed -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Bridges a curried F# callback to the (sender, args) shape of the Closed event.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilerGenerated]
        internal sealed class ClosedEventAdapter
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<EventArgs, Microsoft.FSharp.Core.Unit>> callback;

            public ClosedEventAdapter(FSharpFunc<object, FSharpFunc<EventArgs, Microsoft.FSharp.Core.Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, EventArgs e)
            {
                FSharpFunc<object, EventArgs>.InvokeFast<Microsoft.FSharp.Core.Unit>(callback, sender, e);
            }
        }

        /// <summary>
        /// Produces the plain EventHandler that Closed needs by wrapping the callback in a new
        /// ClosedEventAdapter.
        /// </summary>
        [Serializable]
        internal sealed class ClosedEventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Microsoft.FSharp.Core.Unit>>, EventHandler>
        {
            internal static readonly ClosedEventHandlerFactory Instance = new ClosedEventHandlerFactory();

            [DebuggerNonUserCode]
            internal ClosedEventHandlerFactory()
            {
            }

            public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Microsoft.FSharp.Core.Unit>> callback)
            {
                ClosedEventAdapter adapter = new ClosedEventAdapter(callback);
                return adapter.Invoke;
            }
        }

        /// <summary>
        /// Observer body for a closing view; the event args are ignored.
        /// </summary>
        [Serializable]
        internal sealed class ControllerDisposer : FSharpFunc<EventArgs, Microsoft.FSharp.Core.Unit>
        {
            public ThemeFontWeight.ViewWeightController controller;

            [DebuggerNonUserCode]
            internal ControllerDisposer(ThemeFontWeight.ViewWeightController controller)
            {
                this.controller = controller;
            }

            /// <summary>
            /// Dispose is reached through the IDisposable interface on the controller.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(EventArgs e)
            {
                ((IDisposable)controller).Dispose();
                return null;
            }
        }

        /// <summary>
        /// One FormatMapState per classification format map. ConditionalWeakTable matches keys by
        /// reference and holds them weakly, so an entry lasts only while its format map is still
        /// referenced elsewhere.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly ConditionalWeakTable<IClassificationFormatMap, ThemeFontWeight.FormatMapState> FormatMapStates;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int StateCount;

        static FormatMapCache()
        {
            FormatMapStates = new ConditionalWeakTable<IClassificationFormatMap, ThemeFontWeight.FormatMapState>();
        }
    }
}
