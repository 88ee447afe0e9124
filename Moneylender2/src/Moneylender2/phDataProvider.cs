/*
 * Serves as the common base for the program's data stores. A subclass supplies connection
 * handling, keyed reads and writes of business objects, locking, deletion, searching and unsorted
 * record lists. On top of those, this base adds field-based sorting, header text-buffer lookup,
 * copying of header rate and late-fee settings into module-wide globals, and a factory for empty
 * objects. Reads through the three-argument indexer pass through a most-recently-used cache of
 * 1000 entries held in three parallel arrays, with index 0 as the newest entry. SetCacheSize must
 * run before that indexer is used, because the cache arrays are null until then and Array.IndexOf
 * throws on a null array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Moneylender2;
namespace Moneylender2
{
    /// <summary>
    /// Subclasses must assign ghHeader before LoadTextBuffer, LoadGracePeriod or zzLoadCustomData
    /// is called, and gwBinW before zzLoadCustomData, because these members read them without null
    /// checks.
    /// </summary>
    public abstract class phDataProvider
    {
        /// <summary>
        /// Header record whose text-buffer strings and grace-period, late-fee and day-count
        /// settings are read by LoadTextBuffer and LoadGracePeriod.
        /// </summary>
        protected phHeader ghHeader;
        protected BinaryReader grBinR;
        /// <summary>
        /// Binary writer whose underlying stream zzLoadCustomData rewinds to the start.
        /// </summary>
        protected BinaryWriter gwBinW;
        /// <summary>
        /// Backing value for the read-only Output property; nothing in this class assigns it, so
        /// Output returns whatever a subclass stored, or null if none did.
        /// </summary>
        protected string gsOutputString;
        /// <summary>
        /// Number of live cache slots, set only by SetCacheSize; the three arrays below hold one
        /// extra slot (giCacheSize + 1) that zzAddDataToCache uses as the drop-off position.
        /// </summary>
        private int giCacheSize;
        /// <summary>
        /// Parallel cache arrays: slot i of glCacheKey, gtypCacheDataTypeKey and gobjCacheData
        /// together describe one entry, so every shift must move all three at the same index. An
        /// entry is identified by key and type together, since the same key can appear for
        /// different object types.
        /// </summary>
        private long[] glCacheKey;
        private MLP2ObjectTypes[] gtypCacheDataTypeKey;
        private cBLBase[] gobjCacheData;
        public abstract bool IsNetwork
        {
            get;
        }
        public abstract ConnectionState ConnectionState
        {
            get;
        }
        public abstract UserAuthorityTypes Permission
        {
            get;
        }
        public abstract bool Open();
        public abstract void Close();
        /// <summary>
        /// Keyed access implemented by each store; the cached three-argument indexer below calls
        /// this to fetch on a cache miss. IndexerName gives both overloads the same runtime name so
        /// they form one overloaded indexer.
        /// </summary>
        [IndexerName("handleLoanObject")]
        public abstract cBLBase this[long lKey, MLP2ObjectTypes typDataType]
        {
            get;
            set;
        }
        /// <summary>
        /// Lock state is kept per key and object type; the get_/set_ pair stands in for a
        /// parameterized property.
        /// </summary>
        public abstract bool get_Locked(long lKey, MLP2ObjectTypes typDataType);
        public abstract void set_Locked(long lKey, MLP2ObjectTypes typDataType, bool value);
        public abstract void DeleteObject(long lKey, MLP2ObjectTypes typObjectType);
        public abstract string ConnectionString
        {
            get;
        }
        public string Output
        {
            get
            {
                var functionReturnValue = gsOutputString;
                return functionReturnValue;
            }
        }
        public abstract cBLBase[] FindRecords(MLP2ObjectTypes eDataType, string sField, string sValue);
        /// <summary>
        /// Sorts one object type's records by a single field. It fetches them unsorted from the
        /// abstract overload, reads each record's value for the field into a parallel key array,
        /// then lets Array.Sort reorder keys and records together. The whole sFieldList is used as
        /// one field name here; it is not split on "|" as in SortSubindexRecords.
        /// </summary>
        public cBLBase[] SortRecords(MLP2ObjectTypes eDataType, string sFieldList)
        {
            cBLBase[] functionReturnValue;
            cBLBase[] objBlResult;
            int i;
            object[] objResult;
            objBlResult = SortRecords(eDataType);
            // UBound returns the last index, so the key array matches the record count; an empty
            // result gives UBound -1, a zero-length key array and no loop passes.
            objResult = new object[Information.UBound(objBlResult, 1) + 1];
            for (i = Information.UBound(objBlResult, 1); i >= 0; i += -1)
            {
                // Values come through the record's string-keyed indexer; Array.Sort later compares
                // them with the default comparer, so they need to be comparable with each other.
                objResult[i] = objBlResult[i][sFieldList];
            }

            // Array.Sort(keys, items) sorts the key array ascending and applies every swap to
            // objBlResult too, so the records end in key order; the sort is not stable, so records
            // with equal keys may change relative order.
            Array.Sort(objResult, objBlResult);
            functionReturnValue = objBlResult;
            return functionReturnValue;
        }

        public abstract cBLBase[] SortRecords(MLP2ObjectTypes eDataType);
        /// <summary>
        /// Fetches the records of one type whose subindex iSubindex matches lMatchValue, then sorts
        /// that array in place with MultiFieldComparer over the "|"-separated field names.
        /// </summary>
        public cBLBase[] SortSubindexRecords(MLP2ObjectTypes eDataType, int iSubindex, long lMatchValue, string sFieldList)
        {
            cBLBase[] functionReturnValue;
            var objBl = SortSubindexRecords(eDataType, iSubindex, lMatchValue);
            MultiFieldComparer sMFComparer = new MultiFieldComparer(sFieldList);
            Array.Sort(objBl, sMFComparer);
            functionReturnValue = objBl;
            return functionReturnValue;
        }

        public abstract cBLBase[] SortSubindexRecords(MLP2ObjectTypes eDataType, int iSubindex, long lMatchValue);
        /// <summary>
        /// Orders records by a list of fields in priority order: a later field only decides when
        /// all earlier ones are equal.
        /// </summary>
        private class MultiFieldComparer : IComparer
        {
            /// <summary>
            /// Field names in priority order, produced by splitting FieldList on "|".
            /// </summary>
            private string[] gsFields;
            public MultiFieldComparer(string sFieldList)
            {
                FieldList = sFieldList;
            }

            public string FieldList
            {
                get
                {
                    string functionReturnValue = "";
                    // Rebuilds the list with the same "|" separator, so reading FieldList gives
                    // back the names as they were split.
                    functionReturnValue = string.Join("|", gsFields);
                    return functionReturnValue;
                }

                set
                {
                    gsFields = Strings.Split(value, "|");
                }
            }

            /// <summary>
            /// Both arguments are cast to cBLBase, so any other object type throws
            /// InvalidCastException.
            /// </summary>
            public int Compare(object x, object y)
            {
                int functionReturnValue = 0;
                cBLBase objXData, objYData;
                int r;
                objXData = (cBLBase)x;
                objYData = (cBLBase)y;
                functionReturnValue = 0;
                // Compares field by field with Visual Basic late-bound comparison, binary and
                // case-sensitive for strings since TextCompare is false. The first field that
                // differs settles the result; if none differs the result stays 0. Example with
                // "LastName|FirstName": for two records with LastName "Lee", the first field is
                // neither greater nor less, so FirstName "Ann" against "Bob" gives -1.
                for (r = 0; r <= Information.UBound(gsFields, 1); r += 1)
                {
                    if (Operators.ConditionalCompareObjectGreater(objXData[gsFields[r]], objYData[gsFields[r]], false))
                    {
                        functionReturnValue = 1;
                        break;
                    }

                    if (Operators.ConditionalCompareObjectLess(objXData[gsFields[r]], objYData[gsFields[r]], false))
                    {
                        functionReturnValue = -1;
                        break;
                    }
                }

                return functionReturnValue;
            }
        }

        /// <summary>
        /// Maps an object type and buffer number to one of the header's text-buffer strings.
        /// Borrower, Lender, ThirdParty, User and AdditionalFee accept 1 to 4; Loan, Payment and
        /// Rate accept 1 and 2; ExtendedLoanNotes accepts 0 to 9. Any other type or number falls
        /// through every case and returns "", for example Loan with 3.
        /// </summary>
        public string LoadTextBuffer(MLP2ObjectTypes eObjectType, int iTextBuffer)
        {
            // Initialized to "" so unmatched combinations return an empty string rather than null.
            string functionReturnValue = "";
            switch (eObjectType)
            {
                case MLP2ObjectTypes.Borrower:
                    {
                        switch (iTextBuffer)
                        {
                            case 1:
                                {
                                    functionReturnValue = ghHeader.strTextBuffer1;
                                    break;
                                }

                            case 2:
                                {
                                    functionReturnValue = ghHeader.strTextBuffer2;
                                    break;
                                }

                            case 3:
                                {
                                    functionReturnValue = ghHeader.strTextBuffer3;
                                    break;
                                }

                            case 4:
                                {
                                    functionReturnValue = ghHeader.strTextBuffer4;
                                    break;
                                }
                        }

                        break;
                    }

                case MLP2ObjectTypes.Lender:
                    {
                        switch (iTextBuffer)
                        {
                            case 1:
                                {
                                    functionReturnValue = ghHeader.strLenderTextBuffer1;
                                    break;
                                }

                            case 2:
                                {
                                    functionReturnValue = ghHeader.strLenderTextBuffer2;
                                    break;
                                }

                            case 3:
                                {
                                    functionReturnValue = ghHeader.strLenderTextBuffer3;
                                    break;
                                }

                            case 4:
                                {
                                    functionReturnValue = ghHeader.strLenderTextBuffer4;
                                    break;
                                }
                        }

                        break;
                    }

                case MLP2ObjectTypes.Loan:
                    {
                        switch (iTextBuffer)
                        {
                            case 1:
                                {
                                    functionReturnValue = ghHeader.strLoanTextBuffer1;
                                    break;
                                }

                            case 2:
                                {
                                    functionReturnValue = ghHeader.strLoanTextBuffer2;
                                    break;
                                }
                        }

                        break;
                    }

                case MLP2ObjectTypes.Payment:
                    {
                        switch (iTextBuffer)
                        {
                            case 1:
                                {
                                    functionReturnValue = ghHeader.strPaymentTextBuffer1;
                                    break;
                                }

                            case 2:
                                {
                                    functionReturnValue = ghHeader.strPaymentTextBuffer2;
                                    break;
                                }
                        }

                        break;
                    }

                case MLP2ObjectTypes.Rate:
                    {
                        switch (iTextBuffer)
                        {
                            case 1:
                                {
                                    functionReturnValue = ghHeader.strRateTextBuffer1;
                                    break;
                                }

                            case 2:
                                {
                                    functionReturnValue = ghHeader.strRateTextBuffer2;
                                    break;
                                }
                        }

                        break;
                    }

                case MLP2ObjectTypes.ThirdParty:
                    {
                        switch (iTextBuffer)
                        {
                            case 1:
                                {
                                    functionReturnValue = ghHeader.strThirdPartyTextBuffer1;
                                    break;
                                }

                            case 2:
                                {
                                    functionReturnValue = ghHeader.strThirdPartyTextBuffer2;
                                    break;
                                }

                            case 3:
                                {
                                    functionReturnValue = ghHeader.strThirdPartyTextBuffer3;
                                    break;
                                }

                            case 4:
                                {
                                    functionReturnValue = ghHeader.strThirdPartyTextBuffer4;
                                    break;
                                }
                        }

                        break;
                    }

                case MLP2ObjectTypes.User:
                    {
                        switch (iTextBuffer)
                        {
                            case 1:
                                {
                                    functionReturnValue = ghHeader.strUserTextBuffer1;
                                    break;
                                }

                            case 2:
                                {
                                    functionReturnValue = ghHeader.strUserTextBuffer2;
                                    break;
                                }

                            case 3:
                                {
                                    functionReturnValue = ghHeader.strUserTextBuffer3;
                                    break;
                                }

                            case 4:
                                {
                                    functionReturnValue = ghHeader.strUserTextBuffer4;
                                    break;
                                }
                        }

                        break;
                    }
                case MLP2ObjectTypes.AdditionalFee:
                    {
                        switch (iTextBuffer)
                        {
                            case 1:
                                {
                                    functionReturnValue = ghHeader.strAdditionalFeeTextBuffer1;
                                    break;
                                }

                            case 2:
                                {
                                    functionReturnValue = ghHeader.strAdditionalFeeTextBuffer2;
                                    break;
                                }

                            case 3:
                                {
                                    functionReturnValue = ghHeader.strAdditionalFeeTextBuffer3;
                                    break;
                                }

                            case 4:
                                {
                                    functionReturnValue = ghHeader.strAdditionalFeeTextBuffer4;
                                    break;
                                }
                        }

                        break;
                    }

                // Only this type has a buffer 0, so its range runs 0 through 9.
                case MLP2ObjectTypes.ExtendedLoanNotes:
                    {
                        switch (iTextBuffer)
                        {
                            case 0:
                                {
                                    functionReturnValue = ghHeader.strExtendedLoanNotesTextBuffer0;
                                    break;
                                }

                            case 1:
                                {
                                    functionReturnValue = ghHeader.strExtendedLoanNotesTextBuffer1;
                                    break;
                                }

                            case 2:
                                {
                                    functionReturnValue = ghHeader.strExtendedLoanNotesTextBuffer2;
                                    break;
                                }

                            case 3:
                                {
                                    functionReturnValue = ghHeader.strExtendedLoanNotesTextBuffer3;
                                    break;
                                }

                            case 4:
                                {
                                    functionReturnValue = ghHeader.strExtendedLoanNotesTextBuffer4;
                                    break;
                                }

                            case 5:
                                {
                                    functionReturnValue = ghHeader.strExtendedLoanNotesTextBuffer5;
                                    break;
                                }

                            case 6:
                                {
                                    functionReturnValue = ghHeader.strExtendedLoanNotesTextBuffer6;
                                    break;
                                }

                            case 7:
                                {
                                    functionReturnValue = ghHeader.strExtendedLoanNotesTextBuffer7;
                                    break;
                                }

                            case 8:
                                {
                                    functionReturnValue = ghHeader.strExtendedLoanNotesTextBuffer8;
                                    break;
                                }

                            case 9:
                                {
                                    functionReturnValue = ghHeader.strExtendedLoanNotesTextBuffer9;
                                    break;
                                }
                        }

                        break;
                    }
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Copies the header's grace-period, late-fee and term-alert settings into the
        /// mdlMoneylender2 globals, then derives the daily rate fraction from the header's unit
        /// type. The globals do not follow later header changes, so this must be called again after
        /// ghHeader changes.
        /// </summary>
        public void LoadGracePeriod()
        {
            mdlMoneylender2.glGracePeriod = ghHeader.lGracePeriod;
            // The header stores the late-fee sign as a character code, which ChrW turns back into
            // a char.
            mdlMoneylender2.gchrLateFeeSign = Strings.ChrW(ghHeader.iLateFeeSign);
            mdlMoneylender2.glGracePeriodUnitType = ghHeader.lGracePeriodUnitType;
            mdlMoneylender2.gdblLateFee = ghHeader.dblLateFee;
            mdlMoneylender2.glTermAlertPeriod = ghHeader.lTermAlertPeriod;
            mdlMoneylender2.glTermAlertUnitType = ghHeader.lTermAlertUnitType;
            mdlMoneylender2.gdblMinimumLateFee = ghHeader.dblMinimumLateFee;
            mdlMoneylender2.gdblMaximumLateFee = ghHeader.dblMaximumLateFee;
            mdlMoneylender2.glLateFeeOptions = ghHeader.lLateFeeOptions;
            // Picks the divisor for one day's share of a year: 0 gives 1/360, 1 gives 1/365, 2
            // gives 1/366, 3 gives 1/336 and 4 gives 1/365.25. For unit type 1 the rate is about
            // 0.0027397. Any other value leaves gdblDailyRate at whatever it held before.
            switch (ghHeader.lUnitType)
            {
                case 0:
                    {
                        // The 1.0 literal forces floating-point division; integer 1 / 360 would
                        // give 0.
                        mdlMoneylender2.gdblDailyRate = 1.0 / 360;
                        break;
                    }

                case 1:
                    {
                        mdlMoneylender2.gdblDailyRate = 1.0 / 365;
                        break;
                    }

                case 2:
                    {
                        mdlMoneylender2.gdblDailyRate = 1.0 / 366;
                        break;
                    }

                case 3:
                    {
                        mdlMoneylender2.gdblDailyRate = 1.0 / 336;
                        break;
                    }

                case 4:
                    {
                        mdlMoneylender2.gdblDailyRate = 1.0 / 365.25;
                        break;
                    }
            }
        }

        /// <summary>
        /// Rewinds the writer's stream to position 0 before applying the header settings, so the
        /// next write through gwBinW starts at the beginning of the stream.
        /// </summary>
        protected void zzLoadCustomData()
        {
            gwBinW.BaseStream.Seek(0, SeekOrigin.Begin);
            LoadGracePeriod();
        }

        /// <summary>
        /// Factory that returns a new, empty business object for the given type, passing zeros
        /// where the constructor takes key arguments. Any type not listed in the switch returns
        /// null, so callers need to check the result.
        /// </summary>
        public cBLBase CreateObject(MLP2ObjectTypes eDataType)
        {
            cBLBase obj = null;
            switch (eDataType)
            {
                case MLP2ObjectTypes.AdditionalFee:
                    {
                        obj = new clsAdditionalFeeData(0, 0);
                        break;
                    }

                case MLP2ObjectTypes.Borrower:
                    {
                        obj = new clsBorrowerData(0, 0);
                        break;
                    }

                case MLP2ObjectTypes.CustomerContact:
                    {
                        obj = new clsCustomerContactData(0, 0);
                        break;
                    }

                case MLP2ObjectTypes.Lender:
                    {
                        obj = new clsLenderData(0, 0);
                        break;
                    }

                case MLP2ObjectTypes.Loan:
                    {
                        obj = new clsLoanData(0);
                        break;
                    }

                case MLP2ObjectTypes.Payment:
                    {
                        obj = new clsPaymentData(0, 0);
                        break;
                    }

                case MLP2ObjectTypes.Rate:
                    {
                        obj = new clsRateData(0, 0);
                        break;
                    }

                case MLP2ObjectTypes.Template:
                    {
                        obj = new clsTemplateData(0, 0);
                        break;
                    }

                case MLP2ObjectTypes.TemplateImage:
                    {
                        obj = new clsTemplateImageData(0);
                        break;
                    }

                case MLP2ObjectTypes.TemplateLongText:
                    {
                        obj = new clsTemplateLongTextData(0);
                        break;
                    }

                case MLP2ObjectTypes.TemplateShape:
                    {
                        obj = new clsTemplateShapeData(0);
                        break;
                    }

                case MLP2ObjectTypes.TemplateTextBox:
                    {
                        obj = new clsTemplateTextBoxData(0);
                        break;
                    }

                case MLP2ObjectTypes.ThirdParty:
                    {
                        obj = new clsThirdPartyData(0, 0);
                        break;
                    }

                case MLP2ObjectTypes.User:
                    {
                        obj = new clsUserData(0, 0);
                        break;
                    }

                case MLP2ObjectTypes.RegularPayment:
                    {
                        obj = new clsRegularPaymentData(0, 0);
                        break;
                    }

                case MLP2ObjectTypes.LenderAssociation:
                    {
                        obj = new clsLenderAssociationData(0, 0);
                        break;
                    }

                case MLP2ObjectTypes.LenderAssociation2:
                    {
                        obj = new clsLenderAssociation2Data(0, 0);
                        break;
                    }

                // CheckImage and QuickNote objects are built with parameterless constructors,
                // unlike the other types.
                case MLP2ObjectTypes.CheckImage:
                    {
                        obj = new clsCheckImageData();
                        break;
                    }

                case MLP2ObjectTypes.QuickNote:
                    {
                        obj = new clsQuickNoteData();
                        break;
                    }

                case MLP2ObjectTypes.ExtendedLoanNotes:
                    {
                        obj = new clsExtendedLoanNotesData(0, 0);
                        break;
                    }

                case MLP2ObjectTypes.LateFee:
                    {
                        obj = new clsLateFeeData(0, 0);
                        break;
                    }
            }

            return obj;
        }

        /// <summary>
        /// Exposes the header object the subclass loaded by returning ghHeader itself.
        /// </summary>
        public phHeader phHeader
        {
            get
            {
                phHeader functionReturnValue = ghHeader;
                return functionReturnValue;
            }
        }

        /// <summary>
        /// Cached front to the abstract indexer. With bFirstTime true (the default), it returns the
        /// cached object when the key and type pair is present, and only on a miss reads through
        /// the store and caches the result. With bFirstTime false, it always rereads and overwrites
        /// the cached entry, which is how a cached object gets refreshed after it changed in the
        /// store.
        /// </summary>
        [IndexerName("handleLoanObject")]
        public cBLBase this[long lKey, MLP2ObjectTypes typDataType, bool bFirstTime = true]
        {
            get
            {
                cBLBase functionReturnValue;
                cBLBase objReturn;
                if (bFirstTime)
                {
                    objReturn = fobjGetCacheData(lKey, typDataType);
                    // A cached null can't be told apart from a miss, so a key whose read returns
                    // null is reread on every call.
                    if (Information.IsNothing(objReturn))
                    {
                        // Inside this getter, this[lKey, typDataType] binds to the abstract
                        // two-argument indexer rather than back to this one, because C# prefers
                        // the overload that needs no default value filled in; that is what stops
                        // it recursing.
                        objReturn = this[lKey, typDataType];
                        fbSetCacheData(lKey, typDataType, objReturn);
                    }
                }
                else
                {
                    objReturn = this[lKey, typDataType];
                    fbSetCacheData(lKey, typDataType, objReturn);
                }

                functionReturnValue = objReturn;
                return functionReturnValue;
            }
        }

        /// <summary>
        /// Allocates empty cache arrays of 1001 slots each, discarding any previous contents, and
        /// must run before the cached indexer is used. New slots hold key 0, the default
        /// MLP2ObjectTypes value and a null object, so a lookup for key 0 of that default type
        /// lands on an empty slot, reads null and counts as a miss.
        /// </summary>
        public void SetCacheSize()
        {
            giCacheSize = 1000;
            glCacheKey = new long[giCacheSize + 1];
            gtypCacheDataTypeKey = new MLP2ObjectTypes[giCacheSize + 1];
            gobjCacheData = new cBLBase[giCacheSize + 1];
        }

        /// <summary>
        /// Searches for the key and type pair: Array.IndexOf finds the next slot with a matching
        /// key, and the loop resumes one slot further whenever the type differs. On a hit the entry
        /// moves to slot 0, marking it most recently used; a miss returns null.
        /// </summary>
        private cBLBase fobjGetCacheData(long lKey, MLP2ObjectTypes typDataType)
        {
            cBLBase functionReturnValue = null;

            var iKeyPos = Array.IndexOf(glCacheKey, lKey);
            while (iKeyPos >= 0)
            {
                if (gtypCacheDataTypeKey[iKeyPos] == typDataType)
                {
                    // The object is read before the move, so shifting the arrays afterwards
                    // doesn't change what is returned.
                    functionReturnValue = gobjCacheData[iKeyPos];
                    zzMoveCacheDataToTop(iKeyPos);
                    break;
                }
                iKeyPos = Array.IndexOf(glCacheKey, lKey, iKeyPos + 1);
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Replaces the object in place when the key and type pair is already cached, without
        /// moving it to the front; otherwise inserts it as the newest entry.
        /// </summary>
        private void fbSetCacheData(long lKey, MLP2ObjectTypes typDataType, cBLBase objData)
        {
            var iKeyPos = Array.IndexOf(glCacheKey, lKey);
            while (iKeyPos >= 0)
            {
                if (gtypCacheDataTypeKey[iKeyPos] == typDataType)
                {
                    gobjCacheData[iKeyPos] = objData;
                    break;
                }
                iKeyPos = Array.IndexOf(glCacheKey, lKey, iKeyPos + 1);
            }

            // After the loop, iKeyPos still holds the matching slot on a hit, and -1 once IndexOf
            // runs out of matches, which marks a miss.
            if (iKeyPos < 0)
            {
                zzAddDataToCache(lKey, typDataType, objData);
            }
        }

        /// <summary>
        /// Moves one entry to slot 0 and shifts every newer entry one slot back to close the gap.
        /// Example: with A, B, C, D in slots 0 to 3, moving slot 3 gives D, A, B, C. The loop runs
        /// from the highest index down so each slot is copied before it is overwritten.
        /// </summary>
        private void zzMoveCacheDataToTop(int iCachePos)
        {
            // The entry is saved first because the shift overwrites its slot.
            var lCacheKey = glCacheKey[iCachePos];
            var typCacheDataType = gtypCacheDataTypeKey[iCachePos];
            var objCacheData = gobjCacheData[iCachePos];
            int n, m;
            for (n = iCachePos - 1; n >= 0; n += -1)
            {
                m = n + 1;
                glCacheKey[m] = glCacheKey[n];
                gtypCacheDataTypeKey[m] = gtypCacheDataTypeKey[n];
                gobjCacheData[m] = gobjCacheData[n];
            }

            glCacheKey[0] = lCacheKey;
            gtypCacheDataTypeKey[0] = typCacheDataType;
            gobjCacheData[0] = objCacheData;
        }

        /// <summary>
        /// Inserts a new entry at slot 0 by shifting all slots from 0 to giCacheSize - 1 back by
        /// one. The entry in the last slot, index giCacheSize, is overwritten and so dropped, which
        /// evicts the entry least recently read or inserted. Each insert costs a pass over all 1000
        /// slots.
        /// </summary>
        private void zzAddDataToCache(long lKey, MLP2ObjectTypes typDataType, cBLBase objData)
        {
            int n, m;
            // Starting at giCacheSize - 1 keeps m at most giCacheSize, the last valid index of the
            // 1001-slot arrays.
            for (n = giCacheSize - 1; n >= 0; n += -1)
            {
                m = n + 1;
                glCacheKey[m] = glCacheKey[n];
                gtypCacheDataTypeKey[m] = gtypCacheDataTypeKey[n];
                gobjCacheData[m] = gobjCacheData[n];
            }

            glCacheKey[0] = lKey;
            gtypCacheDataTypeKey[0] = typDataType;
            gobjCacheData[0] = objData;
        }

    }

}
