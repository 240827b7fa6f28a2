/*
 * Maps a registration type to its unit text. The enum's default value gives the couvet forms, and
 * every other value gives the kilogram forms.
 */
using FarmManagement.Models;

namespace FarmManagement.FruitApp.ViewModels.Helper
{
    public static class RegistrationTypeLabelHelper
    {
        public static string RegistrationTypeLabel(RegistrationType registrationType)
        {
            return registrationType != default(RegistrationType) ? "kg" : "cv";
        }
        public static string RegistrationTypeName(RegistrationType registrationType)
        {
            return registrationType != default(RegistrationType) ? "kilogram" : "couvet";
        }

    }
}
