namespace Customizer.ViewModels.Account
{
    /// <summary>
    /// Slides of the login window, in the order of its master transitioner.
    /// </summary>
    public enum MasterSlide
    {
        SignIn,
        CreateAccount,
        Progress,
        Message,
        ForgotPassword
    }

    /// <summary>
    /// Input slides of the sign in and create account pages, in transitioner order.
    /// </summary>
    public enum AccountInputSlide
    {
        Email,
        Password,
        Verify
    }
}
