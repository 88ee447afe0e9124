namespace Moneylender2
{
    /// <summary>
    /// Portfolio header: the custom field labels of each record type and the late-fee, grace-period
    /// and term-alert settings that phDataProvider.LoadGracePeriod copies into mdlMoneylender2. The
    /// labels come from the settings block (MasterDataFile); the settings block holds none of the
    /// numbers, so they keep their zero defaults.
    /// </summary>
    public class phHeader
    {
        public string strTextBuffer1, strTextBuffer2, strTextBuffer3, strTextBuffer4;
        public string strLenderTextBuffer1, strLenderTextBuffer2, strLenderTextBuffer3, strLenderTextBuffer4;
        public string strLoanTextBuffer1, strLoanTextBuffer2;
        public string strPaymentTextBuffer1, strPaymentTextBuffer2;
        public string strRateTextBuffer1, strRateTextBuffer2;
        public string strThirdPartyTextBuffer1, strThirdPartyTextBuffer2, strThirdPartyTextBuffer3, strThirdPartyTextBuffer4;
        public string strUserTextBuffer1, strUserTextBuffer2, strUserTextBuffer3, strUserTextBuffer4;
        public string strAdditionalFeeTextBuffer1, strAdditionalFeeTextBuffer2, strAdditionalFeeTextBuffer3, strAdditionalFeeTextBuffer4;
        public string strExtendedLoanNotesTextBuffer0, strExtendedLoanNotesTextBuffer1, strExtendedLoanNotesTextBuffer2,
            strExtendedLoanNotesTextBuffer3, strExtendedLoanNotesTextBuffer4, strExtendedLoanNotesTextBuffer5,
            strExtendedLoanNotesTextBuffer6, strExtendedLoanNotesTextBuffer7, strExtendedLoanNotesTextBuffer8,
            strExtendedLoanNotesTextBuffer9;

        public int lGracePeriod;
        /// <summary>
        /// The character code of the late-fee sign.
        /// </summary>
        public int iLateFeeSign;
        public int lGracePeriodUnitType;
        public double dblLateFee;
        public int lTermAlertPeriod;
        public int lTermAlertUnitType;
        public double dblMinimumLateFee;
        public double dblMaximumLateFee;
        public int lLateFeeOptions;
        /// <summary>
        /// Days-per-year basis of the daily rate: 0 to 4.
        /// </summary>
        public int lUnitType;

        /// <summary>
        /// Takes the labels from the settings block: A for borrowers, B lenders, C loans, D payments,
        /// E rates, F third parties, G users, H additional fees, and the note labels for the extended
        /// loan notes.
        /// </summary>
        public phHeader(MasterDataFile settings)
        {
            strTextBuffer1 = settings.CustomLabelA1;
            strTextBuffer2 = settings.CustomLabelA2;
            strTextBuffer3 = settings.CustomLabelA3;
            strTextBuffer4 = settings.CustomLabelA4;
            strLenderTextBuffer1 = settings.CustomLabelB1;
            strLenderTextBuffer2 = settings.CustomLabelB2;
            strLenderTextBuffer3 = settings.CustomLabelB3;
            strLenderTextBuffer4 = settings.CustomLabelB4;
            strLoanTextBuffer1 = settings.CustomLabelC1;
            strLoanTextBuffer2 = settings.CustomLabelC2;
            strPaymentTextBuffer1 = settings.CustomLabelD1;
            strPaymentTextBuffer2 = settings.CustomLabelD2;
            strRateTextBuffer1 = settings.CustomLabelE1;
            strRateTextBuffer2 = settings.CustomLabelE2;
            strThirdPartyTextBuffer1 = settings.CustomLabelF1;
            strThirdPartyTextBuffer2 = settings.CustomLabelF2;
            strThirdPartyTextBuffer3 = settings.CustomLabelF3;
            strThirdPartyTextBuffer4 = settings.CustomLabelF4;
            strUserTextBuffer1 = settings.CustomLabelG1;
            strUserTextBuffer2 = settings.CustomLabelG2;
            strUserTextBuffer3 = settings.CustomLabelG3;
            strUserTextBuffer4 = settings.CustomLabelG4;
            strAdditionalFeeTextBuffer1 = settings.CustomLabelH1;
            strAdditionalFeeTextBuffer2 = settings.CustomLabelH2;
            strAdditionalFeeTextBuffer3 = settings.CustomLabelH3;
            strAdditionalFeeTextBuffer4 = settings.CustomLabelH4;
            strExtendedLoanNotesTextBuffer0 = settings.NoteLabel0;
            strExtendedLoanNotesTextBuffer1 = settings.NoteLabel1;
            strExtendedLoanNotesTextBuffer2 = settings.NoteLabel2;
            strExtendedLoanNotesTextBuffer3 = settings.NoteLabel3;
            strExtendedLoanNotesTextBuffer4 = settings.NoteLabel4;
            strExtendedLoanNotesTextBuffer5 = settings.NoteLabel5;
            strExtendedLoanNotesTextBuffer6 = settings.NoteLabel6;
            strExtendedLoanNotesTextBuffer7 = settings.NoteLabel7;
            strExtendedLoanNotesTextBuffer8 = settings.NoteLabel8;
            strExtendedLoanNotesTextBuffer9 = settings.NoteLabel9;
        }
    }
}
