// By hand, what the XAML compiler would generate from MainPage.xaml (there is no XAML compiler here):
// the named DrawingSurfaceBackgroundGrid.
using System.Windows.Controls;

namespace SharpDXApp
{
    public partial class MainPage
    {
        internal DrawingSurfaceBackgroundGrid DrawingSurface;

        private void InitializeComponent()
        {
            DrawingSurface = new DrawingSurfaceBackgroundGrid();
        }
    }
}
