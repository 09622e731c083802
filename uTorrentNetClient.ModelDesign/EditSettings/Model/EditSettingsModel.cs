/*
 * Backs a dialog that assigns settings mappings to named, positioned groups. SetMapping loads the
 * mappings and derives the group list, and the bound selections then chain together. Choosing a
 * main group refills GroupMappingCollection, choosing a mapping selects its group, and choosing a
 * group copies its name and position into the edit fields and the mapping. OK writes every mapping
 * to XML before publishing CloseEditSettingsEvent, and Cancel publishes that event without
 * writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cleverscape.UTorrentClient.WebClient;
using uTorrentNetClient.ModelDesign.Contracts;
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using uTorrentNetClient.ModelDesign.Events;
using uTorrentNetClient.ModelDesign.Helper;
using uTorrentNetClient.ModelDesign.ConfigurationHandling;
using uTorrentNetClient.ModelDesign.FileHandling;
using System.Collections.ObjectModel;
using uTorrentNetClient.ModelDesign.OptionalConverter;

namespace uTorrentNetClient.ModelDesign.EditSettings.Model
{
	public class EditSettingsModel : Base, IEditSettingsModel
	{

		#region Felder
		private readonly IEventAggregator _eventAggregator;
		/// <summary>
		/// Holds every loaded mapping. GroupMappingCollection only shows the subset for one main
		/// group, and saving writes this full list.
		/// </summary>
		private List<SettingsGroupMapping> _allGroupMappingList;

		private ObservableCollection<SettingsGroupMapping> _groupMappingCollection;
		private ObservableCollection<GroupMappingHelper> _mappingGroups;
		private ObservableCollection<ConverterType> _converterTypes;
		private ObservableCollection<SettingsValueType> _valueTypes;


		private SettingsGroupMapping _selectedMapping;
		/// <summary>
		/// These are edit fields for a group name and position, read by the add and delete
		/// commands.
		/// </summary>
		private string _selectedGroupText;
		private int _selectedGroupPosition;

		private GroupMappingHelper _selectedMappingGroup;
		private GroupMappingHelper _selectedMainMappingGroup;

		private IEditSettingsView _view;
		#endregion

		#region Properties

		public IEditSettingsView View
		{
			get { return _view; }
			set { _view = value; }
		}
		#endregion

		#region Commands Collection
		public DelegateCommand<object> OkCommand { get; set; }
		public DelegateCommand<object> CancelCommand { get; set; }
		public DelegateCommand<object> AddGroupCommand { get; set; }
		public DelegateCommand<object> DelGroupCommand { get; set; }
		public DelegateCommand<object> ClearGroupCommand { get; set; }
		#endregion

		#region Inpc Properties
		public ObservableCollection<SettingsGroupMapping> GroupMappingCollection
		{
			get { return _groupMappingCollection; }
			set
			{ 
				_groupMappingCollection = value;
				SetNotifyPropertyChanged("GroupMappingCollection");
			}
		}
		public ObservableCollection<GroupMappingHelper> MappingGroups
		{
			get { return _mappingGroups; }
			set
			{
				_mappingGroups = value;
				SetNotifyPropertyChanged("MappingGroups");
			}
		}
		public ObservableCollection<ConverterType> ConverterTypes
		{
			get { return _converterTypes; }
			set
			{
				_converterTypes = value;
				SetNotifyPropertyChanged("ConverterTypes");
			}
		}
		public ObservableCollection<SettingsValueType> ValueTypes
		{
			get { return _valueTypes; }
			set
			{
				_valueTypes = value;
				SetNotifyPropertyChanged("ValueTypes");
			}
		}
		public SettingsGroupMapping SelectedMapping
		{
			get { return _selectedMapping; }
			set
			{
				// The field is stored first because setGroupProps can select a group, and that
				// group's setGroup then writes into SelectedMapping, which must already be the new
				// mapping.
				_selectedMapping = value;
				setGroupProps(value);
				SetNotifyPropertyChanged("SelectedMapping");
			}
		}
		public string SelectedGroupText
		{
			get { return _selectedGroupText; }
			set
			{
				_selectedGroupText = value;
				SetNotifyPropertyChanged("SelectedGroupText");
			}
		}
		public int SelectedGroupPosition
		{
			get { return _selectedGroupPosition; }
			set
			{
				_selectedGroupPosition = value;
				SetNotifyPropertyChanged("SelectedGroupPosition");
			}
		}
		public GroupMappingHelper SelectedMappingGroup
		{
			get { return _selectedMappingGroup; }
			set
			{
				// The field is stored before setGroup because setGroup reads this property, not
				// its parameter. setGroup expects both this and SelectedMapping to be non-null.
				_selectedMappingGroup = value;
				setGroup(value);
				SetNotifyPropertyChanged("SelectedMappingGroup");
				
			}
		}
		public GroupMappingHelper SelectedMainMappingGroup
		{
			get { return _selectedMainMappingGroup; }
			set
			{
				_selectedMainMappingGroup = value;
				setMainMappingGroup(_selectedMainMappingGroup);
				SetNotifyPropertyChanged("SelectedMainMappingGroup");
			}
		}
		#endregion

		#region Constructor
		public EditSettingsModel(IEditSettingsView view, IEventAggregator eventAggregator)
		{
			_eventAggregator = eventAggregator;

			View = view;
			View.DataContext = this;

			GroupMappingCollection = new ObservableCollection<SettingsGroupMapping>();
			MappingGroups = new ObservableCollection<GroupMappingHelper>();
			ConverterTypes = new ObservableCollection<ConverterType>();
			ValueTypes = new ObservableCollection<SettingsValueType>();

			_allGroupMappingList = new List<SettingsGroupMapping>();

			OkCommand = new DelegateCommand<object>(okCommandExecute);
			CancelCommand = new DelegateCommand<object>(cancelCommandExecute);
			AddGroupCommand = new DelegateCommand<object>(addGroupCommandExecute);
			DelGroupCommand = new DelegateCommand<object>(delGroupCommandExecute);
			ClearGroupCommand = new DelegateCommand<object>(clearGroupCommandExecute);

			// Fills the choice lists with every enum value in value order, for example Kein,
			// MinToHours, IntToBool, SecToHours.
			ConverterTypes.Clear();
			foreach (var type in Enum.GetValues(typeof(ConverterType)))
			{
				ConverterTypes.Add((ConverterType)type);
			}

			ValueTypes.Clear();
			foreach (var type in Enum.GetValues(typeof(SettingsValueType)))
			{
				ValueTypes.Add((SettingsValueType)type);
			}
		}
		#endregion

		#region Public Methoden
		/// <summary>
		/// Replaces the stored mappings with references to the caller's objects. It adds one group
		/// entry per name not yet in MappingGroups, taking the position from the first mapping with
		/// that name. MappingGroups is not cleared, so entries from earlier calls stay. Example:
		/// Netz/2, Netz/5 and Disk/1 yield the groups Netz at 2 and Disk at 1.
		/// </summary>
		public void SetMapping(List<SettingsGroupMapping> mappingList)
		{
			_allGroupMappingList.Clear();

			foreach (var mapping in mappingList)
			{
				_allGroupMappingList.Add(mapping);

				if (MappingGroups.Count(x => x.GroupName == mapping.Group) <= 0)
					MappingGroups.Add(new GroupMappingHelper() { GroupName = mapping.Group, Position = mapping.GroupPosition });
			}

		}
		#endregion

		#region Private Methoden
		/// <summary>
		/// Writes all mappings to SettingsGroupMapping.xml under the configured settings path. A
		/// failure is shown to the user and returns false, so OK keeps the dialog and its edits.
		/// </summary>
		private bool saveSettingsMapping()
		{
			try
			{
				ConfigRepository repository = new ConfigRepository();
				// A missing SettingsPath key reads as null, so Path.Combine throws and the catch
				// below reports it.
				string filePath = Path.Combine(repository.SettingsPath, "SettingsGroupMapping.xml");
				FileHandler.SaveToXML(_allGroupMappingList, filePath);
				return true;
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message, "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
				return false;
			}
		}
		private void setGroup(GroupMappingHelper group)
		{
			SelectedGroupText = SelectedMappingGroup.GroupName;
			SelectedGroupPosition = SelectedMappingGroup.Position;

			// Moves the selected mapping into the group and overwrites its GroupPosition with the
			// group's position.
			SelectedMapping.Group = SelectedMappingGroup.GroupName;
			SelectedMapping.GroupPosition = SelectedMappingGroup.Position;
		}
		private void setGroupProps(SettingsGroupMapping mapping)
		{
			// Looks up the mapping's group by name. The inequality check avoids rerunning setGroup
			// when that group is already selected. Example: a mapping in Netz with position 5,
			// where Netz's entry has 2, ends up with position 2 once Netz is selected.
			GroupMappingHelper finding = MappingGroups.FirstOrDefault(x => x.GroupName == mapping.Group);
			if (finding != null)
				if (finding != SelectedMappingGroup) SelectedMappingGroup = finding;

		}
		private void setMainMappingGroup(GroupMappingHelper group)
		{
			// Rebuilds the visible list from the mappings whose Group equals the chosen name, and
			// these are the same objects held in _allGroupMappingList.
			GroupMappingCollection.Clear();
			foreach (SettingsGroupMapping mapping in _allGroupMappingList.Where(x => x.Group == group.GroupName))
			{
				GroupMappingCollection.Add(mapping);
			}
		}
		private void okCommandExecute(object o)
		{
			if (saveSettingsMapping())
				_eventAggregator.GetEvent<CloseEditSettingsEvent>().Publish(null);
		}
		private void cancelCommandExecute(object o)
		{
			// Skips saving, but changes already made to the shared mapping objects remain in
			// memory.
			_eventAggregator.GetEvent<CloseEditSettingsEvent>().Publish(null);
		}
		private void addGroupCommandExecute(object o)
		{
			// Adds a group from the edit fields. If the name already exists, it only updates that
			// group's position, and mappings already in the group keep their old GroupPosition.
			GroupMappingHelper finding = MappingGroups.FirstOrDefault(x => x.GroupName == SelectedGroupText);
			if (finding != null) finding.Position = SelectedGroupPosition;
			else
			{
				MappingGroups.Add(new GroupMappingHelper() { GroupName = SelectedGroupText, Position = SelectedGroupPosition });
			}
		}
		private void delGroupCommandExecute(object o)
		{
			// Removes the named group and moves its mappings to Undefiniert at position 1001,
			// adding that group once. Example: deleting Disk with two mappings puts both in
			// Undefiniert/1001, while deleting an empty group adds no Undefiniert entry. Changing
			// Group inside the loop is allowed because the list is not resized.
			GroupMappingHelper finding = MappingGroups.FirstOrDefault(x => x.GroupName == SelectedGroupText);
			if (finding != null)
			{
				MappingGroups.Remove(finding);
				string name = "Undefiniert";
				int pos = 1001;
				foreach (SettingsGroupMapping mapping in _allGroupMappingList.Where(x => x.Group == SelectedGroupText))
				{
					mapping.Group = name;
					mapping.GroupPosition = pos;

					if (MappingGroups.Count(x => x.GroupName == name) <= 0)
					{
						MappingGroups.Add(new GroupMappingHelper() { GroupName = name, Position = pos});
					}
				}
			}
		}
		private void clearGroupCommandExecute(object o)
		{
			// Only resets the edit fields and leaves groups and mappings unchanged.
			SelectedGroupText = String.Empty;
			SelectedGroupPosition = 0;
		}
		#endregion
	}
}
