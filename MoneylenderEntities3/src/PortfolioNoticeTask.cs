using Evlatia;
using Nyx.Network;
using System;

/// <summary>
/// The task that processes notices from the LMS hosting system.
/// </summary>
public class PortfolioNoticeTask : NetworkTaskHandler
{

    /// <summary>
    /// Reference to the LMS instance that this task is processing data for.
    /// </summary>
    private RemotePortfolioClient lmsInstance;

    /// <summary>
    /// Whether this task is enabled to send notices.
    /// </summary>
    private bool isEnabled;

    /// <summary>
    /// Enumerates the different types of messages sent between the client, the server that stores the LMS configurations, and instances.
    /// </summary>
    private enum NoticeType : byte
    {
        Invalid = 0,

        PortfolioClosing = 1,
        /// <summary>
        /// The message denotes that the given LMS instance was modified.
        /// </summary>
        LoanModified = 2,

        QuicknoteCompleted = 3,

        LoanAdded = 4,

        LoanDeleted = 5,

        PortfolioSettings = 6
    }

    /// <summary>
    /// Empty constructor used on the instance side.
    /// </summary>
    public PortfolioNoticeTask() : base(MultitaskRoles.InstanceSide)
    {

    }

    /// <summary>
    /// The standard constructor used on the client and server sides.
    /// </summary>
    /// <param name="portfolioClient">Reference to the LMS instance.</param>
    public PortfolioNoticeTask(RemotePortfolioClient portfolioClient) : base(MultitaskRoles.GenericSide)
    {
        // Only this constructor sets the LMS instance; the handlers call into it, so a task built
        // with the empty constructor has no instance to apply notices to.
        lmsInstance = portfolioClient;
    }

    /// <summary>
    /// Enables this task so that it can send notices.
    /// </summary>
    public void EnableNotices()
    {
        isEnabled = true;
    }

    /// <summary>
    /// Sends a message to all LMS instances that the given LMS instance was modified and must be refreshed.
    /// </summary>
    /// <param name="modifiedLoanId">Unique key of the LMS instance that was modified.</param>
    public void SendLoanModified(Guid modifiedLoanId)
    {
        SendNotice(modifiedLoanId, NoticeType.LoanModified);
    }

    /// <summary>
    /// Sends a message to all LMS instances that the given LMS instance was added and must be refreshed.
    /// </summary>
    /// <param name="addedLoanId">Unique key of the LMS instance that was added.</param>
    public void SendLoanAdded(Guid addedLoanId)
    {
        SendNotice(addedLoanId, NoticeType.LoanAdded);
    }

    /// <summary>
    /// Sends a message to all LMS instances that the given LMS instance was deleted and must be refreshed.
    /// </summary>
    /// <param name="deletedLoanId">Unique key of the LMS instance that was deleted.</param>
    public void SendLoanDeleted(Guid deletedLoanId)
    {
        SendNotice(deletedLoanId, NoticeType.LoanDeleted);
    }

    /// <summary>
    /// Sends a message to all LMS instances about a modification that was done involving the given LMS instance.
    /// </summary>
    /// <param name="key">Unique key of the LMS instance that was involved in the modified done.</param>
    /// <param name="noticeType">The type to apply to the message, so that the receiving instance knows what to do.</param>
    private void SendNotice(Guid key, NoticeType noticeType)
    {
        // Notices are only sent after the enable method has run; until then every send request is
        // silently discarded.
        if (!isEnabled) { return; }
        NoticeByteBuffer stack = new NoticeByteBuffer();
        // The type byte must be written first, because the receiving side switches on byte 0 and
        // reads the key starting at offset 1.
        stack.AppendBytes((byte)noticeType);
        // Guid.ToByteArray always yields 16 bytes, which is what makes the 17-byte minimum on the
        // receiving side hold.
        stack.AppendBytes(key.ToByteArray());
        SendWithoutReply(stack.GetContents());
    }

    /// <summary>
    /// Sends a message to all instances that the portfolio settings have been changed and to refresh their portfolio.
    /// </summary>
    /// <param name="newPreferences">The new settings to apply to all instances upon refresh.</param>
    public void SendPortfolioSettings(CalculationPreferences newPreferences)
    {
        if (!isEnabled) { return; }
        NoticeByteBuffer stack = new NoticeByteBuffer();
        // Settings notices carry a variable-length payload after the type byte instead of a Guid,
        // so they are built here rather than through SendNotice.
        stack.AppendBytes((byte)NoticeType.PortfolioSettings);
        stack.AppendBytes(newPreferences.Serialize());
        SendWithoutReply(stack.GetContents());
    }

