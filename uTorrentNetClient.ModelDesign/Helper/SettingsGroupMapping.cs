using System;

namespace uTorrentNetClient.ModelDesign.Helper
{
    /// <summary>
    /// Gruppen Einstellungen
    /// </summary>
    public class SettingsGroupMapping : Base
    {
        /// <summary>
        /// Parameterless constructor for binding or XML loading; only Hide is set, so every other
        /// field keeps its default until assigned.
        /// </summary>
        public SettingsGroupMapping()
        {
            this.Hide = false;
        }

        /// <summary>
        /// Initialisiert eine neue Objekt von der SettingsGruopMapping
        /// </summary>
        public SettingsGroupMapping(string group, int groupPosition, string key, int position, string name, bool hide, OptionalConverter.ConverterType converter,  SettingsValueType valueType)
        {
            // Each assignment goes through the property setter, so one change notification fires
            // per field during construction.
            this.Group = group;
            this.GroupPosition = groupPosition;
            this.Key = key;
            this.Position = position;
            this.Name = name;
            // Hide marks a setting that should stay out of the settings view.
            this.Hide = hide;
            this.Converter = converter;
            this.ValueType = valueType;
        }

        /// <summary>
        /// Gruppe
        /// </summary>
        private string _group;

        /// <summary>
        /// Position der Gruppe
        /// </summary>
        private int _groupPosition;

        /// <summary>
        /// Eigenschaft
        /// </summary>
        private string _key;

        /// <summary>
        /// Position in der Gruppe
        /// </summary>
        private int _position;

        /// <summary>
        /// Anzeigename
        /// </summary>
        private string _name;

        /// <summary>
        /// Soll diese Eigenschaft versteckt sein
        /// </summary>
        private bool _hide;

        /// <summary>
        /// Konverter des Wertes
        /// </summary>
        private OptionalConverter.ConverterType _converter;

        /// <summary>
        /// Datentyp des Wertes der Eigenschaft
        /// </summary>
        private SettingsValueType _valueType;

        /// <summary>
        /// Gruppe
        /// </summary>
        public string Group
        {
            get { return _group; }
            // Every setter raises a change notice even when the value is unchanged, so bound views
            // refresh on each assignment.
            set { _group = value;
            SetNotifyPropertyChanged("Group");
            }
        }

        /// <summary>
        /// Position der Gruppe
        /// </summary>
        public int GroupPosition
        {
            get { return _groupPosition; }
            // GroupPosition orders whole groups, while Position orders entries within one group.
            set { _groupPosition = value;
            SetNotifyPropertyChanged("GroupPosition");
            }
        }

        /// <summary>
        /// Einstellung
        /// </summary>
        public string Key
        {
            get { return _key; }
            // Key names the program setting this mapping describes; Name is only the display text
            // shown for it.
            set { _key = value;
            SetNotifyPropertyChanged("Key");
            }
        }

        /// <summary>
        /// Position in der Gruppe
        /// </summary>
        public int Position
        {
            get { return _position; }
            set { _position = value;
            SetNotifyPropertyChanged("Position");
            }
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value;
            SetNotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Soll die Eigenschaft versteckt sein?
        /// </summary>
        public bool Hide
        {
            get { return _hide; }
            set { _hide = value;
            SetNotifyPropertyChanged("Hide");
            }
        }

        /// <summary>
        /// Konverter
        /// </summary>
        public OptionalConverter.ConverterType Converter
        {
            get { return _converter; }
            // Converter selects how the raw value is converted for display; ValueType gives the
            // data type of the value.
            set { _converter = value;
            SetNotifyPropertyChanged("Converter");
            }
        }

        /// <summary>
        /// Wertetyp
        /// </summary>
        public SettingsValueType ValueType
        {
            get { return _valueType; }
            set { _valueType = value;
            SetNotifyPropertyChanged("ValueType");
            }
        }
    }
}
