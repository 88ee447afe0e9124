using System;
using System.Collections.Generic;
using System.Linq;
using IRS_FIRE;
using Xunit;

namespace Moneylender.Tests.IRSFIRE
{
    public class FireFileTests
    {
        private static T_TransmitterControl Transmitter() => new T_TransmitterControl
        {
            PaymentYear = 2023, TransmittersTIN = "123456789", TransmitterControlCode = "ABC12", TestFile = true,
            TransmitterName = "Lender Services", CompanyName = "Lender Services", CompanyAddress = "1 Bank St",
            CompanyCity = "Albany", CompanyState = "NY", CompanyZip = "12207", ContactName = "Ann Clerk",
            ContactPhone = "5185550100", ContactEmail = "ann@lender.test"
        };

        private static A_Payer Payer(DataRecord form, ReturnTypes type) => new A_Payer
        {
            TIN = "987654321", Namecontrol = "LEND", ReturnType = type, AmountInfo = form, FirstPayerName = "Lender LLC",
            PayerShippingAddress = "1 Bank St", PayerCity = "Albany", PayerState = "NY", PayerZip = "12207", PayerPhone = "5185550100"
        };

        private static B_1099B Payee(string name, string tin, DataRecord amounts) => new B_1099B
        {
            NameControl = name.Substring(0, 4).ToUpper(), TinType = TinType.Personal, TaxpayerID = tin, AccountNumber = "LN-" + tin.Substring(5),
            Amounts = amounts, FirstPayeeName = name, PayeeAddress = "5 Elm St", PayeeCity = "Troy", PayeeState = "NY", PayeeZip = "12180"
        };

        private static string[] Records(string fire)
        {
            Assert.EndsWith("\r\n", fire);
            var records = fire.Substring(0, fire.Length - 2).Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.All(records, r => Assert.Equal(748, r.Length));
            return records;
        }

        // 1-based position and length, as the IRS layout gives them.
        private static string At(string record, int position, int length) => record.Substring(position - 1, length);

        [Fact]
        public void Form1098FileHasEveryRecordInPlace()
        {
            var payer = Payer(new Form1098(), ReturnTypes.Form_1098);
            payer.Payees.Add(Payee("Smith John", "111223333", new Form1098 { Interest = 1234.567, Points = 100, MortgageInsurance = 50.5, MortgagePrincipal = 150000, OriginationDate = new DateTime(2019, 3, 5), PropertyCount = 1 }));
            payer.Payees.Add(Payee("Jones Mary", "444556666", new Form1098 { Interest = 800.25, Refund = 12, MortgagePrincipal = 90000, OriginationDate = new DateTime(2020, 7, 1) }));
            payer.Payees.Add(Payee("Brown Lee", "777889999", new Form1098 { Interest = 10, PropertySameAddress = true }));

            var r = Records(FixedLengthCommon.FIRE(Transmitter(), new List<A_Payer> { payer }));

            Assert.Equal("TABBBCF", string.Concat(r.Select(x => x[0])));
            Assert.Equal(new[] { "00000001", "00000002", "00000003", "00000004", "00000005", "00000006", "00000007" }, r.Select(x => At(x, 500, 8)));

            // T: year, TIN, control code, test flag, names, payee count, contact, vendor indicator.
            Assert.Equal("2023", At(r[0], 2, 4));
            Assert.Equal("123456789ABC12", At(r[0], 7, 14));
            Assert.Equal("T", At(r[0], 28, 1));
            Assert.Equal("Lender Services", At(r[0], 30, 40).TrimEnd());
            Assert.Equal("Albany", At(r[0], 230, 40).TrimEnd());
            Assert.Equal("NY12207", At(r[0], 270, 9).TrimEnd());
            Assert.Equal("00000003", At(r[0], 296, 8));
            Assert.Equal("Ann Clerk", At(r[0], 304, 40).TrimEnd());
            Assert.Equal("ann@lender.test", At(r[0], 359, 50).TrimEnd());
            Assert.Equal("I", At(r[0], 518, 1));

            // A: return type 3 with amount codes 1-6, then the payer's name and address.
            Assert.Equal("A2023", At(r[1], 1, 5));
            Assert.Equal("987654321LEND", At(r[1], 12, 13));
            Assert.Equal("3 123456", At(r[1], 26, 8));
            Assert.Equal(new string(' ', 12 + 6), At(r[1], 34, 18));
            Assert.Equal("Lender LLC", At(r[1], 53, 40).TrimEnd());
            Assert.Equal("0", At(r[1], 133, 1));
            Assert.Equal("1 Bank St", At(r[1], 134, 40).TrimEnd());
            Assert.Equal("5185550100", At(r[1], 225, 15).TrimEnd());

            // B: TIN, account, amounts in cents cut toward zero, names, address, form 1098 part.
            Assert.Equal("B2023 SMIT2111223333LN-3333", At(r[2], 1, 27));
            Assert.Equal("000000123456", At(r[2], 55, 12));
            Assert.Equal("000000010000", At(r[2], 67, 12));
            Assert.Equal("000000005050", At(r[2], 91, 12));
            Assert.Equal("000015000000", At(r[2], 115, 12));
            Assert.Equal("Smith John", At(r[2], 288, 40).TrimEnd());
            Assert.Equal("5 Elm St", At(r[2], 368, 40).TrimEnd());
            Assert.Equal("Troy", At(r[2], 448, 40).TrimEnd());
            Assert.Equal("NY12180", At(r[2], 488, 11).TrimEnd());
            Assert.Equal("20190305 ", At(r[2], 544, 9));
            Assert.Equal("0001", At(r[2], 670, 4));
            Assert.Equal("000000001200", At(r[3], 79, 12));
            Assert.Equal("1", At(r[4], 552, 1));

            // C: payee count and totals summed from the B records, 18 digits a slot.
            Assert.Equal("C00000003", At(r[5], 1, 9));
            Assert.Equal(new[] { 123456L + 80025 + 1000, 10000, 1200, 5050, 0, 24000000, 0 },
                Enumerable.Range(0, 7).Select(i => long.Parse(At(r[5], 16 + 18 * i, 18))));

            // F: payer and payee counts.
            Assert.Equal("F00000001" + new string('0', 21), At(r[6], 1, 30));
            Assert.Equal("00000003", At(r[6], 50, 8));
        }

