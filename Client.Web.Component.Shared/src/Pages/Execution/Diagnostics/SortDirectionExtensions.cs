/*
 * Gives the sort direction enum a three-step cycle and markup for its icon. Next and Prev step
 * through the same cycle in opposite directions, and Icon returns SVG path markup for ASC and DESC
 * only.
 */
namespace Client.Web.Component.Shared.Pages.Execution.Diagnostics {
	public static class SortDirectionExtensions {
		/// <summary>
		/// Cycles None to DESC to ASC and back to None; any value other than None or DESC yields
		/// None.
		/// </summary>
		public static SortDirection Next(this SortDirection direction) {
			var current = direction;
			var isNone = current == SortDirection.None;
			if (isNone) {
				return SortDirection.DESC;
			}
			var isDesc = direction == SortDirection.DESC;
			if (isDesc) {
				return SortDirection.ASC;
			}
			return SortDirection.None;
		}
		/// <summary>
		/// Walks the same cycle backward, so Prev(Next(d)) returns d for each of the three
		/// directions; for example, Next(ASC) is None and Prev(None) is ASC.
		/// </summary>
		public static SortDirection Prev(this SortDirection direction) {
			var current = direction;
			var isNone = current == SortDirection.None;
			if (isNone) {
				return SortDirection.ASC;
			}
			var isAsc = direction == SortDirection.ASC;
			if (isAsc) {
				return SortDirection.DESC;
			}
			return SortDirection.None;
		}
		public static string Icon(this SortDirection direction) {
			var current = direction;
			var isAsc = current == SortDirection.ASC;
			if (isAsc) {
				return "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 12l-1.41-1.41L13 16.17V4h-2v12.17l-5.58-5.59L4 12l8 8 8-8z\"/>";
			}
			var isDesc = direction == SortDirection.DESC;
			if (isDesc) {
				return "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4 12l1.41 1.41L11 7.83V20h2V7.83l5.58 5.59L20 12l-8-8-8 8z\"/>";
			}
			// None and any other value get an empty string, so no icon markup is produced.
			return string.Empty;
		}
	}
}
