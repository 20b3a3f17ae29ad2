/*
 * Holds small helpers used by the race track generator: a two-integer grid step (Direction),
 * comparers that order candidate steps by how close they bring the current segment to the finish,
 * in 2D for MapSegment and in 3D for Vector3, and list extensions for appending, random shuffling
 * and distance ordering. ShuffleDistance sorts with SortByDistance so that the step ending nearest
 * the finish comes first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents.Policies;
using SimpleJSON;
using System;

/// <summary>
/// An integer offset on the track grid. It is added to a segment's x and y to get a neighbouring
/// cell.
/// </summary>
public class Direction
{
    public int x;
    public int y;

    public Direction(int t_x, int t_y)
    {
        x = t_x;
        y = t_y;

    }

}

public static class Extension
{

    public class SortByDistance : IComparer<Direction>
    {
        private RandomRaceTrackV2.MapSegment current;
        private RandomRaceTrackV2.MapSegment finish;
        public SortByDistance(RandomRaceTrackV2.MapSegment t_current, RandomRaceTrackV2.MapSegment t_finish)
        {
            current = t_current;
            finish = t_finish;
        }

        /// <summary>
        /// Compares the straight-line distance from current + offset to the finish for each step.
        /// Ascending order puts the step that ends closest to the finish first.
        /// </summary>
        int IComparer<Direction>.Compare(Direction _objA, Direction _objB)
        {
            var distance_a = Vector2.Distance(
                new Vector2(current.x + _objA.x, current.y + _objA.y), new Vector2(finish.x, finish.y));

            var distance_b = Vector2.Distance(
             new Vector2(current.x + _objB.x, current.y + _objB.y), new Vector2(finish.x, finish.y));


            return distance_a.CompareTo(distance_b);
        }
    }

    public class SortByDistance3 : IComparer<Direction3>
    {
        private Vector3 current;
        private Vector3 finish;
        public SortByDistance3(Vector3 t_current, Vector3 t_finish)
        {
            current = t_current;
            finish = t_finish;
        }

        /// <summary>
        /// Works like SortByDistance but in 3D, adding each step's ToVector result to the current
        /// position.
        /// </summary>
        int IComparer<Direction3>.Compare(Direction3 _objA, Direction3 _objB)
        {
            var distance_a = Vector3.Distance(
                current + _objA.ToVector(), finish);

            var distance_b = Vector3.Distance(
               current + _objB.ToVector(), finish);


            return distance_a.CompareTo(distance_b);
        }
    }

    public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            list.Add(item);
        }
    }

    /// <summary>
    /// Fisher–Yates shuffle. The integer overload of Random.Range excludes its upper bound, so k
    /// falls in 0..n and an element may swap with itself, which keeps every ordering possible.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = UnityEngine.Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    /// <summary>
    /// The cast succeeds only when T is the Direction class, otherwise it throws at run time. The
    /// result is a sort, not random, and equal distances come back in no fixed order.
    /// </summary>
    public static void ShuffleDistance<T>(this IList<T> list, RandomRaceTrackV2.MapSegment current, RandomRaceTrackV2.MapSegment finish)
    {
        // Sorting a copy and then clearing and refilling the original reorders the caller's own
        // list instance rather than replacing it.
        var res = new List<T>(list);
        res.Sort((IComparer<T>)(object)new SortByDistance(current, finish));
        list.Clear();
        list.AddRange(res);
    }
}
