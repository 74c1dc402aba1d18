using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ValneTia.GUI
{
    /// <summary>
    /// The add-in's task pane. Its buttons pass to the ValnetiaViewModel in the DataContext.
    /// </summary>
    public partial class ValnetiaPane : UserControl
    {
        /// <summary>
        /// Visible when the bound view name is the parameter.
        /// </summary>
        public static readonly IValueConverter OnView = new Converter((value, parameter) => Equals(value, parameter) ? Visibility.Visible : Visibility.Collapsed);

        /// <summary>
        /// Hidden while the bound flag is true.
        /// </summary>
        public static readonly IValueConverter NotWhile = new Converter((value, parameter) => Equals(value, true) ? Visibility.Collapsed : Visibility.Visible);

        /// <summary>
        /// True when no error is shown.
        /// </summary>
        public static readonly IValueConverter NoError = new Converter((value, parameter) => value == null);

        public ValnetiaPane()
        {
            InitializeComponent();
        }

        private void Create_Click(object sender, RoutedEventArgs e)
        {
            ((ValnetiaViewModel)DataContext).maybeCreateTask();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            ((ValnetiaViewModel)DataContext).refreshData();
        }

        private class Converter : IValueConverter
        {
            private readonly Func<object, object, object> convert;

            public Converter(Func<object, object, object> convertIn)
            {
                convert = convertIn;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return convert(value, parameter);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
