// Part of the player stand-in: the practice modes' scenes (driving range, putting, near-pin and the three data modes)
// as the authored scenes hold them for the game's code: the ground and green meshes the ball physics ray-casts
// against (layer "Onemesh", sub-meshes named after their surface), the ball with its rigidbody and shot component,
// the mode's root component with the fields that the code reads, and the driving range's floor button. The map images
// that the asset download leaves under the persistent folder (AssetData/maps/<mode>/default/map_c) are written there,
// blank, when missing.
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;

namespace StandIn.Player
{
    public static partial class GameScenes
    {
        static partial void RegisterModes()
        {
        }

        public static void BuildDrivingRange()
        {
            var canvas = Ui();
            PracticeTools(canvas);
            MapImages("dr", "dr_4608_3072_0_436.1171_11.0335_347_m", "dr_4608_3072_0_436.1171_17.5435_347_m");
            Ground("DrivingRange_onemesh", "Onemesh", "fairway", new Vector3(250f, 9.42f - 0.02135f, 347f), 800f);
            var ball = Ball();
            ball.AddComponent<IVBallController>();
            ball.AddComponent<IVBallTrailer2D>();
            var system = Root("DrivingRangeSystem", typeof(IVDrivingRangesSystem)).GetComponent<IVDrivingRangesSystem>();
            system._ball = ball;
            system._ivShot = ball.GetComponent<IVShot>();
            system._teeCube = Cube("TeeCube", out system._teeCubeRender);
            system._boundCube = Cube("BoundCube", out system._boundCubeRender);
            // The floor button, wired in the authored scene to the system's handler.
            Child(canvas, "FloorButton", typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(system.ChangeFloorButtonEvent);
        }

        public static void BuildPutting()
        {
            PracticeTools(Ui());
            MapImages("pt", "pt_4608_3072_0_91.39481_11.02637_80.8083_m", "pt_4608_3072_0_93.51752_12.72638_82.92823_m",
                "pt_4608_3072_0_95.64022_12.72638_85.04816_m", "pt_4608_3072_0_97.76292_12.72638_87.1681_m",
                "pt_4608_3072_0_99.88563_12.72638_89.28803_m", "pt_4608_3072_0_102.0083_12.72638_91.40797_m");
            var centre = new Vector3(100f, 10f, 90f);
            // The surface mesh answers the ray casts (field mask, heights); the ball rolls on the green's collider.
            Ground("Putting_onemesh", "Onemesh", "green", centre, 60f).GetComponent<MeshCollider>().isTrigger = true;
            var green = Ground("Green", "Green", "green", centre, 60f);
            var ball = Ball();
            ball.AddComponent<IVBallController>();
            ball.transform.position = new Vector3(94.225f, 10.02135f, 83.6348f);
            var system = Child(Root("PuttingSystem"), "System", typeof(IVPuttingSceneManager)).GetComponent<IVPuttingSceneManager>();
            system._ball = ball;
            system._greenCollider = green.GetComponent<MeshCollider>();
            system._puttCube = Cube("PuttCube", out system._puttCubeRender);
            system._rollingCube = Cube("RollingCube", out system._rollingCubeRender);
            HoleCup(out system._holecupRoot, out system._holeCup, out system._holeBox, out system._holecupCol, out system._holeInCol, out system._ConcedeCol);
            system._holecupRoot.transform.position = new Vector3(109.64f, 10f, 99.58f);
            Child(Root("TreeManager", typeof(IVTreeManager)), "WindZone", typeof(WindZone));
            system._ivTreeManager = GameObject.Find("TreeManager").GetComponent<IVTreeManager>();
        }

        public static void BuildNearPin()
        {
            var canvas = Ui();
            PracticeTools(canvas);
            var pin = new Vector3(184f, 0f, 186f);
            // Shot cameras straight down the range from the pin every 15 m, so that each target distance of the settings
            // (10 to 200 in metres or yards) lands in the hole-cup area from one of them; one green camera and one bound camera;
            // the list as the scene's text asset holds it (header, shot images, separator, green images, separator, bound images).
            var shots = new System.Collections.Generic.List<string>();
            for (int d = 10; d <= 205; d += 15) shots.Add($"np_4608_3072_0_184_1.5_{186 - d - 4}_m");
            string green = "np_4608_3072_0_184_1.5_176_m", bound = "bd_4608_3072_0_190_1.5_170_m";
            MapImages("np", shots.ToArray());
            MapImages("np", green, bound);
            var list = "name\r\n" + string.Join("\r\n", shots) + "\r\n-\r\n" + green + "\r\n-\r\n" + bound;

            var map = Course("Onemesh", pin, 500f, 30f);
            var area = Root("HolecupArea", typeof(BoxCollider));
            area.layer = LayerMask.NameToLayer("Ignore Raycast");
            area.transform.position = pin + Vector3.up * 1.5f;
            area.GetComponent<BoxCollider>().size = new Vector3(20f, 1f, 20f);
            area.GetComponent<BoxCollider>().isTrigger = true;
            var ball = Ball();
            ball.AddComponent<IVBallController>();
            var manager = Root("NearpinSystem", typeof(IVNearPinSceneManager)).GetComponent<IVNearPinSceneManager>();
            HoleCup(out var root, out var cup, out var box, out var rim, out var holeIn, out var concede);
            root.transform.position = pin;
            Set(manager, "_ball", ball);
            Set(manager, "_mapCollider", map.GetComponent<MeshCollider>());
            Set(manager, "_holecupArea", area.GetComponent<BoxCollider>());
            Set(manager, "_imageListTextAsset", new TextAsset(list));
            Set(manager, "_holecupRoot", root);
            Set(manager, "_holeCup", cup);
            Set(manager, "_holeBox", box);
            Set(manager, "_holeBoxCollider", box.GetComponent<MeshCollider>());
            Set(manager, "_holecupCol", rim);
            Set(manager, "_holeInCol", holeIn);
            Set(manager, "_concedeCol", concede);
            Set(manager, "_shotCube", Cube("ShotCube", out var shotFaces));
            Set(manager, "_teeCubemapRenderers", shotFaces);
            Set(manager, "_boundCube", Cube("BoundCube", out var boundFaces));
            Set(manager, "_boundCubemapRenderers", boundFaces);
            var trees = Root("TreeManager", typeof(IVTreeManager));
            Child(trees, "WindZone", typeof(WindZone));
            Set(manager, "_treeManager", trees.GetComponent<IVTreeManager>());
            MinimapNearPin(canvas, ball, root, pin);
        }

        /// <summary>The near-pin minimap ("MinimapUI"): the green's zoom layer and its height layer (2048 px JPEGs, blank, covering
        /// 100 m round the pin as their names say), the map image under its mask, the hole and ball markers, the wind and
        /// distance texts and the line's texture.</summary>
        static void MinimapNearPin(GameObject canvas, GameObject ball, GameObject hole, Vector3 pin)
        {
            var ui = Child(canvas, "MinimapUI", typeof(RectTransform));
            var mask = Child(ui, "Mask", typeof(RectTransform), typeof(Image));
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(256f, 512f);
            var map = Child(mask, "Map", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            var distance = Child(mask, "Distance", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            var minimap = ui.AddComponent<IVMinimapNearPin>();
            string at = $"{pin.x}_{pin.z}_50";
            Set(minimap, "_minimapZoom", new TextAsset(BlankJpeg(2048, 2048)) { name = "minimap_np_c_" + at });
            Set(minimap, "_minimapHeight", new TextAsset(BlankJpeg(2048, 2048)) { name = "minimap_np_height_" + at });
            Set(minimap, "_minimapImage", map);
            Set(minimap, "_maskObj", mask);
            Set(minimap, "_holeRect", Child(mask, "HoleMarker", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>());
            Set(minimap, "_ballRect", Child(mask, "BallMarker", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>());
            Set(minimap, "_ball", ball);
            Set(minimap, "_holecup", hole);
            Set(minimap, "_lineTexture", new Texture2D(8, 8) { name = "MinimapLine" });
            Set(minimap, "_windSpeed", Child(ui, "WindSpeed", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(minimap, "_windDirection", Child(ui, "WindDirection", typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            Set(minimap, "_distanceText", distance);
            Set(minimap, "_distanceRect", distance.rectTransform);
        }

        /// <summary>A course's surface mesh (layer "Onemesh"): a fairway square and, a millimetre above it, a square of green
        /// round the pin, as two sub-meshes named by their materials.</summary>
        public static GameObject Course(string name, Vector3 pin, float size, float greenSize)
        {
            var go = Ground(name, "Onemesh", "fairway", pin, size);
            var mesh = go.GetComponent<MeshFilter>().sharedMesh;
            float h = size / 2f, g = greenSize / 2f;
            mesh.vertices = new[] { new Vector3(-h, 0, -h), new Vector3(-h, 0, h), new Vector3(h, 0, h), new Vector3(h, 0, -h),
                new Vector3(-g, 0.001f, -g), new Vector3(-g, 0.001f, g), new Vector3(g, 0.001f, g), new Vector3(g, 0.001f, -g) };
            mesh.subMeshCount = 2;
            mesh.SetTriangles(new[] { 0, 1, 2, 0, 2, 3 }, 0);
            mesh.SetTriangles(new[] { 4, 5, 6, 4, 6, 7 }, 1);
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            go.GetComponent<MeshCollider>().sharedMesh = mesh;
            go.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("Standard")) { name = "fairway" }, new Material(Shader.Find("Standard")) { name = "green" } };
            return go;
        }

        /// <summary>The hole: the cup (4.25 in across, 10 cm deep) and the box (the cup with the green around it) whose collider
        /// takes over from the green's when the ball comes to the rim slowly, the trigger over the opening and down the cup, the hole-in trigger at the bottom and the concede ring (2 ft).</summary>
        public static void HoleCup(out GameObject root, out GameObject cup, out GameObject box, out HoleCup rim, out HoleCup holeIn, out HoleCup concede)
        {
            root = Root("HoleCupRoot");
            cup = Child(root, "HoleCup", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            cup.GetComponent<MeshFilter>().sharedMesh = CupMesh(0f);
            cup.GetComponent<MeshCollider>().enabled = false;
            cup.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
            box = Child(root, "HoleBox", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            box.GetComponent<MeshFilter>().sharedMesh = CupMesh(0.5f);
            box.GetComponent<MeshCollider>().sharedMesh = box.GetComponent<MeshFilter>().sharedMesh;
            box.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
            rim = Child(root, "HoleCupCollider", typeof(BoxCollider), typeof(HoleCup)).GetComponent<HoleCup>();
            rim.GetComponent<BoxCollider>().center = new Vector3(0f, -0.1f, 0f);
            rim.GetComponent<BoxCollider>().size = new Vector3(0.108f, 0.3f, 0.108f);
            rim.GetComponent<BoxCollider>().isTrigger = true;
            holeIn = Trigger(root, "HoleInCollider", new Vector3(0f, -0.07f, 0f), 0.03f);
            concede = Trigger(root, "ConcedeCollider", Vector3.zero, 0.6096f);
        }

        // The cup's meshes as authored (local z up; the rim and the green around it at z 0, snapped to the green by the
        // code): a square of green a metre across with the cup's opening, the cup's four walls facing in and its bottom.
        static Mesh CupMesh(float plate)
        {
            const float h = 0.054f, d = 0.1f;
            var corners = new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) };
            var v = new Vector3[12];
            for (int i = 0; i < 4; i++)
            {
                v[i] = new Vector3(corners[i].x * h, corners[i].y * h, -d);
                v[i + 4] = new Vector3(corners[i].x * h, corners[i].y * h, 0f);
                v[i + 8] = new Vector3(corners[i].x * plate, corners[i].y * plate, 0f);
            }
            var t = new System.Collections.Generic.List<int> { 0, 1, 2, 0, 2, 3 };
            for (int i = 0; i < 4; i++)
            {
                int j = (i + 1) % 4;
                t.AddRange(new[] { i, j + 4, j, i, i + 4, j + 4 });
                if (plate > h) t.AddRange(new[] { i + 8, j + 8, j + 4, i + 8, j + 4, i + 4 });
            }
            var mesh = new Mesh { name = "Cup", vertices = v, triangles = t.ToArray() };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        static HoleCup Trigger(GameObject parent, string name, Vector3 at, float radius)
        {
            var go = Child(parent, name, typeof(SphereCollider), typeof(HoleCup));
            go.transform.localPosition = at;
            go.GetComponent<SphereCollider>().radius = radius;
            go.GetComponent<SphereCollider>().isTrigger = true;
            return go.GetComponent<HoleCup>();
        }

        /// <summary>The cube that a cubemap image is shown on: six face renderers, each with its own material.</summary>
        public static GameObject Cube(string name, out Renderer[] faces)
        {
            var cube = Root(name);
            faces = new Renderer[6];
            for (int i = 0; i < 6; i++)
            {
                faces[i] = Child(cube, "Face" + i, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
                faces[i].sharedMaterial = new Material(Shader.Find("Standard"));
            }
            return cube;
        }

        /// <summary>A data mode: its system on the root with a child for each name of its GameObjects, Texts and Images enums
        /// (texts carry a TextMeshProUGUI, images an Image), as the code binds them.</summary>
        public static void BuildDataMode(string root, Type system)
        {
            Ui();
            var go = Root(root, typeof(RectTransform), typeof(LineRenderer));
            for (Type t = system; t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var (kind, part) in new[] { ("GameObjects", (Type)null), ("Texts", typeof(TextMeshProUGUI)), ("Images", typeof(Image)) })
                {
                    Type names = t.GetNestedType(kind, BindingFlags.Public | BindingFlags.NonPublic);
                    if (names == null) continue;
                    foreach (string name in Enum.GetNames(names))
                    {
                        Transform child = go.transform.Find(name);
                        GameObject c = child != null ? child.gameObject : Child(go, name, typeof(RectTransform));
                        if (part != null && c.GetComponent(part) == null) c.AddComponent(part);
                    }
                }
            go.transform.Find("MainCamera").gameObject.AddComponent<Camera>();
            go.transform.Find("Canvas").gameObject.AddComponent<Canvas>();
            go.transform.Find("Setting").gameObject.AddComponent<Button>();
            GameObject ball = go.transform.Find("Ball").gameObject;
            ball.AddComponent<MeshRenderer>();
            ball.AddComponent<Rigidbody>().useGravity = false;
            ball.AddComponent<IVShot>();
            foreach (Transform child in go.transform)
                if (child.name.EndsWith("CircularSector") && child.GetComponent<Image>() == null) child.gameObject.AddComponent<Image>();
            go.AddComponent(system);
        }

        /// <summary>Blank cubemap images (both halves of each) of a mode's local map folder: six faces, each a zip entry of
        /// colour (after its 16-byte header) and one of depth, and the 128-byte table of offsets and lengths at the end.</summary>
        public static void MapImages(string mode, params string[] names)
        {
            string folder = Path.Combine(Application.persistentDataPath, "AssetData", "maps", mode, "default", "map_c");
            Directory.CreateDirectory(folder);
            foreach (string name in names)
            {
                if (File.Exists(Path.Combine(folder, name + "0.astc"))) continue;
                var body = new MemoryStream();
                body.Write(new byte[8000], 0, 8000);
                var table = new byte[128];
                for (int i = 0; i < 6; i++)
                {
                    byte[] color = ZipEntry(new byte[16 + 342 * 342 * 16]);
                    byte[] depth = ZipEntry(new byte[512 * 512 * 2]);
                    BitConverter.GetBytes((int)body.Length).CopyTo(table, i * 4);
                    BitConverter.GetBytes(color.Length).CopyTo(table, 32 + i * 16);
                    BitConverter.GetBytes(depth.Length).CopyTo(table, 44 + i * 16);
                    body.Write(color, 0, color.Length);
                    body.Write(depth, 0, depth.Length);
                }
                body.Write(table, 0, table.Length);
                byte[] data = body.ToArray();
                int half = data.Length / 2;
                File.WriteAllBytes(Path.Combine(folder, name + "0.astc"), data.AsSpan(0, half).ToArray());
                File.WriteAllBytes(Path.Combine(folder, name + "1.astc"), data.AsSpan(half).ToArray());
            }
        }

        static byte[] ZipEntry(byte[] content)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (var entry = zip.CreateEntry("face").Open())
                entry.Write(content, 0, content.Length);
            return stream.ToArray();
        }

        /// <summary>A flat square of ground (size metres a side, centred on centre) on a layer, its surface named by its material
        /// ("fairway", "green", ...), with the mesh collider and renderer that IVFieldChecker reads.</summary>
        public static GameObject Ground(string name, string layer, string material, Vector3 centre, float size)
        {
            float h = size / 2f;
            var mesh = new Mesh { name = name };
            mesh.vertices = new[] { new Vector3(-h, 0, -h), new Vector3(-h, 0, h), new Vector3(h, 0, h), new Vector3(h, 0, -h) };
            mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            var go = Root(name, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            go.layer = LayerMask.NameToLayer(layer);
            go.transform.position = centre;
            go.GetComponent<MeshFilter>().sharedMesh = mesh;
            go.GetComponent<MeshCollider>().sharedMesh = mesh;
            go.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("Standard")) { name = material } };
            return go;
        }

        /// <summary>The ball prefab: a golf ball's mass (the weight the flight model divides by), no engine gravity or drag
        /// (the model adds both), a sphere collider, the shot component, controller and trails.</summary>
        public static GameObject Ball(string name = "Ball")
        {
            var ball = Root(name, typeof(MeshRenderer), typeof(SphereCollider), typeof(Rigidbody), typeof(TrailRenderer), typeof(IVShot));
            ball.tag = "Ball";
            ball.layer = LayerMask.NameToLayer("Ball");
            ball.GetComponent<SphereCollider>().radius = 0.02135f;
            ball.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Ball" };
            var rb = ball.GetComponent<Rigidbody>();
            rb.mass = 0.04593f;
            rb.useGravity = false;
            return ball;
        }
    }
}
