/*
 * Stores one link from an owning template, TemplateID, to a child ID, with an order number and a
 * ChainTypes kind. ChainID is the primary key and TemplateID a non-unique index, so one owner can
 * hold many links.
 */
using MineDex;
using System;
using System.Linq;

namespace MoneylenderEntities3.Records
{
    public class TemplateChain
    {
        #region Private Fields

        private Guid _chainID;
        private Guid _templateID;
        private Guid _childID;
        private int _order;
        private ChainTypes _chainType;
        #endregion

        #region Public Properties
        [Field(FieldTypes.PrimaryKey)]
        public Guid ChainID { get => _chainID; set => _chainID = value; }

        [Field(FieldTypes.Index, IndexType = IndexTypes.NonUnique)]
        public Guid TemplateID { get => _templateID; set => _templateID = value; }

        public Guid ChildID { get => _childID; set => _childID = value; }

        public int Order { get => _order; set => _order = value; }

        [Field(FieldTypes.Enum)]
        public ChainTypes ChainType { get => _chainType; set => _chainType = value; }

        // The names 004's new-template wizard calls these by.
        [Field(FieldTypes.Enum, Exclude = true)]
        public ChainTypes ActualChainType { get => ChainType; set => ChainType = value; }
        /// <summary>
        /// Like ActualChainType, this alias is tagged Exclude and forwards both get and set to its
        /// main property, so it adds no stored value of its own.
        /// </summary>
        [Field(FieldTypes.Guid, Exclude = true)]
        public Guid ChainedId { get => ChildID; set => ChildID = value; }
        [Field(FieldTypes.Guid, Exclude = true)]
        public Guid OwnerGuid { get => TemplateID; set => TemplateID = value; }
        #endregion

        #region Enumerations

        /// <summary>
        /// Stored as a byte, and no member has value 0, so a new TemplateChain's ChainType is an
        /// unnamed value until set.
        /// </summary>
        public enum ChainTypes : byte
        {
            Template = 1,
            Report = 2,
            // The names 004's new-template wizard gives them.
            InsertTemplate = Template,
            /// <summary>
            /// The Insert names equal Template and Report, so either spelling compares and stores
            /// the same.
            /// </summary>
            InsertReport = Report
        }
        #endregion
    }
}
