/*
 * Record shape for a folder of attachments belonging to a loan; FieldDetails attributes on the
 * properties declare each field's storage type, length and index.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using MineDex;


namespace MoneylenderEntities3.Records
{
public class AttachmentFolder
    {
    private System.Guid                 attachmentFolderID;
    private System.Guid                 loanID;
    private System.Guid                 parentFolderID;
    private string                      name;
    private bool                        expanded;

    [FieldDetails(FieldTypes.Guid)]
    public Guid AttachmentFolderID
        {
        get { return attachmentFolderID;  }
        set { attachmentFolderID = value; }
        }

    /// <summary>
    /// Foreign key indexed with duplicates allowed, so many folders can share one loan.
    /// </summary>
    [FieldDetails(FieldTypes.ForeignKey, IndexType=IndexTypes.Duplicates)]
    public Guid LoanID
        {
        get { return loanID;  }
        set { loanID = value; }
        }

    /// <summary>
    /// Refers to another folder's AttachmentFolderID; unlike the keyed fields it carries no
    /// FieldDetails attribute.
    /// </summary>
    public Guid ParentFolderID
        {
        get { return parentFolderID;  }
        set { parentFolderID = value; }
        }

    [FieldDetails(FieldTypes.String, Length=200)]
    public string Name
        {
        get { return name;  }
        set { name = value; }
        }

    /// <summary>
    /// Holds expanded state with no FieldDetails attribute.
    /// </summary>
    public bool Expanded
        {
        get { return expanded;  }
        set { expanded = value; }
        }

    }
}
