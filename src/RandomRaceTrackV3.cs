using System;
using System.Collections.Generic;
using System.Numerics;

/// <summary>
/// Builds a track from seeded waypoints joined by depth-first walks over free grid cells. path is
/// the final order; segments holds the cells in the order they were appended.
/// </summary>
public class RandomRaceTrackV3
{
    public List<Direction3> directions;
    private Direction3 last_direction;
    private DateTime epochStart;
    /// <summary>
    /// Cell offsets cleared around every waypoint, in grid steps for x and z: the cell itself, the
    /// cells straight above and below, and the four level neighbours one layer up and one layer
    /// down.
    /// </summary>
    private List<Vector3> remove_edge;
    public List<RandomRaceTrackV2.MapSegment> path;
    public List<RandomRaceTrackV2.MapSegment> segments;
    public int seed;

    /// <summary>
    /// Exact comparison works here because every cell is built from whole numbers.
    /// </summary>
    private bool Contains(List<Vector3> list, Vector3 point)
    {
        foreach (Vector3 element in list) {
            if (element.X == point.X && element.Y == point.Y && element.Z == point.Z)
                return true;
        }
        return false;
    }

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
        // Moves are two units along x or z, either level or rising or dropping one layer.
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
    /// Seconds a leg may search before generation is abandoned with an exception.
    /// </summary>
    public int time_limit = 10;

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
        Random random = new Random(seed);
        this.seed = seed;
        // Reset per-run state so Generate can be called again on the same instance.
        this.segments = new List<RandomRaceTrackV2.MapSegment>();
        this.path = null;
        this.last_direction = null;
        this.split_id = -1;
        this.cross_id = -1;
        List<Vector3> map1 = new List<Vector3>();

        // Waypoint candidates keep a four-unit margin in x and z and skip the top and bottom
        // layers. With width 10 and step 2, x runs 4, 6, ... 14.
        for (int index1 = 4; index1 < width * step - 4; index1 += step)
        {
            for (int index2 = 1; index2 < height - 1; ++index2)
            {
                for (int index3 = 4; index3 < depth * step - 4; index3 += step)
                    map1.Add(new Vector3(index1, index2, index3));
            }
        }

        List<RandomRaceTrackV2.MapSegment> mapSegmentList1 = new List<RandomRaceTrackV2.MapSegment>();

        for (int index1 = 0; index1 < points; ++index1)
        {
            // If the candidates run out before all points are picked, indexing the empty list
            // throws.
            Vector3 vector3 = map1[random.Next(map1.Count)];
            RandomRaceTrackV2.MapSegment mapSegment = new RandomRaceTrackV2.MapSegment((int)vector3.X, (int)vector3.Y, (int)vector3.Z);
            mapSegmentList1.Add(mapSegment);
            if (index1 != points - 1)
            {
                List<int> intList = new List<int>();

                // Drop candidates closer than min_distance * scale or on this waypoint's layer, so
                // waypoints stay apart and at different heights.
                for (int index2 = 0; index2 < map1.Count; ++index2)
                {
                    if (Vector3.Distance(map1[index2], vector3) < min_distance * scale)
                        intList.Add(index2);
                    else if (map1[index2].Y == vector3.Y)
                        intList.Add(index2);
                }

                intList.Sort();

                // Removing from the highest index down keeps the remaining indices valid.
                for (int index2 = intList.Count - 1; index2 >= 0; --index2)
                    map1.RemoveAt(intList[index2]);
            }
        }

        // The full grid, borders included, is the pool of free cells the walks consume.
        List<Vector3> map2 = new List<Vector3>();

        for(int x = 0; x < width * step; x+=step) {
    		for (int y = 0; y < height; y++) {
    			for (int z = 0; z < depth * step; z+=step) {
    				map2.Add(new Vector3(x, y, z));
    			}
    		}
        }

        for (int index = 0; index < points; ++index)
        {
            RandomRaceTrackV2.MapSegment mapSegment = mapSegmentList1[index];
            // Walks can't pass through or over a waypoint, yet can still finish on one, because
            // reaching end is tested before the free-cell check.
            foreach (Vector3 vector3 in remove_edge)
                map2.Remove(mapSegment.ToSystemVector((int)vector3.X * step, (int)vector3.Y, (int)vector3.Z * step));
        }

        // Legs run from the last waypoint back to the first. Each appends its end, then its cells
        // back toward its start, so segments stays in one continuous order.
        for (int index1 = points - 1; index1 > 0; --index1)
            GeneratePath(mapSegmentList1[index1 - 1], mapSegmentList1[index1], ref map2);

