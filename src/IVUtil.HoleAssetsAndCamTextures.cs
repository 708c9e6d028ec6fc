/*
 * Builds a hole's scene objects and feeds downloaded camera images to materials. The two
 * LoadHoleAsset overloads clear a parent object, open the hole's asset bundle from a path built
 * off GetPath(), instantiate a fixed list of named prefabs under the parent, trim each instance
 * name and unload the bundle. UpdateBaseMatrixToShader publishes one camera's projection and view
 * matrices as global shader values. The coroutines fetch a packed binary response with BestHTTP
 * and split it using sizes stored in its last 16 bytes, which IsPackedSizeValid checks. They then
 * decode the images on worker threads, load the bytes into the given textures and set those
 * textures on materials.
 */
using BestHTTP;
using System;
using System.Collections;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;

public sealed partial class IVUtil
{
	/// <summary>
	/// 현재 홀이 네비게이션 로딩된 홀이 아닌 경우 로딩 :: 0에서 1로 수정
	/// </summary>
	static public bool LoadHoleAsset(int hole, GameObject aHoleParent)
	{
		// The hole index is zero-based but shown one-based with two digits: hole 0 gives "01" and
		// hole 9 gives "10". Every name and path below uses that number.
		string holeNumber = (hole + 1).ToString("00");
		string holeName = "hole" + holeNumber;

		GameObject parentGObj = aHoleParent;
		// Transform.Find with a plain name looks only at direct children. The load is therefore
		// skipped only when a child called, for example, "hole01" is already under the parent, and
		// nothing else about that child is checked.
		Transform elapsedTrans = parentGObj.transform.Find(holeName);

		if (null != elapsedTrans)
		{
			Debug.Log("LoadHoleAsset::Same Hole: skip loadHoleAsset :" + holeName);
			return false;
		}

		//원래 켜져있던 원와 깃발을 삭제 (deleteObject 대기)

		Debug.Log("LoadHoleAsset::Trying to remove all Children---------");

		// Destroy is deferred to the end of the frame. The old children are still present while
		// the new ones are instantiated below, and scheduling their removal does not disturb this
		// foreach over the transform.
		foreach (Transform child in parentGObj.transform)
		{
			Debug.Log("LoadHoleAsset::deleting:" + child.gameObject.name);
			GameObject.Destroy(child.gameObject);
		}

		AssetBundle holeBundle = null;

		Debug.Log("LoadHoleAsset:: Trying to load :" + holeNumber);

		// The bundle path depends only on the hole number; for hole 0 it ends in
		// h01/bundles/win32/imperial_h01_col.
		string path = GetPath() + "/AssetData/maps/games/imperial/h" + holeNumber + "/bundles/win32/imperial_h" + holeNumber + "_col";
		Debug.Log("SelectHole:: Trying to load asset:" + path);

		holeBundle = AssetBundle.LoadFromFile(path);

		// A null bundle means the file could not be opened. The parent's children are already
		// scheduled for destruction, so the caller gets false and the parent is about to be empty.
		if (holeBundle == null)
		{
			Debug.LogError("LoadHoleAsset::Failed to load AssetBundle:" + path);
			return false;
		}

		string objName = "imperial_h" + holeNumber;
		string info_objName = "imperial_h" + holeNumber + "_info";
		string oneMesh_objName = "imperial_h" + holeNumber + "_onemesh";
		string oneMeshGreen_objName = "imperial_h" + holeNumber + "_green";
		string tree_objName = "imperial_h" + holeNumber + "_tree";
		string etc_objName = "imperial_h" + holeNumber + "_etc";
		string poleObjName = "imperial_h" + holeNumber + "_pole";
		string ob_objName = "imperial_h" + holeNumber + "_obmesh";
		string centerpoint_objName = "imperial_h" + holeNumber + "_centerpoint";

		//#################################################################
		//mesh_part
		//#################################################################
		Debug.Log("LoadHoleAsset:: Trying to load mesh_part:" + objName);

		GameObject part_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(objName), parentGObj.transform);

