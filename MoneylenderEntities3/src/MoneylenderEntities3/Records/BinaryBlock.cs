/*
 * Record holding one chunk of binary content attached to another record. SourceRecordID and
 * SourceType together identify the owner, BlockNumber and TotalBlocks place the chunk in sequence,
 * and TotalByteLength holds the size of the whole content. Data is declared as raw storage of up
 * to 2000 bytes per block.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using MineDex;


namespace MoneylenderEntities3.Records
{
public class BinaryBlock
    {

    /// <summary>
    /// Constant identifying this record type; the other record classes here use 31, 36 and 58.
    /// </summary>
    public const short TemplateID = 35;
    private System.Guid             blockID;
    private System.Guid             sourceRecordID;
    private RecordID                sourceType;
    private System.Int64            blockNumber;
    private System.Int64            totalBlocks;
    private System.Int64            totalByteLength;
    private System.String           title;
    private System.String           fileName;
    private System.Byte[]           data;

    [FieldDetails(FieldTypes.Guid)]
    public Guid BlockID
        {
        get { return blockID;  }
        set { blockID = value; }
        }

    /// <summary>
    /// Indexed with duplicates allowed, so every block of the same source record shares this key.
    /// </summary>
    [FieldDetails(FieldTypes.ForeignKey, IndexType=IndexTypes.Duplicates)]
    public Guid SourceRecordID
        {
        get { return sourceRecordID;  }
        set { sourceRecordID = value; }
        }

    /// <summary>
    /// The RecordID enum is declared for storage as a 16-bit integer, so its values must fit that
    /// width.
    /// </summary>
    [FieldDetails(FieldTypes.Int16)]
    public RecordID SourceType
        {
        get { return sourceType;  }
        set { sourceType = value; }
        }

    /// <summary>
    /// BlockNumber, TotalBlocks and TotalByteLength carry no FieldDetails attribute.
    /// </summary>
    public Int64 BlockNumber
        {
        get { return blockNumber;  }
        set { blockNumber = value; }
        }

    public Int64 TotalBlocks
        {
        get { return totalBlocks;  }
        set { totalBlocks = value; }
        }

    public Int64 TotalByteLength
        {
        get { return totalByteLength;  }
        set { totalByteLength = value; }
        }

    [FieldDetails(FieldTypes.String, Length=50)]
    public String Title
        {
        get { return title;  }
        set { title = value; }
        }

    [FieldDetails(FieldTypes.String, Length=50)]
    public String FileName
        {
        get { return fileName;  }
        set { fileName = value; }
        }

    /// <summary>
    /// Declared raw with a length of 2000 bytes, which bounds how much one block's Data is meant to
    /// hold.
    /// </summary>
    [FieldDetails(FieldTypes.Raw, Length=2000)]
    public Byte[] Data
        {
        get { return data;  }
        set { data = value; }
        }
    }
}
