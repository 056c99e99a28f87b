/*
 * Combines a download service and a vault into the inbox-specific treasurer type.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace Client.Core.Storage;

public class InboxTreasurer(Network.ITreasureDownloadService downloadService, ITreasureVault vault)
    : Treasurer(downloadService, vault), IInboxTreasurer;
