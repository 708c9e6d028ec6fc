/*
 * Static helpers on the partial IVUtil class for four jobs: golf-club sprite lookup, camera
 * viewport and projection setup, ball placement and debug capture, and small game-setting and
 * multiplayer lookups. Most behaviour comes from GetGameSetting values (handedness, aspect ratio,
 * swingstick modes, stroke points) and from the shared static IVClubData.currentClub, which the
 * sprite lookups use when no club is passed and which ChangeClub overwrites. SaveFrameNDepthFile
 * moves and reconfigures a camera only for the duration of one write and then puts it back.
 * SetCameraPos is the only instance member and is an IEnumerator meant to be run as a Unity
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using TNet;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

using System.Collections.Generic;
using UnityEngine;
using static IVClubData;
using UnityEngine.U2D;

public sealed partial class IVUtil
{
    /// <summary>
    /// Returns the sprite named after the lowercased full club name from "ClubFolderAtlas"; a null
    /// key falls back to the current club, and a missing atlas logs an error and returns null.
    /// </summary>
    public static Sprite GetClubSprite(IVClubData.ClubType? key = null)
    {
        if (key == null)
        {
            key = IVClubData.currentClub;
        }

        SpriteAtlas atlas = GetAtlas("ClubFolderAtlas", false);

        if (atlas == null)
        {
            Debug.LogError("ClubeAtlas is null");

            return null;
        }

        // The lookup key is the lowercased output of GetClubFullName, so any change to that name
        // also changes which atlas sprite is found.
        string clubFullName = GetClubFullName(key).ToLower();

        Sprite s = atlas.GetSprite(clubFullName);

        return s;
    }

    /// <summary>
    /// Returns a pair of data-mode sprites (sp_head, sp_shaft) and the two positions paired with
    /// them, in that tuple order; a missing atlas yields four nulls.
    /// </summary>
    public static (Sprite, Sprite, Vector2?, Vector2?) GetClubSpriteForDataMode(IVClubData.ClubType? key = null)
    {
        if (key == null)
        {
            key = IVClubData.currentClub;
        }

        SpriteAtlas atlas = GetAtlas("ClubDataModeFolderAtlas", false);

        if (atlas == null)
        {
            Debug.LogError("ClubAtlas is null");

            return (null, null, null, null);
        }

        // Row 0 holds the names for the first returned sprite and row 1 the names for the second.
        // Columns are club groups: 0 to 6 are iron4 to iron9 then P_Wedge, 7 is the A/S wedge
        // pair, 8 the woods and 9 the driver.
        string[,] spriteKey = {
            {   "I4_t",
                "I5_t",
                "I6_t",
                "I7_t",
                "I8_t",
                "I9_t",
                "I10_t",
                "aw_t",
                "W_t2",
                "W_t2_D" },

            {   "I4_s",
                "I5_s",
                "I6_s",
                "I7_s",
                "I8_s",
                "I9_s",
                "I10_s",
                "aw_s",
                "W_s2",
                "W_s2_D" }

        };


        // Laid out in parallel with spriteKey, so [row, column] here gives the position for the
        // sprite name at the same index.
        Vector2[,] spritePosition = {
            {   new Vector2(-6.8f,  22.92f),
                new Vector2(-6.8f,  22.92f),
                new Vector2(-6.8f,  22.92f),
                new Vector2(-6.8f,  22.92f),
                new Vector2(-8.12f, 22.92f),
                new Vector2(-9.65f, 22.92f),
                new Vector2(-11.22f,22.92f),
                new Vector2(-13.2f, 22.92f),
                new Vector2(-48f,   10.1f),
                new Vector2(-64.3f, 22.92f) },

            {   new Vector2(-6.8f,  -40f),
                new Vector2(-6.8f,  -40f),
                new Vector2(-6.8f,  -40f),
                new Vector2(-6.8f,  -40f),
                new Vector2(-8.12f, -40f),
                new Vector2(-9.65f, -40f),
                new Vector2(-11.22f,-40f),
                new Vector2(-13.2f, -40f),
                new Vector2(-48f,   -53.53f),
                new Vector2(-64.3f, -40f) }
        };

        // When Handed equals 1, every name gets "_l" appended (for example "I7_t" becomes
        // "I7_t_l") and every row-0 y becomes -8.5 while row 1 keeps its y. Both arrays are
        // rebuilt on every call, so the suffix never piles up across calls.
        if ((int)GetGameSetting(IVGameSetting.GameSettingEnum.Handed) == 1)
        {
            // The bound 2 is the row count of spriteKey.
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < spriteKey.GetLength(1); j++)
                {
                    spriteKey[i, j] = spriteKey[i, j] + "_l";
                }
            }

            // spritePosition y offset level
            for (int k = 0; k < spritePosition.GetLength(1); k++)
            {
                spritePosition[0, k].y = -8.5f;
            }
        }

        // If the switch matches no case, both names stay null and both positions stay (0,0). The
        // tuple then carries zero vectors rather than null positions.
        string[] strKey = new string[2];
        Vector2[] pos = new Vector2[2];

        // Each case copies one column from both rows. Several clubs share a column: A_Wedge and
        // S_Wedge use 7, and wood3, wood5 and wood7 all use 8.
        switch (key)
        {
            case ClubType.iron4:
                strKey[0] = spriteKey[0, 0];
                strKey[1] = spriteKey[1, 0];
                pos[0] = spritePosition[0, 0];
                pos[1] = spritePosition[1, 0];
                break;

            case ClubType.iron5:
                strKey[0] = spriteKey[0, 1];
                strKey[1] = spriteKey[1, 1];
                pos[0] = spritePosition[0, 1];
                pos[1] = spritePosition[1, 1];
                break;

            case ClubType.iron6:
                strKey[0] = spriteKey[0, 2];
                strKey[1] = spriteKey[1, 2];
                pos[0] = spritePosition[0, 2];
                pos[1] = spritePosition[1, 2];
                break;

            case ClubType.iron7:
                strKey[0] = spriteKey[0, 3];
                strKey[1] = spriteKey[1, 3];
                pos[0] = spritePosition[0, 3];
                pos[1] = spritePosition[1, 3];
                break;

            case ClubType.iron8:
                strKey[0] = spriteKey[0, 4];
                strKey[1] = spriteKey[1, 4];
                pos[0] = spritePosition[0, 4];
                pos[1] = spritePosition[1, 4];
                break;

            case ClubType.iron9:
                strKey[0] = spriteKey[0, 5];
                strKey[1] = spriteKey[1, 5];
                pos[0] = spritePosition[0, 5];
                pos[1] = spritePosition[1, 5];
                break;

            case ClubType.P_Wedge:
                strKey[0] = spriteKey[0, 6];
                strKey[1] = spriteKey[1, 6];
                pos[0] = spritePosition[0, 6];
                pos[1] = spritePosition[1, 6];
                break;

            case ClubType.A_Wedge:
            case ClubType.S_Wedge:
                strKey[0] = spriteKey[0, 7];
                strKey[1] = spriteKey[1, 7];
                pos[0] = spritePosition[0, 7];
                pos[1] = spritePosition[1, 7];
                break;

            case ClubType.wood3:
            case ClubType.wood5:
            case ClubType.wood7:
                strKey[0] = spriteKey[0, 8];
                strKey[1] = spriteKey[1, 8];
                pos[0] = spritePosition[0, 8];
                pos[1] = spritePosition[1, 8];
                break;

            case ClubType.driver:
                strKey[0] = spriteKey[0, 9];
                strKey[1] = spriteKey[1, 9];
                pos[0] = spritePosition[0, 9];
                pos[1] = spritePosition[1, 9];
                break;

            default:
                break;

        }


        Sprite sp_head = atlas.GetSprite(strKey[0]);
        Sprite sp_shaft = atlas.GetSprite(strKey[1]);

        return (sp_head, sp_shaft, pos[0], pos[1]);
    }

    /// <summary>
    /// Reads the shared current club that the sprite lookups fall back to.
    /// </summary>
    public static IVClubData.ClubType GetCurrentClub()
    {
        return currentClub;
    }
    /// <summary>
    /// Sets the shared current club with no validation; later sprite lookups made without a key use
    /// this value.
    /// </summary>
    public static void ChangeClub(IVClubData.ClubType key)
    {
        currentClub = key;     
    }

    /// <summary>
    /// Returns the raw Swingstick_pt setting cast to int.
    /// </summary>
    public static int GetPuttMode()
    {
        return (int)GetGameSetting(IVGameSetting.GameSettingEnum.Swingstick_pt);
    }

    /// <summary>
    /// Returns the raw Swingstick_drir setting cast to int.
    /// </summary>
    public static int GetClubMode()
    {
        return (int)GetGameSetting(IVGameSetting.GameSettingEnum.Swingstick_drir);
    }
     
    /// <summary>
    /// Builds an OpenGL-style off-center perspective matrix from frustum bounds taken on the near
    /// plane. For left=-1, right=1, bottom=-1, top=1, near=1 and far=100, the result is x=1, y=1,
    /// a=0, b=0, c=-101/99≈-1.02 and d=-200/99≈-2.02. Equal left and right, equal top and bottom,
    /// or equal far and near divide by zero and give infinite or NaN entries.
    /// </summary>
    public static Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
    {
        float x = (2.0F * near) / (right - left);
        float y = (2.0F * near) / (top - bottom);
        float a = (right + left) / (right - left);
        float b = (top + bottom) / (top - bottom);
        float c = -(far + near) / (far - near);
        float d = -(2.0F * far * near) / (far - near);
        // Placing -1 at [3,2] makes the output w equal to negative eye-space z, which gives the
        // perspective divide.
        float e = -1.0F;
        Matrix4x4 m = new Matrix4x4();
        m[0, 0] = x; m[0, 1] = 0; m[0, 2] = a; m[0, 3] = 0;
        m[1, 0] = 0; m[1, 1] = y; m[1, 2] = b; m[1, 3] = 0;
        m[2, 0] = 0; m[2, 1] = 0; m[2, 2] = c; m[2, 3] = d;
        m[3, 0] = 0; m[3, 1] = 0; m[3, 2] = e; m[3, 3] = 0;
        return m;
    }

    /// <summary>
    /// Sets a centered, full-height viewport. h is the height/width ratio, never less than 9/16,
    /// blended from 1 (AspectRatio 0) to that ratio (AspectRatio 8). Width is min(1, (H/W)*(16/9))
    /// * h. At 1920x1080 with setting 8 the width is 0.5625 and x is 0.21875; with setting 0 the
    /// width is 1. At 2560x1080 with setting 0 the width is 0.75 and x is 0.125.
    /// </summary>
    public static void SetCameraLetterBox(Camera camera = null)
    {
        if (camera == null)
        {
            camera = Camera.main;
        }
        float h = (float)Screen.height / (float)Screen.width;
        float ch = 9f / 16f;
        if (h <= ch)
        {
            h = ch;
        }

        h = Mathf.Lerp(1f, h, (int)GetGameSetting(IVGameSetting.GameSettingEnum.AspectRatio) / 8f);

        Rect rect = camera.rect;
        float a = (float)Screen.width / (float)Screen.height / 16.0f * 9.0f;
        float scalewidth = 1f / a;
        if (scalewidth > 1f) scalewidth = 1f;
        rect.width = scalewidth * h;
        rect.x = (1f - rect.width) / 2;
        rect.height = 1f;
        rect.y = 0f;
        camera.rect = rect;

        // Clears both color and depth to black.
        GL.Clear(true, true, Color.black);
    }
    /// <summary>
    /// Uses the same width rule as SetCameraLetterBox, then fits the height to 16:9 at that width.
    /// At 1920x1080 with setting 8, scaleheight is 1920*0.5625*9/16/1080 = 0.5625, so the viewport
    /// is vertically centered at y 0.21875.
    /// </summary>
    public static void SetCameraLetterBoxMenu(Camera camera = null)
    {
        if (camera == null)
        {
            camera = Camera.main;

        }

        float h = (float)Screen.height / (float)Screen.width;
        float ch = 9f / 16f;
        if (h <= ch)
        {
            h = ch;
        }

        h = Mathf.Lerp(1f, h, (int)GetGameSetting(IVGameSetting.GameSettingEnum.AspectRatio) / 8f);

 
        Rect rect = camera.rect;
        float a = (float)Screen.width / (float)Screen.height / 16.0f * 9.0f;
        float scalewidth = 1f / a;
        if (scalewidth > 1f) scalewidth = 1f;
        rect.width = scalewidth * h;
        rect.x = (1f - rect.width) / 2;

        // scaleheight is the viewport height fraction that a 16:9 picture of the chosen width
        // needs.
        float scaleheight = Screen.width * rect.width * 9 / 16 / Screen.height;
        // A value near 1 gives full height. A value below 1 centers the viewport vertically. A
        // value above 1 leaves the camera's existing height and y unchanged.
        if (!Mathf.Approximately(scaleheight, 1f))
        {
            if (scaleheight < 1f)
            {
                rect.height = scaleheight;
                rect.y = (1f - rect.height) / 2;
            }
        }
        else
        {
            rect.height = 1f;
            rect.y = 0f;
        }

        camera.rect = rect;
               
        GL.Clear(true, true, Color.black);
    }

    public static string GetPath()
    {
        return Application.persistentDataPath;
    }

    /// <summary>
    /// Pulls a ball that lies farther than distance (default 0.53) from basePos back along the
    /// base-to-ball line to exactly that distance, then snaps it to the ground. A ball at or inside
    /// the distance is returned unchanged, since the test is strictly greater.
    /// </summary>
    public static Vector3 newBallPos(Vector3 ballPos, Vector3 basePos, float distance = 0.53f)
    {
        Vector3 dist = ballPos - basePos;

        Debug.Log("KHS: org ball <-> base distance:" + dist.magnitude);

        if (dist.magnitude > distance)
        {
            // The scale is below 1. For example, a ball at (1,0,0) with base at the origin becomes
            // (0.53,0,0).
            Vector3 newpos = distance / dist.magnitude * dist + basePos;

            RaycastHit resultRay;

            // Casts straight down from 10 units above the new point against the "Onemesh" layer.
            // On a hit the ball takes the hit point plus a fixed 0.02135 lift. On a miss the
            // unsnapped point on the line is still returned.
            if (Physics.Raycast(new Vector3(newpos.x, newpos.y + 10, newpos.z), Vector3.down, out resultRay, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh")))
            {
                newpos = resultRay.point;
                newpos.y = newpos.y + 0.02135f;
                Debug.Log("KHS: ball hit Onemesh:(" + newpos.x + ", " + newpos.y + ", " + newpos.z + ")");
            }
            else
            {
                Debug.LogError("KHS: Moving failed:" + newpos);
            }

            Debug.Log("KHS: Change Ball position:(" + ballPos + ")" + "=>" + "(" + newpos + ")");
            Debug.Log("KHS: New ball <-> base distance:" + (newpos - basePos).magnitude);

            return newpos;
        }
        else
        {
            return ballPos;
        }
    }

    /// <summary>
    /// Does nothing unless _saveFrameNDepth is set. Writes the frame bytes unchanged, plus a ".bin"
    /// file: a 176-byte header (36 camera, 12 position, 64 view matrix, 64 projection matrix)
    /// followed by the raw depth bytes.
    /// </summary>
    public static void SaveFrameNDepthFile(string url, byte[] data, byte[] depth, Camera cam)
    {
        if (!_saveFrameNDepth)
        {
            return;
        }

        string fileName = Path.GetFileName(new System.Uri(url).LocalPath);
        string dir = "F:\\t\\pb_360ScreenShot\\exgolf\\";

        // The URL's file name must split on '_' into at least seven tokens: tokens 3 to 5 are
        // parsed as x, y and z and token 6 as an int. Fewer tokens or unparsable text throw before
        // any file is written, and float.Parse follows the current culture.
        string[] tk = fileName.Split('_');

        float px = float.Parse(tk[3]);
        float py = float.Parse(tk[4]);
        float pz = float.Parse(tk[5]);
        int frameIdx = int.Parse(tk[6]);



        // cam.transform.parent must exist, because the camera is placed by moving its parent. The
        // saved values are put back only at the end, so an exception in between leaves the camera
        // moved.
        Vector3 org_position = cam.transform.parent.position;
        float org_fov = cam.fieldOfView;
        float org_aspect = cam.aspect;
        Vector3 org_euler = cam.transform.localEulerAngles;

        // default 화각비 
        float w = 112 * 24f;
        float h = 1360f;
        float f = 49.247086f;
        float aspect = w / h;
        cam.fieldOfView = f;
        cam.aspect = aspect;
        // The camera is moved and reconfigured before the header is built, so the recorded
        // position, direction and matrices are read after this change.
        cam.transform.parent.position = new Vector3(px, py, pz);


        string f1 = dir + fileName;
        Debug.Log("SaveFile:" + f1);
        BinaryWriter Bw = new BinaryWriter(File.Open(f1, FileMode.Create));
        Bw.Write(data);
        Bw.Close();

        string f2 = dir + fileName + ".bin";
        Debug.Log("SaveDepthFile:" + f2);

        BinaryWriter bw = new BinaryWriter(File.Open(f2, FileMode.Create));
        // tb is reused as scratch for every block, and each Write sends only the bytes filled for
        // that block.
        byte[] tb = new byte[64];
        byte[] tb0 = new byte[64];

        Array.Clear(tb0, 0, tb0.Length);


        // The camera's forward direction expressed in world space.
        Vector3 dirVector = cam.transform.TransformDirection(Vector3.forward);

        // First block is 36 bytes: fov, near, far, camera world position x/y/z, then the forward
        // vector x/y/z, each as a 4-byte float.
        Buffer.BlockCopy(BitConverter.GetBytes(cam.fieldOfView), 0, tb, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.nearClipPlane), 0, tb, 4, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.farClipPlane), 0, tb, 8, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.transform.position.x), 0, tb, 12, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.transform.position.y), 0, tb, 16, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.transform.position.z), 0, tb, 20, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(dirVector.x), 0, tb, 24, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(dirVector.y), 0, tb, 28, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(dirVector.z), 0, tb, 32, 4);
        bw.Write(tb, 0, 36);


        // Second block is 12 bytes: the x, y and z parsed from the file name.
        Buffer.BlockCopy(BitConverter.GetBytes(px), 0, tb, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(py), 0, tb, 4, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(pz), 0, tb, 8, 4);
        bw.Write(tb, 0, 12);


        // The view matrix is stored column by column (m00, m10, m20, m30 first) as 16 floats.
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m00), 0, tb, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m10), 0, tb, 4, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m20), 0, tb, 8, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m30), 0, tb, 12, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m01), 0, tb, 16, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m11), 0, tb, 20, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m21), 0, tb, 24, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m31), 0, tb, 28, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m02), 0, tb, 32, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m12), 0, tb, 36, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m22), 0, tb, 40, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m32), 0, tb, 44, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m03), 0, tb, 48, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m13), 0, tb, 52, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m23), 0, tb, 56, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.worldToCameraMatrix.m33), 0, tb, 60, 4);
        bw.Write(tb, 0, 64);
                
        
        // The projection matrix is stored in the same column-major order as the view matrix.
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m00), 0, tb, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m10), 0, tb, 4, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m20), 0, tb, 8, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m30), 0, tb, 12, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m01), 0, tb, 16, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m11), 0, tb, 20, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m21), 0, tb, 24, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m31), 0, tb, 28, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m02), 0, tb, 32, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m12), 0, tb, 36, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m22), 0, tb, 40, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m32), 0, tb, 44, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m03), 0, tb, 48, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m13), 0, tb, 52, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m23), 0, tb, 56, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(cam.projectionMatrix.m33), 0, tb, 60, 4);
        bw.Write(tb, 0, 64);

        // Depth bytes follow the 176-byte header directly.
        bw.Write(depth);
        bw.Close();

        cam.fieldOfView = org_fov;
        cam.aspect = org_aspect;
        cam.transform.localEulerAngles = org_euler;
        cam.transform.parent.position = org_position;
    }

    /// <summary>
    /// When ready is true, lowers the local x angle by 16/9 degrees in each of 45 steps (80 degrees
    /// in all), at least 0.01 s apart, and then sends HolecupInfoUI with 0. Otherwise it sends
    /// HolecupInfoUI with 1 first and raises the angle by 80 degrees. Each step forces local y and
    /// z angles to 0.
    /// </summary>
    public IEnumerator SetCameraPos(Transform camTrans, bool ready)
    {
        float add = 16f / 9f;

        if (ready)
        {
            for (int i = 0; i < 45; i++)
            {
                camTrans.transform.localEulerAngles = new Vector3(camTrans.transform.localEulerAngles.x - add, 0, 0);
                yield return new WaitForSeconds(0.01f);
            }
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.HolecupInfoUI, 0);
        }
        else
        {
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.HolecupInfoUI, 1);
            for (int i = 0; i < 45; i++)
            {
                camTrans.transform.localEulerAngles = new Vector3(camTrans.transform.localEulerAngles.x + add, 0, 0);
                yield return new WaitForSeconds(0.01f);
            }
        }

    }


    /// <summary>
    /// Places the camera on a circle of radius 5 around its parent's origin at height 1.5, opposite
    /// the heading dir (degrees), and sets yaw to dir. With dir=0 the position is (0,1.5,-5) facing
    /// +z; with dir=90 it is (-5,1.5,0) facing +x. Pitch and roll are kept.
    /// </summary>
    public static void SetCameraPos2(Transform camTrans, int dir)
    {
        float x = Mathf.Sin(dir * Mathf.Deg2Rad) * -5;
        float z = Mathf.Cos(dir * Mathf.Deg2Rad) * -5;
        camTrans.localPosition = new Vector3(x, 1.5f, z);
        camTrans.localEulerAngles = new Vector3(camTrans.localEulerAngles.x, dir, camTrans.localEulerAngles.z);
    }
    /// <summary>
    /// Works like SetCameraPos2 with radius 4 and height 1.7, but forces pitch to 5 degrees.
    /// </summary>
    public static void SetCameraPos3(Transform camTrans, int dir)
    {
        float x = Mathf.Sin(dir * Mathf.Deg2Rad) * -4;
        float z = Mathf.Cos(dir * Mathf.Deg2Rad) * -4;
        camTrans.localPosition = new Vector3(x, 1.7f, z);
        camTrans.localEulerAngles = new Vector3(5, dir, camTrans.localEulerAngles.z);
    }




    /// <summary>
    /// Rescales with point sampling by blitting into a temporary render texture and reading it back
    /// into a new texture, which the caller owns. The source's filterMode stays Point afterwards.
    /// </summary>
    static public Texture2D Resize(Texture2D source, int newWidth, int newHeight)
    {
        source.filterMode = FilterMode.Point;
        RenderTexture rt = RenderTexture.GetTemporary(newWidth, newHeight);
        rt.filterMode = FilterMode.Point;
        // ReadPixels reads from the active render texture, so rt must be active before the read;
        // afterwards the active target is set to null rather than restored.
        RenderTexture.active = rt;
        Graphics.Blit(source, rt);
        Texture2D nTex = new Texture2D(newWidth, newHeight);
        nTex.ReadPixels(new Rect(0, 0, newWidth, newHeight), 0, 0);
        nTex.Apply();
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);
        return nTex;

    }



    /// <summary>
    /// Maps Stroke_point 0 to 7 onto 0, 10, 50, 100, 200, 300, 400 and 500; for example 3 gives
    /// 100. Any other value, including negatives, gives 1000.
    /// </summary>
    public static int getPointVAR()
    {
        switch ((int)GetGameSetting(IVGameSetting.GameSettingEnum.Stroke_point))
        {
            case 0: return 0;
            case 1: return 10;
            case 2: return 50;
            case 3: return 100;
            case 4: return 200;
            case 5: return 300;
            case 6: return 400;
            case 7: return 500;
            default: return 1000;
        }
    }

    /// <summary>
    /// Returns the player count of the channel for lastChannelID plus one (2 listed players give
    /// 3), or 0 when that channel is not found.
    /// </summary>
    public static int GetPlayerNumInRoom()
    {
        TNet.Channel tChannel = TNet.TNManager.GetChannel(TNet.TNManager.lastChannelID);
        if (tChannel == null) { return 0; }
        return tChannel.players.Count + 1;
    }

    /// <summary>
    /// map only appears in the log. The landing page is set before IVMoveToLandingPageDelegate
    /// runs, so the delegate sees MULTI_SCENE in IVConfig._landingPage.
    /// </summary>
    public static void MultiGameRealStart(string map = null)
    {
        int pnum = GetPlayerNumInRoom();


        Debug.Log("GameSetting.MultiOK(" + map + "), player:" + pnum);

        if (pnum < 1) { pnum = 1; Debug.LogError("MultiOK(): pnum < 0"); }

        IVConfig._landingPage = IVConfig.LANDINGPAGE.MULTI_SCENE;

        IVMoveToLandingPageDelegate();
    }

    /// <summary>
    /// Looks up a child named course + two-digit hole number + s; for example course "A", hole 3
    /// and s "_Tee" give "A03_Tee". Holes of 100 or more produce three digits. Returns null when
    /// there is no match.
    /// </summary>
    public static GameObject FindHoleStuff(GameObject aHoleParent, int hnum, string course, string s)
    {
        string h = hnum.ToString("00");
        string n = course + h;

        Transform t = aHoleParent.transform.Find(n + s);

        if (null == t) { return null; }

        return t.gameObject;
    }

    /// <summary>
    /// Returns the directory unchanged if it exists; otherwise throws an Exception that includes
    /// the path.
    /// </summary>
    public static string GoBackOneDirectory(string directory)
    {
        // Check if the directory already exists
        if (Directory.Exists(directory))
        {
            return directory;
        }

        throw new Exception("Error while finding AssetData path. : " + directory);
    }
}
