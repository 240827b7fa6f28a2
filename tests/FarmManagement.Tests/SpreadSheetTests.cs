/*
 * Writes a two-column sheet with SpreadSheetBuilder and saves it to a temporary .xlsx file. It
 * reads the file back with SpreadSheetReader and checks that the rows come back as (column index,
 * text) pairs, that reading past the last row gives null, and that the decimal-comma text parses
 * to 12.5.
 */
using FarmManagement.Core;
using FarmManagement.ExcelSheetGenerator;

namespace FarmManagement.Tests;

public class SpreadSheetTests
{
    [Fact]
    public void WrittenWorkbookIsReadBackWithItsCells()
    {
        ISheetGenerator generator = new SpreadSheetBuilder();
        var rows = new List<(string Name, string Kg)> { ("Ana", "12,5"), ("Rui", "7") };
        var bytes = generator.Generate(["Name", "Kg"], [r => r.Name, r => r.Kg], rows);
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
        File.WriteAllBytes(file, bytes);
        try
        {
            ISheetReader reader = new SpreadSheetReader();
            // skipHeader is set, so the first ReadRow returns "Ana", not the header row.
            reader.OpenSheet(file, skipHeader: true);
            var first = reader.ReadRow();
            var second = reader.ReadRow();
            var end = reader.ReadRow();
            reader.CloseSheet();

            Assert.Equal([(0, "Ana"), (1, "12,5")], first);
            Assert.Equal([(0, "Rui"), (1, "7")], second);
            Assert.Null(end);
            Assert.True(StringToDoubleParser.ParseAllCultures(first[1].Item2, out var kg));
            Assert.Equal(12.5, kg);
        }
        finally
        {
            // Deleted in finally, even when an assertion fails.
            File.Delete(file);
        }
    }
}
