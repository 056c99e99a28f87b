/*
 * Implements the file-provider contract for the web client. Here the path-based operations all
 * report failure: DeleteFile returns false and each getter returns No. Only GetFileType does real
 * work, classifying an extension as Image or File.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services
{
    internal class WebFileProviderService : IFileProviderService
    {
        public bool DeleteFile(string path)
        {
            return false;
        }

        public IMaybe<string> GetFileExtension(string path)
        {
            return Actually.No<string>();
        }

        public IMaybe<string> GetFileName(string path)
        {
            return Actually.No<string>();
        }

        public IMaybe<long> GetFileSize(string path)
        {
            return Actually.No<long>();
        }

        public IMaybe<Task<Stream>> GetFileStream(string path)
        {
            return Actually.No<Task<Stream>>();
        }

        public FileGalleryFileType GetFileType(string extension)
        {
            // Any exception from the lookup is swallowed and the method falls back to File.
            try
            {
                // For example, an extension that maps to "image/png" gives Image, while one that
                // maps to "text/plain" falls through to the final File return.
                if (MimeTypes.TryGetMimeType(extension, out string? mimeType))
                {
                    if (mimeType.StartsWith("image/"))
                    {
                        return FileGalleryFileType.Image;
                    }
                    else { }
                }
                else
                {
                    return FileGalleryFileType.File;
                }
            }
            catch
            { }

            return FileGalleryFileType.File;
        }
    }
}
