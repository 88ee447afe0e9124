namespace MineDex
{
	/// <summary>
	/// Defines the standard types within the storage manager
	/// </summary>
	public enum FieldTypes : byte
	{
		/// <summary>
		/// The reference field
		/// </summary>
		Key = 13,
		/// <summary>
		/// Foreign index
		/// </summary>
		ForeignKey = 14,
		/// <summary>
		/// 16 bit signed integer (short)
		/// </summary>
		Int16 = 18,
		/// <summary>
		/// 32 bit signed integer (int)
		/// </summary>
		Int32 = 1,
		/// <summary>
		/// 64 bit signed integer (long)
		/// </summary>
		Int64 = 2,
		/// <summary>
		/// 8 bit unsigned integer (byte)
		/// </summary>
		Byte = 3,
		/// <summary>
		/// 64 bit floating point decimal (double)
		/// </summary>
		Double = 4,
		/// <summary>
		/// 64 bit date and time (DateTime)
		/// </summary>
		DateTime = 7,
		/// <summary>
		/// Variable length UTF8 encoded text (String)
		/// </summary>
		Text = 8,
		/// <summary>
		/// Variable length binary data
		/// </summary>
		Binary = 15,
		/// <summary>
		/// Variable length UTF16 encoded text (String)
		/// </summary>
		Unicode = 16,
		/// <summary>
		/// Boolean value: 0 = False, Any other integer value = True
		/// </summary>
		Boolean = 17,
		/// <summary>
		/// 128bit GUID (UUID)
		/// </summary>
		Guid = 19,
        /// <summary>
        /// 128bit  floating point decimal (Decimal)
        /// </summary>
        Decimal = 20,

        // Names the callers use for the types above (same values).
        PrimaryKey = Key, Unique = Key, Identity = Key, UID = Key, UniqueIdentifier = Key,
        Foreign = ForeignKey, ForeignUID = ForeignKey, Reference = ForeignKey, UniqueReference = ForeignKey,
        Index = ForeignKey, Key128 = ForeignKey,
        GUID = Guid, UUID = Guid,
        String = Text, VarChar = Text, Char = Text, FString = Text, Blob = Text, Extension = Text,
        Utf8String = Unicode, UTF8 = Unicode,
        BytesText = Binary, Raw = Binary,
        Logic = Boolean, Flag = Boolean,
        Date = DateTime,
        Currency = Double, Money = Double, Float = Double,
        Int = Int32, Integer = Int32,
        Long = Int64,
        Short = Int16, Shorty = Int16,
        UInt8 = Byte, Enum = Byte, Enumeration = Byte, PseudoEnum = Byte
	}
}
