/*
 * Base for record types that hold named, typed fields and store them in a binary stream. A
 * subclass defines its fields in InitializeFields through AddField, which appends each field to an
 * ordered keyed collection and passes the running record length to the field's constructor.
 * WriteTo and ReadFrom handle a header of id, type and mark, then every field in definition order.
 * The indexers reach field values by name or by 1-based position. Sorting goes through CompareTo,
 * which hands the comparison to each subclass's CompareWith.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Moneylender2;

public abstract class LoanObject : IComparable
{
	protected long objectId;

	protected bool marked;

	/// <summary>
	/// Running length of the record. The constructor starts it at 10, the size of the header
	/// WriteTo writes: an 8-byte id, a 1-byte type and a 1-byte mark.
	/// </summary>
	protected int byteLength;

	protected MLP2ObjectTypes objectType;

	protected MLP2ParentRecord parentObject;

	protected bool modified;

	protected string title;

	protected string display;

	/// <summary>
	/// Fields keyed by name, in definition order. This Visual Basic Collection is 1-based and
	/// rejects a duplicate key, so each name can be added only once.
	/// </summary>
	protected Collection fields;

	protected Collection fieldNames;

	public abstract void InitializeFields();

	internal abstract int CompareWith(object other);

	protected void AddField(string fieldName, MLP2BaseDataTypes dataType, object sizeOrLength = null)
	{
		MLP2Field field;
		switch (dataType)
		{
		case MLP2BaseDataTypes.TextDataType:
		{
			LoanObject owner = this;
			string name = fieldName;
			MLP2BaseDataTypes type = dataType;
			// The field constructor takes the length as a long by reference, so the length is
			// copied out and whatever the constructor leaves is stored back. A value past the int
			// range throws OverflowException on the checked cast.
			ref int length = ref byteLength;
			ref int reference = ref length;
			long num = length;
			MLP2Field textField = new MLP2Field(ref owner, name, type, ref num, Conversions.ToInteger(sizeOrLength));
			reference = checked((int)num);
			field = textField;
			break;
		}
		case MLP2BaseDataTypes.ImageType:
		case MLP2BaseDataTypes.GrayscaleImageType:
		{
			LoanObject owner = this;
			string name = fieldName;
			MLP2BaseDataTypes type = dataType;
			ref int length = ref byteLength;
			ref int reference2 = ref length;
			long num = length;
			Size size;
			object obj;
			Size maxSize;
			object obj2;
			MLP2Field imageField;
			// With no size given, an image field gets a 0 by 0 Size; otherwise the argument must
			// be a Size or the cast throws.
			if ((obj = sizeOrLength) == null)
			{
				size = new Size(0, 0);
				maxSize = size;
				obj2 = maxSize;
			}
			else
			{
				obj2 = (Size)obj;
			}

			{
				MLP2Field newField = new MLP2Field(ref owner, name, type, ref num, (Size)obj2);
				reference2 = checked((int)num);
				imageField = newField;
			}

			field = imageField;
			break;
		}
		default:
		{
			LoanObject owner = this;
			string name = fieldName;
			MLP2BaseDataTypes type = dataType;
			ref int length = ref byteLength;
			ref int reference3 = ref length;
			long num = length;
			MLP2Field plainField = new MLP2Field(ref owner, name, type, ref num);
			reference3 = checked((int)num);
			field = plainField;
			break;
		}
		}
		MLP2Field newEntry = field;
		fields.Add(newEntry, newEntry.Name);
		fieldNames.Add(newEntry.Name);
	}

	public long ObjectID
	{
		get
		{
			long id = objectId;
			return id;
		}
		set
		{
			objectId = value;
		}
	}

	public MLP2ObjectTypes ObjectType
	{
		get
		{
			MLP2ObjectTypes type = objectType;
			return type;
		}
		set
		{
			objectType = value;
		}
	}

	// The record classes call some members above under other names.
	public long ID
	{
		get => objectId;
		set => objectId = value;
	}

	/// <summary>
	/// The key of the record this one belongs to, as the record classes' constructors pass it. It
	/// is not stored in the record.
	/// </summary>
	public long ParentID { get; set; }

	public long Owner
	{
		get => ParentID;
		set => ParentID = value;
	}

	protected long StoredObjectID
	{
		get => objectId;
		set => objectId = value;
	}

	protected MLP2ObjectTypes StoredObjectType
	{
		get => objectType;
		set => objectType = value;
	}

	protected bool IsMarked
	{
		get => marked;
		set => marked = value;
	}

	protected Collection FieldCollection => fields;

	protected void DefineField(string fieldName, MLP2BaseDataTypes dataType, object sizeOrLength = null)
	{
		AddField(fieldName, dataType, sizeOrLength);
	}

	public string Title
	{
		get
		{
			string text = title;
			return text;
		}
	}

	public string Display
	{
		get
		{
			string text = display;
			return text;
		}
	}

	public int ByteLength => byteLength;

	public void Mark()
	{
		marked = true;
	}

	public void Unmark()
	{
		marked = false;
	}

	public LoanObject()
	{
		objectId = 0L;
		marked = false;
		byteLength = 10;
		parentObject = null;
		modified = false;
		fields = new Collection();
		fieldNames = new Collection();
	}

	/// <summary>
	/// Reads exactly what WriteTo writes, in the same order and with the same extended flag. The
	/// object must already have its fields defined by its constructor before reading.
	/// </summary>
	public void ReadFrom(BinaryReader reader, bool extended)
	{
		objectId = reader.ReadInt64();
		objectType = (MLP2ObjectTypes)reader.ReadByte();
		marked = reader.ReadBoolean();
		lock (fields)
		{
			IEnumerator enumerator = fields.GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				((MLP2Field)enumerator.Current).ReadFieldFrom(reader, extended);
			}
		}
	}

	public void WriteTo(BinaryWriter writer, bool extended)
	{
		writer.Write(objectId);
		writer.Write((byte)objectType);
		writer.Write(marked);
		lock (fields)
		{
			IEnumerator enumerator = fields.GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				((MLP2Field)enumerator.Current).WriteFieldTo(writer, extended);
			}
		}
	}

	[IndexerName("Value")]
	public object this[int index]
	{
		[DebuggerStepThrough]
		get
		{
			object result = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(fields[index]), null, "Value", new object[0], null, null, null));
			return result;
		}
		[DebuggerStepThrough]
		set
		{
			NewLateBinding.LateSetComplex(RuntimeHelpers.GetObjectValue(fields[index]), null, "Value", new object[1] { value }, null, null, OptimisticSet: false, RValueBase: true);
		}
	}

	[IndexerName("Value")]
	public object this[string name]
	{
		[DebuggerStepThrough]
		get
		{
			object result = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(fields[name]), null, "Value", new object[0], null, null, null));
			return result;
		}
		[DebuggerStepThrough]
		set
		{
			NewLateBinding.LateSetComplex(RuntimeHelpers.GetObjectValue(fields[name]), null, "Value", new object[1] { value }, null, null, OptimisticSet: false, RValueBase: true);
		}
	}

	[SpecialName]
	[DebuggerStepThrough]
	public MLP2Field GetField(string name)
	{
		MLP2Field result = (MLP2Field)fields[name];
		return result;
	}

	[SpecialName]
	[DebuggerStepThrough]
	public MLP2Field GetField(int index)
	{
		MLP2Field result = (MLP2Field)fields[index];
		return result;
	}

	public int FieldCount => fields.Count;

	/// <summary>
	/// A null target, or one of another object type, only shows a message box and returns without
	/// throwing. The target keeps its own marked flag and ParentID, since only the id, the type and
	/// the raw field values are copied.
	/// </summary>
	public void CloneTo(LoanObject target)
	{
		if (Information.IsNothing(target))
		{
			Interaction.MsgBox("Attempted to clone to non-existent object", MsgBoxStyle.OkOnly, "LoanObject Clone Failed");
			return;
		}
		if (target.ObjectType == ObjectType)
		{
			lock (fields)
			{
				target.ObjectID = ObjectID;
				target.objectType = objectType;
				int num = fields.Count;
				int num2 = 1;
				while (true)
				{
					if (num2 > num)
					{
						return;
					}
					// Each value is matched to the target by field name, so the target must define
					// every field this object has or the lookup fails.
					target.GetField(GetField(num2).Name).RawValue = RuntimeHelpers.GetObjectValue(GetField(num2).RawValue);
					checked
					{
						num2++;
					}
				}
			}
		}
		Interaction.MsgBox("Attempted to clone dissimilar objects", MsgBoxStyle.OkOnly, "LoanObject Clone Failed");
	}

	/// <summary>
	/// Sorting through IComparable lands here, so the order is whatever the subclass's CompareWith
	/// decides.
	/// </summary>
	public int CompareTo(object other)
	{
		return CompareWith(RuntimeHelpers.GetObjectValue(other));
	}
}
