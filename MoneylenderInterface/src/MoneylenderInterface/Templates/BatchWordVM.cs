/*
 * Holds three settings for a batch document run: a title, whether dates are needed, and a
 * SelectionChoice. Its setters only store the value and raise no change notification.
 */
using MoneylenderEntities3.Statements;

namespace MoneylenderInterface.Templates
{
    public class BatchWordVM
    {
        string m_Title;
        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }

        bool m_NeedDates;
        public bool NeedDates
        {
            get { return m_NeedDates; }
            set { m_NeedDates = value; }
        }

        SelectionChoice m_Choice;
        public SelectionChoice Choice
        {
            get { return m_Choice; }
            set { m_Choice = value; }
        }
    }
}
