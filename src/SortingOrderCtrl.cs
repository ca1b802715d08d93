/*
 * Orders 2D entities by their height on screen. Each SortingObj registers with the shared
 * SortingOrderCtrl in Start, keeps a cached list of its child renderers and recomputes its
 * sortingOrder from its y position. While isSorting is on and a current stage exists,
 * SortingOrderCtrl picks the registered objects that are active and near the camera each frame. It
 * sets their z from their height above the stage's up_ground_y and writes their sortingOrder into
 * their renderers on the Entity sorting layer. OnDestroy takes objects back out of the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Solvenex
{
	public class SortingObj : MonoBehaviour
	{
		public bool isSortingComplex = false;
		public GameObject sortingObject;
		/// <summary>
		/// Set in Start for objects with more than five children; such objects are sorted even when
		/// off screen.
		/// </summary>
		private bool isMustSorting;
		public bool isNeedSetZ = true;

		private bool isUpdateEachFrame = false;
		private float next_update_timer;


		[NonSerialized]
		public Renderer[] obj_renderer_list;
		[NonSerialized]
		public int sortingOrder;

		private int random_add_order;

		void Start()
		{
			if (null == sortingObject) {
				this.sortingObject = this.gameObject;
			}

			DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem> ();
			if (ddSystem.sortingCtrl == null) {
				return;
			}
			ddSystem.sortingCtrl.addSortingObj (this);

			if (this.transform.childCount > 5) {
				isMustSorting = true;
			} else {
				isMustSorting = false;
			}

			obj_renderer_list = this.GetComponentsInChildren<Renderer> ();

			string parentName = transform.name;
			// Objects whose name contains one of these words refresh their renderer cache every
			// frame; all others refresh it about once a second.
			if (parentName.Contains ("hero") ||
			    parentName.Contains ("character") ||
			    parentName.Contains ("boss") ||
			    parentName.Contains ("DemonTheLord") ||
			    parentName.Contains ("GoblinKing")) {
				isUpdateEachFrame = true;
			} else {
				isUpdateEachFrame = false;
			}
			// A random first delay of 0.5 to 1 second spreads the refreshes of different objects
			// over several frames.
			next_update_timer = UnityEngine.Random.Range (0.5f, 1.0f);
			random_add_order = UnityEngine.Random.Range (0, 10);

			float _y = -sortingObject.transform.position.y;
			// Lower objects get a higher order and draw in front. For example, y = 2.5 gives
			// (int)(-250) * 10 = -2500, plus a random 0 to 9 and 6000, so 3500 to 3509. The factor
			// 10 keeps that random tie-break inside each 0.01 step of height.
			sortingOrder = (int)(_y * 100f) * 10 + random_add_order + 6000;
		}

		void Update()
		{
			if (isUpdateEachFrame) {
				obj_renderer_list = this.GetComponentsInChildren<Renderer> ();
			} else {
				if (next_update_timer > 0) {
					next_update_timer -= Time.deltaTime;
				} else {
					next_update_timer = 1.0f;
					obj_renderer_list = this.GetComponentsInChildren<Renderer> ();
				}

			}
			if (null == sortingObject) {
				return;
			}

			float _y = -sortingObject.transform.position.y;
			sortingOrder = (int)(_y * 100f) * 10 + random_add_order + 6000;
		}

		private void OnDestroy()
		{
			GameObject sy = GameObject.Find ("system");
			if (null != sy) {
				DDSystem ddSystem = sy.GetComponent<DDSystem> ();
				if (null != ddSystem && ddSystem.sortingCtrl != null) {
					ddSystem.sortingCtrl.removeSortingObj (this);
				}
			}
		}

		/// <summary>
		/// 只有在摄像机内的才参与排序,在摄像机外的不处理
		/// </summary>
		public bool IsInCamera()
		{
			if (this.sortingObject == null) {
				return false;
			}
			if (isMustSorting) {
				return true;
			}
			if (this.transform.childCount >= 4) {
				return true;
			}
			if (Camera.main == null) {
				return false;
			}
			Vector3 pos =  sortingObject.transform.position;

			Vector3 mainCameraPos = Camera.main.transform.position;
			float fHalfHeight = Camera.main.orthographicSize;
			// The accepted box is wider than the view. With orthographic size 5 and the camera at
			// (0, 0), x must lie in -11.5..11.5 and y in -7..7.
			float fHalfWidth = fHalfHeight * 2.3f;
			float minX = mainCameraPos.x - fHalfWidth;
			float maxX = mainCameraPos.x + fHalfWidth;

			float fHalfExtY = fHalfHeight + 2.0f;
			float minY = mainCameraPos.y - fHalfExtY;
			float maxY = mainCameraPos.y + fHalfExtY;
			if (pos.x < minX || pos.x > maxX || pos.y < minY || pos.y > maxY) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// 改变方向
		/// </summary>
		/// <param name="dir">向左转为-1,向右转为1</param>
		public void changeDir(int dir)
		{
			// Any non-negative dir faces right with no rotation. A negative one faces left with a
			// 180-degree turn about y, and the z scale takes the sign.
			if (dir >= 0) {
				dir = 1;
			} else {
				dir = -1;
			}
			Vector3 localScale = transform.localScale;
			localScale.z = dir;
			transform.localScale = localScale;
			if (dir > 0) {
				Quaternion qu = Quaternion.Euler(new Vector3(0f, 0f, 0f));
				transform.localRotation = qu;
			} else {
				Quaternion qu =  Quaternion.Euler(new Vector3(0f, 180f, 0f));
				transform.localRotation = qu;
			}
		}
	}

	public class SortingOrderCtrl : MonoBehaviour
	{
		public bool isSorting = false;

		private DDSystem ddSystem;
		private List<SortingObj> sorting_obj_list;
		private List<SortingObj> need_sorting_list;
		private int render_Entity_Layer_ID;

		void Awake() {
			sorting_obj_list = new List<SortingObj>();
			need_sorting_list = new List<SortingObj>();
		}
		void Start () {
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

			// Sorting touches only renderers in the Entity sorting layer; its id is looked up once
			// here.
			render_Entity_Layer_ID = SortingLayer.NameToID ("Entity");
		}

		void Update () {
			if (!isSorting) {
				return;
			}
			if (ddSystem == null) {
				return;
			}
			if (ddSystem.stageCtrl == null) {
				return;
			}
			if (null == ddSystem.stageCtrl.cur_stage) {
				return;
			}
			getNeedSortinbObjList ();
			sortingZ_axis ();
			sorting_order ();
		}

		private int getNeedSortinbObjList()
		{
			// One null entry is removed before the scan. A null found during the scan is removed
			// afterwards, at most one (the last one seen) per frame.
			sorting_obj_list.Remove (null);
			need_sorting_list.Clear ();
			int removeIndex = -1;

			for (int i = 0, max = sorting_obj_list.Count; i < max; i ++) {
				SortingObj sortObj = sorting_obj_list[i];

				// Only objects that are active in the hierarchy, still have a sortingObject and
				// pass IsInCamera get their depth and order set this frame.
				if (sortObj != null && sortObj.sortingObject != null && sortObj.gameObject.activeInHierarchy && sortObj.IsInCamera()) {
					need_sorting_list.Add (sortObj);
				} else if (sortObj == null) {
					removeIndex = i;
				}

			}

			if (removeIndex != -1) {
				sorting_obj_list.RemoveAt (removeIndex);
			}

			return need_sorting_list.Count;
		}

		private void sortingZ_axis()
		{
			float _ground_y = ddSystem.stageCtrl.cur_stage.up_ground_y;

			for (int i = 0, max = need_sorting_list.Count; i < max; i ++) {
				SortingObj sortObj = need_sorting_list [i];
				if (null == sortObj) {
					continue;
				}
				if (!sortObj.isNeedSetZ) {
					continue;
				}
				Vector3 pos = sortObj.transform.position;

				float _y = pos.y - _ground_y;
				// Depth grows with height above ground, so higher objects sit further back: 3
				// units above up_ground_y gives a z of about 1.73.
				pos.z = 0.57735f * _y;

				sortObj.transform.position = pos;
			}
		}

		private void sorting_order()
		{
			for (int i = 0, max = need_sorting_list.Count; i < max; i ++) {
				SortingObj sortObj = need_sorting_list [i];
				// Complex objects first reset their Entity-layer renderers to -1, so the next pass
				// can tell which ones are still unclaimed.
				if (null != sortObj && sortObj.isSortingComplex) {
					ClearOrderTraversal (sortObj);
				}
			}
			List<Renderer> renderer_list = new List<Renderer> ();
			for (int i = 0; i < need_sorting_list.Count; i ++) {
				renderer_list.Clear ();
				setOrderTraversal (need_sorting_list[i], need_sorting_list[i].sortingOrder, need_sorting_list[i].isSortingComplex);
			}
		}

		/// <summary>
		/// 快速排序,从小到大
		/// </summary>
		private void QuickSort(int low , int high)
		{
			if( low >= high) return ;
			int index = QuickSortOnce(low,high);
			QuickSort(low, index-1);
			QuickSort(index+1, high);
		}
		/// <summary>
		/// 从小到大
		/// </summary>
		private int QuickSortOnce(int low , int high)
		{
			SortingObj temp = need_sorting_list[low];
			float tempY = need_sorting_list[low].sortingObject.transform.position.y;

			while( low < high){
				while(need_sorting_list[high].sortingObject.transform.position.y >= tempY && high > low){
					high--;
				}
				need_sorting_list[low] = need_sorting_list[high];
				while(need_sorting_list[low].sortingObject.transform.position.y <= tempY && high > low){
					low++;
				}
				need_sorting_list[high] = need_sorting_list[low];
			}
			need_sorting_list[low] = temp;

			return high;
		}

		private void setOrderTraversal(SortingObj sortObj, int order, bool isComplex)
		{
			// Uses the renderer cache refreshed in SortingObj.Update, not a fresh search.
			Renderer[] renderers = sortObj.obj_renderer_list;
			for (int i = 0, max = renderers.Length; i < max; i ++) {
				Renderer renderer = renderers [i];
				if (null != renderer && renderer.sortingLayerID == render_Entity_Layer_ID) {
					// A complex object writes only to renderers still at -1, so a renderer reached
					// from several sorted objects keeps the order of the first one in
					// need_sorting_list.
					if (isComplex) {
						if (renderer.sortingOrder == -1) {
							renderer.sortingOrder = order;
						}
					} else {
						renderer.sortingOrder = order;
					}
				}
			}
		}
		private void setOrderTraversal(SortingObj sortObj, int order, bool isComplex, List<Renderer> renderer_list)
		{
			sortObj.GetComponentsInChildren <Renderer>(renderer_list);
			for (int i = 0, max = renderer_list.Count; i < max; i ++) {
				Renderer renderer = renderer_list [i];
				if (null != renderer && renderer.sortingLayerID == render_Entity_Layer_ID) {
					if (isComplex) {
						if (renderer.sortingOrder == -1) {
							renderer.sortingOrder = order;
						}
					} else {
						renderer.sortingOrder = order;
					}
				}
			}
		}
		private void ClearOrderTraversal(SortingObj sortingObj) {
			Renderer[] renderers = sortingObj.GetComponentsInChildren<Renderer> ();
			for (int i = 0, max = renderers.Length; i < max; i ++) {
				Renderer renderer = renderers [i];
				if (null != renderer && renderer.sortingLayerID == render_Entity_Layer_ID) {
					renderer.sortingOrder = -1;
				}
			}
		}



		public void addSortingObj(SortingObj sorting_obj)
		{
			// Guards against a registration that arrives before Awake has created the list.
			if (null == sorting_obj_list) {
				sorting_obj_list = new List<SortingObj> ();
			}
			sorting_obj_list.Add (sorting_obj);
		}
		public void removeSortingObj(SortingObj sorting_obj)
		{
			sorting_obj_list.Remove (sorting_obj);
		}
	}
}
