/// <summary>
/// Holds one interest on/off flag, exposed through a property backed by a private field.
/// </summary>
public class InterestOptions
{
	bool hasInterest;
    public bool HasInterest { get { return hasInterest; } set { hasInterest = value; } }
}
