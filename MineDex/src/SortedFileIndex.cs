/*
 * Keeps a sorted, encrypted on-disk index that maps one field's values to record Guids, so that
 * exact, prefix, substring and range lookups can run against the file. The file starts with a
 * 16-byte encrypted header that holds an expected length. Fixed-size encrypted slots follow, each
 * holding a 16-byte record Guid and then the field bytes, ordered by field value. Open must run
 * before any lookup or change, because it sets the stream, key and IV that ReadPoint, Add and
 * Remove use. Most lookups binary-search with exclusive bounds lower = -1 and upper = record
 * count, then read the Guids out of the matching range of slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

public class SortedFileIndex : SortedIndex {
	RecordList _recordList;
	MineDex.FieldTypes _fieldType;
	/// <summary>
	/// The stored size of one field value, as FieldFunctions reports it for the field type and
	/// maximum size.
	/// </summary>
	int _fieldLength;
	/// <summary>
	/// The size of one encrypted slot: the padded length of the 16 Guid bytes plus the field bytes.
	/// </summary>
	int _recordLength;
	byte[] _key;
	/// <summary>
	/// Derived from the key in SetIV, so the same key always gives the same IV.
	/// </summary>
	byte[] _iv;
	FileStream _fileStream;
	string _filePath;
	/// <summary>
	/// Set by Create so that Abort does not close the stream a second time.
	/// </summary>
	bool _closed;

	public SortedFileIndex(RecordList recordList, MineDex.FieldTypes fieldType, int fieldMaxSize = 0) {
		_fieldType = fieldType;
		_fieldLength = FieldFunctions.GetStorageLength(_fieldType, fieldMaxSize);
		_recordLength = DataStore.GetPaddedLength(_fieldLength + 16);
		_recordList = recordList;
	}

	public bool Open(string filePath, byte[] key, long length) {
		_filePath = filePath;
		// FileShare.None stops any other handle from opening the file while the index holds it.
		_fileStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
		_key = key;
		SetIV();
		bool rtn = true;
		if (_fileStream.Length > 0) {
			byte[] buffer = new byte[16];
			// RijndaelManaged, with its default 128-bit block and PKCS7 padding, turns the 8-byte
			// length into one 16-byte block, so the header is exactly 16 bytes.
			_fileStream.Read(buffer, 0, 16);
			buffer = RDecrypt(buffer);
			// A null here means decryption threw, as a padding failure does, and Open reports
			// failure.
			if (buffer == null) {
				return false;
			}
			// An existing file is accepted only if its stored length equals the caller's length;
			// an empty file is accepted as it is.
			rtn = BitConverter.ToInt64(buffer, 0) == length;
		}
		Flush();
		return rtn;
	}

	public void Create(long length) {
		// _closed is set first so that a later Abort skips the stream, which is closed at the end
		// of this method.
		_closed = true;
		Close();
		byte[] buffer = new byte[8];
		Array.Copy(BitConverter.GetBytes(length), buffer, 8);
		// The 8 bytes become 16 after padding, which is why exactly 16 bytes are written at offset
		// 0.
		buffer = REncrypt(buffer);
		_fileStream.Seek(0, SeekOrigin.Begin);
		_fileStream.Write(buffer, 0, 16);
		_fileStream.Close();
	}

	public void DeleteFile() {
		_fileStream?.Close();
		File.Delete(_filePath);
	}

	public override void Abort() {
		if (_fileStream != null && !_closed) {
			_fileStream.Close();
		}
	}

	/// <summary>
	/// Binary-searches for any slot equal to fieldValue, then widens left and right from it to
	/// collect every adjacent equal slot. The bounds are exclusive: with 5 records the search
	/// starts at point (5 + -1) / 2 = 2, and it gives up once lower and upper are neighbours.
	/// </summary>
	protected override Guid[] Find(object fieldValue) {
		if (_recordList.Count < 1) {
			return new Guid[0];
		}
		long upper = _recordList.Count;
		long lower = -1;
		long point = (upper + lower) / 2;
		int o = 0;
		Guid recordKey;
		object currentValue = FieldFunctions.FieldFromBytes(ReadPoint(point, out recordKey), ref o, _fieldType, _fieldLength);
		int comp = Compare(fieldValue, currentValue);
		while (comp != 0) {
			if (comp > 0) {
				lower = point;
			} else {
				upper = point;
			}
			if (lower + 1 == upper) {
				break;
			}
			point = (upper + lower) / 2;
			o = 0;
			currentValue = FieldFunctions.FieldFromBytes(ReadPoint(point, out recordKey), ref o, _fieldType, _fieldLength);
			comp = Compare(fieldValue, currentValue);
		}
		if (comp == 0) {
			List<Guid> recordKeys = new List<Guid>();
			recordKeys.Add(recordKey);
			long intPoint = point;
			point = point - 1;
			// Walking left stops at the first unequal value or at lower, which the search has
			// already shown to be smaller.
			for (; comp == 0 && point > lower; point--) {
				o = 0;
				Guid rk;
				currentValue = FieldFunctions.FieldFromBytes(ReadPoint(point, out rk), ref o, _fieldType, _fieldLength);
				comp = Compare(fieldValue, currentValue);
				if (comp == 0) {
					recordKeys.Add(rk);
				}
			}
			point = intPoint + 1;
			comp = 0;
			// Walking right likewise stops at upper, which is already known to be larger.
			for (; comp == 0 && point < upper; point++) {
				o = 0;
				Guid rk;
				currentValue = FieldFunctions.FieldFromBytes(ReadPoint(point, out rk), ref o, _fieldType, _fieldLength);
				comp = Compare(fieldValue, currentValue);
				if (comp == 0) {
					recordKeys.Add(rk);
				}
			}
			return recordKeys.ToArray();
		}
		return new Guid[0];
	}

	/// <summary>
	/// Uses the same search as Find but matches on a string prefix; any non-text type falls back to
	/// an exact Find.
	/// </summary>
	protected override Guid[] StartsWith(object value) {
		if (_recordList.Count < 1) {
			return new Guid[0];
		}
		if (_fieldType != MineDex.FieldTypes.Text && _fieldType != MineDex.FieldTypes.Unicode) {
			return Find(value);
		}
		string fieldValue = Evlatia.Nulls.Nullify(value);
		long upper = _recordList.Count;
		long lower = -1;
		long point = (upper + lower) / 2;
		int o = 0;
		Guid recordKey;
		string currentValue = Evlatia.Nulls.Nullify(FieldFunctions.FieldFromBytes(ReadPoint(point, out recordKey), ref o, _fieldType, _fieldLength));
		bool found = currentValue.StartsWith(fieldValue);
		// Here comp compares the current value against the prefix, the reverse of Find's order, so
		// a negative result moves lower up.
		int comp = currentValue.CompareTo(fieldValue);
		// The loop ends on the first slot that starts with the prefix; because the slots are
		// sorted, every other match lies next to it.
		while (!found) {
			if (comp < 0) {
				lower = point;
			} else {
				upper = point;
			}
			if (lower + 1 == upper) {
				break;
			}
			point = (upper + lower) / 2;
			o = 0;
			string currentValue2 = Evlatia.Nulls.Nullify(FieldFunctions.FieldFromBytes(ReadPoint(point, out recordKey), ref o, _fieldType, _fieldLength));
			found = currentValue2.StartsWith(fieldValue);
			comp = currentValue2.CompareTo(fieldValue);
		}
		if (found) {
			List<Guid> recordKeys = new List<Guid>();
			recordKeys.Add(recordKey);
			long intPoint = point;
			point--;
			for (; found && point > lower; point--) {
				o = 0;
				found = Evlatia.Nulls.Nullify(FieldFunctions.FieldFromBytes(ReadPoint(point, out recordKey), ref o, _fieldType, _fieldLength)).StartsWith(fieldValue);
				if (found) {
					recordKeys.Add(recordKey);
				}
			}
			point = intPoint + 1;
			found = true;
			for (; found && point < upper; point++) {
				o = 0;
				found = Evlatia.Nulls.Nullify(FieldFunctions.FieldFromBytes(ReadPoint(point, out recordKey), ref o, _fieldType, _fieldLength)).StartsWith(fieldValue);
				if (found) {
					recordKeys.Add(recordKey);
				}
			}
			return recordKeys.ToArray();
		}
		return new Guid[0];
	}

	/// <summary>
	/// Substring matches can sit anywhere in sort order, so this reads and decrypts every slot in
	/// turn.
	/// </summary>
	protected override Guid[] Contains(object value) {
		if (_recordList.Count < 1) {
			return new Guid[0];
		}
		if (_fieldType != MineDex.FieldTypes.Text && _fieldType != MineDex.FieldTypes.Unicode) {
			return Find(value);
		}
		string fieldValue = Evlatia.Nulls.Nullify(value);
		List<Guid> recordKeys = new List<Guid>();
		long upper = _recordList.Count;
		Guid recordKey;
		for (long point = 0; point < upper; point++) {
			int o = 0;
			if (Evlatia.Nulls.Nullify(FieldFunctions.FieldFromBytes(ReadPoint(point, out recordKey), ref o, _fieldType, _fieldLength)).Contains(fieldValue)) {
				recordKeys.Add(recordKey);
			}
		}
		return recordKeys.ToArray();
	}

	/// <summary>
	/// PKCS7 padding rounds the output up to a whole 16-byte block.
	/// </summary>
	private byte[] REncrypt(byte[] input) {
		byte[] rtnVal;
		using (MemoryStream msEncrypt = new MemoryStream()) {
			using (var csEncrypt = new CryptoStream(msEncrypt, new RijndaelManaged().CreateEncryptor(_key, _iv), CryptoStreamMode.Write)) {
				csEncrypt.Write(input, 0, input.Length);
				csEncrypt.FlushFinalBlock();
			}
			rtnVal = msEncrypt.ToArray();
		}
		return rtnVal;
	}

	/// <summary>
	/// Any exception, including a padding failure, becomes a null result.
	/// </summary>
	private byte[] RDecrypt(byte[] input) {
		try {
			byte[] rtnVal;
			using (MemoryStream msDecrypt = new MemoryStream()) {
				using (var csDecrypt = new CryptoStream(msDecrypt, new RijndaelManaged().CreateDecryptor(_key, _iv), CryptoStreamMode.Write)) {
					csDecrypt.Write(input, 0, input.Length);
					csDecrypt.FlushFinalBlock();
				}
				rtnVal = msDecrypt.ToArray();
			}
			return rtnVal;
		} catch {
			return null;
		}
	}
	#region ' Functions '
	public override MineDex.IndexTypes MyType => MineDex.IndexTypes.SortedFileIndex;

	private byte[] ReadPoint(long point, out Guid recordKey) {
		// Slot positions skip the 16-byte header: slot 2 with a 48-byte record starts at 2 * 48 +
		// 16 = 112.
		long position = _recordLength * point + 16;
		_fileStream.Seek(position, SeekOrigin.Begin);
		byte[] buffer = new byte[_recordLength];
		_fileStream.Read(buffer, 0, _recordLength);
		byte[] decryptedBuffer = RDecrypt(buffer);
		byte[] fieldBuffer = new byte[_fieldLength];
		// A decrypted slot holds the 16 Guid bytes followed by the field bytes.
		Array.Copy(decryptedBuffer, 16, fieldBuffer, 0, _fieldLength);
		byte[] key = new byte[16];
		Array.Copy(decryptedBuffer, key, 16);
		recordKey = new Guid(key);
		return fieldBuffer;
	}

	/// <summary>
	/// Casts both values by the index's field type, so callers must pass values of the matching CLR
	/// type or the cast throws.
	/// </summary>
	private int Compare(object value1, object value2) {
		switch (_fieldType) {
		case MineDex.FieldTypes.Text:
		case MineDex.FieldTypes.Unicode:
			return ((string)value1).CompareTo((string)value2);
		case MineDex.FieldTypes.Binary:
			throw new Exception("Cannot index a binary field!");
		case MineDex.FieldTypes.Boolean:
			return ((bool)value1).CompareTo((bool)value2);
		case MineDex.FieldTypes.Byte:
			return ((byte)value1).CompareTo((byte)value2);
		case MineDex.FieldTypes.DateTime:
			return ((DateTime)value1).CompareTo((DateTime)value2);
		case MineDex.FieldTypes.Double:
			return ((double)value1).CompareTo((double)value2);
		case MineDex.FieldTypes.Int32:
			return ((int)value1).CompareTo((int)value2);
		case MineDex.FieldTypes.Int64:
			return ((long)value1).CompareTo((long)value2);
		case MineDex.FieldTypes.Int16:
			return ((short)value1).CompareTo((short)value2);
		case MineDex.FieldTypes.Decimal:
			return ((decimal)value1).CompareTo((decimal)value2);
		case MineDex.FieldTypes.Key:
		case MineDex.FieldTypes.ForeignKey:
		case MineDex.FieldTypes.Guid:
			return ((Guid)value1).CompareTo((Guid)value2);
		}
		throw new Exception("Unsupported index search attempted!");
	}

	private void SetIV() {
		// The IV is the key's hash reversed, so a file written with one key can be reopened with
		// that same key.
		byte[] tmpIV = Evlatia.TextFunctions.Hash(_key);
		Array.Reverse(tmpIV);
		_iv = tmpIV;
	}

	/// <summary>
	/// Returns the index of the first slot not less than value, which is also the count of slots
	/// below it. For values 1, 3, 3, 5 and value 3: point 1 holds 3, so upper becomes 1; point 0
	/// holds 1, so lower becomes 0; 1 is returned.
	/// </summary>
	private long LessThanPoint(object value) {
		if (_recordList.Count < 1) {
			// With an empty index nothing is less, so the count is 0.
			return 0;
		}
		//---Binary search .... find the first match
		long upper = _recordList.Count;
		long lower = -1;
		long point = (upper + lower) / 2;
		int o = 0;
		var currentValue = FieldFunctions.FieldFromBytes(ReadPoint(point, out Guid tempGuid), ref o, _fieldType, _fieldLength);
		int comp = Compare(value, currentValue);
		while (lower + 1 < upper) {
			if (comp > 0) {
				lower = point;
			} else {
				upper = point;
			}
			if (lower + 1 == upper) {
				break;
			}
			point = (upper + lower) / 2;
			o = 0;
			currentValue = FieldFunctions.FieldFromBytes(ReadPoint(point, out tempGuid), ref o, _fieldType, _fieldLength);
			comp = Compare(value, currentValue);
		}
		return upper;
	}

	/// <summary>
	/// Returns the index of the last slot not greater than value, or -1 if there is none. For 1, 3,
	/// 3, 5 and value 3, equal values push lower to 2; point 3 holds 5, so upper becomes 3; 2 is
	/// returned.
	/// </summary>
	private long GreaterThanPoint(object value) {
		if (_recordList.Count < 1) {
			return -1;
		}
		//---Binary search .... find the first match
		long upper = _recordList.Count;
		long lower = -1;
		long point = (upper + lower) / 2;
		int o = 0;
		var currentValue = FieldFunctions.FieldFromBytes(ReadPoint(point, out Guid tempGuid), ref o, _fieldType, _fieldLength);
		int comp = Compare(value, currentValue);
		while (lower + 1 < upper) {
			// Using >= sends equal values to the lower side, unlike LessThanPoint, so the result
			// lands on the last equal value.
			if (comp >= 0) {
				lower = point;
			} else {
				upper = point;
			}
			if (lower + 1 == upper) {
				break;
			}
			point = (upper + lower) / 2;
			o = 0;
			currentValue = FieldFunctions.FieldFromBytes(ReadPoint(point, out tempGuid), ref o, _fieldType, _fieldLength);
			comp = Compare(value, currentValue);
		}
		return lower;
	}
	#endregion
	protected override Guid[] LessThan(object fieldValue) {
		// Slots from 0 up to the first not-less slot all hold smaller values.
		var keys = new Guid[LessThanPoint(fieldValue)];
		for (long x = 0; x < keys.Length; x++) {
			ReadPoint(x, out keys[x]);
		}
		return keys;
	}

	protected override Guid[] GreaterThan(object value) {
		long point = GreaterThanPoint(value);
		// Takes the keys after the last slot not greater than value; with -1 from an empty index,
		// this length is 0.
		var keys = new Guid[_recordList.Count - point - 1];
		for (long x = 0; x < keys.Length; x++) {
			ReadPoint(point + 1 + x, out keys[x]);
		}
		return keys;
	}

	#region 'required functions for Generic unique Indexes
	/// <summary>
	/// Finds the insert slot by binary search, then shifts later slots up one place to open it. The
	/// search names are swapped: upper2 is the exclusive low bound -1 and lower2 is the exclusive
	/// high bound upper.
	/// </summary>
	protected override void Add(object fieldValue, Guid recordKey) {
		//---Binary search .... find the first match
		long upper = _recordList.Count - 1;
		long lower;
		// When upper is below 1, no search is done and the value goes into slot 0.
		if (upper < 1) {
			lower = 0;
		} else {
			long point;
			long lower2 = upper;
			long upper2 = -1;
			point = (lower2 + upper2) / 2;
			int o = 0;
			Guid tempGuid;
			var currentValue = FieldFunctions.FieldFromBytes(ReadPoint(point, out tempGuid), ref o, _fieldType, _fieldLength);
			int comp = Compare(fieldValue, currentValue);
			while (comp != 0) {
				if (comp > 0) {
					upper2 = point;
				} else {
					lower2 = point;
				}
				if (upper2 + 1 == lower2) {
					break;
				}
				point = (lower2 + upper2) / 2;
				o = 0;
				currentValue = FieldFunctions.FieldFromBytes(ReadPoint(point, out tempGuid), ref o, _fieldType, _fieldLength);
				comp = Compare(fieldValue, currentValue);
			}
			// Equal or larger values go after the last slot probed; smaller ones take its place.
			if (comp >= 0) {
				lower = point + 1;
			} else {
				lower = point;
			}
		}
		//--- new position ... put it all behind
		long point2 = upper;
		byte[] buffer = new byte[_recordLength];
		// Walking down from upper, each Read advances the stream by one record, so the Write that
		// follows puts slot x into slot x + 1. Going from high to low keeps a slot from being
		// overwritten before it is moved.
		for (long x = point2; x >= lower; x--) {
			_fileStream.Seek(x * _recordLength + 16, SeekOrigin.Begin);
			_fileStream.Read(buffer, 0, (int)_recordLength);
			_fileStream.Write(buffer, 0, (int)_recordLength);
		}
		byte[] newRecord = new byte[_fieldLength + 16];
		Array.Copy(recordKey.ToByteArray(), newRecord, 16);
		Array.Copy(FieldFunctions.ToByteArray(fieldValue, _fieldType, _fieldLength), 0, newRecord, 16, _fieldLength);
		newRecord = REncrypt(newRecord);
		_fileStream.Seek(lower * _recordLength + 16, SeekOrigin.Begin);
		// Only _recordLength bytes are written, which relies on the padded ciphertext being
		// exactly that size.
		_fileStream.Write(newRecord, 0, (int)_recordLength);
	}

	protected override void Change(object fieldValue, Guid recordKey) {
		// Remove runs first so that the old slot is gone before Add searches and shifts.
		Remove(recordKey, fieldValue);
		Add(fieldValue, recordKey);
	}

	/// <summary>
	/// Scans linearly by Guid; once the key is found, each later slot is copied one place down over
	/// its predecessor, closing the gap.
	/// </summary>
	protected override void Remove(Guid recordKey, object fieldValue) {
		//---Remove it from the file (move all the rest in ...)
		bool found = false;
		for (long point = _recordList.Count, x = 0; x < point; x++) {
			if (found) {
				byte[] buffer = new byte[_recordLength];
				_fileStream.Seek(x * _recordLength + 16, SeekOrigin.Begin);
				_fileStream.Read(buffer, 0, (int)_recordLength);
				_fileStream.Seek((x - 1) * _recordLength + 16, SeekOrigin.Begin);
				_fileStream.Write(buffer, 0, (int)_recordLength);
			} else {
				ReadPoint(x, out Guid tempGuid);
				if (recordKey == tempGuid) {
					found = true;
				}
			}
		}
	}

	protected override void StartUp() {
		//--Nothing to do...
	}
	#endregion

	protected override Guid[] LessThanOrEqual(object value) {
		// The last not-greater index plus one is the count of slots at or below value.
		var keys = new Guid[GreaterThanPoint(value) + 1];
		for (long x = 0; x < keys.Length; x++) {
			ReadPoint(x, out keys[x]);
		}
		return keys;
	}

	protected override Guid[] GreaterThanOrEqual(object value) {
		// point ends on the last slot below value, so reading starts at the first slot not less
		// than value.
		long point = LessThanPoint(value) - 1;
		var keys = new Guid[_recordList.Count - point - 1];
		for (long x = point + 1; x < _recordList.Count; x++) {
			ReadPoint(x, out keys[x - point - 1]);
		}
		return keys;
	}

	protected override void BulkAdd(object fieldValue, Guid recordKey) {
		// Bulk inserts use the same sorted insert, so each one pays for its own search and shift.
		Add(fieldValue, recordKey);
	}

	protected override void BulkAddComplete() {
	}

	void Flush() {
		_fileStream.Flush();
	}
}
