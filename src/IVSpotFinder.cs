/*
 * Builds per-hole catalogs of image capture spots from two server JSON lists, one of 360 images
 * and one of 4K cubemap images, and turns a world position into a CDN URL for the nearest suitable
 * image. GetSpotListFromServer fills two dictionaries keyed by spot region, which the key-based
 * FindSpot, CaleNearSpotImage and CaleNearSpotImageCube read. GetJsonImagePositionData fills two
 * flat position lists, which the other FindSpot overload, FindSpotAndMove and the position checks
 * read. Each loader has to run for a hole before its lookups, because the flat-list lookups call
 * Aggregate without a seed, and that throws on an empty list. Every URL is the CDN root, the
 * course folder, "h" with a two-digit hole, a path segment, a spot-key folder and a file name.
 */
#define IV_DEBUG_ON

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;
using UnityEngine;
using System.Linq;
using System.Globalization;


/// <summary>
/// A single shared instance comes from IVSingleton; the constructor is protected so other code
/// cannot create a second one.
/// </summary>
public class IVSpotFinder : IVSingleton<IVSpotFinder>
{
    /// <summary>
    /// Holds the "path" value from the JSON. Both files in GetSpotListFromServer write it, so after
    /// a load it has the 4K file's value whenever that file has one. GetString reads it.
    /// </summary>
    private string _Path;

    /// <summary>
    /// Maps a region key, from IVUtil.GetSpotKey on a spot's position, to every 360 spot whose
    /// position gives that key.
    /// </summary>
    private Dictionary<string, List<IVSpotCamManager.IVSpot>> _SpotDict = new Dictionary<string, List<IVSpotCamManager.IVSpot>>();
    /// <summary>
    /// Same grouping for the 4K cubemap spots. Each spot here also carries the integer parsed from
    /// its name in f.
    /// </summary>
    private Dictionary<string, List<IVSpotCamManager.IVSpot>> _SpotDict4K = new Dictionary<string, List<IVSpotCamManager.IVSpot>>();

    /// <summary>
    /// Only the coordinates are kept here. Callers rebuild file names from the numbers, so the
    /// formatting of a coordinate must match the names on the server.
    /// </summary>
    List<Vector3> _positionCube = new List<Vector3> ();
    List<Vector3> _position360 = new List<Vector3> ();

    protected IVSpotFinder()
    {

    }

    /// <summary>
    /// Called at the start of GetSpotListFromServer, so spots from a previously loaded hole never
    /// mix with the new hole.
    /// </summary>
    public void ClearSpotList()
    {
        Debug.Log("IVSpotFinder: Clear SpotList");
        _SpotDict.Clear();
        _SpotDict = new Dictionary<string, List<IVSpotCamManager.IVSpot>>();

        _SpotDict4K.Clear();
        _SpotDict4K = new Dictionary<string, List<IVSpotCamManager.IVSpot>>();
    }

    /// <summary>
    /// Computes v's region key and picks the 4K or 360 dictionary with image4k. If the region has
    /// no entry it returns null and leaves from_v unchanged; otherwise the nearest-spot search sets
    /// from_v.
    /// </summary>
    public string FindSpot(Vector3 v, int holenum, bool image4k, ref Vector3 from_v)
    {
        string k = IVUtil.GetSpotKey(v);

        Debug.Log("Tryig to find Spot Key:" + k + "," + holenum);
        if (image4k)
        {
            if (_SpotDict4K.ContainsKey(k))
            {
                return CaleNearSpotImageCube(k, v, holenum, ref from_v);
            }
            else
            {
                Debug.LogError("FindSpot(): Can't find spot:" + v);
                return null;
            }

        }
        else
        {
            if (_SpotDict.ContainsKey(k))
            {
                 
                return CaleNearSpotImage(k, v, holenum, ref from_v);
            }
            else
            {
                Debug.LogError("FindSpot(): (FHD) Can't find spot (returing default)" + v);
               
                return null;
            }
        }     
    }
    /// <summary>
    /// Only tests whether v's region key exists in the 360 dictionary. It does not check how close
    /// any spot in that region is.
    /// </summary>
    public bool ValidCheck_360Spot(Vector3 v, int holenum)
    {
        string k = IVUtil.GetSpotKey(v);
 
        if (_SpotDict.ContainsKey(k))
        {
            return true;
        }
        else
        {
            return false;
        }
        
    }

