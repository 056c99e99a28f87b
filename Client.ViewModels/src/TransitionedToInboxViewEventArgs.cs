/*
 * Event data for an inbox-view transition: an optional package identifier together with an
 * InboxTransition value.
 */
using System;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using Client.Glossary;

namespace Client.ViewModels;

public class TransitionedToInboxViewEventArgs : EventArgs
{
    public IMaybe<ApplicationPackageId> PackageId { get; }
    public InboxTransition InboxTransition { get; }

    public TransitionedToInboxViewEventArgs(IMaybe<ApplicationPackageId> packageId, InboxTransition inboxTransition)
    {
        PackageId = packageId;
        InboxTransition = inboxTransition;
    }
}
