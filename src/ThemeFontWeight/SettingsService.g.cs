using Microsoft.FSharp.Core;
using Microsoft.VisualStudio.Threading;
using Microsoft.VisualStudio.Utilities.UnifiedSettings;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace ThemeFontWeight
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [Export]
    public class SettingsService
    {
        internal AsyncLazy<ISettingsReader> reader;
        public Task<ISettingsReader> GetReaderAsync()
        {
            return reader.GetValueAsync();
        }
    }
}
