using System;
using System.Buffers;
using System.IO;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Persistence
{
    /// <summary>
    /// Wraps a <see cref="FileStream"/> and provides a callback to run on dispose.
    /// </summary>
    public sealed class WebFileStream : FileStream
    {
        /// <summary>Whether the instance has been disposed.</summary>
        private bool _disposed;
        /// <summary>The callback to run on dispose.</summary>
        private readonly Action _dispose;

        /// <inheritdoc />
        public WebFileStream(Action dispose, string path, FileMode mode, FileAccess access, FileShare share)
            : base(path, mode, access, share)
        {
            _dispose = dispose;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // The callback runs at most once, before the base stream closes, even if both Dispose
            // and DisposeAsync are called.
            if (!_disposed)
            {
                _dispose();
                _disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <inheritdoc />
        public override ValueTask DisposeAsync()
        {
            // DisposeAsync shares the flag with Dispose, so whichever path runs first invokes the
            // callback and the other skips it.
            if (!_disposed)
            {
                _dispose();
                _disposed = true;
            }

            return base.DisposeAsync();
        }
    }
}
