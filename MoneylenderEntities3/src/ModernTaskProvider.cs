/*
 * Carries portfolio requests between a client and a server as byte messages. Each request kind has
 * a client method that packs a message and a server method that unpacks it and acts on the
 * PortfolioSystemData given to the three-argument constructor. Every client message begins with
 * one request-type byte, which ServerHandleData reads to choose the server method. Client methods
 * send with SendReceiveData and then call checkForError, which matches the reply against SigErr
 * and raises PortfolioEvent. Server methods with nothing to return answer with Server_BS. Both
 * sides must agree on field sizes: a 1-byte type, 2-byte record type, 16-byte GUID and 4- or
 * 8-byte lengths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using NyxNetwork=Nyx.Network;
using Evlatia;
using MineDex;
using AutoPayIntercom;

using MoneylenderEntities3;


public class ModernTaskProvider : Evlatia.Network.MultitaskHandler
{
    #region PrivateMembers
    //Passed into Constructor
    private PortfolioSystemData portfolioData;
    private Guid sessionsID;
    private UserPermissions permissions;
    #endregion

    
    #region Constructors
    /// <summary>
    /// Client-side instance. It leaves portfolioData and permissions unset, and the server methods
    /// read portfolioData, so they depend on the other constructor.
    /// </summary>
    public ModernTaskProvider()
        : base(Evlatia.Network.MultitaskRoles.Client)
    {
    }

    /// <summary>
    /// Server-side instance. The server methods use the portfolio and permissions stored here.
    /// </summary>
    public ModernTaskProvider(PortfolioSystemData psd, Guid sessionID, UserPermissions perms)
        :base(Evlatia.Network.MultitaskRoles.None)
    {
        portfolioData = psd;
        sessionsID=sessionID;
        permissions=perms;
    }
    #endregion

    #region Overriden Properties
    /// <summary>
    /// Identifies this handler's messages to the multitask base class.
    /// </summary>
    public override Int16 TaskType
    {
        get { return 257; }
    }
    #endregion

    #region Server Side Code
    /// <summary>
    /// Returns an empty array for a null or empty message, and also for a first byte that matches
    /// no case. Any exception thrown while handling a request is answered with SigErr, which the
    /// client's checkForError reports.
    /// </summary>
    public override byte[] ServerHandleData(byte[] rData)
    {
        if (rData == null || rData.Length < 1)
            return (new byte[]{});

        // LOG THE PACKET
        Evlatia.DebugLogging.Log("PFL_HANDLE\t" + (RequestType)rData[0] + "\t" + base.LocalIndex.ToString() + "\t" + base.RemoteIndex.ToString());

        try
        {
            // Have to cast it as RequestType for the Switch statement...
            RequestType t = (RequestType)rData[0];
            // Each case hands the full message, type byte included, to a server method, and that
            // method reads its fields from offset 1.
            switch (t)
            {
                case RequestType.GetPortfolioSettings:
                    return serverGetVPSettings();

                case RequestType.SetPortfolioSettings:
                    return serverSetVPSettings(rData);

                case RequestType.AutoGenAccountNumber:
                    return serverAutoGen();

                case RequestType.CalculateLoan:
                    return serverCalculateLoan(rData);

                case RequestType.CopyLoan:
                    return serverCopyLoan(rData);

                case RequestType.GetCustomValue:
                    return serverGetCustomValue(rData);

                case RequestType.SetCustomValue:
                    return serverSetCustomValue(rData);

                case RequestType.DeleteLoan:
                    return serverDeleteLoan(rData);

                case RequestType.GetBinary:
                    return serverGetBinary(rData);

                case RequestType.SetBinary:
                    return serverSetBinary(rData);

                case RequestType.AutoPayResendInvite:
                    return serverResendAutoPayInvite(rData);

                case RequestType.AutoPayEnrollLoan:
                    return serverEnrollLoanInAutoPay(rData);

                case RequestType.LoanAdded:
                    return serverNoteNewLoan(rData);

                case RequestType.QuickBackup:
                    return serverQuickBackup(rData);

                case RequestType.GetDisplayLoans:
                    // The server's current settings are passed in, so loans are serialized against
                    // them rather than against the client's copy.
                    return serverGetDisplayLoans(rData, portfolioData.PortfolioSettings);

                case RequestType.GetDisplayLoan:
                    return serverGetDisplayLoan(rData);

                case RequestType.AutoPayEnrollPortfolio:
                    return serverEnrollPortfolioInAutoPay(rData);

                case RequestType.GetLoanDetails:
                    return serverGetLoanDetails(rData);
            }
        }
        catch (Exception)
        {
            // Catches any problems during seriialzation, and sending the response
            return SigErr;
        }
        // Reached by a type byte with no case, for example 18, which gets an empty reply.
        return new byte[] { };
    }

    /// <summary>
    /// Raised by checkForError with a readable message when a request gets the SigErr reply.
    /// </summary>
    public event PortfolioEventHandler PortfolioEvent;

    // Return true if there was a Problem
    private bool checkForError(byte[] hData, RequestType t)
    {
        // check for an error
        if (SigErr.SequenceEqual(hData))
        {
            // Copies the handler to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PortfolioEventHandler p = PortfolioEvent;
            if (p != null)
                p("There was a communication issue when " + new Evlatia.ValueConverters.EnumDescriptionTypeConverter(typeof(RequestType)).ConvertToString(t).ToLower() + ".");

            return true;
        } 
        return false;
    }


    #region VariablePortfolioSettings
    // Doesn't exactly return by ref, but it makes things easier by returning the base VPSettings object the Server code is using
    // this should likely not be called by the client-side code
    internal VariablePortfolioSettings getVPSettings()
    {
        // The request is the lone type byte 0, and the whole reply is the serialized settings.
        byte[] b = base.SendReceiveData(new byte[] { 0 });
        if (checkForError(b, RequestType.GetPortfolioSettings))
            return null;

        // Create the settings with the Bytes sent back
        VariablePortfolioSettings vp = new VariablePortfolioSettings();
        vp.Deserialize(b);
        return vp;
    }
    private byte[] serverGetVPSettings()
    {
        return portfolioData.PortfolioSettings.Serialize();
    }

    // Doesn't exactly return by ref, but it makes things easier by returning the base VPSettings object the Server code is using
    // this should likely not be called by the client-side code and returns void
    internal void setVPSettings(VariablePortfolioSettings nvps)
    {
        // The message is type byte 1 followed by the serialized settings, and the server strips
        // that one byte before deserializing.
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)1);
        bf.AddBytes(nvps.Serialize());

        byte[] b = base.SendReceiveData(bf.GetBytes());
        checkForError(b, RequestType.SetPortfolioSettings);
    }
    private byte[] serverSetVPSettings(byte[] rData)
    {
        // Requires the PortfolioSettings flag in permissions. A caller without it still gets
        // Server_BS, so the client sees the same reply either way.
        if ((permissions & UserPermissions.PortfolioSettings)== UserPermissions.PortfolioSettings)
        {
            byte[] b = new byte[rData.Length-1];
            Array.Copy(rData, 1, b, 0, b.Length);

            VariablePortfolioSettings nvps = new VariablePortfolioSettings();
            nvps.Deserialize(b);

            // Copies every property except the names in ProtectedSettings, so the AutoPay fields
            // keep their server values whatever the client sent.
            Evlatia.Common.CopyProperties(nvps, portfolioData.PortfolioSettings, ProtectedSettings);
            portfolioData.PortfolioSettings = portfolioData.PortfolioSettings; // this will force a Save
        }
        return Server_BS;
    }
    #endregion

    #region AutoGeneration
    internal String AutoShortID()
    {
        byte[] b = base.SendReceiveData(new byte[] { 2 });
        if (checkForError(b, RequestType.AutoGenAccountNumber))
            return null;

        // The reply is the next account number as ASCII text.
        return ASCIIEncoding.ASCII.GetString(b);
    }
    private byte[] serverAutoGen()
    {
        return ASCIIEncoding.ASCII.GetBytes(portfolioData.nextAccountNumber());
    }
    #endregion

    #region CalculateLoan
    internal void recalculateLoan(Guid loanID, DateTime newDate)
    {
        // The layout is 1 type byte, a 16-byte GUID and 8 bytes of ticks, 25 bytes in all, which
        // is the minimum the server checks for.
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)3);
        bf.AddBytes(loanID.ToByteArray());
        bf.AddBytes(BitConverter.GetBytes(newDate.Ticks));

        byte[] b = base.SendReceiveData(bf.GetBytes());
        checkForError(b, RequestType.CalculateLoan);
    }
    private byte[] serverCalculateLoan(byte[] rData)
    {
        // A message shorter than 25 bytes is acknowledged without recalculating anything.
        if (rData.Length < 25)
            return Server_BS;

        Guid loanID = Evlatia.Common.ReadGuid(rData, 1);
        // The ticks start at offset 17, that is 1 type byte plus 16 GUID bytes.
        DateTime calculateDate = new DateTime(BitConverter.ToInt64(rData, 17));

        portfolioData.calculateLoan(loanID, calculateDate);
        return Server_BS;
    }
    #endregion

    #region Copy/Delete Loan
    internal Guid copyLoan(Guid sourceLoanID)
    {
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)4);
        bf.AddBytes(sourceLoanID.ToByteArray());

        // Unlike the other requests, this one passes an extra argument of 60 to SendReceiveData.
        byte[] b = base.SendReceiveData(bf.GetBytes(), 60);
        if (checkForError(b, RequestType.CopyLoan))
            return Guid.Empty;

        // The reply is the 16-byte GUID of the newly created loan.
        return new Guid(b);
    }
    private byte[] serverCopyLoan(byte[] rData)
    {
        Guid sourceID = Evlatia.Common.ReadGuid(rData, 1);

        Guid loan = portfolioData.copyLoan(sourceID);
        return loan.ToByteArray();
    }
    #endregion

    #region Custom and Binary Values
    internal String GetCustomValue(RecordID typeID, Guid recordGuid, String valueName)
    {
        // The layout is type byte 6, a 2-byte record type, a 16-byte GUID, then the ASCII name
        // with no length prefix. The server therefore takes every byte after offset 19 as the
        // name.
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)6);
        bf.AddBytes(BitConverter.GetBytes((Int16)typeID));
        bf.AddBytes(recordGuid.ToByteArray());
        bf.AddBytes(ASCIIEncoding.ASCII.GetBytes(valueName));

        byte[] b = base.SendReceiveData(bf.GetBytes());
        if (checkForError(b, RequestType.GetCustomValue))
            return null;

        // An empty reply is returned as null rather than an empty string.
        if (b == null || b.Length < 1)
            return null;

        return new String(UTF8Encoding.UTF8.GetChars(b));
    }
    private byte[] serverGetCustomValue(byte[] rData)
    {
        int cPos = 1;
        RecordID typeID = (RecordID)BitConverter.ToInt16(rData, cPos);
        cPos += 2;

        Guid recordGuid = Evlatia.Common.ReadGuid(rData, cPos);
        cPos += 16;

        // The name runs from offset 19 to the end. For example, a 23-byte message gives a
        // 4-character name.
        byte[] SB = new byte[rData.Length - cPos];
        Array.Copy(rData, cPos, SB, 0, SB.Length);
        String valueName = Encoding.ASCII.GetString(SB);

        String value = portfolioData.GetCustomValue(typeID, recordGuid, valueName);
        return UTF8Encoding.UTF8.GetBytes(Evlatia.Nulls.Nullify(value));
    }

    internal void SetCustomValue(RecordID typeID, Guid recordGuid, String name, String value)
    {
        // The layout is type byte 7, the 2-byte record type, the GUID, a 4-byte name length, the
        // ASCII name, a 4-byte value length and the UTF-8 value. The name needs a length prefix
        // here because the value follows it.
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)7);
        bf.AddBytes(BitConverter.GetBytes((Int16)typeID));
        bf.AddBytes(recordGuid.ToByteArray());
        bf.AddBytes(BitConverter.GetBytes(ASCIIEncoding.ASCII.GetByteCount(name)));
        bf.AddBytes(ASCIIEncoding.ASCII.GetBytes(name));

        // Null and empty values both go out with no value bytes. On the server a zero length
        // leaves the value null, so an empty string arrives as null.
        if (String.IsNullOrEmpty(value))
            bf.AddBytes(0);
        else
        {
            // The prefix is the UTF-8 byte count, not the character count. For example, "é" is one
            // character but two bytes.
            bf.AddBytes(BitConverter.GetBytes(UTF8Encoding.UTF8.GetByteCount(value)));
            if (value.Length > 0)
                bf.AddBytes(UTF8Encoding.UTF8.GetBytes(value));
        }

        byte[] b = base.SendReceiveData(bf.GetBytes());
        checkForError(b, RequestType.SetCustomValue);
    }
    private byte[] serverSetCustomValue(byte[] rData)
    {
        int cPos = 1;
        RecordID typeID = (RecordID)BitConverter.ToInt16(rData, cPos);
        cPos += 2;
        Guid recordGuid = Evlatia.Common.ReadGuid(rData, cPos);
        cPos += 16;

        // The name length sits at offset 19. With the name "Rate", the name occupies bytes 23–26,
        // the value length is at 27 and the value starts at 31.
        int salesLen = BitConverter.ToInt32(rData, cPos);
        cPos += 4;
        byte[] SB = new byte[salesLen];
        Array.Copy(rData, cPos, SB, 0, salesLen);
        String name = Encoding.ASCII.GetString(SB);
        cPos += salesLen;

        salesLen = BitConverter.ToInt32(rData, cPos);
        cPos += 4;
        String value=null;
        // A length of zero or less leaves value null.
        if (salesLen>0)
        {
            SB= new byte[salesLen];
            Array.Copy(rData, cPos, SB, 0, salesLen);
            value = Encoding.UTF8.GetString(SB);
        }

        portfolioData.SetCustomValue(typeID, recordGuid, name, value);
        return Server_BS;
    }

    internal void DeleteLoan(Guid loanID)
    {
        BinaryFormatter bf = new BinaryFormatter();
        // The message is type byte 5 followed by the loan GUID.
        bf.AddBytes((byte)5);
        bf.AddBytes(loanID.ToByteArray());

        byte[] b = base.SendReceiveData(bf.GetBytes());
        checkForError(b, RequestType.DeleteLoan);
    }
    private byte[] serverDeleteLoan(byte[] rData)
    {
        // Deletes only when the DeleteLoans flag is set. Either way the reply is Server_BS.
        if (((permissions) & UserPermissions.DeleteLoans)==UserPermissions.DeleteLoans)
        {
            Guid loan = Evlatia.Common.ReadGuid(rData, 1);
            portfolioData.deleteLoan(loan);
        }
        return Server_BS;
    }

    internal Byte[] GetBinary(Guid typeGuid, RecordID typeID, String valueName)
    {
        // Uses the same layout as GetCustomValue, with type byte 8 and an unprefixed ASCII name at
        // the end.
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)8);
        bf.AddBytes(BitConverter.GetBytes((Int16)typeID));
        bf.AddBytes(typeGuid.ToByteArray());
        bf.AddBytes(ASCIIEncoding.ASCII.GetBytes(valueName));

        byte[] b = base.SendReceiveData(bf.GetBytes());
        if (checkForError(b, RequestType.GetBinary))
            return null;

        if (b == null || b.Length < 1 || // the Server should Always be sending Something
            Server_BS.SequenceEqual(b) || // if server couldn't find the value , just return a blank array
            TaskSignals.ErrorSignal.SequenceEqual(b)) // if there was a Server Error, just return a blank array
            return null;

        // Any other reply is the stored bytes, returned as they came.
        return b;
    }
    private byte[] serverGetBinary(byte[] rData)
    {
        int cPos = 1;
        RecordID typeID = (RecordID)BitConverter.ToInt16(rData, cPos);
        cPos += 2;
        Guid recordGuid = Evlatia.Common.ReadGuid(rData, cPos);
        cPos += 16;

        byte[] SB = new byte[rData.Length - cPos];
        Array.Copy(rData, cPos, SB, 0, SB.Length);
        String valueName = Encoding.ASCII.GetString(SB);
        Byte[] value = portfolioData.readBinary(recordGuid, typeID, valueName);
        // A missing or empty value is answered with Server_BS, which GetBinary turns into null.
        if (value == null || value.Length < 1)
            value = Server_BS;

        return value;
    }

    internal void SetBinary(Guid typeGuid, RecordID typeID, String valueName, Byte[] value)
    {
        // The layout is type byte 9, the 2-byte record type, the GUID, a 4-byte name length, the
        // ASCII name, an 8-byte value length and the raw value. The value length is Int64 here but
        // Int32 for custom values, so the server must read 8 bytes.
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)9);
        bf.AddBytes(BitConverter.GetBytes((Int16)typeID));
        bf.AddBytes(typeGuid.ToByteArray());
        bf.AddBytes(BitConverter.GetBytes(ASCIIEncoding.ASCII.GetByteCount(valueName)));
        bf.AddBytes(ASCIIEncoding.ASCII.GetBytes(valueName));

        // A null or empty value is sent as length 0, which the server treats as a request to clear
        // the stored value.
        if (value == null || value.Length < 1)
            bf.AddBytes(BitConverter.GetBytes((Int64)0));
        else
        {
            bf.AddBytes(BitConverter.GetBytes((Int64)value.Length));
            bf.AddBytes(value);
        }

        byte[] b = base.SendReceiveData(bf.GetBytes());
        checkForError(b, RequestType.SetBinary);
    }
    private byte[] serverSetBinary(byte[] rData)
    {
        int cPos = 1;
        RecordID typeID = (RecordID)BitConverter.ToInt16(rData, cPos);
        cPos += 2;
        Guid recordGuid = Evlatia.Common.ReadGuid(rData, cPos);
        cPos += 16;

        int salesLen = BitConverter.ToInt32(rData, cPos);
        cPos += 4;
        byte[] SB = new byte[salesLen];
        Array.Copy(rData, cPos, SB, 0, salesLen);
        String name = ASCIIEncoding.ASCII.GetString(SB);
        cPos += salesLen;

        // After the name, the 8-byte length is followed directly by that many value bytes.
        Int64 valueLen = BitConverter.ToInt64(rData, cPos);
        cPos += 8;
        // Zero means clear. Any other length copies that many bytes that start right after the
        // length field.
        if (valueLen == 0)
            portfolioData.clearBinary(recordGuid, typeID, name);
        else
        {
            SB = new byte[valueLen];
            Array.Copy(rData, cPos, SB, 0, valueLen);
            portfolioData.saveBinary(recordGuid, typeID, name, SB);
        }

        return Server_BS;
    }
    #endregion

    #region AutoPay
    internal bool ResendAutoPayInvite(Guid loanID)
    {
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)10);
        bf.AddBytes(loanID.ToByteArray());

        byte[] b = base.SendReceiveData(bf.GetBytes());
        // Returns true unless the reply was SigErr, because the server acknowledges this request
        // with Server_BS whether or not the invite went out.
        return !checkForError(b, RequestType.AutoPayResendInvite);
    }
    private byte[] serverResendAutoPayInvite(byte[] rData)
    {
        // Everything after the type byte becomes the GUID. The Guid byte-array constructor needs
        // exactly 16 bytes, so any other message length throws and is answered with SigErr.
        byte[] b = new byte[rData.Length - 1];
        Array.Copy(rData, 1, b, 0, b.Length);
        Guid loanID = new Guid(b);

        portfolioData.AutoPayReInvite(loanID);
        return Server_BS;
    }

    /// <summary>
    /// The reply begins with a success byte (1 means enrolled). On failure it may carry a 4-byte
    /// length at offset 1 and ASCII error text from offset 5.
    /// </summary>
    internal bool EnrollLoanInAutoPay(Guid LoanID, out String err)
    {
        err = "";
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)11);
        bf.AddBytes(LoanID.ToByteArray());

        byte[] b = base.SendReceiveData(bf.GetBytes());
        if (checkForError(b, RequestType.AutoPayEnrollLoan))
            return false;

        bool succeeded=false;
        if (b!=null && b.Length>=1)
            succeeded = b[0]==1;

        // Reads the error only when bytes follow the flag. For example, a 10-byte reply with
        // length 5 yields the five ASCII characters in bytes 5–9.
        if (!succeeded && b.Length > 1)
        {
            int i = BitConverter.ToInt32(b, 1);
            err = ASCIIEncoding.ASCII.GetString(b, 5, i);
        }

        return succeeded;
    }
    private byte[] serverEnrollLoanInAutoPay(byte[] rData)
    {
        byte[] b = new byte[rData.Length-1];
        Array.Copy(rData, 1, b, 0, b.Length);
        Guid loanID = new Guid(b);

        // send back the response.
        String error;
        // Success is the single byte 1, so the client finds no error text to read.
        if (portfolioData.AutoPayEnrollLoan(loanID, out error))        
            return new byte[]{1};
       
        // The failure reply is a 0 flag, then the error length and text, in the order the client
        // reads them.
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)0);
        bf.AddBytes(error.Length); // the string's length
        bf.AddBytes(error); // he string
        return bf.GetBytes();
    }
    #endregion

    internal void noteNewLoan(Guid guid)
    {
        // The message is type byte 12 plus the GUID of the loan that was added.
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)12);
        bf.AddBytes(guid.ToByteArray());

        byte[] b = base.SendReceiveData(bf.GetBytes());
        checkForError(b, RequestType.LoanAdded);
    }
    private byte[] serverNoteNewLoan(byte[] rData)
    {
        // An all-empty GUID is acknowledged without notifying the portfolio.
        Guid loanID = Evlatia.Common.ReadGuid(rData, 1);
        Guid empty = Guid.Empty;

        // don't even respond to an empty guid as this might be a malformed packet or something wacky
        if (!empty.Equals(loanID))
            portfolioData.NoteNewLoan(loanID);

        return Server_BS;
    }

    internal void BackupData(String path)
    {
        // The path is written with AddString and read back on the server with ReadString, which
        // advances the offset past it.
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)13);
        bf.AddString(path);
        byte[] b = base.SendReceiveData(bf.GetBytes());
        checkForError(b, RequestType.QuickBackup);
    }
    private byte[] serverQuickBackup(byte[] rData)
    {
        int cPos=1;
        String path = BinaryFormatter.ReadString(rData, ref cPos);

        portfolioData.QuickBackup(path);

        BinaryFormatter bf = new BinaryFormatter();
        // The reply is four 0xFF bytes. The client checks it only against SigErr.
        bf.AddBytes(0xFF);
        bf.AddBytes(0xFF);
        bf.AddBytes(0xFF);
        bf.AddBytes(0xFF); // 0xFFFFFFFF = 4294967295 = "No Error"
        return bf.GetBytes();
    }

    internal DisplayLoan[] getDisplayLoans(LoanClosedStatuses[] query, VariablePortfolioSettings vps)
    {
        // The message is type byte 14, a block holding the column-flag bits, then one byte per
        // closed-status value to match.
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)14);
        bf.AddBlock(bitsToBytes(vps.ColumnFlags));
        bf.AddBytes(query.Cast<Byte>().ToArray());

        byte[] b = base.SendReceiveData(bf.GetBytes());
        if (checkForError(b, RequestType.GetDisplayLoans))
            return null;

        Int64 count = 0;
        // The reply is an 8-byte loan count followed by one block per loan. With no more than 8
        // bytes, count stays 0 and an empty array is returned.
        if (b!=null && b.Length>8)
            count = BitConverter.ToInt64(b, 0);

        DisplayLoan[] loans = new DisplayLoan[count];
        int cPos = 8;
        for (Int64 i = 0; i < count; i++)
        {
            // ReadBlock returns one loan's bytes and moves cPos past that block, ready for the
            // next loan.
            byte[] lBytes = BinaryFormatter.ReadBlock(b, ref cPos);

            DisplayLoan loan = new DisplayLoan();
            loan.FromBytes(vps.ColumnFlags, lBytes, vps);
            loans[i] = loan;
        }

        return loans;
    }
    private byte[] serverGetDisplayLoans(byte[] rData, VariablePortfolioSettings vps)
    {
       int cPos=1;
       // The first block holds the client's column bits. Bit i of the BitArray is bit i%8 of byte
       // i/8.
       BitArray accepted = new BitArray(BinaryFormatter.ReadBlock(rData, ref cPos));

        // Marks the requested columns in the server settings before the loans are serialized with
        // those same bits.
        acceptColumns(accepted);
        // Every byte after the block is one status value. For example, two trailing bytes give a
        // two-item query.
        LoanClosedStatuses[] query = new LoanClosedStatuses[rData.Length - cPos];
        for (int i = 0; i < query.Length; i++)
            query[i] = (LoanClosedStatuses)rData[i + cPos];

        DisplayLoan[] loans = portfolioData.GetLoans(query);
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((Int64)loans.Length); // The number of loans.

        foreach (DisplayLoan loan in loans)
            bf.AddBlock(loan.ToBytes(accepted, vps));

        return bf.GetBytes();
    }
    private static Byte[] bitsToBytes(BitArray obj)
    {
        // Rounds the bit count up to whole bytes. 10 bits give (9/8)+1 = 2 bytes and 8 bits give 1
        // byte. 0 bits give (-1/8)+1 = 1 byte, because integer division truncates toward zero.
        Byte[] b = new Byte[((obj.Length - 1) / 8) + 1];
        obj.CopyTo(b, 0);
        return b;
    }

    internal DisplayLoan GetLoan(Guid loanID, VariablePortfolioSettings vps)
    {
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)15);
        // Same column block as getDisplayLoans, with the loan GUID placed right after it.
        bf.AddBlock(bitsToBytes(vps.ColumnFlags));
        bf.AddBytes(loanID.ToByteArray());

        byte[] b = base.SendReceiveData(bf.GetBytes());
        if (checkForError(b, RequestType.GetDisplayLoan))
            return null;

        DisplayLoan loan = new DisplayLoan();
        // The whole reply is one loan's bytes, with no count or block wrapper.
        loan.FromBytes(vps.ColumnFlags, b, vps);
        return loan;
    }
    private byte[] serverGetDisplayLoan(byte[] rData)
    {
        int cPos = 1;
        BitArray accepted = new BitArray(BinaryFormatter.ReadBlock(rData, ref cPos));
        // The GUID is read at the offset ReadBlock left after the column bits.
        Guid loanID = Evlatia.Common.ReadGuid(rData, cPos);

        acceptColumns(accepted);
        DisplayLoan loan = portfolioData.GetLoan(loanID);
        return loan.ToBytes(accepted, portfolioData.PortfolioSettings);
    }
    private void acceptColumns(BitArray accepted)
    {
        // Walks the server's column count and indexes the client's bits. If the client sent fewer
        // bits than the server has columns, the BitArray indexer throws and the request is
        // answered with SigErr.
        for (int i = 0; i < portfolioData.PortfolioSettings.ColumnFlags.Count; i++)
            if (accepted[i])
                portfolioData.PortfolioSettings.FlagColumn(i);
    }

    internal EnrollmentResponse EnrollPortfolioInAutoPay(String token, String name)
    {
        // The message is type byte 16, then the token and the name as formatter strings.
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)16);
        bf.AddString(token);
        bf.AddString(name);
        byte[] b= base.SendReceiveData(bf.GetBytes());
        if (checkForError(b, RequestType.AutoPayEnrollPortfolio))
            return EnrollmentResponse.LocalError;
        // The reply must be exactly one byte holding an EnrollmentResponse value. Any other length
        // is reported as LocalError.
        if (b.Length!=1)
            return EnrollmentResponse.LocalError;

        return (EnrollmentResponse)b[0];
    }
    private byte[] serverEnrollPortfolioInAutoPay(byte[] rData)
    {
        int cPos = 1;
        String token = BinaryFormatter.ReadString(rData, ref cPos);
        String name = BinaryFormatter.ReadString(rData, ref cPos);


        return new byte[]{(byte)portfolioData.AutoPayEnrollPortfolio(token, name)};
    }

    internal PortfolioDetails GetLoanDetails(Guid loanID, Dictionary<string, CustomValueCollection> CustomValues)
    {
        // The message is type byte 17 plus the loan GUID.
        BinaryFormatter bf = new BinaryFormatter();
        bf.AddBytes((byte)17);
        bf.AddBytes(loanID.ToByteArray());

        byte[] b = base.SendReceiveData(bf.GetBytes());
        if (checkForError(b, RequestType.GetLoanDetails))
            return new PortfolioDetails();
        // SigErr and replies of one byte or less both yield an empty PortfolioDetails rather than
        // null.
        if (b.Length <= 1)
            return new PortfolioDetails();
        PortfolioDetails PD = new PortfolioDetails();
        // Unpacking uses the caller's CustomValues dictionary alongside the reply bytes.
        PD.Unpack(b, CustomValues);
        return PD;
    }
    private byte[] serverGetLoanDetails(byte[] rData)
    {
        Guid loanID = Evlatia.Common.ReadGuid(rData, 1);
        PortfolioDetails PD = new PortfolioDetails();
        PD.LoadFromPortfolio(portfolioData, loanID);
        // Packing receives the portfolio's GetSource result along with the loaded details.
        return PD.Pack(portfolioData.GetSource());
    }
    #endregion
    #region StaticMembers
    //This is a non-standard response that the client and server both understand.
    private static Byte[] Server_BS = {0,1,0,1,0,1,0,1};
    /// <summary>
    /// ServerHandleData returns this when a request throws, and checkForError compares every reply
    /// against it.
    /// </summary>
    private static Byte[] SigErr = { 0xFF, 0, 0, 0xFF, 0xFF, 0x37, 0x37, 0xFF };
    /// <summary>
    /// Property names that serverSetVPSettings leaves unchanged when copying settings sent from a
    /// client.
    /// </summary>
    private static String[] ProtectedSettings = { "AutoPayToken", "AutoPayLastSync", "EnableAutoPay" };
    #endregion
    #region Structs, Enums, Events
    /// <summary>
    /// Receives the message text built by checkForError.
    /// </summary>
    public delegate void PortfolioEventHandler(string message);

    #region Enums
    /// <summary>
    /// Lets checkForError turn a request type into its Description text, lower-cased. For example,
    /// CopyLoan gives "There was a communication issue when copying a loan."
    /// </summary>
    [TypeConverter(typeof(Evlatia.ValueConverters.EnumDescriptionTypeConverter))]
    private enum RequestType
    {
        /// <summary>
        /// Each value is the first byte of a message and is also written as a literal in the
        /// matching client method, so any renumbering must change both.
        /// </summary>
        [Description("Getting Portfolio Settings")]
        GetPortfolioSettings = 0,
        [Description("Setting Portfolio Settings")]
        SetPortfolioSettings = 1,
        [Description("Generating an Account Number")]
        AutoGenAccountNumber = 2,
        [Description("Calculating a Loan")]
        CalculateLoan = 3,
        [Description("Copying a Loan")]
        CopyLoan = 4,
        [Description("Deleting a Loan")]
        DeleteLoan = 5,
        [Description("Getting a Custom Value")]
        GetCustomValue = 6,
        [Description("Setting a Custom Value")]
        SetCustomValue = 7,
        [Description("Getting Generic Data")]
        GetBinary = 8,
        [Description("Setting Generic Data")]
        SetBinary = 9,
        [Description("Sening an AutoPay Invite")]
        AutoPayResendInvite = 10,
        [Description("Enrolling a Loan in AutoPay")]
        AutoPayEnrollLoan = 11,
        [Description("Adding a Loan")]
        LoanAdded = 12,
        [Description("Requesting a Backup")]
        QuickBackup = 13,
        [Description("Getting the Loans for the main List")]
        GetDisplayLoans = 14,
        [Description("Getting a Loan for the Main List")]
        GetDisplayLoan = 15,
        [Description("Enrolling the Portfolio in AutoPay")]
        AutoPayEnrollPortfolio = 16,
        [Description("Getting the Records of a Loan for the Details Panel")]
        GetLoanDetails = 17,
    }
    #endregion



    #endregion
}
