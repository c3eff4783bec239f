/*
 * Runs the balance analysis on a set of Rhino objects. The objects are grouped into bodies and
 * each body's mass is computed; if any object yields invalid mass data, the run stops before any
 * body is evaluated. One ground plane is resolved from all the input objects. Every body's contact
 * and stability are then evaluated against that same plane, using the body's own friction. A final
 * pass relabels bodies that float just above a lower body as supported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using galvaVex.Physics.Model;

namespace galvaVex.Physics.Analysis
{
    /// <summary>
    /// Settings for one run. The friction and marginal-angle defaults hold unless the caller
    /// changes them, and the friction override map and fixed set may be null.
    /// </summary>
    public class AnalysisOptions
    {
        public AccuracyMode Accuracy;
        public GroundMode Ground;
        public BodyMode Bodies;
        public double Friction = 0.4;
        /// <summary>
        /// Degrees; StabilityOptionsFor turns zero or less into 0.
        /// </summary>
        public double MarginalAngle = 5.0;
        public Dictionary<Guid, double> DensityOverrides;
        public Dictionary<Guid, double> FrictionOverrides;
        public HashSet<Guid> FixedObjects;
        public double GroundLevel;
        /// <summary>
        /// StabilityOptionsFor passes zero or less on as NaN.
        /// </summary>
        public double PushHeight;
    }

    /// <summary>
    /// One analysed body and its source objects. ResolveFriction fills the friction fields and the
    /// evaluation loop in Run fills Contact and Stability; IsFixed holds only when every object is
    /// in the fixed set.
    /// </summary>
    public class BodyResult
    {
        public RigidBody Body;
        public ContactResult Contact;
        public StabilityResult Stability;
        public double Friction;
        public FrictionOrigin FrictionOrigin = FrictionOrigin.Default;
        public bool MixedFriction;
        public bool IsFixed;
        public List<RhinoObject> Objects = new List<RhinoObject>();
    }

    /// <summary>
    /// Run returns this even on early exit, with Bodies empty and GroundPlane left at world XY.
    /// When any object is invalid no body is added, so callers test HasInvalid before IsEmpty.
    /// </summary>
    public class AnalysisResult
    {
        public List<BodyResult> Bodies = new List<BodyResult>();
        public List<Guid> InvalidObjectIds = new List<Guid>();
        public List<string> Warnings = new List<string>();
        public int DefaultedDensityCount;
        public Plane GroundPlane = Plane.WorldXY;
        public double ContactTolerance;
        public double ElapsedMilliseconds;

        public bool HasInvalid => InvalidObjectIds.Count > 0;
        public bool IsEmpty => Bodies.Count == 0;
    }

    public static class BalanceAnalyzer
    {
        /// <summary>
        /// Gives an empty result for a null document or no objects, and a result without bodies if
        /// grouping finds none, any object is invalid, or no group produces mass parts.
        /// </summary>
        public static AnalysisResult Run(RhinoDoc p_doc, IList<RhinoObject> v_objects, AnalysisOptions p_options, MassCache p_cache = null, AnalysisProgress p_progress = null)
        {
            var v_result = new AnalysisResult();
            var v_timer = Stopwatch.StartNew();

            if (p_doc == null || v_objects == null || v_objects.Count == 0) return v_result;

            // These mass options start from the document's settings. Their Tolerance also drives
            // grouping, stability and the supported test.
            var v_mass_options = MassOptions.FromDocument(p_doc);
            v_mass_options.Accuracy = p_options.Accuracy;
            v_mass_options.DensityOverrides = p_options.DensityOverrides;

            var v_grouping = BodyGrouper.Group(p_doc, v_objects, p_options.Bodies, v_mass_options.Tolerance);
            v_result.Warnings.AddRange(v_grouping.Warnings);

            if (v_grouping.Bodies.Count == 0) return v_result;

            var v_entries = new List<BodyResult>();
            var v_done = 0;
            var v_total = 0;

            // Progress counts objects across all groups, so the total is their sum.
            foreach (var v_group in v_grouping.Bodies)
                v_total += v_group.Objects.Count;

            foreach (var v_group in v_grouping.Bodies)
            {
                // The callback ignores its argument and advances the shared counter once per call,
                // so progress spans the whole run rather than one group.
                var v_mass = MassResolver.Compute(v_group.Objects, v_mass_options, p_cache, p_progress == null ? null : _ => p_progress(v_done++, v_total, GL.STR("Progress mass")));

                v_result.Warnings.AddRange(v_mass.Warnings);
                v_result.InvalidObjectIds.AddRange(v_mass.InvalidObjectIds);
                v_result.DefaultedDensityCount += v_mass.DefaultedDensityCount;

                // A group without mass parts is dropped, but its warnings and invalid ids were
                // already kept.
                if (v_mass.Parts.Count == 0) continue;

                var v_body = new RigidBody { TopGroupIndex = v_group.TopGroupIndex };
                v_body.Parts.AddRange(v_mass.Parts);
                foreach (var v_object in v_group.Objects)
                    v_body.SourceObjectIds.Add(v_object.Id);
                v_body.RecomputeMassProperties();

                var v_entry = new BodyResult { Body = v_body };
                v_entry.Objects.AddRange(v_group.Objects);
                v_entry.IsFixed = IsFixed(v_group.Objects, p_options.FixedObjects);
                v_entries.Add(v_entry);
            }

            // Any invalid object stops the run before contact evaluation; only the timing is
            // filled in.
            if (v_result.HasInvalid || v_entries.Count == 0)
            {
                v_timer.Stop();
                v_result.ElapsedMilliseconds = v_timer.Elapsed.TotalMilliseconds;
                return v_result;
            }

            var v_contact_options = ContactOptions.FromDocument(p_doc);
            v_contact_options.Mode = p_options.Ground;
            v_contact_options.GroundLevel = p_options.GroundLevel;
            v_result.ContactTolerance = v_contact_options.ContactTolerance;

            // The plane is resolved once from every input object, not per body, so all bodies
            // share one ground.
            var v_ground = GroundPlaneResolver.ResolvePlane(p_doc, v_objects, v_contact_options);
            v_result.GroundPlane = v_ground.Plane;
            v_result.Warnings.AddRange(v_ground.Warnings);

            // Custom mode pinned to the shared plane makes each body's contact measure against
            // that ground instead of resolving its own.
            var v_eval_options = ContactOptions.FromDocument(p_doc);
            v_eval_options.Mode = GroundMode.Custom;
            v_eval_options.CustomPlane = v_result.GroundPlane;

            var v_stability_options = StabilityOptionsFor(p_options);

            // With a single body made of exactly the input objects, the shared ground result is
            // reused for its contact, keeping its lowest height and penetration depth.
            var v_custom = v_entries.Count == 1 && SameObjects(v_entries[0].Objects, v_objects) ? Rebase(v_ground, v_result.GroundPlane) : null;

            // Reports the mass phase as complete before contact evaluation begins.
            p_progress?.Invoke(v_total, v_total, GL.STR("Progress contact"));

            foreach (var v_entry in v_entries)
            {
                // The stability options object is shared. Its friction is overwritten right after
                // ResolveFriction, so each evaluation sees that body's coefficient.
                ResolveFriction(v_entry, p_options);

                v_stability_options.FrictionCoefficient = v_entry.Friction;

                v_entry.Contact = GroundPlaneResolver.Resolve(p_doc, v_entry.Objects, v_eval_options, v_custom);
                v_entry.Stability = StabilityEvaluator.Evaluate(v_entry.Body, v_entry.Contact, v_stability_options, v_mass_options.Tolerance);

                v_result.Bodies.Add(v_entry);
            }

            // Runs only after every body has a verdict, because it may overwrite them.
            MarkSupported(v_result, v_mass_options.Tolerance);

            v_timer.Stop();
            v_result.ElapsedMilliseconds = v_timer.Elapsed.TotalMilliseconds;

            return v_result;
        }

        /// <summary>
        /// Applies only with two or more bodies, and only to bodies without ground contact points;
        /// it replaces their existing verdict. In ground-plane coordinates, the other box must
        /// start strictly lower, its top must reach at least the gap below this body's bottom, and
        /// the boxes must overlap in X and Y. Example: tolerance 0.001 and contact tolerance 0.005
        /// give a gap of 0.01. A body with bottom 2.0 is then supported by a top at 1.995, but not
        /// by one at 1.98.
        /// </summary>
        private static void MarkSupported(AnalysisResult p_result, double f_tolerance)
        {
            if (p_result.Bodies.Count < 2) return;

            var v_plane = p_result.GroundPlane;
            var v_boxes = new List<BoundingBox>(p_result.Bodies.Count);
            foreach (var v_entry in p_result.Bodies)
                v_boxes.Add(PlaneSpaceBox(v_entry, v_plane));

            // At least ten model tolerances, widened to the contact tolerance when that is larger.
            var v_gap = Math.Max(f_tolerance * 10.0, p_result.ContactTolerance);

            for (var v_index = 0; v_index < p_result.Bodies.Count; v_index++)
            {
                var v_entry = p_result.Bodies[v_index];
                if (v_entry.Stability == null || v_entry.Contact == null) continue;
                if (v_entry.Contact.ContactPoints.Count > 0) continue;
                if (!v_boxes[v_index].IsValid) continue;

                for (var v_other = 0; v_other < p_result.Bodies.Count; v_other++)
                {
                    if (v_other == v_index || !v_boxes[v_other].IsValid) continue;
                    if (v_boxes[v_other].Min.Z >= v_boxes[v_index].Min.Z) continue;
                    if (v_boxes[v_other].Max.Z < v_boxes[v_index].Min.Z - v_gap) continue;
                    if (v_boxes[v_other].Max.X < v_boxes[v_index].Min.X) continue;
                    if (v_boxes[v_other].Min.X > v_boxes[v_index].Max.X) continue;
                    if (v_boxes[v_other].Max.Y < v_boxes[v_index].Min.Y) continue;
                    if (v_boxes[v_other].Min.Y > v_boxes[v_index].Max.Y) continue;

                    v_entry.Stability.Verdict = StabilityVerdict.Supported;
                    break;
                }
            }
        }

        /// <summary>
        /// Remaps the eight corners of each object's world box into plane coordinates, so Z is
        /// height above the plane. The result bounds the objects but can be larger than them when
        /// the plane is tilted. With no usable geometry the box stays empty and invalid, and
        /// MarkSupported skips the body.
        /// </summary>
        private static BoundingBox PlaneSpaceBox(BodyResult p_entry, Plane p_plane)
        {
            var v_box = BoundingBox.Empty;
            foreach (var v_object in p_entry.Objects)
            {
                if (v_object?.Geometry == null) continue;

                var v_bounds = v_object.Geometry.GetBoundingBox(false);
                if (!v_bounds.IsValid) continue;

                foreach (var v_corner in v_bounds.GetCorners())
                {
                    p_plane.RemapToPlaneSpace(v_corner, out var v_local);
                    v_box.Union(v_local);
                }
            }
            return v_box;
        }

        /// <summary>
        /// Copies the shared lowest height and penetration depth onto the given plane. Returns null
        /// when the shared result is missing or invalid, so no preset is passed on.
        /// </summary>
        private static GroundPlaneResult Rebase(GroundPlaneResult p_shared, Plane p_plane)
        {
            if (p_shared == null || !p_shared.IsValid) return null;

            return new GroundPlaneResult
            {
                Plane = p_plane,
                LowestHeight = p_shared.LowestHeight,
                PenetrationDepth = p_shared.PenetrationDepth,
                IsValid = true,
            };
        }

        /// <summary>
        /// Compares id sets, so order, duplicates and null entries make no difference.
        /// </summary>
        private static bool SameObjects(IList<RhinoObject> p_first, IList<RhinoObject> p_second)
        {
            var v_first_ids = new HashSet<Guid>();
            foreach (var v_object in p_first)
                if (v_object != null) v_first_ids.Add(v_object.Id);
            var v_second_ids = new HashSet<Guid>();
            foreach (var v_object in p_second)
                if (v_object != null) v_second_ids.Add(v_object.Id);
            return v_first_ids.SetEquals(v_second_ids);
        }

        /// <summary>
        /// An empty group or any null or unlisted object counts as not fixed.
        /// </summary>
        private static bool IsFixed(IList<RhinoObject> v_objects, HashSet<Guid> v_fixed)
        {
            if (v_fixed == null || v_fixed.Count == 0) return false;
            if (v_objects == null || v_objects.Count == 0) return false;

            foreach (var v_object in v_objects)
            {
                if (v_object == null || !v_fixed.Contains(v_object.Id)) return false;
            }

            return true;
        }

        /// <summary>
        /// Takes the lowest coefficient among the body's objects, with a per-object override
        /// winning over FrictionResolver, and keeps that minimum's origin. MixedFriction turns true
        /// once a later object differs from the running minimum in value or origin. Example: 0.5
        /// from Default then 0.3 from Override gives 0.3, Override, mixed. With no non-null
        /// objects, the option's friction is used with Default origin and no mix.
        /// </summary>
        public static void ResolveFriction(BodyResult p_entry, AnalysisOptions p_options)
        {
            var v_minimum = double.MaxValue;
            var v_minimum_origin = FrictionOrigin.Default;
            var v_mixed = false;
            var v_first = true;

            foreach (var v_object in p_entry.Objects)
            {
                if (v_object == null) continue;

                FrictionInfo v_info;
                if (p_options.FrictionOverrides != null && p_options.FrictionOverrides.TryGetValue(v_object.Id, out var v_override))
                    v_info = new FrictionInfo { Friction = v_override, Origin = FrictionOrigin.Override };
                else
                    v_info = FrictionResolver.Resolve(v_object, p_options.Friction);

                if (!v_first)
                {
                    if (v_info.Friction != v_minimum || v_info.Origin != v_minimum_origin)
                        v_mixed = true;
                }

                // Strict less-than keeps the earlier origin when values tie.
                if (v_first || v_info.Friction < v_minimum)
                {
                    v_minimum = v_info.Friction;
                    v_minimum_origin = v_info.Origin;
                }

                v_first = false;
            }

            p_entry.Friction = v_first ? p_options.Friction : v_minimum;
            p_entry.FrictionOrigin = v_minimum_origin;
            p_entry.MixedFriction = v_mixed;
        }

        /// <summary>
        /// Builds the same plane-pinned contact options that Run sets up for evaluation.
        /// </summary>
        public static ContactOptions ContactOptionsFor(RhinoDoc p_doc, Plane p_ground)
        {
            var v_options = ContactOptions.FromDocument(p_doc);
            v_options.Mode = GroundMode.Custom;
            v_options.CustomPlane = p_ground;
            return v_options;
        }

        /// <summary>
        /// The friction here is the run default, which Run replaces for each body.
        /// </summary>
        public static StabilityOptions StabilityOptionsFor(AnalysisOptions p_options)
        {
            return new StabilityOptions
            {
                FrictionCoefficient = p_options.Friction,
                PushHeight = p_options.PushHeight > 0.0 ? p_options.PushHeight : double.NaN,
                MarginalAngleDegrees = p_options.MarginalAngle > 0.0 ? p_options.MarginalAngle : 0.0,
            };
        }
    }
}
