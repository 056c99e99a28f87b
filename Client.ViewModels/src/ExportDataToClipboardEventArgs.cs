using System;
using Client.Glossary;

namespace Client.ViewModels
{
    /// <summary>
    /// Event args for Export Data To Clipboard
    /// </summary>
    public class ExportDataToClipboardEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="exportedData">String data</param>
        public ExportDataToClipboardEventArgs(string exportedData)
        {
            // The string is stored as given; null and empty strings are not checked.
            ExportedData = exportedData;
        }

        /// <summary>
        /// Exported Data
        /// </summary>
        public string ExportedData {  get; }
    }
}
