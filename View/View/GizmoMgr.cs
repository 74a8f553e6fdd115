/*
 * Creates and removes debug marker objects for a tile map and for paths. Every marker comes from
 * CreateGizmo, which loads a prefab chosen by type, instantiates it under
 * Launcher.Inst.m3DSpriteTsf, places and turns it, and records it in a per-type list. ClearGizmo
 * destroys the markers of one type, or of every type when given EGizmoType.Null. The Refresh and
 * Create methods build on these to draw wang edge states, edge points, path steps and the sample
 * points of a straight-line walk test.
 */
using System.Collections.Generic;
using UnityEngine;

using System;
using IntMath;
using ElnoNia;
using CyroZa;
using JALNEDOR;
using VectorI2 = UnityEngine.Vector2Int;
namespace View
{
    public class GizmoMgr : Singleton<GizmoMgr>
    {
        /// <summary>
        /// Markers created so far, grouped by type; each list is created on first request, and
        /// ClearGizmo empties it but never removes it.
        /// </summary>
        private Dictionary<EGizmoType, List<GameObject>> mDic = new Dictionary<EGizmoType, List<GameObject>>();

        public List<GameObject> GetObjList(EGizmoType t)
        {
            List<GameObject> objs = null;
            if (!mDic.TryGetValue(t, out objs))
            {
                objs = new List<GameObject>();
                mDic.Add(t, objs);
            }
            return objs;
        }

        public void ClearAllGizmo()
        {
            ClearGizmo(EGizmoType.Null);
        }

        public void ClearGizmo(EGizmoType type)
        {
            foreach (var kv in mDic)
            {
                EGizmoType t = kv.Key;
                var objs = kv.Value;
                // EGizmoType.Null acts as a wildcard matching every type.
                if (type == t || type == EGizmoType.Null)
                {
                    for (int i = 0; i < objs.Count; ++i)
                    {
                        // GameObject.Destroy is deferred to the end of the frame, while the list
                        // is cleared at once.
                        GameObject.Destroy(objs[i]);
                    }
                    objs.Clear();
                }
            }
        }

        public GameObject CreateGizmo(EGizmoType type, IntMath.DVector3 pos, IntMath.DVector3 dir)
        {
            var objs = GetObjList(type);

            var sGizmoPrefab = string.Empty;
            // PathStart and PathEnd share one prefab. EdgeLink and any type not listed keep an
            // empty path, so the method returns null before loading anything.
            switch (type)
            {
                case EGizmoType.PathNode:
                    {
                        sGizmoPrefab = "Prefab/XXLGame/PathNodeGizmo";
                    }
                    break;
                case EGizmoType.EdgeLink:
                    {
                        sGizmoPrefab = string.Empty;
                    }
                    break;
                case EGizmoType.PathStart:
                    {
                        sGizmoPrefab = "Prefab/XXLGame/PathEndGizmo";
                    }
                    break;
                case EGizmoType.PathEnd:
                    {
                        sGizmoPrefab = "Prefab/XXLGame/PathEndGizmo";
                    }
                    break;
                case EGizmoType.Point:
                    {
                        sGizmoPrefab = "Prefab/XXLGame/PointGizmo";
                    }
                    break;
            }

            if (sGizmoPrefab.Length == 0)
                return null;

            var dir3 = MathUtil2D.ToVector3(dir);
            var pfb = (GameObject)Singleton<ResourceManager>.Instance.Load(sGizmoPrefab);
            var go = GameObject.Instantiate(pfb, Launcher.Inst.m3DSpriteTsf) as GameObject;
            objs.Add(go);
            go.transform.localScale = Vector3.one;
            // LookRotation with Vector3.forward keeps the marker's z axis facing forward and turns
            // its up axis toward dir, a rotation within the XY plane.
            go.transform.rotation = Quaternion.LookRotation(Vector3.forward, dir3);
            // Only the position is local to the parent; the rotation above is set in world space.
            go.transform.localPosition = MathUtil2D.ToVector3(pos);

            return go;
        }

