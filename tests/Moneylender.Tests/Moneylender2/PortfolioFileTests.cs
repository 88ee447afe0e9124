using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Moneylender2;
using Moneylender2.Records;
using Xunit;

namespace Moneylender.Tests.Moneylender2
{
    public class PortfolioFileTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mlp");

        public void Dispose()
        {
            File.Delete(path);
            File.Delete(path + ".png");
        }

        private static LoanPayment Payment(long loanId, DateTime applied, double amount)
        {
            var payment = new LoanPayment();
            payment["LoanID"] = loanId;
            payment["DateApplied"] = applied;
            payment["DateReceived"] = applied;
            payment["Amount"] = amount;
            return payment;
        }

        private static Borrower NewBorrower(string first, string last)
        {
            var borrower = new Borrower();
            borrower["FirstName"] = first;
            borrower["LastName"] = last;
            return borrower;
        }

        [Fact]
        public void PortfolioWrittenByTheProviderReadsBack()
        {
            using (var picture = new Bitmap(20, 10))
            {
                using (Graphics g = Graphics.FromImage(picture))
                    g.Clear(Color.Red);
                picture.Save(path + ".png", ImageFormat.Png);
            }
            var writer = new phFileProvider(path);
            Assert.True(writer.Open());
            writer.MasterData.DefaultPaymentCount = 48;
            writer.MasterData.UserAuthority = UserAuthorityTypes.Advanced;
            writer.MasterData.CustomLabelA1 = "Employer";
            writer.MasterData.NoteLabel3 = "Title papers";
            writer.MasterData.LoanTemplates["InitialRate"] = 9.5;

            var lender = new MLP2Lender();
            lender["Company"] = "First Lending";
            writer[1, MLP2ObjectTypes.Lender] = lender;
            Borrower borrower = NewBorrower("Ann", "Lee");
            borrower["Custom1"] = "Acme";
            borrower["DOB"] = new DateTime(1980, 5, 17);
            borrower["Picture"] = path + ".png";
            writer[7, MLP2ObjectTypes.Borrower] = borrower;
            var loan = new Loan();
            loan["LenderID"] = 1L;
            loan["Borrower1"] = 7L;
            loan["AccountNumber"] = "00001234";
            loan["Principal"] = 10000.0;
            loan["PaymentCount"] = 24;
            loan["FirstPayment"] = new DateTime(2020, 1, 31);
            loan["CloseDate"] = DateTime.MinValue;
            loan["MaturationDate"] = new DateTime(2105, 1, 31);
            writer[3, MLP2ObjectTypes.Loan] = loan;
            writer[11, MLP2ObjectTypes.Payment] = Payment(3, new DateTime(2020, 2, 29), 450.25);
            writer[10, MLP2ObjectTypes.Payment] = Payment(3, new DateTime(2020, 1, 31), 400.0);
            writer[12, MLP2ObjectTypes.Payment] = Payment(4, new DateTime(2020, 1, 31), 99.0);
            writer[10, MLP2ObjectTypes.Payment] = Payment(3, new DateTime(2020, 1, 31), 425.5);
            var rate = new LoanRate();
            rate["LoanID"] = 3L;
            rate["EffectiveDate"] = new DateTime(2020, 1, 1);
            rate["Rate"] = 7.25;
            rate["Custom1"] = "fixed";
            writer[5, MLP2ObjectTypes.Rate] = rate;
            writer.Close();

            var reader = new phFileProvider(path);
            Assert.True(reader.Open());
            Assert.Equal(48, reader.MasterData.DefaultPaymentCount);
            Assert.Equal(UserAuthorityTypes.Advanced, reader.Permission);
            Assert.Equal("Employer", reader.LoadTextBuffer(MLP2ObjectTypes.Borrower, 1));
            Assert.Equal("Title papers", reader.LoadTextBuffer(MLP2ObjectTypes.ExtendedLoanNotes, 3));
            Assert.Equal(9.5, reader.MasterData.LoanTemplates["InitialRate"]);

            Assert.Equal("First Lending", reader[1, MLP2ObjectTypes.Lender]["Company"]);
            LoanObject readBorrower = reader[7, MLP2ObjectTypes.Borrower];
            Assert.Equal(new object[] { 7L, "Ann", "Lee", "Acme", new DateTime(1980, 5, 17) },
                new[] { readBorrower.ObjectID, readBorrower["FirstName"], readBorrower["LastName"], readBorrower["Custom1"], readBorrower["DOB"] });
            var readPicture = (Bitmap)readBorrower["Picture"];
            Assert.Equal(new Size(20, 10), readPicture.Size);
            Assert.Equal(Color.FromArgb(255, 255, 0, 0), readPicture.GetPixel(19, 9));

            var readLoan = (Loan)reader[3, MLP2ObjectTypes.Loan];
            Assert.Equal(new object[] { 1L, 7L, "00001234", 10000.0, 24, new DateTime(2020, 1, 31), DateTime.MinValue, new DateTime(2105, 1, 31), (byte)1, (byte)255 },
                new[] { readLoan["LenderID"], readLoan["Borrower1"], readLoan["AccountNumber"], readLoan["Principal"], readLoan["PaymentCount"],
                    readLoan["FirstPayment"], readLoan["CloseDate"], readLoan["MaturationDate"], readLoan["CompoundWithPayment"], readLoan["GracePeriod"] });
            Assert.Same(readLoan.GetType(), reader.SortSubindexRecords(MLP2ObjectTypes.Loan, 2, 7)[0].GetType());

            LoanObject[] payments = reader.SortSubindexRecords(MLP2ObjectTypes.Payment, 1, 3);
            Assert.Equal(new object[] { 10L, 425.5, new DateTime(2020, 1, 31), 11L, 450.25, new DateTime(2020, 2, 29) },
                new[] { payments[0].ObjectID, payments[0]["Amount"], payments[0]["DateApplied"], payments[1].ObjectID, payments[1]["Amount"], payments[1]["DateApplied"] });
            Assert.Equal(2, payments.Length);
            LoanObject readRate = Assert.Single(reader.SortSubindexRecords(MLP2ObjectTypes.Rate, 1, 3));
            Assert.Equal(new object[] { 3L, new DateTime(2020, 1, 1), 7.25, "fixed" },
                new[] { readRate["LoanID"], readRate["EffectiveDate"], readRate["Rate"], readRate["Custom1"] });
            Assert.Empty(reader.SortSubindexRecords(MLP2ObjectTypes.LateFee, 1, 3));
            reader.Close();
        }

