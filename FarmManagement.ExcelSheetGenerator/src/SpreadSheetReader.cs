/*
 * Reads rows one at a time from the first sheet of an .xlsx file, returning each as pairs of
 * zero-based column index and cell text. OpenSheet opens the file read-only and resets the cursor,
 * ReadRow resolves the sheet's rows on its first call and advances a shared row index on every
 * call, and CloseSheet disposes the document; ReadRow throws unless OpenSheet came first. Untyped
 * numeric cells are normalised through StringToDoubleParser and shared-string cells are looked up
 * in the workbook's string table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using FarmManagement.Core;

namespace FarmManagement.ExcelSheetGenerator
{
    public class SpreadSheetReader : ISheetReader
    {
        private SpreadsheetDocument? spreadsheetDocument;
        private int rowIndex;

        private IEnumerable<Row>? rows;

        public void CloseSheet()
        {
            if (spreadsheetDocument != null)
            {
                spreadsheetDocument.Dispose();
                spreadsheetDocument = null;
            }

            rowIndex = 0;
            rows = null;
        }

        public void OpenSheet(string filePath, bool skipHeader = false)
        {
            CloseSheet();

            spreadsheetDocument = SpreadsheetDocument.Open(filePath, false);
            // Skipping the header only starts the cursor at the second stored row.
            if (skipHeader)
            {
                rowIndex = 1;
            }
        }

        public List<(int, string)>? ReadRow()
        {
            if (spreadsheetDocument == null)
            {
                throw new InvalidOperationException("Open Sheet first");
            }

            if (spreadsheetDocument.WorkbookPart == null)
            {
                throw new InvalidDataException("workbook is empty");
            }

            WorkbookPart workbookPart = spreadsheetDocument.WorkbookPart;
            IEnumerable<Sheet> sheets = workbookPart.Workbook.Descendants<Sheet>();
            if (rows == null)
            {
                var sheetPart = sheets.FirstOrDefault();
                if (sheetPart == null)
                {
                    throw new InvalidDataException("workbook has no sheets");
                }
                Worksheet sheet = ((WorksheetPart)workbookPart.GetPartById((string)sheetPart.Id!)).Worksheet;
                rows = sheet.GetFirstChild<SheetData>()!.Elements<Row>();
            }

            // Rows are counted in their stored order in SheetData, not by RowIndex, so rows absent
            // from the file are not visited.
            if (rowIndex < rows.Count())
            {
                List<(int columnIndex, string? value)> rowContent = new();
                foreach (Cell c in rows.ElementAt(rowIndex).Elements<Cell>())
                {
                    string? text = null;
                    // Only stored cells appear, so a row can have gaps; the column index taken
                    // from the reference lets callers place each value.
                    var columnIndex = GetColumnIndex(c.CellReference!);
                    if (c.DataType is null)
                    {
                        // Untyped cells hold numbers: whole numbers stay integers, other values go
                        // through the dot-or-comma parser and are formatted again with the current
                        // culture; unparsable text leaves the value null.
                        if (int.TryParse(c.InnerText, out int value))
                        {
                            text = value.ToString();
                        }
                        else if (StringToDoubleParser.ParseAllCultures(c.InnerText, out var parsed))
                        {
                            text = parsed.ToString();
                        }
                    }
                    else if (c.DataType == CellValues.SharedString)
                    {
                        // For shared strings the cell content is an index into the workbook's
                        // shared string table.
                        if (int.TryParse(c.InnerText, out int id))
                        {
                            text = GetSharedStringItemById(id);
                        }
                    }
                    else
                    {
                        text = c.CellValue?.Text;
                    }
                    rowContent.Add((columnIndex, text));
                }
                rowIndex++;
                // A row whose cells are all null or empty returns null just like the end of the
                // sheet, though the cursor has still moved past it.
                if (rowContent.All(r => string.IsNullOrEmpty(r.value)))
                {
                    return null;
                }
                return rowContent;
            }

            return null;
        }
        /// <summary>
        /// Returns the id-th shared string item's text, preferring its Text child, then its inner
        /// text, then its inner XML; null when the workbook has no shared string table.
        /// </summary>
        private string? GetSharedStringItemById(int id)
        {
            return spreadsheetDocument?.WorkbookPart?.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().ElementAt(id) switch
            {
                var item when item == null => null,
                var item when item.Text != null => item.Text.Text,
                var item when item.InnerText != null => item.InnerText,
                var item when item.InnerXml != null => item.InnerXml,
                _ => null
            };
        }

        /// <summary>
        /// Turns a reference such as AB12 into a zero-based column index: digits are stripped and
        /// letters read right to left with A=1, starting from -1, so B gives 1 and A adds 26,
        /// giving 27; an empty reference gives -1.
        /// </summary>
        private static int GetColumnIndex(string cellReference)
        {
            if (string.IsNullOrEmpty(cellReference))
            {
                return -1;
            }

            string columnReference = Regex.Replace(cellReference.ToUpper(), @"[\d]", string.Empty);

            int columnNumber = -1;
            int multiplier = 1;
            foreach (char c in (columnReference).ToCharArray().Reverse())
            {
                columnNumber += multiplier * (c - 64);
                multiplier = multiplier * 26;
            }

            return columnNumber;
        }
    }
}
