/*
 * Builds an Excel workbook in memory and returns its bytes: one sheet whose first row holds the
 * headers and whose following rows hold one data item each, with every cell written as a string.
 * Generate assembles the workbook, worksheet and sheet entry, and GetExcelColumnReference turns a
 * 1-based column and row into an A1-style reference for each cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using FarmManagement.Core;

namespace FarmManagement.ExcelSheetGenerator;
public class SpreadSheetBuilder : ISheetGenerator
{
    /// <summary>
    /// The column count comes from headers, so fields needs at least headers.Length delegates, the
    /// j-th producing the text under the j-th header; extra delegates are ignored and fewer throw
    /// an index error.
    /// </summary>
    public byte[] Generate<T>(string[] headers, List<Func<T, string>> fields, IReadOnlyCollection<T> data)
    {
        using var ms = new MemoryStream();
        using var document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook);

        WorkbookPart workbookPart = document.AddWorkbookPart();
        workbookPart.Workbook = new Workbook();
        WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
        SheetData sheetData = new SheetData();
        worksheetPart.Worksheet = new Worksheet(sheetData);

        Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());
        Sheet sheet = new Sheet
        {
            Id = workbookPart.GetIdOfPart(worksheetPart),
            SheetId = 1,
            Name = "FarmManagement persons export"
        };

        Row headerRow = new Row { RowIndex = 1 };
        var headerNumber = headers.Length;

        for (int i = 0; i < headers.Length; i++)
        {
            var header = headers[i];
            Cell cell = new Cell()
            {
                CellReference = GetExcelColumnReference(i + 1, 1),
                CellValue = new CellValue(header),
                DataType = CellValues.String
            };
            headerRow.Append(cell);
        }

        sheetData.Append(headerRow);

        for (int i = 0; i < data.Count(); i++)
        {
            var row = data.ElementAt(i);
            // Row 1 holds the headers, so item i lands on spreadsheet row i + 2.
            var rowNumber = i + 2;

            Row currentRow = new Row { RowIndex = (uint)rowNumber };
            for (int j = 0; j < headerNumber; j++)
            {
                var rowValue = fields[j].Invoke(row);
                Cell cell = new Cell()
                {
                    CellReference = GetExcelColumnReference(j + 1, rowNumber),
                    CellValue = new CellValue(rowValue),
                    DataType = CellValues.String
                };
                currentRow.Append(cell);
            }
            sheetData.Append(currentRow);
        }
        sheets.Append(sheet);
        workbookPart.Workbook.Save();

        // Disposing the package writes it into the stream, so the bytes must be read only after
        // this.
        document.Dispose();

        return ms.ToArray();
    }

    /// <summary>
    /// Converts a 1-based column to letters in base 26 without a zero digit (A..Z, then AA): for
    /// column 28, remainder 1 gives B, then (28 - 1) / 26 = 1 gives A, so row 5 yields AB5.
    /// </summary>
    private string GetExcelColumnReference(int columnNumber, int row)
    {
        string columnName = String.Empty;
        while (columnNumber > 0)
        {
            int remainder = (columnNumber - 1) % 26;
            char letter = Convert.ToChar(remainder + 65);
            columnName = letter + columnName;
            columnNumber = (columnNumber - remainder) / 26;
        }
        return columnName + row.ToString();
    }
}
