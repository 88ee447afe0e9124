/*
 * Holds one bank account's details and the id of its owner, as plain get/set properties over
 * private fields with no validation.
 */
using System;

namespace AutoPayIntercom
{
    public class BankAccountInfo
    {
        private Guid ownerId;

        private Boolean isBorrower;
        private String accountNumber;
        private String routingNumber;
        private String accountHolderName;
        /// <summary>
        /// bankIsChecking and bankIsBusiness are independent flags, so both, either or neither may
        /// be true.
        /// </summary>
        private Boolean bankIsChecking;
        private Boolean bankIsBusiness;

        /// <summary>
        /// No setter checks its value, so null or empty strings and an empty Guid are stored as
        /// given.
        /// </summary>
        public Guid OwnerID { get => ownerId; set => ownerId = value; }
        public Boolean IsBorrower { get => isBorrower; set => isBorrower = value; }
        public String AccountNumber { get => accountNumber; set => accountNumber = value; }
        public String RoutingNumber { get => routingNumber; set => routingNumber = value; }
        public String AccountHolderName { get => accountHolderName; set => accountHolderName = value; }
        public Boolean BankIsChecking { get => bankIsChecking; set => bankIsChecking = value; }
        public Boolean BankIsBusiness { get => bankIsBusiness; set => bankIsBusiness = value; }
    }
}
