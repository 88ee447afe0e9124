/*
 * Record of an error raised against a loan. SourceID and SourceType name the record that produced
 * it, and ErrorNumber and Message describe it. ToString joins the source type and the message for
 * display.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using MineDex;

namespace MoneylenderEntities3.Records
{
public class Error
    {

    /// <summary>
    /// Constant identifying this record type among the record classes.
    /// </summary>
    public const short TemplateID = 58;
    private System.Guid                                     errorID;
    private System.Guid                                     loanID;
    private System.Guid                                     sourceID;
    private RecordID                              sourceType;
    private System.String                                   message;
    private MoneylenderEntities3.ErrorNumber        errorNumber;

    [FieldDetails(FieldTypes.Guid)]
    public Guid ErrorID
        {
        get { return errorID;  }
        set { errorID = value; }
        }

    /// <summary>
    /// Indexed with IndexTypes.Plain rather than Duplicates, which the attachment, block and
    /// expense records use.
    /// </summary>
    [FieldDetails(FieldTypes.ForeignKey, IndexType=IndexTypes.Plain)]
    public Guid LoanID
        {
        get { return loanID;  }
        set { loanID = value; }
        }

    /// <summary>
    /// Has no FieldDetails attribute, unlike SourceType beside it.
    /// </summary>
    public Guid SourceID
        {
        get { return sourceID;  }
        set { sourceID = value; }
        }

    [FieldDetails(FieldTypes.Int16)]
    public RecordID SourceType
        {
        get { return sourceType;  }
        set { sourceType = value; }
        }

    [FieldDetails(FieldTypes.String, Length=100)]
    public String Message
        {
        get { return message;  }
        set { message = value; }
        }

    /// <summary>
    /// The ErrorNumber enum is declared for storage as a 32-bit integer.
    /// </summary>
    [FieldDetails(FieldTypes.Int32)]
    public MoneylenderEntities3.ErrorNumber ErrorNumber
        {
        get { return errorNumber;  }
        set { errorNumber = value; }
        }

    /// <summary>
    /// Gives the SourceType enum name, then ": ", then Message; a Message of Missing rate yields
    /// that name followed by ": Missing rate", and a null Message leaves only the name and the
    /// separator.
    /// </summary>
    public override string ToString()
        {return SourceType.ToString() + ": " + Message;}
    }
}
