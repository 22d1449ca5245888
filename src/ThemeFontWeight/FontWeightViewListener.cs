/*
 * Starts setup for each document text view that Visual Studio creates. MEF supplies the settings
 * service and the classification format map service, and each new view gets its own asynchronous
 * task, built from this listener and the view and run on the joinable task factory.
 */
using FontWeightConfig;
using Microsoft.FSharp.Core;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace ThemeFontWeight
{
    [Serializable]
    [Export(typeof(IWpfTextViewCreationListener))]
    [ContentType("text")]
    [TextViewRole("DOCUMENT")]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class FontWeightViewListener : IWpfTextViewCreationListener
    {
        internal SettingsService settingsService;
        internal IClassificationFormatMapService formatMapService;

        /// <summary>
        /// Visual Studio creates the listener through MEF and hands it both services here.
        /// </summary>
        [ImportingConstructor]
        public FontWeightViewListener(SettingsService settingsService, IClassificationFormatMapService formatMapService)
        {
            this.settingsService = settingsService;
            this.formatMapService = formatMapService;
        }

        void IWpfTextViewCreationListener.TextViewCreated(IWpfTextView view)
        {
            // Creation callbacks must arrive on the UI thread; this throws otherwise, before any
            // task starts.
            ThreadHelper.ThrowIfNotOnUIThread("TextViewCreated");
            // The task is not awaited, so view creation does not wait on it. FileAndForget reports
            // any failure under this fixed name.
            ThreadHelper.JoinableTaskFactory.RunAsync(new Func<Task>(new FormatMapCache.ViewListenerState(this, view).Invoke)).FileAndForget("ThemeFontWeight/InitializeEditor");
        }
    }
}
