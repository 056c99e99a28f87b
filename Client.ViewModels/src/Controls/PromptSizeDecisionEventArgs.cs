/*
 * Event data that carries a callback; the event's handler reports the FileSizeMode it chose by
 * invoking SizeMode.
 */
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using System;

namespace Client.ViewModels.Controls
{
    public class PromptSizeDecisionEventArgs : EventArgs
    {
        public Action<FileSizeMode> SizeMode { get; }

        public PromptSizeDecisionEventArgs(Action<FileSizeMode> sizeMode)
        {
            SizeMode = sizeMode;
        }
    }
}