    /// <summary>
    /// The flag test runs first, so a point within 100 of the flag gets the flag even when it is
    /// also within 50 of the tee. Example: 30 from the tee and 80 from the flag gives h_flag; 30
    /// from the tee and 300 from the flag gives h_center; anything else gives h_flag.
    /// </summary>
    public Vector3 FindLookAt(Vector3 p, Vector3 h_tee, Vector3 h_center, Vector3 h_flag)
    {
        float distance_center = Vector3.Distance(p, h_center);
        float distance_flag = Vector3.Distance(p, h_flag);
        float distance_tee = Vector3.Distance(p, h_tee);

        Debug.Log(" p_holecenter : " + distance_center);
        Debug.Log(" p_holeflag : " + distance_flag);
        Debug.Log(" p_holetee : " + distance_tee);

        //green 근접일 경우 : m_global_position_holeflag로 내보냄
        if (distance_flag < 100f)
        {
            return h_flag;
        }
        //tee 근접일 경우 : m_global_position_holecenter로 내보냄 
        if (distance_tee < 50f)
        {
            return h_center;
        }
        //그외는 FLAG로 내보냄
        return h_flag;
    }




    /// <summary>
    /// Scans the region's spots linearly for the smallest 3D distance to v. from_v is overwritten
    /// at each new best, so it ends at the nearest spot's position.
    /// </summary>
    public string CaleNearSpotImage(string k, Vector3 v, int holenum, ref Vector3 from_v)
    {
        Debug.Log("CaleNearSpotImage:" + holenum);
        // 100000 works as a sentinel. If the list is empty, or no spot is closer than that, the
        // warning branch runs and an empty string is returned.
        float mindistance = 100000;
        string s = "";
        foreach (IVSpotCamManager.IVSpot spot in _SpotDict[k])
        {
            
            if (Vector3.Distance(spot.p, v)< mindistance) 
            {
                s = spot.s;
                //GetOutputPath360SrcPath에 따라 문자열 처리
                if (s.Contains(".jpg"))
                {
                    // When the name contains ".jpg" anywhere, the last four characters are
                    // dropped, wherever the ".jpg" sits.
                    s = s.Substring(0, s.Length - 4);
                }

                mindistance = Vector3.Distance(spot.p, v);

                //3d boll 위치 추출 
                from_v = spot.p;

            }
        }
        string result = "";
        if (mindistance >= 100000)
        {
            Debug.LogWarning(string.Format("No images in Spot Region{0}:{1}", k, _SpotDict[k].Count));
        }
        else
        {
            Debug.Log("between Ball & Camera distance:" + mindistance);

            // For the name shape in the comment below, segments 3, 4 and 5 after splitting on '_'
            // are read as x, y and z.
            string[] vector_pos = s.Split('_');

            //name : h04_2688_1360_-233.5888_15.5107_-433.0556_.jpg_ 형태 파싱
            if (vector_pos.Length >= 6)
            {
                string vector_x_str = vector_pos[3];
                string vector_y_str = vector_pos[4];
                string vector_z_str = vector_pos[5];

                if (vector_z_str.Contains(".jpg"))
                {
                    vector_z_str = vector_z_str.Substring(0, vector_z_str.Length - 4);
                }

               

                Vector3 from3_v = new Vector3(float.Parse(vector_x_str), float.Parse(vector_y_str), float.Parse(vector_z_str));
                // The folder is the region key of the coordinates parsed from the name, and a
                // trailing "_" is appended to the name.
                s = IVUtil.GetSpotKey(from3_v) + "/" + s + "_";

            }

            // Example: hole 4 gives "h04"; the root, course folder, "h04", the 360 path and the
            // keyed name are joined and passed through CleanURL.
            result = IVUtil.CleanURL(IVConfig.IV_MAP_CDN_ROOT + IVUtil.GetCourseNameFolder(IVGameSetting._course)
                                                               + "h" + $"{holenum:00}" + IVConfig.IV_MAP_360PATH_SERVER + s);

            Debug.Log("result:" + result);
        }

        return result;
    }