        public void RefreshEdgeLinkGizmo(TileMap map)
        {
            // Old edge markers are cleared first, so each call redraws from scratch.
            Singleton<GizmoMgr>.Instance.ClearGizmo(EGizmoType.EdgeLink);

            for (int x = 0; x < map.MapSize.x; ++x)
            {
                for (int y = 0; y < map.MapSize.y; ++y)
                {
                    var tile = map.GetTile(x, y);

                    var tilesetref = map.GetTileSetRef("Scene");
                    // Cells whose tile equals the scene tileset's FirstGid are skipped.
                    if (tilesetref.FirstGid == tile)
                        continue;

                    var sceneStaticID = (ushort)(tile - tilesetref.FirstGid);
                    var sceneNode = tilesetref.TS.GetTileStaticData(sceneStaticID);
                    var wang_edges = map.GetWangEdges(x, y);
                    var vCenter = MathUtil2D.ToVector3(map.Grid2World(x, y, dfloat.f0_3));

                    // For each of the four edge directions, a marker goes 0.33 units from the cell
                    // centre along the normalised direction: green when the edge is
                    // EWangEdge.Path, red otherwise. When CreateGizmo returns null there is no
                    // marker to colour.
                    for (int d = 0; d < 4; ++d)
                    {
                        var wang = wang_edges[d];
                        var wang_normal = ElnoNia.TileSet.WangEdgeDir[d];
                        var wang_normal3 = new Vector3(wang_normal.x, wang_normal.y, 0);
                        wang_normal3.Normalize();
                        var go = CreateGizmo(EGizmoType.EdgeLink, MathUtil2D.ToDVector3(vCenter + wang_normal3 * 0.33f), IntMath.DVector3.up);
                        if (null == go)
                            continue;
                        var sr = go.GetComponentInChildren<SpriteRenderer>();
                        if (null != sr)
                        {
                            if (ElnoNia.EWangEdge.Path == wang)
                                sr.color = Color.green;
                            else
                                sr.color = Color.red;
                        }
                    }
                }
            }
        }

        public void CreatePointGizmo(TileMap map, VectorI2 grid)
        {
            // Adds one Point marker per edge point offset, at the cell's world position plus the
            // offset, with z of -1; the next CreateDirectWalkTestGizmo clears these along with its
            // own.
            var v2Grid = map.Grid2WorldV2(grid);
            var edge_points = map.GetWangEdgePointsOffset(grid.x, grid.y);
            for (int i = 0; i < edge_points.Count; ++i)
            {
                var v2_v2 = v2Grid + edge_points[i];
                var v3_v3 = new DVector3(v2_v2.x, v2_v2.y, -dfloat.f1);
                var go = CreateGizmo(EGizmoType.Point, v3_v3, IntMath.DVector3.up);
            }
        }

        /// <summary>
        /// Each marker points toward the next point; the last reuses the direction from its
        /// predecessor, and a lone point points up. For p0, p1, p2 this gives a PathStart facing
        /// p1-p0, a PathNode facing p2-p1 and a PathEnd facing p2-p1. Always returns 0.
        /// </summary>
        public int CreatePathGizmo(List<IntMath.DVector3> path)
        {
            for (int i = 0; i < path.Count; ++i)
            {
                var pos = path[i];
                var dir = DVector3.up;
                if (i + 1 < path.Count)
                {
                    dir = path[i + 1] - path[i];
                }
                else if (i > 0)
                {
                    dir = path[i] - path[i - 1];
                }
                if (i == 0)
                {
                    CreateGizmo(EGizmoType.PathStart, pos, dir);
                }
                else if (i == path.Count - 1)
                {
                    CreateGizmo(EGizmoType.PathEnd, pos, dir);
                }
                else
                {
                    CreateGizmo(EGizmoType.PathNode, pos, dir);
                }
            }
            return 0;
        }

        //预览一下直接命中算法；
        public void CreateDirectWalkTestGizmo(TileMap map, DVector3 start, DVector3 end,
            bool test_result, DVector3 last_valid_try_pos)
        {
            Singleton<GizmoMgr>.Instance.ClearGizmo(EGizmoType.Point);

            // Samples are spaced a fifth of a tile side apart, and the count truncates: a side of
            // 1 and a distance of 1.05 give 5 white samples at 0, 0.2, 0.4, 0.6 and 0.8 from
            // start.
            dfloat box_size = dfloat.f0_2 * map.tileSideLen;
            var dist = DMath.GetVerticalDistanceV3(start, end);
            var shoot_step_count = (int)(dist / box_size);
            var step_dir = (end - start);
            step_dir.Normalize();
            for (int i = 0; i < shoot_step_count; ++i)
            {
                var tp_pos = start + step_dir * box_size * i;
                var obj = CreateGizmo(EGizmoType.Point, tp_pos, DVector3.up);
                var sr = obj.GetComponentInChildren<SpriteRenderer>();
                if (null != sr)
                {
                    sr.color = Color.white;
                }
            }

            // When the test failed, the last valid position gets one extra Point marker, four
            // times larger and green.
            if (!test_result)
            {
                var end_pos = CreateGizmo(EGizmoType.Point, last_valid_try_pos, DVector3.up);
                end_pos.transform.localScale = Vector3.one * 4.0f;
                var sr = end_pos.GetComponentInChildren<SpriteRenderer>();
                if (null != sr)
                {
                    sr.color = Color.green;
                }
            }
        }
    }
}
