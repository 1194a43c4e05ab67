/*
 * Entity for a subscribed feed and its items, raising change notifications for the view's Updating
 * and Unread bindings; Unread is counted from the items on each read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GUI {
    public partial class Feed : INotifyPropertyChanged {
        #region ctor
        /// <summary>
        /// Starts with an empty item set, so counting and adding items work before anything is
        /// loaded.
        /// </summary>
        public Feed() {
            FeedItem = new HashSet<FeedItem>();
        }
        #endregion



        #region EF data members

        public int Id { get; set; }
        public string Title { get; set; }
        public string URL { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public string Favicon { get; set; }

        public virtual ICollection<FeedItem> FeedItem { get; set; }
        #endregion

        #region INotifyPropertyChangedImp
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers name the property; MainViewModel raises Unread this way after items change,
        /// because the count is computed rather than stored.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region other props
        public bool Updating {
            get { return _Updating; }
            set {
                _Updating = value;
                NotifyPropertyChanged("Updating"); //notifies the view of the updating state
            }
        }
        public Int32 Unread {
            // Example: three items with one read gives 2.
            get { return FeedItem.Count(x => (!x.Read)); }
            set {
                _Unread = value;
                NotifyPropertyChanged("Unread"); //notifies to the view the unread feed
            }
        }
        #endregion
        #region bool backup
        private bool _Updating;
        #endregion
        private Int32 _Unread;
    }
}
