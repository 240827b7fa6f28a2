/*
 * Equality, hashing and both operators rest only on the inherited Id, so boxes that differ in name
 * or capacity still match; DisplayName is computed on every read.
 */
namespace FarmManagement.Models;

public class BoxType : CanBeSyncronized
{
    public int Priority { get; set; }
    public string DisplayName
    {
        get
        {
            // Name defaults to "", so a new box shows the built label; Amount 12 gives "<UsedFor>
            // box 12".
            if (string.IsNullOrEmpty(Name))
            {
                return $"{UsedFor} box {Amount}";
            }
            else
            {
                return Name ?? "";
            }
        }
    }
    public string Name { get; set; } = "";
    public BoxUsageType UsedFor { get; set; }
    public int Amount { get; set; }







    public bool Equals(BoxType other)
    {
        // The overloaded == goes through object.Equals, which settles null cases itself, so this
        // check does not recurse.
        if (other == null)
        {
            return false;
        }

        return this.Id == other.Id;
    }
    public override bool Equals(object obj)
    {
        var box = obj as BoxType;
        if (box == null)
        {
            return false;
        }

        return this.Id == box.Id;
    }
    public override int GetHashCode()
    {
        // Hashing the same Id keeps hash-based collections consistent with Equals.
        return Id?.GetHashCode() ?? 0;
    }

    public static bool operator ==(BoxType boxA, BoxType boxB)
    {
        return object.Equals(boxA, boxB);
    }
    public static bool operator !=(BoxType boxA, BoxType boxB)
    {
        return !object.Equals(boxA, boxB);
    }
}
