using AutoPayIntercom;

using Evlatia;
using Evlatia.Network;

using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace MoneylenderEntities3
{
    public class PortfolioTask : MultitaskHandler
    {
        private enum RequestType
        {
            GetPortfolioSettings = 0,
            SetPortfolioSettings = 1,
            AutoGenAccountNumber = 2,
            CalculateLoan = 3,
            CopyLoan = 4,
            DeleteLoan = 5,
            GetCustomValue = 6,
            SetCustomValue = 7,
            GetBinary = 8,
            SetBinary = 9,
            AutoPayResendInvite = 10,
            AutoPayEnrollLoan = 11,
            LoanAdded = 12,
            QuickBackup = 13,
            GetDisplayLoans = 14,
            GetDisplayLoan = 15,
            AutoPayEnrollPortfolio = 16
        };

        private static byte[] EmptyResponse = new byte[] { 0, 1, 0, 1, 0, 1, 0, 1 };
        private static string[] AutoPaySettingNames = new string[] { "AutoPayToken", "AutoPayLastSync", "EnableAutoPay" };

        private IPortfolioAccess store;
        private Guid clientId;
        private UserPermissions permissions;

        public PortfolioTask() : base(MultitaskRoles.Client) { }
        public PortfolioTask(IPortfolioAccess store, Guid clientId, 
            UserPermissions permissions)
            : base(MultitaskRoles.Server)
        {
            this.store = store;
            this.clientId = clientId;
            this.permissions = permissions;
        }
        
        public override short TaskType { get { return 257; } }

        /// <summary>
        /// Process requests from client. Return data appropriate for given packet request type.
        /// </summary>
        /// <param name="data">First byte of data signifies the request type. Rest of data is data for request.</param>
        public override byte[] ServerHandleData(byte[] data)
        {
            if (data == null || data.Length < 1)
                return new byte[0];
            
            if (DebugLogging.Enabled)
                DebugLogging.Log("PFL_HANDLE\t" + (RequestType)data[0] + "\t" + Server + "\t" + Connection);

            switch ((RequestType)data[0])
            {
                case RequestType.GetPortfolioSettings:
                    return HandleGetPortfolioSettings();
                case RequestType.SetPortfolioSettings:
                    return HandleSetPortfolioSettings(data);
                case RequestType.AutoGenAccountNumber:
                    return HandleAutoGenAccountNumber();
                case RequestType.CalculateLoan:
                    return HandleCalculateLoan(data);
                case RequestType.CopyLoan:
                    return HandleCopyLoan(data);
                case RequestType.GetCustomValue:
                    return HandleGetCustomValue(data);
                case RequestType.SetCustomValue:
                    return HandleSetCustomValue(data);
                case RequestType.DeleteLoan:
                    return HandleDeleteLoan(data);
                case RequestType.GetBinary:
                    return HandleGetBinary(data);
                case RequestType.SetBinary:
                    return HandleSetBinary(data);
                case RequestType.AutoPayResendInvite:
                    return HandleAutoPayResendInvite(data);
                case RequestType.AutoPayEnrollLoan:
                    return HandleAutoPayEnrollLoan(data);
                case RequestType.LoanAdded:
                    return HandleLoanAdded(data);
                case RequestType.QuickBackup:
                    return HandleQuickBackup(data);
                case RequestType.GetDisplayLoans:
                    return HandleGetDisplayLoans(data);
                case RequestType.GetDisplayLoan:
                    return HandleGetDisplayLoan(data);
                case RequestType.AutoPayEnrollPortfolio:
                    return HandleAutoPayEnrollPortfolio(data);
            }
            return new byte[0];
        }

        #region GetPortfolioSettings

        /// <summary>
        /// Request the client's PortfolioSettings from the server. Can be called by client only.
        /// </summary>
        internal PortfolioSettings GetPortfolioSettings()
        {
            var response = SendRequest(new byte[1]);
            var settings = new PortfolioSettings();
            settings.Deserialize(response);

            return settings;
        }

        /// <summary>
        /// Returns portfolio's current settings to client.
        /// </summary>
        private byte[] HandleGetPortfolioSettings()
        {
            return store.PortfolioSettings.Serialize();
        }

        #endregion

        #region SetPortfolioSettings

        /// <summary>
        /// Sends a request to the server to set the client's PortfolioSettings. Can be called by client only.
        /// 
        /// NOTE: SetPortfolioSettings is one of few requests that doesn't return a value. Instead the client should update its own PortfolioSettings 
        /// when this call is made if all the values were sent successfully.
        /// </summary>
        internal void SetPortfolioSettings(PortfolioSettings settings)
        {
            var buffer = new BufferHelper();

            buffer.Insert((byte)1);
            buffer.Insert(settings.Serialize());

            SendCommand(buffer.GetBuffer());
        }

        /// <summary>
        /// Accepts a client-created PortfolioSettings and replaces the portfolio's current settings with it.
        /// </summary>
        private byte[] HandleSetPortfolioSettings(byte[] data)
        {
            if (permissions.HasFlag(UserPermissions.PortfolioSettings))
            {
                var settingsData = new byte[data.Length - 1];
                Array.Copy(data, 1, settingsData, 0, settingsData.Length);

                var settings = new PortfolioSettings();
                settings.Deserialize(settingsData);

                Evlatia.Common.CopyProperties(settings, store.PortfolioSettings, AutoPaySettingNames);
                store.PortfolioSettings = store.PortfolioSettings;
            }
            return EmptyResponse;
        }

        #endregion

        #region AutoGenAccountNumber

        /// <summary>
        /// Request an account number for a new loan. The number uses the pattern set in PortfolioSettings and is verified not to be in use before returning. Can be called by client only.
        /// </summary>
        internal string AutoGenAccountNumber()
        {
            return Encoding.ASCII.GetString(
                SendRequest(new byte[] { (byte)RequestType.AutoGenAccountNumber })
                );
        }

        /// <summary>
        /// Generates a new account number, checks for dupes and returns it as a byte array.
        /// </summary>
        private byte[] HandleAutoGenAccountNumber()
        {
            return Encoding.ASCII.GetBytes(store.nextAccountNumber());
        }

        #endregion

        #region CalculateLoan

        /// <summary>
        /// Derivative calculations will be made for the loan server-side. Can be called by client only.
        /// </summary>
        internal void CalculateLoan(Guid loanId, DateTime date)
        {
            var buffer = new BufferHelper();

            buffer.Insert((byte)3);
            buffer.Insert(loanId.ToByteArray());
            buffer.Insert(BitConverter.GetBytes(date.Ticks));

            SendRequest(buffer.GetBuffer());
        }
        
        /// <summary>
        /// Runs payment calculations on the loan at this time.
        /// </summary>
        private byte[] HandleCalculateLoan(byte[] data)
        {
            if (data.Length < 25)
                return EmptyResponse;

            var loanId = Evlatia.Common.ReadGuid(data, 1);
            var date = new DateTime(BitConverter.ToInt64(data, 17));

            store.calculateLoan(loanId, date);
            return EmptyResponse;
        }

        #endregion

        #region CopyLoan

        /// <summary>
        /// Copys a loan server-side and returns the ID of the new loan record to the client.
        /// </summary>
        internal Guid CopyLoan(Guid loanId)
        {
            var buffer = new BufferHelper();

            buffer.Insert((byte)4);
            buffer.Insert(loanId.ToByteArray());

            return new Guid(SendRequest(buffer.GetBuffer(), 60));
        }

        private byte[] HandleCopyLoan(byte[] data)
        {
            var loanId = Evlatia.Common.ReadGuid(data, 1);
            return store.copyLoan(loanId).ToByteArray();
        }

        #endregion

        #region GetCustomValue

        /// <summary>
        /// Get a custom field value from the server-side. If this action fails, the value returned by the server will be null.
        /// </summary>
        internal string GetCustomValue(RecordID recordType, Guid recordId, string fieldName)
        {
            var buffer = new BufferHelper();

            buffer.Insert((byte)6);
            buffer.Insert(BitConverter.GetBytes((short)recordType));
            buffer.Insert(recordId.ToByteArray());
            buffer.Insert(Encoding.ASCII.GetBytes(fieldName));

            var response = SendRequest(buffer.GetBuffer());

            if (response == null || response.Length < 1)
                return null;

            return Encoding.UTF8.GetString(response);
        }

        /// <summary>
        /// Returns a custom field value from the server.
        /// </summary>
        private byte[] HandleGetCustomValue(byte[] data)
        {
            var offset = 1;

            var recordType = (RecordID)BitConverter.ToInt16(data, offset);
            offset += 2;

            var recordId = Evlatia.Common.ReadGuid(data, offset);
            offset += 16;

            var bytes = new byte[data.Length - offset];
            Array.Copy(data, offset, bytes, 0, bytes.Length);

            var fieldName = Encoding.ASCII.GetString(bytes);

            var value = store.GetCustomValue(recordType, recordId, fieldName);

            return Encoding.UTF8.GetBytes(Evlatia.Nulls.Nullify(value));
        }

        #endregion

        #region SetCustomValue

        /// <summary>
        /// Send a custom field value to the server-side after it has been edited.
        /// </summary>
        internal void SetCustomValue(RecordID recordType, Guid recordId, 
            string fieldName, string value)
        {
            var buffer = new BufferHelper();

            buffer.Insert((byte)7);
            buffer.Insert(BitConverter.GetBytes((short)recordType));
            buffer.Insert(recordId.ToByteArray());
            buffer.Insert(BitConverter.GetBytes(Encoding.ASCII.GetByteCount(fieldName)));
            buffer.Insert(Encoding.ASCII.GetBytes(fieldName));

            if (string.IsNullOrEmpty(value))
            {
                buffer.Insert(0);
            }
            else
            {
                buffer.Insert(BitConverter.GetBytes(Encoding.UTF8.GetByteCount(value)));
                if (value.Length > 0)
                {
                    buffer.Insert(Encoding.UTF8.GetBytes(value));
                }
            }


            SendCommand(buffer.GetBuffer());
        }

        /// <summary>
        /// Sets the value of a custom field and stores the result in the server.
        /// </summary>
        private byte[] HandleSetCustomValue(byte[] data)
        {
            var offset = 1;

            var recordType = (RecordID)BitConverter.ToInt16(data, offset);
            offset += 2;

            var recordId = Evlatia.Common.ReadGuid(data, offset);
            offset += 16;

            var length = BitConverter.ToInt32(data, offset);
            offset += 4;

            if (length < 0 || length > data.Length - offset)
                return EmptyResponse;

            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);

            var fieldName = Encoding.ASCII.GetString(bytes);
            offset += length;

            length = BitConverter.ToInt32(data, offset);
            offset += 4;

            if (length > data.Length - offset)
                return EmptyResponse;

            string value = null;
            if (length > 0)
            {
                bytes = new byte[length];
                Array.Copy(data, offset, bytes, 0, length);
                value = Encoding.UTF8.GetString(bytes);
            }

            store.SetCustomValue(recordType, recordId, fieldName, value);
            return EmptyResponse;
        }

        #endregion

        #region DeleteLoan

        /// <summary>
        /// Tells the server-side to delete the loan.
        /// </summary>
        internal void DeleteLoan(Guid loanId)
        {
            var buffer = new BufferHelper();

            buffer.Insert((byte)5);
            buffer.Insert(loanId.ToByteArray());

            SendCommand(buffer.GetBuffer());
        }

        private byte[] HandleDeleteLoan(byte[] data)
        {
            if (permissions.HasFlag(UserPermissions.DeleteLoans))
            {
                var loanId = Evlatia.Common.ReadGuid(data, 1);
                store.deleteLoan(loanId);
            }
            return EmptyResponse;
        }

        #endregion

        #region GetBinary

        internal byte[] GetBinary(Guid recordId, RecordID recordType, string fieldName)
        {
            var buffer = new BufferHelper();

            buffer.Insert((byte)8);
            buffer.Insert(BitConverter.GetBytes((short)recordType));
            buffer.Insert(recordId.ToByteArray());
            buffer.Insert(Encoding.ASCII.GetBytes(fieldName));

            var response = SendRequest(buffer.GetBuffer());

            if (response == null || response.Length < 1
                || EmptyResponse.SequenceEqual(response)
                || TaskSignals.ErrorSignal.SequenceEqual(response))
                return null;

            return response;
        }

        /// <summary>
        /// Returns a binary value from the server.
        /// </summary>
        private byte[] HandleGetBinary(byte[] data)
        {
            var offset = 1;

            var recordType = (RecordID)BitConverter.ToInt16(data, offset);
            offset += 2;

            var recordId = Evlatia.Common.ReadGuid(data, offset);
            offset += 16;

            var bytes = new byte[data.Length - offset];
            Array.Copy(data, offset, bytes, 0, bytes.Length);

            var fieldName = Encoding.ASCII.GetString(bytes);

            var result = store.readBinary(recordId, recordType, fieldName);

            if (result == null || result.Length < 1) // null | length check
            {
                result = EmptyResponse;
            }

            return result;
        }

        #endregion

        #region SetBinary

        /// <summary>
        /// Tells the server-side to save a binary value to its database. If bytes is null or empty, the row is deleted.
        /// 
        /// NOTE: This method is garunteed to send the data to the server but does not garuntee that it will be saved.
        /// </summary>
        internal void SetBinary(Guid recordId, RecordID recordType, string fieldName, byte[] bytes)
        {
            var buffer = new BufferHelper();

            buffer.Insert((byte)9);
            buffer.Insert(BitConverter.GetBytes((short)recordType));
            buffer.Insert(recordId.ToByteArray());
            buffer.Insert(BitConverter.GetBytes(Encoding.ASCII.GetByteCount(fieldName)));
            buffer.Insert(Encoding.ASCII.GetBytes(fieldName));

            if (bytes == null || bytes.Length < 1)
            {
                buffer.Insert(BitConverter.GetBytes((long)0));
            }
            else
            {
                buffer.Insert(BitConverter.GetBytes((long)bytes.Length));
                buffer.Insert(bytes);
            }

            SendCommand(buffer.GetBuffer());
        }

        /// <summary>
        /// Tells the server side to save binary data to its database.
        /// </summary>
        private byte[] HandleSetBinary(byte[] data)
        {
            var offset = 1;

            var recordType = (RecordID)BitConverter.ToInt16(data, offset);
            offset += 2;

            var recordId = Evlatia.Common.ReadGuid(data, offset);
            offset += 16;

            var length = BitConverter.ToInt32(data, offset);
            offset += 4;

            if (length < 0 || length > data.Length - offset)
                return EmptyResponse;

            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);

            var fieldName = Encoding.ASCII.GetString(bytes);
            offset += length;

            var binaryLength = BitConverter.ToInt64(data, offset);
            offset += 8;

            if (binaryLength < 0 || binaryLength > data.Length - offset)
                return EmptyResponse;

            if (binaryLength == 0)
            {
                store.clearBinary(recordId, recordType, fieldName);
            }
            else
            {
                bytes = new byte[binaryLength];
                Array.Copy(data, offset, bytes, 0, binaryLength);
                store.saveBinary(recordId, recordType, fieldName, bytes);
            }

            return EmptyResponse;
        }

        #endregion

        #region AutoPayAgain

        /// <summary>
        /// Regenerates and resends the AutoPay invite.
        /// </summary>
        internal void AutoPayResendInvite(Guid loanId)
        {
            var buffer = new BufferHelper();

            buffer.Insert((byte)10);
            buffer.Insert(loanId.ToByteArray());

            SendCommand(buffer.GetBuffer());
        }

        private byte[] HandleAutoPayResendInvite(byte[] data)
        {
            var guidBytes = new byte[data.Length - 1];
            Array.Copy(data, 1, guidBytes, 0, guidBytes.Length);

            Guid loanId;
            loanId = new Guid(guidBytes);

            store.AutoPayReInvite(loanId);
            return EmptyResponse;
        }
        #endregion

        #region AutoPayEnrollLoan

        /// <summary>
        /// Tries to enroll the loan in AutoPay.
        /// </summary>
        internal bool AutoPayEnrollLoan(Guid loanId, out string message)
        {
            message = "";
            var buffer = new BufferHelper();

            buffer.Insert((byte)11);
            buffer.Insert(loanId.ToByteArray());

            var response = SendRequest(buffer.GetBuffer());

            bool result = false;
            if (response != null && response.Length >= 1)
            {
                result = response[0] == 1;
            }
            if (!result && response != null && response.Length > 1)
            {
                int length = BitConverter.ToInt32(response, 1);
                message = Encoding.ASCII.GetString(response, 5, length);
            }

            return result;
        }

        private byte[] HandleAutoPayEnrollLoan(byte[] data)
        {
            var guidBytes = new byte[data.Length - 1];
            Array.Copy(data, 1, guidBytes, 0, guidBytes.Length);
            Guid loanId = new Guid(guidBytes);
            bool success = store.AutoPayEnrollLoan(loanId, out string message);
            if (success)
            {
                return new byte[] { 1 };
            }

            BufferHelper buffer = new BufferHelper();
            //not successful so build a string
            buffer.Insert((byte)0);
            buffer.Insert(message.Length);
            buffer.Insert(message);

            return buffer.GetBuffer();
        }
        #endregion

        #region LoanAdded

        /// <summary>
        /// Report to the server that new loan added
        /// </summary>
        internal void LoanAdded(Guid loanId)
        {
            var buffer = new BufferHelper();

            buffer.Insert((byte)12);
            buffer.Insert(loanId.ToByteArray());

            SendRequest(buffer.GetBuffer());
        }

        private byte[] HandleLoanAdded(byte[] data)
        {
            var loanId = Evlatia.Common.ReadGuid(data, 1);
            var emptyId = Guid.Empty;
            if (!emptyId.Equals(loanId))
            {
                store.NoteNewLoan(loanId);
            }

            return EmptyResponse;
        }
        #endregion

        #region QuickBackup

        /// <summary>
        /// Forces the server to backup a single portfolio.
        /// </summary>
        internal void QuickBackup(string portfolioName)
        {
            var buffer = new BufferHelper();

            buffer.Insert((byte)13);
            buffer.InsertString(portfolioName);

            SendRequest(buffer.GetBuffer());
        }

        private byte[] HandleQuickBackup(byte[] data)
        {
            var offset = 1;
            var portfolioName = BufferHelper.FromBuffer(data, ref offset);

            store.QuickBackup(portfolioName);

            var buffer = new BufferHelper();
            buffer.Insert(255);
            buffer.Insert(255);
            buffer.Insert(255);
            buffer.Insert(255);
            return buffer.GetBuffer();
        }
        #endregion

        #region GetDisplayLoans

        /// <summary>
        /// Gets a list of loans suitable for the display table in the main window. A display loan contains all necesary data for the loan to be displayed.
        /// </summary>
        internal DisplayLoan[] GetDisplayLoans(LoanClosedStatuses[] statuses, BitArray fields)
        {
            var buffer = new BufferHelper();

            buffer.Insert((byte)14);
            buffer.InsertBuffer(BitsToBytes(fields));
            buffer.Insert(statuses.Cast<byte>().ToArray());

            var response = SendRequest(buffer.GetBuffer());

            long count = 0;
            if (response != null && response.Length > 8)
            {
                count = BitConverter.ToInt64(response, 0);
            }

            var loans = new DisplayLoan[count];

            var offset = 8;
            for (long i = 0; i < count; i++)
            {
                var loanData = BufferHelper.ToBuffer(response, ref offset);

                var loan = new DisplayLoan();
                loan.FromBytes(fields, loanData, Common.Settings);

                loans[i] = loan;
            }
            return loans;
        }

        /// <summary>
        /// Returns all loans with the requested closed statuses.
        /// </summary>
        private byte[] HandleGetDisplayLoans(byte[] data)
        {
            var offset = 1;
            var fields = new BitArray(BufferHelper.ToBuffer(data, ref offset));
            PrepareFields(fields);

            var statuses = new LoanClosedStatuses[data.Length - offset];
            for (var i = 0; i < statuses.Length; i++)
            {
                statuses[i] = (LoanClosedStatuses)data[i + offset];
            }

            var loans = store.GetLoans(statuses);

            var result = new BufferHelper();
            result.Insert((long)loans.Length);

            foreach (var loan in loans)
            {
                result.InsertBuffer(loan.ToBytes(fields, store.PortfolioSettings));
            }

            return result.GetBuffer();
        }

        /// <summary>
        /// Convert a BitArray into a byte array.
        /// </summary>
        private static byte[] BitsToBytes(BitArray bits)
        {
            var bytes = new byte[(bits.Length - 1) / 8 + 1];
            bits.CopyTo(bytes, 0);
            return bytes;
        }
        #endregion

        #region GetDisplayLoan

        /// <summary>
        /// Based on a guid, returns a single loan, to be displayed on the main panel.
        /// </summary>
        internal DisplayLoan GetDisplayLoan(Guid loanId, BitArray fields)
        {
            var buffer = new BufferHelper();

            buffer.Insert((byte)15);
            buffer.InsertBuffer(BitsToBytes(fields));
            buffer.Insert(loanId.ToByteArray());

            var response = SendRequest(buffer.GetBuffer());

            var loan = new DisplayLoan();
            loan.FromBytes(fields, response, Common.Settings);

            return loan;
        }

        /// <summary>
        /// Gets data necesary to display a single loan in a summary mode.
        /// </summary>
        private byte[] HandleGetDisplayLoan(byte[] data)
        {
            var offset = 1;
            var fields = new BitArray(BufferHelper.ToBuffer(data, ref offset));
            var loanId = Evlatia.Common.ReadGuid(data, offset);
            PrepareFields(fields);
            var loan = store.GetLoan(loanId);
            return loan.ToBytes(fields, store.PortfolioSettings);
        }

        /// <summary>
        /// Prepares every portfolio field that is set in the BitArray.
        /// </summary>
        private void PrepareFields(BitArray fields)
        {
            for (int i = 0; i < store.PortfolioSettings.ColumnFlags.Count; i++)
            {
                if (fields[i])
                {
                    store.PortfolioSettings.FlagColumn(i);
                }
            }
        }
        #endregion

        #region CreateAutiPayEnrollment

        /// <summary>
        /// Asks the server to enroll the portfolio in AutoPay.
        /// </summary>
        internal EnrollmentResponse AutoPayEnrollPortfolio(string firstValue, string secondValue)
        {
            var buffer = new BufferHelper();
            //create stream
            buffer.Insert((byte)16);

            //insert strings
            buffer.InsertString(firstValue);
            buffer.InsertString(secondValue);

            var response = SendRequest(buffer.GetBuffer());
            if (response.Length != 1)
                return EnrollmentResponse.LocalError;
            else
                return (EnrollmentResponse)response[0];
        }
        #endregion

        #region AutoPayEnrollPortfolio

        /// <summary>
        /// Enrolls a portfolio in autopay.
        /// </summary>
        private byte[] HandleAutoPayEnrollPortfolio(byte[] data)
        {
            int index = 1;

            string firstValue = BufferHelper.FromBuffer(data, ref index);
            string secondValue = BufferHelper.FromBuffer(data, ref index);

            return new byte[] { (byte)store.AutoPayEnrollPortfolio(firstValue, secondValue) };
        }
        #endregion
    }
}
