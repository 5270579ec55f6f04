using System;
using System.IO;

namespace PrivaNo.Tests
{
    /// <summary>
    /// A fresh, temporary user profile: the program's config, database, cart and licence files go
    /// under a new folder, never under the real user's profile.
    /// </summary>
    public sealed class TestProfile : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "privano-test-" + Guid.NewGuid().ToString("N"));

        public TestProfile()
        {
            Directory.CreateDirectory(Root);
            Activate();
        }

        /// <summary>Makes this the current profile again (e.g. two registers' profiles in one test).</summary>
        public void Activate()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "local"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        }

        public string DataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrivaNo");

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch { }
        }
    }
}
