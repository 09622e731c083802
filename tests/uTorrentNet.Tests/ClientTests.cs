/*
 * Drives the whole client against a local server. Each test opens a ClientScope, which writes a
 * Settings.xml pointing at its ServerScope. The test seeds the server with torrents or files,
 * calls Start, and then runs commands on the main, properties, settings and mapping-editor models.
 * Results are read back three ways: from the server through a new Connect, from the XML files in
 * the settings folder, or from the Dialog region that the scope records. Work posted to the GUI
 * thread runs only while ClientScope.PumpUntil pumps the dispatcher, so balloons, dialogs and
 * reconnects are awaited that way. Disposing the scope clears StartupFile.File between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cleverscape.UTorrentClient.WebClient;
using Microsoft.Practices.Composite.Events;
using Unity;
using uTorrentNetClient.ModelDesign.Contracts;
using uTorrentNetClient.ModelDesign.EditSettings.Model;
using uTorrentNetClient.ModelDesign.Events;
using uTorrentNetClient.ModelDesign.FileHandling;
using uTorrentNetClient.ModelDesign.Helper;
using uTorrentNetClient.ModelDesign.Main.Model;
using uTorrentNetClient.ModelDesign.NotifyWindow.Model;
using uTorrentNetClient.ModelDesign.OptionalConverter;
using uTorrentNetClient.ModelDesign.Settings.Model;
using uTorrentNetClient.ModelDesign.TorrentProperties.Model;
using Xunit;

namespace uTorrentNet.Tests
{
    public class ClientTests
    {
        #region Main

        [Fact]
        public void Main_ConnectsWithTheSavedSettings_FiltersByGroup_AndCountsTheActiveTorrents()
        {
            using (ClientScope client = new ClientScope())
            {
                // The torrent for dl.bin is added with no payload written for it, so it is
                // expected to stay downloading. That makes it the one row of the default group.
                Torrent downloading = client.Server.Add(client.Server.WriteTorrent("dl.bin", 100));
                // The 10 bytes of done.bin are written into the server's download folder before
                // its torrent is made. The test then expects that torrent in the group Fertig.
                File.WriteAllBytes(Path.Combine(client.Server.Downloads, "done.bin"), new byte[10]);
                Torrent finished = client.Server.Add(client.Server.WriteTorrent("done.bin", 10));
                // The torrent is stopped on the server itself, before Start, so the model's first
                // fetch already sees it that way.
                client.Server.Connect().TorrentStop(finished);
                MainModel model = client.Start().Model;

                Assert.True(model.Connected);
                Assert.Equal("Aktiv", model.SelectedGroup.Name);
                Assert.Equal(new[] { downloading.Hash }, model.Torrents.Select(x => x.Hash));
                model.SelectedGroup = model.Groups.Single(x => x.Name == "Fertig");
                Assert.Equal(new[] { finished.Hash }, model.Torrents.Select(x => x.Hash));
                model.SelectedGroup = model.Groups.Single(x => x.Name == "Alle");
                Assert.Equal(2, model.Torrents.Count);
                // 1/2 is one active torrent out of two. The 0.0 kB totals match
                // Utilities.FormatFileSize with KiloBytes for 0 bytes: 0 / 1024.0 formatted as
                // 0.0.
                Assert.Equal("Torrents: 1/2 | Down: 0.0 kB | Up: 0.0 kB", model.TotalInfo);
            }
        }

        [Fact]
        public void Main_StartPauseUnpauseAndStop_ReachTheServer()
        {
            using (ClientScope client = new ClientScope())
            {
                client.Server.Add(client.Server.WriteTorrent("dl.bin", 100));
                MainModel model = client.Start().Model;
                model.SelectedGroup = model.Groups.Single(x => x.Name == "Alle");
                model.SelectedTorrent = model.Torrents.Single();
                // Each call reads through a new Connect, so it sees the server's current state and
                // not the model's copy of it.
                Func<TorrentSimpleStatus> onServer = () => client.Server.Connect().Torrents.Single().SimpleStatus;

                // Checked with no pumping in between, so the command has reached the server by the
                // time Execute returns.
                model.PauseCommand.Execute(null);
                Assert.Equal(TorrentSimpleStatus.Paused, onServer());
                // The second PauseCommand is expected to resume the torrent. The test therefore
                // waits until the model's refresh reports the selected row as Paused before it
                // toggles again.
                ClientScope.PumpUntil(() => model.SelectedTorrent != null && model.SelectedTorrent.SimpleStatus == TorrentSimpleStatus.Paused);
                model.PauseCommand.Execute(null);
                Assert.Equal(TorrentSimpleStatus.Downloading, onServer());
                model.StopCommand.Execute(null);
                Assert.Equal(TorrentSimpleStatus.StoppedDownloading, onServer());
                model.StartCommand.Execute(null);
                Assert.Equal(TorrentSimpleStatus.Downloading, onServer());
            }
        }

        [Fact]
        public void Main_SendsAFilePriorityOnlyWhenItDiffers()
        {
            using (ClientScope client = new ClientScope())
            {
                // Makes a torrent named pack with two files, sized 10 and 20; the properties tests
                // index Files[1] of it.
                client.Server.Add(client.Server.WriteTorrent("pack", 10, 20));
                MainModel model = client.Start().Model;
                model.SelectedTorrent = model.Torrents.Single();
                model.SelectedFile = model.SelectedTorrent.Files[0];
                Func<TorrentFile> onServer = () => client.Server.Connect().Torrents.Single().Files.First();

                model.SetFileHighCommand.Execute(null);
                Assert.Equal(FilePriority.High, onServer().Priority);
                // Lowers the first file's priority on the server behind the model's back. The
                // model still holds High, so the next SetFileHigh must send nothing, and Low is
                // expected to stay.
                onServer().Priority = FilePriority.Low;
                model.SetFileHighCommand.Execute(null);
                Assert.Equal(FilePriority.Low, onServer().Priority);
            }
        }

        [Fact]
        public void Main_ReconnectsAfterTheServerDrops()
        {
            using (ClientScope client = new ClientScope())
            {
                MainModel model = client.Start().Model;
                // Disposes only the inner listener, so that Restart can bring the same scope back
                // up.
                client.Server.Server.Dispose();
                ClientScope.PumpUntil(() => !model.Connected);
                client.Server.Restart();
                ClientScope.PumpUntil(() => model.Connected);

                // Two entries: one from Start and one from the reconnect after Restart.
                Assert.Equal(2, model.Protokoll.Count(x => x.Message == "Connected to uTorrent-Server"));
            }
        }

        #endregion

        #region Add

        [Fact]
        public void Add_QueuesAStartupFile_AndAddsItOnceConnected_ThenTakesATorrentAddedElsewhereAsNotItsOwn()
        {
            using (ClientScope client = new ClientScope())
            {
                // Queued before Start, so the file is expected to be added only once the client
                // has connected.
                StartupFile.File.Add(client.Server.WriteTorrent("new.bin", 100));
                MainModel model = client.Start().Model;
                List<string> balloons = new List<string>();
                // The subscription is made after Start. The balloon is still caught, because the
                // add completes only while PumpUntil runs the queue.
                client.Container.Resolve<IEventAggregator>().GetEvent<ShowBalloonTipEvent>().Subscribe(balloons.Add);
                ClientScope.PumpUntil(() => balloons.Count > 0);

                Assert.Equal("new.bin wurde hinzugefügt.", balloons.Single());
                Assert.Empty(StartupFile.File);
                // After adding, the model selects the new row, which is the only torrent on the
                // server.
                Assert.Equal(client.Server.Connect().Torrents.Single().Hash, model.SelectedTorrent.Hash);

                // The dialog option is switched on only now. A torrent added on the server
                // directly must then still get a balloon, but no dialog, and must keep
                // downloading.
                model.AppSetting.ShowDialogOnNewTorrent = true;
                Torrent elsewhere = client.Server.Add(client.Server.WriteTorrent("other.bin", 100));
                ClientScope.PumpUntil(() => balloons.Count > 1);
                Assert.Null(client.Dialog);
                Assert.Equal(TorrentSimpleStatus.Downloading, client.Server.Connect().Torrents.Single(x => x.Hash == elsewhere.Hash).SimpleStatus);
            }
        }

        [Fact]
        public void Add_WithTheDialogOption_StopsTheNewTorrentAndShowsItsProperties_OkStartsIt()
        {
            // true writes ShowDialogOnNewTorrent into the settings file before the client starts.
            using (ClientScope client = new ClientScope(true))
            {
                PropertiesModel properties = addWithDialog(client);
                // OK is expected to close the dialog and start the torrent that addWithDialog
                // found stopped.
                properties.OkCommand.Execute(null);

                Assert.Null(client.Dialog);
                Assert.Equal(TorrentSimpleStatus.Downloading, client.Server.Connect().Torrents.Single().SimpleStatus);
            }
        }

        [Fact]
        public void Add_WithTheDialogOption_CancelRemovesTheNewTorrent()
        {
            using (ClientScope client = new ClientScope(true))
            {
                PropertiesModel properties = addWithDialog(client);
                // Cancel is expected to close the dialog and remove the held torrent from the
                // server.
                properties.CancelCommand.Execute(null);

                Assert.Null(client.Dialog);
                Assert.Empty(client.Server.Connect().Torrents);
            }
        }

        [Fact]
        public void Add_WithTheDialogOption_CancelRemovesTheNewTorrent_NotTheRowSelectedSince()
        {
            using (ClientScope client = new ClientScope(true))
            {
                Torrent before = client.Server.Add(client.Server.WriteTorrent("old.bin", 100));
                StartupFile.File.Add(client.Server.WriteTorrent("new.bin", 100));
                MainModel model = client.Start().Model;
                ClientScope.PumpUntil(() => client.DialogModel<PropertiesModel>() != null);
                // The selection moves to the older row while the dialog is open. Cancel must still
                // remove the torrent the dialog shows, not the selected one.
                model.SelectedTorrent = model.Torrents.Single(x => x.Hash == before.Hash);
                client.DialogModel<PropertiesModel>().CancelCommand.Execute(null);

                Assert.Equal(new[] { before.Hash }, client.Server.Connect().Torrents.Select(x => x.Hash));
            }
        }

        #endregion

        #region Properties

        [Fact]
        public void Properties_OnOk_SendOnlyTheEditedValuesAndPriorities()
        {
            using (ClientScope client = new ClientScope())
            {
                client.Server.Add(client.Server.WriteTorrent("pack", 10, 20));
                MainModel model = client.Start().Model;
                model.SelectedTorrent = model.Torrents.Single();
                model.PropertiesCommand.Execute(null);
                PropertiesModel properties = client.DialogModel<PropertiesModel>();
                // These server-side values are changed after the dialog has opened and are not
                // edited in it. OK must not overwrite them, so Off and Low are expected to remain.
                Torrent elsewhere = client.Server.Connect().Torrents.Single();
                elsewhere.UsePeerExchange = OptionValue.Off;
                elsewhere.Files.First().Priority = FilePriority.Low;

                // The edits: upload slots 4, DHT off, and High for the second file only.
                properties.Torrent.UploadSlots = 4;
                properties.Torrent.DHT = OptionValue.Off;
                properties.SelectedFile = properties.Torrent.Files[1];
                properties.SetFileHighCommand.Execute(null);
                properties.OkCommand.Execute(null);

                Torrent onServer = client.Server.Connect().Torrents.Single();
                Assert.Equal(4, onServer.UploadSlots);
                Assert.Equal(OptionValue.Off, onServer.UseDistributedHashTable);
                Assert.Equal(OptionValue.Off, onServer.UsePeerExchange);
                // The first file keeps the Low set elsewhere; the second gets the High chosen in
                // the dialog.
                Assert.Equal(new[] { FilePriority.Low, FilePriority.High }, onServer.Files.Select(x => x.Priority).ToArray());
                Assert.Null(client.Dialog);
            }
        }

        [Fact]
        public void Properties_OnOk_KeepTheUploadSlots_SendTheSeedingOptions_AndAPriorityNeedsAFile()
        {
            using (ClientScope client = new ClientScope())
            {
                client.Server.Add(client.Server.WriteTorrent("pack", 10, 20));
                // Three upload slots are set before Start, and the dialog does not touch them, so
                // OK must leave 3.
                client.Server.Connect().Torrents.Single().UploadSlots = 3;
                MainModel model = client.Start().Model;
                model.SelectedTorrent = model.Torrents.Single();
                model.PropertiesCommand.Execute(null);
                PropertiesModel properties = client.DialogModel<PropertiesModel>();

                // No file is selected here. This SetFileHigh must do nothing and must not throw
                // before OK runs.
                properties.SetFileHighCommand.Execute(null);
                properties.Torrent.InitialSeeding = OptionValue.On;
                properties.Torrent.OverrideQueueing = OptionValue.On;
                properties.OkCommand.Execute(null);

                Torrent onServer = client.Server.Connect().Torrents.Single();
                Assert.Equal(3, onServer.UploadSlots);
                Assert.Equal(OptionValue.On, onServer.InitialSeeding);
                Assert.Equal(OptionValue.On, onServer.OverrideQueueing);
            }
        }

        #endregion

        #region Settings

        [Fact]
        public void Settings_OnOk_SaveTheAppValues_SendChangedServerValuesConvertedBack_AndReconnect()
        {
            using (ClientScope client = new ClientScope())
            {
                // Writes the mapping before Start, so max_ul_rate appears in the group Netz as a
                // yes/no value.
                saveUploadMapping(client);
                MainModel model = client.Start().Model;
                model.SettingsCommand.Execute(null);
                SettingsModel settings = client.DialogModel<SettingsModel>();
                Func<string, string, SettingsHelper> row = (group, key) =>
                    settings.SettingsGroupCollection.Single(x => x.Group == group).Settings.Single(x => x.Key == key);
                SettingBase<bool> dhtElsewhere = (SettingBase<bool>)client.Server.Connect().Settings.Single(x => x.Name == "dht");

                // The upload limit is shown through IntToBool, so it is false unless the server
                // value is 1 (see the converter test below).
                Assert.Equal(false, row("Netz", "max_ul_rate").Value);
                // A key with no mapping lands in Undefiniert and shows the server's 5 as it is.
                Assert.Equal(5, row("Undefiniert", "max_active_downloads").Value);
                // DHT is changed on the server after the dialog has read it. Since the row is not
                // edited, OK must not send it back, and false is expected to stay.
                dhtElsewhere.Value = false;
                row("Anwendung", "RefreshSec").Value = "2";
                // true goes back through IntToBool.Backward to 1, as the assert on max_ul_rate
                // below expects.
                row("Netz", "max_ul_rate").Value = true;
                row("Undefiniert", "max_active_downloads").Value = "7";
                // Port x and viele are not numbers. The saved port stays the server's port, and
                // max_active_torrent keeps its 8 on the server.
                row("Anwendung", "Port").Value = "x";
                row("Undefiniert", "max_active_torrent").Value = "viele";
                settings.OkCommand.Execute(null);

                SettingsCollection onServer = client.Server.Connect().Settings;
                Assert.Equal(1, ((SettingBase<int>)onServer.Single(x => x.Name == "max_ul_rate")).Value);
                Assert.Equal(7, ((SettingBase<int>)onServer.Single(x => x.Name == "max_active_downloads")).Value);
                Assert.Equal(8, ((SettingBase<int>)onServer.Single(x => x.Name == "max_active_torrent")).Value);
                Assert.False(((SettingBase<bool>)onServer.Single(x => x.Name == "dht")).Value);
                AppSetting saved = FileHandler.LoadFromXML<AppSetting>(Path.Combine(client.SettingsPath, "Settings.xml"));
                Assert.Equal(2, saved.RefreshSec);
                Assert.Equal(client.Server.Port, saved.Port);
                // A second Connected entry shows that OK made the client reconnect with the saved
                // settings.
                Assert.Equal(2, model.Protokoll.Count(x => x.Message == "Connected to uTorrent-Server"));
                Assert.Null(client.Dialog);
            }
        }

        [Fact]
        public void MappingEditor_OpensFromTheSettingsWithTheMappings_EditsGroups_AndOkSavesAndReturns()
        {
            using (ClientScope client = new ClientScope())
            {
                saveUploadMapping(client);
                MainModel model = client.Start().Model;
                model.SettingsCommand.Execute(null);
                client.DialogModel<SettingsModel>().EditSettingsCommand.Execute(null);
                EditSettingsModel editor = client.DialogModel<EditSettingsModel>();

                // The groups come from the saved mapping (Netz) plus Undefiniert for the unmapped
                // keys.
                Assert.Equal(new[] { "Netz", "Undefiniert" }, editor.MappingGroups.Select(x => x.GroupName));
                editor.SelectedGroupText = "Neu";
                editor.SelectedGroupPosition = 5;
                editor.AddGroupCommand.Execute(null);
                // Selecting Netz by its text and then deleting it leaves Undefiniert and the new
                // group Neu.
                editor.SelectedGroupText = "Netz";
                editor.DelGroupCommand.Execute(null);
                editor.ClearGroupCommand.Execute(null);
                Assert.Equal(new[] { "Undefiniert", "Neu" }, editor.MappingGroups.Select(x => x.GroupName));
                Assert.Equal(string.Empty, editor.SelectedGroupText);
                editor.OkCommand.Execute(null);

                // max_ul_rate lost its group Netz, so it is expected in Undefiniert at position
                // 1001 in the saved file.
                SettingsGroupMapping upload = FileHandler.LoadFromXML<List<SettingsGroupMapping>>(Path.Combine(client.SettingsPath, "SettingsGroupMapping.xml"))
                    .Single(x => x.Key == "max_ul_rate");
                Assert.Equal("Undefiniert", upload.Group);
                Assert.Equal(1001, upload.GroupPosition);
                // OK in the editor returns to the settings dialog instead of closing all dialogs.
                Assert.NotNull(client.DialogModel<SettingsModel>());
            }
        }

        [Fact]
        public void MappingEditor_WhenTheMappingsCannotBeSaved_OkKeepsItOpen()
        {
            using (ClientScope client = new ClientScope())
            {
                // A folder takes the mapping file's path, so writing the file there fails.
                Directory.CreateDirectory(Path.Combine(client.SettingsPath, "SettingsGroupMapping.xml"));
                MainModel model = client.Start().Model;
                model.SettingsCommand.Execute(null);
                client.DialogModel<SettingsModel>().EditSettingsCommand.Execute(null);
                EditSettingsModel editor = client.DialogModel<EditSettingsModel>();
                editor.OkCommand.Execute(null);

                // After the failed save, the region still shows the same editor model.
                Assert.Same(editor, client.DialogModel<EditSettingsModel>());
            }
        }

        #endregion

        #region Speed window and converters

        [Fact]
        public void SpeedWindow_KeepsTenValues_DroppingTheOldest_AndItsToolTipFollowsTheTotals()
        {
            using (ClientScope client = new ClientScope())
            {
                MainModel model = client.Start().Model;
                // The view is registered with ContainerControlledLifetimeManager, so Resolve
                // returns the same instance the client made. Its DataContext is the window's
                // model.
                NotifyWindowModel window = (NotifyWindowModel)((ViewDouble)client.Container.Resolve<INotifyWindowView>()).DataContext;

                Assert.Equal(10, window.SpeedDown.Count);
                Assert.Equal(10, window.SpeedUp.Count);
                // Only checks that every stored time lies within the last nine days.
                Assert.True(window.SpeedDown.Min(x => x.Time) > DateTime.Now.AddDays(-9));
                // Matches Utilities.FormatFileSize with PerSecond for 0: showZero is true and no
                // prefix is taken, giving 0 B/s.
                Assert.Equal("0 B/s", window.SpeedDown.Last().SpeedS);
                Assert.Equal(model.TotalInfo, window.ToolTip);
            }
        }

        [Fact]
        public void OptionalConverters_ConvertBothWays()
        {
            // 150 minutes gives 2, not 2.5 or 3, so only whole hours come out. 5400 seconds
            // likewise gives 1.
            Assert.Equal(2, MinToHoursConverter.Forward(150));
            Assert.Equal(120, MinToHoursConverter.Backward(2));
            // Only 1 maps to true; 2 gives false. Backward gives 1 or 0.
            Assert.True(IntToBoolConverter.Forward(1));
            Assert.False(IntToBoolConverter.Forward(2));
            Assert.Equal(1, IntToBoolConverter.Backward(true));
            Assert.Equal(0, IntToBoolConverter.Backward(false));
            Assert.Equal(1, SecToHoursConverter.Forward(5400));
            Assert.Equal(3600, SecToHoursConverter.Backward(1));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Queues a new torrent and waits for its properties dialog and for the list to select it.
        /// </summary>
        private static PropertiesModel addWithDialog(ClientScope client)
        {
            // Queued before Start, and the scope was made with the dialog option, so the new
            // torrent is expected to open the properties dialog.
            StartupFile.File.Add(client.Server.WriteTorrent("new.bin", 100));
            MainModel model = client.Start().Model;
            // Waits for both the dialog and the selection. Callers act on the dialog next, and the
            // Cancel test then moves the selection.
            ClientScope.PumpUntil(() => client.DialogModel<PropertiesModel>() != null && model.SelectedTorrent != null);
            Torrent onServer = client.Server.Connect().Torrents.Single();
            PropertiesModel properties = client.DialogModel<PropertiesModel>();

            // The torrent is held stopped while its dialog is open.
            Assert.Equal(TorrentSimpleStatus.StoppedDownloading, onServer.SimpleStatus);
            Assert.Equal(onServer.Hash, properties.Torrent.Hash);
            return properties;
        }

        /// <summary>
        /// Maps the server's upload limit into a group "Netz", shown as a yes or no.
        /// </summary>
        private static void saveUploadMapping(ClientScope client)
        {
            // Written into the settings folder that ClientScope emptied; each caller writes it
            // before Start.
            FileHandler.SaveToXML(new List<SettingsGroupMapping>
            {
                new SettingsGroupMapping("Netz", 1, "max_ul_rate", 0, "Upload begrenzt", false, ConverterType.IntToBool, SettingsValueType.Integer)
            }, Path.Combine(client.SettingsPath, "SettingsGroupMapping.xml"));
        }

        #endregion
    }
}