        // Mayhem adds a second walk for each leg in the opposite direction instead of closing the
        // loop.
        if (raceType == RandomRaceTrackV2.RaceType.mayhem)
        {
            for (int index = 0; index < points - 1; ++index)
            {
                // split_id marks where the second reverse leg's cells begin.
                if (index == 1)
                    split_id = this.segments.Count;
                GeneratePath(mapSegmentList1[index + 1], mapSegmentList1[index], ref map2, true);
            }
        }
        else
        {
            // The closing leg from the last waypoint to the first makes a loop.
            GeneratePath(mapSegmentList1[mapSegmentList1.Count - 1], mapSegmentList1[0], ref map2);
        }

        if (raceType == RandomRaceTrackV2.RaceType.mayhem)
        {
            this.path = new List<RandomRaceTrackV2.MapSegment>();

            // path is segments with the segment at cross_id inserted once, just before index
            // split_id.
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
    /// Joins start to end, appending end unless segments already contains it.
    /// </summary>
    private void GeneratePath(
      RandomRaceTrackV2.MapSegment start,
      RandomRaceTrackV2.MapSegment end,
      ref List<Vector3> m_points,
      bool save = false)
    {
        // With save, cross_id takes the first position where a start waypoint is found by
        // reference. Later calls leave it unchanged.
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

        // Whole seconds since the Unix epoch. DropSegment compares the clock against this plus
        // time_limit.
        int round = (int)(DateTime.UtcNow - epochStart).TotalSeconds;

        DropSegment(start.ToSystemVector(), ref m_points, end.ToSystemVector(), start.ToSystemVector(), round);
    }

    /// <summary>
    /// On success each level appends its next cell while unwinding, so cells come out from end back
    /// toward start. On failure, claimed cells and last_direction are put back.
    /// </summary>
    private bool DropSegment(
      Vector3 tl,
      ref List<Vector3> map,
      Vector3 end,
      Vector3 start,
      int round = 0)
    {
        if (round + time_limit < (int)(DateTime.UtcNow - epochStart).TotalSeconds) {
            throw new Exception();
        }

        List<Direction3> directions = new List<Direction3>(this.directions);
        // Try the move that lands closest to end first.
        directions.Sort(new SortByDistance3(tl, end));

        foreach (Direction3 direction3 in directions)
        {
            if (tl + direction3.ToSystemVector() == end)
                return true;
            // Start and end cells allow only level moves, and the target must be free. A ramp may
            // only be entered or left straight ahead, and a rise can't turn directly into a drop
            // or back.
            if ((!(tl == start) || direction3.y == 0) && (!(tl == end) || direction3.y == 0) && (this.Contains(map, tl + direction3.ToSystemVector()) && (this.last_direction == null || (this.last_direction.y == 0 || this.last_direction.x == direction3.x && this.last_direction.z == direction3.z) && (this.last_direction.y == 0 || this.last_direction.y != -direction3.y) && (this.last_direction.y != 0 || direction3.y == 0 || this.last_direction.x == direction3.x && this.last_direction.z == direction3.z))))
            {
                List<Vector3> vector3List = new List<Vector3>();
                vector3List.Add(tl + direction3.ToSystemVector());
                map.Remove(tl + direction3.ToSystemVector());
                // A ramp also needs the cell ahead at the old height and the one two layers along
                // the slope. Claiming that whole column keeps other pieces out of its height band.
                if (direction3.y != 0)
                {
                    Vector3 item = new Vector3(tl.X + direction3.x, tl.Y, tl.Z + direction3.z);
                    Vector3 vector3 = new Vector3(tl.X + direction3.x, tl.Y + direction3.y * 2f, tl.Z + direction3.z);
                    if (!this.Contains(map, item) || !this.Contains(map, vector3))
                    {
                        map.Add(tl + direction3.ToSystemVector());
                        continue;
                    }
                    vector3List.Add(item);
                    map.Remove(item);
                    vector3List.Add(vector3);
                    map.Remove(vector3);
                }
                // Kept so a failed branch can restore the previous heading.
                Direction3 lastDirection = this.last_direction;
                this.last_direction = direction3;
                if (!this.DropSegment(tl + direction3.ToSystemVector(), ref map, end, start, round))
                {
                    foreach (Vector3 vector3 in vector3List)
                        map.Add(vector3);
                    this.last_direction = lastDirection;
                }
                else
                {
                    tl = tl + direction3.ToSystemVector();
                    RandomRaceTrackV2.MapSegment mapSegment = new RandomRaceTrackV2.MapSegment((int)tl.X, (int)tl.Y, (int)tl.Z);
                    this.segments.Add(mapSegment);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Orders moves by distance from current plus the move to finish, nearest first.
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
