// Part of the player stand-in: scene "Game" (18-hole stroke play) as the authored scene holds what IVGameSystem relies on
// (the four player assets and balls, the cameras and cube faces, the hole cup with its triggers, the score board and
// the winner frames, the in-game HUD), and the course content: the thumbnail atlas, and for each hole of the catalogue's
// courses the Addressables hole asset built from its description file (PlayerData/Holes/<key>.txt: tees, cup, centre
// points, the one-mesh as quads whose material names give the lies, the OB boundary, hazards and their escape poles, the
// photo spots, the minimap layers). Each spot's images are blank ones served by the stand-in server where IVSpotFinder
// looks for them; each minimap layer is a blank JPEG.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace StandIn.Player
{
    public static partial class GameScenes
    {
        static readonly HashSet<(object, string)> s_Served = new HashSet<(object, string)>();
        static byte[][] s_CubeImage;
        static byte[] s_PanoramaImage;
        static byte[] s_MinimapImage;

        static partial void RegisterGame()
        {
            AddressableContent.Register("GolfCourseThumbnailAtlas", () => (SpriteAtlas)Activator.CreateInstance(typeof(SpriteAtlas), true));
            var holes = Path.Combine(Host.DataFolder, "Holes");
            if (!Directory.Exists(holes)) return;
            foreach (var file in Directory.GetFiles(holes, "*.txt"))
                RegisterHole(Path.GetFileNameWithoutExtension(file), File.ReadAllLines(file));
        }

        /// <summary>The game scene (and the Multi scene, which runs the same IVGameSystem): IVGameSystem with the objects that
        /// the authored scene gives it.</summary>
        static void BuildGame()
        {
            var canvas = Ui();
            var root = Root("GameSystem");
            var system = Child(root, "System", typeof(IVGameSystem)).GetComponent<IVGameSystem>();

            var players = new List<IVPlayerInfoSO>();
            var balls = new IVBallController[4];
            Color[] colors = { Color.white, Color.yellow, Color.red, Color.blue };
            for (int i = 0; i < 4; i++)
            {
                var player = ScriptableObject.CreateInstance<IVPlayerInfoSO>();
                player.name = "Player" + (i + 1);
                Set(player, "_playerNetID", i);
                Set(player, "_name", "P" + (i + 1));
                Set(player, "_color", colors[i]);
                players.Add(player);

                var ball = Child(root, "Ball" + (i + 1), typeof(MeshRenderer), typeof(SphereCollider), typeof(Rigidbody),
                    typeof(TrailRenderer), typeof(IVShot), typeof(IVBallController));
                ball.GetComponent<SphereCollider>().radius = 0.0215f;
                // A golf ball's mass (the weight the flight model divides by), no engine gravity (the model adds it).
                var body = ball.GetComponent<Rigidbody>();
                body.mass = 0.04593f;
                body.useGravity = false;
                ball.GetComponent<IVShot>().rb = body;
                Mat(ball, "Ball"); Mat(ball, "Trail", typeof(TrailRenderer));
                var controller = ball.GetComponent<IVBallController>();
                Set(controller, "_trailRenderer", ball.GetComponent<TrailRenderer>());
                Set(controller, "_lineRenderer", Mat(Child(ball, "Line", typeof(LineRenderer)), "Line", typeof(LineRenderer)));
                Set(controller, "_shadowRendrer", Mat(Child(Child(ball, "ShadowParent"), "Shadow", typeof(MeshRenderer)), "Shadow"));
                Set(controller, "_greenRollingTrailRenderer", Mat(Child(ball, "GreenTrail", typeof(TrailRenderer)), "GreenTrail", typeof(TrailRenderer)));
                Set(controller, "_bunkerRollingTrailRenderer", Mat(Child(ball, "BunkerTrail", typeof(TrailRenderer)), "BunkerTrail", typeof(TrailRenderer)));
                balls[i] = controller;
            }
            Set(system, "_playerInfo", players);
            Set(system, "_balls", balls);

            // The shot and bound cameras turn under their rigs; each cube has its six faces.
            var shotRig = Child(root, "ShotCamRig");
            var shotCam = Child(shotRig, "ShotCam", typeof(Camera)).GetComponent<Camera>();
            Set(system, "_shotCam", shotCam);
            var boundRig = Child(root, "BoundCamRig");
            Set(system, "_boundCam", Child(boundRig, "BoundCam", typeof(Camera)).GetComponent<Camera>());
            var shotCube = Child(root, "ShotCube");
            Set(system, "_shotCube", shotCube);
            Set(system, "_shotCubeRenderer", Faces(shotCube));
            var boundCube = Child(root, "BoundCube");
            Set(system, "_boundCube", boundCube);
            Set(system, "_boundCubeRenderer", Faces(boundCube));
            Set(system, "_UICanvas", canvas.GetComponent<Canvas>());
            Child(root, "ImageDownloader", typeof(IVImageDownloader));

            // The hole cup, as the practice green's; its box (the green round the cup) is on the layer "Hole", which the lie reads
            // as green while the one-mesh's collider is off for the ball to drop.
            HoleCup(out var cupRoot, out var cup, out var box, out var rim, out var holeIn, out var concede);
            box.layer = LayerMask.NameToLayer("Hole");
            Set(system, "_holecupRoot", cupRoot);
            Set(system, "_holeBox", box);
            Set(system, "_holeCup", cup);
            Set(system, "_holecupCol", rim);
            Set(system, "_holeInCol", holeIn);
            Set(system, "_concedeCol", concede);

            Set(system, "_360Renderer", Mat(Child(root, "Screen360", typeof(MeshRenderer)), "Screen360"));
            var ready = Child(root, "ReadyBall", typeof(MeshRenderer), typeof(TrailRenderer));
            Mat(ready, "ReadyBall"); Mat(ready, "Trail", typeof(TrailRenderer));
            system._readyUIBall = ready;

            // The score board and the winner frames start closed; the board lists the same four players.
            var board = Child(canvas, "ScoreBoard", typeof(RectTransform), typeof(IVScoreBoard)).GetComponent<IVScoreBoard>();
            Set(board, "_players", players.ToArray());
            Set(board, "_rows", Enumerable.Range(0, 4).Select(i => Child(board.gameObject, "Row" + i, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>()).ToArray());
            Set(board, "_closeButton", Child(board.gameObject, "Close", typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>());
            Set(system, "_scoreBoard", board);
            // The HUD: a card per player, the hole board, the hole-out notice with its four backgrounds.
            for (int i = 0; i < 4; i++)
                Set(Child(canvas, "Player Card " + i, typeof(RectTransform), typeof(IVPlayerInfoItem)).GetComponent<IVPlayerInfoItem>(), "_player", players[i]);
            Child(canvas, "Game Board", typeof(RectTransform), typeof(IVGameBoardUI));
            var notice = Child(canvas, "Hole In Notice", typeof(RectTransform), typeof(IVHoleInNoticeUI)).GetComponent<IVHoleInNoticeUI>();
            notice._backgrounds = Enumerable.Range(0, 4).Select(i => { var sprite = (Sprite)Activator.CreateInstance(typeof(Sprite), true); sprite.name = "HoleInBackground" + i; return sprite; }).ToArray();

            // The minimap shows the same players' balls.
            var minimap = Child(canvas, "Minimap", typeof(RectTransform), typeof(IVMinimap)).GetComponent<IVMinimap>();
            Set(minimap, "_players", players.ToArray());
            minimap._ivGameSystem = system;
            minimap._ballRect = Enumerable.Range(0, 4).Select(i => (RectTransform)Child(minimap.gameObject, "Ball" + i, typeof(RectTransform), typeof(Image)).transform).ToArray();
            Set(system, "_minimap", minimap);

            var winner = Child(canvas, "WinnerUI", typeof(RectTransform), typeof(IVWinnerUI)).GetComponent<IVWinnerUI>();
            Set(winner, "_frames", Enumerable.Range(0, 4).Select(i => Child(winner.gameObject, "Frame" + i, typeof(RectTransform), typeof(IVWinnerFrame)).GetComponent<IVWinnerFrame>()).ToArray());
            Set(winner, "_canvas", canvas.GetComponent<Canvas>());
            Set(system, "_winnerUI", winner);
            GameHud(canvas, system, shotCam, cupRoot);
        }

        /// <summary>The in-game HUD: the lie panel, the club indicator, the shot panel and its value rows, the hole-cup marker
        /// (its label on the canvas, the marker over the flag), the ready indicators, the mulligan button, the sensor icons.</summary>
        static void GameHud(GameObject canvas, IVGameSystem system, Camera shotCam, GameObject cupRoot)
        {
            var lie = Child(canvas, "Field Layer", typeof(RectTransform), typeof(Image), typeof(Button), typeof(IVFieldLayerUI)).GetComponent<IVFieldLayerUI>();
            GameObject[] Items(string name, int count) => Enumerable.Range(0, count).Select(i => Child(lie.gameObject, name + i, typeof(RectTransform))).ToArray();
            Set(lie, "_layerImages", Items("Image", 5));
            Set(lie, "_layerNames", Items("Name", 10));
            Set(lie, "_panelty", Items("Penalty", 3));
            Child(canvas, "Club", typeof(RectTransform), typeof(Image), typeof(Button), typeof(IVClubUI));

            // The shot panel; its rows show a value with its unit label.
            var info = Child(canvas, "Play Info", typeof(RectTransform), typeof(CanvasGroup), typeof(IVPlayInfoUIInGame));
            foreach (var key in new[] { IVGameData.GameDataEnum.Ball_speed, IVGameData.GameDataEnum.Carry, IVGameData.GameDataEnum.Distance_To_Hole })
            {
                var row = Child(info, key.ToString(), typeof(RectTransform), typeof(IVPlayInfoValueItem)).GetComponent<IVPlayInfoValueItem>();
                row._gamedataEnum = key;
                Child(row.gameObject, "Unit", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(IVPlayInfoUnitItem)).GetComponent<IVPlayInfoUnitItem>().key = key;
            }
            foreach (var (key, format) in new[] { (IVGameData.GameDataEnum.Run, "N1"), (IVGameData.GameDataEnum.Back_spin, "N0") })
            {
                var row = Child(info, key.ToString(), typeof(RectTransform), typeof(IVGameDataUI)).GetComponent<IVGameDataUI>();
                (row._gamedataEnum, row._format) = (key, format);
            }

            // The hole-cup marker: the label and its line on the canvas, the marker sprite over the flagstick.
            var label = Child(canvas, "HoleCupMarker", typeof(RectTransform), typeof(IVHoleCupMarkerUI));
            var marker = Child(cupRoot, "HoleCupMarker2D", typeof(SpriteRenderer), typeof(IVHoleCupMarker2D)).GetComponent<IVHoleCupMarker2D>();
            Set(marker, "_UICanvas", canvas.GetComponent<Canvas>());
            Set(marker, "_holeCupMarkerUI", label.GetComponent<RectTransform>());
            Set(marker, "ConnectionLine", Child(canvas, "ConnectionLine", typeof(RectTransform), typeof(Image)));
            Set(marker, "HoleCup", cupRoot);
            var flag = Child(cupRoot, "FlagGroup");
            Child(flag, "stick", typeof(MeshRenderer));
            Set(marker, "FlagGroup", flag);

            Child(canvas, "ReadyUI", typeof(RectTransform), typeof(IVReadyUI)).GetComponent<IVReadyUI>()._camera = shotCam;
            Child(canvas, "ReadyZone", typeof(RectTransform), typeof(CanvasGroup), typeof(IVReadyZoneUI));

            var mulligan = Child(canvas, "Mulligan", typeof(RectTransform), typeof(IVMulliganUI)).GetComponent<IVMulliganUI>();
            mulligan._ivGameSystem = system;
            mulligan._parentUI = Child(mulligan.gameObject, "Button", typeof(RectTransform), typeof(Image), typeof(Button));
            Set(system, "_mulliganBtn", mulligan._parentUI);

            Child(canvas, "Sensor", typeof(RectTransform), typeof(IVBatteryInGameUI), typeof(IVBluetoothUIGame));
        }

        static Renderer[] Faces(GameObject cube) =>
            Enumerable.Range(0, 6).Select(i => Mat(Child(cube, "Face" + i, typeof(MeshRenderer)), "Face" + i)).ToArray();

        /// <summary>Gives the object's renderer the material that the authored object has.</summary>
        static Renderer Mat(GameObject go, string name, Type type = null)
        {
            var renderer = (Renderer)go.GetComponent(type ?? typeof(MeshRenderer));
            renderer.sharedMaterial = new Material((Shader)null) { name = name };
            return renderer;
        }

        // ---- Holes ----

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        static Vector3 V(string[] p, int i) => new Vector3(F(p[i]), F(p[i + 1]), F(p[i + 2]));

        /// <summary>Registers the Addressables asset of one hole (key like "tst01") from its description lines, and serves
        /// its photo spots: the spot lists that IVSpotFinder reads and a blank image at each spot.</summary>
        static void RegisterHole(string key, string[] lines)
        {
            var rows = lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToList();
            string name = key.ToUpperInvariant();
            GameObject[] parts = null;
            for (int i = 0; i < 6; i++)
            {
                int part = i;
                AddressableContent.Register(key, () => (parts != null && parts[part] ? parts : parts = BuildHole(name, rows))[part]);
            }
            foreach (var r in rows.Where(r => r[0] == "minimap"))
                AddressableContent.Register(key, () => new TextAsset(MinimapImage()) { name = r[1] });

            var folder = rows.FirstOrDefault(r => r[0] == "folder");
            if (folder == null || Host.Server == null || s_Served.Contains((Host.Server, key))) return;
            s_Served.Add((Host.Server, key));
            string h = "h" + key.Substring(key.Length - 2);
            string dir = "/live/AssetData/maps/games/" + folder[1] + h;
            var cube = new Dictionary<string, List<string>>();
            var pano = new Dictionary<string, List<string>>();
            foreach (var spots in rows.Where(r => r[0] == "spots"))
            {
                float step = F(spots[5]);
                for (float x = F(spots[1]); x <= F(spots[3]); x += step)
                    for (float z = F(spots[2]); z <= F(spots[4]); z += step)
                    {
                        string spot = IVUtil.GetSpotKey(new Vector3(x, 0f, z));
                        string at = x.ToString(CultureInfo.InvariantCulture) + "_0_" + z.ToString(CultureInfo.InvariantCulture) + "_";
                        string cubeName = h + "_4608_3072_1_" + at;
                        string panoName = h + "_2688_1360_" + at;
                        (cube.TryGetValue(spot, out var c) ? c : cube[spot] = new List<string>()).Add(cubeName + "m.astc");
                        (pano.TryGetValue(spot, out var p) ? p : pano[spot] = new List<string>()).Add(panoName);
                        Host.Server.PutFile($"{dir}/map_c/{spot}/{cubeName}m0.astc", CubeImage()[0]);
                        Host.Server.PutFile($"{dir}/map_c/{spot}/{cubeName}m1.astc", CubeImage()[1]);
                        for (int deg = 0; deg < 360; deg += 10)
                            Host.Server.PutFile($"{dir}/map_p/{spot}/{panoName}{deg}_m.astc", PanoramaImage());
                    }
            }
            Host.Server.PutFile($"{dir}/map_c/{h}_4k.json", Newtonsoft.Json.JsonConvert.SerializeObject(cube));
            Host.Server.PutFile($"{dir}/map_p/{h}.json", Newtonsoft.Json.JsonConvert.SerializeObject(pano));
        }

        /// <summary>The hole's prefabs, as the hole asset holds them: "<KEY>_info" (Tee/1..3, Hole), "<KEY>_centerpoint", the
        /// one-mesh, the OB mesh, the hazards' escape poles and the minimap's boundary lines.</summary>
        static GameObject[] BuildHole(string name, List<string[]> rows)
        {
            var info = Placeholders.MakePrefab(name + "_info");
            var tees = Placeholders.MakePrefabChild(info, "Tee");
            var center = Placeholders.MakePrefab(name + "_centerpoint");
            var obmesh = Placeholders.MakePrefab(name + "_obmesh");
            var escapes = Placeholders.MakePrefab(name + "_escape");
            // The minimap's boundary lines: a child per line ("OB", "Hazard"), its children the vertices in order.
            var poles = Placeholders.MakePrefab(name + "_poleline");
            poles.tag = "Pole_line";
            var quads = new List<(string material, float x0, float z0, float x1, float z1, float y)>();
            foreach (var r in rows)
                switch (r[0])
                {
                    case "tee": Placeholders.MakePrefabChild(tees, r[1]).transform.position = V(r, 2); break;
                    case "hole": Placeholders.MakePrefabChild(info, "Hole").transform.position = V(r, 1); break;
                    case "center": Placeholders.MakePrefabChild(center, "Point" + center.transform.childCount).transform.position = V(r, 1); break;
                    case "quad": quads.Add((r[1], F(r[2]), F(r[3]), F(r[4]), F(r[5]), r.Length > 6 ? F(r[6]) : 0f)); break;
                    case "map":
                    case "hazard":
                        // The OB mesh: the playable area tagged "Map" and each hazard tagged "Hazard", a little above it; the code
                        // casts rays at it, the ball rolls on the one-mesh only.
                        var part = Placeholders.MakePrefabChild(obmesh, r[0] + obmesh.transform.childCount, typeof(MeshCollider));
                        part.layer = LayerMask.NameToLayer("OBmesh");
                        part.tag = r[0] == "map" ? "Map" : "Hazard";
                        part.GetComponent<MeshCollider>().isTrigger = true;
                        part.GetComponent<MeshCollider>().sharedMesh = Quads(new List<(float, float, float, float, float)> { (F(r[1]), F(r[2]), F(r[3]), F(r[4]), r[0] == "map" ? 0f : 0.01f) });
                        var line = Placeholders.MakePrefabChild(poles, (r[0] == "map" ? "OB" : "Hazard") + poles.transform.childCount);
                        foreach (var (x, z) in new[] { (1, 2), (1, 4), (3, 4), (3, 2), (1, 2) })
                            Placeholders.MakePrefabChild(line, "Vertex" + line.transform.childCount).transform.position = new Vector3(F(r[x]), 0f, F(r[z]));
                        break;
                    case "escape":
                        var pole = Placeholders.MakePrefabChild(escapes, "Pole" + escapes.transform.childCount);
                        pole.tag = "Hazard_Escape";
                        pole.transform.position = new Vector3(F(r[1]), 0f, F(r[2]));
                        break;
                }

            // The one-mesh: one sub-mesh per quad, each with the material whose name gives the lie.
            var onemesh = Placeholders.MakePrefab(name + "_onemesh", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            onemesh.layer = LayerMask.NameToLayer("Onemesh");
            var mesh = Quads(quads.Select(q => (q.x0, q.z0, q.x1, q.z1, q.y)).ToList());
            onemesh.GetComponent<MeshFilter>().sharedMesh = mesh;
            onemesh.GetComponent<MeshCollider>().sharedMesh = mesh;
            onemesh.GetComponent<MeshRenderer>().sharedMaterials = quads.Select(q => new Material((Shader)null) { name = q.material }).ToArray();
            return new[] { info, center, onemesh, obmesh, escapes, poles };
        }

        static Mesh Quads(List<(float x0, float z0, float x1, float z1, float y)> quads)
        {
            var mesh = new Mesh();
            var vertices = new List<Vector3>();
            foreach (var q in quads)
            {
                vertices.Add(new Vector3(q.x0, q.y, q.z0)); vertices.Add(new Vector3(q.x0, q.y, q.z1));
                vertices.Add(new Vector3(q.x1, q.y, q.z1)); vertices.Add(new Vector3(q.x1, q.y, q.z0));
            }
            mesh.vertices = vertices.ToArray();
            mesh.subMeshCount = quads.Count;
            for (int i = 0; i < quads.Count; i++)
            {
                int b = i * 4;
                mesh.SetTriangles(new[] { b, b + 1, b + 2, b, b + 2, b + 3 }, i);
            }
            mesh.RecalculateBounds();
            return mesh;
        }

        // ---- Blank photo images, in the layouts the image controllers read ----

        /// <summary>A minimap layer (plain, zoom or height): a blank 2048x2048 JPEG, the size that IVMinimap indexes.</summary>
        static byte[] MinimapImage() => s_MinimapImage ??= BlankJpeg(2048, 2048);

        /// <summary>A section as the image controllers decompress it: a zip archive holding the data.</summary>
        static byte[] Zip(int length)
        {
            using var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (var entry = zip.CreateEntry("data").Open())
                entry.Write(new byte[length], 0, length);
            return stream.ToArray();
        }

        /// <summary>A cube map in two halves: six faces of colour (16-byte header, then 2048x2048 ASTC 6x6 blocks) and
        /// depth (512x512 half floats), then the 128-byte trailer of face offsets and lengths.</summary>
        static byte[][] CubeImage()
        {
            if (s_CubeImage != null) return s_CubeImage;
            byte[] color = Zip(16 + 342 * 342 * 16), depth = Zip(512 * 512 * 2);
            using var data = new MemoryStream();
            var trailer = new byte[128];
            for (int i = 0; i < 6; i++)
            {
                BitConverter.GetBytes((int)data.Length).CopyTo(trailer, 4 * i);
                BitConverter.GetBytes(color.Length).CopyTo(trailer, 32 + 16 * i);
                BitConverter.GetBytes(depth.Length).CopyTo(trailer, 44 + 16 * i);
                data.Write(color); data.Write(depth);
            }
            data.Write(trailer);
            var all = data.ToArray();
            int half = all.Length / 2;
            return s_CubeImage = new[] { all.Take(half).ToArray(), all.Skip(half).ToArray() };
        }

        /// <summary>A 360 view: colour (16-byte header, then 2048x1024 ASTC 10x10 blocks), no water, depth (672x340 16-bit),
        /// padding, then the sizes at 16, 8 and 4 bytes from the end.</summary>
        static byte[] PanoramaImage()
        {
            if (s_PanoramaImage != null) return s_PanoramaImage;
            byte[] color = Zip(16 + 205 * 103 * 16), depth = Zip(672 * 340 * 2);
            using var data = new MemoryStream();
            data.Write(color); data.Write(depth);
            data.Write(Enumerable.Repeat((byte)'.', 4096).ToArray());
            var trailer = new byte[16];
            BitConverter.GetBytes(color.Length).CopyTo(trailer, 0);
            BitConverter.GetBytes(depth.Length).CopyTo(trailer, 12);
            data.Write(trailer);
            return s_PanoramaImage = data.ToArray();
        }
    }
}
