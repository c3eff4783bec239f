using System;
using System.Collections.Generic;
using System.Linq;
using galvaVex.Physics.Analysis;
using galvaVex.Physics.Model;
using Jitter2;
using Jitter2.Collision;
using Jitter2.Collision.Shapes;
using Jitter2.Dynamics;
using Jitter2.LinearMath;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using RigidBody = Jitter2.Dynamics.RigidBody;

namespace galvaVex.Physics.Solvers
{
    /// <summary>
    /// Solves a scene of several bodies in one Jitter 2 world. Each root becomes one
    /// rigid body built from its own mesh, placed at its centre of mass, so its tilt can
    /// be read straight off the body's orientation. Free bodies are dropped onto a ground
    /// slab and the world is stepped until everything rests or the time runs out.
    /// </summary>
    public static partial class MultiBodySolver
    {
        // ---------------------------------------------------------------- unit policy

        public const double MM_PER_ENGINE_UNIT = 10.0;

        // Simulated time that must pass before rest may end the run.
        private const double MIN_SECONDS = 0.2;

        // One window of unbroken rest ends the run.
        private const double REST_WINDOW = 0.25;

        // Angular speed below which a body counts as not spinning.
        private const float REST_SPIN = 0.01f;

        // Two emissions closer in time than this are the same frame.
        private const double TIME_EPSILON = 1e-9;

        // Fraction of the scene diagonal a body's centre must travel to count as moved.
        private const double MOVED_RATIO = 1e-4;

        // Release angle, in degrees, used when a body brings none of its own.
        private const double RELEASE_ANGLE_FALLBACK = 10.0;

        // A fixed body with more triangles than this keeps its hull instead of its faces.
        private const int MAX_STATIC_TRIANGLES = 20000;

        // The ground scales with the scene, within these bounds.
        private const double GROUND_SCENE_FACTOR = 40;
        private const double GROUND_MIN_SIZE = 1000;
        private const double GROUND_MAX_SIZE = 100000;

        // Fraction of linear and angular motion removed per second.
        private const double LINEAR_DAMPING_PER_SECOND = 0.21356;
        private const double ANGULAR_DAMPING_PER_SECOND = 0.45197;

        /// <summary>
        /// Solves a whole scene at once and returns one trajectory per body, in input
        /// order, in Rhino model units.
        /// </summary>
        public static List<TippingTrajectory> Solve(RhinoDoc p_doc, IList<BodyResult> v_bodies, Plane p_ground,
                                                    MultiBodyOptions p_options, IList<List<ExternalLoad>> v_loads = null,
                                                    Action<double, double> p_progress = null, Func<bool> p_cancel = null)
        {
            p_options = p_options ?? new MultiBodyOptions();
            List<TippingTrajectory> v_trajectories = new List<TippingTrajectory>();
            if (v_bodies == null || v_bodies.Count == 0)
            {
                return v_trajectories;
            }

            // Engine length per model length. For a document in metres, 1000 mm per metre over 10
            // mm per engine unit gives 100, so one metre becomes 100 engine units.
            double f_scale = RhinoMath.UnitScale(p_doc.ModelUnitSystem, UnitSystem.Millimeters) / MM_PER_ENGINE_UNIT;
            // A zero, negative or NaN scale would break every later conversion, so it falls back
            // to one engine unit per model unit.
            if (!(f_scale > 0))
            {
                f_scale = 1.0;
            }

            World v_world = new World();
            // Rest is judged in Integrate over a window, not by the engine.
            v_world.AllowDeactivation = false;
            v_world.SubstepCount = p_options.Substeps;
            // The second item of the pair stays at 4 whatever the options ask for; only the first
            // follows SolverIterations.
            v_world.SolverIterations = (p_options.SolverIterations, 4);
            v_world.SolveMode = p_options.Deterministic ? SolveMode.Deterministic : SolveMode.Regular;
            // Gravity is given per model unit and scaled like any length. In metres with 9.80665
            // this gives -980.665 engine units per second squared along Z.
            v_world.Gravity = new Jitter2.LinearMath.JVector(0f, 0f, (float)(-p_options.Gravity * f_scale));

            // The ground is sized from the scene box before any body exists, so it does not depend
            // on which bodies later fail to build.
            AddGround(v_world, p_ground, f_scale, SceneBox(v_bodies));

            // Converts newtons into engine force units using the same ratio as gravity. In metres
            // with standard gravity the factor is 100.
            double f_newtonToEngine = p_options.Gravity * f_scale / 9.80665;
            List<Track> v_tracks = new List<Track>();
            List<Track> v_slots = new List<Track>();
            for (int n = 0; n < v_bodies.Count; n++)
            {
                Track v_track = AddBody(v_world, v_bodies[n], p_ground, f_scale);
                v_slots.Add(v_track);
                if (v_track == null)
                {
                    // A body with no usable mesh gets no track; its slot keeps an empty trajectory,
                    // so the result still lines up index for index with the input bodies.
                    continue;
                }
                // The loads list may be shorter than the body list; bodies past its end simply get
                // no loads.
                if (v_loads != null && n < v_loads.Count)
                {
                    AddLoads(v_track, v_loads[n], v_bodies[n], f_scale, f_newtonToEngine);
                }
                v_tracks.Add(v_track);
            }
            if (v_tracks.Count == 0)
            {
                // No simulation runs and the returned list is empty even though bodies were given.
                v_world.Dispose();
                return v_trajectories;
            }

            (float f_linearDamping, float f_angularDamping) v_damping = DampingFor(p_options.TimeStep);
            foreach (Track v_track in v_tracks)
            {
                v_track.Body.Damping = v_damping;
            }
            // The tolerance is compared in engine units; the drop is recorded in model units.
            DropToGround(v_tracks, p_doc.ModelAbsoluteTolerance * f_scale, f_scale);

            // The box is taken again from the original geometry, unaffected by the drop, so the
            // threshold uses the pre-drop scene.
            BoundingBox v_scene = SceneBox(v_bodies);
            // Example: a 2 m scene diagonal gives a moved threshold of 0.0002 m. An invalid box
            // gives 0, so any motion counts.
            double f_movedThreshold = ((v_scene.IsValid ? v_scene.Diagonal.Length : 0) * MOVED_RATIO);
            foreach (Track v_track in v_tracks)
            {
                v_track.MovedThreshold = f_movedThreshold;
            }

            Integrate(v_world, v_tracks, p_options, f_scale, p_progress, p_cancel);
            v_world.Dispose();

            foreach (Track v_track in v_slots)
            {
                v_trajectories.Add(v_track != null ? v_track.Trajectory : new TippingTrajectory());
            }
            return v_trajectories;
        }

