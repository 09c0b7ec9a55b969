/*
 * A Slider subclass that looks up its own default style under the FillSlider type key, so a theme
 * can style it apart from plain sliders.
 */
using System.Windows;
using System.Windows.Controls;

namespace ixvevo.BRANEREX.UI.Controls
{
    public class FillSlider : Slider
    {
        static FillSlider()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FillSlider), new FrameworkPropertyMetadata(typeof(FillSlider)));
        }
    }
}
