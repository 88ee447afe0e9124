/*
 * Holds one set of originating bank details under a GUID key: routing number, bank-issued origin
 * number, bank and company names, and a reference code. Each text property carries the same Field
 * storage type and length as the matching header property of AchFile. It derives from BaseControl
 * and adds only plain get and set accessors.
 */
using MineDex;
using System;

namespace FendaFen.NACHA 
{
    public class AchOdfiInfo : BaseControl
    {
        Guid id;
        string odfiNumber;
        string originNumber;
        string odfiName;
        string companyName;
        string referenceCode;

        [Field(FieldTypes.GUID)]
        public Guid OdfiInfoID 
        {
            get { return id; }
            set { id = value; }
        }

        [Field(FieldTypes.FString, Length = 10)]
        public string OdfiRoutingNumber 
        {
            get { return odfiNumber; }
            set { odfiNumber = value; }
        }

        [Field(FieldTypes.FString, Length = 10)]
        public string BankIssuedOriginNumber {
            get { return originNumber; }
            set { originNumber = value; }
        }

        [Field(FieldTypes.FString, Length = 23)]
        public string OdfiName {
            get { return odfiName; }
            set { odfiName = value; }
        }

        [Field(FieldTypes.FString, Length = 23)]
        public string CompanyName {
            get { return companyName; }
            set { companyName = value; }
        }

        [Field(FieldTypes.FString, Length = 8)]
        public string ReferenceCode {
            get { return referenceCode; }
            set { referenceCode = value; }
        }
    }
}
