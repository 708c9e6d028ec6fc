/*
 * Replaces the scene's trees tagged "Tree" with detailed prefab copies, picking each prefab by the
 * mesh name on the tree's MeshCollider, and drives a WindZone from game settings. CollectTreeData
 * either instantiates a copy of every matched tree (preload), which SetupTree then simply
 * activates, or copies only trees near the camera and builds a table of up to 40 trees for each of
 * 36 ten-degree headings. In that second mode SetupTree turns the camera yaw into a heading and
 * SetActiveTree shows just that heading's trees. CollectTreeData must run before SetupTree, and a
 * graphics quality of 0 turns all of this off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Collider = UnityEngine.Collider;

public class IVTreeManager : MonoBehaviour
{
    int _mode = 0;
    /// <summary>
    /// Number of trees shown per heading and the width of each row in _treein_Angle.
    /// </summary>
    private static int _numberOfTree = 40;

    GameObject _instantiate_Tree;
    [SerializeField] private GameObject[] _high_tree_American_Elm_Desktop_bark2;
	[SerializeField] private GameObject[] _high_tree_American_Sycamore_Desktop_bark2;
	[SerializeField] private GameObject _high_tree_AmurCork_Desktop_bark2;
	[SerializeField] private GameObject _high_tree_beech_tree_03_bark2;
	[SerializeField] private GameObject _high_tree_beech_tree_05_bark2;
	[SerializeField] private GameObject _high_tree_beech_tree_08_bark2;
	[SerializeField] private GameObject[] _high_tree_Blue_Spruce_Desktop_bark2;
	[SerializeField] private GameObject _high_tree_Conifer_Desktop_bark2;
	[SerializeField] private GameObject _high_tree_Broadleaf_Desktop;
	[SerializeField] private GameObject _high_tree_DouglasFir_Desktop_bark2;
	[SerializeField] private GameObject _high_tree_ScotsPine_Desktop_bark2;
	[SerializeField] private GameObject _high_tree_Trial_Fir;
	[SerializeField] private GameObject _high_tree_Weeping_Willow_Hero;
	[SerializeField] private GameObject _high_tree_White_Oak_Desktop;

	// Wind
	[Space(20)]
	[SerializeField] private WindZone _windzone;
	private int _graphicsSetting = 2;

	[SerializeField] private float minWindPower = 0.05f;
	[SerializeField] private float maxWindPower = 0.2f;

	private bool _preload = false;

	List<GameObject> _trees = new List<GameObject>();
	GameObject[] _findTrees;

	int _range = 5;
	float _maxDistance = 150;
	/// <summary>
	/// 99 lies outside the 0 to 35 heading range, so the first SetupTree after a rebuild always
	/// updates the visible trees.
	/// </summary>
	int _rotateVal = 99;

	[Space(20)]
	[Range(1, 10)]
	[SerializeField] private float _seed = 1;
	[Range(0, 1)]
	[SerializeField] private float _ratio = .75f;

	// Performance optimization Value
	public class TreeInRange
	{
		public int cnt = 0;
		public List<GameObject> _trees = new List<GameObject>();
	}

	/// <summary>
	/// Elements stay null until the non-preload path of CollectTreeData creates them.
	/// </summary>
	TreeInRange[] _treein_Range = new TreeInRange[36];
	/// <summary>
	/// One row per ten-degree heading around the camera and one column per visible tree; empty
	/// slots hold null.
	/// </summary>
	GameObject[,] _treein_Angle = new GameObject[36, _numberOfTree];

	void Awake()
	{
		IVGameSetting._gameSettingDelegate += GameSettingEvent;
		// Read once here, so later changes to graphics quality do not reach this component;
		// GameSettingEvent reacts only to wind direction.
		_graphicsSetting = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Graphic_quality);
	}

	private void OnDestroy()
	{
		IVGameSetting._gameSettingDelegate -= GameSettingEvent;
	}

	private void GameSettingEvent(IVGameSetting.GameSettingEnum key, object value)
	{
		switch (key)
		{
			case IVGameSetting.GameSettingEnum.Wind_direction:
				SetupWindzone();
				break;
		}
	}

    public void Init()
    {
        // 바람 셋업
        if (!_windzone)
		    _windzone = transform.Find("WindZone").GetComponent<WindZone>();
	    SetupWindzone();
    }

    private void SetupWindzone()
    {
        float winPower = (float)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wind_speed);

        // Wind speed divided by 5 is the blend factor, e.g. speed 2.5 gives 0.5 and windMain
        // 0.125; Lerp clamps, so speeds above 5 give 0.2.
        _windzone.windMain = Mathf.Lerp(minWindPower, maxWindPower, winPower / 5f);
        _windzone.windTurbulence = .1f;
        _windzone.windPulseMagnitude = 1;
        _windzone.windPulseFrequency = .25f;
        float angle = (float)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wind_direction);
        _windzone.transform.localEulerAngles = new Vector3(0, angle, 0);
    }

	public void SetupTree(int mode, Transform camTransform)
	{
		if (_graphicsSetting == 0)
            return;

		if(_preload)
		{
            for (int i = 0; i < _trees.Count; i++)
            {
                _trees[i].SetActive(true);
            }
		}
		else
		{
            _mode = mode;
        // Yaw grows from +z towards +x, while CalculateAngle grows the other way, so the yaw is
        // negated. It starts as an int from 0 to 359, becomes 0 to -359, and the wrap below maps
        // it back to 0 to 359, e.g. yaw 45 becomes 315 and then heading 31.
        int ca = ((int)camTransform.eulerAngles.y) * -1;

        if(ca >= 360)
            ca -= 360;
        else if(ca < 0)
            ca += 360;

        ca = ca / 10;

        // Only a change of heading rebuilds the visible set.
        if(_rotateVal == ca)
            return;
        else
            _rotateVal = ca;

		if(_mode == 0)
            SetActiveTree(ca);
		else
            SetActiveTree(ca);
		}
	}

	public void CollectTreeData(Transform camTransform, bool preload = false)
    {
        if (_graphicsSetting == 0)
            return;
		
		_preload = preload;

		if(_preload)
		{
			// Tagged trees are searched once and cached until DataReset clears the cache.
			if(_findTrees == null)
        		_findTrees = GameObject.FindGameObjectsWithTag("Tree");
		
        for (int i = 0; i < _findTrees.Length; i++)
        {
			Transform tm = _findTrees[i].transform;
            Vector2 pos = new Vector2(tm.position.x, tm.position.z);

            // A collider without a mesh yields a null name, which falls to default; names with no
            // case are skipped and get no copy.
            string meshName = _findTrees[i].GetComponent<MeshCollider>().sharedMesh?.name;
            switch(meshName)
            {
                case "AmurCork_Desktop_bark2":
                    _instantiate_Tree = _high_tree_AmurCork_Desktop_bark2;
                    break;
                case "American_Elm_Desktop_bark2":
                    // Species with an array field pick one of two variants from the tree's x
                    // position.
                    _instantiate_Tree = _high_tree_American_Elm_Desktop_bark2[GetIndex(tm.position)];
                    break;
                case "beech_tree_03_bark":
                    _instantiate_Tree = _high_tree_beech_tree_03_bark2;
                    break;
                case "beech_tree_05_bark2":
                    _instantiate_Tree = _high_tree_beech_tree_05_bark2;
                    break;
                case "beech_tree_08_bark2":
                    _instantiate_Tree = _high_tree_beech_tree_08_bark2;
                    break;
                case "Broadleaf_Desktop_bark":
                    _instantiate_Tree = _high_tree_Broadleaf_Desktop;
                    break;
                case "ScotsPine_Desktop_bark2":
                    _instantiate_Tree = _high_tree_ScotsPine_Desktop_bark2;
                    break;
                case "Blue_Spruce_Desktop_bark2":
                    _instantiate_Tree = _high_tree_Blue_Spruce_Desktop_bark2[GetIndex(tm.position)];
                    break;
                case "Bark":
                    _instantiate_Tree = _high_tree_American_Sycamore_Desktop_bark2[GetIndex(tm.position)];
                    break;
                case "DouglasFir_Desktop_bark2":
                    _instantiate_Tree = _high_tree_DouglasFir_Desktop_bark2;
                    break;
                case "Conifer_Desktop_bark":
                    _instantiate_Tree = _high_tree_Conifer_Desktop_bark2;
                    break;
                case "Weeping_Willow_Hero_bark2":
                    _instantiate_Tree = _high_tree_Weeping_Willow_Hero;
                    break;
                case "White_Oak_Hero_bark2":
                    _instantiate_Tree = _high_tree_White_Oak_Desktop;
                    break;
                default:
                    continue;
            }
            
            // The copy keeps the original's position, rotation and scale and is parented to this
            // manager.
            GameObject create = Instantiate(_instantiate_Tree, tm.position, tm.rotation, transform);
            create.transform.localScale = tm.localScale;
            _trees.Add(create);
        }
		}
		else
		{
			_rotateVal = 99;

			// The previous copies and the range counters are reset so the table is rebuilt from
			// scratch.
			if(_trees.Count > 0)
			{
				for (int i = 0; i < _trees.Count; i++)
				{
					Destroy(_trees[i]);
				}

				for (int i = 0; i < _treein_Range.Length; i++)
				{
					_treein_Range[i].cnt = 0;
					_treein_Range[i]._trees.Clear();
				}
				_trees.Clear();

				_treein_Angle = new GameObject[36, _numberOfTree];
			}

			if(_findTrees == null)
				_findTrees = GameObject.FindGameObjectsWithTag("Tree");

			Vector2 camPos = new Vector2(camTransform.position.x, camTransform.position.z);

			for (int i = 0; i < _findTrees.Length; i++)
			{
				Transform tm = _findTrees[i].transform;
				Vector2 pos = new Vector2(tm.position.x, tm.position.z);

				// Distance is measured in the x–z plane only, so height is ignored.
				if(Vector2.Distance(camPos, pos) < _maxDistance)
				{
					string meshName = _findTrees[i].GetComponent<MeshCollider>().sharedMesh?.name;
					switch(meshName)
					{
						case "AmurCork_Desktop_bark2":
							_instantiate_Tree = _high_tree_AmurCork_Desktop_bark2;
							break;
						case "American_Elm_Desktop_bark2":
							_instantiate_Tree = _high_tree_American_Elm_Desktop_bark2[GetIndex(tm.position)];
							break;
						case "beech_tree_03_bark":
							_instantiate_Tree = _high_tree_beech_tree_03_bark2;
							break;
						case "beech_tree_05_bark2":
							_instantiate_Tree = _high_tree_beech_tree_05_bark2;
							break;
						case "beech_tree_08_bark2":
							_instantiate_Tree = _high_tree_beech_tree_08_bark2;
							break;
						case "Broadleaf_Desktop_bark":
							_instantiate_Tree = _high_tree_Broadleaf_Desktop;
							break;
						case "ScotsPine_Desktop_bark2":
							_instantiate_Tree = _high_tree_ScotsPine_Desktop_bark2;
							break;
						case "Blue_Spruce_Desktop_bark2":
							_instantiate_Tree = _high_tree_Blue_Spruce_Desktop_bark2[GetIndex(tm.position)];
							break;
						case "Bark":
							_instantiate_Tree = _high_tree_American_Sycamore_Desktop_bark2[GetIndex(tm.position)];
							break;
						case "DouglasFir_Desktop_bark2":
							_instantiate_Tree = _high_tree_DouglasFir_Desktop_bark2;
							break;
						case "Conifer_Desktop_bark":
							_instantiate_Tree = _high_tree_Conifer_Desktop_bark2;
							break;
						case "Weeping_Willow_Hero_bark2":
							_instantiate_Tree = _high_tree_Weeping_Willow_Hero;
							break;
						case "White_Oak_Hero_bark2":
							_instantiate_Tree = _high_tree_White_Oak_Desktop;
							break;
						case "White_Oak_Desktop":
							_instantiate_Tree = _high_tree_White_Oak_Desktop;
							break;
						default:
							continue;
					}

					GameObject create = Instantiate(_instantiate_Tree, tm.position, tm.rotation, transform);
                    create.transform.localScale = tm.localScale;
                    _trees.Add(create);
				}
			}
			// Calc && Sort
            _trees = _trees.OrderBy(x => Vector2.Distance(camPos, new Vector2(x.transform.position.x, x.transform.position.z))).ToList();

			for (int i = 0; i < _treein_Range.Length; i++)
			{
				_treein_Range[i] = new TreeInRange();
			}

			for (int i = 0; i < _trees.Count; i++)
			{
				// Sector of each tree as seen from the camera, e.g. 127.4 degrees goes to sector
				// 12; an angle of 360 is folded to 0.
				float angleCal = CalculateAngle(camPos, new Vector2(_trees[i].transform.position.x, _trees[i].transform.position.z));
				if(angleCal >= 360)
					angleCal = 0;

                angleCal = (int)(angleCal / 10);

				_treein_Range[(int)angleCal]._trees.Add(_trees[i]);
			}

			int calVal = 0;

			// For each heading i, the 40 slots draw in turn from sectors i, i+1, i-1, i+2, i-2 and
			// so on up to i+7, i-7, then start again at i. Each pick takes the nearest tree of
			// that sector not yet used for this heading.
			for (int i = 0; i < 36; i++)
			{
				int num = i;

				calVal = 0;

				for (int j = 0; j < _numberOfTree; ++j)
				{
					num = calVal == 0 ? i : i + calVal;

					if(num >= 36)
						num %= 35;
					else if(num < 0)
						num += 36;

					if(_treein_Range[num].cnt < _treein_Range[num]._trees.Count)
					{
						_treein_Angle[i,j] = _treein_Range[num]._trees[_treein_Range[num].cnt];
    					_treein_Range[num].cnt += 1;
					}
					else
					{
						int cnt = 0;
						int cntNum = num;
						int gab = 1;

						// When the chosen sector is used up, the search steps outward through
						// sectors num-2, num+1, num-3, num+2, num-4 and so on, for at most 18
						// steps.
						for (; cnt < 18; cnt++)
						{
							if(gab < 0)
								gab = gab * (-1) + 1;
							else
								gab = gab * (-1) - 1;

							cntNum += gab;

							if(cntNum >= 36)
								cntNum %= 35;
							else if(cntNum < 0)
								cntNum += 36;

							if(_treein_Range[cntNum].cnt < _treein_Range[cntNum]._trees.Count)
							{
								_treein_Angle[i, j] = _treein_Range[cntNum]._trees[_treein_Range[cntNum].cnt];
								_treein_Range[cntNum].cnt += 1;
								break;
							}
						}

						// The slot is cleared whenever the search ran ten or more steps, whether
						// or not it found a tree.
						if(cnt >= 10)
						{
							_treein_Angle[i, j] = default;
						}
					}
					
					if(calVal == -7)
						calVal = 0;
					else if(calVal == 0)
						calVal++;
					else if(calVal < 0)
						calVal = calVal * (-1) + 1;
					else
						calVal *= (-1);
				}

				for (int j = 0; j < 36; j++)
				{
					// Counters are reset for every heading, so one tree can appear in the tables
					// of several headings.
					_treein_Range[j].cnt = 0;
				}
			}
		}
    }

	void SetActiveTree(int angle)
	{
	if (_graphicsSetting == 0)
            return;

		// Hides every copy first, then shows only the non-null slots of the current heading's row.
		for (int i = 0; i < _trees.Count; i++)
			_trees[i].SetActive(false);

		for (int i = 0; i < _numberOfTree; i++)
		{
			if(_treein_Angle[angle, i] != null)
				_treein_Angle[angle, i].SetActive(true);
		}
	}

	public float CalculateAngle(Vector2 from, Vector2 to)
    {
        // The Vector2s become Vector3s with z = 0, so this is a rotation about z in [0, 360),
        // counted counter-clockwise from +y (world +z). For example, a tree straight along world
        // -x of the camera gives 90.
        float angle = Quaternion.FromToRotation(Vector2.up, to - from).eulerAngles.z;
		if(angle >= 360)
		{
			angle %= 360; 
		}

		return angle;
    }

	public static float GetAngle(Vector3 from, Vector3 to, float camY)
    {
        Vector3 v = to - from;
        // Atan2 angle of the x–y difference in degrees, from -180 to 180; e.g. from the origin to
        // (0,1,0) it gives 90.
        float angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;

        return angle;
    }

	// Proto
	public void DataReset()
	{
		// Destroys the copies and clears the cache so the next CollectTreeData searches the tagged
		// trees again; the heading table and _rotateVal are left as they are.
		for (int i = _trees.Count - 1; i >= 0; i--)
		{
			Destroy(_trees[i].gameObject);
		}

		_trees.Clear();

		_findTrees = null;
	}

	public int GetIndex(Vector3 position)
	{
		float retVal = position.x * _seed;

		// Compares the fractional part of x·_seed with _ratio, e.g. x = 12.3 with seed 1 leaves
		// 0.3, which is at most 0.75, so 0. The int cast truncates towards zero, so any negative
		// product gives a negative difference and always returns 0, e.g. -12.9 leaves -0.9.
		if(retVal - ((int)retVal) <= _ratio)
			return 0;
		else
			return 1;
	}
}