    /// <summary>
    /// Sends a message to all LMS instances that the given LMS instance has completed a quickloan and must refresh.
    /// </summary>
    /// <param name="completedNoteId">Unique key of the LMS instance that has completed a quickloan.</param>
    public void SendNoteCompleted(Guid completedNoteId)
    {
        if (!isEnabled) { return; }
        NoticeByteBuffer stack = new NoticeByteBuffer();
        stack.AppendBytes((byte)NoticeType.QuicknoteCompleted);
        stack.AppendBytes(completedNoteId.ToByteArray());
        SendWithoutReply(stack.GetContents());
    }

    /// <summary>
    /// This task type number.
    /// </summary>
    public override short TaskType
    {
        get
        {
            // Identifies this task type; it must stay the same on every side for notices to be
            // routed to this task.
            return 258;
        }
    }

    /// <summary>
    /// Handles data sent from the LMS instance to the remote server about a modification, deletion, or the period being completed.
    /// </summary>
    /// <param name="noticeData">The data to be handled.</param>
    /// <returns>The data to return to the sender.</returns>
    public override byte[] ServerHandleData(byte[] noticeData)
    {

        // Byte 0 is read as the notice type below, so a null or empty message returns null before
        // any indexing.
        if (noticeData == null || noticeData.Length < 1) { return null; }

        if (DebugLogging.Enabled)
        {
            // The type name is logged before dispatch; an unknown byte value appears as its
            // number.
            DebugLogging.Log("PFLNOTE_HANDLE\t" + ((NoticeType)noticeData[0]).ToString() + "\t" + LocalIndex.ToString() + "\t" + RemoteIndex.ToString());
        }

        // Types with no case here, including Invalid and PortfolioClosing, fall through and get an
        // empty reply rather than null.
        switch ((NoticeType)noticeData[0])
        {

            case NoticeType.LoanModified:
                // All three loan types share one handler that re-dispatches on the same type byte.
                return HandleLoanNotice(noticeData, (NoticeType)noticeData[0]);

            case NoticeType.LoanAdded:
                return HandleLoanNotice(noticeData, (NoticeType)noticeData[0]);

            case NoticeType.LoanDeleted:
                return HandleLoanNotice(noticeData, (NoticeType)noticeData[0]);

            case NoticeType.QuicknoteCompleted:
                return HandleQuicknoteCompleted(noticeData);

            case NoticeType.PortfolioSettings:
                return HandlePortfolioSettings(noticeData);
        }

        return new byte[] { };
    }

    /// <summary>
    /// Handle a message about an addition, modification or deletion to an LMS instance.
    /// </summary>
    /// <param name="message">The message that was received.</param>
    /// <param name="noticeType">The type to apply to the message, so that the instance knows what to do.</param>
    /// <returns>The data to be sent back to the sender.</returns>
    private byte[] HandleLoanNotice(byte[] message, NoticeType noticeType)
    {

        // A loan notice is one type byte followed by a 16-byte Guid, so anything shorter than 17
        // bytes is dropped without reaching the LMS instance.
        if (message.Length < 17) { return null; }

        Guid key = Common.ReadGuid(message, 1);

        switch (noticeType)
        {

            case NoticeType.LoanModified:
                lmsInstance.RaiseLoanRecalculated(key);
                break;

            case NoticeType.LoanAdded:
                lmsInstance.RaiseLoanAdded(key);
                break;

            case NoticeType.LoanDeleted:
                lmsInstance.RaiseLoanDeleted(key);
                break;
        }

        return null;
    }

    /// <summary>
    /// Handle a message about a quickloan being completed.
    /// </summary>
    /// <param name="message">The message that was received.</param>
    /// <returns>The data to be sent back to the sender.</returns>
    private byte[] HandleQuicknoteCompleted(byte[] message)
    {

        // Same layout as a loan notice: one type byte plus a 16-byte Guid, so fewer than 17 bytes
        // are ignored.
        if (message.Length < 17) { return null; }

        Guid key = Common.ReadGuid(message, 1);

        lmsInstance.RaiseNoteCompleted(key);

        return null;
    }

    /// <summary>
    /// Handle a message about new portfolio settings.
    /// </summary>
    /// <param name="message">The message that was received.</param>
    /// <returns>The data to be sent back to the sender.</returns>
    private byte[] HandlePortfolioSettings(byte[] message)
    {
        // Everything after the leading type byte is the serialized settings, so a message of N
        // bytes yields N-1 settings bytes; a one-byte message gives an empty array.
        byte[] settingsData = new byte[message.Length - 1];
        Array.Copy(message, 1, settingsData, 0, settingsData.Length);
        CalculationPreferences settings = new CalculationPreferences();
        settings.Deserialize(settingsData);
        lmsInstance.ApplyHostSettings(settings);
        return null;
    }
}
