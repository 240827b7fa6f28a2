/*
 * Works out harvest statistics for one work order from its person assignments and their
 * registrations, then stores them. Assignments are grouped by person; a group holding any team
 * entry counts as the team, and the rest count as individuals. BuildWorkStatistic turns each
 * assignment into hours and kg, adds them to a WorkStatistic accumulator and reports whether the
 * assignment changed and must be saved. After all individuals are counted, scores are set relative
 * to the fastest picker, and the order's Statistics get hours, person count, total kg and team kg
 * before the order is saved.
 */
namespace FarmManagement.Business.Helpers;

using FarmManagement.Business.Data;
using FarmManagement.Models;
using System.Threading.Tasks;

public class WorkOrderStatisticsBuilder
{
	private readonly WorkOrderPersonHandler workOrderPersonHandler;
	private readonly WorkOrderRegistrationHandler workOrderRegistrationHandler;
	private readonly WorkOrderHandler workOrderHandler;

	/// <summary>
	/// Accumulator for one person or for the whole team; BadRegistration stays true once any of its
	/// assignments is flagged.
	/// </summary>
	private class WorkStatistic
	{
		public double Kg;
		public TimeSpan Time;
		public bool BadRegistration;
	}

	public WorkOrderStatisticsBuilder(WorkOrderPersonHandler workOrderPersonHandler,
			WorkOrderRegistrationHandler workOrderRegistrationHandler,
			WorkOrderHandler workOrderHandler)
	{
		this.workOrderPersonHandler = workOrderPersonHandler;
		this.workOrderRegistrationHandler = workOrderRegistrationHandler;
		this.workOrderHandler = workOrderHandler;
	}

	public async Task BuildStatistics(string workOrderId)
	{
		var workOrder = await workOrderHandler.Get(workOrderId);
		if (workOrder.Response != null)
		{
			await BuildStatistics(workOrder.Response);
		}
	}

	public async Task BuildStatistics(WorkOrder order, bool sync = false)
	{
		var personwork = await workOrderPersonHandler.GetByWorkOrder(order.Id);
		if (!personwork.Success || personwork.Response == null)
		{
			return;
		}
		var personWorkGroup = personwork.Response.GroupBy(x => x.PersonId).ToList();
		var statistics = new List<WorkStatistic>();
		var teamStatistic = new WorkStatistic();
		// Only the first team group is used further down (FirstOrDefault), so entries in any other
		// group with a team flag are left out of the totals.
		var teamWorkGroup = personWorkGroup.Where(w => w.Any(ww => ww.IsTeam));
		var workGroups = personWorkGroup.Where(w => !w.Any(ww => ww.IsTeam));
		// Counts only persons with no team entry; team members are not part of PersonCount.
		var personCount = workGroups.Count();
		foreach (var workGroup in workGroups)
		{
			var stat = new WorkStatistic();
			foreach (var personWorkOrder in workGroup)
			{
				if (await BuildWorkStatistic(personWorkOrder, order, stat))
				{
					// Saved only when BuildWorkStatistic reported a changed kg or hour value.
					await workOrderPersonHandler.Save(personWorkOrder, sync);
				}
			}
			statistics.Add(stat);
		}

		var teamWork = teamWorkGroup.FirstOrDefault();
		if (teamWork != null)
		{
			foreach (var personWorkOrder in teamWork)
			{
				if (await BuildWorkStatistic(personWorkOrder, order, teamStatistic))
				{
					// teamStatistic is shared by all team entries, so once one entry is flagged
					// bad, no later team entry is saved.
					if (!teamStatistic.BadRegistration)
					{
						await workOrderPersonHandler.Save(personWorkOrder, sync);
					}
				}
			}
		}

		var badRegistration = statistics.Any(r => r.BadRegistration);
		if (statistics.Any())
		{
			if (!badRegistration)
			{
				// Fastest kg per hour among individual entries; it is the 100 mark for scores.
				var maxSpeed = personwork.Response.Where(p => !p.IsTeam).Max(p => p.Kg / p.HoursWorked);
				if (maxSpeed > 0)
				{
					foreach (var person in personwork!.Response)
					{
						if (!person.IsTeam && person.Kg != 0)
						{
							var speed = person.Kg / person.HoursWorked;
							// Example: 40 kg/h against a fastest of 80 kg/h gives 50; any result
							// under 1 is raised to 1.
							var score = Math.Max(1, speed / maxSpeed * 100);
							person.Score = score;
							await workOrderPersonHandler.Save(person, false);
						}
					}
				}
			}

			// These values come from individual statistics only; team kg is added after this
			// block.
			order.Statistics.HoursWorked = statistics.Sum(s => s.Time.TotalHours);
			order.Statistics.PersonCount = personCount;
			order.Statistics.TotalKg = statistics.Sum(s => s.Kg);
			order.Statistics.HasBadRegistrations = badRegistration;
		}
		else
		{
			// With no individual groups, earlier statistics are cleared before team kg is applied.
			order.Statistics = new();
		}

		// TotalKg can be null after the reset, so it is set to 0 before team kg is added.
		order.Statistics.TotalKg = order.Statistics.TotalKg ?? 0;
		order.Statistics.TotalKg = order.Statistics.TotalKg + teamStatistic.Kg;
		order.Statistics.TeamKg = teamStatistic.Kg;
		await workOrderHandler.Save(order, sync);
	}

