/*
 * Whether a registration counts items or kilograms, numbered 0 and 1.
 */
namespace FarmManagement.Models
{
    public enum RegistrationType
    {
        Amount = 0,
        Kilogram = 1
    }
}
