/*
 * Three fixed text pages built on TextPage; maintenance and update pass false as the third
 * argument, while password recovery keeps TextPage's default.
 */
using Expand.Views;

namespace Expand
{
    public class MaintenancePage : TextPage
    {
        public MaintenancePage() : base("Maintenance", "Expand is down for maintenance. Please try again later.", false) { }
    }

    public class UpdatePage : TextPage
    {
        public UpdatePage() : base("Update", "A new version of Expand is available. Please update the app to keep playing.", false) { }
    }

    public class PasswordRecoveryPage : TextPage
    {
        public PasswordRecoveryPage() : base("Forgot password?", "To reset your password, contact support from the phone number you registered with.") { }
    }
}
