/*
 * Selects the main axis, row or column, each optionally reversed.
 */
namespace Client.Shared.FlexboxEngine;

public enum FlexDirection
{
    Row,
    Column,
    RowReverse,
    ColumnReverse
}
