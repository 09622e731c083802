/*
 * Bindable pair of a group name and a position. Unlike AppSetting and SettingsHelper, its setters
 * only raise change notification and never call setHasChanges, so edits here are not passed to it.
 */
namespace uTorrentNetClient.ModelDesign.Helper
{
    public class GroupMappingHelper : Base 
    {
        private string _groupName;
        private int _position;

        public string GroupName
        {
            get { return _groupName; }
            set
            {
                _groupName = value;
                SetNotifyPropertyChanged("GroupName");
                    
            }
        }

        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
                SetNotifyPropertyChanged("Position");
            }
        }
    }
}
