/*
 * Groups recorded HTTP calls and user logs into one record.
 */
using System.Collections.Generic;

namespace Client.Core.Contract;

public record TraceLogs(IReadOnlyList<HttpLog> Calls, IReadOnlyList<UserLogs> Logs);
