using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FendaFen.NACHA;
using Xunit;

namespace Moneylender.Tests.FendaFen
{
    public class AchFileTests
    {
        static AchTransaction Entry(AchDirection direction, decimal amount, string routing) => new AchTransaction
        {
            Direction = direction, Amount = amount, RoutingNumber = routing, AccountNumber = "12345",
            AccountType = AchAccountType.Checking, AccountHolderName = "ANN BORROWER", TransactionNumber = "L1",
        };

        static AchBatch Batch(params AchTransaction[] entries) => new AchBatch
        {
            CompanyName = "ACME LENDING", CompanyIdNumber = "1234567890", BatchDescription = "LOANS",
            BatchDescDate = new DateTime(2024, 3, 7), ODFINumber = "01100001", Transactions = entries.ToList(),
        };

        static long Cents(string line, int start, int length) => long.Parse(line.Substring(start, length));

        [Fact]
        public void RendersABalancedBlockedFile()
        {
            var file = new AchFile
            {
                OdfiRoutingNumber = "011000015", BankIssuedOriginNumber = "1234567890", OdfiName = "FIRST BANK",
                CompanyName = "ACME LENDING", ReferenceCode = "REF1",
                Batches = new List<AchBatch>
                {
                    Batch(Entry(AchDirection.Credit, 12.346m, "011000015"), Entry(AchDirection.Debit, 0.125m, "021000021")),
                    Batch(Entry(AchDirection.Credit, 0.125m, "011000015"), Entry(AchDirection.Credit, 0.125m, "011000015"),
                        Entry(AchDirection.Credit, 0.125m, "011000015")),
                },
            };

            string text = Encoding.ASCII.GetString(file.Render());
            Assert.EndsWith("\r\n", text);
            string[] lines = text.Substring(0, text.Length - 2).Split(new[] { "\r\n" }, StringSplitOptions.None);

            Assert.All(lines, l => Assert.Equal(94, l.Length));
            Assert.Equal(20, lines.Length);
            Assert.Equal("101 0110000151234567890", lines[0].Substring(0, 23));
            Assert.Equal("5200", lines[1].Substring(0, 4));
            Assert.Equal(new[] { "622", "627", "622", "622", "622" }, lines.Where(l => l[0] == '6').Select(l => l.Substring(0, 3)));
            Assert.Equal(5, lines.Where(l => l[0] == '6').Select(l => l.Substring(79)).Distinct().Count());

            string[] controls = lines.Where(l => l[0] == '8').ToArray();
            Assert.Equal("8200000002" + "0003200003" + "000000000012" + "000000001235", controls[0].Substring(0, 44));
            Assert.Equal("8200000003" + "0003300003" + "000000000000" + "000000000036", controls[1].Substring(0, 44));
            Assert.Equal("9000002000002" + "00000005" + "0006500006" + "000000000012" + "000000001271", lines[10].Substring(0, 55));
            Assert.All(lines.Skip(11), l => Assert.Equal(new string('9', 94), l));

            // Each total is the sum of the amounts written on its entries.
            long[] entryCents = lines.Where(l => l[0] == '6').Select(l => Cents(l, 29, 10)).ToArray();
            Assert.Equal(entryCents[0] + entryCents[2] + entryCents[3] + entryCents[4], Cents(lines[10], 43, 12));
            Assert.Equal(entryCents[1], Cents(lines[10], 31, 12));
        }
    }
}
