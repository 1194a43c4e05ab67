/*
 * Dialog that takes a feed url: Add runs the AddFeed command of the MainViewModel set as its
 * DataContext with the text box's text and then closes, and Cancel only closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace GUI
{
    /// <summary>
    /// Interaction logic for AddFeed.xaml
    /// </summary>
    public partial class AddFeed : Window
    {
        public AddFeed()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel viewModel = (MainViewModel)DataContext;
            viewModel.AddFeed.Execute(UrlTextBox.Text);
            this.Close();
        }
    }
}
