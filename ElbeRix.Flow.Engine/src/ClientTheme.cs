/*
 * The theme the client shows: its default, light or dark.
 */
namespace ElbeRix.Flow.Engine;

public enum ClientTheme
{
    Default,
    Light,
    Dark,
}
