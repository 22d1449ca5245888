using Microsoft.FSharp.Core;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Threading;
using Microsoft.VisualStudio.Utilities.UnifiedSettings;
using System;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace ThemeFontWeight
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [Export]
    public class SettingsService
    {
        internal AsyncLazy<ISettingsReader> reader;

        /// <summary>
        /// The reader is fetched once, on first use, from Visual Studio's Unified Settings manager.
        /// </summary>
        [ImportingConstructor]
        public SettingsService([Import(typeof(Microsoft.VisualStudio.Shell.Interop.SAsyncServiceProvider))] Microsoft.VisualStudio.Shell.IAsyncServiceProvider serviceProvider)
        {
            reader = new AsyncLazy<ISettingsReader>(new Func<Task<ISettingsReader>>(new SettingsReaderFactory(serviceProvider).Invoke), ThreadHelper.JoinableTaskFactory);
        }

        public Task<ISettingsReader> GetReaderAsync()
        {
            return reader.GetValueAsync();
        }

        [Serializable]
        [CompilationMapping(SourceConstructFlags.Closure)]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilerGenerated]
        internal sealed class SettingsReaderFactory
        {
            public Microsoft.VisualStudio.Shell.IAsyncServiceProvider serviceProvider;

            public SettingsReaderFactory(Microsoft.VisualStudio.Shell.IAsyncServiceProvider serviceProvider)
            {
                this.serviceProvider = serviceProvider;
            }

            internal async Task<ISettingsReader> Invoke()
            {
                ISettingsManager manager = (ISettingsManager)await serviceProvider.GetServiceAsync(typeof(SVsUnifiedSettingsManager));
                return manager.GetReader();
            }
        }
    }

    /// <summary>
    /// The service key of Visual Studio's Unified Settings manager. Visual Studio declares it only
    /// in its own internal interop assembly, which no package registry serves, so it is declared
    /// here with the same GUID: Visual Studio finds a service by its type's GUID.
    /// </summary>
    [Guid("e3684f31-344e-42ea-9047-b620fdc7ac25")]
    internal interface SVsUnifiedSettingsManager
    {
    }
}
