/*
 * Mutable request record holding a request Guid, a portfolio Guid and four strings for license,
 * activation and login details. Each property stores and returns its backing field with no checks,
 * so nulls and strings of any length pass. IntercomSerializer registers this type and passes it to
 * a TableSchema. The type has a PortfolioID but does not declare IPortfolioRecord.
 */
using System;

namespace AutoPayIntercom
{
    public class PortfolioEnrollRequest
    {
        private Guid _RequestID;

        private Guid _PortfolioID;

        private string _LicenseKey;

        private string _ActivationKey;

        private string _UserName;

        private string _Password;

        [MineDexField(MineDex.FieldTypes.UniqueIdentifier)]
        public Guid RequestID
        {
            get
            {
                return _RequestID;
            }
            set
            {
                _RequestID = value;
            }
        }

        /// <summary>
        /// Unlike the other properties, PortfolioID carries no MineDexField attribute.
        /// </summary>
        public Guid PortfolioID
        {
            get
            {
                return _PortfolioID;
            }
            set
            {
                _PortfolioID = value;
            }
        }

        /// <summary>
        /// The setter does not enforce the declared 200 length; longer strings are stored as given.
        /// </summary>
        [MineDexField(MineDex.FieldTypes.Utf8String, Length = 200)]
        public string LicenseKey
        {
            get
            {
                return _LicenseKey;
            }
            set
            {
                _LicenseKey = value;
            }
        }

        [MineDexField(MineDex.FieldTypes.Utf8String, Length = 200)]
        public string ActivationKey
        {
            get
            {
                return _ActivationKey;
            }
            set
            {
                _ActivationKey = value;
            }
        }

        [MineDexField(MineDex.FieldTypes.Utf8String, Length = 200)]
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                _UserName = value;
            }
        }

        [MineDexField(MineDex.FieldTypes.Utf8String, Length = 200)]
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                _Password = value;
            }
        }
    }
}
