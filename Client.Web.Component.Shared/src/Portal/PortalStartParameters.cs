/*
 * Record carrying the content version, the content and its partitions, plus an optional
 * per-treasure-id URL map that defaults to null.
 */
using System.Collections.Generic;

namespace Client.Web.Component.Shared.Portal
{
    public record PortalStartParameters(
        string ContentVersion,
        string Content,
        IReadOnlyList<string> ContentPartitions,
        IReadOnlyDictionary<string, string>? ContentUrlByTreasureId = null
        );
}
