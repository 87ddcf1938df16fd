/*
 * Connects a set of grid points with paths found by a Pathfinder over the weighted map passed to
 * the constructor. Both public connect methods grow a tree from the first distinct point. Each
 * round adds one unconnected point, and the paths come back in the order they were added.
 * ConnectGraphPoints searches fresh paths every round and keeps the one with the fewest cells.
 * ConnectGraphPointsMinimal searches every pair once up front and then runs Prim's algorithm over
 * step counts. VisualizePaths draws either result as debug lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GraphConnector
{
    private Pathfinder pathfinder;
    
    public GraphConnector(float[,] map)
    {
        pathfinder = new Pathfinder(map);
    }

    /// <summary>
    /// Greedy connection: each round calls FindClosestPair, which runs one path search for every
    /// connected–unconnected pair, so a round with k connected and m unconnected points costs k×m
    /// searches. The result holds at most one path per point after the first, each running from an
    /// already connected point to the newly added one.
    /// </summary>
    public List<List<Vector2Int>> ConnectGraphPoints(List<Vector2Int> points)
    {
        if (points == null || points.Count < 2)
        {
            Debug.LogWarning("Need at least 2 points to connect");
            return new List<List<Vector2Int>>();
        }

        // Duplicates are removed first so a repeated point is neither a second start nor counted
        // twice; if every input is equal, the loop never runs and the result is empty.
        points = points.Distinct().ToList();
        
        HashSet<Vector2Int> unconnected = new HashSet<Vector2Int>(points);
        Vector2Int startPoint = points[0];
        unconnected.Remove(startPoint);
        
        List<List<Vector2Int>> resultingPaths = new List<List<Vector2Int>>();
        HashSet<Vector2Int> connected = new HashSet<Vector2Int>();
        connected.Add(startPoint);
        
        while (unconnected.Count > 0)
        {
            (Vector2Int? fromPoint, Vector2Int? toPoint) = FindClosestPair(connected, unconnected);
            if (!fromPoint.HasValue || !toPoint.HasValue)
            {
                Debug.LogWarning("Cannot connect all points - some points might be unreachable");
                break;
            }

            List<Vector2Int> path = pathfinder.FindPath(fromPoint.Value, toPoint.Value);
            if (path != null && path.Count > 0)
            {
                resultingPaths.Add(path);
                connected.Add(toPoint.Value);
                unconnected.Remove(toPoint.Value);
            }
            else
            {
                Debug.LogWarning($"Cannot find path between {fromPoint.Value} and {toPoint.Value}");
                // The point is dropped without a path so the loop still ends; it never enters
                // connected and no later path targets it.
                unconnected.Remove(toPoint.Value);
            }
        }

        return resultingPaths;
    }

    /// <summary>
    /// Builds all pairwise paths once (n(n−1)/2 searches), then grows the tree by repeatedly taking
    /// the cheapest stored path that crosses from the connected set to the unconnected set. Pairs
    /// with no path are absent from allPaths, so a point reachable from nothing ends the loop with
    /// an error.
    /// </summary>
    public List<List<Vector2Int>> ConnectGraphPointsMinimal(List<Vector2Int> points)
    {
        if (points == null || points.Count < 2)
        {
            Debug.LogWarning("Need at least 2 points to connect");
            return new List<List<Vector2Int>>();
        }

        points = points.Distinct().ToList();

        Dictionary<(Vector2Int, Vector2Int), PathInfo> allPaths = new Dictionary<(Vector2Int, Vector2Int), PathInfo>();

        for (int i = 0; i < points.Count; i++)
        {
            for (int j = i + 1; j < points.Count; j++)
            {
                List<Vector2Int> path = pathfinder.FindPath(points[i], points[j]);
                if (path != null && path.Count > 0)
                {
                    float cost = CalculatePathCost(path);
                    // Only the pair with i < j is stored, so each path runs from points[i] to
                    // points[j] and may face either way relative to the growing tree; both
                    // orientations are checked below.
                    allPaths[(points[i], points[j])] = new PathInfo { Path = path, Cost = cost };
                }
            }
        }
        
        List<List<Vector2Int>> minSpanningTree = new List<List<Vector2Int>>();
        HashSet<Vector2Int> connected = new HashSet<Vector2Int>();
        HashSet<Vector2Int> unconnected = new HashSet<Vector2Int>(points);
        
        Vector2Int startPoint = points[0];
        connected.Add(startPoint);
        unconnected.Remove(startPoint);

        while (unconnected.Count > 0)
        {
            PathInfo minPath = null;
            Vector2Int? nextPoint = null;
            
            foreach (var kvp in allPaths)
            {
                var (from, to) = kvp.Key;
                
                if (connected.Contains(from) && unconnected.Contains(to))
                {
                    // Strict less-than keeps the first pair seen among equal costs, so ties follow
                    // the dictionary's enumeration order.
                    if (minPath == null || kvp.Value.Cost < minPath.Cost)
                    {
                        minPath = kvp.Value;
                        nextPoint = to;
                    }
                }
                else if (connected.Contains(to) && unconnected.Contains(from))
                {
                    if (minPath == null || kvp.Value.Cost < minPath.Cost)
                    {
                        minPath = kvp.Value;
                        nextPoint = from;
                    }
                }
            }

            if (minPath != null && nextPoint != null)
            {
                minSpanningTree.Add(minPath.Path);
                connected.Add(nextPoint.Value);
                unconnected.Remove(nextPoint.Value);
            }
            else
            {
                Debug.LogError("Cannot create minimum spanning tree - some points might be unreachable");
                break;
            }
        }

        return minSpanningTree;
    }

    private (Vector2Int?, Vector2Int?) FindClosestPair(HashSet<Vector2Int> connected, HashSet<Vector2Int> unconnected)
    {
        float minDistance = float.MaxValue;
        Vector2Int? bestFrom = null;
        Vector2Int? bestTo = null;

        foreach (Vector2Int fromPoint in connected)
        {
            foreach (Vector2Int toPoint in unconnected)
            {
                List<Vector2Int> path = pathfinder.FindPath(fromPoint, toPoint);
                if (path != null && path.Count > 0)
                {
                    float pathLength = path.Count;
                    if (pathLength < minDistance)
                    {
                        minDistance = pathLength;
                        bestFrom = fromPoint;
                        bestTo = toPoint;
                    }
                }
            }
        }

        return (bestFrom, bestTo);
    }

    private float CalculatePathCost(List<Vector2Int> path)
    {
        // Cost is the number of steps, Count − 1, not the sum of map weights: a path of 4 cells
        // costs 3.
        if (path == null || path.Count == 0) return float.MaxValue;

        float cost = 0;
        for (int i = 1; i < path.Count; i++)
        {
            cost += 1;
        }
        return cost;
    }
    
    public void VisualizePaths(List<List<Vector2Int>> paths, Color pathColor, float duration = 10f)
    {
        foreach (var path in paths)
        {
            for (int i = 0; i < path.Count - 1; i++)
            {
                // Grid x maps to world x and grid y to world z, at height 0; a path of one cell
                // draws nothing.
                Vector3 from = new Vector3(path[i].x, 0, path[i].y);
                Vector3 to = new Vector3(path[i + 1].x, 0, path[i + 1].y);
                Debug.DrawLine(from, to, pathColor, duration);
            }
        }
    }

    private class PathInfo
    {
        public List<Vector2Int> Path { get; set; }
        public float Cost { get; set; }
    }
}
