/*
 * Empty user control: its constructor only loads its XAML, which declares no content, through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Resources;

namespace CookingCenter.MainLayoutControls
{
    public partial class MediumLayout : UserControl
    {
        /// <summary>
        /// The constructor
        /// </summary>
        public MediumLayout()
        {
            InitializeComponent();
        }
    }
}
