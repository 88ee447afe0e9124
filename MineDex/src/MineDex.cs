/*
 * Holds an abstract wrapper around a DynamicRow, a list of TableSchema objects saved to and loaded
 * from a length-prefixed binary file, a timestamp holder and a 48-byte license block.
 * GhostList.Save writes a count and then, for each schema, its length and its GetSchemaBytes
 * output. Load reads that layout back through the TableSchema byte constructor. LicenseFile keeps
 * a 16-byte user Guid followed by a 32-byte block built by Evlatia routines, and it counts as
 * holding data only when that Guid is not empty.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.IO;

/// <summary>
/// Subclasses supply Create to build a wrapper for a given row; BaseRecord returns whatever
/// baseRecord holds, which stays null unless a subclass sets it.
/// </summary>
public abstract class RecordWrapperBase
{
    protected DynamicRow baseRecord;
    public abstract RecordWrapperBase Create(DynamicRow record);

    public DynamicRow BaseRecord
    {
        get
        {
            return baseRecord;
        }
    }
}

public class GhostList
{
	public List<TableSchema> Ghosts;

	public GhostList()
	{
		Ghosts = new List<TableSchema>();
	}

	/// <summary>
	/// loads a ghost list from a ghost list file
	/// </summary>
	/// <param name="path">path to the ghost list file</param>
	/// <returns>whether the load was successful</returns>
    public bool Load(String path)
    {
		// Any exception, such as a short file or a negative length, makes Load return false, and
		// Ghosts then keeps the schemas added before the failure.
		bool success = true;
		try
		{
			Ghosts = new List<TableSchema>();
            FileStream fs = File.OpenRead(path);
			byte[] counter = new byte[4];
			fs.Read(counter, 0, 4);
			// Counts and lengths use BitConverter's machine byte order, the same order Save
			// writes.
			int numberOfGhosts = BitConverter.ToInt32(counter, 0);
			for (int i = 0; i < numberOfGhosts; i++)
			{
				fs.Read(counter, 0, 4);
				int lengthOfGhostData = BitConverter.ToInt32(counter, 0);
				byte[] ghostData = new byte[lengthOfGhostData];
				fs.Read(ghostData, 0, lengthOfGhostData);
				TableSchema g = new TableSchema(ghostData, 0);
				Ghosts.Add(g);
			}
			fs.Close();
		}
		catch
		{
			success = false;
		}
		return success;
	}

	/// <summary>
	/// Saves a ghost list to a file
	/// </summary>
	/// <param name="path">path to the new saved file</param>
	/// <returns>whether the save was successful</returns>
    public bool Save(String path)
    {
		bool success = true;
		try
		{
            FileStream fs = File.OpenWrite(path);
			fs.Seek(0, SeekOrigin.Begin);
			// For example, two schemas of 10 and 20 bytes give 4 + (4 + 10) + (4 + 20) = 42 bytes.
			fs.Write(BitConverter.GetBytes(Ghosts.Count), 0, 4);
			foreach (TableSchema ghost in Ghosts)
			{
				byte[] ghostData = ghost.GetSchemaBytes();
				fs.Write(BitConverter.GetBytes(ghostData.Length), 0, 4);
				fs.Write(ghostData, 0, ghostData.Length);
			}
			fs.Close();
		}
		catch
		{
			success = false;
		}
		return success;
	}
}
public class TimestampRecord
{
    long timestamp;
    public long Timestamp
    {
        get { return timestamp; }
        set { timestamp = value; }
    }
}
public class LicenseFile
{
    /// <summary>
    /// The first 16 bytes are the user Guid and the 32 bytes at offset 16 are the block that
    /// GetLicenseData passes to RLPLWWHKGLTQWHNDJSPG.
    /// </summary>
    public const int FileSize = 48;

    /// <summary>
    /// The 31 bytes are 15 guard bytes of value 1 followed by 16 bytes of license data.
    /// </summary>
    const int PlainDataSize = 15 + 16;
    const int EncryptedDataSize = 32;

    bool hasData;

    /// <summary>
    /// Has Data
    /// </summary>
    public bool HasData
    {
        get { return hasData; }
        set { hasData = value; }
    }

    Guid userId = Guid.Empty;

    /// <summary>
    /// UserID
    /// </summary>
    public Guid UserID
    {
        get { return userId; }
        set { userId = value; }
    }

    byte[] fileContents;

    /// <summary>
    /// FileContents
    /// </summary>
    public byte[] FileContents
    {
        get { return fileContents; }
        set { fileContents = value; }
    }

    /// <summary>
    /// Default Constructor
    /// </summary>
    public LicenseFile()
    {
        FileContents = new byte[FileSize];
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public LicenseFile(byte[] contents)
    {

        // The array is stored as given, and it needs at least 16 bytes or Array.Copy throws.
        this.FileContents = contents;

        byte[] paddedID = new byte[16];
        Array.Copy(this.FileContents, paddedID, 16);
        this.UserID = new Guid(paddedID);

        Guid emptyID = Guid.Empty;
        // If the first 16 bytes are all zero, as in a new 48-byte array, HasData stays false.
        this.HasData = !emptyID.Equals(this.UserID);

    }


    /// <summary>
    /// GetlicenseDataFromFileContents
    /// </summary>
    public bool GetLicenseData(string key, out byte[] licenseData)
    {
        // Returns false with licenseData null when HasData is false, the contents are shorter than
        // 48 bytes, RLPLWWHKGLTQWHNDJSPG returns null or anything other than 31 bytes, or any of
        // the first 15 result bytes is not 1.
        licenseData = null;

        if (!HasData)
            return false;

        if (FileContents == null || FileContents.Length < FileSize)
            return false;

        byte[] keyBytes = KeyFromString(key);

        byte[] encrypted = new byte[EncryptedDataSize];
        Array.Copy(this.FileContents, 16, encrypted, 0, EncryptedDataSize);

        byte[] decrypted = Evlatia.Common.RLPLWWHKGLTQWHNDJSPG(keyBytes, encrypted);

        if (decrypted == null || decrypted.Length != PlainDataSize)
            return false;

        bool matchesGuard = true;
        for (int i = 0; i < 15; i++)
            matchesGuard = matchesGuard && 1 == decrypted[i];

        if (!matchesGuard)
            return false;

        // Bytes 15 through 30 of the 31-byte result become the license data.
        licenseData = new byte[16];
        Array.Copy(decrypted, 15, licenseData, 0, 16);

        return true;

    }

    /// <summary>
    /// Sets the license data as encrypted license bytes given key as string
    /// </summary>
    public byte[] SetLicenseData(string key, byte[] licenseData)
    {
        return this.SetLicenseData(KeyFromString(key), licenseData);

    }

    public static byte[] KeyFromString(string text)
    {
        return Evlatia.TextFunctions.DDWMNDLSBPNZGKLSBQHC(Evlatia.TextFunctions.QNRLHSSDCXVNBTKLMWCG(text));
    }

    public byte[] SetLicenseData(byte[] key, byte[] licenseData)
    {
        // When this block is done, its first 15 bytes are 1 and licenseData, which needs at least
        // 16 bytes, fills offsets 15 through 30; this is the layout GetLicenseData checks.
        byte[] plain = new byte[PlainDataSize];
        int offset = 0;

        Array.Copy(this.UserID.ToByteArray(), 0, plain, offset, 16);
        offset += 16;
        int i = 0;
        for (; i < 15; i++)
            plain[i] = 1;

        Array.Copy(licenseData, 0, plain, i, 16);

        // The Guid bytes and then the NQRZZCHJMVGKXSMPFRKQ output go, in that order, to
        // MNKQJZPTNTLCSMWTMSCP, and the result of HHRKFZFMCQXJDVZLZMTC replaces FileContents.
        TKSBMVBBWQGHLLZBKMCH writer = new TKSBMVBBWQGHLLZBKMCH();
        writer.MNKQJZPTNTLCSMWTMSCP(this.UserID.ToByteArray());
        writer.MNKQJZPTNTLCSMWTMSCP(Evlatia.Common.NQRZZCHJMVGKXSMPFRKQ(key, plain));

        FileContents =  writer.HHRKFZFMCQXJDVZLZMTC();

        this.HasData = true;

        return FileContents;
    }

    /// <summary>
    /// Clear The Data
    /// </summary>
    public void Clear()
    {
        // This restores the default-constructor state: an empty Guid, no data and a zeroed 48-byte
        // buffer.
        UserID = Guid.Empty;
        this.HasData = false;
        this.FileContents = new byte[FileSize];
    }
}
