/*
 * Contract for opening a sheet file, optionally skipping its header, then reading its rows.
 */
namespace FarmManagement.Core;

public interface ISheetReader
{
    void OpenSheet(string filePath, bool skipHeader = false);

    List<(int, string)> ReadRow();

    void CloseSheet();
}
