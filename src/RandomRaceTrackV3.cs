/*
 * Builds a closed 3D track through randomly placed control points on a lattice. Generate picks the
 * points, fills a list of free cells and clears the cells around each point. It then calls
 * GeneratePath for each consecutive pair, and GeneratePath hands off to the recursive DropSegment.
 * DropSegment carves a route out of the shared free-cell list and appends each cell to segments as
 * the recursion unwinds. last_direction is shared state that limits which move may follow the
 * previous one, and it carries over from one GeneratePath call to the next.
 */
using System;
using System.Collections.Generic;
using System.Numerics;

public class RandomRaceTrackV3
{
    /// <summary>
    /// The twelve moves DropSegment may try: four flat moves of 2 along X or Z, and eight ramp
    /// moves that also rise or drop 1.
    /// </summary>
    public List<Direction3> directions;
    private Direction3 last_direction;
    private DateTime epochStart;
    /// <summary>
    /// Offsets of the cells cleared around each control point, with X and Z scaled by step: the
    /// point itself, the cells directly above and below it, and the cells one step along X or Z and
    /// one level up or down.
    /// </summary>
    private List<Vector3> remove_edge;
    public List<RandomRaceTrackV2.MapSegment> path;
    public List<RandomRaceTrackV2.MapSegment> segments;
    public int seed;

    /// <summary>
    /// Exact component-wise match using a linear scan, so each call costs O(n) in the size of the
    /// free-cell list.
    /// </summary>
    private bool Contains(List<Vector3> list, Vector3 point)
    {
        foreach (Vector3 element in list) {
            if (element.X == point.X && element.Y == point.Y && element.Z == point.Z)
                return true;
        }
        return false;
    }

    /// <summary>
    /// cross_id is the index in segments of the control point where the first mayhem return route
    /// starts, and split_id is the index where the second return route begins; both stay -1 outside
    /// mayhem, and split_id also stays -1 with only two points.
    /// </summary>
    public int split_id = -1;
    public int cross_id = -1;

    public RandomRaceTrackV3()
    {
        epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        remove_edge = new List<Vector3>();
        directions = new List<Direction3>();
        remove_edge.Add(new Vector3(0f, 0f, 0f));
        remove_edge.Add(new Vector3(0f, 1f, 0f));
        remove_edge.Add(new Vector3(0f, -1f, 0f));
        remove_edge.Add(new Vector3(1f, 1f, 0f));
        remove_edge.Add(new Vector3(-1f, 1f, 0f));
        remove_edge.Add(new Vector3(0f, 1f, 1f));
        remove_edge.Add(new Vector3(0f, 1f, -1f));
        remove_edge.Add(new Vector3(1f, -1f, 0f));
        remove_edge.Add(new Vector3(-1f, -1f, 0f));
        remove_edge.Add(new Vector3(0f, -1f, 1f));
        remove_edge.Add(new Vector3(0f, -1f, -1f));
        directions.Add(new Direction3(-2, 0, 0));
        directions.Add(new Direction3(2, 0, 0));
        directions.Add(new Direction3(0, 0, 2));
        directions.Add(new Direction3(0, 0, -2));
        directions.Add(new Direction3(2, 1, 0));
        directions.Add(new Direction3(2, -1, 0));
        directions.Add(new Direction3(-2, 1, 0));
        directions.Add(new Direction3(-2, -1, 0));
        directions.Add(new Direction3(0, 1, 2));
        directions.Add(new Direction3(0, -1, 2));
        directions.Add(new Direction3(0, 1, -2));
        directions.Add(new Direction3(0, -1, -2));
    }

    /// <summary>
    /// Seconds a single GeneratePath call may run before DropSegment throws.
    /// </summary>
    public int time_limit = 10;

