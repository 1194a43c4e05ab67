/*
 * Entity for one feed entry, linked to its Feed by FeedId, with a Read flag that starts false;
 * change notifications are raised by callers.
 */
using System;
using System.ComponentModel;

namespace GUI {
    public partial class FeedItem :  INotifyPropertyChanged  {

        public FeedItem() {
            Read = false;
        }

        #region EF data members

        public int Id { get; set; }
        /// <summary>
        /// Holds the syndication item id, which keeps repeated updates from adding the same entry
        /// twice.
        /// </summary>
        public string OriginalID { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public System.DateTime PublishDate { get; set; }


        public virtual Feed Feed { get; set; }
        public int FeedId { get; set; }
        public bool Read { get; set; }

        #endregion

        #region INotifyPropertyChangedImp
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }


}
