/*
 * Finds shortest 4-connected paths on a grid with A*. Cells of map are indexed [x, y]; a value of
 * 0 blocks a cell, and any other value is the cost of stepping onto it. FindPath keeps open nodes
 * in a dictionary and picks the lowest G+H each round with a linear scan. Once the goal is taken
 * from the open set, it rebuilds the path through Parent links.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Pathfinder
{
    
    private float[,] map;
    private int width,height;
    
    public Pathfinder(float[,] map)
    {
        // Only the array reference is kept, so edits to the caller's map cells show up in later
        // searches; the size is read once here.
        this.map = map;
        width = map.GetLength(0);
        height = map.GetLength(1);
    }

    /// <summary>
    /// Returns the cells from start to goal inclusive, or null when either end is out of bounds,
    /// blocked or unreachable. On an all-1 map, (0,0) to (2,0) gives [(0,0),(1,0),(2,0)] with G =
    /// 2, since the start cell's own cost is never added; start == goal returns a one-cell list.
    /// </summary>
    public List<Vector2Int> FindPath(Vector2Int start, Vector2Int goal)
    {
        if (!IsValidPosition(start) || !IsValidPosition(goal))
        {
            Debug.LogError("Start or goal position is out of bounds!");
            return null;
        }
        
        if (map[start.x, start.y] == 0 || map[goal.x, goal.y] == 0)
        {
            Debug.LogError("Start or goal position is impassable!");
            return null;
        }
        
        Dictionary<Vector2Int, Node> openNodes = new Dictionary<Vector2Int, Node>();
        HashSet<Vector2Int> closedNodes = new HashSet<Vector2Int>();
        Node startNode = new Node(start);
        startNode.GCost = 0;
        startNode.HCost = CalculateHeuristic(start, goal);
        openNodes[start] = startNode;

        while (openNodes.Count > 0)
        {
            Node currentNode = GetLowestFCostNode(openNodes);
            
            // The goal is tested when it is taken from the open set, not when it is first reached
            // as a neighbor, so a cheaper route found meanwhile can still replace its parent.
            if (currentNode.Position == goal)
            {
                return ConstructPath(currentNode);
            }
            
            openNodes.Remove(currentNode.Position);
            closedNodes.Add(currentNode.Position);
            
            foreach (Vector2Int neighborPos in GetNeighbors(currentNode.Position))
            {
                if (closedNodes.Contains(neighborPos) || map[neighborPos.x, neighborPos.y] == 0)
                    continue;

                float movementCost = map[neighborPos.x, neighborPos.y];
                float tentativeGCost = currentNode.GCost + movementCost;
                
                if (openNodes.TryGetValue(neighborPos, out Node neighborNode))
                {
                    // An open node's H does not change, so only its G and parent are lowered when
                    // a cheaper route reaches it.
                    if (tentativeGCost < neighborNode.GCost)
                    {
                        neighborNode.Parent = currentNode;
                        neighborNode.GCost = tentativeGCost;
                    }
                }
                else
                {
                    Node newNeighbor = new Node(neighborPos);
                    newNeighbor.Parent = currentNode;
                    newNeighbor.GCost = tentativeGCost;
                    newNeighbor.HCost = CalculateHeuristic(neighborPos, goal);
                    openNodes[neighborPos] = newNeighbor;
                }
            }
        }
        
        return null;
    }

    /// <summary>
    /// Manhattan distance in cells, matching the four step directions; it ignores the map values.
    /// </summary>
    private float CalculateHeuristic(Vector2Int a, Vector2Int b)
    {
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }

    private List<Vector2Int> GetNeighbors(Vector2Int position)
    {
        List<Vector2Int> neighbors = new List<Vector2Int>();
        Vector2Int[] directions = { 
            new Vector2Int(0, 1), // Up
            new Vector2Int(1, 0), // Right
            new Vector2Int(0, -1), // Down
            new Vector2Int(-1, 0), // Left
        };

        foreach (var dir in directions)
        {
            Vector2Int neighbor = position + dir;
            if (IsValidPosition(neighbor))
            {
                neighbors.Add(neighbor);
            }
        }

        return neighbors;
    }

    private bool IsValidPosition(Vector2Int pos)
    {
        return pos.x >= 0 && pos.x < width && pos.y >= 0 && pos.y < height;
    }

    private Node GetLowestFCostNode(Dictionary<Vector2Int, Node> openNodes)
    {
        Node lowestFCostNode = null;
        float lowestFCost = float.MaxValue;

        foreach (var node in openNodes.Values)
        {
            // Strict less-than keeps the first node found among equal F costs.
            if (node.FCost < lowestFCost)
            {
                lowestFCost = node.FCost;
                lowestFCostNode = node;
            }
        }

        return lowestFCostNode;
    }

    private List<Vector2Int> ConstructPath(Node endNode)
    {
        List<Vector2Int> path = new List<Vector2Int>();
        Node currentNode = endNode;

        while (currentNode != null)
        {
            path.Add(currentNode.Position);
            currentNode = currentNode.Parent;
        }

        path.Reverse();
        return path;
    }

    private class Node
    {
        public Vector2Int Position;
        public float GCost;
        public float HCost;
        public float FCost => GCost + HCost;
        public Node Parent;

        public Node(Vector2Int position)
        {
            Position = position;
            GCost = float.MaxValue;
            HCost = 0;
            Parent = null;
        }

    }
}
