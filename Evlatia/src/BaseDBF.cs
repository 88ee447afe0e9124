/*
 * Reads a table file in the DBF layout into memory in one pass. Load parses the 32-byte header,
 * then one 32-byte descriptor per column, then each fixed-length record, converting each field by
 * its type code into Values[row, column]. Deleted rows go into DeletedRecords and their Values row
 * stays null. GetValue finds a cell by column name through a map built on its first call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;

public class BaseDBF
{
	internal const Double JulianDayOffset = 2415019.0;
	private string _fileName;
	private List<SourceField> _columns;
	private object[,] _values;
	private Dictionary<String, Int32> _keylookup;
	private List<Int32> _deletedRecords;

	public string FileName
	{
		get { return _fileName; }
		set { _fileName = value; }
	}

	public List<SourceField> Columns
	{
		get { return _columns; }
		set { _columns = value; }
	}

	public object[,] Values
	{
		get { return _values; }
		set { _values = value; }
	}
	/// <summary>
	/// The name map is built only once, so columns changed afterward are not seen. A duplicate
	/// column name makes the build throw, and an unknown field throws KeyNotFoundException.
	/// </summary>
	public object GetValue(Int32 row, String field)
	{
		if (_keylookup == null)
		{
			_keylookup = new Dictionary<string, int>();
			for (int i = 0; i < Columns.Count; i++)
			{
				_keylookup.Add(Columns[i].Name, i);
			}
		}

		return Values[row, _keylookup[field]];
	}


	public List<int> DeletedRecords
	{
		get { return _deletedRecords; }
		set { _deletedRecords = value; }
	}

	public static BaseDBF Load(string fullFileName)
	{
		BaseDBF file = new BaseDBF();
		file.FileName = Path.GetFileName(fullFileName);
		using (FileStream fs = File.OpenRead(fullFileName))
		{
			Byte[] HeaderBytes = new byte[32];
			fs.Read(HeaderBytes, 0, 32);

			// The header holds the record count at byte 4, the header length at byte 8 and the
			// record length at byte 10.
			int num_records = BitConverter.ToInt32(HeaderBytes, 4);
			Int16 length_header = BitConverter.ToInt16(HeaderBytes, 8);
			Int16 length_data = BitConverter.ToInt16(HeaderBytes, 10);

			if (num_records < 0)
				throw new InvalidDataException("The record count in the table header is invalid.");
			if (length_header < 32 || length_header > fs.Length)
				throw new InvalidDataException("The header length in the table header is invalid.");
			if (num_records > 0)
			{
				if (length_data <= 0)
					throw new InvalidDataException("The record length in the table header is invalid.");
				// Caps the count by what fits after the header. For example, a 1000-byte file with
				// a 200-byte header and 100-byte records allows at most 8 records.
				if (num_records > (fs.Length - length_header) / length_data)
					throw new InvalidDataException("The record count in the table header exceeds the size of the file.");
			}

			file.Columns = new List<SourceField>();
			// Descriptors are 32 bytes each, starting at offset 32: the name is bytes 0-10, the
			// type code is byte 11 and the width is byte 16. A leading byte of 13 ends the list
			// early.
			for (int i = 32; i < length_header; i += 32)
			{
				fs.Seek(i, SeekOrigin.Begin);
				byte[] colBytes = new byte[32];
				fs.Read(colBytes, 0, 32);

				if (colBytes[0] == 13)
					break;

				SourceField col = new SourceField();
				col.Length = colBytes[16];
				col.Name = Encoding.ASCII.GetString(colBytes, 0, 11).TrimEnd('\0');
				col.Type = (char)colBytes[11];
				// Memo columns are read as 10 bytes here unless the descriptor gives a 4-byte
				// width.
				if (col.Type == 'M' && col.Length != 4)
					col.Length = 10;
				file.Columns.Add(col);
			}

			file.Values = new object[num_records, file.Columns.Count];
			file.DeletedRecords = new List<int>();
			for (int i = 0; i < num_records; i++)
			{
				// Record i starts at the header length plus i record lengths, so a header of 97
				// and a record length of 20 put record 2 at byte 137. Its first byte is the
				// deletion flag.
				fs.Seek(((long)i * length_data) + length_header, SeekOrigin.Begin);

				var delval = (Byte)fs.ReadByte();
				if ((Byte)delval == 42)
					file.DeletedRecords.Add(i);
				else
				{
					// Fields are read back to back with no seek, so the column widths must match
					// the record layout. Type codes not handled below leave the cell null.
					for (int j = 0; j < file.Columns.Count; j++)
					{
						var col = file.Columns[j];
						byte[] dataBytes = new byte[col.Length];
						fs.Read(dataBytes, 0, dataBytes.Length);
						var sbytes = Encoding.ASCII.GetString(dataBytes).Trim('\0').Trim();

						switch (col.Type)
						{
							case '0':
								break;
							case 'C':
								file.Values[i, j] = sbytes;
								break;
							case 'N':
								if (String.IsNullOrEmpty(sbytes))
									file.Values[i, j] = 0.0;
								else
									file.Values[i, j] = Double.Parse(sbytes, CultureInfo.InvariantCulture);
								break;
							case 'M':
								var str = Encoding.ASCII.GetString(dataBytes, dataBytes.Length - 4, 4);
								file.Values[i, j] = str;
								break;
							case 'L':
								if (String.IsNullOrEmpty(sbytes))
									file.Values[i, j] = false;
								else
									file.Values[i, j] = "YyTt".Contains(sbytes[0]);
								break;
							case '+':
							case 'I':
								file.Values[i, j] = BitConverter.ToInt32(dataBytes, 0);
								break;
							case 'O':
								file.Values[i, j] = BitConverter.ToDouble(dataBytes, 0);
								break;
							case 'D':
								if (String.IsNullOrEmpty(sbytes))
									file.Values[i, j] = DateTime.MinValue;
								else
									file.Values[i, j] = new DateTime(Int32.Parse(sbytes.Substring(0, 4)), Int32.Parse(sbytes.Substring(4, 2)), Int32.Parse(sbytes.Substring(6, 2)));
								break;
							// Bytes 0-3 hold a day number, which becomes an OLE Automation date by
							// subtracting JulianDayOffset. Bytes 4-7 add milliseconds, and all
							// zeros means no date.
							case 'T':
								int first = BitConverter.ToInt32(dataBytes, 0);
								int second = BitConverter.ToInt32(dataBytes, 4);

								if (first == 0 && second == 0)
									file.Values[i, j] = DateTime.MinValue;
								else
									file.Values[i, j] = DateTime.FromOADate((double)first - BaseDBF.JulianDayOffset).AddMilliseconds(second);
								break;
						}
					}
				}

			}
		}


		return file;
	}
}
