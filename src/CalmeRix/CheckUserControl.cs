using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CalmeRix
{
    public class CheckUserControl : UserControl
    {
        public static readonly DependencyProperty IsCheckedProperty;

        /// <summary>
        /// 静态构造函数设置其样式
        /// </summary>
        static CheckUserControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckUserControl), new FrameworkPropertyMetadata(typeof(CheckUserControl)));
            IsCheckedProperty = DependencyProperty.Register("IsOnChecked", typeof(bool), typeof(CheckUserControl), new UIPropertyMetadata((PropertyChangedCallback)null));
        }

        /// <summary>
        /// IsCheckedProperty
        /// </summary>
        [Description("IsOnChecked"), Category("Common Properties")]
        public bool? IsOnChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
    }
}
