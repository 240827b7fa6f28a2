/*
 * Contract for turning a collection into spreadsheet bytes, with one column for each header and
 * field selector.
 */
using System.Collections.Generic;

namespace FarmManagement.Core;

public interface ISheetGenerator
{
    byte[] Generate<T>(string[] headers, List<Func<T, string>> fields, IReadOnlyCollection<T> data);
}

public static class SheetConstants
{
    /// <summary>
    /// MIME type of an Office Open XML spreadsheet (.xlsx).
    /// </summary>
    public const string FileType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
}
