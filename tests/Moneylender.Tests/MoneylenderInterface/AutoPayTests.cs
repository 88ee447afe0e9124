using System;
using System.Collections.Generic;
using MoneylenderEntities3.Records;
using Moneylender.Tests.MoneylenderEntities3;
using Xunit;
using AutoPayEnrollVM = global::MoneylenderInterface.Portfolio.AutoPayEnrollVM;
using Common = global::MoneylenderInterface.Common;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// AutoPay through its screens' view models, against the AutoPay stand-in the AutoPay tests start.
    /// </summary>
    [Collection("Portfolio files")]
    public sealed class AutoPayTests : IDisposable
    {
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly List<string> shown = new List<string>();

        public AutoPayTests()
        {
            global::Moneylender.Tests.AutoPayIntercom.EnrolledPortfolio.Server.AddMember("ui@example.com", "pw");
            Common.Prompt = (text, caption, askYesNo) => { shown.Add(text); return true; };
        }

        public void Dispose() => files.Dispose();

        [Fact]
        public void ThePortfolioIsEnrolledWithTheLendersAutoPayAccount()
        {
            var portfolio = files.Open("autopay-ui.mlp3");
            var vm = new AutoPayEnrollVM(portfolio) { EmailAddress = "ui@example.com", Password = "wrong" };
            bool closed = false;
            vm.DialogOK += (sender, e) => closed = true;

            vm.AutoPayCommand.Execute("EnrollPortfolio");
            Assert.StartsWith("Unknown Email/Password", shown[0]);
            Assert.False(vm.Enrolled || closed);

            vm.Password = "pw";
            vm.AutoPayCommand.Execute("EnrollPortfolio");
            Assert.Equal("AutoPay was successfully enabled on this portfolio.", shown[1]);
            Assert.True(vm.Enrolled && closed);
            Assert.True(portfolio.PortfolioSettings.EnableAutoPay);
            portfolio.Close();
        }
    }
}