    /// <summary>
    /// Same nearest-spot scan as CaleNearSpotImage, over the 4K dictionary. There is no ".jpg"
    /// stripping, segments 4 to 6 are read as x, y and z, and "_m.astc" is appended after the keyed
    /// name.
    /// </summary>
    public string CaleNearSpotImageCube(string k, Vector3 v, int holenum, ref Vector3 from_v)
    {
        float mindistance = 100000;
        string s = "";
       
        foreach (IVSpotCamManager.IVSpot spot in _SpotDict4K[k])
        {
            
            if (Vector3.Distance(spot.p, v) < mindistance)
            {
                s = spot.s;

                mindistance = Vector3.Distance(spot.p, v);

                //3d boll 위치 추출 
                from_v = spot.p;

            }
        }
        string result = "";
        if (mindistance >= 100000)
        {
            Debug.LogWarning(string.Format("No images in Spot Region{0}:{1}", k, _SpotDict4K[k].Count));
        }
        else
        {
            Debug.Log("between Ball & Camera distance:" + mindistance);

            string[] vector_pos = s.Split('_');

            //name_h04_3216_2704_1_-233.5888_15.5107_-433.0556_.astc 
            if (vector_pos.Length >= 6)
            {
                string vector_x_str = vector_pos[4];
                string vector_y_str = vector_pos[5];
                string vector_z_str = vector_pos[6];
                s = IVUtil.GetSpotKey(new Vector3(float.Parse(vector_x_str), float.Parse(vector_y_str), float.Parse(vector_z_str))) + "/" + s + "_m.astc";

            }

            result = IVUtil.CleanURL(IVConfig.IV_MAP_CDN_ROOT + IVUtil.GetCourseNameFolder(IVGameSetting._course)
                                                                + "h" + $"{holenum:00}" + IVConfig.IV_MAP_CUBEMAPPATH_SERVER + s);
        }
        return result;
    }

    /// <summary>
    /// Writes _Path and the 360 dictionary only, as JSON-like text; keys and names are inserted as
    /// they are, with no escaping.
    /// </summary>
    public string GetString()
    {
        StringBuilder sb = new StringBuilder("{\n");
        sb.Append("\"path\":\"").Append(_Path).Append("\",");

        // jj counts groups so that only the last group closes with "]" and no comma. With two
        // keys, the output is "]," then "]".
        int jj = 0;
        foreach (KeyValuePair<string, List<IVSpotCamManager.IVSpot>> kvp in _SpotDict)
        {
            sb.Append("\n\"" + kvp.Key + "\": [\n");
            for(int i = 0; i<kvp.Value.Count; i++)
            {
                string s = kvp.Value[i].s;
                sb.Append("\"").Append(s).Append("\"").Append(i == kvp.Value.Count - 1 ? "" : ",").Append("\n");
            }

            if (jj == _SpotDict.Count - 1)
            {
                sb.Append("]\n");
            } 
            else
            {
                sb.Append("],\n");
            }
            jj++;
        }

        sb.Append("}");
        return sb.ToString();
    }


