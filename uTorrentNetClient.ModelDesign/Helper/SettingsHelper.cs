/*
 * One editable setting row identified by Key, with a display name, a value type, a position and an
 * optional converter; it defaults to ConverterType.Kein and position 0.
 */
using uTorrentNetClient.ModelDesign.OptionalConverter;

namespace uTorrentNetClient.ModelDesign.Helper
{
    public class SettingsHelper : Base
    {
        public SettingsHelper()
        {
            Converter = ConverterType.Kein;
            Position = 0;
        }
        private object _value;

        public string Key { get; set; }
        public string Name { get; set; }

        public object Value
        {
            get { return _value; }
            set
            {
                // Only Value reports to setHasChanges and raises notification; the other
                // properties change silently.
                setHasChanges(_value, value);
                _value = value;
                SetNotifyPropertyChanged("Value");
            }
        }

        public SettingsValueType ValueType { get; set; }

        public int Position { get; set; }
        public ConverterType Converter { get; set; }

        

    }
   
}
