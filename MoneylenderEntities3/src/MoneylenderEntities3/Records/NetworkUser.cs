/*
 * Record for a network user: login name, two hash byte arrays, display name, a Permissions value
 * and an IsPrimary flag. The FieldDetails attributes set raw lengths of 80 and 16 bytes for the
 * two hashes.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using MineDex;


namespace MoneylenderEntities3.Records
{
public class NetworkUser
    {

    /// <summary>
    /// Constant identifying this record type among the record classes.
    /// </summary>
    public const short TemplateID = 31;
    private System.Guid                                 userID;
    private System.String                               loginID;
    private System.Byte[]                               passHash;
    private System.Byte[]                               unlockHash;
    private System.String                               userName;
    private MoneylenderEntities3.UserPermissions permissions;
    private System.Boolean                              isPrimary;

    [FieldDetails(FieldTypes.Guid)]
    public Guid UserID
        {
        get { return userID;  }
        set { userID = value; }
        }

    [FieldDetails(FieldTypes.String, Length=50)]
    public String LoginID
        {
        get { return loginID;  }
        set { loginID = value; }
        }

    /// <summary>
    /// Raw field declared with a length of 80 bytes.
    /// </summary>
    [FieldDetails(FieldTypes.Raw, Length=80)]
    public Byte[] PassHash
        {
        get { return passHash;  }
        set { passHash = value; }
        }

    /// <summary>
    /// Raw field declared with a length of 16 bytes.
    /// </summary>
    [FieldDetails(FieldTypes.Raw, Length=16)]
    public Byte[] UnlockHash
        {
        get { return unlockHash;  }
        set { unlockHash = value; }
        }

    [FieldDetails(FieldTypes.String, Length=100)]
    public String UserName
        {
        get { return userName;  }
        set { userName = value; }
        }

    /// <summary>
    /// The UserPermissions value is declared for storage as Long.
    /// </summary>
    [FieldDetails(FieldTypes.Long)]
    public MoneylenderEntities3.UserPermissions Permissions
        {
        get { return permissions;  }
        set { permissions = value; }
        }

    /// <summary>
    /// Carries no FieldDetails attribute.
    /// </summary>
    public Boolean IsPrimary
        {
        get { return isPrimary;  }
        set { isPrimary = value; }
        }
    }
}
