using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Moneylender.Tests.Moneylender2
{
    public class PasswordFormTests
    {
        [Fact]
        public void PasswordFormReturnsTheTypedPassword()
        {
            DialogResult result = DialogResult.None;
            string password = null;
            var thread = new Thread(() =>
            {
                using (var form = new frmPassword())
                {
                    // Without a window manager the form gets no keyboard focus, so the text goes
                    // into the box as typing would put it, and Enter presses the accept button.
                    form.Shown += (sender, e) =>
                    {
                        form.Controls["txtPassword"].Text = "s3cret";
                        ((Button)form.AcceptButton).PerformClick();
                    };
                    result = form.ShowDialog();
                    password = form.Password;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(30000));
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("s3cret", password);
        }
    }
}
