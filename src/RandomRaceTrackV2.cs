/*
 * Builds a 3D race track as a chain of grid cells, places a road tile on each cell, and shares the
 * result with clients through Mirror SyncVars. On the server, Generate starts several worker
 * threads, each running a RandomRaceTrackV3 generator with its own seed. Update polls those
 * threads; the first one to finish supplies the path, its segments and the cross and split
 * indices. The server then serialises that result into string_track as JSON, and clients rebuild
 * the same track from it in LoadTrackFromString. GenerateCircuit then picks a straight, corner,
 * ramp, cross, jump or platform tile for each segment by comparing its previous and next
 * neighbours.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Mirror;
using UnityEngine;

public class RandomRaceTrackV2 : NetworkBehaviour
{
    /// <summary>
    /// Number of base points the track must pass through in GenerateOriginal; the track loops back
    /// from the last base point to the first.
    /// </summary>
    public int points =2;
    /// <summary>
    /// Grid size along x, y and z. Along x and z it is multiplied by step to get the world extent;
    /// along y it is used as is.
    /// </summary>
    public int width = 8;
    public int height = 8;
    public int depth = 8;
    /// <summary>
    /// World-space multiplier applied to grid coordinates when objects are positioned.
    /// </summary>
    public int scale = 1;
    /// <summary>
    /// Minimum distance between base points, multiplied by scale before the comparison.
    /// </summary>
    public int min_distance = 3;
    /// <summary>
    /// Spacing between grid cells along x and z.
    /// </summary>
    public int step = 2;
    public int random_path = 1;
    public bool generate_road = true;
    /// <summary>
    /// Tile variants indexed by the integer value of Roads; ChangeTile cycles through each entry's
    /// data list.
    /// </summary>
    public List<RoadPart> parts;
    /// <summary>
    /// Marker prefabs: piece[0] marks each path cell and piece[1] marks each base point.
    /// </summary>
    public List<GameObject> piece;
    public List<GameObject> road;
    /// <summary>
    /// One object per RaceType, indexed by its integer value; Start activates the one for the
    /// current race type.
    /// </summary>
    public List<GameObject> music;


    /// <summary>
    /// Synced to clients. On the server it is copied from MasterManager when one exists.
    /// </summary>
    [SyncVar]
    public RaceType raceType;

    /// <summary>
    /// Set to the current Unix time in seconds, so two Generate calls within the same second get
    /// the same seed.
    /// </summary>
    public int seed;
     private List<Direction3> directions = new List<Direction3>();

     [SyncVar] public bool custom;
     /// <summary>
     /// Synced JSON form of the track. Clients watch it in Update and rebuild whenever it changes.
     /// </summary>
     [SyncVar] public string string_track = "";

     private List<MapSegment> segments = new List<MapSegment>();
     /// <summary>
     /// Driving order of segments. In mayhem it is segments with the cross segment inserted again
     /// at split_id.
     /// </summary>
     public List<MapSegment> path;

     /// <summary>
     /// Index in segments where the mayhem return branch begins; -1 means there is no split.
     /// </summary>
     public int split_id = -1;
     /// <summary>
     /// Index of the segment where the mayhem branch meets the main loop; -1 means none.
     /// </summary>
     public int cross_id = -1;
     
     /// <summary>
     /// Seconds DropSegment may run, counted from the start of a GeneratePath call, before it
     /// throws.
     /// </summary>
     public int time_limit = 10;
     /// <summary>
     /// Number of generator threads started, each with seed+i.
     /// </summary>
     public int threads = 4;

    /// <summary>
    /// Integer values index music, so the order of these members must match that list.
    /// </summary>
    public enum RaceType
    {
        race,
        mayhem,
        parkour
    }

    /// <summary>
    /// Integer values index parts and road, and are stored as numbers in the overwrite entries of a
    /// track string, so reordering this enum changes which prefabs load.
    /// </summary>
    public enum Roads
    {
        straight,
        corner,
        ramp,
        cross,
        jump,
        platform,
        debug
    }

    /// <summary>
    /// One grid cell of the track plus the tile object currently placed on it.
    /// </summary>
    public class MapSegment
    {
        public GameObject gameObject;

        public int x;
        public int y;
        public int z;

        /// <summary>
        /// Set by ChangeTile when a corner, cross or platform tile is placed; written into the
        /// track string as the fourth value.
        /// </summary>
        public bool corner;

        /// <summary>
        /// Once set by a forced variant in ChangeTile, later ChangeTile calls leave this cell
        /// alone.
        /// </summary>
        public bool overwrite;

        public MapSegment(int t_x, int t_y, int t_z)
        {
            x = t_x;
            y = t_y;
            z = t_z;
        }

        public Vector3 ToVector()
        {
            return new Vector3(x,y,z);
        }
        public Vector3 ToVector(int t_x, int t_y, int t_z)
        {
            return new Vector3(x+t_x,y+t_y,z+t_z);
        }

        public System.Numerics.Vector3 ToSystemVector()
        {
            return new System.Numerics.Vector3(x,y,z);
        }
        public System.Numerics.Vector3 ToSystemVector(int t_x, int t_y, int t_z)
        {
            return new System.Numerics.Vector3(x+t_x,y+t_y,z+t_z);
        }
        /// <summary>
        /// Produces "[x,y,z,c]", where c is 1 for a corner. Update joins these into the segments
        /// array of the JSON track.
        /// </summary>
        public override string ToString()
        {
            return "[" + x + "," + y + "," + z + "," + (corner==true? 1:0) + "]";
        }
    }
    /// <summary>
    /// Direction of the step last taken in DropSegment. It is used to forbid illegal bends and is
    /// restored when a branch backtracks.
    /// </summary>
    private Direction3 last_direction;
    private int old_seed;
    public Material material;
    /// <summary>
    /// Unix epoch, used for seeds and for the time-limit checks.
    /// </summary>
    private DateTime epochStart;

    /// <summary>
    /// Offsets around each base point that are removed from the free-cell map. Their x and z are
    /// multiplied by step; y is not.
    /// </summary>
    private List<Vector3> remove_edge;

    /// <summary>
    /// Parallel to r_pool: t_pool[i] runs r_pool[i].Generate, so the same index links a thread to
    /// its result.
    /// </summary>
    private List<Thread> t_pool;
    private List<RandomRaceTrackV3> r_pool;

    private bool initialized;

    /// <summary>
    /// Also called from Generate when Start has not run yet; initialized stops it from running a
    /// second time there.
    /// </summary>
    void Start()
    {
        initialized = true;
        var _mm = FindObjectOfType<MasterManager>();
        if (_mm != null)
        {
            if (isServer)
            {
                raceType = _mm.raceType;
            }
        }
        // Throws if music has fewer entries than the RaceType value.
        music[(int) raceType].SetActive(true);
        epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        int cur_time = (int)(DateTime.UtcNow - epochStart).TotalSeconds;
        seed = cur_time;
        old_seed = seed;
        remove_edge = new List<Vector3>();
        directions = new List<Direction3>();
        // The base cell itself is removed, along with the cells just above and below it and four
        // cells one step sideways at each of those heights. For example, base (8,3,8) with step 2
        // loses (8,3,8), (8,4,8), (8,2,8), (10,4,8) and so on, so paths can only reach a base
        // point through DropSegment's direct-arrival check.
        remove_edge.Add(new Vector3(0,0,0));

        remove_edge.Add(new Vector3(0,1,0));
        remove_edge.Add(new Vector3(0,-1,0));

        remove_edge.Add(new Vector3(1,1,0));
        remove_edge.Add(new Vector3(-1,1,0));
        remove_edge.Add(new Vector3(0,1,1));
        remove_edge.Add(new Vector3(0,1,-1));

        remove_edge.Add(new Vector3(1,-1,0));
        remove_edge.Add(new Vector3(-1,-1,0));
        remove_edge.Add(new Vector3(0,-1,1));
        remove_edge.Add(new Vector3(0,-1,-1));
        
        // The four flat moves travel 2 units along x or z.
        directions.Add(new Direction3(-2, 0, 0));
        directions.Add(new Direction3(2, 0, 0));
        directions.Add(new Direction3(0, 0, 2));
        directions.Add(new Direction3(0, 0, -2));
        
        // The eight sloped moves travel 2 horizontally and 1 vertically. DropSegment also reserves
        // cells for the ramp tile before taking one of them.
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
    /// Resets all generation state and sets working, so Update starts polling again. Only the
    /// server clears string_track; a client keeps its synced value.
    /// </summary>
    public void Cleanup()
    {
        path = null;
        segments = new List<MapSegment>();
        last_direction = null;
        split_id = -1;
        cross_id = -1;
        working = true;
        if (isServer)
        {
            string_track = "";
        }

        // Destroys every tile and marker placed under this transform.
        foreach (Transform child in transform) {
            Destroy(child.gameObject);
        }
    }
    /// <summary>
    /// On a client it can only load the synced track. On the server it starts the worker threads,
    /// and Update later collects the result.
    /// </summary>
    public void Generate()
    {
        Cleanup();
        if (!initialized)
        {
            Start();
        }
        int cur_time = (int)(DateTime.UtcNow - epochStart).TotalSeconds;
        seed = cur_time;
        
        

        // On the server Cleanup has just emptied string_track, so this returns false there. On a
        // client it loads whatever track has already been synced.
        if(LoadTrackFromString("")){
            // Generate Custom MAp
            Debug.Log("Spawning custom map");
            return;
        }
        else{
            Debug.Log("Could not load custom map");
        }

        Debug.Log("Race seed:" + seed);

        var _mm = FindObjectOfType<MasterManager>();
        if (_mm != null)
        {
            if (isServer)
            {
                raceType = _mm.raceType;
            }
        }

        UnityEngine.Random.InitState(seed);

        // Picks one of ten texture offsets (0, 0.1 … 0.9) from the seeded random sequence.
        material.mainTextureOffset = new Vector2(0, UnityEngine.Random.Range(0, 10) *0.1f);

        t_pool = new List<Thread>();
        r_pool = new List<RandomRaceTrackV3>();

        // Clients stop here with empty pools and never start threads.
        if (!isServer)
        {
            return;
        }
        
        for (int i = 0; i < threads; i++)
        {
            // Copied into a local so each lambda captures its own value; capturing the shared loop
            // variable i could give several threads the same seed.
            int local_seed = seed + i;
            var generator = new RandomRaceTrackV3();
            var thread = new Thread(() => generator.Generate(width, height, depth, step, points, scale,min_distance,local_seed,raceType));
            thread.Start();
            t_pool.Add(thread);
            r_pool.Add(generator);
        }
    }

    /// <summary>
    /// Single-threaded generator. It picks base points, carves paths between them through a
    /// free-cell map, and then lays tiles.
    /// </summary>
    private void GenerateOriginal()
    {
        path = null;
        segments = new List<MapSegment>();
        last_direction = null;
        split_id = -1;
        cross_id = -1;

        foreach (Transform child in transform) {
            Destroy(child.gameObject);
        }
        // Set up base points
        UnityEngine.Random.InitState(seed);

        List<Vector3> m_points = new List<Vector3>();
        // Candidate base cells stay 4 units inside the x and z edges and one level inside the y
        // edges.
        for(int x=4;x<width * step-4;x+=step)
        {
            for(int y=1;y<height-1;y++)
            {
                for(int z=4;z<depth * step-4;z+=step)
                {
                    m_points.Add(new Vector3(x,y,z));
                }
            }
        }

        List<MapSegment> points_segments = new List<MapSegment>();
        for (int i = 0; i < points; i++)
        {
            var point = m_points[UnityEngine.Random.Range(0,m_points.Count)];

            // The warning reports how many candidates remain before each base point is chosen.
            if (m_points.Count < 64)
            {
                Debug.LogWarning("Not enough possible locations for map generation. Increase map size, or decrease min distance");
            }else if (m_points.Count < 32)
            {
                Debug.LogError("Not enough possible locations for map generation. Increase map size, or decrease min distance");
            }
            
            Debug.Log("Possible starts");
            Debug.Log(m_points.Count);

            MapSegment ns = new MapSegment((int)point.x,(int)point.y,(int)point.z);
            points_segments.Add(ns);
            
            var go = Instantiate(piece[1]);
            go.name = "BASE:"+i;
            go.transform.parent = this.transform;
            ns.gameObject = go;


            go.transform.position = ns.ToVector() * scale;

            // No candidates are removed after the last base point, because none remain to be
            // chosen.
            if (i == points-1)
            {
                continue;
            }
            List<int> toRemove = new List<int>();

            // Drops candidates within min_distance*scale of the chosen point and every candidate
            // on the same y, so each base point ends up on its own height level.
            for (int p = 0; p < m_points.Count; p++)
            {
                if (Vector3.Distance(m_points[p], point) < (min_distance*scale))
                {
                    toRemove.Add(p);
                }
                else if (m_points[p].y == point.y)
                {
                    toRemove.Add(p);
                }
                
            }
            // Indices are removed from the highest down, so earlier removals do not shift the ones
            // still waiting.
            toRemove.Sort();

            for (int j = toRemove.Count - 1; j >= 0; j--) {
                m_points.RemoveAt(toRemove[j]);
            }
        }
        // Rebuilds the full grid as the map of free cells that paths may occupy.
        m_points = new List<Vector3>();
        for(int x=0;x<width*step;x+=step)
        {
            for(int y=0;y<height;y++)
            {
                for(int z=0;z<depth*step;z+=step)
                {
                    m_points.Add(new Vector3(x,y,z));
                }
            }
        }

        for (int i = 0; i < points; i++)
        {
            var seg = points_segments[i];
            foreach (var r in remove_edge)
            {
                m_points.Remove(seg.ToVector((int) r.x * step,(int) r.y,(int) r.z * step));
            }
        }
        // Each GeneratePath appends its end point and then the cells from next to the end back
        // toward the start, so running from the last pair down gives one chain: p[n-1], cells,
        // p[n-2], …, p[0].
        for (int i = points-1; i >0; i--)
        {
            GeneratePath(points_segments[i-1], points_segments[i],ref m_points);
        }
        // Mayhem adds a return branch from each base point to the previous one. split_id marks
        // where the second branch begins, and GeneratePath with save records the first junction as
        // cross_id.
        if (raceType == RaceType.mayhem)
        {
            for (int i = 0; i < points-1; i++)
            {
                if (i == 1)
                {
                    split_id = segments.Count;
                    Debug.Log("SPLIT:"+split_id);
                }

                GeneratePath(points_segments[i+1], points_segments[i],ref m_points, true);
            }
        }
        else
        {
            // Closes the loop from the last base point to the first. Because p[0] is already
            // stored, only the connecting cells are appended, and these wrap back to segments[0].
            GeneratePath(points_segments[points_segments.Count-1], points_segments[0],ref m_points);
        }

        if (generate_road)
        {
            GenerateCircuit();
        }
        // Builds the mayhem driving order by inserting the cross segment before split_id.
        if (raceType == RaceType.mayhem)
        {
            
            path = new List<MapSegment>();
            for (int i = 0; i < segments.Count; i++) {
                if (i == split_id)
                {
                    path.Add(segments[cross_id]);
                    
                }
                path.Add(segments[i]);
            }
        }
        else
        {
            path = segments;
        }
    }

    public string ExportMap()
    {
        return "";
    }

    public void ImportMap(string map)
    {
        
    }

    private int internal_index;
    /// <summary>
    /// Replaces the tile on segments[replace] with a variant of the given prefab, rotated about y
    /// and placed at the cell times scale.
    /// </summary>
    void ChangeTile(int replace,Roads prefab, float rotation, bool corner = false, int overwrite_index = -1)
    {
        // The variant cursor is shared by all calls and advances even for locked cells. It wraps
        // to 0 past the last variant; with three variants the indices go 1, 2, 0, 1 and so on.
        internal_index += 1;
        if (internal_index > parts[(int)prefab].data.Count-1)
        {
            internal_index = 0;
        }

        // A cell locked by a forced variant keeps its tile, so GenerateCircuit does not replace
        // loaded custom tiles.
        if (segments[replace].overwrite)
        {
            return;
        }
        

        // Forces that variant index and locks the cell against later changes.
        if (overwrite_index > -1)
        {
            internal_index = overwrite_index;
            segments[replace].overwrite = true;
        }
       
        Destroy(segments[replace].gameObject);
        var go = Instantiate(parts[(int) prefab].data[internal_index]);
        go.transform.parent = this.transform;
        go.transform.Rotate(0f,rotation,0f);
        // Uses the local position, while the markers from GenerateOriginal and GenerateObject set
        // world positions.
        go.transform.localPosition = segments[replace].ToVector() * scale;
        go.name = "ID:" + replace + " | Rot:" + rotation;
        go.transform.localScale = new Vector3(2f,2f,2f);
        segments[replace].gameObject = go;
        if (corner)
        {
            segments[replace].corner = true;
        }
    }

    /// <summary>
    /// Places a road prefab at position*scale in world space, rotated about y.
    /// </summary>
    private void GenerateObject(Roads prefab, Vector3 position, float rotation=0)
    {
        var go = Instantiate(road[(int) prefab]);
        go.transform.parent = this.transform;
        go.transform.Rotate(0f,rotation,0f);
        go.transform.position = position * scale;
    }

    /// <summary>
    /// Chooses each segment's tile from the positions of its previous and next segments, treating
    /// the list as a closed loop.
    /// </summary>
    void GenerateCircuit()
    {
        // Load road
        UnityEngine.Random.InitState(seed);

        for (int i = 0; i < segments.Count; i++)
        {
            

            Vector3 last;
            // Segment 0 uses the last segment as its predecessor, and the last segment uses
            // segment 0 as its successor.
            if (i == 0)
            {
                last = segments[segments.Count-1].ToVector();
            }
            else
            {
                last = segments[i-1].ToVector();
            }
                
            Vector3 current = segments[i].ToVector();
           
            Vector3 next;

            if (i == segments.Count - 1)
            {
                next = segments[0].ToVector();
            }
            else
            {
                next = segments[i+1].ToVector();
            }



            // In mayhem, the segment before the split and the split segment itself connect to the
            // cross segment instead of their list neighbours.
            if (i == split_id-1)
            {
                next = segments[cross_id].ToVector();
            }

            if (i == split_id)
            {
                last = segments[cross_id].ToVector();
            }
            
            // Parkour uses jump tiles where the path runs straight in x or z and rotated platforms
            // everywhere else, including at slopes.
            if (raceType == RaceType.parkour)
            {
                if (last.x == next.x) // Parallel to the X axis
                {
                    ChangeTile(i,Roads.jump,0f);
                }
                else if (last.z == next.z) // Parallel to the Z axis
                {
                    ChangeTile(i,Roads.jump,90f);
                }
                else if (((next.x < current.x) && (current.z > last.z)) || ((last.x < current.x) && (current.z > next.z)) ) //6,5
                {
                    ChangeTile(i,Roads.platform,-90f,true);
                }
                else if (((current.x < last.x) && (next.z > current.z)) || ((last.z > current.z) && (current.x < next.x)) ) // 5,12
                {
                    ChangeTile(i,Roads.platform,90f,true);
                }
                else if (((current.x < last.x) && (next.z < current.z)) || ((last.z < current.z) && (current.x < next.x)) ) // 10,12
                {
                    ChangeTile(i,Roads.platform,180f,true);
                }
                else
                {
                    ChangeTile(i,Roads.platform,0f,true);
                }
                continue;
            }

            // The junction always gets the cross tile at 0°.
            if (i == this.cross_id)
            {
                ChangeTile(i,Roads.cross,0f,true); 
                continue;
            }

            // Neighbours with the same x and y lie on one line along z, so this is a straight
            // piece at 0°.
            if (last.x == next.x && last.y == next.y) // Straight line in X orientation
            {
                ChangeTile(i,Roads.straight,0f);
                continue;
            }

            if (last.z == next.z && last.y == next.y) // Straight line in Z orientation
            {
                ChangeTile(i,Roads.straight,90f);
                continue;
            }

            // Flat corner. The four rotations are chosen by which side the previous and next cells
            // lie on relative to the current cell.
            if (last.y == next.y) // Straight line with a 90 degree turn
            {

                if (((next.x < current.x) && (current.z > last.z)) || ((last.x < current.x) && (current.z > next.z)) ) //6,5
                {
                    ChangeTile(i,Roads.corner,-90f,true);
                }
                else if (((current.x < last.x) && (next.z > current.z)) || ((last.z > current.z) && (current.x < next.x)) ) // 5,12
                {
                    ChangeTile(i,Roads.corner,90f,true);
                }
                else if (((current.x < last.x) && (next.z < current.z)) || ((last.z < current.z) && (current.x < next.x)) ) // 10,12
                {
                    ChangeTile(i,Roads.corner,180f,true);
                }
                else
                {
                    ChangeTile(i,Roads.corner,0f,true);
                }

                continue;
            }

            // Both neighbours are at different heights from this cell, so it is the middle of a
            // slope. The rotation depends on whether height rises or falls along x or z.
            if (last.y != current.y && next.y != current.y) // Ramp up / down with a 90 degree turn
            {
                if (last.z == next.z)
                {
                    if (((last.x > next.x) && (last.y < next.y)) || ((last.x < next.x) && (last.y > next.y)))
                    {
                        ChangeTile(i,Roads.ramp,-90f);
                    }
                    else
                    {
                       
                        ChangeTile(i,Roads.ramp,90f);
                    }
                    
                }

                if (last.x == next.x)
                {
                    if (((last.z > next.z) && (last.y < next.y)) || ((last.z < next.z) && (last.y > next.y)))
                    {
                        ChangeTile(i,Roads.ramp,180f);
                    }
                    else
                    {
                        ChangeTile(i,Roads.ramp,0f);
                    }
                }
            }
            else if (last.x != next.x && last.z != next.z) // Straight line with a 90 degree turn
            {
                if (((next.x < current.x) && (current.z > last.z)) || ((last.x < current.x) && (current.z > next.z)) ) //6,5
                {
                    ChangeTile(i,Roads.corner,-90f,true);
                }
                else if (((current.x < last.x) && (next.z > current.z)) || ((last.z > current.z) && (current.x < next.x)) ) // 5,12
                {
                    ChangeTile(i,Roads.corner,90f,true);
                }
                else if (((current.x < last.x) && (next.z < current.z)) || ((last.z < current.z) && (current.x < next.x)) ) // 10,12
                {
                    ChangeTile(i,Roads.corner,180f,true);
                }
                else
                {
                    ChangeTile(i,Roads.corner,0f,true);
                }
                continue;
            }
                else
                {
                    // Here exactly one neighbour differs in height. A higher neighbour gives a
                    // ramp on this lower cell; a lower neighbour gives a straight at the top of
                    // the ramp.
                    if (!(last.y < current.y || next.y < current.y) || last.y > current.y || next.y > current.y)
                    {
                        if (last.z == next.z)
                        {
                            if (((last.x > next.x) && (last.y < next.y)) || ((last.x < next.x) && (last.y > next.y)))
                            {
                                ChangeTile(i,Roads.ramp,-90f);
                            }
                            else
                            {
                       
                                ChangeTile(i,Roads.ramp,90f);
                            }
                    
                        }

                        if (last.x == next.x)
                        {
                            if (((last.z > next.z) && (last.y < next.y)) || ((last.z < next.z) && (last.y > next.y)))
                            {
                                ChangeTile(i,Roads.ramp,180f);
                            }
                            else
                            {
                                ChangeTile(i,Roads.ramp,0f);
                            }
                        }
                    }
                    else
                    {
                        if (last.z == next.z)
                        {
                            ChangeTile(i,Roads.straight,90f);
                        }

                        if (last.x == next.x)
                        {
                            ChangeTile(i,Roads.straight,0f);
                        }
                        continue;
                    }
                    
                }
        }
        path = segments;
        // In mayhem the cross segment comes again just before the split, so path follows the
        // branch.
        if (split_id > -1)
        {
            path = new List<MapSegment>(segments);
            path.Insert(split_id, segments[cross_id]);
        }
    }

    /// <summary>
    /// Carves a path from start to end through the free map and appends its cells to segments. The
    /// start cell itself is not appended.
    /// </summary>
    private void GeneratePath(MapSegment start, MapSegment end, ref List<Vector3> m_points, bool save=false)
    {
        // Records the first existing index of start as the junction; after cross_id is set, later
        // calls leave it unchanged.
        if (save)
        {
            for (int i = 0; i < segments.Count; i++)
            {
                if (segments[i] == start)
                {
                    if (cross_id == -1)
                    {
                        cross_id = i;
                        break;
                    }
                    
                }
            }
        }

        // A base point already stored from an earlier path is not added again, so closing paths
        // reuse it.
        if (!segments.Contains(end))
        {
            end.gameObject.name += " | " +segments.Count+" : "+ end.ToVector();
            segments.Add(end);
        }
        int start_time = (int)(DateTime.UtcNow - epochStart).TotalSeconds;


        // The current time in seconds is passed as round, so the time limit applies per
        // GeneratePath call.
        DropSegment(start.ToVector(), ref m_points, end.ToVector(), start.ToVector(), start_time);
        
        var end_time = (int)(DateTime.UtcNow - epochStart).TotalSeconds;

        Debug.Log("Generating path took: " + (end_time-start_time) + " seconds");
    }

    private bool Contains(List<Vector3> list, Vector3 point)
    {
        foreach (Vector3 item in list)
        {
            if (item.x == point.x && item.y == point.y && item.z == point.z)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Depth-first search from tl toward end that tries directions in sorted order. It returns true
    /// once end is one step away; as the recursion returns, each level appends the cell it stepped
    /// into, so cells go into segments from the end backward.
    /// </summary>
    private bool DropSegment(Vector3 tl, ref List<Vector3> map, Vector3 end, Vector3 start, int round = 0)
    {
        // For example, with round 1000 and time_limit 10, this throws once the clock passes 1010
        // seconds, which aborts the whole generation.
        if (round+time_limit < (int)(DateTime.UtcNow - epochStart).TotalSeconds)
        {
            Debug.LogError("Could not generate map");
            throw new Exception();
        }

        // The shared directions list is copied so that sorting by the comparer built from tl and
        // end does not reorder it.
        var sorter = new Extension.SortByDistance3(tl, end);
        var _directions = new List<Direction3>(directions);
        _directions.Sort(sorter);

        foreach (var direction in _directions)
        {
            // Arrival is checked before the free-map test, because base cells are removed from the
            // map.
            if ((tl + direction.ToVector()) == end)
            {
                return true;
            }
            
            // Paths must leave the start cell on a flat move.
            if (tl == start && direction.y != 0)
            {
                continue;
            }

            if (tl == end && direction.y != 0)
            {
                continue;
            }

            // Only free cells are entered. The bend rules that follow forbid sloped turns,
            // reversing slope and starting a slope right after a flat turn.
            if (Contains(map, tl + direction.ToVector()))
            {
                if (last_direction != null)
                {
                    if (!(last_direction.y == 0 || (last_direction.x == direction.x && last_direction.z == direction.z)))
                    {
                        continue; // No bends that are 90 degrees up/down 
                    }

                    if (last_direction.y != 0 && last_direction.y == -direction.y)
                    {
                        continue; // Going down > Going Up or vise versa
                    }

                    if (last_direction.y == 0 && direction.y != 0)
                    {
                        if (!(last_direction.x == direction.x && last_direction.z == direction.z))
                        {
                            continue; // Dont allow up/down to start after a 90 degree bend
                        }
                        
                    }
                }

                // Records every cell claimed by this step so a failed branch can return them all
                // to the map.
                List<Vector3> update_points = new List<Vector3>();

                update_points.Add(tl + direction.ToVector());
                map.Remove(tl + direction.ToVector());
                // For a move from (4,2,4) by (2,1,0), the ramp cells are (6,2,4) and (6,4,4), and
                // both must still be free.
                if (direction.y != 0) // CHeck up or down ramp to see if there is enough room for the ramp prefab
                {
                    var ramp1 = new Vector3(tl.x + direction.x, tl.y, tl.z + direction.z);
                    var ramp2 = new Vector3(tl.x + direction.x, tl.y + (direction.y*2), tl.z + direction.z);
                    if (!Contains(map, ramp1) || !Contains(map, ramp2))
                    {
                        // The target cell was already removed above, so it is put back.
                        map.Add(tl + direction.ToVector());
                        continue;
                    }

                    update_points.Add(ramp1);
                    map.Remove(ramp1);
                    update_points.Add(ramp2);
                    map.Remove(ramp2);
                }

                

                // last_direction is set before recursing so the next level applies the bend rules;
                // it is restored only when this branch fails.
                Direction3 old_direction = last_direction;
                last_direction = direction;
                // round is passed unchanged, so the timeout is measured from the original start
                // time.
                if (!DropSegment(tl + direction.ToVector(), ref map, end, start, round))
                {
                    foreach (var item in update_points)
                    {
                        map.Add(item);
                    }
                    last_direction = old_direction;
                    continue;
                }
                // Placed only on success, so markers never exist for abandoned branches.
                var go = Instantiate(piece[0]);
                go.name = segments.Count+ " : " + tl + " : " + direction.ToVector() + " : " + start + " : " + end;
                go.transform.parent = this.transform;

                if (direction.y > 0)
                {
                    tl = tl + direction.ToVector();
                    go.transform.position = tl * scale;
                    var nm = new MapSegment((int)tl.x,(int)tl.y, (int)tl.z);
                    nm.gameObject = go;
                    segments.Add(nm);
                }
                else 
                {
                    tl += direction.ToVector();
                    go.transform.position = tl * scale;
                    var nm = new MapSegment((int)tl.x,(int)tl.y, (int)tl.z);
                    nm.gameObject = go;
                    segments.Add(nm);
                }
                return true;
            }
        }
        return false;
    }

    private bool working = true;
    private string private_track = "";
    /// <summary>
    /// Server: while working, it waits for the first finished worker and turns its result into
    /// tiles and string_track. Client: it loads the synced track once, then again whenever it
    /// changes.
    /// </summary>
    void Update()
    {   
        if (working)
        {
            if (isServer)
            {
                // Null until the server has run Generate.
                if (t_pool == null)
                {
                    return;
                }

                // The first finished thread in index order wins; the remaining threads are aborted
                // below.
                for (int i = 0; i < t_pool.Count; i++)
                {
                    if (t_pool[i] != null)
                    {
                        if (!t_pool[i].IsAlive)
                        {   
                            path = r_pool[i].path;
                            segments = r_pool[i].segments;
                            cross_id = r_pool[i].cross_id;
                            split_id = r_pool[i].split_id;
                            // Builds {"segments" : [[x,y,z,c],…],"overwrite" : [],"cross_id" :
                            // n,"split_id" : n}, which LoadTrackFromString reads back.
                            string_track = this.string_track + "{\"segments\" : [";
                            foreach (var segment in segments) {
                                string_track = this.string_track + segment.ToString() + ",";
                            }
                            // Removes the comma after the last segment before closing the array.
                            string_track = string_track.Remove(string_track.Length-1,1) +"],";

                            string_track = this.string_track + "\"overwrite\" : [],";

                            string_track = this.string_track + "\"cross_id\" : " + cross_id + ",";
                            string_track = this.string_track + "\"split_id\" : " + split_id +"}";
                            
                            // Clears any earlier objects before GenerateCircuit lays the tiles for
                            // the new segments.
                            foreach (Transform child in transform) {
                                Destroy(child.gameObject);
                            }

                            if (generate_road)
                            {
                                GenerateCircuit();
                            }

                            working = false;
                            
                            break;
                        }
                    }
                }

                // Runs only after a result was taken, so threads still working on other seeds are
                // stopped.
                if (!working)
                {
                    for (int i = 0; i < threads; i++)
                    {
                        if (t_pool[i].IsAlive)
                        {
                            t_pool[i].Abort();
                        }
                    }
                }
                else
                {
                    return;
                }
                
            }
            else
            {
                // Client
                LoadTrackFromString("");
                // On a client, this first load is attempted once even if string_track is still
                // empty.
                working = false;
            }
        }else if (isClient && !isServer && private_track != string_track)
        {
            // private_track holds the last string loaded, so a changed sync triggers exactly one
            // rebuild.
            LoadTrackFromString("");
        }
    }

    /// <summary>
    /// Loads a track from input, or from the current string_track when input is empty. It returns
    /// true only if there was a non-empty string to load.
    /// </summary>
    private bool LoadTrackFromString(string input="")
    {
        bool custom = false;
        if (input != "")
        {
            string_track = input;
        }
        Debug.Log(string_track);
        if (string_track != "")
        {
            custom = true;
        
            foreach (Transform child in transform) {
                Destroy(child.gameObject);
            }
            // Parses the format written in Update, using SimpleJSON's numeric conversions for the
            // ids and coordinates.
            var data = SimpleJSON.JSON.Parse(string_track);
            segments = new List<MapSegment>();
            cross_id = data["cross_id"];
            split_id = data["split_id"];

            foreach (var p in data["segments"])
            {
                // Only x, y and z are read back; the corner flag is rebuilt by the tile choices.
                segments.Add(new MapSegment(p.Value[0],p.Value[1],p.Value[2]));
            }

            // Each overwrite entry is [index, road type, rotation, variant]. Applying these before
            // GenerateCircuit locks those cells, so the circuit pass keeps their tiles.
            foreach (var p in data["overwrite"])
            {
                if (isServer)
                {
                    this.custom = custom;
                }

                ChangeTile(p.Value[0],(Roads)(int)p.Value[1],p.Value[2],false,p.Value[3]);
            }

            if (generate_road)
            {
                GenerateCircuit();
            }
        }

        // Recorded even when empty, so Update's change check compares against what was last
        // attempted.
        private_track = string_track;
        return custom;
    }
}
