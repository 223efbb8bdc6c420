// Stand-in for the Extended WPF Toolkit's DecimalUpDown (Xceed.Wpf.Toolkit), which NuGet does not
// serve here. It holds only what the tool uses: a nullable decimal Value that a text box shows and
// edits. None of the rest of the toolkit is here.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class DecimalUpDown : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(decimal?), typeof(DecimalUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public decimal? Value
        {
            get { return (decimal?)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        public DecimalUpDown()
        {
            // The text box writes back when it loses focus; text that is no number leaves Value as it is.
            var box = new TextBox();
            box.SetBinding(TextBox.TextProperty, new Binding("Value") { Source = this, TargetNullValue = "" });
            this.Content = box;
        }
    }
}
