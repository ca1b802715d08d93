/*
 * Runs grid A* path finding over integer cells, with blocked cells kept in one shared instance.
 * Colliders mark and unmark the rectangles of cells they cover. getPathToTarget searches eight
 * ways from the rounded start to the rounded target. It returns the cells to walk through, or null
 * when no path is found within its step limit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex {
	public class MyAStarPathFind {
		private static MyAStarPathFind instance;
		/// <summary>
		/// Each key is "x_y" for one blocked cell; only whether the key is present matters.
		/// </summary>
		private Dictionary<string, bool> collider_map;

		private class AStarVertex {
			public int x;
			public int y;
			/// <summary>
			/// G is the cost from the start, 10 per straight step and 14 per diagonal step; H is
			/// the Manhattan distance to the target times 10.
			/// </summary>
			public int G;
			public int H;
			public AStarVertex parent;
		}

		private MyAStarPathFind () {
			collider_map = new Dictionary<string, bool>();
		}

		public static MyAStarPathFind getSingleton () {
			if (instance == null) {
				instance = new MyAStarPathFind();	
			}
			return instance;
		}

		public void ClearCollider()
		{
			collider_map.Clear ();
		}

		public void addMoveCollide(BoxCollider2D collider) {
			Vector3 max = collider.bounds.max;
			Vector3 min = collider.bounds.min;

			// Bounds round to the nearest integers, with halves going to the even one, and the
			// rectangle is inclusive. Bounds from (0.4, 1.6) to (2.6, 3.2) block x 0..3 and y
			// 2..3, eight cells in all.
			int maxx = Mathf.RoundToInt (max.x);
			int maxy = Mathf.RoundToInt (max.y);
			int minx = Mathf.RoundToInt (min.x);
			int miny = Mathf.RoundToInt (min.y);
			
			for (int x = minx; x <= maxx; x++) {
				for (int y = miny; y <= maxy; y++) {
					// Cells already blocked are left as they are.
					if (!collider_map.ContainsKey (x + "_" + y)) {
						collider_map.Add (x + "_" + y, true);
					}
				}
			}
		}

		public void removeMoveCollider(BoxCollider2D collider) {
			Vector3 max = collider.bounds.max;
			Vector3 min = collider.bounds.min;

			removeMoveCollider (min, max);
		}

		/// <summary>
		/// Clears every cell of the rounded rectangle, including cells that another registered
		/// collider also covers.
		/// </summary>
		public void removeMoveCollider(Vector2 min, Vector2 max) {
			int maxx = Mathf.RoundToInt (max.x);
			int maxy = Mathf.RoundToInt (max.y);
			int minx = Mathf.RoundToInt (min.x);
			int miny = Mathf.RoundToInt (min.y);

			for (int x = minx; x <= maxx; x++) {
				for (int y = miny; y <= maxy; y++) {
					if (collider_map.ContainsKey (x + "_" + y)) {
						collider_map.Remove (x + "_" + y);
					}
				}
			}
		}

		/* 
		 * 寻找路线从self到target 起点self
		 * */
		public List<Vector2> getPathToTarget(Vector3 self_pos, Vector3 target_pos) {
			AStarVertex start = new AStarVertex();
			// The start cell is never checked against the blocked cells.
			start.x = Mathf.RoundToInt(self_pos.x);
			start.y = Mathf.RoundToInt(self_pos.y);
			start.G = 0;

			Vector2 target = new Vector2();
			target.x = Mathf.RoundToInt(target_pos.x);
			target.y = Mathf.RoundToInt(target_pos.y);

			List<AStarVertex> openvertex_list = new List<AStarVertex>();
			List<AStarVertex> closevertex_list = new List<AStarVertex>();

			openvertex_list.Add(start);
			int step = 0;
			while (true) {
				step++;
				// At most 50 cells are expanded before the search gives up with null.
				if (step > 50) {
					Debug.Log ("A* findpath step num is large then 200!!!!!!!!!!!!!!!!");
					return null;
				}
				if (openvertex_list.Count == 0) {
					return null;
				}

				// 找出F值最小的方格，作为当前方格。
				AStarVertex cur_vertex = null;
				// Picks the open cell with the lowest G + H; on a tie the one added earliest wins.
				for (int i = 0; i < openvertex_list.Count; i++) {
					if (cur_vertex == null) {
						cur_vertex = openvertex_list[i];
					} else if (cur_vertex.G + cur_vertex.H > openvertex_list[i].G + openvertex_list[i].H) {
						cur_vertex = openvertex_list[i];
					}
				}
				
				//把这个方格移动到“关闭列表”里，
				openvertex_list.Remove(cur_vertex);
				closevertex_list.Add(cur_vertex);
				
				//  找出这种情况下路径，并返回。
				if (cur_vertex.x == target.x && cur_vertex.y == target.y) {
					List<Vector2> paths = new List<Vector2>();
					AStarVertex cur_path_vertex = cur_vertex;
					// Walks the parents back to the start, leaves the start cell out, then
					// reverses the list. The last point keeps its rounded x but takes the exact
					// target y. Starting in the target cell returns an empty list, not null.
					while (cur_path_vertex != start) {
						Vector2 path = new Vector2();
						path.x = cur_path_vertex.x;
						path.y = cur_path_vertex.y;
						if (path.x == target.x && path.y == target.y) {
							path.y = target_pos.y;
						}
						paths.Add(path);

						cur_path_vertex = cur_path_vertex.parent;
					}
					List<Vector2> find_paths = new List<Vector2>();
					if (paths.Count > 0) {
						for (int k = paths.Count - 1; k >= 0; k--) {
							find_paths.Add(paths[k]);
						}
					}
					return find_paths;
				}
				
				// 对相邻的每一个方格 
				for (int j = 0; j < 8; j++) {
					Vector2 around = new Vector2();
					if (j == 0) {
						around.x = cur_vertex.x + 1;
						around.y = cur_vertex.y;
					} else if (j == 1) {
						around.x = cur_vertex.x;
						around.y = cur_vertex.y + 1;
					} else if (j == 2) {
						around.x = cur_vertex.x - 1;
						around.y = cur_vertex.y;
					} else if (j == 3) {
						around.x = cur_vertex.x;
						around.y = cur_vertex.y - 1;
					} else if (j == 4) {
						around.x = cur_vertex.x + 1;
						around.y = cur_vertex.y + 1;
					} else if (j == 5) {
						around.x = cur_vertex.x - 1;
						around.y = cur_vertex.y + 1;			
					} else if (j == 6) {
						around.x = cur_vertex.x - 1;
						around.y = cur_vertex.y - 1;
					} else if (j == 7) {
						around.x = cur_vertex.x + 1;
						around.y = cur_vertex.y - 1;
					}

					//如果这个方格是不可抵达的或者它处于”关闭列表”中,略过它.否则按下列步骤:
					if (collider_map.ContainsKey(around.x + "_" + around.y)) {
						continue;
					}
				
					bool inclose_list = false;
					for (int i = 0; i < closevertex_list.Count; i++) {
						if (closevertex_list[i].x == around.x && closevertex_list[i].y == around.y) {
							inclose_list = true;
							break;
						}
					}
					if (inclose_list) {
						continue;
					}
				
					AStarVertex vertex = null;
					for (int i = 0; i < openvertex_list.Count; i++) {
						if (openvertex_list[i].x == around.x && openvertex_list[i].y == around.y) {
							vertex = openvertex_list[i];
							break;
						}
					}

					//如果它不在”开放列表”中,把它添加进去.把当前方格的设置为这个方格的父亲,记录这个方格的F,G和H值.
					if (vertex == null) {
						vertex = new AStarVertex();
						vertex.x = (int)around.x;
						vertex.y = (int)around.y;
						// Both coordinates differ only for diagonals, which cost 14 against 10 for
						// a straight step.
						if (vertex.x != cur_vertex.x && vertex.y != cur_vertex.y) {
							vertex.G = 14 + cur_vertex.G;
						} else {
							vertex.G = cur_vertex.G + 10;
						}
						// From (0,0) to target (2,0) with nothing blocked, (1,0) gets G 10 and H
						// 10, the lowest F, and is expanded next. It reaches (2,0), which gives
						// the path (1,0), (2, target y).
						vertex.H = (int)(Mathf.Abs(target.x - vertex.x)*10 + Mathf.Abs(target.y - vertex.y)*10);
						vertex.parent = cur_vertex;

						openvertex_list.Add(vertex);
					} else {
						//如果这个方格路径短，设置父亲，并用当前方格计算G值
						int cur_g = 0;
						if (vertex.x != cur_vertex.x && vertex.y != cur_vertex.y) {
							cur_g = 14 + cur_vertex.G;
						} else {
							cur_g = cur_vertex.G + 10;
						}
						// A cheaper route through the current cell re-parents the open cell; H
						// stays the same because the cell and the target have not changed.
						if (cur_g < vertex.G) {
							vertex.parent = cur_vertex;
							vertex.G = cur_g;
						}
					}
				}
			}
		}


	}
}
