using System.ComponentModel;
using System.Xml.Serialization;

namespace uTorrentNetClient.ModelDesign
{
    /// <summary>
    /// The Base containing basic Methods for Handling Fieldchanges
    /// </summary>
    public class Base : INotifyPropertyChanged
    {
        /// <summary>
        /// The PropertyChangedEventHandler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Löst das PropertyChanged-Ereigniss aus, <see cref="INotifyPropertyChanged"/>
        /// </summary>
        /// <param name="PropertyName">
        /// Der Name der Physikalischen Eigenschaft
        /// </param>
        public void SetNotifyPropertyChanged(string PropertyName)
        {
            // The event is null while nobody has subscribed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        private bool _hasChanges;

        /// <summary>
        /// Indicates if Values in any Property have Changed, 
        /// e.g. to Prompt for Save on Closing.
        /// Use SetHasChanges to Set This value and Notify Listeners.
        /// Or Set it Directly on False
        /// </summary>
        [XmlIgnore]
        public bool HasChanges
        {
            get
            {
                return _hasChanges;
            }
            // Private, so outside code clears it only through ResetChanges.
            private set
            {
                // Raises the notification on every assignment, even when the value stays the same.
                _hasChanges = value;
                SetNotifyPropertyChanged("HasChanges");
            }
        }

        /// <summary>
        /// Resets the Changes Field
        /// </summary>
        public void ResetChanges()
        {
            HasChanges = false;
        }


        /// <summary>
        /// Sets HasChanges to true if oldValue != newValue. 
        /// Also fires Notification of value change.
        /// Use this for Setters
        /// </summary>
        /// <param name="oldValue">The Value being Replaced</param>
        /// <param name="newValue">The Value replacing it</param>
        protected void setHasChanges(object oldValue, object newValue)
        {
            // Object.Equals treats two nulls, or equal boxed values such as two boxed 5s, as
            // unchanged. It never sets false, so a value changed and changed back keeps HasChanges
            // true.
            if (!Equals(oldValue, newValue))
            {
                HasChanges = true;
            }
        }
    }
}
