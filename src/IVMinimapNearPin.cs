/*
 * Renders a 256×512 minimap strip centred on the hole and rotated so the ball-to-hole line runs up
 * the image, then marks the ball, the hole, a joining line and the distance. On the MinimapUI
 * event, SetMinimapZoom decodes and merges the two RGB layers once on background threads and takes
 * the course bounds from the zoom asset's name. It then resamples the strip with Make_FieldMap
 * into _minimapdata and the texture, and places the markers with map_phy2img. BallLineDraw runs
 * last and reuses the _center, _angle and _dist values that SetMinimapZoom stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vectrosity;
using System.Threading;

public class IVMinimapNearPin : MonoBehaviour {

	[SerializeField] private RectTransform _holeRect;
	[SerializeField] private RectTransform _ballRect;
	[SerializeField] private Image _minimapImage;
	[SerializeField] private GameObject _maskObj;

	[Space] [SerializeField] private TextAsset _minimapZoom;

	[SerializeField] private TextAsset _minimapHeight;

	[Space] [SerializeField] private GameObject _ball;

	[SerializeField] private GameObject _holecup;

	[Space] [SerializeField] private Texture2D _lineTexture;

	[Space] [SerializeField] private TMPro.TMP_Text _windSpeed;
	[SerializeField] private Image _windDirection;

	[Space] [SerializeField] private TMPro.TMP_Text _distanceText;
	[SerializeField] private RectTransform _distanceRect;

	/// <summary>
	/// Output pixels at 3 bytes each for the 256×512 strip; the size must match fieldW×fieldH×3 and
	/// the RGB24 texture made in Start for LoadRawTextureData.
	/// </summary>
	private byte[] _minimapdata = new byte[256 * 512 * 3];
	private Texture2D _minimapTex;

	private int imgW = 2048;
	private int imgH = 2048;
	private int fieldW = 256;
	private int fieldH = 512;

	private Vector2 _ballPos;
	private Vector2 _holecupPos;
	private Vector2 _uiBallPos;
	private Vector2 _uiHolePos;
	private Vector2 _dir;

	private float _angle;
	private float _dist;

	private Vector2 _center;
	private Vector2 _spt;
	private Vector2 _ept;

	/// <summary>
	/// The VectorLine is built on this list, so BallLineDraw refills it rather than replacing it.
	/// </summary>
	List<Vector2> _minimapLinePoint = new List<Vector2>();

	private byte[] _minimapZoomData;
	private byte[] _minimapHeightData;

	/// <summary>
	/// Course area covered by the source image: width and height, then the left edge (phySX) and
	/// top edge (phySY).
	/// </summary>
	private float phyW;
	private float phyH;
	private float phySX;
	private float phySY;

	VectorLine _minimapLine;

	private void Awake() {
		IVGameData._gameDataDelegate += GameDataEvent;
	}

	/// <summary>
	/// Each event arrives through the shared IVGameData delegate hooked in Awake; for Mqtt_Setup
	/// the value is an int, and 1 means show.
	/// </summary>
	private void GameDataEvent(IVGameData.GameDataEnum key, object value) {
		switch (key) {
			case IVGameData.GameDataEnum.Mqtt_Setup:
				gameObject.SetActive((int)value == 1);
				break;
			case IVGameData.GameDataEnum.MinimapUI:
				// Activation comes first because Unity can only start a coroutine on an active
				// object.
				if(!gameObject.activeInHierarchy) {
					gameObject.SetActive(true);
				}
				StartCoroutine(SetMinimapZoom());
				break;
			case IVGameData.GameDataEnum.After_Shot:
				gameObject.SetActive(false);
				break;
			default:
				break;
		}
	}

	private void Start() {
		_minimapTex = new Texture2D(256, 512, TextureFormat.RGB24, false);

		_windSpeed.text = IVUtil.GetSpeedUIText();
		_windDirection.GetComponent<RectTransform>().localEulerAngles = new Vector3(0f, 0f, -90f);
	}

	private void OnDestroy() {
		IVGameData._gameDataDelegate -= GameDataEvent;
	}

	IEnumerator SetMinimapZoom() {

		// Decoding and merging run only on the first call; later calls reuse the cached merged
		// bytes and only redo the geometry.
		if(_minimapZoomData == null) {
			//--------------------------------------- Zoom --------------------------------------
			byte[] zoomData = _minimapZoom.bytes;

			// Decoding runs off the main thread; the callback swaps in the decoded array only when
			// it is non-null, otherwise the raw asset bytes stay.
			Thread tr = new Thread(() => IVUtil.ImageDecode4KRGB(zoomData, callback => {
				if(callback != null) zoomData = callback;
			}));
			tr.Start();

			// Polls once per frame, so the game keeps running while the thread works.
			while(tr.IsAlive) {
				yield return null;
			}

			//---------------------- Zoom_height(높이를 나타낸 레이어 - 물/해저드)  -------------
			byte[] heightData = _minimapHeight.bytes;

			tr = new Thread(() => IVUtil.ImageDecode4KRGB_height(heightData, callback => {
				if(callback != null) heightData = callback;
			}));
			tr.Start();

			while(tr.IsAlive) {
				yield return null;
			}

			//---------------------- Zoom 과 Zoom_height 합치기  -------------
			for(int i = 0; i < heightData.Length; i += 3) {
				var val = (heightData[i] * 0.2f) + (heightData[i + 1] * 0.7f) + (heightData[i + 2] * 0.1f);
				if(val >= 25) {
					zoomData[i] = heightData[i];
					zoomData[i + 1] = heightData[i + 1];
					zoomData[i + 2] = heightData[i + 2];
				}
			}
			_minimapHeightData = heightData;
			_minimapZoomData = zoomData;
		}

		// 현재 Hole은 무조건 센터에 있기때문에 좌표계 바로 계산해도 됨.
		var nameSplit = _minimapZoom.name.Split(new[] { '_' });
		// Underscore-separated name fields 3 and 4 give the centre and field 5 half the size, so a
		// value of 100 gives a 200×200 area whose left edge is field 3 minus 100 and whose top
		// edge is field 4 plus 100.
		phyW = int.Parse(nameSplit[5]) * 2;
		phyH = int.Parse(nameSplit[5]) * 2;
		phySX = float.Parse(nameSplit[3]) - phyW / 2f;
		phySY = float.Parse(nameSplit[4]) + phyW / 2f;

		float cx = _ball.transform.position.x;
		float cy = _ball.transform.position.z;
		float hx = _holecup.transform.position.x;
		float hy = _holecup.transform.position.z;

		_ballPos = new Vector2(cx, cy);
		_holecupPos = new Vector2(hx, hy);

		// With angle 0, cos is 1 and sin is 0, so _v equals v and the hole position is rebuilt
		// unchanged.
		Vector2 v = _holecupPos - _ballPos;
		float angle = 0;

		Vector2 _v;
		_v.x = v.x * Mathf.Cos(angle * Mathf.Deg2Rad) - v.y * Mathf.Sin(angle * Mathf.Deg2Rad);
		_v.y = v.x * Mathf.Sin(angle * Mathf.Deg2Rad) + v.y * Mathf.Cos(angle * Mathf.Deg2Rad);

		_holecupPos.x = _v.x + _ballPos.x;
		_holecupPos.y = _v.y + _ballPos.y;

		_dir = (_holecupPos - _ballPos).normalized;
		// Heading that turns the ball-to-hole direction onto +y: a hole straight along +z gives
		// 0°, and one along +x gives -90°.
		_angle = Mathf.Atan2(-_dir.x, _dir.y) * Mathf.Rad2Deg;

		// The strip spans 30 units across and 60 along the heading, about 8.53 pixels per unit on
		// both axes; a ball more than 30 units from the hole falls off the strip.
		_dist = 60.0f;

		_center = _holecupPos; // center 기준

		Make_FieldMap(_minimapZoomData, ref _minimapdata, _center.x, _center.y, _angle, _dist, fieldW, fieldH, imgW, imgH, phyW, phyH, phySX, phySY);
		_minimapTex.LoadRawTextureData(_minimapdata);
		_minimapTex.Apply();
		_minimapImage.sprite = Sprite.Create(_minimapTex, new Rect(0, 0, 256, 512), new Vector2(0.5f, 0.5f));

		// Width scale uses dist/2 and height uses dist, matching Make_FieldMap's sampling so the
		// markers line up with the pixels.
		_uiBallPos = map_phy2img(_center.x, _center.y, _angle, _dist / 2f, _dist, fieldW, fieldH, _ballPos);
		_uiHolePos = map_phy2img(_center.x, _center.y, _angle, _dist / 2f, _dist, fieldW, fieldH, _holecupPos);

		// Turns top-left pixel coordinates into anchored positions around the image centre with y
		// up; the hole goes from (128.5, 256.5) to (0.5, -0.5), and a ball 10 units away lands
		// near (0.5, -85.8).
		_uiBallPos.x -= 128.0f;
		_uiBallPos.y = -_uiBallPos.y + 256.0f;
		_uiHolePos.x -= 128.0f;
		_uiHolePos.y = -_uiHolePos.y + 256.0f;

		_holeRect.anchoredPosition = _uiHolePos;
		_ballRect.anchoredPosition = _uiBallPos;

		StartCoroutine(BallLineDraw());
	}

	//---------------------------------------------------
	// 물리좌표 => 이미지 좌표
	//---------------------------------------------------
	// cx, cy : 필드의 가운데 점의 위치
	// angle : 필드의 angle(CCW,degree)
	// bw : 물리좌표계의 폭
	// bh : 물리좌표계의 높이
	// fw : 디스플레이 폭
	// fh : 디스플레이 높이
	// phy : phy data (x,y)
	// img : img  data (col,row)
	Vector2 map_phy2img(float cx, float cy, float angle, float bw, float bh, float fw, float fh, Vector2 phy) {
		// Reverses Make_FieldMap's sampling: shifts to the centre, rotates by -angle, scales by
		// fw/bw and fh/bh, then moves the origin to the top-left with y pointing down, adding 0.5
		// for the pixel centre.
		phy.x = phy.x - cx;
		phy.y = phy.y - cy;

		Vector2 img;
		float a = -angle * Mathf.Deg2Rad;
		img.x = Mathf.Cos(a) * phy.x - Mathf.Sin(a) * phy.y;
		img.y = Mathf.Sin(a) * phy.x + Mathf.Cos(a) * phy.y;
		img.x = img.x * fw * 1 / bw;
		img.y = img.y * fh * 1 / bh;
		img.x = img.x + fw / 2f + 0.5f;
		img.y = -img.y + fh / 2f + 0.5f;

		return img;
	}


	//---------------------------------------------------
	// field map 만들기
	//---------------------------------------------------
	// cx, cy : 필드의 가운데 점의 위치
	// angle : 필드의 angle(CCW,degree)
	// bw : 물리좌표계의 폭
	// bh : 물리좌표계의 높이
	// fW : 디스플레이 폭
	// fH : 디스플레이 높이
	// pW : 원본물리 정보이미지의 폭
	// pH : 원본물리 정보이미지의 높이
	// psizeW : 원본물리정보에서의 폭
	// psizeH : 원본물리정보에서의 높이
	// psx : 원본물리정보에서의 원점x(좌하단)
	// psy : 원본물리정보에서의 원점y(우상단)
	void Make_FieldMap(byte[] src, ref byte[] dst, float cx, float cy, float angle, float dist, int fW, int fH, int pW,
		int pH, float psizeW, float psizeH, float pSX, float pSY) {
		// 필드 중앙점에서부터 x,y축 증감폭
		float hw = fW / 2f;
		// hw and hh are half the output size in pixels; wd and hd are world units per pixel, and
		// the width covers only half of dist, so both axes share one scale when fH is twice fW.
		float hh = fH / 2f;
		float wd = dist / 2f / fW;
		float hd = dist / 1f / fH;

		// angle 회전
		float cos = Mathf.Cos(-angle * Mathf.Deg2Rad);
		float sin = Mathf.Sin(-angle * Mathf.Deg2Rad);

		// 원본이미지 row,col
		int src_row = 0;
		int src_col = 0;

		// 타겟이미지 row, col
		int dst_row = 0;
		int dst_col = 0;
		for(int row = 0; row < fH; row++) {
			for(int col = 0; col < fW; col++) {
				Vector2 v, p;
				v.x = (col - hw) * wd;
				v.y = (row - hh) * hd;

				// Rotates the pixel's offset by the heading, then adds the hole centre to get its
				// world point.
				p.x = cos * v.x + sin * v.y + cx; // x 회전
				p.y = -sin * v.x + cos * v.y + cy; // y 회전 

				// 이미지 좌표 변환
				p.x = p.x - pSX; // 이미지 원점이 좌하단이기 때문에 
				// Source rows count down from the top edge pSY, so y is measured from that edge
				// and negated below.
				p.y = p.y - pSY; // 이미지 원점이 우상단이기 때문에  - 
				p.x = p.x * pW / psizeW;
				p.y = p.y * pH / psizeH;
				p.y = -p.y;

				// Adding 0.5 before truncating rounds non-negative values to the nearest source
				// pixel, with no filtering.
				int sx = (int)(p.x + 0.5f);
				int sy = (int)(p.y + 0.5f);
				// World points outside the source image are skipped, so dst keeps what it held
				// there: zeros on the first call, the previous map on later calls.
				if(sx >= 0 && sx < pW && sy >= 0 && sy < pH) {
					src_row = 3 * sy * pW;
					src_col = 3 * sx;
					dst_row = 3 * row * fW;
					dst_col = 3 * col;
					dst[dst_row + dst_col + 0] = src[src_row + src_col + 0];
					dst[dst_row + dst_col + 1] = src[src_row + src_col + 1];
					dst[dst_row + dst_col + 2] = src[src_row + src_col + 2];
				}
			}
		}
	}

	IEnumerator BallLineDraw() {
		// The line is built once and reused; its mask, texture and transform are set only here.
		if(_minimapLine == null) {
			_minimapLine = new VectorLine("MinimapLine", _minimapLinePoint, 3.0f, LineType.Continuous, Joins.Weld);
			_minimapLine.points2.Clear();
			_minimapLine.SetMask(_maskObj.gameObject);
			_minimapLine.texture = _lineTexture;
			_minimapLine.rectTransform.localPosition = Vector3.zero;
			_minimapLine.rectTransform.anchoredPosition = Vector3.zero;
			_minimapLine.rectTransform.localRotation = Quaternion.identity;
			_minimapLine.rectTransform.localScale = Vector3.one;
		}
		_minimapLinePoint.Clear();
		// Adds back the (128,256) offset that SetMinimapZoom removed, giving strip pixel space
		// with the origin at the bottom-left.
		_minimapLinePoint.Add(_uiBallPos + new Vector2(128f, 256f));
		_minimapLinePoint.Add(_uiHolePos + new Vector2(128f, 256f));

		_minimapLine.color = new Color32(255, 136, 0, 255);
		// The label x is shifted left 68 and held within -80..90, so the hole's 128.5 becomes
		// 60.5; y uses the same flip as the markers.
		var _distPos = map_phy2img(_center.x, _center.y, _angle, _dist / 2f, _dist, fieldW, fieldH, _holecupPos);

		_distPos.x -= 68f;
		if(_distPos.x >= 90) _distPos.x = 90;
		if(_distPos.x <= -80) _distPos.x = -80;

		_distPos.y = -_distPos.y + 256.0f;

		_distanceText.text = IVUtil.GetDistanceUIText(Vector2.Distance(_holecupPos, _ballPos));

		// y축값 일정하게
		_distanceRect.anchoredPosition = _distPos;
		_distanceRect.sizeDelta = new Vector2(_distanceText.preferredWidth * 1.7f, _distanceRect.sizeDelta.y);

		yield return new WaitForEndOfFrame();

		_minimapLine.Draw();
	}
}
