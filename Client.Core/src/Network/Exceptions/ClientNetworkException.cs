/*
 * Exception carrying a KnownReasonKind, exposed as Reason and also formatted into the message.
 */
using System;

using Client.Core.Failures;

namespace Client.Core.Network.Exceptions
{
    public class ClientNetworkException(KnownReasonKind reason) :
        Exception($"Network failed due to '{reason}'")
    {
        public KnownReasonKind Reason { get; } = reason;
    }
}
