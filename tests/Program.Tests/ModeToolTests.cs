using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using SFB;
using StandIn;
using StandIn.Player;
using StandIn.Sensor;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The mode tools: loading screen, minimaps, spot finder and image streaming, session report, test-mode panel.</summary>
    public class ModeToolTests : GameTest
    {
        // ---- Loading screen ----

        [Fact]
        public void LoadingScreenLoadsTheModeAdditivelyShowsErrorsAndWaitsForTheCharge()
        {
            // A new player process starts with the native plugin unopened (an earlier test's connector may leave the count up).
            typeof(DRANOFENConnector).GetField("refCount", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, 0);
            SceneManager.LoadScene("DRANOFENConnect", LoadSceneMode.Additive);
            RunUntil(() => Find<DRANOFENConnector>() != null, 5f, "the connector");
            Frames.Step(2);
            Find<DRANOFENConnector>().ConnectBLE("00:11:22:33:44:55");
            Await(() => Find<DRANOFENConnector>().IsBLEConnected, 10f, "the sensor");

            IVConfig._landingPage = IVConfig.LANDINGPAGE.PUTTINGPRACTICE_DATAMODE_SCENE;
            SceneManager.LoadScene("LoadingScene");
            RunUntil(() => SceneManager.GetSceneByName("PuttingDataMode").isLoaded, 10f, "the mode scene");
            Assert.True(SceneManager.GetSceneByName("LoadingScene").isLoaded);
            var loading = Find<IVLoadingSystem>();
            var texts = loading.GetComponentsInChildren<TMPro.TMP_Text>(true).ToDictionary(t => t.name);

            // Connected: the charge is asked for every 2 s and the screen stays until the sensor answers.
            float start = Time.time;
            Await(() => VirtualSensor.GetCommands().Count(c => c[0] == 0x86) == 3, 10f, "three charge requests");
            Assert.InRange(Time.time - start, 3.5f, 6f);
            Assert.True(SceneManager.GetSceneByName("LoadingScene").isLoaded);
            Assert.InRange(int.Parse(texts["SliderText"].text.TrimEnd('%')), 80, 98);

            GameScenes.LoadingErrorChannel.RaiseEvent(IVErrorCode.E204);
            Assert.Equal("E204", texts["ErrorText"].text);

            VirtualSensor.InjectMessage(0x11, 6, 0, 1);
            Await(() => !SceneManager.GetSceneByName("LoadingScene").isLoaded, 5f, "the loading scene to unload");
            Assert.Equal(1f, IVUtil._loadingProgressValue);
            Assert.True(SceneManager.GetSceneByName("PuttingDataMode").isLoaded);
        }

        // ---- Minimaps ----

        [Fact]
        public void NearPinMinimapDecodesMergesAndPlacesTheMarkers()
        {
            Setting("distanceUnit", 2);
            // 100 m x 100 m around (0, 0): the height layer (water) covers the south half, z < 0.
            var zoom = Asset("minimap_np_c_0_0_50", Jpeg(2048, 2048, (bx, by) => 200));
            var height = Asset("minimap_np_height_0_0_50", Jpeg(2048, 2048, (bx, by) => by >= 128 ? 100 : 0));

            var ui = new GameObject("MinimapUI", typeof(RectTransform), typeof(IVMinimapNearPin));
            var map = ui.GetComponent<IVMinimapNearPin>();
            var ball = new GameObject("Ball");
            ball.transform.position = new Vector3(0f, 0f, -10f);
            var hole = new GameObject("Hole");
            hole.transform.position = new Vector3(0f, 0f, 10f);
            var image = Part<Image>(ui, "Map");
            var holeRect = Part<RectTransform>(ui, "HoleMarker");
            var ballRect = Part<RectTransform>(ui, "BallMarker");
            var distance = Part<TMPro.TextMeshProUGUI>(ui, "Distance");
            Set(map, ("_minimapZoom", zoom), ("_minimapHeight", height), ("_ball", ball), ("_holecup", hole),
                ("_minimapImage", image), ("_holeRect", holeRect), ("_ballRect", ballRect), ("_distanceText", distance),
                ("_distanceRect", distance.rectTransform), ("_windSpeed", Part<TMPro.TextMeshProUGUI>(ui, "Wind")),
                ("_windDirection", Part<Image>(ui, "WindDir")), ("_maskObj", new GameObject("Mask")), ("_lineTexture", new Texture2D(4, 4)));
            Frames.Step(2);

            IVUtil.SetGameData(IVGameData.GameDataEnum.MinimapUI, 1);
            Await(() => image.sprite != null, 20f, "the minimap image");
            byte[] pixels = image.sprite.texture.GetRawTextureData();
            Assert.InRange(pixels[(10 * 256 + 128) * 3], 99, 101);   // row 10: z = -19 m, water
            Assert.InRange(pixels[(500 * 256 + 128) * 3], 199, 201); // row 500: z = 39 m, green
            Assert.Equal(-0.5f, holeRect.anchoredPosition.y, 2);
            Assert.Equal(-20f * 512f / 60f, ballRect.anchoredPosition.y - holeRect.anchoredPosition.y, 1);
            Assert.Equal("21.9 yd", distance.text);
        }

        [Fact]
        public void GameMinimapShowsTheHoleAheadWithMarkersAndTheAimDistance()
        {
            Setting("distanceUnit", 0);
            // 120 m x 120 m around (0, 30): tee ground (grey 50) south of z = 0, fairway (grey 150) north of it.
            var assets = SingletonMonoBehaviour<IVAddressableAssetsManager>.Instance;
            assets.textAssets = new List<TextAsset> { Asset("mm_h01_a_0_30_60", Jpeg(2048, 2048, (bx, by) => by >= 192 ? 50 : 150)) };
            assets._minimapName[0] = "mm_h01_a_0_30_60";

            IVGameSetting._player_p1 = "Golfer";
            IVClubData.currentClub = IVClubData.ClubType.driver;
            Setting("driver", 200);
            var player = ScriptableObject.CreateInstance<IVPlayerInfoSO>();
            player.ball = new GameObject("Ball");
            player.newholePos = new Vector3(0f, 0f, 60f);
            player.isPlaying = true;
            player.yardage = 60f;
            var systemObject = new GameObject("GameSystem");
            systemObject.SetActive(false);
            var system = systemObject.AddComponent<IVGameSystem>();
            system._currentPlayer = player;

            var ui = new GameObject("Minimap", typeof(RectTransform));
            ui.SetActive(false);
            var map = ui.AddComponent<IVMinimap>();
            map._ivGameSystem = system;
            Set(map, ("_players", new[] { player }));
            map._ballRect = new[] { Part<Image>(ui, "Ball0").rectTransform };
            Placeholders.MarkAuthored(ui);
            ui.SetActive(true);
            Frames.Step(2);

            IVUtil.SetGameData(IVGameData.GameDataEnum.MinimapUI, 0);
            Await(() => map._minimapImage.sprite != null, 20f, "the minimap image");
            byte[] pixels = map._minimapImage.sprite.texture.GetRawTextureData();
            Assert.InRange(pixels[(10 * 256 + 128) * 3], 49, 51);   // row 10: z = -7.5 m
            Assert.InRange(pixels[(300 * 256 + 128) * 3], 149, 151); // row 300: z = 36.7 m
            // 60 m between ball and hole, the view 15 % longer at each end (78 m over 512 pixels), the hole straight up.
            Assert.Equal(60f * 512f / 78f, map._holeRect.anchoredPosition.y - map._ballRect[0].anchoredPosition.y, 1);
            Assert.Equal(0.5f, map._holeRect.anchoredPosition.x, 2);
            Frames.Step(2);
            Assert.Equal("60.0 m", map.distanceIP.text);
        }

        // ---- Spot finder and images ----

        [Fact]
        public void SpotFinderFindsTheNearestSpotAndItsImagesReachTheTextures()
        {
            IVGameSetting._course = "0_0_9";
            string hole = Relative(IVConfig.IV_MAP_CDN_ROOT + IVUtil.GetCourseNameFolder(IVGameSetting._course)) + "h01";
            Put(hole + "/map_p/h01.json", "{\"path\":\"h01\",\"spot_0_0_0\":[\"h01_2688_1360_2.5_1.2_3.75_.jpg\",\"h01_2688_1360_8.25_1.2_4.5_.jpg\"]}");
            Put(hole + "/map_c/h01_4k.json", "{\"path\":\"h01\",\"spot_0_0_0\":[\"h01_4608_3072_1_2.5_1.2_3.75_\",\"h01_4608_3072_1_8.25_1.2_4.5_\"]}");
            var finder = IVSpotFinder.Instance;
            finder.GetJsonImagePositionData(1);
            var from = Vector3.zero;
            string pano = finder.FindSpot(new Vector3(7f, 1f, 4f), false, 1, ref from);
            Assert.Equal(IVConfig.IV_MAP_CDN_ROOT + IVUtil.GetCourseNameFolder(IVGameSetting._course) + "h01/map_p/spot_0_0_0/h01_2688_1360_8.25_1.2_4.5_", pano);
            Assert.Equal(new Vector3(8.25f, 1.2f, 4.5f), from);
            string cube = finder.FindSpot(new Vector3(3f, 1f, 3f), true, 1, ref from);
            Assert.EndsWith("h01/map_c/spot_0_0_0/h01_4608_3072_1_2.5_1.2_3.75_m.astc", cube);
            finder.GetSpotListFromServer(1);
            Assert.EndsWith("h01/map_p/spot_0_0_0/h01_2688_1360_8.25_1.2_4.5__", finder.FindSpot(new Vector3(7f, 1f, 4f), 1, false, ref from));

            // The 360 view of the aim direction (and its two neighbours) and the six cube faces, each in two halves.
            var views = new[] { 0, 350, 10 }.ToDictionary(d => d, d => Panorama((byte)(d / 10 + 1)));
            foreach (var v in views) Put(Relative(pano) + v.Key + "_m.astc", v.Value.file);
            var faces = Cubemap(out byte[] part0, out byte[] part1);
            Put(Relative(cube).Replace("m.astc", "m0.astc"), part0);
            Put(Relative(cube).Replace("m.astc", "m1.astc"), part1);

            var (panorama, cubemap) = Controllers();
            var errors = new List<IVErrorCode>();
            GameScenes.LoadingErrorChannel.Subscribe(errors.Add);
            var screen = Screen("Screen");
            panorama.GetImage(pano, 7);
            Await(() => panorama.State == IV360ImageController.ImageState.GetDone, 20f, "the 360 view");
            panorama.SetImage(screen);
            Assert.Equal(IV360ImageController.ImageState.SetDone, panorama.State);
            Assert.Equal(views[0].color, Raw(screen, "_MainTex").Take(views[0].color.Length));
            Assert.Equal(views[0].water, Raw(screen, "_WaterMaskTex"));
            Assert.Equal(views[0].depth, Raw(screen, "_DepthTexture"));
            Await(() => panorama.State == IV360ImageController.ImageState.GetSideDone, 20f, "the neighbouring views");

            var cubeFaces = Enumerable.Range(0, 6).Select(i => Screen("Face" + i)).ToArray();
            cubemap.GetImage(cube);
            Await(() => cubemap.State == IVCubemapImageController.ImageState.GetDone, 20f, "the cubemap");
            cubemap.SetImage(cubeFaces);
            Await(() => cubemap.State == IVCubemapImageController.ImageState.SetDone, 20f, "the cube faces");
            for (int i = 0; i < 6; i++)
            {
                Assert.Equal(faces[i].color, Raw(cubeFaces[i], "_MainTex").Take(faces[i].color.Length));
                Assert.Equal(faces[i].depth, Raw(cubeFaces[i], "_DepthTexture"));
            }
            Assert.Empty(errors);
        }

        [Fact]
        public void FailedImageDownloadsRaiseTheirErrorCodes()
        {
            string spot = IVConfig.IV_MAP_CDN_ROOT + "imperial/h02/map_p/spot_0_0_0/h02_2688_1360_1_1_1_";
            var (panorama, cubemap) = Controllers();
            var errors = new List<IVErrorCode>();
            GameScenes.LoadingErrorChannel.Subscribe(errors.Add);

            panorama.GetImage(spot, 0); // nothing served there
            Await(() => panorama.State == IV360ImageController.ImageState.Error, 10f, "the 360 failure");
            Assert.Equal(new[] { IVErrorCode.E104 }, errors);

            var bad = Panorama(1).file;
            bad[16] = 0; // the colour section's archive no longer starts with a zip entry
            Put(Relative(spot) + "0_m.astc", bad);
            panorama.GetImage(spot, 0);
            Await(() => errors.Count == 2, 10f, "the decompress failure");
            Assert.Equal(IVErrorCode.E406, errors.Last());
            Assert.Equal(IVErrorCode.E406, panorama.ErrorCode);

            Cubemap(out byte[] part0, out _);
            string cube = spot.Replace("map_p", "map_c") + "m.astc";
            Put(Relative(cube).Replace("m.astc", "m0.astc"), part0); // the second half is missing
            cubemap.GetImage(cube);
            Await(() => errors.Count == 3, 10f, "the cubemap failure");
            Assert.Equal(IVErrorCode.E103, errors.Last());
            Assert.Equal(IVCubemapImageController.ImageState.Error, cubemap.State);
        }

        // ---- Session report ----

        [Fact]
        public void ShotLoggerWritesTheSortedReportWithAveragesAndAppendsALoadedOne()
        {
            // The report folder lies four levels above the persistent-data folder, as on Windows (…\AppData\LocalLow\Company\Product).
            Frames.PersistentDataPath = Path.Combine(DataPath, "AppData", "LocalLow", "Company", "Product");
            Setting("distanceUnit", 0);
            Setting("speedUnit", 0);
            Setting("greenSpeed", 0);
            IVConfig._landingPage = IVConfig.LANDINGPAGE.DRIVINGRANGES_SCENE;
            var logger = new GameObject("ShotLogger", typeof(IVShotLogger)).GetComponent<IVShotLogger>();
            Frames.Step(2);
            Assert.True(Directory.Exists(Path.Combine(DataPath, "Downloads\\DorvoRix")));

            Shot(IVClubData.ClubType.iron7, 40f, 140f);
            Shot(IVClubData.ClubType.driver, 70f, 230f);
            Shot(IVClubData.ClubType.iron7, 42f, 150f);

            string first = Path.Combine(DataPath, "first.csv");
            string message = null;
            StandaloneFileBrowser.NextSavePath = first;
            logger.SaveSession("session.csv", m => message = m);
            Assert.Equal("Saved Session.\n\n" + first, message);
            string[] lines = File.ReadAllLines(first);
            Assert.StartsWith("Dates,", lines[0]);
            Assert.EndsWith("Place,Driving Range", lines[0]);
            Assert.StartsWith("Club,Index,Ball Speed(m/s)", lines[2]);
            Assert.StartsWith("i7,0,40.0,", lines[3]);
            Assert.StartsWith("i7,1,42.0,", lines[4]);
            Assert.StartsWith(",Average,41.0,", lines[5]);
            Assert.Contains(",145.0,", lines[5]);
            Assert.Contains("Total(m)", lines[2]);
            Assert.StartsWith("dr,0,70.0,", lines[6]);
            Assert.StartsWith(",Average,70.0,", lines[7]);

            StandaloneFileBrowser.NextOpenPaths = new[] { first };
            logger.LoadSession("0", m => message = m);
            Assert.Equal("Loaded Session.\n\n" + first, message);
            string second = Path.Combine(DataPath, "second.csv");
            StandaloneFileBrowser.NextSavePath = second;
            logger.SaveSession("session.csv");
            Assert.EndsWith("\n\n" + File.ReadAllText(first), File.ReadAllText(second));

            string putting = Path.Combine(DataPath, "putting.csv");
            File.WriteAllText(putting, "Dates,20260101,Place,Putting\n");
            StandaloneFileBrowser.NextOpenPaths = new[] { putting };
            logger.LoadSession("0", m => message = m);
            Assert.StartsWith("Fail to Loaded Session.", message);
        }

        // ---- Test-mode panel ----

        [Fact]
        public void TestModePanelShootsTheTypedShotAndTheClubPresets()
        {
            Scenes.Load("DrivingRange");
            var panel = GameScenes.TestModePanel(GameObject.FindGameObjectWithTag(IVConfig.TAG_CANVAS));
            RunUntil(() => IVUtil._loadingProgressValue >= 0.8f, 10f, "the driving range");
            var group = panel.GetComponent<CanvasGroup>();

            IVUtil.ShowGameMenuPopup();
            Frames.Step(2);
            Find<VELSALIO.IVGameMenuPopup>()._switchModeButton.onClick.Invoke();
            Assert.Equal(1f, group.alpha);

            panel._speedInput.text = "60";
            panel._angleInput.text = "14";
            panel._spinInput.text = "3000";
            panel._spinAxisInput.text = "-10";
            panel._directionInput.text = "2";
            Assert.Equal(3000f * Mathf.Cos(-10f * Mathf.Deg2Rad), IVUtil.GetGameData(IVGameData.GameDataEnum.Back_spin), 1);
            Assert.Equal(3000f * Mathf.Sin(-10f * Mathf.Deg2Rad), IVUtil.GetGameData(IVGameData.GameDataEnum.Side_spin), 1);
            Assert.True(ShootWithSpace() > 0f);
            Assert.Equal(60f, IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed));
            Assert.Equal(2f, IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_direction));
            Assert.Equal(3000f, IVUtil.GetGameData(IVGameData.GameDataEnum.Spin_rate)); // the shot took the typed spin

            panel.Preset((int)IVClubData.ClubType.S_Wedge);
            Assert.Equal("10,000", panel._spinInput.text);
            Assert.Equal(10000f, IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_spin));
            Assert.True(ShootWithSpace() > 0f);
            Assert.Equal(38f, IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed));
            Assert.Equal(25f, IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_angle));
        }

        /// <summary>Space (in test mode, with the panel shown) shoots; returns the shot's total distance.</summary>
        static float ShootWithSpace()
        {
            bool done = false;
            IVGameData.GameDataDelegate onData = (key, value) => done |= key == IVGameData.GameDataEnum.Shot_Done;
            IVGameData._gameDataDelegate += onData;
            IVConfig.TEST_MODE = true;
            try
            {
                Frames.PressKey(KeyCode.Space);
                RunUntil(() => done, 30f, "the shot");
            }
            finally
            {
                IVConfig.TEST_MODE = false;
                IVGameData._gameDataDelegate -= onData;
            }
            return IVUtil.GetGameData(IVGameData.GameDataEnum.Distance);
        }

        static void Shot(IVClubData.ClubType club, float speed, float total)
        {
            IVClubData.currentClub = club;
            IVUtil.SetGameData(IVGameData.GameDataEnum.Ball_speed, speed);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Distance, total);
            IVUtil.SetGameData(IVGameData.GameDataEnum.After_Shot, 1);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Shot_Done, 1);
        }

        // ---- Helpers ----

        /// <summary>A saved setting's value, as the settings store loads it.</summary>
        static void Setting(string field, int value) =>
            typeof(IVGameSetting).GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, value);

        /// <summary>Runs frames at the clock's pace (so that the server's and the sensor's threads keep up) until the condition holds.</summary>
        static void Await(Func<bool> condition, float seconds, string what)
        {
            Frames.Paced = true;
            try { RunUntil(condition, seconds, what); }
            finally { Frames.Paced = false; }
        }

        static void Set(object target, params (string field, object value)[] fields)
        {
            foreach (var (field, value) in fields) GameScenes.Set(target, field, value);
        }

        static T Part<T>(GameObject parent, string name) where T : Component =>
            GameScenes.Child(parent, name, typeof(RectTransform), typeof(T)).GetComponent<T>();

        /// <summary>A binary text asset, as Addressables gives it from a file.</summary>
        TextAsset Asset(string name, byte[] data)
        {
            string folder = Path.Combine(DataPath, "assets");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, name + ".bytes"), data);
            AddressableContent.Root = folder;
            var handle = Addressables.LoadAssetAsync<TextAsset>(name);
            RunUntil(() => handle.IsDone, 5f, "the asset");
            return handle.Result;
        }

        /// <summary>A baseline greyscale JPEG whose 8x8 blocks are flat, each of the grey that shade(blockX, blockY) gives.</summary>
        static byte[] Jpeg(int width, int height, Func<int, int, int> shade)
        {
            var o = new List<byte> { 0xFF, 0xD8 };
            void Segment(int marker, params byte[] body)
            {
                o.AddRange(new byte[] { 0xFF, (byte)marker, (byte)((body.Length + 2) >> 8), (byte)(body.Length + 2) });
                o.AddRange(body);
            }
            Segment(0xDB, new byte[] { 0 }.Concat(Enumerable.Repeat((byte)1, 64)).ToArray());
            Segment(0xC0, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 1, 1, 0x11, 0);
            Segment(0xC4, 0x00, 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11);
            Segment(0xC4, 0x10, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0x00); // AC: end of block only, code "0"
            Segment(0xDA, 1, 1, 0x00, 0, 63, 0);
            int acc = 0, count = 0;
            void Bits(int code, int length)
            {
                for (int i = length - 1; i >= 0; i--)
                {
                    acc = acc << 1 | (code >> i & 1);
                    if (++count < 8) continue;
                    o.Add((byte)acc);
                    if (acc == 0xFF) o.Add(0);
                    acc = 0; count = 0;
                }
            }
            int[] dcCode = { 0, 2, 3, 4, 5, 6, 14, 30, 62, 126, 254, 510 };
            int[] dcLength = { 2, 3, 3, 3, 3, 3, 4, 5, 6, 7, 8, 9 };
            int previous = 0;
            for (int by = 0; by < (height + 7) / 8; by++)
                for (int bx = 0; bx < (width + 7) / 8; bx++)
                {
                    int dc = 8 * (shade(bx, by) - 128), diff = dc - previous, size = 0;
                    previous = dc;
                    while (Math.Abs(diff) >> size != 0) size++;
                    Bits(dcCode[size], dcLength[size]);
                    if (size > 0) Bits(diff > 0 ? diff : diff + (1 << size) - 1, size);
                    Bits(0, 1);
                }
            if (count > 0) Bits((1 << (8 - count)) - 1, 8 - count);
            o.AddRange(new byte[] { 0xFF, 0xD9 });
            return o.ToArray();
        }

        static string Relative(string url) => url.Substring(Host.Server.BaseAddress.Length - 1);
        static void Put(string path, string text) => Host.Server.PutFile(path, Encoding.UTF8.GetBytes(text));
        static void Put(string path, byte[] data) => Host.Server.PutFile(path, data);
        static MeshRenderer Screen(string name)
        {
            var renderer = new GameObject(name, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
            return renderer;
        }

        static byte[] Raw(Renderer r, string texture) => ((Texture2D)r.material.GetTexture(texture)).GetRawTextureData();

        static (IV360ImageController, IVCubemapImageController) Controllers()
        {
            var go = new GameObject("Images", typeof(IVImageDownloader), typeof(IV360ImageController), typeof(IVCubemapImageController));
            var panorama = go.GetComponent<IV360ImageController>();
            var cubemap = go.GetComponent<IVCubemapImageController>();
            GameScenes.Set(panorama, "_loadingErrorChannel", GameScenes.LoadingErrorChannel);
            GameScenes.Set(cubemap, "_loadingErrorChannel", GameScenes.LoadingErrorChannel);
            return (panorama, cubemap);
        }

        /// <summary>Data with a little noise at its start (so that it does not compress to nothing), zeros after.</summary>
        static byte[] Data(int length, int seed)
        {
            var data = new byte[length];
            var random = new System.Random(seed);
            for (int i = 0; i < 4096; i++) data[i] = (byte)random.Next(256);
            return data;
        }

        /// <summary>A compressed section: the 16-byte header naming "zip", then a zip archive holding the data.</summary>
        static byte[] Zip(byte[] data)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (var entry = zip.CreateEntry("d").Open())
                entry.Write(data, 0, data.Length);
            var section = new byte[16];
            Encoding.ASCII.GetBytes("zip").CopyTo(section, 0);
            return section.Concat(stream.ToArray()).ToArray();
        }

        /// <summary>One 360 view (2048x1024 ASTC 10x10 colour after a 16-byte header, 672x340 water and depth), sections then sizes.</summary>
        static (byte[] file, byte[] color, byte[] water, byte[] depth) Panorama(byte seed)
        {
            var color = Data(205 * 103 * 16, seed);
            var water = Data(672 * 340, seed + 100);
            var depth = Data(672 * 340 * 2, seed + 200);
            var c = Zip(new byte[16].Concat(color).ToArray());
            var w = Zip(water);
            var d = Zip(depth);
            var trailer = new byte[16];
            BitConverter.GetBytes(c.Length).CopyTo(trailer, 0);
            BitConverter.GetBytes(w.Length).CopyTo(trailer, 8);
            BitConverter.GetBytes(d.Length).CopyTo(trailer, 12);
            return (c.Concat(w).Concat(d).Concat(trailer).ToArray(), color, water, depth);
        }

        /// <summary>The six faces (2048x1536 ASTC 6x6 colour after a 16-byte header, 512x512 half depth), joined with the
        /// 128-byte trailer of offsets and lengths and cut in two halves.</summary>
        static (byte[] color, byte[] depth)[] Cubemap(out byte[] part0, out byte[] part1)
        {
            var faces = new (byte[] color, byte[] depth)[6];
            var data = new List<byte>();
            var trailer = new byte[128];
            for (int i = 0; i < 6; i++)
            {
                faces[i] = (Data(342 * 256 * 16, 10 + i), Data(512 * 512 * 2, 20 + i));
                var c = Zip(new byte[16].Concat(faces[i].color).ToArray());
                var d = Zip(faces[i].depth);
                BitConverter.GetBytes(data.Count).CopyTo(trailer, i * 4);
                BitConverter.GetBytes(c.Length).CopyTo(trailer, 32 + i * 16);
                BitConverter.GetBytes(d.Length).CopyTo(trailer, 44 + i * 16);
                data.AddRange(c);
                data.AddRange(d);
            }
            data.AddRange(trailer);
            part0 = data.Take(data.Count / 2).ToArray();
            part1 = data.Skip(data.Count / 2).ToArray();
            return faces;
        }
    }
}
