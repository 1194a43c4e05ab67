/*
 * Runs a WPF main window with a list of feeds, a list of feed items, and a browser control that
 * shows the selected item's summary as HTML. The constructor registers a database initializer,
 * builds the window and sets a view model as the data context, which the add-feed dialog then
 * shares. The left and right arrow keys move keyboard focus between the two lists. Clicking an
 * item column header sorts the items through their default collection view and keeps the header
 * and direction in two fields, so a second click on the same header reverses the order. The feed
 * list is sorted by title once the window has loaded.
 */
using System;
using System.Linq;
using System.Data.Entity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.ComponentModel;
using Ganss.Xss;

namespace GUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Header that last sorted the item list, null before the first header click; it decides
        /// whether a click toggles direction and whose arrow must be cleared.
        /// </summary>
        private GridViewColumnHeader feedItemListCurrentSelection;

        private ListSortDirection feedItemListSortDirection;

        public MainWindow()
        {
            // Registered before the view model is created, so it is in place before the context
            // can first be used.
            Database.SetInitializer<DatabaseContainer>(new CreateDatabaseIfNotExists<DatabaseContainer>());
            InitializeComponent();
            DataContext = new MainViewModel();
        }

        private void FeedItemsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FeedItem curItem = (FeedItem)FeedItemsList.SelectedItem;
            if (curItem != null && !string.IsNullOrEmpty(curItem.Summary))
            {
                // The summary comes from the feed, so scripts and active markup are taken out first.
                FeedItemContent.NavigateToString(string.Format("<HTML><HEAD><meta http-equiv='Content-Type' content='text/html;charset=UTF-8'></HEAD><BODY>{0}</BODY></HTML>", new HtmlSanitizer().Sanitize(curItem.Summary)));
            }
            else
            {
                // Blanks the browser when the selection is cleared or the item has no summary.
                FeedItemContent.Source = null;
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            AddFeed addfeedscherm = new AddFeed();
            // Passing this window's data context makes the dialog work on the same view model
            // instance.
            addfeedscherm.DataContext = DataContext;
            addfeedscherm.ShowDialog();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                    if (FeedList.Items.IsEmpty == false)
                    {
                        // Marking the key handled in the preview stage keeps the focused control
                        // from also treating the arrow as its own navigation.
                        e.Handled = true;
                        // With nothing selected, SelectedIndex is -1, so Max turns it into 0 and
                        // the first entry is selected.
                        int currentIndex = Math.Max(FeedList.SelectedIndex, 0);
                        FeedList.SelectedIndex = currentIndex;
                        var item = FeedList.ItemContainerGenerator.ContainerFromIndex(currentIndex) as IInputElement;
                        Keyboard.Focus(item);
                    }
                    break;
                case Key.Right:
                    if (FeedItemsList.Items.IsEmpty == false)
                    {
                        e.Handled = true;
                        int currentIndex = Math.Max(FeedItemsList.SelectedIndex, 0);
                        FeedItemsList.SelectedIndex = currentIndex;
                        var item = FeedItemsList.ItemContainerGenerator.ContainerFromIndex(currentIndex) as IInputElement;
                        Keyboard.Focus(item);
                        // Called directly because assigning the same index raises no
                        // SelectionChanged, so the summary is rendered even when the selection did
                        // not change.
                        FeedItemsList_SelectionChanged(null, null);
                    }
                    break;
            }
        }

        private void FeedItemList_HeaderClicked(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader clickedHeader = e.OriginalSource as GridViewColumnHeader;
            // The padding header fills the space after the last column and has no column to sort
            // by.
            if (clickedHeader != null && clickedHeader.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection Direction;

                // For example, a first click on a header sorts ascending, a second click on it
                // sorts descending, and a click on another header starts again at ascending.
                if (clickedHeader != feedItemListCurrentSelection)
                {
                    Direction = ListSortDirection.Ascending;
                }
                else
                {
                    if (feedItemListSortDirection == ListSortDirection.Ascending)
                    {
                        Direction = ListSortDirection.Descending;
                    }
                    else
                    {
                        Direction = ListSortDirection.Ascending;
                    }
                }

                // The property name to sort by is taken from the path of the column's display
                // binding.
                Binding b = clickedHeader.Column.DisplayMemberBinding as Binding;
                string sortBy = b.Path.Path;

                // Sort the items
                Sort(sortBy, Direction);

                if (Direction == ListSortDirection.Ascending)
                {
                    clickedHeader.Column.HeaderTemplate = Resources["HeaderArrowUp"] as DataTemplate;
                }
                else
                {
                    clickedHeader.Column.HeaderTemplate = Resources["HeaderArrowDown"] as DataTemplate;
                }

                // Remove arrow from previously sorted header
                if (feedItemListCurrentSelection != null && feedItemListCurrentSelection != clickedHeader)
                {
                    feedItemListCurrentSelection.Column.HeaderTemplate = null;
                }


                // Saved only after sorting, so the next click compares against this header and
                // direction.
                feedItemListCurrentSelection = clickedHeader;
                feedItemListSortDirection = Direction;
            }
        }

        private void Sort(string sortBy, ListSortDirection direction)
        {
            ICollectionView dataView = CollectionViewSource.GetDefaultView(FeedItemsList.ItemsSource);

            // Clearing first keeps a single sort key, so an earlier column's order does not linger
            // as a primary key.
            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        private void MainWndw_Loaded(object sender, RoutedEventArgs e)
        {
            // Unlike Sort, this adds to the existing descriptions without clearing them.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(FeedList.ItemsSource);

            SortDescription sd = new SortDescription("Title", ListSortDirection.Ascending);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }
    }
}
