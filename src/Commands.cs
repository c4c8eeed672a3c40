/*
 * Declares two enumerations of named options, one for border line styles and one for kinds of
 * worksheet edits.
 */
namespace Pritanex.AI;

public enum BorderType
{
    Thin,
    Medium,
    Thick,
    Dashed,
    Dotted,
    Double,
    Hair
}

/// <summary>
/// Members take implicit values from zero in declared order, so inserting or reordering them shifts
/// every later member's integer value.
/// </summary>
public enum ExcelOperationType
{
    SetCellValue,
    SetCellStyle,
    SetColumnWidth,
    SetRowHeight,
    MergeCells,
    UnmergeCells,
    InsertRows,
    InsertColumns,
    DeleteRows,
    DeleteColumns,
    SetFormula,
    AutoFitColumns,
    AutoFitRows,
    ClearContent,
    ClearFormatting,
    CopyRange,
    SetBorder
}
