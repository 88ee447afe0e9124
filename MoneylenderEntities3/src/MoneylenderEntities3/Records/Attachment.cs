/*
 * Holds one file attached to a loan, with its metadata as indexed fields and its content in Data.
 * Data is marked Exclude and is moved separately through ReadRecordBinaries and
 * WriteRecordBinaries, which call an IPortfolioAccess keyed by AttachmentID. Assigning Data keeps
 * AttachmentSize in step, and ToString shows the date, the file name and that size.
 */
using System;
using Evlatia;
using MineDex;
namespace MoneylenderEntities3.Records
{
    public class Attachment
    {
        private System.Guid myAttachmentID;
        [FieldAttribute(MineDex.FieldTypes.PrimaryKey)]
        public Guid AttachmentID { get { return myAttachmentID; } set { myAttachmentID = value; } }

        private System.Guid myLoanID;
        [FieldAttribute(MineDex.FieldTypes.Guid, IndexType = MineDex.IndexTypes.Ascending)]
        public Guid LoanID { get { return myLoanID; } set { myLoanID = value; } }

        private string myFileName;
        [FieldAttribute(MineDex.FieldTypes.String, Length = 300)]
        public string FileName { get { return myFileName; } set { myFileName = value; } }


        private System.Guid myAttachmentFolderID = Guid.Empty;

        public Guid AttachmentFolderID { get { return myAttachmentFolderID; } set { myAttachmentFolderID = value; } }

        private System.DateTime myAttachmentDate;
        public DateTime AttachmentDate { get { return myAttachmentDate; } set { myAttachmentDate = value; } }

        private System.DateTime myFileDate;
        [DateFieldAttribute()]
        public DateTime FileDate { get { return myFileDate; } set { myFileDate = value; } }

        private long myAttachmentSize;
        public long AttachmentSize { get { return myAttachmentSize; } set { myAttachmentSize = value; } }

        private byte[] myData;
        [FieldAttribute(MineDex.FieldTypes.Binary, Exclude = true)]
        public byte[] Data
        { get { return myData; }
            // Every assignment recomputes AttachmentSize from the array: null gives 0, and a
            // 2048-byte array gives 2048. Setting AttachmentSize directly afterwards is not
            // checked against Data.
            set
            {
                myData = value;
                if (myData == null)
                {
                    AttachmentSize = 0;
                }
                else
                {
                    AttachmentSize = myData.Length;
                }
            }
        }

        public void ReadRecordBinaries(IPortfolioAccess MyPortfolioAccess)
        {
            // AttachmentID must be set first, because it is the storage key. The result goes
            // through the Data setter, so AttachmentSize is refreshed as well.
            Data = MyPortfolioAccess.readBinary(AttachmentID, RecordID.Attachment, nameof(Data));
        }

        public void WriteRecordBinaries(IPortfolioAccess MyPortfolioAccess)
        {
            // A null Data clears the stored binary instead of saving one, so removing the content
            // also removes it from storage. The key uses nameof(Data), so renaming the property
            // changes the key for records already stored.
            if (Data == null)
            { MyPortfolioAccess.clearBinary(AttachmentID,RecordID.Attachment,nameof(Data));
                return;
            }
            MyPortfolioAccess.saveBinary(AttachmentID, RecordID.Attachment,nameof(Data),Data);

        }

        public override string ToString()
        {
            return AttachmentDate.ToString("yyyy-MM-dd")
                + " " + FileName
                + " (" + AttachmentSize.EngineeringSpace() + ")";
        }
    }
}
