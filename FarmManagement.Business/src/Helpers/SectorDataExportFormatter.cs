/*
 * Builds one quoted CSV row of sector data, plus the matching header.
 */
namespace FarmManagement.Business.Helpers;

public class SectorDataExportFormatter
{
	public static string Format(string id, int weeknumber, string sectorName, string locationName, string locationId, DateTime? date, double waste, double kg)
	{
		// A null date gives an empty field.
		var formattedDate = date.HasValue ? date.Value.ToString("dd-MM-yyyy") : "";
		// Waste and kg are formatted in the current culture, so the decimal separator can be a
		// comma.
		return $"\"{id}\", \"{weeknumber}\",\"{sectorName}\", \"{locationName}\", \"{locationId}\",\"{formattedDate}\", \"{waste}\", \"{kg}\"";
	}

	private const string CsvHeader = "SectorId, Week, SectorName, Location, LocationId, Date, Waste, Kg";

	public static string Header()
	{
		return CsvHeader;
	}
}