        // -------------------------------------------------------------------- world

        /// <summary>One large static slab standing in for the ground, top face on it.</summary>
        private static void AddGround(World p_world, Plane p_ground, double f_scale, BoundingBox p_scene)
        {
            RigidBody v_ground = p_world.CreateRigidBody();
            // Ground edge length in engine units, forty times the scene diagonal, clamped to
            // 1000..100000. A 5 m diagonal in a metre document gives 5 × 40 × 100 = 20000.
            float f_size = (float)Math.Min(Math.Max((p_scene.IsValid ? p_scene.Diagonal.Length : 0) * GROUND_SCENE_FACTOR * f_scale, GROUND_MIN_SIZE), GROUND_MAX_SIZE);
            // The slab is 2% of its width thick, but never thinner than 10 engine units.
            float f_half = Math.Max(f_size * 0.02f, 10f);
            // Centred under the scene rather than at the plane origin, so a scene far from the
            // origin still sits on the middle of the slab.
            Point3d v_origin = p_scene.IsValid ? p_scene.Center : p_ground.Origin;

            v_ground.MotionType = MotionType.Static;
            v_ground.AddShape(new BoxShape(f_size, f_size, f_half), MassInertiaUpdateMode.Update);
            // A box is centred on its position, so lowering it by half its thickness puts its top
            // face exactly at the ground plane's Z.
            v_ground.Position = new Jitter2.LinearMath.JVector((float)(v_origin.X * f_scale),
                                          (float)(v_origin.Y * f_scale),
                                          (float)(p_ground.OriginZ * f_scale) - f_half * 0.5f);
            v_ground.Friction = 0.4f;
        }