		Debug.Log("LoadHoleAsset:: Trying to set mesh_part to (0,-10,0) :" + objName);
		// Only the main mesh is moved, ten units down in the parent's space, and the other
		// instances keep the local position Instantiate gave them. Every instance has its local
		// rotation reset so it lines up with the parent.
		part_obj.transform.localPosition = Vector3.down * 10f; //디벗 없을때 10  디벗 있을땐 25
		part_obj.transform.localRotation = Quaternion.identity;

		// Instantiate names the copy after the prefab with a "(Clone)" suffix. Cutting at the
		// first "(" restores the prefab name, so "imperial_h01(Clone)" becomes "imperial_h01". The
		// same trim follows every instance below.
		if (-1 != part_obj.name.IndexOf("("))
		{
			int startIndex = part_obj.name.IndexOf("(");
			part_obj.name = part_obj.name.Substring(0, startIndex);
		}

		//#################################################################
		//mesh_info
		//#################################################################
		Debug.Log("LoadHoleAsset:: Trying to load mesh_info:" + info_objName);

		GameObject info_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(info_objName), parentGObj.transform);
		info_obj.transform.localRotation = Quaternion.identity;

		if (-1 != info_obj.name.IndexOf("("))
		{
			int startIndex = info_obj.name.IndexOf("(");
			info_obj.name = info_obj.name.Substring(0, startIndex);
		}

		//#################################################################
		//mesh_one
		//#################################################################
		Debug.Log("LoadHoleAsset:: Trying to load mesh_one:" + oneMesh_objName);

		GameObject one_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(oneMesh_objName), parentGObj.transform);

		one_obj.transform.localRotation = Quaternion.identity;

		if (-1 != one_obj.name.IndexOf("("))
		{
			int startIndex = one_obj.name.IndexOf("(");
			one_obj.name = one_obj.name.Substring(0, startIndex);
		}

		//#################################################################
		//mesh_one_Rough
		//#################################################################
		Debug.Log("LoadHoleAsset:: Trying to load mesh_one_green:" + oneMeshGreen_objName);

		GameObject onegreen_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(oneMeshGreen_objName), parentGObj.transform);

		onegreen_obj.transform.localRotation = Quaternion.identity;

		if (-1 != onegreen_obj.name.IndexOf("("))
		{
			int startIndex = onegreen_obj.name.IndexOf("(");
			onegreen_obj.name = onegreen_obj.name.Substring(0, startIndex);
		}

		//#################################################################
		//mesh_tree
		//#################################################################
		Debug.Log("LoadHoleAsset:: Trying to load mesh_tree:" + tree_objName);

		GameObject tree_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(tree_objName), parentGObj.transform);

		tree_obj.transform.localRotation = Quaternion.identity;

		if (-1 != tree_obj.name.IndexOf("("))
		{
			int startIndex = tree_obj.name.IndexOf("(");
			tree_obj.name = tree_obj.name.Substring(0, startIndex);
		}

		//#################################################################
		//mesh_etc
		//#################################################################
		Debug.Log("LoadHoleAsset:: Trying to load mesh_tree:" + etc_objName);

		GameObject etc_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(etc_objName), parentGObj.transform);

		etc_obj.transform.localRotation = Quaternion.identity;

		if (-1 != etc_obj.name.IndexOf("("))
		{
			int startIndex = etc_obj.name.IndexOf("(");
			etc_obj.name = etc_obj.name.Substring(0, startIndex);
		}


		GameObject pole_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(poleObjName), parentGObj.transform);

		pole_obj.transform.localRotation = Quaternion.identity;

		if (-1 != pole_obj.name.IndexOf("("))
		{
			int startIndex = pole_obj.name.IndexOf("(");
			pole_obj.name = pole_obj.name.Substring(0, startIndex);
		}

		GameObject ob_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(ob_objName), parentGObj.transform);

		ob_obj.transform.localRotation = Quaternion.identity;

		if (-1 != ob_obj.name.IndexOf("("))
		{
			int startIndex = ob_obj.name.IndexOf("(");
			ob_obj.name = ob_obj.name.Substring(0, startIndex);
		}

		GameObject centerpoint_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(centerpoint_objName), parentGObj.transform);

		centerpoint_obj.transform.localRotation = Quaternion.identity;

		if (-1 != centerpoint_obj.name.IndexOf("("))
		{
			int startIndex = centerpoint_obj.name.IndexOf("(");
			centerpoint_obj.name = centerpoint_obj.name.Substring(0, startIndex);
		}

		// Unload(false) frees the bundle but keeps the assets already loaded from it, so the
		// instances stay intact. The same bundle file can then be opened again on the next call.
		holeBundle.Unload(false);

		return true;

	}

	/// <summary>
	/// Unlike the overload above, this one always reloads: it has no same-hole check and no return
	/// value. It finds or creates a root object named HoleAssetParent and keeps that root across
	/// scene loads.
	/// </summary>
	static public void LoadHoleAsset(int hole)
	{
		string holeNumber = (hole + 1).ToString("00");
		string holeName = "hole" + holeNumber;

		GameObject assetParentGObj = GameObject.Find("HoleAssetParent");

		if (assetParentGObj == null)
		{
			// GameObject.Find only sees active objects, so an inactive HoleAssetParent leads to a
			// second root being created here.
			assetParentGObj = new GameObject("HoleAssetParent");
		}
		else
		{
			//원래 켜져있던 원와 깃발을 삭제 (deleteObject 대기)
			foreach (Transform child in assetParentGObj.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		Debug.Log("LoadHoleAsset::Trying to remove all Children---------");


		AssetBundle holeBundle = null;

		Debug.Log("LoadHoleAsset:: Trying to load :" + holeNumber);

		string path = GetPath() + "/AssetData/maps/games/imperial/h" + holeNumber + "/bundles/win32/imperial_h" + holeNumber + "_col";
		Debug.Log("SelectHole:: Trying to load asset:" + path);

		// On failure the method just returns, leaving the root with its old children already
		// marked for destruction.
		holeBundle = AssetBundle.LoadFromFile(path);

		if (holeBundle == null)
		{
			Debug.LogError("LoadHoleAsset::Failed to load AssetBundle:" + path);
			return;
		}

		string objName = "imperial_h" + holeNumber;
		string objInfoName = "imperial_h" + holeNumber + "_info";
		string objOneMeshName = "imperial_h" + holeNumber + "_onemesh";
		string objOneMeshGreenName = "imperial_h" + holeNumber + "_green";
		string objTreeName = "imperial_h" + holeNumber + "_tree";
		string objEtcName = "imperial_h" + holeNumber + "_etc";
		string objPoleName = "imperial_h" + holeNumber + "_pole";
		string objOutOfBoundsName = "imperial_h" + holeNumber + "_obmesh";
		string objCenterPointName = "imperial_h" + holeNumber + "_centerpoint";

		Debug.Log("LoadHoleAsset:: Trying to load mesh_info:" + objInfoName);

		// This overload does not instantiate the main imperial_hNN mesh; loading starts with the
		// info prefab.
		GameObject objInfoHandle = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(objInfoName), assetParentGObj.transform);
		objInfoHandle.transform.localRotation = Quaternion.identity;

		if (-1 != objInfoHandle.name.IndexOf("("))
		{
			int startIndex = objInfoHandle.name.IndexOf("(");
			objInfoHandle.name = objInfoHandle.name.Substring(0, startIndex);
		}

		Debug.Log("LoadHoleAsset:: Trying to load mesh_one:" + objOneMeshName);

		// The one-mesh prefab comes from Resources under OneMeshTest instead of the bundle. It is
		// handed to IVFieldChecker.SetHoleOneMesh before its rotation and name are set.
		GameObject objOneMeshHandle = GameObject.Instantiate(Resources.Load<GameObject>("OneMeshTest/" + objOneMeshName), assetParentGObj.transform);
		
		IVFieldChecker.SetHoleOneMesh( objOneMeshHandle );

		objOneMeshHandle.transform.localRotation = Quaternion.identity;

		if (-1 != objOneMeshHandle.name.IndexOf("("))
		{
			int startIndex = objOneMeshHandle.name.IndexOf("(");
			objOneMeshHandle.name = objOneMeshHandle.name.Substring(0, startIndex);
		}

		Debug.Log("LoadHoleAsset:: Trying to load mesh_one_green:" + objOneMeshGreenName);
		GameObject onegreen_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(objOneMeshGreenName), assetParentGObj.transform);
		onegreen_obj.transform.localRotation = Quaternion.identity;
		if (-1 != onegreen_obj.name.IndexOf("("))
		{
			int startIndex = onegreen_obj.name.IndexOf("(");
			onegreen_obj.name = onegreen_obj.name.Substring(0, startIndex);
		}

		Debug.Log("LoadHoleAsset:: Trying to load mesh_tree:" + objTreeName);
		GameObject tree_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(objTreeName), assetParentGObj.transform);
		tree_obj.transform.localRotation = Quaternion.identity;
		if (-1 != tree_obj.name.IndexOf("("))
		{
			int startIndex = tree_obj.name.IndexOf("(");
			tree_obj.name = tree_obj.name.Substring(0, startIndex);
		}


		Debug.Log("LoadHoleAsset:: Trying to load mesh_etc:" + objEtcName);
		GameObject etc_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(objEtcName), assetParentGObj.transform);
		etc_obj.transform.localRotation = Quaternion.identity;
		if (-1 != etc_obj.name.IndexOf("("))
		{
			int startIndex = etc_obj.name.IndexOf("(");
			etc_obj.name = etc_obj.name.Substring(0, startIndex);
		}

		GameObject pole_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(objPoleName), assetParentGObj.transform);
		pole_obj.transform.localRotation = Quaternion.identity;
		if (-1 != pole_obj.name.IndexOf("("))
		{
			int startIndex = pole_obj.name.IndexOf("(");
			pole_obj.name = pole_obj.name.Substring(0, startIndex);
		}

		GameObject ob_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(objOutOfBoundsName), assetParentGObj.transform);
		ob_obj.transform.localRotation = Quaternion.identity;
		if (-1 != ob_obj.name.IndexOf("("))
		{
			int startIndex = ob_obj.name.IndexOf("(");
			ob_obj.name = ob_obj.name.Substring(0, startIndex);
		}

		GameObject centerpoint_obj = GameObject.Instantiate(holeBundle.LoadAsset<GameObject>(objCenterPointName), assetParentGObj.transform);
		centerpoint_obj.transform.localRotation = Quaternion.identity;
		if (-1 != centerpoint_obj.name.IndexOf("("))
		{
			int startIndex = centerpoint_obj.name.IndexOf("(");
			centerpoint_obj.name = centerpoint_obj.name.Substring(0, startIndex);
		}

		holeBundle.Unload(false);
		// DontDestroyOnLoad is applied on each successful call, whether the root was just created
		// or found.
		GameObject.DontDestroyOnLoad(assetParentGObj);
	}

	/// <summary>
	/// Publishes the matrices of a fixed base projection for the given camera. The camera's fov and
	/// aspect are overwritten only for the duration of the call and restored at the end, so the
	/// camera's own rendering is unchanged.
	/// </summary>
	public static void UpdateBaseMatrixToShader(Camera ballCam)
	{
		Camera cam = ballCam;

		var org_fov = cam.fieldOfView;
		var org_aspect = cam.aspect;

		//맞춰진 캠 스케일
		float width = 2688.0f;
		float height = 1360.0f;
		float fov = 60.0f;
		// 2688 / 1360 gives an aspect of about 1.976.
		float aspect = width / height;

		cam.fieldOfView = fov;
		cam.aspect = aspect;

		var znear = cam.nearClipPlane;
		var zfar = cam.farClipPlane;

		// These are the half extents of the near plane. With fov 60 and znear 0.3, yfov =
		// tan(30°)·0.3 ≈ 0.173 and xfov ≈ 0.173·1.976 ≈ 0.342, giving symmetric bounds for
		// PerspectiveOffCenter.
		var yfov = Mathf.Tan(Mathf.Deg2Rad * (fov * 0.5f)) * znear;
		var yfov_inv = -yfov;
		var xfov = (yfov * aspect);
		var xfov_inv = -xfov;

		var cam_mat = PerspectiveOffCenter(xfov_inv, xfov, yfov_inv, yfov, znear, zfar);
		var inv_cmat = cam_mat.inverse;
		// The view matrices come from the camera's transform and do not depend on the temporary
		// fov and aspect.
		var wtoc = cam.worldToCameraMatrix;
		var ctow = cam.cameraToWorldMatrix;

		Shader.SetGlobalMatrix("_IVBaseCamProj", cam_mat);
		Shader.SetGlobalMatrix("_IVBaseCamInvProj", inv_cmat);
		Shader.SetGlobalMatrix("_IVBaseWorldToCamera", wtoc);
		Shader.SetGlobalMatrix("_IVBaseCameraToWorld", ctow);

		cam.fieldOfView = org_fov;
		cam.aspect = org_aspect;
	}

	/// <summary>
	/// Coroutine that downloads one packed payload and assigns colour, alpha and, when present,
	/// depth textures to every renderer in cube. The payload ends with four 32-bit sizes (colour,
	/// alpha, water, depth) read in the machine's byte order, and the blocks lie back to back from
	/// offset 0 in that order. Any failure ends the coroutine without touching the textures.
	/// </summary>
	public static IEnumerator GetServer4KCamTexture(string path, Renderer[] cube,
													Texture2D mainTex,
													Texture2D alphaTex, Texture2D depthTex)
	{
		Debug.Log("path=" + path);

		bool req_state = false;
		bool download_chk = false;


		byte[] data = null;

		byte[] ddata = null;
		byte[] adata = null;




		// The callback talks to the coroutine only through the captured locals. req_state is set
		// on every path so the wait below always ends, while download_chk is set only on full
		// success.
		var request = new HTTPRequest(new Uri(path), (req, resp) =>
		{
			switch (req.State)
			{
				case HTTPRequestStates.Finished:

					data = resp.Data;

					// Fewer than 16 bytes cannot hold the size trailer.
					if (data == null || data.Length < 16)
					{
						req_state = true;
						break;
					}

					int csize = BitConverter.ToInt32(data, data.Length - 16);      // LZMA : 원래 크기 (이미지]
					int asize = BitConverter.ToInt32(data, data.Length - 12);   // 알파   :원래 크기
					int wsize = BitConverter.ToInt32(data, data.Length - 8);
					int dsize = BitConverter.ToInt32(data, data.Length - 4);

					// For example, a 1016-byte payload with sizes 600, 200, 100 and 100 sums to
					// 1000 and passes. A negative size or a sum above the length marks the request
					// as failed.
					if (!IsPackedSizeValid(data.Length, csize, asize, wsize, dsize))
					{
						req_state = true;
						break;
					}

					adata = new byte[asize];


					// Alpha is copied raw from the bytes right after the colour block.
					Array.Copy(data, csize, adata, 0, asize);


					// Depth is optional; a zero size leaves ddata null and the depth texture
					// untouched.
					if (dsize != 0)
					{
						ddata = new byte[dsize];
						Array.Copy(data, csize + asize + wsize, ddata, 0, dsize);


						// CheckDataHeader reads the block's header. For a non-raw type, the first
						// HEADER_SIZE bytes are dropped and the rest is passed to Decompress with
						// that type.
						IVADLUtil.CompressType ct = IVADLUtil.CheckDataHeader(ddata);
						if (IVADLUtil.CompressType.raw != ct)
						{
							// Keeps the array length below from going negative.
							if (dsize < IVADLUtil.HEADER_SIZE)
							{
								req_state = true;
								break;
							}
							var lzma_tmp = new byte[dsize - IVADLUtil.HEADER_SIZE];
							Array.Copy(ddata, IVADLUtil.HEADER_SIZE, lzma_tmp, 0, ddata.Length - IVADLUtil.HEADER_SIZE);
							ddata = IVADLUtil.Decompress(lzma_tmp, ct);
						}

					}


					download_chk = true;
					req_state = true;
					break;
				default:
					req_state = true;
					break;
			}


		});
		request.Send();


		// Polls once per frame until the callback has run.
		while (!req_state)
		{
			yield return null;
		}

		if (!download_chk)
		{
			yield break;
		}

		// The colour decoder gets the whole payload, and a non-null result replaces data. The
		// texture calls stay in the coroutine and run only after the worker has finished.
		Thread tr = new Thread(() =>
		{
			ImageDecode4KRGB(data, callback => { if (callback != null) data = callback; });
		});
		tr.Start();

		while (tr.IsAlive)
		{
			yield return null;
		}

		// LoadRawTextureData expects the byte count to match mainTex's size and format, so the
		// decoder output must fit the texture the caller created.
		mainTex.LoadRawTextureData(data);
		mainTex.Apply();

		for (int i = 0; i < cube.Length; i++)
		{
			cube[i].material.SetTexture("_MainTex", mainTex);
		}


		tr = new Thread(() =>
		{
			ImageDecode4KGray(adata, callback => { if (callback != null) adata = callback; });
		});
		tr.Start();

		while (tr.IsAlive)
		{
			yield return null;
		}

		alphaTex.LoadRawTextureData(adata);
		alphaTex.Apply();

		for (int i = 0; i < cube.Length; i++)
		{
			cube[i].material.SetTexture("_AlphaTex", alphaTex);
		}

		// Depth is set only when the payload had a depth block.
		if (ddata != null)
		{
			depthTex.LoadRawTextureData(ddata);
			depthTex.Apply();

			for (int i = 0; i < cube.Length; i++)
			{
				cube[i].material.SetTexture("_DepthTexture", depthTex);
			}
		}


	}

	/// <summary>
	/// Variant in which colour and depth are both LZMA blocks with a header: colour spans offsets 0
	/// to csize and depth follows it. asize and wsize are read but left out of the size check, and
	/// only the colour and depth textures are set.
	/// </summary>
	public static IEnumerator GetServer4KCamTexture(string path, Renderer[] cube,
													Texture2D mainTex,
													Texture2D alphaTex, Texture2D waterTex, Texture2D depthTex)
	{
		Debug.Log("path=" + path);

		bool req_state = false;
		bool download_chk = false;
		byte[] cdata = null;

		byte[] ddata = null;

		int csize		= 0;
		int asize		= 0;
		int dsize		= 0;
		int wsize		= 0;

		var request = new HTTPRequest(new Uri(path), (req, resp) =>
		{
			switch (req.State)
			{
				case HTTPRequestStates.Finished:

					if (resp.Data == null || resp.Data.Length < 16)
					{
						req_state = true;
						break;
					}

					csize = BitConverter.ToInt32(resp.Data, resp.Data.Length - 16);						// LZMA : 원래 크기 (이미지]
					asize = BitConverter.ToInt32(resp.Data, resp.Data.Length - 12);						// 알파   :원래 크기
					wsize = BitConverter.ToInt32(resp.Data, resp.Data.Length - 8);						// LZMA: 압축 후 사이즈
					dsize = BitConverter.ToInt32(resp.Data, resp.Data.Length - 4);

					// A nonzero block must be at least HEADER_SIZE long so that csize -
					// HEADER_SIZE and dsize - HEADER_SIZE are not negative.
					if (!IsPackedSizeValid(resp.Data.Length, csize, dsize)
						|| (csize != 0 && csize < IVADLUtil.HEADER_SIZE)
						|| (dsize != 0 && dsize < IVADLUtil.HEADER_SIZE))
					{
						req_state = true;
						break;
					}


					if (csize != 0)
					{
						cdata = new byte[csize];
						var b_tmp = new byte[csize];
						// Copies the colour block, minus its header, into b_tmp. b_tmp is csize
						// long, so its last HEADER_SIZE bytes stay zero before Decompress.
						Array.Copy(resp.Data, IVADLUtil.HEADER_SIZE, b_tmp, 0, csize - IVADLUtil.HEADER_SIZE);

						cdata = IVADLUtil.Decompress(b_tmp, IVADLUtil.CompressType.lzma);
					}

					if (dsize != 0)
					{
						ddata = new byte[dsize];
						var b_tmp = new byte[dsize];
						// The depth block starts at csize, so its body starts at HEADER_SIZE +
						// csize.
						Array.Copy(resp.Data, IVADLUtil.HEADER_SIZE + csize, b_tmp, 0, dsize - IVADLUtil.HEADER_SIZE);

						ddata = IVADLUtil.Decompress(b_tmp, IVADLUtil.CompressType.lzma);
					}


					download_chk = true;
					req_state = true;
					break;
				default:
					req_state = true;
					break;
			}


		});
		request.Send();


		while (!req_state)
		{
			yield return null;
		}

		if (!download_chk)
		{
			yield break;
		}


		// A non-null decode result replaces cdata, and it is loaded into mainTex only after the
		// thread ends.
		Thread tr = new Thread(() =>
		{
			ImageDecodeCUBE_RGBA_astc(cdata, callback => { if (callback != null) cdata = callback; });
		});
		tr.Start();

		while (tr.IsAlive)
		{
			yield return null;
		}

		mainTex.LoadRawTextureData(cdata);
		mainTex.Apply();

		for (int i = 0; i < cube.Length; i++)
		{
			cube[i].material.SetTexture("_MainTex", mainTex);
		}

		if (ddata != null)
		{
			depthTex.LoadRawTextureData(ddata);
			depthTex.Apply();

			for (int i = 0; i < cube.Length; i++)
			{
				cube[i].material.SetTexture("_DepthTexture", depthTex);
			}
		}
	}

	/// <summary>
	/// Coroutine that fetches seven images around a viewing direction in 10-degree steps, decodes
	/// each, stores it in IVDeque, and sets textures on renderer only for the requested direction.
	/// Directions of 360 or more reset to 0, so 365 gives 0, not 5. Other directions are rounded
	/// down to a step, so 47 becomes 40.
	/// </summary>
	public static IEnumerator GetServer360CamTexture(string url, int dir, Camera camera, Renderer renderer,
				Texture2D mainTex,
				Texture2D alphaTex, Texture2D waterTex, Texture2D depthTex)
	{
		//다운받고자 하는 이미지디렉션
		if (dir >= 360)
			dir = 0;
		int imageDir = dir / 10 * 10;

		// Init(7) matches the seven directions fetched below, and slot 3 holds the requested
		// direction.
		IVDeque.Init(7);

		string path;

		byte[] data = null;

		byte[] adata = null;
		byte[] wdata = null;
		byte[] ddata = null;

		int csize = 0;
		int asize = 0;
		int wsize = 0;
		int dsize = 0;

		int sign = 1;
		int dqNum = 3;

		for (int i = 0; i < 7; i++)
		{
			// sign flips each pass (-1, 1, -1, ...) while i grows. imageDir therefore walks base,
			// +10, -10, +20, -20, +30, -30, and dqNum walks 3, 4, 2, 5, 1, 6, 0, so slot k holds
			// base + 10·(k - 3) degrees.
			sign -= sign * 2;
			dqNum += sign * i;
			imageDir += 10 * sign * i;

			Debug.Log(" ===== imageDir : " + imageDir + " dir : " + dir);

			// Wrapping after each step keeps imageDir in 0..359, and the next step adds to the
			// wrapped value. With base 0, the third pass gives 10 - 20 = -10, stored as 350.
			if (imageDir > 359)
				imageDir = imageDir - 360;
			if (imageDir < 0)
				imageDir = 360 + imageDir;

			// The file name is the direction plus "_m.jpg", for example 350_m.jpg, and CleanURL
			// runs on each full path.
			path = url + imageDir + "_m.jpg";
			path = CleanURL(path); // 2020.02.22 이미지 URL 재조합

			Debug.Log(" ===== Image download path : " + path);

			// These flags are declared per pass, so each request's callback sets its own. data and
			// the block arrays are shared across passes.
			bool req_state = false;
			bool download_chk = false;
			var request = new HTTPRequest(new Uri(path), (req, resp) =>
			{
				switch (req.State)
				{
					case HTTPRequestStates.Finished:

						data = resp.Data;

						if (data == null || data.Length < 16)
						{
							req_state = true;
							break;
						}

						csize = BitConverter.ToInt32(data, data.Length - 16);      // LZMA : 원래 크기 (이미지]
						asize = BitConverter.ToInt32(data, data.Length - 12);   // 알파   :원래 크기
						wsize = BitConverter.ToInt32(data, data.Length - 8);    // LZMA: 압축 후 사이즈
						dsize = BitConverter.ToInt32(data, data.Length - 4);	// LZMA : 원래 크기 (이미지]

						if (!IsPackedSizeValid(data.Length, csize, asize, wsize, dsize))
						{
							req_state = true;
							break;
						}

						adata = new byte[asize];

						Array.Copy(data, csize, adata, 0, asize);

						// The water block sits after colour and alpha, and it is decompressed the
						// same way as depth when its header is not raw. With wsize 0, wdata is not
						// reassigned and keeps the array from an earlier pass, or null on the
						// first.
						if (wsize != 0)
						{
							wdata = new byte[wsize];
							Array.Copy(data, csize + asize, wdata, 0, wsize);

							IVADLUtil.CompressType ct = IVADLUtil.CheckDataHeader(wdata);
							if (IVADLUtil.CompressType.raw != ct)
							{
								if (wsize < IVADLUtil.HEADER_SIZE)
								{
									req_state = true;
									break;
								}
								Debug.Log(" ct : " + ct);
								var lzma_tmp = new byte[wsize - IVADLUtil.HEADER_SIZE];
								Array.Copy(wdata, IVADLUtil.HEADER_SIZE, lzma_tmp, 0, wdata.Length - IVADLUtil.HEADER_SIZE);
								wdata = IVADLUtil.Decompress(lzma_tmp, ct);
							}
						}

						if (dsize != 0)
						{
							ddata = new byte[dsize];
							Array.Copy(data, csize + asize + wsize, ddata, 0, dsize);

							IVADLUtil.CompressType ct = IVADLUtil.CheckDataHeader(ddata);
							if (IVADLUtil.CompressType.raw != ct)
							{
								if (dsize < IVADLUtil.HEADER_SIZE)
								{
									req_state = true;
									break;
								}
								var lzma_tmp = new byte[dsize - IVADLUtil.HEADER_SIZE];
								Array.Copy(ddata, IVADLUtil.HEADER_SIZE, lzma_tmp, 0, ddata.Length - IVADLUtil.HEADER_SIZE);
								ddata = IVADLUtil.Decompress(lzma_tmp, ct);
							}
							// SaveFrameNDepthFile receives the still-packed payload and the
							// decoded depth. It is called only when a depth block exists.
							SaveFrameNDepthFile(path, data, ddata, camera);
						}


						download_chk = true;
						req_state = true;
						break;
					default:
						req_state = true;
						break;
				}


			});
			request.Send();


			while (!req_state)
			{
				yield return null;
			}

			if (data == null)
			{
				Debug.LogError("IVGameSystem: data is null!");
			}

			// A failed direction is skipped without touching the deque or the textures. The loop
			// moves straight on without the end-of-pass yield.
			if (!download_chk)
			{
				Debug.LogError("IVGameSystem: invalid image data: " + path);
				continue;
			}

			Thread tr = new Thread(() =>
			{
				ImageDecodeRGB(data, callback => { if (callback != null) data = callback; });
			});
			tr.Start();

			while (tr.IsAlive)
			{
				yield return null;
			}

			// The material gets the new textures only for the requested direction rounded down to
			// its 10-degree step. The other directions go only into the deque.
			if ((dir / 10) * 10 == imageDir)
			{
				mainTex.LoadRawTextureData(data);
				mainTex.Apply();
				renderer.material.SetTexture("_MainTex", mainTex);
			}
			// Every successfully decoded direction goes into its deque slot, whether or not it is
			// the requested one.
			IVDeque.InsertColor(data, dqNum);

			if ((dir / 10) * 10 == imageDir)
			{
				waterTex.LoadRawTextureData(wdata);
				waterTex.Apply();
				renderer.material.SetTexture("_WaterMaskTex", waterTex);
				if (ddata != null)
				{
					depthTex.LoadRawTextureData(ddata);
					depthTex.Apply();
					renderer.material.SetTexture("_DepthTexture", depthTex);
				}
			}
			// wdata and ddata are stored as they stand after this pass, including null when no
			// block of that kind has appeared yet.
			IVDeque.InsertWater(wdata, dqNum);
			IVDeque.InsertDepth(ddata, dqNum);

			// Yields one frame between directions.
			yield return null;
		}
	}

	/// <summary>
	/// Sizes are summed as a long so four large ints cannot wrap around: two values of
	/// 2,000,000,000 give 4,000,000,000 rather than a negative int. Any negative size fails at
	/// once. The sum only has to stay within the length, and the 16-byte trailer is not added to
	/// it.
	/// </summary>
	private static bool IsPackedSizeValid(int length, params int[] sizes)
	{
		long total = 0;
		foreach (int size in sizes)
		{
			if (size < 0)
				return false;
			total += size;
		}
		return total <= length;
	}
}
