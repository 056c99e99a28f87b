/*
 * Presents one inbox entry that is either a task or a category. Each display property matches on
 * which of the two it holds, and clicks go to a supplied callback.
 */
using System;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Framework.Util;

namespace Client.ViewModels
{
    public class InboxItemViewModel
    {
        private readonly IEither<InboxTask, InboxCategory> _actual;
        private readonly Action _onClick;

        public InboxItemViewModel(IEither<InboxTask, InboxCategory> actual, Action onClick)
        {
            _actual = actual;
            _onClick = onClick;
        }

        /// <summary>
        /// A task shows its Title and a category its Text. Text below is empty for tasks, so a
        /// category's text appears in both properties.
        /// </summary>
        public string Title => _actual.Match(t => t.Title, c => c.Text);
        public string Description => _actual.Match(t => t.Description, _ => string.Empty);
        public string Color => _actual.Match(t => t.ColorCode, _ => string.Empty);
        public string Text => _actual.Match(t => string.Empty, c => c.Text);
        public bool IsCategory => _actual.Match(t => false, _ => true);
        public bool IsTask => _actual.Match(t => true, _ => false);
        public bool IsPaused => _actual.Match(t => t.IsPaused, _ => false);
        public bool IsImportant => _actual.Match(t => t.IsImportant, _ => false);
        /// <summary>
        /// A category has no app, so it gets a reference built from empty GUIDs rather than null.
        /// </summary>
        public AppVersionReference InboxAppReference => _actual.Match(t => t.InboxAppReference, _ => new AppVersionReference(new AppId(Guid.Empty), new AppVersion(Guid.Empty)));

        public void Click()
        {
            // The action is invoked directly, so the one passed to the constructor must not be
            // null.
            _onClick();
        }
    }
}
