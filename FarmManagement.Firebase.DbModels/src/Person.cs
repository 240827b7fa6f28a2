/*
 * Stored person record holding name, employee number, location, picture, email, employer and an
 * inactive flag.
 */
using System;

namespace FarmManagement.Firebase.DbModels;

public class Person : FirebaseModel
{
    public string FirstName { get; set; }
    public string LastName { get; set; }

    public int EmployeeNumber { get; set; }

    public string LocationId { get; set; }

    public string ProfilePicture { get; set; }

    private string email;

    /// <summary>
    /// Lowercased on set and get, so lookups by email do not depend on case.
    /// </summary>
    public string Email { get => email?.ToLower(); set => email = value?.ToLower(); }

    public string UniqueId { get; set; }

    public string Employer { get; set; }

    public bool IsInactive { get; set; }
}
