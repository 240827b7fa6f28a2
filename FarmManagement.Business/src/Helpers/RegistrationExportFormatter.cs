/*
 * Turns a Registration into one CSV row whose fields follow the order of Header. Sector, location,
 * box type and person come from lists that LoadData fetches through the four handlers and keeps on
 * the instance. The location is found through the sector's LocationId, not through the
 * registration.
 */
using FarmManagement.Business.Data;
using FarmManagement.Models;
using System.Globalization;

namespace FarmManagement.Business.Helpers;

public class RegistrationExportFormatter
{
	private readonly HarvestLocationHandler harvestLocationHandler;
	private readonly BoxHandler boxHandler;
	private readonly PersonDataHandler personDataHandler;
	private readonly HarvestSectorHandler harvestSectorHandler;

	private List<HarvestSector>? harvestSectorsCache { get; set; }
	private List<HarvestLocation>? harvestLocationCache { get; set; }
	private List<BoxType>? BoxTypeCache { get; set; }
	private List<Person>? PersonCache { get; set; }

	public RegistrationExportFormatter(HarvestSectorHandler harvestSectorHandler,
		HarvestLocationHandler harvestLocationHandler,
		BoxHandler boxHandler,
		PersonDataHandler personDataHandler)
	{
		this.harvestLocationHandler = harvestLocationHandler;
		this.boxHandler = boxHandler;
		this.personDataHandler = personDataHandler;
		this.harvestSectorHandler = harvestSectorHandler;
	}

	public async Task<string> Format(Registration r)
	{
		// Only the sector and location caches trigger a load. LoadData leaves a cache null when
		// its fetch fails or returns nothing, so in that case every Format call fetches everything
		// again.
		if (harvestSectorsCache == null || harvestLocationCache == null)
		{
			await LoadData();
		}
		var sector = harvestSectorsCache?.FirstOrDefault(s => s.Id == r.SectorId);
		var location = harvestLocationCache?.FirstOrDefault(l => l.Id == sector?.LocationId);
		var box = BoxTypeCache?.FirstOrDefault(b => b.Id == r.BoxId);
		// An Amount-type registration whose box type is not cached converts to 0 kg.
		var kg = r.RegistrationToKg(box);
		// Invariant culture always gives a dot as the decimal separator, for example 12.5 becomes
		// "12.50".
		var kgFormatted = kg.ToString("0.00", CultureInfo.InvariantCulture);
		var person = PersonCache?.FirstOrDefault(p => p.Id == r.PersonId);
		// A person missing from the cache is written as, for example, "deleted(p7)" for PersonId
		// p7.
		var personName = person == null ? "deleted("+r.PersonId+")" : person.Name;

		return $"\"{r.Id}\", \"{r.Date}\", \"{r.PersonId}\", \"{r.SectorId}\", \"{location?.Id}\", \"{kgFormatted}\", \"{sector?.Name}\", \"{location?.Name}\", \"{personName}\"";
	}

	private async Task LoadData()
	{
		var sectors = await harvestSectorHandler.Get(true);
		var locations = await harvestLocationHandler.Get(true);
		var boxes = await boxHandler.Get(true);
		var persons = await personDataHandler.Get(true);

		// A successful but empty response leaves the cache null, the same as a failed one.
		if (sectors.Success && sectors.Response!.Any())
		{
			harvestSectorsCache = new List<HarvestSector>(sectors.Response!);
		}

		if (locations.Success && locations.Response!.Any())
		{
			harvestLocationCache = new List<HarvestLocation>(locations.Response!);
		}

		if (boxes.Success && boxes.Response!.Any())
		{
			BoxTypeCache = new List<BoxType>(boxes.Response!);
		}

		if (persons.Success && persons.Response!.Any())
		{
			PersonCache = new List<Person>(persons.Response!);
		}
	}

	/// <summary>
	/// The "Amount" column holds the kilogram value that Format produces.
	/// </summary>
	private const string CsvHeader = "Id, Date, PersonId, SectorId, LocationId,  Amount, SectorName, LocationName, PersonName";

	public string Header()
	{
		return CsvHeader;
	}
}