        /// <summary>
        /// Turns a body's active external loads into engine loads - a force applied at an
        /// offset from the centre of mass - and takes the body's own tipping angle as its
        /// release angle when it has one.
        /// </summary>
        private static void AddLoads(Track p_track, List<ExternalLoad> v_loads, BodyResult p_entry, double f_scale, double f_newtonToEngine)
        {
            if (v_loads == null || v_loads.Count == 0)
            {
                return;
            }
            // A load's lever is measured from this body's own centre of mass.
            Point3d v_com = p_entry.Body.CenterOfMass;

            // A missing stability result or a NaN or non-positive angle leaves the fallback
            // release angle in place.
            double v_own = p_entry.Stability == null ? double.NaN : p_entry.Stability.TippingAngleDegrees;
            if (!double.IsNaN(v_own) && v_own > 0)
            {
                p_track.ReleaseAngle = RhinoMath.ToRadians(v_own);
            }
            foreach (ExternalLoad v_load in v_loads)
            {
                if (v_load == null || !v_load.IsActive)
                {
                    continue;
                }
                Vector3d v_direction = v_load.Direction;
                // A zero-length direction cannot be unitized; such a load is dropped rather than
                // applied with no direction.
                if (!v_direction.Unitize())
                {
                    continue;
                }

                p_track.Loads.Add(new EngineLoad
                {
                    Offset = new Jitter2.LinearMath.JVector((float)((v_load.Point.X - v_com.X) * f_scale),
                                      (float)((v_load.Point.Y - v_com.Y) * f_scale),
                                      (float)((v_load.Point.Z - v_com.Z) * f_scale)),
                    Force = new Jitter2.LinearMath.JVector((float)(v_direction.X * v_load.Newton * f_newtonToEngine),
                                      (float)(v_direction.Y * v_load.Newton * f_newtonToEngine),
                                      (float)(v_direction.Z * v_load.Newton * f_newtonToEngine))
                });
            }
        }

