/*
 * Code-behind that only loads the markup of an empty grid layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace CookingCenter.MainLayoutControls
{
   /// <summary>
   /// Interaction logic for SmallLayout.xaml
   /// </summary>
   public partial class SmallLayout : UserControl
   {
      public SmallLayout()
      {
         InitializeComponent();
      }
   }
}