        [Fact]
        public void Form1098EFileTotalsAndCountsEachPayer()
        {
            var first = Payer(new Form1098E(), ReturnTypes.Form_1098_E);
            first.Payees.Add(Payee("Young Amy", "121212121", new Form1098E { Interest = 612.34, OriginationCapitalizationNotIncludedIndicator = true }));
            first.Payees.Add(Payee("Stone Bo", "343434343", new Form1098E { Interest = 1000 }));
            var second = Payer(new Form1098E(), ReturnTypes.Form_1098_E);
            second.Payees.Add(Payee("Grant Cy", "565656565", new Form1098E { Interest = 25.5 }));

            var r = Records(FixedLengthCommon.FIRE(Transmitter(), new List<A_Payer> { first, second }));

            Assert.Equal("TABBCABCF", string.Concat(r.Select(x => x[0])));
            Assert.Equal(Enumerable.Range(1, 9).Select(i => i.ToString("00000000")), r.Select(x => At(x, 500, 8)));
            Assert.Equal("00000003", At(r[0], 296, 8));
            Assert.Equal("2 1" + new string(' ', 17 + 6), At(r[1], 26, 26));
            Assert.Equal("000000061234" + string.Concat(Enumerable.Repeat("000000000000", 17)), At(r[2], 55, 216));
            Assert.Equal("   1", At(r[2], 544, 4));
            Assert.Equal(" ", At(r[3], 547, 1));
            Assert.Equal("C00000002", At(r[4], 1, 9));
            Assert.Equal((61234 + 100000).ToString("D18"), At(r[4], 16, 18));
            Assert.Equal(new string('0', 18 * 17), At(r[4], 34, 18 * 17));
            Assert.Equal("C00000001", At(r[7], 1, 9));
            Assert.Equal(2550.ToString("D18"), At(r[7], 16, 18));
            Assert.Equal("F00000002", At(r[8], 1, 9));
            Assert.Equal("00000003", At(r[8], 50, 8));
        }

        [Fact]
        public void PayeeWithMissingTinIsBlankedInPlace()
        {
            var payer = Payer(new Form1098(), ReturnTypes.Form_1098);
            var payee = Payee("Smith John", "111223333", new Form1098 { Interest = 5 });
            payee.TaxpayerID = null;
            payee.TINBlanked = true;
            payer.Payees.Add(payee);

            var r = Records(FixedLengthCommon.FIRE(Transmitter(), new List<A_Payer> { payer }));

            Assert.Equal("B2023 SMIT" + new string(' ', 10) + "LN-3333", At(r[2], 1, 27));
            Assert.Equal("000000000500", At(r[2], 55, 12));
            Assert.Equal("Smith John", At(r[2], 288, 40).TrimEnd());
        }
    }
}
