using System;
using System.IO;

namespace Lormezo.Core.Tests
{
    /// <summary>
    /// A temporary folder for one test, deleted with everything in it afterwards.
    /// </summary>
    public abstract class TempFolder : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "lormezo-" + Guid.NewGuid().ToString("N"));

        protected TempFolder()
        {
            Directory.CreateDirectory(Folder);
        }

        protected string PathOf(string name)
        {
            return Path.Combine(Folder, name);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
