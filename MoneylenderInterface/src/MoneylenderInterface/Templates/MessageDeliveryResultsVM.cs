/*
 * Holds the text shown after messages are sent: an overall summary and the failure messages. Each
 * setter goes through ViewModelBase's SetProperty with its property expression and backing field.
 */
using System.Xml.Serialization;

namespace MoneylenderInterface.Templates
{
    public class MessageDeliveryResultsVM : ViewModelBase
    {
        string m_OverallResults;
        public string OverallResults
        {
            get { return m_OverallResults; }
            set { SetProperty(() => OverallResults, ref m_OverallResults, value); }
        }

        string m_FailureMessages;
        public string FailureMessages
        {
            get { return m_FailureMessages; }
            set { SetProperty(() => FailureMessages, ref m_FailureMessages, value); }
        }
    }
}
