/*
 * Event data for a home-view transition; InboxId is a maybe, so there may be no inbox.
 */
using System;
using ElbeRix.Framework.Util;
using Client.Glossary;

namespace Client.ViewModels;

public class TransitionedToHomeViewEventArgs : EventArgs
{
    public IMaybe<AppId> InboxId { get; }

    public TransitionedToHomeViewEventArgs(IMaybe<AppId> inboxId)
    {
        InboxId = inboxId;
    }
}