	/// <summary>
	/// Returns true when the person's kg or hours were changed and the record needs saving.
	/// </summary>
	private async Task<bool> BuildWorkStatistic(PersonWorkOrder person, WorkOrder order, WorkStatistic stat)
	{
		// A zero start means the person has not started, so nothing is counted.
		if (person.Start == TimeSpan.Zero)
		{
			return false;
		}
		TimeSpan workTime = TimeSpan.Zero;
		TimeSpan breakTime = TimeSpan.Zero;
		var startTime = person.Start;
		var endTime = person.End;
		// Example: order started 07:30 and person 07:00 gives 07:30; an order started at or before
		// 06:00 never moves the person's start.
		if (startTime < order.Started && order.Started > TimeSpan.FromHours(6))
		{
			startTime = order.Started;
		}

		if (person.Ended)
		{
			endTime = person.End;
		}
		else
		{
			endTime = DateTime.Now.TimeOfDay;
		}

		// A closed order caps the end at its stop time when the person has not ended or ended
		// after that stop.
		if (!order.Open && (!person.Ended || person.End > order.Stopped))
		{
			endTime = order.Stopped;
		}
		
		var registrationsList = await workOrderRegistrationHandler.GetByPersonWorkOrder(person.Id);

		// End before start, such as a shift past midnight, marks the statistic bad; kg still
		// counts, hours become 0, no time is added and the record is always saved.
		if (endTime < startTime)
		{
			stat.BadRegistration = true;

			var totalPersonWorkRegistrationKg = registrationsList.Response
				.Sum(r => r.EstimatedKg);
			stat.Kg += totalPersonWorkRegistrationKg;
			person.Kg = totalPersonWorkRegistrationKg;
			person.HoursWorked = 0;
			return true;
		}

		workTime = endTime - startTime;

		// Only breaks that start after the window starts and end before it ends are counted; an
		// open break with End zero passes the second test.
		foreach (var workBreak in order.Breaks.Where(b => b.Start > startTime && b.End < endTime))
		{
			var takenTime = CalculateBreakTimeCorrection(endTime, workBreak);
			breakTime = breakTime.Add(takenTime);
		}

		// Under five minutes, the time is taken from the order's start instead, e.g. person 10:00
		// to 10:03 with order start 08:00 gives 2 h 3 min; if that is still under five minutes, 15
		// minutes are assumed and the statistic is flagged bad.
		if (workTime < TimeSpan.FromMinutes(5))
		{
			workTime = endTime - order.Started;
			if (workTime < TimeSpan.FromMinutes(5))
			{
				stat.BadRegistration = true;
				workTime = TimeSpan.FromMinutes(15);
			}
		}

		if (workTime > TimeSpan.Zero)
		{
			workTime = workTime.Subtract(breakTime);
		}

		stat.Time = stat.Time.Add(workTime);

		if (registrationsList.Response != null)
		{
			var totalPersonWorkRegistrationKg = registrationsList.Response.Sum(r => r.EstimatedKg);
			stat.Kg += totalPersonWorkRegistrationKg;
			// With no registration list, false is returned even when the hours changed.
			if (totalPersonWorkRegistrationKg != person.Kg || (workTime.TotalHours != person.HoursWorked))
			{
				person.Kg = totalPersonWorkRegistrationKg;
				person.HoursWorked = workTime.TotalHours;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Length of a break inside the window; an open break (End zero) or one running past the end is
	/// cut at the end, e.g. a break from 12:00, still open, with end 12:20 gives 20 minutes.
	/// </summary>
	private static TimeSpan CalculateBreakTimeCorrection(TimeSpan endTime, WorkOrderBreak workBreak)
	{
		var breakStart = workBreak.Start;
		var breakEnd = workBreak.End;
		if (breakEnd == TimeSpan.Zero || breakEnd > endTime)
		{
			breakEnd = endTime;
		}

		return breakEnd - breakStart;
	}
}
