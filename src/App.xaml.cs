using System.Windows;

namespace NFS16_Cinematic_Tools
{
    public partial class App : Application
    {
    }
}