    /// <summary>
    /// Resets the outputs, then picks points control points and joins them; if candidates runs out
    /// before every point is picked, random.Next(0) returns 0 and indexing the empty list throws.
    /// </summary>
    public void Generate(
      int width,
      int height,
      int depth,
      int step,
      int points,
      int scale,
      int min_distance,
      int seed,
      RandomRaceTrackV2.RaceType raceType)
    {
        // The same seed gives the same control points, but the carved routes can still fail
        // depending on elapsed wall-clock time.
        Random random = new Random(seed);
        this.seed = seed;
        this.segments = new List<RandomRaceTrackV2.MapSegment>();
        this.path = null;
        this.last_direction = null;
        this.split_id = -1;
        this.cross_id = -1;
        List<Vector3> candidates = new List<Vector3>();

        // Candidates start at 4 on X and Z, advance by step and stop 4 short of width*step; Y
        // skips the bottom and top levels, so the cells above and below each point exist in the
        // free-cell list.
        for (int x = 4; x < width * step - 4; x += step)
        {
            for (int y = 1; y < height - 1; ++y)
            {
                for (int z = 4; z < depth * step - 4; z += step)
                    candidates.Add(new Vector3(x, y, z));
            }
        }

        List<RandomRaceTrackV2.MapSegment> points_segments = new List<RandomRaceTrackV2.MapSegment>();

        for (int i = 0; i < points; ++i)
        {
            Vector3 point = candidates[random.Next(candidates.Count)];
            RandomRaceTrackV2.MapSegment mapSegment = new RandomRaceTrackV2.MapSegment((int)point.X, (int)point.Y, (int)point.Z);
            points_segments.Add(mapSegment);
            // The last pick needs no pruning.
            if (i != points - 1)
            {
                List<int> toRemove = new List<int>();

                for (int p = 0; p < candidates.Count; ++p)
                {
                    // Example: with min_distance 3 and scale 2, every candidate closer than 6
                    // units is dropped; any candidate on the same Y is dropped too, so each
                    // control point gets its own height level.
                    if (Vector3.Distance(candidates[p], point) < min_distance * scale)
                        toRemove.Add(p);
                    else if (candidates[p].Y == point.Y)
                        toRemove.Add(p);
                }

                toRemove.Sort();

                // Removing from the highest index down keeps the lower indices pointing at the
                // same entries.
                for (int j = toRemove.Count - 1; j >= 0; --j)
                    candidates.RemoveAt(toRemove[j]);
            }
        }

        List<Vector3> m_points = new List<Vector3>();

        // Free cells are every lattice cell from 0, spaced step on X and Z and 1 on Y; DropSegment
        // may only move into cells still in this list.
        for(int x = 0; x < width * step; x+=step) {
    		for (int y = 0; y < height; y++) {
    			for (int z = 0; z < depth * step; z+=step) {
    				m_points.Add(new Vector3(x, y, z));
    			}
    		}
        }

        for (int i = 0; i < points; ++i)
        {
            RandomRaceTrackV2.MapSegment mapSegment = points_segments[i];
            // Clearing these cells keeps later routes from running through or ramping past a
            // control point; the point itself need not be free, because DropSegment accepts the
            // end cell before checking the list.
            foreach (Vector3 edge in remove_edge)
                m_points.Remove(mapSegment.ToSystemVector((int)edge.X * step, (int)edge.Y, (int)edge.Z * step));
        }

        // Routes are carved from the last pair backwards; GeneratePath appends end first and
        // DropSegment appends cells while unwinding, so segments reads points[last], route cells,
        // points[last-1], and so on down to points[0].
        for (int i = points - 1; i > 0; --i)
            GeneratePath(points_segments[i - 1], points_segments[i], ref m_points);

        if (raceType == RandomRaceTrackV2.RaceType.mayhem)
        {
            for (int i = 0; i < points - 1; ++i)
            {
                // split_id records where the second return route begins in segments.
                if (i == 1)
                    split_id = this.segments.Count;
                // Reversed pairs carve a second route back from points[i+1] to points[i], through
                // cells not yet used.
                GeneratePath(points_segments[i + 1], points_segments[i], ref m_points, true);
            }
        }
        else
        {
            // Closes the loop: points[0] is appended, followed by the cells leading back toward
            // points[last], the list's first entry.
            GeneratePath(points_segments[points_segments.Count - 1], points_segments[0], ref m_points);
        }

        // Outside mayhem, path ends up as the same list object as segments.
        if (raceType == RandomRaceTrackV2.RaceType.mayhem)
        {
            this.path = new List<RandomRaceTrackV2.MapSegment>();

            // Example: segments [A,b,c,B,d,C] with cross_id 3 and split_id 5 gives path
            // [A,b,c,B,d,B,C], so the second return route is preceded by the crossing point.
            for (int index = 0; index < this.segments.Count; ++index)
            {
                if (index == this.split_id)
                    this.path.Add(this.segments[this.cross_id]);

                this.path.Add(this.segments[index]);
            }
        }
        else
            this.path = this.segments;
    }

    /// <summary>
    /// In save mode, this records in cross_id the first position in segments that holds this exact
    /// start object, and it does so only once; it then appends end unless it is already present and
    /// starts the timed search.
    /// </summary>
    private void GeneratePath(
      RandomRaceTrackV2.MapSegment start,
      RandomRaceTrackV2.MapSegment end,
      ref List<Vector3> m_points,
      bool save = false)
    {
        if (save)
        {
            for (int index = 0; index < this.segments.Count; ++index)
            {
                if (ReferenceEquals(this.segments[index], start) && this.cross_id == -1)
                {
                    cross_id = index;
                    break;
                }
            }
        }
        if (!this.segments.Contains(end))
            this.segments.Add(end);

        // Unix time in seconds when this route started; DropSegment measures time_limit from it.
        int round = (int)(DateTime.UtcNow - epochStart).TotalSeconds;

        DropSegment(start.ToSystemVector(), ref m_points, end.ToSystemVector(), start.ToSystemVector(), round);
    }

