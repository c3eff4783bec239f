/*
 * Runs the balance analysis on a set of objects and prints the outcome to the command line. Write
 * calls BalanceAnalyzer.Run without cache or progress. It then takes one of three paths: it
 * highlights the invalid objects and cancels, it reports nothing to analyze, or it prints a
 * header, one block per body and the run's warnings. The private helpers turn enums, sources and
 * warning lists into text for those blocks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using galvaVex.Physics.Analysis;
using galvaVex.Physics.Model;

namespace galvaVex.Physics.Commands
{
    public static class BalanceReport
    {
        /// <summary>
        /// Returns Cancel when any object is invalid, Nothing when there is no input or no
        /// resulting body, and Success after printing.
        /// </summary>
        public static Result Write(RhinoDoc p_doc, IList<RhinoObject> v_objects, AnalysisOptions p_options)
        {
            if (p_doc == null || v_objects == null || v_objects.Count == 0)
            {
                RhinoApp.WriteLine(GL.STR("Nothing to analyze"));
                return Result.Nothing;
            }

            var v_result = BalanceAnalyzer.Run(p_doc, v_objects, p_options);

            if (v_result.HasInvalid)
            {
                RhinoApp.WriteLine(GL.STR("Invalid objects selected", v_result.InvalidObjectIds.Count));
                // Leaves only the invalid objects selected and redraws, so they are visible when
                // the command ends.
                p_doc.Objects.UnselectAll();
                foreach (var v_id in v_result.InvalidObjectIds)
                    p_doc.Objects.Select(v_id, true);
                p_doc.Views.Redraw();
                return Result.Cancel;
            }

            if (v_result.IsEmpty)
            {
                RhinoApp.WriteLine(GL.STR("Nothing to analyze"));
                return Result.Nothing;
            }

            RhinoApp.WriteLine(GL.STR("Analysis header", v_result.Bodies.Count, p_options.Ground.ToString(), p_options.Bodies.ToString(), p_options.Accuracy.ToString(), v_result.ContactTolerance.ToString("G"), v_result.ElapsedMilliseconds.ToString("F1")));

            // Printed only when at least one part fell back to a default density.
            if (v_result.DefaultedDensityCount > 0)
                RhinoApp.WriteLine(GL.STR("Default density used", v_result.DefaultedDensityCount, 1.0));

            for (var v_index = 0; v_index < v_result.Bodies.Count; v_index++)
                WriteBody(p_doc, v_index + 1, v_result.Bodies.Count, v_result.Bodies[v_index]);

            WriteOnce(v_result.Warnings);

            return Result.Success;
        }

        /// <summary>
        /// The body header appears only when there is more than one body, and the force line only
        /// when a critical edge exists. A NaN tipping angle prints as "-". Contact and stability
        /// warnings are deduplicated separately, so the same text can appear once from each list.
        /// </summary>
        private static void WriteBody(RhinoDoc p_doc, int n_index, int n_count, BodyResult p_entry)
        {
            var v_body = p_entry.Body;
            var v_contact = p_entry.Contact;
            var v_stability = p_entry.Stability;
            var v_unit = p_doc.ModelUnitSystem.ToString();

            if (n_count > 1)
                RhinoApp.WriteLine(GL.STR("Body header", n_index, n_count, v_body.TopGroupIndex >= 0 ? v_body.TopGroupIndex.ToString() : "-", v_body.Parts.Count));

            RhinoApp.WriteLine(GL.STR("Verdict line", VerdictText(v_stability.Verdict), double.IsNaN(v_stability.TippingAngleDegrees) ? "-" : v_stability.TippingAngleDegrees.ToString("F2"), v_stability.Margin.ToString("F4")));
            RhinoApp.WriteLine(GL.STR("Mass report", v_body.Mass.ToString("F4"), v_body.Volume.ToString("F4"), v_unit));
            RhinoApp.WriteLine(GL.STR("Center of mass report", v_body.CenterOfMass.X.ToString("F4"), v_body.CenterOfMass.Y.ToString("F4"), v_body.CenterOfMass.Z.ToString("F4")));
            RhinoApp.WriteLine(GL.STR("Support report", HullText(v_contact.Hull.Kind), v_contact.Hull.Area.ToString("F4"), v_unit, v_contact.ContactPoints.Count));

            if (v_stability.CriticalEdge != null)
                RhinoApp.WriteLine(GL.STR("Force report", v_stability.WeightNewton.ToString("F4"), v_stability.CriticalEdge.TippingForceNewton.ToString("F4"), v_stability.PushHeightUsed.ToString("F2"), v_stability.SlidingForceNewton.ToString("F4"), v_stability.SeismicCoefficient.ToString("F3")));

            RhinoApp.WriteLine(GL.STR("Mass source report", v_body.IsExact ? GL.STR("exact") : GL.STR("approximate"), DescribeSources(v_body)));

            WriteOnce(v_contact.Warnings);
            WriteOnce(v_stability.Warnings);
        }

        /// <summary>
        /// Any kind other than polygon, segment or point prints the empty-hull text.
        /// </summary>
        private static string HullText(HullKind e_kind)
        {
            switch (e_kind)
            {
                case HullKind.Polygon: return GL.STR("hull Polygon");
                case HullKind.Segment: return GL.STR("hull Segment");
                case HullKind.Point: return GL.STR("hull Point");
                default: return GL.STR("hull Empty");
            }
        }

        /// <summary>
        /// Any verdict other than stable, marginal or unstable falls through to the undefined text.
        /// </summary>
        private static string VerdictText(StabilityVerdict e_verdict)
        {
            switch (e_verdict)
            {
                case StabilityVerdict.Stable: return GL.STR("STABLE");
                case StabilityVerdict.Marginal: return GL.STR("MARGINAL");
                case StabilityVerdict.Unstable: return GL.STR("UNSTABLE");
                default: return GL.STR("UNDEFINED");
            }
        }

        /// <summary>
        /// Prints each distinct string once, in first-seen order; duplicates are removed only
        /// within one list.
        /// </summary>
        private static void WriteOnce(List<string> v_warnings)
        {
            var v_seen = new HashSet<string>();
            foreach (var v_text in v_warnings)
            {
                if (!v_seen.Add(v_text)) continue;
                RhinoApp.WriteLine(v_text);
            }
        }

        /// <summary>
        /// Counts parts per source name, and the sorted dictionary prints the names in sorted
        /// order. Example: parts with sources A, B, A print as "A x2, B x1".
        /// </summary>
        private static string DescribeSources(RigidBody p_body)
        {
            var v_counts = new SortedDictionary<string, int>();
            foreach (var v_part in p_body.Parts)
            {
                var v_name = v_part.Source.ToString();
                v_counts.TryGetValue(v_name, out var v_count);
                v_counts[v_name] = v_count + 1;
            }

            var v_builder = new StringBuilder();
            foreach (var v_pair in v_counts)
            {
                if (v_builder.Length > 0) v_builder.Append(", ");
                v_builder.Append(v_pair.Key).Append(" x").Append(v_pair.Value);
            }
            return v_builder.ToString();
        }
    }
}