    /// <summary>
    /// Downloads h{NN}.json from the 360 path with the flag false, then h{NN}_4k.json from the
    /// cubemap path with the flag true. Only the "path" key and keys starting with "spot_" are
    /// read, and each file is parsed right after its download.
    /// </summary>
    public void GetSpotListFromServer(int holenum)
    {
        ClearSpotList();

        string jj_360 = VELSALIO.Web.Api.GetHoleJson ("h" + $"{holenum:00}" + IVConfig.IV_MAP_360PATH_SERVER+ "h" + $"{holenum:00}" + ".json", false);
        JObject o = JObject.Parse(jj_360);

        foreach (KeyValuePair<string, JToken> kvp in o)
        {
            if (kvp.Key.Equals("path"))
            {
                _Path = kvp.Value.ToString();
            }
            else if (kvp.Key.StartsWith("spot_"))
            {
                string holekey = kvp.Key;
               
                // Each "spot_" value is read as an array of file-name strings; each name becomes
                // one IVSpot holding its parsed position and the full name.
                List<string> list = kvp.Value.ToObject<List<string>>();
                foreach (string s in list)
                {
                    string [] vector_pos = s.Split('_');

                    // name : h04_2688_1360_-233.5888_15.5107_-433.0556_.jpg_ 형태 파싱
                    if (vector_pos.Length >= 5)
                    {
                        string vector_x_str = vector_pos[3];
                        string vector_y_str = vector_pos[4];
                        string vector_z_str = vector_pos[5];

                     
                        // The coordinates are parsed with the invariant culture, so a '.' decimal
                        // separator is read the same way under any device locale.
                        Vector3 v = new Vector3(float.Parse(vector_x_str, CultureInfo.InvariantCulture), float.Parse(vector_y_str, CultureInfo.InvariantCulture), float.Parse(vector_z_str, CultureInfo.InvariantCulture));

                        string k = IVUtil.GetSpotKey(v);

                        IVSpotCamManager.IVSpot spot = new IVSpotCamManager.IVSpot(v, s);

                        // A region's list is created the first time its key appears; later spots
                        // with the same key are appended in file order.
                        if (!_SpotDict.ContainsKey(k))
                        {
                            _SpotDict.Add(k, new List<IVSpotCamManager.IVSpot>());
                        }
                        _SpotDict[k].Add(spot);
                    }
                }
            }
        }



        string jj_4k = VELSALIO.Web.Api.GetHoleJson ("h" + $"{holenum:00}" + IVConfig.IV_MAP_CUBEMAPPATH_SERVER + "h" + $"{holenum:00}" + "_4k.json", true);
        JObject o_4k = JObject.Parse(jj_4k);

        foreach (KeyValuePair<string, JToken> kvp in o_4k)
        {
            if (kvp.Key.Equals("path"))
            {
                _Path = kvp.Value.ToString();
            }
            else if (kvp.Key.StartsWith("spot_"))
            {
                string holekey = kvp.Key;
              

                List<string> list = kvp.Value.ToObject<List<string>>();
                foreach (string s in list)
                {
                  
                    string[] vector_pos = s.Split('_');

                    // format : name_h04_3216_2704_1_-229.9973_15.6657_-428.1511_.astc  
                    if (vector_pos.Length >= 5)
                    {
                     
                        string vector_x_str = vector_pos[4];
                        string vector_y_str = vector_pos[5];
                        string vector_z_str = vector_pos[6];

                        // Segment 3 is parsed as an integer and stored on the spot as f. It is not
                        // used as a coordinate.
                        int four_k_recaled_ratio = int.Parse(vector_pos[3]);

                        Vector3 v = new Vector3(float.Parse(vector_x_str), float.Parse(vector_y_str), float.Parse(vector_z_str));

                        string k = IVUtil.GetSpotKey(v);

                        IVSpotCamManager.IVSpot spot = new IVSpotCamManager.IVSpot(v, s);

                        spot.f = four_k_recaled_ratio; 

                        if (!_SpotDict4K.ContainsKey(k))
                        {
                            _SpotDict4K.Add(k, new List<IVSpotCamManager.IVSpot>());
                        }

                        _SpotDict4K[k].Add(spot);
                    }
                }
            }
        }
    }




