/*
 * Shared constant giving how many rows are loaded at once: 30.
 */
namespace Client.Web.Component.Shared;

public static class ControlLayoutRowsConstants
{
	public const int NumberOfRowsPerLoad = 30;
}
