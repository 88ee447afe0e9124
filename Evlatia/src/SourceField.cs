/*
 * Describes one table column read from a descriptor: its name, byte width and type code.
 */
using System;

public class SourceField
{
	private String _name;
	private Int32 _length;
	private char _type;

	public string Name
	{
		get { return _name; }
		set { _name = value; }
	}

	public Int32 Length
	{
		get { return _length; }
		set { _length = value; }
	}

	public Char Type
	{
		get { return _type; }
		set { _type = value; }
	}

	/// <summary>
	/// Formats the column as "Name (Length - Type)", for example "AMOUNT (10 - N)".
	/// </summary>
	public override string ToString()
	{
		return Name + " (" + Length.ToString() + " - " + Type.ToString() + ")";
	}
}
