/*
 * Holds one optional time span, which stays null until a caller sets it.
 */
namespace FarmManagement.Core;

public class ActionTimeContainer
{
	public TimeSpan? Time { get; set; }
}
