/*
 * Simulates a hanging wire as a chain of Verlet points between two anchor transforms, renders it
 * as a mesh, and spawns one touch point per joint. CreateLine, run from Awake, lays out the
 * points, builds the touch points and pins, and sizes the vertex array and triangle layout once;
 * after that only vertex positions and bounds change. Each UpdatePhysics applies gravity, stick
 * constraints, damped inertia and pin snapping, then trades positions with the touch points: free
 * ones follow the wire and held ones drag it. UpdateLineVerts then rewrites the vertices, either
 * from Update when SelfManaged is set or from an owner calling UpdateRope.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using App.Game.Triggers;
using IxneTro;
using PelneTra;

namespace App.Game.Actions.Concrete
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class PigeonWireDrawer : MonoBehaviour
    {
        /// <summary>
        /// Joint count, which is also the touch point count, since both arrays are indexed by
        /// joint.
        /// </summary>
        [SerializeField, Range(2f, 100f)]
        protected int RopeJoints = 20;

        /// <summary>
        /// Number of rim vertices around each joint's disc.
        /// </summary>
        [SerializeField, Range(16f, 50f)]
        protected int CircleFidelity = 10;

        [SerializeField, Range(0.01f, 10f)]
        protected float Thickness = 0.01f;

        [SerializeField]
        protected Transform StartAnchor;

        [SerializeField]
        protected Transform EndAnchor;

        [SerializeField]
        protected Material Material;

        [SerializeField]
        protected bool SelfManaged = true;

        /// <summary>
        /// Added to every unpinned point once per physics step, not scaled by Time.deltaTime.
        /// </summary>
        [SerializeField]
        protected float Gravity = -0.0025f;

        /// <summary>
        /// Rest length that each segment is pulled toward.
        /// </summary>
        [SerializeField, Range(0.01f, 10f)]
        protected float  Slack = 0.01f;

        /// <summary>
        /// Half of this fraction of a segment's length error is applied to each free end per step.
        /// </summary>
        [SerializeField, Range(0.01f, 2f)]
        protected float  Stiffness = 1.2f;

        /// <summary>
        /// Share of each point's velocity removed per step; 0.8 keeps 20 percent.
        /// </summary>
        [SerializeField, Range(0.01f, 1f)]
        protected float  Damping = 0.8f;

        [SerializeField, Range(0, 10)]
        protected int NumberOfPigeons;

        protected Vector2[] LinePoints { get; set; }
        protected Vector3[] LineVerts { get; set; }
        protected Mesh Mesh { get; set; }
        /// <summary>
        /// Keyed by joint index. CurrentPositions is the working state and PreviousPositions holds
        /// the last step's committed points for the Verlet velocity.
        /// </summary>
        protected Dictionary<int, Vector2> CurrentPositions { get; set; }
        protected Dictionary<int, Vector2> PreviousPositions { get; set; }
        /// <summary>
        /// Maps a joint index to the anchor it snaps to; CreateLine pins only index 0 and the last
        /// index.
        /// </summary>
        protected Dictionary<int, Transform> Pins { get; set; }
        protected PigeonWireTouchPoint[] TouchPoints { get; set; }
        protected PigeonOnWire[] Pigeons { get; set; }

        [NonSerialized]
        protected AudioSource m_AudioSource;
        protected AudioSource AudioSource {
            get {
                m_AudioSource = m_AudioSource ?? this.GetComponent<AudioSource>();
                return m_AudioSource;
            }
        }

        [NonSerialized]
        protected PigeonsOnWireController m_PigeonsController;
        protected PigeonsOnWireController PigeonsController {
            get {
                m_PigeonsController = m_PigeonsController ?? this.GetComponentInChildren<PigeonsOnWireController>();
                return m_PigeonsController;
            }
        }

        public bool IsBeingTouched { get; set; }

        protected void Awake()
        {
            if (this.StartAnchor == null || this.EndAnchor == null)
            {
                // Without both anchors the component disables itself, so Update never runs and no
                // mesh is built.
                Debug.Log("Rope needs to be Anchored by a Start Transform and End Transform to be created!");
                this.enabled = false;
                return;
            }

            this.CreateLine();
        }

        protected void Update()
        {
            if (this.SelfManaged)
            {
                this.UpdatePhysics();
                this.UpdateLineVerts();
            }
        }

        public void UpdateRope()
        {
            this.UpdatePhysics();
            this.UpdateLineVerts();
        }

        /// <summary>
        /// Initializes the LineVerts verticy array, the LinePoints array for anchor positions, and builds the mesh
        /// </summary>
        protected void CreateLine()
        {
            this.LinePoints = new Vector2[this.RopeJoints];

            this.CurrentPositions = new Dictionary<int, Vector2>();
            this.PreviousPositions = new Dictionary<int, Vector2>();

            for (int i = 0; i < this.LinePoints.Length; i++)
            {
                // Example: with 20 joints, point i sits at i/19 of the way between the anchors in
                // x and y, so the ends land exactly on them.
                this.LinePoints[i] = Vector2.Lerp(this.StartAnchor.position, this.EndAnchor.position, (float)i / (this.LinePoints.Length - 1));
                this.CurrentPositions[i] = this.LinePoints[i];
                this.PreviousPositions[i] = this.CurrentPositions[i];
            }

            // Create touch points
            
            // Create an empty game object as parent
            var touchPointsContainer = new GameObject().transform;

            touchPointsContainer.name = "TouchPoints";
            touchPointsContainer.parent = this.transform;

            // One touch point per joint at the same index, parented under a TouchPoints child;
            // PigeonsOnWireController and PigeonOnWire find them through this hierarchy.
            this.TouchPoints = new PigeonWireTouchPoint[this.RopeJoints];
            for (int i=0; i<this.TouchPoints.Length; i++)
            {
                var touchPointObject = new GameObject();

                touchPointObject.transform.position = this.CurrentPositions[i];
                touchPointObject.transform.parent = touchPointsContainer;
                touchPointObject.name = "TouchPoint" + i;

                // Add Collider
                var collider = touchPointObject.AddComponent<SphereCollider>();
                collider.isTrigger = true;
                collider.radius = 0.3f;

                // Add TouchTrigger
                var touchTrigger = touchPointObject.AddComponent<TouchTrigger>();
                touchTrigger.SwallowTouches = true;

                // The end touch points cannot be grabbed, since their joints are pinned to the
                // anchors.
                if (i == 0 || i == this.TouchPoints.Length - 1)
                    touchTrigger.enabled = false;

                // Add PigeonWireTouchPoint
                this.TouchPoints[i] = touchPointObject.AddComponent<PigeonWireTouchPoint>();
            }

            this.Pins = new Dictionary<int, Transform>();
            this.Pins[0] = this.StartAnchor;
            this.Pins[this.LinePoints.Length - 1] = this.EndAnchor;

            // each segment is 4 points, each 'end' is the number of points on each end around the circle fidelity
            int vertexCount = (this.LinePoints.Length - 1) * 4 + this.LinePoints.Length * (this.CircleFidelity + 1);
            this.LineVerts = new Vector3[vertexCount];

            this.Mesh = this.CreateLineMesh(this.LinePoints.Length);
            this.GetComponent<MeshFilter>().sharedMesh = this.Mesh;
            this.GetComponent<MeshRenderer>().material = this.Material;
            // Running a step now replaces the placeholder vertices from CreateLineMesh with real
            // positions before the first frame.
            this.UpdatePhysics();
            this.UpdateLineVerts();
        }

        protected Mesh CreateLineMesh(int linePointCount)
        {
            var mesh = new Mesh();

            int idx = 0;
            int triIdx = 0;
            int rectTriArrayLen = 6 * (this.LineVerts.Length - 1);
            int capTriArrayLen = 3 * this.CircleFidelity * linePointCount;
            int[] tris = new int[rectTriArrayLen + capTriArrayLen];

            for (int i = 0; i < linePointCount-1; i++)
            {
                // Placeholder corners; only the index pattern matters here, because
                // UpdateLineVerts overwrites the positions. The quad's two triangles use corners
                // (0,1,2) and (2,3,1), which match the order UpdateLineVerts writes: start left,
                // start right, end left, end right.
                this.LineVerts[idx] = new Vector3(-1f, i, 0f);
                this.LineVerts[idx + 1] = new Vector3(1f, i, 0f);
                this.LineVerts[idx + 2] = new Vector3(-1f, i + 1, 0f);
                this.LineVerts[idx + 3] = new Vector3(1f, i + 1, 0f);

                // Set up indexs
                tris[triIdx + 0] = idx + 0;
                tris[triIdx + 1] = idx + 1;
                tris[triIdx + 2] = idx + 2;

                tris[triIdx + 3] = idx + 2;
                tris[triIdx + 4] = idx + 3;
                tris[triIdx + 5] = idx + 1;

                idx += 4;
                triIdx += 6;
            }

            for (int i = 0; i < linePointCount; i++)
            {
                int centerPointIndex = idx;
                int vertIdx = centerPointIndex;

                // Add center point
                LineVerts[vertIdx] = LinePoints[i];
                vertIdx++;

                // Create points on terminators
                for (int j = 0; j < this.CircleFidelity; j++)
                {
                    var pos2D = Vector2.zero;
                    // Rim vertex j sits at j/CircleFidelity of a full turn, with sine for x and
                    // cosine for y, starting at the top and going clockwise. Example: fidelity 4
                    // gives offsets (0,1), (1,0), (0,-1) and (-1,0), each times Thickness.
                    var angleRad = (((float)j / this.CircleFidelity) * 360f) * Mathf.Deg2Rad;

                    pos2D.x = Mathf.Sin(angleRad);
                    pos2D.y = Mathf.Cos(angleRad);

                    LineVerts[vertIdx] = LinePoints[i] + (pos2D * Thickness);
                    vertIdx ++;
                }

                // Wire the triangles
                for (int j = 0; j < this.CircleFidelity; j++)
                {
                    tris[triIdx] = centerPointIndex;
                    tris[triIdx+1] = centerPointIndex + j + 1;

                    // The last fan triangle closes back to the first rim vertex.
                    if (j == (this.CircleFidelity - 1))
                        tris[triIdx+2] = centerPointIndex +1;
                    else
                        tris[triIdx+2] = centerPointIndex + j + 2;

                    triIdx+= 3;
                }

                idx += this.CircleFidelity + 1;
            }

            mesh.vertices = LineVerts;
            mesh.triangles = tris;
            mesh.Optimize();
            mesh.RecalculateBounds();

            return mesh;
        }

        /// <summary>
        /// Updates the mesh verts to the new linepoint positions and adjusts the bounding box
        /// </summary>
        protected void UpdateLineVerts()
        {
            int idx = 0;
            for (int i = 0; i < this.LinePoints.Length-1 ; i++)
            {
                var startPoint = this.LinePoints[i];
                var endPoint = this.LinePoints[i + 1];

                var dir = endPoint - startPoint;

                // (-dir.y, dir.x) is dir turned a quarter turn counterclockwise. Example: segment
                // (0,0) to (1,0) with Thickness t gives corners (0,t), (0,-t), (1,t) and (1,-t).
                // Coincident points give a zero normal and a flat quad.
                this.LineVerts[idx] = startPoint + new Vector2(-dir.y, dir.x).normalized * this.Thickness;
                this.LineVerts[idx + 1] = startPoint + new Vector2(dir.y, -dir.x).normalized * this.Thickness;

                this.LineVerts[idx + 2] = this.LinePoints[i + 1] + new Vector2(-dir.y, dir.x).normalized * this.Thickness;
                this.LineVerts[idx + 3] = this.LinePoints[i + 1] + new Vector2(dir.y, -dir.x).normalized * this.Thickness;

                idx += 4;
            }

            // The same center-then-rim order as CreateLineMesh keeps the triangle indices valid.
            for (int i = 0; i < this.LinePoints.Length; i++)
            {
                // Move points
                this.LineVerts[idx] = this.LinePoints[i];
                idx ++;

                for (int j = 0; j < this.CircleFidelity; j++)
                {
                    var pos2D = Vector2.zero;
                    var angleRad = (((float)j / this.CircleFidelity) * 360f) * Mathf.Deg2Rad;

                    pos2D.x = Mathf.Sin(angleRad);
                    pos2D.y = Mathf.Cos(angleRad);

                    this.LineVerts[idx] = this.LinePoints[i] + (pos2D * Thickness);
                    idx ++;
                }
            }

            this.Mesh.vertices = this.LineVerts;
            this.Mesh.bounds = this.CalculateMeshBounds();
        }

        protected Bounds CalculateMeshBounds()
        {
            var minX = float.PositiveInfinity;
            var minY = float.PositiveInfinity;
            var maxX = float.NegativeInfinity;
            var maxY = float.NegativeInfinity;

            for (int i = 0; i < this.LinePoints.Length; i++)
            {
                if (this.LinePoints[i].x < minX)
                    minX = this.LinePoints[i].x;
                if (this.LinePoints[i].y < minY)
                    minY = this.LinePoints[i].y;

                if (this.LinePoints[i].x > maxX)
                    maxX = this.LinePoints[i].x;

                if (this.LinePoints[i].y > maxY)
                    maxY = this.LinePoints[i].y;
            }

            minX -= Thickness;
            minY -= Thickness;

            // After the minimum is padded, maxX and maxY are reused as width and height. Example:
            // x from 0 to 4 with Thickness 0.01 gives a minimum of -0.01, a width of 4.02 and a
            // center of 2.0.
            maxX = maxX - minX + Thickness;
            maxY = maxY - minY + Thickness;

            return new Bounds(new Vector3(minX + maxX * 0.5f, minY + maxY * 0.5f, 0f), new Vector3(maxX, maxY, 0.01f));
        }

        /// <summary>
        /// Updates the Point Positions based on gravity and the Stick Constraints
        /// </summary>
        protected void UpdatePhysics()
        {
            int len = this.LinePoints.Length;

            // Gravity comes first, then constraints, then inertia; pinned points skip gravity.
            for (int i = 0; i < len; i++)
            {
                if (!Pins.ContainsKey(i))
                    CurrentPositions[i] += Vector2.up * Gravity;
            }

            // One pass over the segments in order, so each segment sees ends already moved by the
            // previous one.
            for (int i = 0; i < len - 1; i++)
            {
                var positionA = CurrentPositions[i];
                var positionB = CurrentPositions[i + 1];

                bool pinnedA = false;
                bool pinnedB = false;

                if (Pins.ContainsKey(i))
                {
                    CurrentPositions[i] = Pins[i].position;
                    pinnedA = true;
                }
                if (Pins.ContainsKey(i + 1))
                {
                    CurrentPositions[i+1] = Pins[i+1].position;
                    pinnedB = true;
                }

                // Happens only with two joints, where neither end is free to move.
                if (pinnedA && pinnedB) continue;

                var dist = Vector2.Distance(positionA, positionB);
                var stiff = 0.5f * Stiffness;
                // err is the relative length error. Example: Slack 0.01, dist 0.5 and Stiffness
                // 1.2 give err -0.98 and stiff 0.6, so each free end moves 0.588 of the gap toward
                // the other.
                var err = (Slack - dist) / dist;
                var change = (positionA - positionB);

                if (!pinnedA)
                    CurrentPositions[i] += new Vector2(change.x * stiff * err, change.y * stiff * err);
                if (!pinnedB)
                    CurrentPositions[i + 1] -= new Vector2(change.x * stiff * err, change.y * stiff * err);
            }

            for (int i = 0; i < len; i++)
            {
                if (Pins.ContainsKey(i))
                    CurrentPositions[i] = Pins[i].position;
                else
                {
                    // Verlet inertia: the motion since the last step, reduced by Damping, is
                    // carried forward.
                    Vector2 velocity = CurrentPositions[i] - PreviousPositions[i];
                    velocity *= (1f - Damping);
                    CurrentPositions[i] += velocity;
                }
                
                // LinePoints takes this step's result, and its old value becomes the previous
                // position.
                PreviousPositions[i] = LinePoints[i];
                LinePoints[i] = CurrentPositions[i];
            }

            // Touch points and joints share indices. A held touch point overrides its joint, so a
            // drag pulls the wire and the constraints spread the pull over later steps.
            for (int i=0; i<this.TouchPoints.Length; i ++)
            {
                if (this.TouchPoints[i].IsBeingTouched == false)
                {
                    // Pull the touch point along with the wire
                    this.TouchPoints[i].Transform.position = this.CurrentPositions[i];
                }
                else
                {
                    // Follow the touch point and update the wire
                    this.CurrentPositions[i] = this.TouchPoints[i].Transform.position;
                    this.LinePoints[i] = this.CurrentPositions[i];
                }
            }
        }

        /// <summary>
        /// Called by a touch point dragged past its limit. Plays the AudioSource on this object and
        /// makes the controller found among its children send the pigeons off.
        /// </summary>
        public void StretchedPassedLimit()
        {
            // Push a whole bunch of pigeons off the wire
            this.AudioSource.Play();
            this.PigeonsController.MakePigeonsFlyAway();
        }
    }
}