    /// <summary>
    /// Reads the same two JSON files as GetSpotListFromServer, but keeps only positions in flat
    /// lists. It ignores "path" and leaves the dictionaries alone.
    /// </summary>
    public void GetJsonImagePositionData(int holenum)
    {
        // The lists are emptied and replaced before the downloads, so a later lookup never sees
        // positions from an earlier hole.
        _positionCube.Clear();
        _position360.Clear();

        _positionCube = new List<Vector3>();
        _position360 = new List<Vector3>();

        //360 json 1
        string jj_360 = VELSALIO.Web.Api.GetHoleJson("h" + $"{holenum:00}" + IVConfig.IV_MAP_360PATH_SERVER + "h" + $"{holenum:00}" + ".json", false);
        JObject o = JObject.Parse(jj_360);

        foreach (KeyValuePair<string, JToken> kvp in o)
        {


            if (kvp.Key.StartsWith("spot_"))
            {
                string holekey = kvp.Key;
                List<string> list = kvp.Value.ToObject<List<string>>();
           
                foreach (string s in list)
                {
                    string[] vector_pos = s.Split('_');

                    if (vector_pos.Length >= 5)
                    {
                        string vector_x_str = vector_pos[3];
                        string vector_y_str = vector_pos[4];
                        string vector_z_str = vector_pos[5];

                        Vector3 v = new Vector3(float.Parse(vector_x_str), float.Parse(vector_y_str), float.Parse(vector_z_str));

                        _position360.Add(v);

                    }

                }

            }
        }


        string jj_4k = VELSALIO.Web.Api.GetHoleJson("h" + $"{holenum:00}" + IVConfig.IV_MAP_CUBEMAPPATH_SERVER + "h" + $"{holenum:00}" + "_4k.json", true);
        JObject o_4k = JObject.Parse(jj_4k);

        foreach (KeyValuePair<string, JToken> kvp in o_4k)
        {
           
            if (kvp.Key.StartsWith("spot_"))
            {
                string holekey = kvp.Key;
               
                List<string> list = kvp.Value.ToObject<List<string>>();
           
                foreach (string s in list)
                {
                    string[] vector_pos = s.Split('_');

                    if (vector_pos.Length >= 5)
                    {
                        string vector_x_str = vector_pos[4];
                        string vector_y_str = vector_pos[5];
                        string vector_z_str = vector_pos[6];

                        Vector3 v = new Vector3(float.Parse(vector_x_str), float.Parse(vector_y_str), float.Parse(vector_z_str));

                        _positionCube.Add(v);

                    }

                }

            }
        }
        
    }

