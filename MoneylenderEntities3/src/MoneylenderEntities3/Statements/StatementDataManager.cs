/*
 * Groups statement helper types. The nested StatementTotalLine holds one totals row of a
 * statement, with each amount stored as an already formatted string.
 */
using MoneylenderEntities3.Records;
using Evlatia;
using System.IO.Compression;

namespace MoneylenderEntities3.Statements {
    public class StatementDataManager {

        /// <summary>
        /// Credit, debit and balance are strings, so any number formatting must happen before
        /// assignment. Description reads and writes the title field.
        /// </summary>
        public class StatementTotalLine {
            private string title;
            private string credit;
            private string debit;
            private string balance;

            public string Description {
                get { return title; }
                set { title = value; }
            }

            public string Credit {
                get { return credit; }
                set { credit = value; }
            }

            public string Debit {
                get { return debit; }
                set { debit = value; }
            }

            public string Balance {
                get { return balance; }
                set { balance = value; }
            }
        }
    }
}