    /// <summary>
    /// Depth-first search from tl that returns true once a move lands exactly on end. Each cell it
    /// tries is removed from map before recursing and put back if the recursion fails, so a failed
    /// call leaves map as before. On success the cells stay removed and the current cell is
    /// appended to segments.
    /// </summary>
    private bool DropSegment(
      Vector3 tl,
      ref List<Vector3> map,
      Vector3 end,
      Vector3 start,
      int round = 0)
    {
        // Throws a plain Exception once more than time_limit seconds have passed since round,
        // which unwinds the whole Generate call and leaves segments partly filled.
        if (round + time_limit < (int)(DateTime.UtcNow - epochStart).TotalSeconds) {
            throw new Exception();
        }

        // Copies the list so the shared directions keep their order, then sorts the copy by
        // distance to end so the closest-landing move is tried first; List.Sort is unstable, so
        // ties have no fixed order.
        List<Direction3> directions = new List<Direction3>(this.directions);
        directions.Sort(new SortByDistance3(tl, end));

        foreach (Direction3 direction in directions)
        {
            // end is accepted without being in map, which is why control points can be cleared
            // from it.
            if (tl + direction.ToSystemVector() == end)
                return true;
            // The move is allowed only if several rules hold: at start or end only flat moves are
            // allowed, and the target must be free. After a ramp, the next move keeps the same X/Z
            // heading and cannot reverse its vertical sign. After a flat move, a ramp must keep
            // the same heading. Example: after (2,1,0), only (2,0,0) and (2,1,0) pass.
            if ((!(tl == start) || direction.y == 0) && (!(tl == end) || direction.y == 0) && (this.Contains(map, tl + direction.ToSystemVector()) && (this.last_direction == null || (this.last_direction.y == 0 || this.last_direction.x == direction.x && this.last_direction.z == direction.z) && (this.last_direction.y == 0 || this.last_direction.y != -direction.y) && (this.last_direction.y != 0 || direction.y == 0 || this.last_direction.x == direction.x && this.last_direction.z == direction.z))))
            {
                List<Vector3> update_points = new List<Vector3>();
                update_points.Add(tl + direction.ToSystemVector());
                map.Remove(tl + direction.ToSystemVector());
                // A ramp also claims the cell on the same level and the cell two levels beyond at
                // the new X/Z. Example: from (0,2,0) with (2,1,0), the move takes (2,3,0), (2,2,0)
                // and (2,4,0); if either extra cell is taken, the move is undone.
                if (direction.y != 0)
                {
                    Vector3 ramp1 = new Vector3(tl.X + direction.x, tl.Y, tl.Z + direction.z);
                    Vector3 ramp2 = new Vector3(tl.X + direction.x, tl.Y + direction.y * 2f, tl.Z + direction.z);
                    if (!this.Contains(map, ramp1) || !this.Contains(map, ramp2))
                    {
                        map.Add(tl + direction.ToSystemVector());
                        continue;
                    }
                    update_points.Add(ramp1);
                    map.Remove(ramp1);
                    update_points.Add(ramp2);
                    map.Remove(ramp2);
                }
                // Saved so a failed branch restores the previous heading rule.
                Direction3 old_direction = this.last_direction;
                this.last_direction = direction;
                if (!this.DropSegment(tl + direction.ToSystemVector(), ref map, end, start, round))
                {
                    foreach (Vector3 item in update_points)
                        map.Add(item);
                    this.last_direction = old_direction;
                }
                else
                {
                    // Each successful level appends its own cell after the deeper levels, so route
                    // cells land in segments from the end side back to the start side.
                    tl = tl + direction.ToSystemVector();
                    RandomRaceTrackV2.MapSegment mapSegment = new RandomRaceTrackV2.MapSegment((int)tl.X, (int)tl.Y, (int)tl.Z);
                    this.segments.Add(mapSegment);
                    return true;
                }
            }
        }
        // No move works from here, so the caller undoes its step and tries its next direction.
        return false;
    }

    /// <summary>
    /// Orders candidate moves by straight-line distance from current plus the move to finish.
    /// </summary>
    public class SortByDistance3 : IComparer<Direction3>
    {
        private Vector3 current;
        private Vector3 finish;

        public SortByDistance3(Vector3 t_current, Vector3 t_finish)
        {
            this.current = t_current;
            this.finish = t_finish;
        }

        int IComparer<Direction3>.Compare(Direction3 _objA, Direction3 _objB) {
            return Vector3.Distance(this.current + _objA.ToSystemVector(), this.finish).CompareTo(Vector3.Distance(this.current + _objB.ToSystemVector(), this.finish));
        }
    }
}