    // from_v = map vector position 
    public string FindSpot(Vector3 v, bool isCube, int holenum, ref Vector3 from_v, bool isBoundCam = false)
    {
        // Finds the position nearest to v in the XZ plane, collects every position within 4.4 of
        // it in XZ, and sorts them by 3D distance to v. It then returns a URL for the first
        // candidate that passes the field-type rules, or falls back as described below. from_v
        // receives the chosen position.
        string result_url = "";
        
        float FindMaxDistance = 4.4f;
        List<Vector3> positionList = isCube ? _positionCube : _position360;

        string _SpotKey = "";
        var path = isCube ? IVConfig.IV_MAP_CUBEMAPPATH_SERVER : IVConfig.IV_MAP_360PATH_SERVER;
        // Fixed name segment placed between the hole and the coordinates; it differs between the
        // cube and 360 file names.
        var extension = isCube ? "_4608_3072_1_" : "_2688_1360_";
        string fileName = "";

        // 일단 지금 카메라 제일 가까운 스팟을 찾아놓고, center 스팟으로 설정한 다음 FindMaxDistance 반경 안에 일단 후보들을 다 뽑아낸다.. 
        Vector3 CenterPos = positionList.Aggregate((result, current) => Vector2.Distance(new Vector2(current.x, current.z), new Vector2(v.x, v.z)) < Vector2.Distance(new Vector2(result.x, result.z), new Vector2(v.x, v.z)) ? current : result);

        List<Vector3> FindList = new List<Vector3>();

        // The radius is measured from the center spot, not from v, so a candidate can be up to 4.4
        // beyond the center.
        FindList = positionList.FindAll(x => Vector2.Distance(new Vector2(CenterPos.x, CenterPos.z), new Vector2(x.x, x.z)) < FindMaxDistance);

        //만들어진 Find List 가까운 순으로 소팅 
        FindList = FindList.OrderBy(x => Vector3.Distance(v, x)).ToList();

        // A bound camera skips the field-type matching and takes the nearest candidate.
        if (!isBoundCam)
        {

            // Skips BLOCKED candidates. A candidate is accepted when its field type equals v's, or
            // when the two types are one of the pairs fairway and out-of-range, or rough and
            // bunker, in either order.
            for (int i = 0; i < FindList.Count; i++)
            {
                //구멍 위치일 경우 skip
                if (IVFieldChecker.GetFieldMask(FindList[i]) != (int)GolfCourseFieldType.BLOCKED)
                {

                    //if(Fairway || OUTOFBOUND) -> Fairway || OUTOFBOUND 찾기 
                    if ((IVFieldChecker.GetFieldMask(v) == IVFieldChecker.GetFieldMask(FindList[i]))
                            || (IVFieldChecker.GetFieldMask(v) == (int)GolfCourseFieldType.FAIRWAY && IVFieldChecker.GetFieldMask(FindList[i]) == (int)GolfCourseFieldType.OutOfRange)
                            || (IVFieldChecker.GetFieldMask(v) == (int)GolfCourseFieldType.OutOfRange && IVFieldChecker.GetFieldMask(FindList[i]) == (int)GolfCourseFieldType.FAIRWAY)
                            || (IVFieldChecker.GetFieldMask(v) == (int)GolfCourseFieldType.ROUGH && IVFieldChecker.GetFieldMask(FindList[i]) == (int)GolfCourseFieldType.BUNKER)
                            || (IVFieldChecker.GetFieldMask(v) == (int)GolfCourseFieldType.BUNKER && IVFieldChecker.GetFieldMask(FindList[i]) == (int)GolfCourseFieldType.ROUGH)
                            )
                    {

                        // The file name is rebuilt from the float coordinates with the default
                        // current-culture formatting: "h", the two-digit hole, the extension, then
                        // x_y_z_. Cube names also get "m.astc".
                        _SpotKey = IVUtil.GetSpotKey(FindList[i]);
                        fileName = $"h{$"{holenum:00}" + extension + FindList[i].x}" + "_" + FindList[i].y + "_" + FindList[i].z + "_";
                        if (isCube)
                        {
                            fileName = _SpotKey + '/' + fileName + "m.astc";
                        }
                        else
                        {
                            fileName = _SpotKey + '/' + fileName;
                        }
                        result_url = IVUtil.CleanURL(IVConfig.IV_MAP_CDN_ROOT + IVUtil.GetCourseNameFolder(IVGameSetting._course)
                                                                    + "h" + $"{holenum:00}" + path + fileName);
                        from_v = FindList[i];
                        return result_url;
                    }
                }

            }

            //만약 그래도 못찾는다? -> center point로 가장 가까운 놈으로 불러온다. 
            if (!isCube)
            {
                // This loop returns on its first pass, so for 360 images the fallback is the
                // candidate nearest to v, whatever its field type.
                for (int i = 0; i < FindList.Count; i++)
                {
                    _SpotKey = IVUtil.GetSpotKey(FindList[i]);
                    fileName = $"h{$"{holenum:00}" + extension + FindList[i].x}" + "_" + FindList[i].y + "_" + FindList[i].z + "_";
                    fileName = _SpotKey + '/' + fileName;
                    result_url = IVUtil.CleanURL(IVConfig.IV_MAP_CDN_ROOT + IVUtil.GetCourseNameFolder(IVGameSetting._course)
                                                                + "h" + $"{holenum:00}" + path + fileName);
                    Debug.Log(" url :: " + result_url);
                    from_v = FindList[i];

                    return result_url;

                }
            }

            // Cube fallback searches the whole list, not just the candidates. It starts from
            // positionList[0] and replaces it only with a strictly closer position whose mask is
            // numerically at most Grass_Intermediate.
            if (isCube)
            {
                var m = IVFieldChecker.GetFieldMask(v);

                Vector3 newPosV = positionList[0];
                foreach (Vector3 l in positionList)
                {
                    if (IVFieldChecker.GetFieldMask(l) <= (int)GolfCourseFieldType.Grass_Intermediate)
                    {
                        if (Vector3.Distance(newPosV, v) > Vector3.Distance(l, v))
                        {
                            newPosV = l;
                        }
                    }
                }

                _SpotKey = IVUtil.GetSpotKey(newPosV);
                fileName = $"h{$"{holenum:00}" + extension + newPosV.x}" + "_" + newPosV.y + "_" + newPosV.z + "_m.astc";
                fileName = _SpotKey + '/' + fileName;

                result_url = IVUtil.CleanURL(IVConfig.IV_MAP_CDN_ROOT + IVUtil.GetCourseNameFolder(IVGameSetting._course)
                                                                + "h" + $"{holenum:00}" + path + fileName);
                Debug.Log(" url :: " + result_url);
                from_v = newPosV;

                return result_url;
            }
        }
        else
        {
            // FindList always contains the center, so index 0, the candidate nearest to v in 3D,
            // exists here.
            _SpotKey = IVUtil.GetSpotKey(FindList[0]);
            fileName = $"h{$"{holenum:00}" + extension + FindList[0].x}" + "_" + FindList[0].y + "_" + FindList[0].z + "_";
            if (isCube)
            {
                fileName = _SpotKey + '/' + fileName + "m.astc";
            }
            else
            {
                fileName = _SpotKey + '/' + fileName;
            }
            result_url = IVUtil.CleanURL(IVConfig.IV_MAP_CDN_ROOT + IVUtil.GetCourseNameFolder(IVGameSetting._course)
                                                        + "h" + $"{holenum:00}" + path + fileName);
            Debug.Log(" url :: " + result_url);
            from_v = FindList[0];
            return result_url;
        }

        return null;

    }

