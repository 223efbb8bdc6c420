using System.Windows;
using System.Windows.Controls;

namespace NFS16_Cinematic_Tools
{
    public partial class MainWindow : Window
    {
        // The simple and sprite depth-of-field sets that CommParser stores; the shared controls show one of them.
        public decimal dof_simple_maxBlur, dof_simple_nearStart, dof_simple_nearEnd, dof_simple_farStart, dof_simple_farEnd;

        public decimal dof_sprite_maxBlur, dof_sprite_nearStart, dof_sprite_nearEnd, dof_sprite_farStart, dof_sprite_farEnd;

        // Its receiver serves NFSMessageSender and its sender greets the game's NFSCommandReceiver.
        internal readonly CommPipe Pipe;

        public MainWindow()
        {
            this.InitializeComponent();
            this.Pipe = new CommPipe(this);
        }

        // Index 0 selects the simple set. Any other index selects the sprite set.
        private void dof_dofType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool simple = this.dof_dofType.SelectedIndex == 0;
            this.dof_maxBlur.Value = simple ? this.dof_simple_maxBlur : this.dof_sprite_maxBlur;
            this.dof_nearStart.Value = simple ? this.dof_simple_nearStart : this.dof_sprite_nearStart;
            this.dof_nearEnd.Value = simple ? this.dof_simple_nearEnd : this.dof_sprite_nearEnd;
            this.dof_farStart.Value = simple ? this.dof_simple_farStart : this.dof_sprite_farStart;
            this.dof_farEnd.Value = simple ? this.dof_simple_farEnd : this.dof_sprite_farEnd;
        }
    }
}