        /// <summary>
        /// Whether a scene needs the shared world at all: true when any body is fixed, or
        /// when the boxes of two bodies, each grown by its own largest span, overlap.
        /// </summary>
        public static bool MightInteract(IList<BodyResult> v_bodies)
        {
            if (v_bodies == null || v_bodies.Count < 2)
            {
                return false;
            }

            foreach (BodyResult v_entry in v_bodies)
            {
                // A fixed body can always carry others, so the shared world is needed without any
                // box test.
                if (v_entry != null && v_entry.IsFixed)
                {
                    return true;
                }
            }

            List<BoundingBox> v_boxes = new List<BoundingBox>(v_bodies.Count);
            foreach (BodyResult v_entry in v_bodies)
            {
                BoundingBox v_box = BoundingBox.Empty;
                foreach (RhinoObject v_obj in v_entry.Objects)
                {
                    if (v_obj?.Geometry != null)
                    {
                        v_box.Union(v_obj.Geometry.GetBoundingBox(false));
                    }
                }
                if (v_box.IsValid)
                {
                    // Grown in all directions, so bodies that only touch still overlap.
                    Vector3d v_span = v_box.Diagonal;
                    // Each box is inflated by its largest span on every side, which makes it three
                    // times as wide along that axis.
                    v_box.Inflate(Math.Max(Math.Abs(v_span.X), Math.Max(Math.Abs(v_span.Y), Math.Abs(v_span.Z))));
                }
                v_boxes.Add(v_box);
            }

            for (int n = 0; n < v_boxes.Count; n++)
            {
                for (int n_other = n + 1; n_other < v_boxes.Count; n_other++)
                {
                    // Bodies with no geometry give invalid boxes and never count as interacting.
                    if (v_boxes[n].IsValid && v_boxes[n_other].IsValid &&
                        BoundingBox.Intersection(v_boxes[n], v_boxes[n_other]).IsValid)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>How many free bodies penetrate another free body deeper than the tolerance.</summary>
        public static int OverlappingBodies(IList<BodyResult> v_bodies, double f_tolerance)
        {
            if (v_bodies == null || v_bodies.Count < 2)
            {
                return 0;
            }

            int n_count = v_bodies.Count;
            PointCloudShape[] v_hulls = new PointCloudShape[n_count];
            JVector[] v_centers = new JVector[n_count];
            BoundingBox[] v_boxes = new BoundingBox[n_count];
            bool[] v_tried = new bool[n_count];
            for (int n = 0; n < n_count; n++)
            {
                v_boxes[n] = BoundingBox.Empty;
                BodyResult v_b = v_bodies[n];
                // Fixed and null bodies keep an empty box and so never enter a pair.
                if (v_b == null || v_b.IsFixed)
                {
                    continue;
                }

                BoundingBox v_box = BoundingBox.Empty;
                foreach (RhinoObject v_o in v_b.Objects)
                {
                    if (v_o?.Geometry != null)
                    {
                        v_box.Union(v_o.Geometry.GetBoundingBox(false));
                    }
                }
                v_boxes[n] = v_box;
            }

            // The tolerance is given a tiny positive floor, so a zero or negative tolerance still
            // needs real penetration.
            float f_clearance = (float)Math.Max(f_tolerance, 2.3283064365386963E-10);

            JQuaternion v_noRotation = JQuaternion.Identity;
            HashSet<int> v_flagged = new HashSet<int>();
            for (int n = 0; n < n_count; n++)
            {
                for (int n_other = n + 1; n_other < n_count; n_other++)
                {
                    if (!v_boxes[n].IsValid || !v_boxes[n_other].IsValid ||
                        !BoundingBox.Intersection(v_boxes[n], v_boxes[n_other]).IsValid)
                    {
                        continue;
                    }

                    // Hulls are built lazily, only for bodies whose boxes actually meet, and each
                    // at most once.
                    PointCloudShape v_one = Hull(v_bodies, v_hulls, v_centers, v_tried, n);
                    PointCloudShape v_two = Hull(v_bodies, v_hulls, v_centers, v_tried, n_other);
                    if (v_one == null || v_two == null)
                    {
                        continue;
                    }

                    // A pair counts only when the engine finds a penetration deeper than the clearance.
                    if (NarrowPhase.MprEpa(ref v_one, ref v_two, ref v_noRotation, ref v_noRotation,
                            ref v_centers[n], ref v_centers[n_other], out _, out _, out _, out float f_depth, 1e-4f) &&
                        !(f_depth <= f_clearance))
                    {
                        // The set counts bodies, not pairs. A body overlapping two others is
                        // counted once, and each overlapping pair adds two.
                        v_flagged.Add(n);
                        v_flagged.Add(n_other);
                    }
                }
            }
            return v_flagged.Count;
        }

        /// <summary>
        /// The points of a body's own mesh, about its centre of mass, as a convex support
        /// shape. Null when the body has nothing to convert - callers skip such a pair.
        /// </summary>
        private static PointCloudShape Hull(IList<BodyResult> v_bodies, PointCloudShape[] v_hulls, JVector[] v_centers,
                                            bool[] v_tried, int n_index)
        {
            if (v_tried[n_index])
            {
                return v_hulls[n_index];
            }
            // Marked before building, so a body whose hull fails to build is never tried again and
            // keeps returning null.
            v_tried[n_index] = true;

            Mesh v_mesh = MeshUtil.ForBody(v_bodies[n_index].Objects);
            if (v_mesh == null || v_mesh.Vertices.Count == 0)
            {
                return null;
            }

            Point3d v_centre = v_bodies[n_index].Body.CenterOfMass;
            List<JVector> v_points = new List<JVector>(v_mesh.Vertices.Count);
            foreach (Point3f v_vertex in v_mesh.Vertices)
            {
                // Unlike the engine bodies these points stay in model units, matching the
                // model-unit tolerance of the overlap test.
                v_points.Add(new JVector((float)(v_vertex.X - v_centre.X),
                                         (float)(v_vertex.Y - v_centre.Y),
                                         (float)(v_vertex.Z - v_centre.Z)));
            }

            try
            {
                v_hulls[n_index] = new PointCloudShape(v_points);
            }
            catch (Exception)
            {
                return null;
            }
            // Set only on success; a failed body's centre is never read, because its pair is
            // skipped.
            v_centers[n_index] = new JVector((float)v_centre.X, (float)v_centre.Y, (float)v_centre.Z);
            return v_hulls[n_index];
        }

        private static BoundingBox SceneBox(IList<BodyResult> v_bodies)
        {
            BoundingBox v_scene = BoundingBox.Empty;
            foreach (BodyResult v_entry in v_bodies)
            {
                foreach (RhinoObject v_obj in v_entry.Objects)
                {
                    if (v_obj?.Geometry != null)
                    {
                        v_scene.Union(v_obj.Geometry.GetBoundingBox(false));
                    }
                }
            }
            return v_scene;
        }

        // ------------------------------------------------------------------- bodies

        /// <summary>One root's mesh as a rigid body, shifted into its own centre of mass.</summary>
        private static Track AddBody(World p_world, BodyResult p_entry, Plane p_ground, double f_scale)
        {
            Mesh v_mesh = MeshUtil.ForBody(p_entry.Objects);
            if (v_mesh == null || v_mesh.Vertices.Count == 0)
            {
                return null;
            }

            // Shifting the mesh by its own centre of mass makes every vertex an offset from
            // that point, so an orientation reads directly as a tilt.
            Model.RigidBody v_inertia = p_entry.Body;
            Point3d v_com = v_inertia.CenterOfMass;

            // Offsets are taken in double before the cast to float.
            List<JVector> v_points = new List<JVector>(v_mesh.Vertices.Count);
            // Height of the lowest vertex above the ground plane in engine units, measured along
            // the plane normal. A negative value means the body reaches below the plane.
            double f_lowest = double.PositiveInfinity;
            for (int n = 0; n < v_mesh.Vertices.Count; n++)
            {
                Point3f v_vertex = v_mesh.Vertices[n];
                v_points.Add(new JVector((float)((v_vertex.X - v_com.X) * f_scale),
                                         (float)((v_vertex.Y - v_com.Y) * f_scale),
                                         (float)((v_vertex.Z - v_com.Z) * f_scale)));

                double f_height = (v_vertex - p_ground.Origin) * p_ground.ZAxis * f_scale;
                if (f_height < f_lowest)
                {
                    f_lowest = f_height;
                }
            }

            RigidBody v_body = p_world.CreateRigidBody();
            // A fixed body uses its own faces; a free body, or a fixed one past the triangle
            // budget, uses a hull of its points.
            bool v_usedMesh = p_entry.IsFixed && AddMeshShapes(v_body, v_mesh, v_points);
            if (!v_usedMesh)
            {
                v_body.AddShape(new PointCloudShape(v_points), MassInertiaUpdateMode.Update);
            }

            v_body.Position = ToEngine(v_com, f_scale);
            // Mass is divided by 1000 and the inertia gets the same 0.001 factor, so the two stay
            // consistent for the engine.
            v_body.SetMassInertia(Inertia(p_entry.Body, f_scale), (float)(p_entry.Body.Mass / 1000.0));
            v_body.Friction = (float)p_entry.Friction;
            // Zero restitution, so contacts absorb energy instead of bouncing, which helps the
            // scene come to rest.
            v_body.Restitution = 0f;
            v_body.EnableSpeculativeContacts = true;
            if (p_entry.IsFixed)
            {
                // Switched to static after mass and inertia are set. A static body does not move
                // under gravity or contacts.
                v_body.MotionType = MotionType.Static;
            }

            return new Track
            {
                Entry = p_entry,
                Body = v_body,
                Start = v_body.Position,
                Lowest = f_lowest,
                Fixed = p_entry.IsFixed
            };
        }

        /// <summary>
        /// Fills a static body's shape list with its own faces instead of a hull of its
        /// points. Quads are split once, along their A-C diagonal.
        /// Returns false when the count is past the budget or a face index is out of range
        /// - the caller keeps the hull.
        /// </summary>
        private static bool AddMeshShapes(RigidBody p_rigid, Mesh p_mesh, List<JVector> v_points)
        {
            int n_triangles = 0;
            foreach (MeshFace v_face in p_mesh.Faces)
            {
                n_triangles += v_face.IsQuad ? 2 : 1;
            }
            // An empty face list also keeps the hull, since a body with no triangles would have no
            // collision shape.
            if (n_triangles == 0 || n_triangles > MAX_STATIC_TRIANGLES)
            {
                return false;
            }

            List<JTriangle> v_triangles = new List<JTriangle>(n_triangles);
            int n_count = v_points.Count;
            foreach (MeshFace v_face in p_mesh.Faces)
            {
                if (v_face.A < 0 || v_face.A >= n_count || v_face.B < 0 || v_face.B >= n_count ||
                    v_face.C < 0 || v_face.C >= n_count)
                {
                    // One bad index abandons the whole mesh, even if triangles were already
                    // collected; the collected triangles are discarded.
                    return false;
                }
                v_triangles.Add(new JTriangle(v_points[v_face.A], v_points[v_face.B], v_points[v_face.C]));
                // A quad whose fourth index is out of range keeps only its first triangle instead
                // of failing.
                if (v_face.IsQuad && v_face.D >= 0 && v_face.D < n_count)
                {
                    v_triangles.Add(new JTriangle(v_points[v_face.A], v_points[v_face.C], v_points[v_face.D]));
                }
            }

            // All triangle shapes share one mesh and differ only by index.
            TriangleMesh v_source = new TriangleMesh(v_triangles, true);
            List<RigidBodyShape> v_shapes = new List<RigidBodyShape>(v_triangles.Count);
            for (int n = 0; n < v_triangles.Count; n++)
            {
                v_shapes.Add(new TriangleShape(v_source, n));
            }
            p_rigid.AddShapes(v_shapes, MassInertiaUpdateMode.Update);
            return true;
        }

        /// <summary>
        /// The body's inertia tensor in engine units: scaled by the square of the length
        /// scale and by 0.001, matching the mass handed to the engine.
        /// </summary>
        private static JSymmetricMatrix Inertia(Model.RigidBody p_body, double f_scale)
        {
            // Example: with a scale of 100, a tensor entry of 2 becomes 2 × 0.001 × 10000 = 20.
            double f_factor = 0.001 * f_scale * f_scale;
            double[,] v_tensor = p_body.InertiaTensor;
            // The tensor is symmetric, so its upper triangle holds all of it.
            return new JSymmetricMatrix((float)(v_tensor[0, 0] * f_factor), (float)(v_tensor[0, 1] * f_factor), (float)(v_tensor[0, 2] * f_factor),
                                        (float)(v_tensor[1, 1] * f_factor), (float)(v_tensor[1, 2] * f_factor),
                                        (float)(v_tensor[2, 2] * f_factor));
        }

        // ------------------------------------------------------------------- stepping

        /// <summary>
        /// Steps the world and emits every body's trajectory.
        ///
        /// Frames are emitted every frame step. The run ends, after the minimum time, once
        /// all bodies have rested for a whole window, or once the window check at each
        /// quarter-second boundary finds the scene settled.
        /// </summary>
        private static void Integrate(World p_world, List<Track> v_tracks, MultiBodyOptions p_options, double f_scale,
                                      Action<double, double> p_progress = null, Func<bool> p_cancel = null)
        {
            float f_step = (float)p_options.TimeStep;
            double f_elapsed = 0;
            // Starting at 0 makes the first step emit. Later emits fall on the first step at or
            // past each frame boundary.
            double f_nextEmit = 0;
            double f_restSpeed = p_options.RestSpeed * f_scale;
            double f_restElapsed = 0;
            // The farthest a body may drift over one window at the rest speed and still count as
            // settled.
            double f_restDistance = f_restSpeed * REST_WINDOW;

            // A window check runs each time the clock crosses a multiple of the rest window,
            // independent of the continuous rest clock.
            double f_settleCheck = REST_WINDOW;

            foreach (Track v_track in v_tracks)
            {
                Emit(v_track, 0, f_scale);
                v_track.MarkPosition = v_track.Body.Position;
                v_track.MarkOrientation = v_track.Body.Orientation;
            }

            while (f_elapsed < p_options.MaxSeconds)
            {
                // Loads are applied before each step, because the engine uses them for that step
                // only.
                ApplyLoads(v_tracks, p_options.SustainedLoad);
                p_world.Step(f_step, p_options.MultiThread);
                f_elapsed = f_elapsed + f_step;

                if (f_elapsed >= f_nextEmit)
                {
                    foreach (Track v_track in v_tracks)
                    {
                        Emit(v_track, f_elapsed, f_scale);
                    }
                    f_nextEmit += p_options.FrameStep;
                    if (p_progress != null)
                    {
                        p_progress(f_elapsed, p_options.MaxSeconds);
                    }
                    // Cancel is only polled on emitting steps, so a large frame step delays the
                    // response.
                    if (p_cancel != null && p_cancel())
                    {
                        break;
                    }
                }

                // One clock for every body. A body that is still rotating is not at rest
                // whatever its translation reads.
                f_restElapsed = AllAtRest(v_tracks, f_restSpeed)
                    ? f_restElapsed + f_step
                    : 0;

                bool v_settled = f_restElapsed >= REST_WINDOW;
                if (f_elapsed >= f_settleCheck)
                {
                    if (SettledOverWindow(v_tracks, f_restDistance))
                    {
                        v_settled = true;
                    }
                    f_settleCheck += REST_WINDOW;
                }

                // Strictly past the minimum time, so an early quiet moment right after the start
                // never ends the run.
                if (f_elapsed > MIN_SECONDS && v_settled)
                {
                    break;
                }
            }

            // A closing frame at the same time as the last one is not added again.
            foreach (Track v_track in v_tracks)
            {
                Emit(v_track, f_elapsed, f_scale);
                v_track.Trajectory.Duration = f_elapsed;
                v_track.Trajectory.FinalTransform = v_track.Trajectory.Frames.Count > 0
                    ? v_track.Trajectory.Frames[v_track.Trajectory.Frames.Count - 1].Xform
                    : Transform.Identity;
                // This solver only reports whether the body moved: a moved body has settled in a
                // new pose, an unmoved one did not start.
                v_track.Trajectory.Outcome = v_track.Moved ? TippingOutcome.Overturned : TippingOutcome.DidNotStart;
            }
        }

        /// <summary>
        /// Lowers the free bodies onto the ground by one shared drop, so that the lowest
        /// point of the scene touches it. When any body is fixed, nothing is moved.
        /// </summary>
        private static void DropToGround(List<Track> v_tracks, double f_tolerance, double f_scale)
        {
            double f_lowest = double.PositiveInfinity;
            foreach (Track v_track in v_tracks)
            {
                // A fixed body already defines the support, so a shared drop would lift the free
                // bodies off it or push them into it; nothing is moved.
                if (v_track.Fixed)
                {
                    return;
                }
                if (v_track.Lowest < f_lowest)
                {
                    f_lowest = v_track.Lowest;
                }
            }
            // A scene already on the ground, below it, or within the tolerance stays put.
            if (double.IsPositiveInfinity(f_lowest) || f_lowest <= f_tolerance)
            {
                return;
            }

            foreach (Track v_track in v_tracks)
            {
                // JVector is a struct: the changed copy has to be assigned back.
                JVector v_position = v_track.Body.Position;
                // Every free body drops by the same amount, so the bodies keep their relative
                // heights and the lowest vertex meets the ground.
                v_position.Z -= (float)f_lowest;
                v_track.Body.Position = v_position;
                v_track.Start = v_position;
            }
            // In the caller's length unit, since the trajectory is recorded in that unit.
            v_tracks[0].Trajectory.PreDropDistance = f_scale > 0 ? f_lowest / f_scale : f_lowest;
        }

        /// <summary>
        /// Linear and angular damping that remove the same fraction of either motion every
        /// second whatever the step used.
        /// </summary>
        private static (float f_linear, float f_angular) DampingFor(double f_timeStep)
        {
            // A zero or negative step falls back to 1/480 s.
            double f_step = f_timeStep > 0 ? f_timeStep : 1.0 / 480.0;
            // Per-step damping chosen so that the steps compound to the per-second fraction. At
            // 1/480 s the linear value is 1 - 0.78644^(1/480) ≈ 0.0005.
            double f_linear = 1.0 - Math.Pow(1.0 - LINEAR_DAMPING_PER_SECOND, f_step);
            double f_angular = 1.0 - Math.Pow(1.0 - ANGULAR_DAMPING_PER_SECOND, f_step);
            return ((float)f_linear, (float)f_angular);
        }

        /// <summary>How far a unit quaternion has turned, in radians.</summary>
        private static double Rotation(RigidBody p_body)
        {
            // A quaternion and its negation give the same rotation; the absolute W picks the
            // shorter angle.
            double f_w = Math.Abs(p_body.Orientation.W);
            // Float rounding can push |W| slightly past 1, which would make Acos return NaN.
            if (f_w > 1.0)
            {
                f_w = 1.0;
            }
            return 2.0 * Math.Acos(f_w);
        }

        private static bool AllAtRest(List<Track> v_tracks, double f_speed)
        {
            foreach (Track v_track in v_tracks)
            {
                // Linear speed is compared in engine units; spin is compared with a fixed rad/s
                // limit that does not scale with units.
                if (v_track.Body.Velocity.Length() > f_speed || v_track.Body.AngularVelocity.Length() > REST_SPIN)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Hands each body's loads to the engine for the coming step, at their points as the
        /// body has turned. A sustained load always acts; a live one acts until the body has
        /// turned past its release angle, and is then released for good.
        /// </summary>
        private static void ApplyLoads(List<Track> v_tracks, bool b_sustained)
        {
            foreach (Track v_track in v_tracks)
            {
                if (v_track.Released || v_track.Loads.Count == 0)
                {
                    continue;
                }
                if (!b_sustained && Rotation(v_track.Body) >= v_track.ReleaseAngle)
                {
                    v_track.Released = true;
                    continue;
                }
                foreach (EngineLoad v_load in v_track.Loads)
                {
                    // The offset was taken at the start pose, so it turns with the body.
                    JVector v_point = v_track.Body.Position + JVector.Transform(v_load.Offset, v_track.Body.Orientation);
                    v_track.Body.AddForce(v_load.Force, v_point);
                }
            }
        }

        /// <summary>
        /// Whether every body has moved no farther than the distance, and turned no more than
        /// the rest spin allows, since the last window check; the marks then move to the
        /// current pose for the next window.
        /// </summary>
        private static bool SettledOverWindow(List<Track> v_tracks, double f_distance)
        {
            bool b_settled = true;
            foreach (Track v_track in v_tracks)
            {
                JVector v_position = v_track.Body.Position;
                JQuaternion v_orientation = v_track.Body.Orientation;
                // The absolute dot of two unit quaternions is the cosine of half the turn between
                // them.
                double f_dot = Math.Min(1.0, Math.Abs(JQuaternion.Dot(v_track.MarkOrientation, v_orientation)));
                if ((v_position - v_track.MarkPosition).Length() > f_distance || 2.0 * Math.Acos(f_dot) > REST_SPIN * REST_WINDOW)
                {
                    b_settled = false;
                }
                v_track.MarkPosition = v_position;
                v_track.MarkOrientation = v_orientation;
            }
            return b_settled;
        }

        /// <summary>
        /// Builds and stores a frame for the trajectory. The transform moves the body's
        /// objects from their starting pose to the body's current pose, in the units the
        /// trajectory is recorded in.
        /// </summary>
        private static void Emit(Track p_track, double f_time, double f_scale)
        {
            // A step with no new time is at the same position; repeating it would lengthen
            // the clock without saying anything about the motion.
            List<TippingFrame> v_frames = p_track.Trajectory.Frames;
            // Prevents the closing emit in Integrate from duplicating the last emitted frame.
            if (v_frames.Count > 0 && Math.Abs(v_frames[v_frames.Count - 1].Time - f_time) < TIME_EPSILON)
            {
                return;
            }

            RigidBody v_body = p_track.Body;
            Point3d v_com = p_track.Entry.Body.CenterOfMass;

            // The engine computes in its own 10 mm unit; the trajectory uses document units.
            Point3d v_position = new Point3d(v_body.Position.X / f_scale, v_body.Position.Y / f_scale, v_body.Position.Z / f_scale);
            Transform v_rotation = Transform.Identity;
            // With no rotation to extract, the transform is a pure translation.
            if (ToRhino(v_body.Orientation).GetRotation(out double f_angle, out Vector3d v_axis))
            {
                v_rotation = Transform.Rotation(f_angle, v_axis, v_com);
            }
            // The body is carrying p_track.Entry's objects, so one transform moves every one of them.
            Transform v_frame = Transform.Translation(v_position - v_com) * v_rotation;

            if (!p_track.Moved)
            {
                // Measured from the starting centre of mass after any drop, so a body that moves and
                // returns near its start stays unmoved.
                Point3d v_start = new Point3d(p_track.Start.X / f_scale, p_track.Start.Y / f_scale, p_track.Start.Z / f_scale);
                if (((v_position - v_start)).Length > p_track.MovedThreshold)
                {
                    p_track.Moved = true;
                }
            }

            TippingFrame v_out = new TippingFrame
            {
                Time = f_time,
                Xform = v_frame,
                CenterOfMass = v_position,
                HasPivot = false,
                AngularVelocity = v_body.AngularVelocity.Length()
            };

            p_track.Trajectory.Frames.Add(v_out);
        }

        // ------------------------------------------------------------------ converts

        private static Jitter2.LinearMath.JVector ToEngine(Point3d p_point, double f_scale)
        {
            return new Jitter2.LinearMath.JVector((float)(p_point.X * f_scale), (float)(p_point.Y * f_scale), (float)(p_point.Z * f_scale));
        }

        private static Quaternion ToRhino(JQuaternion p_quaternion)
        {
            return new Quaternion(p_quaternion.W, p_quaternion.X, p_quaternion.Y, p_quaternion.Z);
        }

        // -------------------------------------------------------------------- types

        private class EngineLoad
        {
            public Jitter2.LinearMath.JVector Offset;
            public Jitter2.LinearMath.JVector Force;
        }

        /// <summary>
        /// Per-body state for one run. Start and Lowest are in engine units, and the trajectory is
        /// in model units.
        /// </summary>
        private class Track
        {
            public BodyResult Entry;
            public RigidBody Body;
            public Jitter2.LinearMath.JVector Start;
            public double Lowest = double.PositiveInfinity;
            public bool Fixed;
            public bool Moved;
            // Distance, in model units, the centre must travel for the body to count as moved.
            public double MovedThreshold = 1e-6;
            public Jitter2.LinearMath.JVector MarkPosition;
            public JQuaternion MarkOrientation = JQuaternion.Identity;

            public bool Released;
            /// <summary>
            /// Used until AddLoads finds a positive tipping angle of the body's own.
            /// </summary>
            public double ReleaseAngle = RhinoMath.ToRadians(RELEASE_ANGLE_FALLBACK);
            public List<EngineLoad> Loads = new List<EngineLoad>();
            public TippingTrajectory Trajectory = new TippingTrajectory();
        }

    }

    /// <summary>The pose left by resting the whole scene under gravity, in model units.</summary>
    public class RestingPoseResult
    {
        /// <summary>The summed move bringing the scene to rest; identity when it did not move.</summary>
        public Transform Transform = Transform.Identity;

        public int Iterations;
        public bool Converged;
        public bool AlreadyStable;
        public bool ReleasedAfterFirstTip;
        public double TotalRotationDegrees;

        /// <summary>How far the pass lowered the scene onto its support, in model units.</summary>
        public double DropDistance;

        /// <summary>Messages collected while solving.</summary>
        public List<string> Warnings = new List<string>();
    }
}
