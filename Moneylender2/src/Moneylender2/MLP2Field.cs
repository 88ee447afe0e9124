/*
 * Holds one named, typed value in a fixed-length binary record and moves it between memory and a
 * stream. Each constructor adds the field's byte size to the caller's running record length, so a
 * record built from several fields ends up knowing its total size. The Value setter converts
 * incoming objects to the field's type. ReadFieldFrom and WriteFieldTo use the same width per
 * type: 1, 1, 12, 8, 4 and 8 bytes for Boolean, Byte, DateTime, Double, Integer and Long,
 * fieldLength bytes for text, and the image's own format for images. That lets fields sit back to
 * back in a stream.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;
using System.Windows.Forms;

namespace Moneylender2
{
	public class MLP2Field
	{
		private MLP2RecordBase owner;
		private string fieldName;
		private MLP2BaseDataTypes fieldType;
		private object fieldValue;
		/// <summary>
		/// For text fields this is the fixed byte width on disk; for image fields it is the width
		/// in pixels.
		/// </summary>
		private long fieldLength;
		/// <summary>
		/// Only image fields set this; it holds the pixel height.
		/// </summary>
		private long fieldHeight;

		/// <summary>
		/// Sets up the non-text, non-image types, adding each type's stored size to recordLength
		/// through the ref parameter. For example, a record holding a Boolean and then a DateTime
		/// grows by 1 + 12 = 13 bytes. The checked additions throw on overflow instead of wrapping.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		[DebuggerStepThrough()]
		public MLP2Field(ref MLP2RecordBase parent, string name, MLP2BaseDataTypes type, ref long recordLength)
		{
			fieldType = MLP2BaseDataTypes.NotInitialized;
			fieldValue = null;
			fieldLength = 0;
			fieldHeight = 0;
			owner = parent;
			fieldName = name;
			fieldType = type;
			switch (type)
			{
				case MLP2BaseDataTypes.BooleanType:
					{
						recordLength = checked(recordLength + 1L);
						fieldValue = false;
						break;
					}
				case MLP2BaseDataTypes.DateTimeDataType:
					{
						recordLength = checked(recordLength + 12L);
						fieldValue = DateAndTime.Now;
						break;
					}
				case MLP2BaseDataTypes.DoubleDataType:
					{
						recordLength = checked(recordLength + 8L);
						fieldValue = 0.0;
						break;
					}
				case MLP2BaseDataTypes.IntegerDataType:
					{
						recordLength = checked(recordLength + 4L);
						fieldValue = 0;
						break;
					}
				case MLP2BaseDataTypes.LongDataType:
					{
						recordLength = checked(recordLength + 8L);
						fieldValue = 0L;
						break;
					}
				case MLP2BaseDataTypes.ByteType:
					{
						recordLength = checked(recordLength + 1L);
						fieldValue = (byte)0;
						break;
					}
				default:
					{
						// Text and image types land here because they need the extra length or
						// size argument of the other constructors; the raised error reports the
						// numeric type value.
						Information.Err().Raise(18001, this, "ImproperLoanType: Assigned type " + Conversions.ToString((int)type) + " using default constructor", null, null);
						break;
					}
			}
		}

		/// <summary>
		/// Text fields always get TextDataType, whatever type is passed. A different type only
		/// raises error 18001, and that check runs after fieldType has already been set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		[DebuggerStepThrough()]
		public MLP2Field(ref MLP2RecordBase parent, string name, MLP2BaseDataTypes type, ref long recordLength, int textLength)
		{
			fieldType = MLP2BaseDataTypes.NotInitialized;
			fieldValue = null;
			fieldLength = 0;
			fieldHeight = 0;
			owner = parent;
			fieldName = name;
			fieldType = MLP2BaseDataTypes.TextDataType;
			if (fieldType != type)
			{
				Information.Err().Raise(18001, this, "ImproperLoanType: Assigned type " + Conversions.ToString((int)type) + " using text constructor", null, null);
			}
			fieldValue = "";
			fieldLength = textLength;
			// A text field of width 30 adds exactly 30 bytes to the record, however long the
			// string later stored in it is.
			recordLength = checked(recordLength + textLength);
		}

		/// <summary>
		/// Builds an image field whose stored width and height are reused later whenever the Value
		/// setter or ReadFieldFrom creates a fresh image of that size.
		/// </summary>
		[DebuggerStepThrough()]
		public MLP2Field(ref MLP2RecordBase parent, string name, MLP2BaseDataTypes type, ref long recordLength, Size imageSize)
		{
			fieldType = MLP2BaseDataTypes.NotInitialized;
			fieldValue = null;
			fieldLength = 0;
			fieldHeight = 0;
			owner = parent;
			fieldName = name;
			fieldType = type;
			fieldLength = imageSize.Width;
			fieldHeight = imageSize.Height;
			switch (fieldType)
			{
				case MLP2BaseDataTypes.ImageType:
					{
						fieldValue = new MLP2PaletteImage(imageSize.Width, imageSize.Height);
						break;
					}
				case MLP2BaseDataTypes.GrayscaleImageType:
					{
						fieldValue = new GrayscaleImage(imageSize.Width, imageSize.Height);
						break;
					}
			}
			// The image object's Length, fetched by late binding, is added to the record length,
			// so the image type alone decides how many bytes the field takes.
			recordLength = Conversions.ToLong(Operators.AddObject(recordLength, NewLateBinding.LateGet(fieldValue, null, "Length", new object[0], null, null, null)));
		}

		public string Name
		{
			[DebuggerStepThrough()]
			get
			{
				string result = fieldName;
				return result;
			}
		}

		public MLP2BaseDataTypes Type
		{
			[DebuggerStepThrough()]
			get
			{
				MLP2BaseDataTypes result = fieldType;
				return result;
			}
		}

		/// <summary>
		/// Converts on set and, for image types, returns the image's Picture rather than the image
		/// object itself; RawValue gives the stored object as is.
		/// </summary>
		public object Value
		{
			[DebuggerStepThrough()]
			get
			{
				object result;
				if (fieldType == MLP2BaseDataTypes.ImageType | fieldType == MLP2BaseDataTypes.GrayscaleImageType)
				{
					result = ((MLP2PaletteImage)fieldValue).Picture;
				}
				else
				{
					result = RuntimeHelpers.GetObjectValue(fieldValue);
				}
				return result;
			}
			[DebuggerStepThrough()]
			set
			{
				switch (fieldType)
				{
					case MLP2BaseDataTypes.BooleanType:
						{
							fieldValue = Conversions.ToBoolean(value);
							break;
						}
					case MLP2BaseDataTypes.ByteType:
						{
							fieldValue = Conversions.ToByte(value);
							break;
						}
					case MLP2BaseDataTypes.DateTimeDataType:
						{
							// A 12-character string with no slash is cut into 2, 2, 4, 2 and 2
							// characters and rebuilt with separators. For example, "abcdefghijkl"
							// becomes "ab/cd/efgh ij:kl:00" before ToDate parses it.
							if (value is string & Strings.InStr(Conversions.ToString(value), "/", CompareMethod.Binary) <= 0 & Strings.Len(RuntimeHelpers.GetObjectValue(value)) == 12)
							{
								fieldValue = Conversions.ToDate(Strings.Mid(Conversions.ToString(value), 1, 2) + "/" + Strings.Mid(Conversions.ToString(value), 3, 2) + "/" + Strings.Mid(Conversions.ToString(value), 5, 4) + " " + Strings.Mid(Conversions.ToString(value), 9, 2) + ":" + Strings.Mid(Conversions.ToString(value), 11, 2) + ":00");
							}
							else if (value is string & Strings.InStr(Conversions.ToString(value), "/", CompareMethod.Binary) <= 0 & Strings.Len(RuntimeHelpers.GetObjectValue(value)) == 8)
							{
								// The 8-character form keeps only the first three groups, giving a
								// date with no time part.
								fieldValue = Conversions.ToDate(Strings.Mid(Conversions.ToString(value), 1, 2) + "/" + Strings.Mid(Conversions.ToString(value), 3, 2) + "/" + Strings.Mid(Conversions.ToString(value), 5, 4));
							}
							else
							{
								// Anything else, including strings with slashes or Date values,
								// goes straight to ToDate, which throws if it can't convert.
								fieldValue = Conversions.ToDate(value);
							}
							break;
						}
					case MLP2BaseDataTypes.DoubleDataType:
						{
							fieldValue = Conversions.ToDouble(value);
							break;
						}
					case MLP2BaseDataTypes.IntegerDataType:
						{
							fieldValue = Conversions.ToInteger(value);
							break;
						}
					case MLP2BaseDataTypes.LongDataType:
						{
							fieldValue = Conversions.ToLong(value);
							break;
						}
					case MLP2BaseDataTypes.TextDataType:
						{
							fieldValue = Conversions.ToString(value);
							break;
						}
					case MLP2BaseDataTypes.ImageType:
						{
							// For palette images the value is taken as a file path, and a new
							// image of the stored size is loaded from it.
							MLP2PaletteImage image = checked(new MLP2PaletteImage((int)fieldLength, (int)fieldHeight));
							image.LoadFromFile(Conversions.ToString(value));
							fieldValue = image;
							break;
						}
					case MLP2BaseDataTypes.GrayscaleImageType:
						{
							GrayscaleImage grayImage = checked(new GrayscaleImage((int)fieldLength, (int)fieldHeight));
							// For grayscale images the value must be a Bitmap; the cast throws for
							// any other type.
							grayImage.LoadAsGrayscale((Bitmap)value);
							fieldValue = grayImage;
							break;
						}
				}
			}
		}

		/// <summary>
		/// Reads and writes the stored object with no conversion or type check, so a caller can put
		/// in a value that WriteFieldTo later has to convert.
		/// </summary>
		public object RawValue
		{
			[DebuggerStepThrough()]
			get
			{
				object result = RuntimeHelpers.GetObjectValue(fieldValue);
				return result;
			}
			[DebuggerStepThrough()]
			set
			{
				fieldValue = RuntimeHelpers.GetObjectValue(value);
			}
		}

		/// <summary>
		/// Reads exactly as many bytes as WriteFieldTo writes for the same type, so it must be
		/// called at the matching position in the stream. The compressed flag is passed only to the
		/// image readers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public void ReadFieldFrom(BinaryReader reader, bool compressed)
		{
			switch (fieldType)
			{
				case MLP2BaseDataTypes.BooleanType:
					{
						fieldValue = reader.ReadBoolean();
						break;
					}
				case MLP2BaseDataTypes.ByteType:
					{
						fieldValue = reader.ReadByte();
						break;
					}
				case MLP2BaseDataTypes.DateTimeDataType:
					{
						// The raw 12 bytes are kept in fieldValue for a moment so that the
						// branches below can read them either as ticks or as characters.
						fieldValue = reader.ReadBytes(12);
						long ticks = BitConverter.ToInt64((byte[])fieldValue, 0);
						// The writer leaves bytes 8-11 zero, so then the first 8 bytes are the
						// ticks of the date, DateTime.MinValue for an empty date included.
						if (BitConverter.ToInt32((byte[])fieldValue, 8) == 0 & ticks >= 0 & ticks <= DateTime.MaxValue.Ticks)
						{
							fieldValue = new DateTime(ticks);
						}
						else if (Operators.ConditionalCompareObjectNotEqual(NewLateBinding.LateIndexGet(fieldValue, new object[] { 0 }, null), 0, false))
						{
							// When the bytes aren't a plain tick count and the first byte is
							// non-zero, they are read as twelve character codes. The flag picks
							// the order of the first two digit pairs.
							if (Globals.DateLiteralsSupported)
							{
								// Builds "#c0c1/c2c3/c4c5c6c7 c8c9:c10c11:00#" from characters c0
								// to c11, so seconds are always zero.
								fieldValue = Conversions.ToDate("#" + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 0 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 1 }, null)))) + "/" + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 2 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 3 }, null)))) + "/" + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 4 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 5 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 6 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 7 }, null)))) + " " + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 8 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 9 }, null)))) + ":" + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 10 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 11 }, null)))) + ":00#");
							}
							else
							{
								// Same layout with the first two pairs swapped, giving
								// "#c2c3/c0c1/...".
								fieldValue = Conversions.ToDate("#" + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 2 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 3 }, null)))) + "/" + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 0 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 1 }, null)))) + "/" + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 4 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 5 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 6 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 7 }, null)))) + " " + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 8 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 9 }, null)))) + ":" + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 10 }, null)))) + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { 11 }, null)))) + ":00#");
							}
						}
						else
						{
							// Bytes that are neither a valid tick count nor text starting with a
							// non-zero byte fall back to today's date at midnight.
							fieldValue = DateAndTime.Today;
						}
						break;
					}
				case MLP2BaseDataTypes.DoubleDataType:
					{
						fieldValue = reader.ReadDouble();
						break;
					}
				case MLP2BaseDataTypes.ImageType:
					{
						// A new image of the stored width and height reads its own data, so the
						// number of bytes read is up to the image class.
						MLP2PaletteImage image = checked(new MLP2PaletteImage((int)fieldLength, (int)fieldHeight));
						image.ReadFrom(reader, compressed);
						fieldValue = image;
						break;
					}
				case MLP2BaseDataTypes.GrayscaleImageType:
					{
						GrayscaleImage grayImage = checked(new GrayscaleImage((int)fieldLength, (int)fieldHeight));
						grayImage.ReadFrom(reader, compressed);
						fieldValue = grayImage;
						break;
					}
				case MLP2BaseDataTypes.IntegerDataType:
					{
						fieldValue = reader.ReadInt32();
						break;
					}
				case MLP2BaseDataTypes.LongDataType:
					{
						fieldValue = reader.ReadInt64();
						break;
					}
				case MLP2BaseDataTypes.TextDataType:
					{
						// Reads the full fixed width, so the stream moves on by fieldLength bytes
						// even when the text is shorter.
						fieldValue = reader.ReadBytes(checked((int)fieldLength));
						string text = "";
						int upperBound = checked(Information.UBound((Array)fieldValue, 1));
						int index = 0;
						while (index <= upperBound)
						{
							// Bytes are unsigned, so this stops at the first zero byte, which is
							// the padding WriteFieldTo adds after short strings.
							if (!Operators.ConditionalCompareObjectGreater(NewLateBinding.LateIndexGet(fieldValue, new object[] { index }, null), 0, false))
							{
								break;
							}
							text = text + Conversions.ToString(Strings.Chr(Conversions.ToInteger(NewLateBinding.LateIndexGet(fieldValue, new object[] { index }, null))));
							checked
							{
								index++;
							}
						}
						// Leading and trailing spaces are removed, so text with spaces at its
						// edges won't come back unchanged.
						fieldValue = Strings.Trim(text);
						break;
					}
				default:
					{
						// Types without a read branch raise error 18002 and consume no bytes.
						Information.Err().Raise(18002, this, "Unknow Type During Field Read", null, null);
						break;
					}
			}
		}

		/// <summary>
		/// Writes the value in the fixed width its constructor counted into the record length,
		/// converting the stored object to the field's type first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public void WriteFieldTo(BinaryWriter writer, bool compressed)
		{
			switch (fieldType)
			{
				case MLP2BaseDataTypes.BooleanType:
					{
						writer.Write(Conversions.ToBoolean(fieldValue));
						break;
					}
				case MLP2BaseDataTypes.ByteType:
					{
						writer.Write(Conversions.ToByte(fieldValue));
						break;
					}
				case MLP2BaseDataTypes.DateTimeDataType:
					{
						// Only the first 8 bytes get the tick count; bytes 8-11 stay zero, which
						// is the pattern the tick branch of ReadFieldFrom checks for.
						byte[] tmpByte = new byte[12];
						Array.Copy((Array)BitConverter.GetBytes(Conversions.ToDate(fieldValue).Ticks), (Array)tmpByte, 8);
						writer.Write(tmpByte);
						break;
					}
				case MLP2BaseDataTypes.DoubleDataType:
					{
						writer.Write(Conversions.ToDouble(fieldValue));
						break;
					}
				case MLP2BaseDataTypes.ImageType:
				case MLP2BaseDataTypes.GrayscaleImageType:
					{
						((MLP2PaletteImage)fieldValue).WriteTo(writer, compressed);
						break;
					}
				case MLP2BaseDataTypes.IntegerDataType:
					{
						writer.Write(Conversions.ToInteger(fieldValue));
						break;
					}
				case MLP2BaseDataTypes.LongDataType:
					{
						writer.Write(Conversions.ToLong(fieldValue));
						break;
					}
				case MLP2BaseDataTypes.TextDataType:
					{
						// The buffer always has fieldLength bytes, and every byte past the string
						// is left zero.
						byte[] tmpByte = new byte[checked((int)(fieldLength - 1L) + 1)];
						// Strings longer than the field are cut off. For example, "ABCDEFG" in a
						// 5-byte field writes "ABCDE", while "AB" writes "AB" and three zero
						// bytes.
						int count = checked((int)Math.Min(Strings.Len(RuntimeHelpers.GetObjectValue(fieldValue)), fieldLength));
						int position = 1;
						while (position <= count)
						{
							checked
							{
								// Each character goes through Asc into one byte. A code outside
								// 0-255 makes the checked cast throw OverflowException.
								tmpByte[position - 1] = (byte)Strings.Asc(Strings.Mid(Conversions.ToString(fieldValue), position, 1));
								position++;
							}
						}
						writer.Write(tmpByte);
						break;
					}
				default:
					{
						Information.Err().Raise(18003, this, "Unknow Type During Field Write", null, null);
						break;
					}
			}
		}
	}
}