    /// <summary>
    /// Returns false when v is fairway or out of range. Otherwise it takes up to seven unit steps
    /// in XZ from v toward target and returns false if any step lands on fairway. Example: v
    /// (0,0,10) and target (0,0,0) check z = 9 down to 3. If v equals target, the direction is zero
    /// and every step tests v itself.
    /// </summary>
    public bool GetImageType(Vector3 v, Vector3 target)
    {
        var d1 = (v - target).magnitude;

        Vector3 newPosV = v;
        if (IVFieldChecker.GetFieldMask(v) == (int)GolfCourseFieldType.FAIRWAY || IVFieldChecker.GetFieldMask(v) == (int)GolfCourseFieldType.OutOfRange)
        {
            return false;
        }
        else
        {
            Vector2 dir = ((new Vector2(v.x,v.z)) - (new Vector2(target.x,target.z))).normalized;
            for (int i = 0; i < 7; i++)
            {
                newPosV.x -= dir.x;
                newPosV.z -= dir.y;
                if (IVFieldChecker.GetFieldMask(newPosV) == (int)GolfCourseFieldType.FAIRWAY)
                {
                    return false;
                }
            }
            return true;
        }


    }

    /// <summary>
    /// Returns false when the nearest 360 position in XZ is within the threshold, and true when it
    /// is not. The threshold is 0.71 on fairway and 2.2 elsewhere. Example: nearest spot 1.0 away
    /// gives true on fairway and false off it.
    /// </summary>
    public bool GetCurrentPostionData(Vector3 v)
    {
        var CenterPos = _position360.Aggregate((result, current) => Vector2.Distance(new Vector2(current.x, current.z), new Vector2(v.x, v.z)) < Vector2.Distance(new Vector2(result.x, result.z), new Vector2(v.x, v.z)) ? current : result);


        var distance = 2.2f;
        if (IVFieldChecker.GetFieldMask(v) == (int)GolfCourseFieldType.FAIRWAY)
        {
            distance = 0.71f;
        }else
        {
            distance = 2.2f;
        }

        if (Vector2.Distance(new Vector2(CenterPos.x, CenterPos.z), new Vector2(v.x, v.z)) < distance)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True when the nearest 360 position, or failing that the nearest cube position, lies within
    /// 2.2 of v in XZ. Both lists must be non-empty.
    /// </summary>
    public bool GetValidPostionData(Vector3 v)
    {
        var CenterPos = _position360.Aggregate((result, current) => Vector2.Distance(new Vector2(current.x, current.z), new Vector2(v.x, v.z)) < Vector2.Distance(new Vector2(result.x, result.z), new Vector2(v.x, v.z)) ? current : result);

        if (Vector2.Distance(new Vector2(CenterPos.x, CenterPos.z), new Vector2(v.x, v.z)) < 2.2f)
        {
            return true;
        }

        CenterPos = _positionCube.Aggregate((result, current) => Vector2.Distance(new Vector2(current.x, current.z), new Vector2(v.x, v.z)) < Vector2.Distance(new Vector2(result.x, result.z), new Vector2(v.x, v.z)) ? current : result);

        if (Vector2.Distance(new Vector2(CenterPos.x, CenterPos.z), new Vector2(v.x, v.z)) < 2.2f)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Picks the 360 spot nearest the ball in XZ, gathers spots within 1.42 of it in 3D, and sorts
    /// them by 3D distance to the ball.
    /// </summary>
    public string FindSpotAndMove(Vector3 ball, Vector3 originhole, int holenum, ref Vector3 from_v, ref Vector3 playerhole)
    {

        float FindMaxDistance = 1.42f; // 360 이미지는 2m씩 이동함. so 2m 까지는 나올수 있음.. 

        // 일단 지금 카메라 제일 가까운 스팟을 찾아놓고, center 스팟으로 설정한 다음 FindMaxDistance 반경 안에 일단 후보들을 다 뽑아낸다.. 
        Vector3 CenterPos = _position360.Aggregate((result, current) => Vector2.Distance(new Vector2(current.x, current.z), new Vector2(ball.x, ball.z)) < Vector2.Distance(new Vector2(result.x, result.z), new Vector2(ball.x, ball.z)) ? current : result);

        List<Vector3> FindList = new List<Vector3>();

        FindList = _position360.FindAll(x => Vector3.Distance(CenterPos, x) < FindMaxDistance);

        FindList = FindList.OrderBy(x => Vector3.Distance(ball, x)).ToList();




        string _SpotKey = "";
        var extension = "_2688_1360_"; //360 
        string fileName = "";

        // Each candidate's XZ offset from the ball is added to playerhole. The first shifted point
        // within 1.42 of originhole in XZ wins, and it updates both from_v and playerhole.
        // Example: ball (10,0,10), candidate (11,0,10) and playerhole (0,0,0) give (1,0,0); with
        // originhole at the origin, 1 < 1.42 accepts it.
        for (int i = 0; i < FindList.Count; i++)
        {
            Vector3 vv = playerhole;

            float xDist = FindList[i].x - ball.x;
            float zDist = FindList[i].z - ball.z;

            // 제일 가깝게 변화한 후보지 위치 계산하고 
            vv.x = vv.x + xDist;
            vv.z = vv.z + zDist;

            //거리 계산해서 , 홀근처 1.42f 반경이라면 return 시킨다. 
            if (Vector2.Distance(new Vector2(originhole.x, originhole.z), new Vector2(vv.x, vv.z)) < FindMaxDistance)
            {

                string fileCheck = FindList[i].x.ToString() + "_" + FindList[i].y.ToString() + "_" + FindList[i].z.ToString() + "_";
                _SpotKey = IVUtil.GetSpotKey(FindList[i]);
                fileName = $"h{$"{holenum:00}" + extension + FindList[i].x}" + "_" + FindList[i].y + "_" + FindList[i].z + "_";

                fileName = _SpotKey + '/' + fileName;

                string result_url = IVUtil.CleanURL(IVConfig.IV_MAP_CDN_ROOT + IVUtil.GetCourseNameFolder(IVGameSetting._course)
                                                                + "h" + $"{holenum:00}" + IVConfig.IV_MAP_360PATH_SERVER + fileName);
                from_v = FindList[i];
                playerhole = vv;

                return result_url;
            }

        }


        // Reached when no shifted point falls within the radius; from_v and playerhole are then
        // left unchanged.
        return null;

    }

}
