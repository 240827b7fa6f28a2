/*
 * Converts a registration to kilograms. Amount-type registrations are multiplied by box.Amount and
 * divided by 1000, for example 5 × 2500 / 1000 = 12.5; other types return Amount unchanged.
 */
using FarmManagement.Models;

namespace FarmManagement.Business.Helpers;

public static class RegistrationToKgHelper
{
	public static double RegistrationToKg(this Registration reg, BoxType? box)
	{
		double totalAmount = reg.Amount;

		if (reg.RegistrationType == RegistrationType.Amount)
		{
			if (box == null)
			{
				return 0.00;
			}

			totalAmount = totalAmount * box.Amount / 1000d;
		}

		return totalAmount;
	}
}
