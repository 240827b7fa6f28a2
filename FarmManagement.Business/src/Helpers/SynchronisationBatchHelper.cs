/*
 * Saves syncable items that are newer than a start date, in timestamp order and in batches of at
 * most 10000. After each successful save it reports progress and records the last saved item's
 * timestamp through storeSyncDateTime. It stops at the first failed batch.
 */
using FarmManagement.Models;
using FarmManagement.Business.Model;
using FarmManagement.Core.Language;

namespace FarmManagement.Business.Helpers;

internal static class SynchronisationBatchHelper
{
	private const int batchSize = 10000;

	internal static async Task<bool> ProcessBatch<T>(IReadOnlyCollection<T> todoList, Action<DateTime> storeSyncDateTime, Action<string> actionCallback, Func<IReadOnlyCollection<T>, Task<BusinessLayerResponse<bool>>> saveCallback, DateTime startAtDate) where T : CanBeSyncronized
	{
		DateTimeOffset startDateOffset = startAtDate;
		// The comparison is strict, so an item whose Timestamp equals the start date in Unix
		// milliseconds is skipped.
		var orderedItems = todoList
			.Where(i => i.Timestamp > startDateOffset.ToUnixTimeMilliseconds())
			.OrderBy(i => i.Timestamp)
			.ToList();
		// Exactly 10000 items still go through the single-save branch.
		if (orderedItems.Count() > batchSize)
		{
			var batch = orderedItems.Take(batchSize).ToList();
			var cursor = 0;
			bool success = true;
			while (batch.Any())
			{
				// With 25000 items, the messages read 0 - 10000, 10000 - 20000 and 20000 - 25000,
				// each followed by "of 25000".
				actionCallback($"{Strings.Save}...{cursor} - {cursor + batch.Count()} of {orderedItems.Count()}");
				cursor += batch.Count;
				var res = await saveCallback(batch.ToList());
				success &= res.Success;
				if (!success)
				{
					break;
				}

				// The sync date moves forward only after a batch is saved, so a later failure
				// keeps the point reached by the last good batch.
				storeSyncDateTime(DateTimeOffset.FromUnixTimeMilliseconds(batch.Last().Timestamp).DateTime);
				batch = orderedItems.Skip(cursor).Take(batchSize).ToList();
			}

			return success;
		}
		else if (orderedItems.Any())
		{
			actionCallback($"{Strings.Save}... {orderedItems.Count()}");
			var response = await saveCallback(orderedItems.ToList());
			if (response.Success)
				storeSyncDateTime(DateTimeOffset.FromUnixTimeMilliseconds(orderedItems.Last().Timestamp).DateTime);
			return response.Success;
		}

		// With nothing newer than the start date, neither callback is called and the result is
		// success.
		return true;
	}
}
