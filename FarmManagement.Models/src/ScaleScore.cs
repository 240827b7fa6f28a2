/*
 * Quality scale from None at 0 up to Great at 4.
 */
namespace FarmManagement.Models
{
    public enum ScaleScore
    {
        None = 0,
        Bad = 1,
        Acceptable = 2,
        Good = 3,
        Great = 4
    }
}
