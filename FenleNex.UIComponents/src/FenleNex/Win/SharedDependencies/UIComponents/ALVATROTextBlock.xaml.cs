/*
 * A TextBlock subclass whose look comes only from its XAML.
 */
using System.Windows.Controls;

namespace FenleNex.Win.SharedDependencies.UIComponents
{
    /// <summary>
    /// Interaction logic for ALVATROTextBlock.xaml
    /// </summary>
    public partial class ALVATROTextBlock : TextBlock
    {
        public ALVATROTextBlock()
        {
            InitializeComponent();
        }
    }
}
