/// <summary>
/// Holds a pairing of a source field and a target field, both stored as untyped objects.
/// </summary>
public class FieldMapping
{
	private object sourceField;
	private object targetField;
	public FieldMapping()
	{

	}

	public object SourceField
	{
		get { return sourceField; }
		set { sourceField = value; }
	}
	public object TargetField
	{
		get { return targetField; }
		set { targetField = value; }
	}
}
