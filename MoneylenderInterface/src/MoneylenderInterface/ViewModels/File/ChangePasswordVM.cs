namespace MoneylenderInterface.ViewModels.File
{
    /// <summary>
    /// What the ChangePasswordDialog was told: the new password, or that the portfolio is to have
    /// none (the standard password).
    /// </summary>
    public class ChangePasswordVM
    {
        public string NewPassword { get; set; } = "";

        public bool NoPassword { get; set; }
    }
}