        [Fact]
        public void BorrowersAndLendersSortByName()
        {
            var provider = new phFileProvider(path);
            Assert.True(provider.Open());
            provider[1, MLP2ObjectTypes.Borrower] = NewBorrower("Zed", "Adams");
            provider[2, MLP2ObjectTypes.Borrower] = NewBorrower("Ann", "Zorn");
            var lender = new MLP2Lender();
            lender["PayableTo"] = "Zeta Bank";
            provider[1, MLP2ObjectTypes.Lender] = lender;
            lender = new MLP2Lender();
            lender["Company"] = "Alpha Funds";
            provider[2, MLP2ObjectTypes.Lender] = lender;

            Assert.Equal(new[] { 2L, 1L }, Array.ConvertAll(provider.SortRecords(MLP2ObjectTypes.Borrower), b => b.ObjectID));
            Assert.Equal(new[] { 2L, 1L }, Array.ConvertAll(provider.SortRecords(MLP2ObjectTypes.Lender), b => b.ObjectID));
            provider.Close();
        }

        [Fact]
        public void FoundRecordIsGoneOnceDeleted()
        {
            var provider = new phFileProvider(path);
            Assert.True(provider.Open());
            var loan = new Loan();
            loan["AccountNumber"] = "A-1";
            provider[1, MLP2ObjectTypes.Loan] = loan;
            loan["AccountNumber"] = "A-2";
            provider[2, MLP2ObjectTypes.Loan] = loan;

            Assert.Equal(2L, Assert.Single(provider.FindRecords(MLP2ObjectTypes.Loan, "AccountNumber", "A-2")).ObjectID);
            provider.DeleteObject(2, MLP2ObjectTypes.Loan);
            provider.Close();
            Assert.True(provider.Open());
            Assert.Empty(provider.FindRecords(MLP2ObjectTypes.Loan, "AccountNumber", "A-2"));
            Assert.Null(provider[2, MLP2ObjectTypes.Loan]);
            Assert.Equal("A-1", provider[1, MLP2ObjectTypes.Loan]["AccountNumber"]);
            provider.Close();
        }

        [Fact]
        public void EveryRecordTypeReadsBack()
        {
            var provider = new phFileProvider(path);
            Assert.True(provider.Open());
            var types = new System.Collections.Generic.List<MLP2ObjectTypes>();
            foreach (MLP2ObjectTypes type in Enum.GetValues(typeof(MLP2ObjectTypes)))
            {
                LoanObject blank = provider.CreateObject(type);
                if (blank == null)
                    continue;
                blank[1] = blank.GetField(1).Type == MLP2BaseDataTypes.TextDataType ? (object)"first" : 1;
                provider[100 + (int)type, type] = blank;
                types.Add(type);
            }
            provider.Close();

            Assert.True(provider.Open());
            foreach (MLP2ObjectTypes type in types)
            {
                LoanObject record = provider[100 + (int)type, type];
                Assert.Equal(type, record.ObjectType);
                Assert.Equal(provider.CreateObject(type).GetType(), record.GetType());
                Assert.Equal(record.GetField(1).Type == MLP2BaseDataTypes.TextDataType ? "first" : "1", Convert.ToString(record[1]));
            }
            Assert.Equal(21, types.Count);
            provider.Close();
        }

        [Theory]
        [InlineData(0, 1)]
        [InlineData(3, 0)]
        public void DamagedFileIsRefused(int firstByteCut, int lastBytesCut)
        {
            var provider = new phFileProvider(path);
            Assert.True(provider.Open());
            provider[1, MLP2ObjectTypes.Payment] = Payment(3, new DateTime(2020, 1, 31), 400.0);
            provider.Close();
            byte[] bytes = File.ReadAllBytes(path);
            File.WriteAllBytes(path, bytes.Skip(firstByteCut).Take(bytes.Length - firstByteCut - lastBytesCut).ToArray());

            Assert.False(provider.Open());
            Assert.NotNull(provider.Output);
            Assert.Equal(System.Data.ConnectionState.Closed, provider.ConnectionState);
        }
    }
}
