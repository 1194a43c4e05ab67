/*
 * Main window view model that owns one Entity Framework context for its lifetime and exposes the
 * feeds and the selected feed's items to the view. The first read of FeedSource or FeedItemSource
 * builds both collection views; moving the current feed rebinds the item view, and the current
 * item is marked read and saved at once. Add, refresh and delete are lazily created commands that
 * change the context and save. Dispose releases the context.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Windows.Data;
using System.ComponentModel;
using System.ServiceModel.Syndication;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows.Input;

namespace GUI {
    class MainViewModel : IDisposable, INotifyPropertyChanged {
        /// <summary>
        /// Created with the view model and released by Dispose; saves after Dispose throw.
        /// </summary>
        DatabaseContainer db;
        #region INotifyPropertyChangedImp
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region properties
        public CollectionViewSource _feedItemSource;
        /// <summary>
        /// Either getter triggers GetMasterEntityCollection, which sets both fields, so the first
        /// binding read loads the data for both.
        /// </summary>
        public CollectionViewSource FeedItemSource {
            get {
                if(_feedItemSource == null) {
                    GetMasterEntityCollection();
                }
                return _feedItemSource;
            }
        }
        FeedItem _currentFeedItem;
        public FeedItem CurrentFeedItem {
            get { return _currentFeedItem; }
            set { _currentFeedItem = value; this.NotifyPropertyChanged("CurrentFeedItem"); }
        }
        private CollectionViewSource _feedSource;
        public CollectionViewSource FeedSource {
            get {
                if(_feedSource == null) {
                    GetMasterEntityCollection();
                }
                return _feedSource;
            }
        }
        ICommand _deleteSelectedFeed;
        public ICommand DeleteSelectedFeed {
            get {
                if(_deleteSelectedFeed == null) {
                    // The command parameter is ignored; the view's current feed is deleted.
                    _deleteSelectedFeed = new DelegateCommand(x => {
                        DeleteFeed();
                    });
                }
                return _deleteSelectedFeed;
            }
        }
       ICommand _refreshFeeds;
        public ICommand RefreshFeeds {
            get {
                if(_refreshFeeds == null) {
                    // Returns as soon as UpdateAllFeedsAsync reaches its first await, since an
                    // async void method can't be awaited.
                    _refreshFeeds = new DelegateCommand(x => {
                        UpdateAllFeedsAsync();
                    });
                }
                return _refreshFeeds;
            }
        }
        ICommand _addFeed;
        public ICommand AddFeed {
            get {
                if (_addFeed == null) {
                    _addFeed = new DelegateCommand(x => {
                        CreateFeed(x);
                    });
                }
                return _addFeed;
            }
        }
        #endregion
        public MainViewModel() {
            db = new DatabaseContainer();
        }
        public void Dispose() {
            db.Dispose();
        }

        #region props
        public void NotifyPropertyChanged(string propertyName) {
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private void GetMasterEntityCollection() {
            _feedItemSource = new CollectionViewSource();
            _feedSource = new CollectionViewSource();
            // Load() fills Local, an observable collection that tracks later adds and removes, so
            // the feed list follows CreateFeed and RemoveFeed. The items are loaded with the feeds,
            // so that UpdateFeed's threads never load them through the context.
            db.FeedSet.Include(f => f.FeedItem).Load();
            _feedSource.Source = db.FeedSet.Local;
            // Runs on every change of feed selection; when there is no current feed, the item view
            // keeps the previous feed's items.
            _feedSource.View.CurrentChanged += delegate (object x, EventArgs y) {

                var f = _feedSource.View.CurrentItem as Feed;

                if (f != null) {
                    // Assigning Source gives the item view a new View, which is why the
                    // CurrentChanged handler below attaches to it afterward.
                    _feedItemSource.Source = f.FeedItem;
                    // Makes whatever item the new view starts on current; for a feed with no
                    // items, CurrentFeedItem becomes null and nothing is saved.
                    SetCurrentFeedItem();

                    if (_feedItemSource.View != null)
                        _feedItemSource.View.CurrentChanged += delegate (object x1, EventArgs y1) {
                            FeedItem fi = _feedItemSource.View.CurrentItem as FeedItem;

                            if (fi != null) {
                                SetCurrentFeedItem();
                            }
                        };

                }
            };
            _feedSource.View.Refresh();
        }

        void SetCurrentFeedItem() {
            CurrentFeedItem = _feedItemSource.View.CurrentItem as FeedItem;
            if (CurrentFeedItem != null) {
                MarkRead(CurrentFeedItem);
            }
        }

        private void CreateFeed(object url) {
            string link = url as string;
            if (link != null) {
                CreateFeed(link);
            }
        }


        /// <summary>
        /// tries to parse the url and adds a new feed from it
        /// </summary>
        private void CreateFeed(string url) {

            // GetFeedInformation catches its own errors, so an unreachable or non-feed url still
            // yields a feed whose title is the url, and that feed is saved.
            var feed = FeedHandler.GetFeedInformation(url);

            db.FeedSet.Add(feed);
            db.SaveChanges();

        }

        /// <summary>
        /// removes a feed and its items
        /// </summary>
        private void RemoveFeed(Feed feed) {
            // Items are marked deleted with the feed so that one SaveChanges removes both;
            // deleting the feed alone would leave items whose FeedId points at no feed.
            db.FeedItemSet.RemoveRange(feed.FeedItem);
            db.FeedSet.Remove(feed);
            db.SaveChanges();
        }

        /// <summary>
        /// updates all feeds and gets newer feed items
        /// </summary>
        private async void UpdateAllFeedsAsync() {
            var tasks = new List<Task>();
            // Iterates the DbSet, which queries the database rather than Local; the feeds and their
            // items are tracked already, so only this thread uses the context.
            foreach (var feed in db.FeedSet) {
                // Cleared in the continuation, which runs however the update ends; Unread is
                // raised there because new items change the computed count.
                feed.Updating = true;
                var t = FeedHandler.UpdateFeedAsync(feed).ContinueWith(
                    x => {
                        feed.Updating = false;
                        feed.NotifyPropertyChanged("Unread");
                    }
                );
                tasks.Add(t);
            }
            // Saving waits for every feed, so all new items reach the database in one SaveChanges.
            await Task.WhenAll(tasks.ToArray());
            if (_feedItemSource != null && _feedItemSource.View != null) this._feedItemSource.View.Refresh();
            db.SaveChanges();
        }

        /// <summary>
        /// marks a feed item read
        /// </summary>
        private void MarkRead(FeedItem fi) {
            fi.Read = true;
            fi.NotifyPropertyChanged("Read");
            // Raised on the parent feed because Unread is counted from its items and has no stored
            // value to change.
            fi.Feed.NotifyPropertyChanged("Unread");
            db.SaveChanges();


        }

        /// <summary>
        /// removes the selected feed
        /// </summary>
        void DeleteFeed() {
            // Nothing happens when no feed is selected.
            var f = _feedSource.View.CurrentItem as Feed;
            if (f != null) {
                RemoveFeed(f);
            }

        }



    }
}
