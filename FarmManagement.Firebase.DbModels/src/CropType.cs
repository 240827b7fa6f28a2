/*
 * Stored crop type holding its name, varieties and default box.
 */
using System.Collections.Generic;
using FarmManagement.Models;

namespace FarmManagement.Firebase.DbModels;

public class CropType : FirebaseModel
{
    public string Name { get; set; }

    public List<CropVariety> CropVarieties { get; set; } = new();

    public string DefaultBoxId { get; set; }
}
