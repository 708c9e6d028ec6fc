/*
 * Exercises the game's handling of a paired launch sensor end to end: each test signs in and pairs
 * through ModeTests or the pairing popup, then drives the game through its buttons and a virtual
 * sensor. Sensor input goes in as typed binary messages built by the Inject, Event, I16, I32 and
 * IR helpers, and the results are read back from the DataBus entries, IVConfig statics, UI text
 * and sprites, and the commands the game writes to the sensor. Waits poll until a condition holds,
 * and Frames steps or runs time, so asynchronous link and server work can finish between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn.Player;
using StandIn.Sensor;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VELSALIO;
using Xunit;

namespace Program.Tests
{
    /// <summary>The launch sensor through the virtual sensor, from the player's start (signed in, the sensor paired from the
    /// Bluetooth popup): pairing, on-connect reads, messages, commands, firmware, aiming stick, battery, remote keys.</summary>
    public class SensorTests : GameTest
    {
        /// <summary>
        /// Takes the latest DataBus entry with the given key and unboxes its value, so T must match
        /// the stored type exactly (int for Mqtt_Ready, not long).
        /// </summary>
        T Last<T>(IVGameData.GameDataEnum key) => (T)DataBus.Last(d => d.key == key).value;

        /// <summary>
        /// Searches inactive children too, so hidden labels can be read; First throws when no
        /// TMP_Text carries that GameObject name.
        /// </summary>
        static string Text(Component c, string name) => c.GetComponentsInChildren<TMP_Text>(true).First(t => t.gameObject.name == name).text;

        /// <summary>Pairs again as a user does once the header reads No device: its Bluetooth button opens the pairing popup, and
        /// a tap on the sensor that the scan lists connects it; then the sensor's messages reach the game.</summary>
        static void Connect()
        {
            var header = Find<IVBluetoothUI>();
            // Connect is only valid after a disconnect: it first requires the header to read No
            // device before opening pairing.
            Wait(() => Text(header, "_bluetoothText") == "No device", "No device in the header");
            // The Bluetooth button is a private serialized field, so it is fetched by reflection
            // through User.Private.
            User.Private<Button>(header, "_bluetoothButton").onClick.Invoke();
            var popup = Find<IVBluetoothPopup>();
            // Exactly one device must be listed; with more, the row tapped below would be
            // whichever GetComponentInChildren finds first.
            Wait(() => popup._devices.Count == 1, "the sensor listed");
            // A few frames pass between the scan listing the sensor and the tap on its row, as in
            // the other pairing steps.
            Frames.Step(5);
            popup._container.GetComponentInChildren<IVBluetoothItem>().GetComponent<Button>().onClick.Invoke();
            // !popup uses Unity's destroyed-object check, so this waits for the popup to be
            // destroyed and for notifications on the message characteristic to be on.
            Wait(() => !popup && VirtualSensor.IsNotifying(), "notification on the message characteristic");
        }

        /// <summary>Waits in real time for what the sensor link and the server do on their own threads.</summary>
        static void Inject(byte type, params byte[] payload) => Assert.Equal(VirtualSensor.Delivered, VirtualSensor.InjectMessage(type, payload));

        /// <summary>An event message: event type, a sequence byte, then the values.</summary>
        static void Event(byte evt, params byte[] values) => Inject(VirtualSensor.EventMessage, new byte[] { evt, 0 }.Concat(values).ToArray());

        static byte[] I16(params int[] v) => v.SelectMany(x => BitConverter.GetBytes((short)x)).ToArray();
        static byte[] I32(params int[] v) => v.SelectMany(x => BitConverter.GetBytes(x)).ToArray();

        static List<byte[]> Commands(byte id) => VirtualSensor.GetCommands().Where(c => c[0] == id).ToList();

        [Fact]
        public void PairingListsEachSensorOnceConnectsTheTappedOneAndTheHeaderShowsIt()
        {
            // Two advertised sensors with signal strengths of -80 and -70; the popup is expected
            // to show them under display names that differ from these advertised names.
            VirtualSensor.AddDevice("DRANOFEN_SN0002CD-1", null, -80);
            VirtualSensor.AddDevice("DRANOFEN_SN0002CD-2", null, -70);
            ModeTests.SignIn();
            var popup = Find<IVBluetoothPopup>();
            Wait(() => popup._devices.Count == 2, "two sensors listed");
            Frames.Step(5);
            var rows = popup._container.GetComponentsInChildren<IVBluetoothItem>();
            // Sorting the row names makes the check independent of the order in which the scan
            // reported the devices.
            Assert.Equal(new[] { "DRANOFEN_SN-0001", "DRANOFEN_SN-0002" }, rows.Select(r => r._nameText.text).OrderBy(s => s));
            var second = rows.Single(r => r._nameText.text.EndsWith("0002"));
            // The row whose name ends in 0002 must use the popup's second signal icon sprite.
            Assert.Same(popup._btIconSprite2, second._rssiicon.sprite);
            Assert.Equal(IVBluetoothPopup.TabState.List, popup._state);

            second.GetComponent<Button>().onClick.Invoke();
            Wait(() => !popup && VirtualSensor.IsNotifying(), "the popup closing on connection");
            // Tapping the 0002 row connects the advertised name ending in -1, while
            // IV_BLUETOOTHNAME keeps that name without the -1 suffix.
            Assert.Equal("DRANOFEN_SN0002CD-1", VirtualSensor.ConnectedName);
            Assert.Equal("DRANOFEN_SN0002CD", IVConfig.IV_BLUETOOTHNAME);
            var header = Find<IVBluetoothUI>();
            Wait(() => Text(header, "_bluetoothText") == "DRANOFEN_SN-0002", "the header naming the sensor");

            // The header button asks before disconnecting; No keeps the link, Yes drops it and opens pairing again.
            var button = header.GetComponentsInChildren<Button>(true).First();
            // The first press is answered No, so the link must survive; the second is answered
            // Yes, so it must drop.
            button.onClick.Invoke();
            Find<IVBluetoothDisconnectPopup>()._no.onClick.Invoke();
            Frames.Step(3);
            Assert.True(VirtualSensor.IsConnected);
            button.onClick.Invoke();
            Find<IVBluetoothDisconnectPopup>()._yes.onClick.Invoke();
            // Answering Yes both clears the header and reopens the pairing popup.
            Wait(() => Text(header, "_bluetoothText") == "No device" && Find<IVBluetoothPopup>() != null, "No device and the pairing popup");
            Assert.False(VirtualSensor.IsConnected);

            // Skip stops the scan and closes.
            Frames.Step(2);
            Find<IVBluetoothPopup>()._skipBtn.onClick.Invoke();
            // Skip must end scanning as well as destroy the popup.
            Wait(() => !VirtualSensor.IsScanning && Find<IVBluetoothPopup>() == null, "skip");
        }

        [Fact]
        public void OnConnectTheSerialGivesTheDeviceWalletAndANewerFirmwareOpensTheUpdate()
        {
            // The serial read on connect selects the device wallet of 7 credits set on the server
            // for SN0077.
            VirtualSensor.SetSerial("SN0077");
            Host.Server.SetDeviceWallet("SN0077", 7);
            Host.Server.SetConfig(FirmwareConfig("1.2.0"));
            // The build suffix in the first version is expected to be stripped:
            // CONNECTED_DEVICE_MMI_VERSION reads 1.0.0, and the popup title compares 1.0.0 with
            // the server's 1.2.0.
            VirtualSensor.SetFirmware("1.0.0 (build 5)", "2.0.0");
            ModeTests.SignInAndPair();
            Wait(() => Find<IVFirmwarePopup>() != null, "the firmware popup");
            Assert.Equal("SN0077", IVConfig.CONNECTED_DEVICE_SERIALNUMBER);
            Wait(() => VELSALIO.Model.Me.Instance.Device_CreditBalance == 7, "the device credit");
            Assert.Equal("1.0.0", IVConfig.CONNECTED_DEVICE_MMI_VERSION);
            Assert.Equal("2.0.0", IVConfig.CONNECTED_DEVICE_LM_VERSION);
            Assert.EndsWith("(MMI 1.0.0  >>  1.2.0)", Find<IVFirmwarePopup>()._title.text);
            // IV_BLUETOOTH_UPDATE is asserted true once the newer firmware is offered.
            Assert.True(IVConfig.IV_BLUETOOTH_UPDATE);
        }

        /// <summary>
        /// Builds the server config JSON with a chosen mmi version; the cam version 2.0.0 equals
        /// the second version every test passes to SetFirmware, so only mmi can differ.
        /// </summary>
        static string FirmwareConfig(string mmi) =>
            "{\"application\":{\"windows\":{\"version\":\"1.0.0\",\"store_url\":\"\"}},\"firmware\":{" +
            "\"mmi\":{\"version\":\"" + mmi + "\",\"url\":\"https://cdn.example/live/Firmware/mmi.bin\"}," +
            "\"cam\":{\"version\":\"2.0.0\",\"url\":\"https://cdn.example/live/Firmware/cam.bin\"}}}";

        [Fact]
        public void FirmwareIsWrittenToTheSensorInChunksWithProgressOrFailsWithTheMessage()
        {
            // 5000 bytes of i*7 truncated to a byte (i = 37 gives 259, stored as 3), a repeating
            // pattern whose comparison fails if any part is lost or misplaced.
            var file = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            Host.Server.PutFile("/live/Firmware/mmi.bin", file);
            Host.Server.SetConfig(FirmwareConfig("1.2.0"));
            VirtualSensor.SetFirmware("1.0.0", "2.0.0");
            ModeTests.SignInAndPair();
            Wait(() => Find<IVFirmwarePopup>() != null, "the firmware popup");
            var popup = Find<IVFirmwarePopup>();
            Frames.Step(2);
            popup._updateBtn.onClick.Invoke();
            // The progress UI becoming active is what the test takes as the upload finishing.
            Wait(() => popup._progressUI.activeSelf, "the upload finishing");
            // Exactly one write names a file; it must target the firmware chunk characteristic and
            // carry the whole file.
            var chunk = VirtualSensor.GetWrites().Single(w => w.FileName != null);
            Assert.Equal(VirtualSensor.FirmwareChunkUuid, chunk.Uuid);
            Assert.Equal("mmi.bin", chunk.FileName);
            Assert.Equal(file, chunk.Data);
            Assert.Equal(100, popup._progress.value);
            Assert.Equal("100%", popup._progressText.text);
            // Notifications on the message characteristic are expected to be off after the upload.
            Wait(() => !VirtualSensor.IsNotifying(), "the messages paused for the upload");

            // The sensor comes back after its update: OK closes.
            VirtualSensor.SetFirmware("1.2.0", "2.0.0");
            // The sensor reports 1.2.0, and the link is dropped and paired again through the
            // header, as after a real update.
            VirtualSensor.DropLink();
            Connect();
            Wait(() => !popup._progressUI.activeSelf, "the success state");
            Assert.Equal("Common.OK", popup._updateBtnText.GetComponent<IVLocalizedText>().LocalizationKey);
            Wait(() => IVConfig.CONNECTED_DEVICE_MMI_VERSION == "1.2.0", "the new version read");
            // Paced frames run a second of real time, giving the reconnection time to open a
            // second popup if the check compared versions wrongly.
            Frames.Paced = true;
            Frames.RunFor(1);
            Frames.Paced = false;
            Assert.Single(UnityEngine.Object.FindObjectsOfType<IVFirmwarePopup>()); // the same version asks for no update
            popup._updateBtn.onClick.Invoke();
            Wait(() => !popup, "the popup closing");

            // A newer firmware again at the next connection; a link lost before the upload fails it with the message, and the
            // button turns to Cancel.
            Host.Server.SetConfig(FirmwareConfig("1.3.0"));
            VirtualSensor.DropLink();
            Connect();
            Wait(() => Find<IVFirmwarePopup>() != null, "the firmware popup for 1.3.0");
            popup = Find<IVFirmwarePopup>();
            Frames.Step(2);
            VirtualSensor.DropLink();
            popup._updateBtn.onClick.Invoke();
            Wait(() => popup._progressText.GetComponent<IVLocalizedText>().LocalizationKey == "Popup.FirmwareUpdate.Fail", "the failure message");
            Assert.Equal("Common.Cancel", popup._updateBtnText.GetComponent<IVLocalizedText>().LocalizationKey);
            // After the failure the button stays interactable, so Cancel can be pressed.
            Assert.True(popup._updateBtn.GetComponent<CanvasGroup>().interactable);
        }

        [Fact]
        public void AFirmwareDownloadThatCannotReachItsHostFailsWithTheMessageAndCancelCloses()
        {
            // The mmi download is pointed at port 1 on the local machine, where the test expects
            // the connection to fail.
            Host.Server.SetConfig(FirmwareConfig("1.2.0").Replace("https://cdn.example/live/Firmware/mmi.bin", "http://127.0.0.1:1/mmi.bin"));
            VirtualSensor.SetFirmware("1.0.0", "2.0.0");
            ModeTests.SignInAndPair();
            Wait(() => Find<IVFirmwarePopup>() != null, "the firmware popup");
            var popup = Find<IVFirmwarePopup>();
            Frames.Step(2);
            popup._updateBtn.onClick.Invoke();
            Wait(() => popup._progressText.GetComponent<IVLocalizedText>().LocalizationKey == "Popup.FirmwareUpdate.Fail", "the failure message");
            Assert.Equal("Common.Cancel", popup._updateBtnText.GetComponent<IVLocalizedText>().LocalizationKey);
            // In the failed state the same button is Cancel and closes the popup.
            popup._updateBtn.onClick.Invoke();
            Wait(() => !popup, "the popup closing");
        }

        [Fact]
        public void SensorEventsReachTheGameData()
        {
            ModeTests.SignInAndPair();
            IVClubData.currentClub = IVClubData.ClubType.driver;
            // With a club selection of 0 to 3, status and bfind are expected one higher: status 2
            // becomes 3.
            int shift = IVClubData._clubInfoList[0].GetClub_Sel_Num().Item1 <= 3 ? 1 : 0; // club selection 0..3 counts the zone from 1
            // Cleared so that the Any and Last checks below see only entries caused by these
            // events.
            DataBus.Clear();

            // Event 1 is ready 2, find 1, then three int32 values; 1234 and -250 are expected as
            // 12.34 and -2.5, so they are divided by 100.
            Event(1, new byte[] { 2, 1 }.Concat(I32(1234, -250, 0)).ToArray());
            Wait(() => DataBus.Any(d => d.key == IVGameData.GameDataEnum.Mqtt_ReadyZone), "the ready zone");
            Assert.Equal(2, Last<int>(IVGameData.GameDataEnum.Mqtt_Ready));
            var zone = Last<ReadyZoneData>(IVGameData.GameDataEnum.Mqtt_ReadyZone);
            Assert.Equal((2 + shift, 1 + shift, 12.34f, -2.5f), (zone.status, zone.bfind, zone.bx, zone.by));

            // Event 2 holds seven int16 values: speed, angle, dir and saxis are divided by 100
            // (6543 to 65.43), srate and backspin stay unscaled, and short.MinValue on sidespin
            // must come out as -9999.
            Event(2, I16(6543, 1250, -310, 3200, -1575, 3100, short.MinValue));
            Wait(() => DataBus.Any(d => d.key == IVGameData.GameDataEnum.Shot), "the shot");
            var shot = Last<IVGameData.ShotData>(IVGameData.GameDataEnum.Shot);
            Assert.Equal((65.43f, 12.5f, -3.1f, 3200f, -15.75f, 3100f, -9999f), (shot.speed, shot.angle, shot.dir, shot.srate, shot.saxis, shot.backspin, shot.sidespin));
            // A shot must trigger exactly one 0x87 club data request.
            Wait(() => Commands(0x87).Count == 1, "the club data request after the shot");

            // Event 7 holds four int16 club values, each divided by 100 (1800 to 18).
            Event(7, I16(-150, 220, -410, 1800));
            Wait(() => DataBus.Any(d => d.key == IVGameData.GameDataEnum.SetClubData), "the club data");
            var club = Last<IVGameData.ClubData>(IVGameData.GameDataEnum.SetClubData);
            Assert.Equal((-1.5f, 2.2f, -4.1f, 18f), (club.club_path, club.club_face_angle, club.club_attack_angle, club.club_dynamic_loft));
            // The club path is also copied into the static _club_path_write_only.
            Assert.Equal(-1.5f, IVGameData._club_path_write_only);

            // Event 3 carries an HG_STATUS byte that sets the shot manager's status.
            Event(3, (byte)IVShotManager.HG_STATUS.HG_STATUS_READY);
            Wait(() => IVShotManager.Instance._hg_status == IVShotManager.HG_STATUS.HG_STATUS_READY, "the status");
            // Event 6 carries the charge value, passed on unchanged as 1.
            Event(6, 1);
            Wait(() => DataBus.Any(d => d.key == IVGameData.GameDataEnum.Mqtt_Charge), "the charge");
            Assert.Equal(1, Last<int>(IVGameData.GameDataEnum.Mqtt_Charge));
        }

        [Fact]
        public void BatteryMessagesDrawTheHeaderAndInGameIcons()
        {
            var main = ModeTests.SignInAndPair();
            var battery = Find<IVBatteryUI>();
            // A battery message holds the level and then a state byte, where 1 is treated as
            // discharging and 2 as charging.
            Inject(VirtualSensor.BatteryMessage, 60, 1);
            Wait(() => Text(battery, "_btrText") == "60%", "the battery level");
            var images = battery.GetComponentsInChildren<Image>(true);
            var cover = images.First(i => i.gameObject.name == "_coverIamge");
            var icon = images.First(i => i.gameObject.name == "_batteryImage");
            // At 60 % on battery the cover fill is expected to be 0.25, at 10 % 0.75, and 0 while
            // charging.
            Assert.Equal(0.25f, cover.fillAmount);
            Assert.Equal(60u, IVBatteryUI._currentLevel);
            var discharging = icon.sprite;

            Inject(VirtualSensor.BatteryMessage, 10, 1);
            // An alpha of 0 on the header icon shows that it blinks at 10 %.
            Wait(() => icon.color.a == 0, "the header icon blinking at 10 %");
            Assert.Equal(0.75f, cover.fillAmount);

            Inject(VirtualSensor.BatteryMessage, 10, 2);
            Wait(() => Text(battery, "_btrText") == "10%" && icon.sprite != discharging, "the charging icon");
            Assert.Equal(0f, cover.fillAmount);

            // In a practice mode: the in-game warning icons of the low battery and of the lost link.
            ModeTests.EnterMode(main, h => h._drivingRangesButton);
            var low = Child<Image>(Find<IVBatteryInGameUI>(), "_batteryImage");
            var noLink = Child<Image>(Find<IVBluetoothUIGame>(), "_bluetoothImage");
            // While linked, the in-game no-link icon is fully transparent.
            Assert.Equal(0f, noLink.color.a);
            Inject(VirtualSensor.BatteryMessage, 10, 1);
            Wait(() => low.color.a == 1, "the in-game icon blinking at 10 %");
            VirtualSensor.DropLink();
            Wait(() => noLink.color.a == 1, "the no-link icon");
            // The battery icon goes out and stays out: it does not blink on again within two seconds (a blink takes 1.5 s).
            Assert.False(Frames.RunUntil(() => low.color.a != 0, 2f), "the battery icon blinked after the drop");

            // A mode entered again while the link is still down shows the no-link icon from its start.
            Find<IVPuttingMainPanel>().GetComponent<Button>().onClick.Invoke();
            // The putting panel's button opens the game menu, from which the test goes back home.
            Frames.Step(2);
            Find<VELSALIO.IVGameMenuPopup>()._backToHomeButton.onClick.Invoke();
            Wait(() => SceneManager.GetActiveScene().name == "Main", "the main menu");
            Frames.Step(5);
            main = IVUtil.GetIVMain();
            // The driving range is entered again through the home and mode buttons while the link
            // is still down.
            main._homePanel.GetComponent<IVHome>()._drivingRangesButton.onClick.Invoke();
            Frames.Step(2);
            main._drivingRangesPanel.GetComponent<IVMainMenuPanel>()._graphicModeButton.onClick.Invoke();
            Wait(() => SceneManager.GetActiveScene().name == "DrivingRange" && !SceneManager.GetSceneByName("LoadingScene").isLoaded, "the driving range");
            // The new scene's no-link icon must be opaque from the start, without waiting for a
            // new drop.
            Assert.Equal(1f, Child<Image>(Find<IVBluetoothUIGame>(), "_bluetoothImage").color.a);
        }

        [Fact]
        public void CommandsCarryTheirBytes()
        {
            var main = ModeTests.SignInAndPair();
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Handed, 1); // left-handed
            // Cleared so only commands from the mode entry onwards are counted.
            VirtualSensor.ClearWrites();
            // The driving range turns shot detection on and sends the club with the hand.
            ModeTests.EnterMode(main, h => h._drivingRangesButton);
            // Command 0x81 with byte 2 set to 1 turns detection on; 0x82 carries the club.
            Wait(() => Commands(0x81).Any(c => c[2] == 1) && Commands(0x82).Count > 0, "detection and the club");
            var (sel, num) = IVClubData._clubInfoList.Find(c => c.Exists(IVClubData.currentClub)).GetClub_Sel_Num();
            // Byte 0 is the command id and byte 1 the sequence; the 0x82 payload is club number,
            // selection, then hand (1 for left-handed).
            Assert.Equal(new byte[] { (byte)num, (byte)sel, 1 }, Commands(0x82).Last().Skip(2).Take(3));
            var sent = VirtualSensor.GetCommands();
            // Every command written is 8 bytes long.
            Assert.All(sent, c => Assert.Equal(8, c.Length));
            var ids = sent.Select(c => (int)c[1]).ToList();
            // The expected ids wrap modulo 256: a start of 254 gives 254, 255, 0, 1.
            Assert.Equal(Enumerable.Range(ids[0], ids.Count).Select(i => i & 0xff), ids); // the sequence byte counts up

            // The status poll runs every 4 s while connected, and stops when the link drops.
            Wait(() => Commands(0x83).Count >= 2, "status polls");
            VirtualSensor.DropLink();
            Frames.RunFor(1);
            int polls = Commands(0x83).Count;
            // Nine seconds covers more than two 4 s poll periods, so any poll after the drop would
            // raise the count.
            Frames.RunFor(9);
            Assert.Equal(polls, Commands(0x83).Count);
        }

        [Fact]
        public void AimingStickCalibrationShowsTheAngleAndSavesOrCancels()
        {
            ModeTests.SignInAndPair();
            Frames.RunFor(10.5f); // readings in the first 10 s are taken for the answer to a calibration
            VirtualSensor.ClearWrites();
            // Event 4 is flag 1, a zero byte, then four int32 values, the first the stick angle
            // times 100.
            Event(4, new byte[] { 1, 0 }.Concat(I32(620, 0, 0, 0)).ToArray());
            Wait(() => Find<IVAimingStickPopup>() != null, "the popup opening on a stable reading");
            var popup = Find<IVAimingStickPopup>();
            // Opening the popup sends one club command and one 0x81 command, whose byte 2 is mode
            // 2.
            Wait(() => Commands(0x82).Count == 1 && Commands(0x81).Count == 1, "the club 8/8 and mode 2 commands");
            Assert.Equal(2, Commands(0x81)[0][2]);

            Event(4, new byte[] { 1, 0 }.Concat(I32(620, 0, 0, 0)).ToArray());
            // 620 is expected as R6.2: divided by 100, with positive values on the right.
            Wait(() => Text(popup, "AngleText") == "R6.2", "the angle");
            Assert.Equal("AmingStick.Wrong", Child<IVLocalizedText>(popup, "MessageText").LocalizationKey);
            Assert.False(Child<Transform>(popup, "Ok").gameObject.activeSelf);

            Event(4, new byte[] { 1, 0 }.Concat(I32(-250, 0, 0, 0)).ToArray());
            Wait(() => Text(popup, "AngleText") == "L2.5", "the angle in range");
            // -250 shows as L2.5, is in range, clears the message and shows Ok.
            Assert.Equal("", Child<IVLocalizedText>(popup, "MessageText").LocalizationKey);
            var ok = Child<Button>(popup, "Ok");
            Assert.True(ok.gameObject.activeSelf);
            ok.onClick.Invoke();
            Wait(() => Commands(0x85).Count == 1 && !popup, "the angle sent and the popup closed");
            // The 0x85 payload is confirm 1 followed by the int32 angle times 100 in the machine's
            // byte order.
            Assert.Equal(new byte[] { 1 }.Concat(BitConverter.GetBytes(-250)), Commands(0x85)[0].Skip(2).Take(5));
            Assert.Equal(-2.5f, IVUtil.GetSharedData().GetPlayerPrefsFloat("aiming_stick_angle", 0));
            // Closing the popup sends a second 0x81 command with mode 0.
            Wait(() => Commands(0x81).Count == 2, "mode 0 on close");
            Assert.Equal(0, Commands(0x81)[1][2]);

            // Readings within 10 s of the sent angle are dropped; a later one opens the popup again, and Cancel sends
            // confirm 0 and keeps the saved angle.
            Event(4, new byte[] { 1, 0 }.Concat(I32(100, 0, 0, 0)).ToArray());
            // The reading at 100 comes within 10 s of the sent angle, so no popup opens after a
            // second.
            Frames.RunFor(1);
            Assert.Null(Find<IVAimingStickPopup>());
            Frames.RunFor(10);
            Event(4, new byte[] { 1, 0 }.Concat(I32(100, 0, 0, 0)).ToArray());
            Wait(() => Find<IVAimingStickPopup>() != null, "the popup opening again");
            Frames.Step(2);
            Child<Button>(Find<IVAimingStickPopup>(), "Cancel").onClick.Invoke();
            Wait(() => Commands(0x85).Count == 2, "cancel sent");
            // Cancel sends confirm 0, and the saved aiming_stick_angle stays -2.5.
            Assert.Equal(0, Commands(0x85)[1][2]);
            Assert.Equal(-2.5f, IVUtil.GetSharedData().GetPlayerPrefsFloat("aiming_stick_angle", 0));
        }

        /// <summary>
        /// An IR message is the 4-byte code followed by an action byte; 0 is a first press, and the
        /// test sends 2 as a repeat, which Back and mute must ignore.
        /// </summary>
        static void IR(uint code, byte action = 0) => Inject(VirtualSensor.IRMessage, BitConverter.GetBytes(code).Append(action).ToArray());

        /// <summary>
        /// The UI element selected in the current EventSystem, which remote keys move.
        /// </summary>
        static GameObject Selected => EventSystem.current.currentSelectedGameObject;

        [Fact]
        public void RemoteKeysMoveTheSelectionCloseTheLastPopupAndToggleMute()
        {
            var main = ModeTests.SignInAndPair();
            var home = main._homePanel.GetComponent<IVHome>();
            Wait(() => Selected == home._drivingRangesButton.gameObject, "the first mode button selected after pairing");
            // Half a second passes between remote keys so a key is not dropped for coming too soon
            // after the last.
            Frames.RunFor(0.5f);
            IR(0x6A); // right
            Wait(() => Selected == home._puttingPracticeButton.gameObject, "the selection moving right");
            Frames.RunFor(0.5f);

            // Back closes the last popup on its first press (not on a repeat) and gives the selection back.
            Find<IVBluetoothUI>().GetComponentsInChildren<Button>(true).First().onClick.Invoke();
            var popup = Find<IVBluetoothDisconnectPopup>();
            Wait(() => Selected == popup.m_firstSelectedObject, "the popup's selection");
            // A repeated Back must leave the popup open for at least a second.
            IR(0x9E, 2);
            Frames.RunFor(1);
            Assert.True(popup);
            IR(0x9E);
            // The first Back press destroys the popup, returns the selection to the putting button
            // and keeps the link.
            Wait(() => !popup && Selected == home._puttingPracticeButton.gameObject, "the popup closing and the selection coming back");
            Assert.True(VirtualSensor.IsConnected);

            // Mute sets both sounds to the opposite of the background sound, on the first press only.
            Frames.RunFor(0.5f); // keys other than left and right are taken 0.2 s apart
            // The expected value is the opposite of the current background sound: 0 if it is on, 1
            // if it is off.
            int muted = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Background_sound) != 0 ? 0 : 1;
            IR(0x71);
            Wait(() => (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Background_sound) == muted, "mute");
            Assert.Equal(muted, (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Sound_effect));
            IR(0x71, 2);
            // Neither the repeated mute press nor code 0x12345 may change the setting within the
            // second that follows.
            IR(0x12345);
            Frames.RunFor(1);
            Assert.Equal(muted, (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Background_sound));
        }

        /// <summary>
        /// Finds the first Transform named name, inactive ones included, then its T component;
        /// First throws when no child has that name, and GetComponent yields null when it has no T.
        /// </summary>
        static T Child<T>(Component c, string name) where T : Component =>
            c.GetComponentsInChildren<Transform>(true).First(t => t.gameObject.name == name).GetComponent<T>();
    }
}
