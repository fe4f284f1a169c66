// By hand, what the XAML compiler would generate from App.xaml (there is no XAML compiler here):
// the PhoneApplicationService lifetime object with its four handlers.
using Microsoft.Phone.Shell;

namespace SharpDXApp
{
    public partial class App
    {
        private void InitializeComponent()
        {
            PhoneApplicationService service = new PhoneApplicationService();
            service.Launching += Application_Launching;
            service.Closing += Application_Closing;
            service.Activated += Application_Activated;
            service.Deactivated += Application_Deactivated;
        }
    }
}
