/*
 * Builds the editable setting groups for a settings view from the application settings and from
 * the settings held by a UTorrentWebClient, placing each web setting by a group mapping read from
 * SettingsGroupMapping.xml. AppSettings and WebClient must be assigned before SetGroups runs. The
 * OK and edit commands rely on SetGroups having filled SettingsGroupCollection: they copy changed
 * values back into AppSettings and into the web client's setting objects. Each command then
 * publishes a CloseSettingsEvent. Cancel publishes null and writes nothing back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using Cleverscape.UTorrentClient.WebClient;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using uTorrentNetClient.ModelDesign.Contracts;
using uTorrentNetClient.ModelDesign.Events;
using uTorrentNetClient.ModelDesign.Helper;
using uTorrentNetClient.ModelDesign.OptionalConverter;
using uTorrentNetClient.ModelDesign.ConfigurationHandling;
using uTorrentNetClient.ModelDesign.FileHandling;

namespace uTorrentNetClient.ModelDesign.Settings.Model
{
   public class SettingsModel : Base, ISettingsModel
   {
      private IEventAggregator _eventAggregator;
      /// <summary>
      /// Loaded once in the constructor. SetGroups adds an entry for each web setting that has no
      /// mapping, so a later call to SetGroups finds those settings through the mapping branch.
      /// </summary>
      private List<SettingsGroupMapping> _settingsGroupMapping;
      private bool _showDialog;
      private ObservableCollection<SettingsGroupHelper> _settingsGroupCollection;
      private SettingsGroupHelper _selectedGroup;
      private AppSetting _appSettings;

      public ISettingsView View { get; set; }
      public bool ShowDialog
      {
         get { return _showDialog; }
         set
         {
            _showDialog = value;
            SetNotifyPropertyChanged("ShowDialog");
         }
      }
      public DelegateCommand<object> OkCommand { get; set; }
      public DelegateCommand<object> CancelCommand { get; set; }
      public DelegateCommand<object> EditSettingsCommand { get; set; }
      public ObservableCollection<SettingsGroupHelper> SettingsGroupCollection
      {
         get { return _settingsGroupCollection; }
         set
         {
            _settingsGroupCollection = value;
            SetNotifyPropertyChanged("SettingsGroupCollection");
         }
      }
      public SettingsGroupHelper SelectedGroup
      {
         get { return _selectedGroup; }
         set
         {
            _selectedGroup = value;
            SetNotifyPropertyChanged("SelectedGroup");
         }
      }
      public AppSetting AppSettings
      {
         get { return _appSettings; }
         set
         {
            _appSettings = value;
            SetNotifyPropertyChanged("AppSettings");
         }
      }
      public UTorrentWebClient WebClient { get; set; }


      /// <summary>
      /// The view's DataContext is set to this model so its bindings resolve against these
      /// properties. The mapping is loaded before any group can be built.
      /// </summary>
      public SettingsModel(ISettingsView view, IEventAggregator eventAggregator)
      {
         View = view;
         View.DataContext = this;
         _eventAggregator = eventAggregator;
         loadSettingsMapping();

         // Comands
         OkCommand = new DelegateCommand<object>(okCommandExecute);
         CancelCommand = new DelegateCommand<object>(cancelCommandExecute);
         EditSettingsCommand = new DelegateCommand<object>(editSettingsCommandExecute);
      }

      /// <summary>
      /// The collection is rebuilt from nothing on every call. If AppSettings is null, it stays
      /// empty and no group is selected.
      /// </summary>
      public void SetGroups()
      {
         SettingsGroupCollection = new ObservableCollection<SettingsGroupHelper>();

         if (AppSettings != null)
         {
            // The application group has Position 0, and unmapped web settings go to a group with
            // Position 1001, which places them around any mapped groups.
            SettingsGroupHelper appGroup = new SettingsGroupHelper { Group = "Anwendung", Position = 0 };
            appGroup.Settings.Add(new SettingsHelper { Key = "Server", Name = "Server", Value = AppSettings.Server, ValueType = SettingsValueType.Text, Position = 0 });
            appGroup.Settings.Add(new SettingsHelper { Key = "Port", Name = "Port", Value = AppSettings.Port, ValueType = SettingsValueType.Integer, Position = 1 });
            appGroup.Settings.Add(new SettingsHelper { Key = "User", Name = "Benutzer", Value = AppSettings.User, ValueType = SettingsValueType.Text, Position = 2 });
            appGroup.Settings.Add(new SettingsHelper { Key = "Password", Name = "Passwort", Value = AppSettings.Password, ValueType = SettingsValueType.Password, Position = 3 });
            appGroup.Settings.Add(new SettingsHelper { Key = "RefreshSec", Name = "Aktualiesierung alle x Sec", Value = AppSettings.RefreshSec, ValueType = SettingsValueType.Integer, Position = 4 });
            appGroup.Settings.Add(new SettingsHelper { Key = "ShowNotifyWindow", Name = "Chart anzeigen", Value = AppSettings.ShowNotifyWindow, ValueType = SettingsValueType.Bool, Position = 5 });
            appGroup.Settings.Add(new SettingsHelper { Key = "ShowDialogOnNewTorrent", Name = "Einstellungen beim neuen Torrent anzeigen", Value = AppSettings.ShowDialogOnNewTorrent, ValueType = SettingsValueType.Bool, Position = 6 });
            // FromApp marks this group so that saveSettings skips it and setAppSettingNewValues
            // can find it.
            appGroup.FromApp = true;
            SettingsGroupCollection.Add(appGroup);

            if (WebClient != null)
               foreach (SettingBase setting in WebClient.Settings)
               {
                  // Mappings are matched on the setting name, and the first match wins if there
                  // are duplicates.
                  SettingsGroupMapping mapping = _settingsGroupMapping.FirstOrDefault(x => x.Key == setting.Name);
                  if (mapping == null)
                  {
                     // kein mapping gefunden, Gruppe Undefiniert
                     SettingsGroupHelper group = SettingsGroupCollection.FirstOrDefault(x => x.Group == "Undefiniert");
                     if (group == null)
                     {
                        group = new SettingsGroupHelper { Group = "Undefiniert", Position = 1001 };
                        SettingsGroupCollection.Add(group);
                     }

                     // New entries go after the highest position already in the group: with
                     // positions 1 and 2 present, the next gets 3, and in an empty group the first
                     // gets 1.
                     int position = 0;
                     if (group.Settings.Count > 0)
                        position = group.Settings.Max(x => x.Position);

                     // Unmapped settings get no converter, and Text is passed as the mapping type,
                     // so a string setting is never shown as a password here.
                     var valueType = getValueType(setting, ConverterType.Kein, SettingsValueType.Text);
                     group.Settings.Add(new SettingsHelper
                     {
                        Key = setting.Name,
                        Name = setting.Name,
                        Position = position + 1,
                        Value = getValue(setting, ConverterType.Kein),
                        ValueType = valueType,
                        Converter = ConverterType.Kein
                     });
                     // The mapping records the position given to the entry; an added mapping is
                     // handed on only through the edit command.
                     _settingsGroupMapping.Add(new SettingsGroupMapping(group.Group, group.Position, setting.Name, position + 1, setting.Name, false, ConverterType.Kein, valueType));
                  }
                  else
                  {
                     // A hidden setting is given no entry at all, so saveSettings can never write
                     // it back.
                     if (!mapping.Hide)
                     {
                        SettingsGroupHelper group = SettingsGroupCollection.FirstOrDefault(x => x.Group == mapping.Group);
                        if (group == null)
                        {
                           group = new SettingsGroupHelper { Group = mapping.Group, Position = mapping.GroupPosition };
                           SettingsGroupCollection.Add(group);
                        }
                        // Key keeps the server's setting name, which saveSettings uses to find the
                        // setting again, while Name takes the display text from the mapping.
                        group.Settings.Add(new SettingsHelper { Key = setting.Name, Name = mapping.Name, Position = mapping.Position, Value = getValue(setting, mapping.Converter), ValueType = getValueType(setting, mapping.Converter, mapping.ValueType), Converter = mapping.Converter });
                     }
                  }
               }

            // Resetting after filling means the loaded values do not count as changes, so only the
            // user's edits are written back later.
            resetChanges();
            SelectedGroup = appGroup;
         }
      }

      /// <summary>
      /// Copies only changed app values back; a port or refresh text that fails to parse keeps the
      /// old value, while a bool text that fails to parse gives false.
      /// </summary>
      private void setAppSettingNewValues()
      {
         // The group must both be flagged FromApp and carry the group name; if it is missing, no
         // application value is copied.
         SettingsGroupHelper appGroup = SettingsGroupCollection.FirstOrDefault(x => x.FromApp && x.Group == "Anwendung");
         if (appGroup != null)
            foreach (SettingsHelper setting in appGroup.Settings)
            {
               switch (setting.Key)
               {
                  case "Server":
                     if (setting.HasChanges)
                        AppSettings.Server = setting.Value as string;
                     break;
                  case "Port":
                     if (setting.HasChanges)
                     {
                        // TryParse overwrites res even when it fails, so the value is set only
                        // when the text parses.
                        int res = AppSettings.Port;
                        if (Int32.TryParse(setting.Value.ToString(), out res))
                           AppSettings.Port = res;
                     }
                     break;
                  case "User":
                     if (setting.HasChanges)
                        AppSettings.User = setting.Value as string;
                     break;
                  case "Password":
                     if (setting.HasChanges)
                        AppSettings.Password = setting.Value as string;
                     break;
                  case "RefreshSec":
                     if (setting.HasChanges)
                     {
                        int res = AppSettings.RefreshSec;
                        if (Int32.TryParse(setting.Value.ToString(), out res))
                           AppSettings.RefreshSec = res;
                     }
                     break;
                  case "ShowNotifyWindow":
                     if (setting.HasChanges)
                     {
                        bool res = AppSettings.ShowNotifyWindow;
                        Boolean.TryParse(setting.Value.ToString(), out res);
                        AppSettings.ShowNotifyWindow = res;
                     }
                     break;
                  case "ShowDialogOnNewTorrent":
                     if (setting.HasChanges)
                     {
                        bool res = AppSettings.ShowDialogOnNewTorrent;
                        Boolean.TryParse(setting.Value.ToString(), out res);
                        AppSettings.ShowDialogOnNewTorrent = res;
                     }
                     break;
               }
            }
      }

      /// <summary>
      /// Clears the change flag on every entry in every group.
      /// </summary>
      private void resetChanges()
      {
         foreach (SettingsGroupHelper group in SettingsGroupCollection)
         {
            foreach (SettingsHelper settingsHelper in group.Settings)
            {
               settingsHelper.ResetChanges();
            }
         }

      }

      /// <summary>
      /// Any failure, including an unreadable file, leaves an empty mapping, so every web setting
      /// then lands in the "Undefiniert" group.
      /// </summary>
      private void loadSettingsMapping()
      {
         try
         {
            string file = Path.Combine(new ConfigRepository().SettingsPath, "SettingsGroupMapping.xml");
            if (File.Exists(file))
               _settingsGroupMapping = FileHandler.LoadFromXML<List<SettingsGroupMapping>>(file);
            else
               _settingsGroupMapping = new List<SettingsGroupMapping>();
         }
         catch (Exception)
         {
            _settingsGroupMapping = new List<SettingsGroupMapping>();
         }
      }

      /// <summary>
      /// Casts to the typed setting that matches setting.Type and returns its value passed through
      /// the converter. Any other setting type gives null.
      /// </summary>
      private object getValue(SettingBase setting, ConverterType converter)
      {
         switch (setting.Type)
         {
            case SettingType.Integer:
               SettingBase<int> si = (SettingBase<int>)setting;
               return useConverter(si.Value, converter);

            case SettingType.String:
               SettingBase<string> ss = (SettingBase<string>)setting;
               return useConverter(ss.Value, converter);

            case SettingType.Boolean:
               SettingBase<bool> sb = (SettingBase<bool>)setting;
               return useConverter(sb.Value, converter);
         }

         return null;
      }

      /// <summary>
      /// Each numeric converter reads the value's text as an int; if that text does not parse, the
      /// value is returned unchanged. An unknown converter throws.
      /// </summary>
      private object useConverter(object value, ConverterType converter)
      {
         switch (converter)
         {
            case ConverterType.Kein:
               return value;

            case ConverterType.MinToHours:
               int min = 0;
               if (Int32.TryParse(value.ToString(), out min))
                  return MinToHoursConverter.Forward(min);
               return value;

            case ConverterType.IntToBool:
               int flag = 0;
               if (Int32.TryParse(value.ToString(), out flag))
                  return IntToBoolConverter.Forward(flag);
               return value;

            case ConverterType.SecToHours:
               int sec = 0;
               if (Int32.TryParse(value.ToString(), out sec))
                  return SecToHoursConverter.Forward(sec);
               return value;

            default:
               throw new ArgumentOutOfRangeException("converter");
         }
      }

      /// <summary>
      /// This reverses useConverter. For IntToBool the displayed value is read as bool text such as
      /// "True" before it is converted back to an int.
      /// </summary>
      private object useConverterBack(object value, ConverterType converter)
      {
         switch (converter)
         {
            case ConverterType.Kein:
               return value;

            case ConverterType.MinToHours:
               int min = 0;
               if (Int32.TryParse(value.ToString(), out min))
                  return MinToHoursConverter.Backward(min);
               return value;

            case ConverterType.IntToBool:
               bool flag = false;
               if (Boolean.TryParse(value.ToString(), out flag))
                  return IntToBoolConverter.Backward(flag);
               return value;

            case ConverterType.SecToHours:
               int hours = 0;
               if (Int32.TryParse(value.ToString(), out hours))
                  return SecToHoursConverter.Backward(hours);
               return value;

            default:
               throw new ArgumentOutOfRangeException("converter");
         }
      }

      /// <summary>
      /// The shown type follows the server type, with two overrides: an int with an IntToBool
      /// converter becomes Bool, and a string whose mapping says Password becomes Password.
      /// </summary>
      private SettingsValueType getValueType(SettingBase setting, ConverterType converter, SettingsValueType valueTypeFromMapping)
      {
         switch (setting.Type)
         {
            case SettingType.Integer:
               if (converter == ConverterType.IntToBool)
                  return SettingsValueType.Bool;
               return SettingsValueType.Integer;

            case SettingType.String:
               if (valueTypeFromMapping == SettingsValueType.Password)
                  return SettingsValueType.Password;
               return SettingsValueType.Text;

            case SettingType.Boolean:
               return SettingsValueType.Bool;
         }

         return SettingsValueType.Text;
      }

      /// <summary>
      /// Only entries in groups not marked FromApp that have changes are written. Each one is
      /// assigned to the web client's setting object of the same name, and an entry with no
      /// matching setting is skipped.
      /// </summary>
      private void saveSettings()
      {
         if (SettingsGroupCollection != null)
         {
            if (WebClient != null)
            {
               foreach (SettingsGroupHelper group in SettingsGroupCollection.Where(x => !x.FromApp))
                  foreach (SettingsHelper setting in group.Settings.Where(x => x.HasChanges))
                  {
                     if (setting.HasChanges)
                     {
                        SettingBase serverSetting = WebClient.Settings.FirstOrDefault(x => x.Name == setting.Key);
                        if (serverSetting != null)
                        {
                           switch (serverSetting.Type)
                           {
                              case SettingType.Integer:
                                 SettingBase<int> si = (SettingBase<int>)serverSetting;
                                 int val = si.Value;
                                 // A value that does not parse after converting back is not
                                 // sent, because TryParse resets val on failure.
                                 if (Int32.TryParse(useConverterBack(setting.Value, setting.Converter).ToString(), out val))
                                    si.Value = val;
                                 break;
                              case SettingType.String:
                                 SettingBase<string> ss = (SettingBase<string>)serverSetting;
                                 // String settings take the converted-back value's text as it is,
                                 // without any parse check.
                                 ss.Value = useConverterBack(setting.Value, setting.Converter).ToString();
                                 break;
                              case SettingType.Boolean:
                                 SettingBase<bool> sb = (SettingBase<bool>)serverSetting;
                                 bool valb = sb.Value;
                                 // If the bool text fails to parse, TryParse leaves valb false, so
                                 // false is assigned.
                                 Boolean.TryParse(useConverterBack(setting.Value, setting.Converter).ToString(), out valb);
                                 sb.Value = valb;
                                 break;
                           }

                        }
                     }
                  }
            }
         }
      }


      /// <summary>
      /// Application values are copied before server values, and only then is the close event
      /// published. GroupMappings is null because no mapping edit is requested.
      /// </summary>
      private void okCommandExecute(object o)
      {
         setAppSettingNewValues();
         saveSettings();
         CloseSettingsHelper helper = new CloseSettingsHelper { AppSetting = AppSettings, GroupMappings = null, ShowEditSettings = false };
         _eventAggregator.GetEvent<CloseSettingsEvent>().Publish(helper);
      }

      /// <summary>
      /// A null payload tells subscribers to close without taking any values.
      /// </summary>
      private void cancelCommandExecute(object o)
      {
         _eventAggregator.GetEvent<CloseSettingsEvent>().Publish(null);
      }

      /// <summary>
      /// This does the same writes as OK, but it passes on the mapping list, including entries
      /// added for unmapped settings, and sets ShowEditSettings.
      /// </summary>
      private void editSettingsCommandExecute(object obj)
      {
         setAppSettingNewValues();
         saveSettings();
         CloseSettingsHelper helper = new CloseSettingsHelper { AppSetting = AppSettings, GroupMappings = _settingsGroupMapping, ShowEditSettings = true };
         _eventAggregator.GetEvent<CloseSettingsEvent>().Publish(helper);
      }
   }
}
