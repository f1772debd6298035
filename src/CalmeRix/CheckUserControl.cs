/*
 * A UserControl that takes its default template from a theme style keyed by its own type. It
 * exposes IsOnChecked as a dependency property so the state can be bound and styled in XAML.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CalmeRix
{
    public class CheckUserControl : UserControl
    {
        public static readonly DependencyProperty IsOnCheckedProperty;

        /// <summary>
        /// 静态构造函数设置其样式
        /// </summary>
        static CheckUserControl()
        {
            // Overriding the default style key makes WPF look up the style for CheckUserControl
            // instead of UserControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckUserControl), new FrameworkPropertyMetadata(typeof(CheckUserControl)));
            IsOnCheckedProperty = DependencyProperty.Register("IsOnChecked", typeof(bool), typeof(CheckUserControl), new UIPropertyMetadata(null));
        }

        /// <summary>
        /// IsOnCheckedProperty
        /// </summary>
        [Description("IsOnChecked"), Category("Common Properties")]
        public bool? IsOnChecked
        {
            get { return (bool)GetValue(IsOnCheckedProperty); }
            set { SetValue(IsOnCheckedProperty, value); }
        }
    }
}
