/*
 * Plain storage record for one inventory item: its cost and acquisition date, plus the loan ID,
 * asking price, actual price and date tied to a sale. Each property reads and writes its own
 * backing field with no checks, so any value is kept exactly as given.
 */
using MineDex;
using System;
using System.Linq;

namespace MoneylenderEntities3.Records
{
    public class InventoryItem
    {
        #region Private Fields
        private Guid _inventoryItemID;
        private double _costBasis;
        private DateTime _dateAcquired;

        private bool _isSold;
        private Guid _soldUnderLoanID;
        private string _description;
        private double _targetSalePrice;
        private double _actualSalePrice;
        private DateTime _dateSold;
        #endregion

        #region Public Properties
        [Field(FieldTypes.PrimaryKey)]
        public Guid InventoryItemID { get => _inventoryItemID; set => _inventoryItemID = value; }
        public double CostBasis { get => _costBasis; set => _costBasis = value; }
        public DateTime DateAcquired { get => _dateAcquired; set => _dateAcquired = value; }
        public bool IsSold { get => _isSold; set => _isSold = value; }

        /// <summary>
        /// Tagged as a non-unique index, so many items may carry the same loan ID; an item that is
        /// never assigned one holds Guid.Empty.
        /// </summary>
        [Field(FieldTypes.Index, IndexType = IndexTypes.NonUnique)]
        public Guid SoldUnderLoanID { get => _soldUnderLoanID; set => _soldUnderLoanID = value; }

        /// <summary>
        /// Tagged with a 500-character length; the setter itself does not enforce it.
        /// </summary>
        [Field(FieldTypes.String, Length = 500)]
        public string Description { get => _description; set => _description = value; }
        public double TargetSalePrice { get => _targetSalePrice; set => _targetSalePrice = value; }
        public double ActualSalePrice { get => _actualSalePrice; set => _actualSalePrice = value; }
        public DateTime DateSold { get => _dateSold; set => _dateSold = value; }
        #endregion
    }
}
