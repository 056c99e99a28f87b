/*
 * Who reported an error: a connector or the server.
 */
namespace Client.Core.Failures;

public enum ReportedErrorSource
{
    Connector,
    Server,
}
