using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Viewer.Tests
{
    /// <summary>
    /// A fresh settings file in the temp folder, set as the program's settings while a test runs.
    /// </summary>
    public sealed class TestSettings : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "viewer-test-" + Guid.NewGuid().ToString("N") + ".ini");

        public TestSettings()
        {
            Utilities.AppHelper.Selection = new GerberViewerSettings.UserSettings(Path);
        }

        public void Dispose()
        {
            File.Delete(Path);
        }
    }
}
