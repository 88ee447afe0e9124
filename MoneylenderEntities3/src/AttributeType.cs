using System;

/// <summary>
/// Marks class as a DB entitiy
/// </summary>
public class AttributeType : System.Attribute
{
}
