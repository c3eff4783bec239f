/*
 * Registers the en-US text of every message the balance and collapse tools show, with a Localizer
 * that the caller passes in. The only method, Register, makes one RegSTR call per message, and
 * each call pairs a lookup key with a tuple of a culture name and its text. Many texts carry
 * numbered placeholders, so callers fill them at display time. The class keeps no state of its
 * own, so everything registered lives in the Localizer it receives.
 */
using ZensaVan.Localization;

namespace galvaVex.Physics.Localization;

/// <summary>
/// Static and internal, so it is never instantiated and is only reachable from inside this
/// assembly.
/// </summary>
internal static class StringsEn
{
    /// <summary>
    /// Each call gives the key first and the displayed text second, so the two can differ: a short
    /// key such as "Show support" maps to the single word "Support". A key registered here is only
    /// found again if it is spelled exactly the same, including case and spaces.
    /// </summary>
    public static void Register(Localizer L)
    {
        // Commands and guidance
        L.RegSTR("Select solid objects to analyze balance", ("en-US", "Select solid objects to analyze balance"));
        // {0} is a count of objects, and the "(s)" suffix covers both one and many without a
        // separate plural entry. The text also tells the user that the failing objects have been
        // left selected.
        L.RegSTR("Invalid objects selected", ("en-US", "{0} object(s) are not closed solids. They are now selected — fix them and run again."));
        L.RegSTR("Nothing to analyze", ("en-US", "Nothing to analyze."));
        // A zero total would make the weighted average that gives the centre of mass a division by
        // zero, so this text stands in for a result.
        L.RegSTR("Mass is zero", ("en-US", "Total mass is zero — center of mass is undefined."));

        // Output
        L.RegSTR("Analysis header", ("en-US", "--- BalanceSim: {0} body(ies)   Ground={1}  Bodies={2}  Accuracy={3}  contactTol={4}   ({5} ms)"));
        // {0}/{1} reads as an index out of a total, for example "[Body 2/5]". {2} and {3} follow
        // it, so four arguments are needed.
        L.RegSTR("Body header", ("en-US", "[Body {0}/{1}]  top group: {2}   parts: {3}"));
        // The leading spaces indent the line under the body header it follows. {0} takes one of
        // the verdict words registered just below.
        L.RegSTR("Verdict line", ("en-US", "  {0}   tipping angle: {1} deg   margin: {2}"));
        // The verdict words are upper case so they stand out in the report. Each one has its own
        // key, which is the same word.
        L.RegSTR("STABLE", ("en-US", "STABLE"));
        L.RegSTR("MARGINAL", ("en-US", "MARGINAL"));
        L.RegSTR("UNSTABLE", ("en-US", "UNSTABLE"));
        L.RegSTR("ROLLING", ("en-US", "ROLLING"));
        L.RegSTR("SUPPORTED", ("en-US", "SUPPORTED"));
        // "Compact" lines start with two spaces so they nest under a body line. This one is for a
        // body resting on another body instead of on the ground.
        L.RegSTR("Compact supported", ("en-US", "  resting on another body — ground-based numbers do not apply"));
        L.RegSTR("Show labels", ("en-US", "Show labels"));
        L.RegSTR("Button edit", ("en-US", "Edit"));
        // Display toggles
        L.RegSTR("Show support", ("en-US", "Support"));
        // Every display toggle has a short label plus a "Tip ..." key holding its longer tooltip.
        // The pair is linked only by the naming pattern of the keys.
        L.RegSTR("Tip show support", ("en-US", "Show the support polygon and the critical tipping axis."));
        L.RegSTR("Show center", ("en-US", "Centre"));
        L.RegSTR("Tip show center", ("en-US", "Show the centre of mass, the gravity line and where it lands."));
        L.RegSTR("Show force", ("en-US", "Force"));
        L.RegSTR("Tip show force", ("en-US", "Show the load arrows, the axis they would tip the body about, and the safety factor."));

        // Image sequence
        L.RegSTR("Button sequence", ("en-US", "Save images…"));
        // Tells the user that the images come from the viewport as it is currently displayed, so
        // any overlays switched on will appear in the frames.
        L.RegSTR("Tip sequence", ("en-US", "Save the motion as numbered images, captured from the viewport in its current display mode. Turn the display toggles off first if you want the objects alone."));
        L.RegSTR("Sequence title", ("en-US", "Save image sequence"));
        L.RegSTR("Sequence folder", ("en-US", "Folder"));
        L.RegSTR("Sequence prefix", ("en-US", "Name prefix"));
        L.RegSTR("Sequence format", ("en-US", "Format"));
        L.RegSTR("Sequence fps", ("en-US", "Frames per second"));
        // {0} is an image count and {1} the seconds of motion it covers. For example, at 30 frames
        // per second, 4 s of motion gives about 120 images.
        L.RegSTR("Sequence count", ("en-US", "{0} images ({1} s of motion)"));
        // Used when the requested count is above a cap. {0} is the requested number and {1} the
        // number that will actually be saved.
        L.RegSTR("Sequence count capped", ("en-US", "{0} images — only the first {1} will be saved"));
        L.RegSTR("Sequence transparent", ("en-US", "Transparent background"));
        // Explains that transparency only works with PNG, because JPEG has no alpha channel, and
        // that the grid and axes are dropped when it is on.
        L.RegSTR("Tip sequence transparent", ("en-US", "PNG only — JPEG has no alpha channel. The grid and axes are left out when this is on."));
        L.RegSTR("Sequence needs folder", ("en-US", "Choose a folder first."));
        // {0} is seconds and {1} a core count, so the solve time can be read against the
        // parallelism used.
        L.RegSTR("Solve elapsed", ("en-US", "solved in {0} s ({1} cores)"));

        // Fast solve

        L.RegSTR("Fast solve", ("en-US", "Fast"));
        // Warns that fast mode is not repeatable: two solves of the same scene can end
        // differently. It uses a plain hyphen, while many other texts here use an em dash.
        L.RegSTR("Tip fast solve", ("en-US", "Collision engine only. Several times faster, but the same scene solved twice ends slightly differently - a few objects land up to half a box away. Leave it off when the numbers have to be comparable."));
        // Caveat attached to the collapse line of a fast solve; it tells the user why a
        // second run is not expected to reproduce the first one.
        L.RegSTR("Collapse fast solve", ("en-US", "solved in fast mode - running it again will differ slightly"));

        // Solving progress
        L.RegSTR("Solving title", ("en-US", "Simulating"));
        // The middle dot is a literal character, and {1} is a percentage without its sign; the "%"
        // is already part of the template.
        L.RegSTR("Solving bodies", ("en-US", "{0} bodies · {1}%"));
        // Promises that stopping early keeps the partial result, and offers Esc as an alternative
        // to the Stop button.
        L.RegSTR("Solving hint", ("en-US", "Press Esc or Stop to end early - what has been solved so far is kept."));
        L.RegSTR("Solving stopping", ("en-US", "Stopping…"));
        // {1} is the length of the last run in seconds, and it is the basis for the estimate in
        // {0}.
        L.RegSTR("Sequence count estimate", ("en-US", "about {0} images (last run was {1} s)"));
        // Used when no earlier run exists to estimate from. {0} is the upper limit on the number
        // of images.
        L.RegSTR("Sequence count unknown", ("en-US", "Image count depends on how long the motion runs (at most {0})."));
        L.RegSTR("Simulate progress", ("en-US", "Simulating {0} bodies… {1}%"));
        L.RegSTR("Simulate stopped", ("en-US", "Stopped - the rest of the motion was not solved"));
        L.RegSTR("Sequence progress", ("en-US", "Saving image {0} of {1}…"));
        L.RegSTR("Sequence saved", ("en-US", "Saved {0} image(s) to {1}"));
        L.RegSTR("Sequence stopped", ("en-US", "Stopped - kept {0} image(s) in {1}"));
        // Shown when image files cannot be written on the current platform because its drawing
        // library is missing.
        L.RegSTR("Sequence not supported", ("en-US", "This build of Rhino cannot write image files - the drawing library is not available on this platform."));
        L.RegSTR("Button browse", ("en-US", "Browse…"));

        // Dialog
        L.RegSTR("Button save", ("en-US", "Save"));
        L.RegSTR("Button cancel", ("en-US", "Cancel"));
        L.RegSTR("Tip show labels", ("en-US", "Turn the verdict labels off when many bodies overlap. The centre of mass, gravity line and support polygon stay."));
        // Rolling bodies have no fixed contact edge, so no tipping angle is given. Only the
        // support description is shown, {0} with its kind in {1}.
        L.RegSTR("Compact rolling", ("en-US", "  rolls — the contact moves, so there is no tipping angle   support {0} ({1})"));
        L.RegSTR("Rolling motion", ("en-US", "  it rolled — the contact kept moving instead of tipping over"));
        L.RegSTR("UNDEFINED", ("en-US", "UNDEFINED"));
        // {2} is a length unit name, and the literal "^2" after it turns it into an area unit, so
        // {1} is read as area in that unit squared.
        L.RegSTR("Support report", ("en-US", "  Support: {0}   area {1} {2}^2   contact points {3}"));
        // Five values in fixed order: weight, tipping force, the height it acts at, sliding force,
        // and an acceleration ratio to g. Forces are in newtons.
        L.RegSTR("Force report", ("en-US", "  Weight {0} N   tipping force {1} N at height {2}   sliding force {3} N   a/g {4}"));
        // Mass is in grams here, while volume uses the unit {2} with a literal "^3".
        L.RegSTR("Mass report", ("en-US", "  Mass {0} g   volume {1} {2}^3"));
        L.RegSTR("Center of mass report", ("en-US", "  Center of mass {0}, {1}, {2}"));
        // {0} takes one of the entries "exact" or "approximate" registered next, and {1} names
        // what the mass was computed from.
        L.RegSTR("Mass source report", ("en-US", "  Mass is {0}, computed from: {1}"));
        L.RegSTR("exact", ("en-US", "exact"));
        L.RegSTR("approximate", ("en-US", "approximate"));
        // {1} is the default density in g/cc. The density column tooltip further down states a
        // default of 1.0.
        L.RegSTR("Default density used", ("en-US", "{0} part(s) had no Density user text — used the default {1} g/cc."));

        // Dialog
        L.RegSTR("Balance form title", ("en-US", "Balance Simulation"));
        L.RegSTR("Section objects", ("en-US", "Objects"));
        L.RegSTR("Section options", ("en-US", "Options"));
        L.RegSTR("Section force", ("en-US", "External force"));
        L.RegSTR("Section result", ("en-US", "Result"));
        L.RegSTR("Column layer", ("en-US", "Layer"));
        L.RegSTR("Column name", ("en-US", "Name"));
        L.RegSTR("Column material", ("en-US", "Material"));
        L.RegSTR("Button add objects", ("en-US", "Add Objects"));
        L.RegSTR("Tip add objects", ("en-US", "Add the objects to analyze. Takes the current viewport selection, or asks you to pick."));
        L.RegSTR("Tip friction table", ("en-US", "Edit the static friction coefficient of each material name. Shared by every model."));
        L.RegSTR("Button defaults", ("en-US", "Defaults"));
        L.RegSTR("Friction table title", ("en-US", "Material friction table"));
        // States the fallback friction coefficient of 0.4 for an empty cell, and that the table is
        // shared by every model, not stored per model.
        L.RegSTR("Friction table note", ("en-US", "Static friction by material name. Objects find it through their Material user text, and every model shares it. Leave a value empty to fall back to the default 0.4."));
        L.RegSTR("Friction table reset ask", ("en-US", "Restore the built-in values? Materials you added are kept."));
        // The placeholders appear out of order: {1} is the rejected text and {0} the material, so
        // the caller passes the material first. The escaped quotes show the bad value in quotation
        // marks, and the allowed range of 0 to 10 is stated in the text.
        L.RegSTR("Friction table bad value", ("en-US", "\"{1}\" is not a valid friction coefficient for {0}. Enter a number between 0 and 10."));
        // {0} is the location where writing failed.
        L.RegSTR("Friction table save failed", ("en-US", "Could not write the friction table to {0}."));
        L.RegSTR("Button add", ("en-US", "Add"));
        L.RegSTR("Button remove", ("en-US", "Remove"));
        L.RegSTR("Button clear", ("en-US", "Clear"));
        L.RegSTR("Button analyze", ("en-US", "Analyze"));
        L.RegSTR("Button simulate", ("en-US", "Simulate"));
        L.RegSTR("Button stop", ("en-US", "Stop"));
        L.RegSTR("Tip stop", ("en-US", "Stop the playback and jump to the final pose. Esc does the same."));
        // {0} is the time limit in seconds. The text says rolling bodies never come to rest on
        // their own, so they can run until the limit.
        L.RegSTR("Collapse still moving", ("en-US", "still moving when the {0} s limit was reached — rolling bodies do not settle on their own"));
        // A load that keeps acting keeps accelerating the body, and the text points to the
        // checkbox that turns it into a single push.
        L.RegSTR("Collapse sustained", ("en-US", "the load keeps acting, so it never stops gaining speed - the further it travels the harder it hits. Uncheck \"load keeps acting\" to push and let go."));
        // {0} counts bodies that overlap at the start. The text explains that collision uses
        // convex hulls, so a concave support such as stairs can swallow what rests on it, and it
        // recommends marking such supports Fixed.
        L.RegSTR("Collapse concave", ("en-US", "{0} bodies already overlap at the start — collision uses convex hulls, so a concave support such as stairs swallows what stands on it. Tick Fixed on supports that do not move."));
        // Fixed bodies do not move, so anything that hits them stops there. "body/bodies" covers
        // both one and many.
        L.RegSTR("Collapse fixed", ("en-US", "{0} body/bodies are marked Fixed - they do not move, so whatever hits them stops there"));
        L.RegSTR("Button close", ("en-US", "Close"));
        L.RegSTR("Label accuracy", ("en-US", "Accuracy"));
        L.RegSTR("Label ground", ("en-US", "Ground"));
        L.RegSTR("Label bodies", ("en-US", "Bodies"));
        L.RegSTR("Label push height", ("en-US", "Push height"));
        L.RegSTR("Label force newton", ("en-US", "Force (N)"));
        L.RegSTR("Live update", ("en-US", "Update automatically when the objects move"));
        L.RegSTR("Select objects to add", ("en-US", "Select objects to add"));
        L.RegSTR("Missing object", ("en-US", "(deleted)"));
        // Three arguments: a body count, a verdict summary, and milliseconds.
        L.RegSTR("Summary line", ("en-US", "{0} body(ies)   {1}   ({2} ms)"));
        L.RegSTR("Form body line", ("en-US", "{0}   mass {1} g"));
        L.RegSTR("Pick the force application point", ("en-US", "Pick the point where the force is applied"));
        L.RegSTR("Pick the force direction", ("en-US", "Pick the force direction"));
        L.RegSTR("Force never fails", ("en-US", "This direction never tips, slides or lifts the body at any magnitude."));
        // Three growth factors, for tipping, sliding and lifting. The literal "∞" in the text is
        // what marks a failure mode that cannot happen.
        L.RegSTR("Force factors", ("en-US", "  How many times the loads can grow before:  tipping x{0}   sliding x{1}   lifting x{2}   (\"∞\" = cannot happen)"));
        // With zero friction any horizontal load slides the body, so this text asks for a friction
        // coefficient to be set.
        L.RegSTR("Zero friction", ("en-US", "Friction is 0 — any horizontal load slides the body. Set a friction coefficient."));
        L.RegSTR("Column mass", ("en-US", "Mass"));
        L.RegSTR("Column force", ("en-US", "Load"));
        L.RegSTR("Column point", ("en-US", "Point"));
        L.RegSTR("Column direction", ("en-US", "Direction"));
        L.RegSTR("Column newton", ("en-US", "N"));
        L.RegSTR("Sustained load", ("en-US", "Load keeps acting after it starts to tip (off = push and let go)"));
        L.RegSTR("Button reset", ("en-US", "Reset"));
        // An extended form of "Summary line" with separate self-weight and under-load results, so
        // it needs four arguments.
        L.RegSTR("Summary with load", ("en-US", "{0} body(ies)   self-weight: {1}   under load: {2}   ({3} ms)"));
        L.RegSTR("HOLD holds", ("en-US", "HOLDS"));
        L.RegSTR("HOLD fails", ("en-US", "FAILS"));
        L.RegSTR("mode tip", ("en-US", "tipping"));
        L.RegSTR("mode slide", ("en-US", "sliding"));
        L.RegSTR("mode lift", ("en-US", "lifting"));
        L.RegSTR("mode none", ("en-US", "none"));

        // Settle
        L.RegSTR("Cannot settle", ("en-US", "Cannot find a resting pose for this body."));
        // {0} is the number of tips tried. The text notes that curved bodies may never settle.
        L.RegSTR("Settle did not converge", ("en-US", "Still not resting after {0} tips. Curved bodies may never settle."));

        // The quasi-static rotation model cannot follow lifting or sliding, so this text stops the
        // motion and suggests reducing the force.
        L.RegSTR("Load lifts or slides", ("en-US", "The load lifts or slides the body — a quasi-static rotation model cannot follow that. Reduce the force or check the critical values."));
        L.RegSTR("Balanced on edge", ("en-US", "Center of mass sits exactly over the contact — neutral equilibrium, no direction to fall."));
        L.RegSTR("Already resting", ("en-US", "  Already resting — no rotation needed."));
        // {0} is the tip count and {1} the total rotation in degrees. "tip(s)" covers a single
        // tip.
        L.RegSTR("Settled", ("en-US", "  Settled after {0} tip(s), total rotation {1} deg."));
        L.RegSTR("Dropped to ground", ("en-US", "  Lowered {0} onto the shared ground plane."));

        // Enum labels
        L.RegSTR("accuracy Exact", ("en-US", "Exact"));
        L.RegSTR("accuracy Fast", ("en-US", "Fast"));
        L.RegSTR("ground Auto", ("en-US", "Auto"));
        L.RegSTR("ground World", ("en-US", "World XY"));
        L.RegSTR("ground CPlane", ("en-US", "CPlane"));
        // The four body-grouping labels match the four modes listed in the "Tip bodies" text
        // further down.
        L.RegSTR("bodies AllAsOne", ("en-US", "All as one"));
        L.RegSTR("bodies ByTopGroup", ("en-US", "By group"));
        L.RegSTR("bodies ByProximity", ("en-US", "By proximity"));
        L.RegSTR("bodies Separate", ("en-US", "Per object"));

        // Simulation engine choice
        L.RegSTR("Label physics", ("en-US", "Physics"));
        // The four engine choices are explained together in "Tip physics" just below.
        L.RegSTR("physics Auto", ("en-US", "Automatic"));
        L.RegSTR("physics Tipping", ("en-US", "Tipping integration"));
        L.RegSTR("physics Settle", ("en-US", "Settle (no inertia)"));
        L.RegSTR("physics Engine", ("en-US", "Collision engine"));
        // Automatic mode picks the collision engine only when bodies can hit each other. The text
        // also warns that Settle drops inertia and ignores other bodies.
        L.RegSTR("Tip physics", ("en-US", "Automatic uses the collision engine only when bodies can hit each other, otherwise the tipping integration. Settle drops inertia and stops at the first resting pose — a modelling aid, and it ignores other bodies."));

        // The support hull kinds get short lower-case nouns so they can be put into sentences such
        // as "Degenerate contact" and the compact support lines.
        L.RegSTR("hull Polygon", ("en-US", "face"));
        L.RegSTR("hull Segment", ("en-US", "line"));
        L.RegSTR("hull Point", ("en-US", "point"));
        L.RegSTR("hull Empty", ("en-US", "none"));

        // Tips
        L.RegSTR("Tip accuracy", ("en-US", "Exact: integrate the solid. Fast: use the render mesh — much faster, volume off by ~0.1%. Same verdict."));
        L.RegSTR("Tip ground", ("en-US", "The plane the body stands on. Auto passes through the lowest point of the selection."));
        L.RegSTR("Tip ground level", ("en-US", "Height of the ground plane, in model units. World XY and CPlane only."));
        L.RegSTR("Tip bodies", ("en-US", "How the selection is split into rigid bodies — all as one / per group / welded by proximity / per object. Collapse simulation needs per object."));
        // A push height of 0 means the centre-of-mass height. The setting only affects the
        // reported force, not the loads the user placed.
        L.RegSTR("Tip push height", ("en-US", "Height at which the reported tipping force is applied. 0 = centre-of-mass height. Does not move your loads."));
        // The hint 1 kgf ≈ 9.81 N is standard gravity, so a 2 kg push is about 19.6 N.
        L.RegSTR("Tip force newton", ("en-US", "Magnitude in newtons given to the next load you add. 1 kgf is about 9.81 N."));
        L.RegSTR("Tip speed", ("en-US", "Playback speed. The physics is solved once up front, so this only changes how fast you watch it."));
        L.RegSTR("Tip marginal angle", ("en-US", "Below this tipping angle a body is reported MARGINAL instead of STABLE."));
        L.RegSTR("Column density", ("en-US", "Density"));
        L.RegSTR("Column friction", ("en-US", "Friction"));
        L.RegSTR("Column fixed", ("en-US", "Fixed"));
        L.RegSTR("verdict fixed", ("en-US", "FIXED"));
        // {0} is the number of selected objects. Leaving the field empty means the document value
        // is used.
        L.RegSTR("Menu apply to", ("en-US", "Applies to the {0} selected objects. Leave empty to use the document value."));
        L.RegSTR("Menu set density", ("en-US", "Set density..."));
        L.RegSTR("Menu set friction", ("en-US", "Set friction..."));
        L.RegSTR("Menu fixed off", ("en-US", "Clear fixed"));
        L.RegSTR("Menu fixed on", ("en-US", "Mark as fixed"));
        L.RegSTR("value overridden", ("en-US", "edited"));
        L.RegSTR("density default", ("en-US", "default"));
        L.RegSTR("density inherited", ("en-US", "from parent block"));
        // Edits to density and friction stay with the analysis and are never written back to the
        // object. When there is neither user text nor a material, 1.0 g/cc is assumed.
        L.RegSTR("Tip density column", ("en-US", "g/cc from the object's Density user text or Material name. With neither, 1.0 is assumed. Density and friction can be edited by double-clicking the cell or from the right-click menu — the change is kept with this analysis and is never written to the object."));
        L.RegSTR("Tip list grip", ("en-US", "Drag to make the object list taller or shorter."));
        L.RegSTR("Tip simulate", ("en-US", "With inertia — keeps its speed through every landing, so it can tumble further."));
        L.RegSTR("Tip reset", ("en-US", "Put everything back, load points included."));
        L.RegSTR("Tip analyze", ("en-US", "Re-run the analysis. Needed after a CPlane, unit, tolerance or material table change."));
        L.RegSTR("Analyzing", ("en-US", "Analyzing…"));
        L.RegSTR("Progress mass", ("en-US", "Computing mass"));
        L.RegSTR("Progress contact", ("en-US", "Computing contact and stability"));
        // The degree sign is part of the template, so {0} is a bare number. {2} and {3} are the
        // support and its hull kind.
        L.RegSTR("Compact body", ("en-US", "  tilt {0}° to fall   margin {1}   support {2} ({3})"));
        L.RegSTR("Compact load", ("en-US", "  {0} load(s), {1} N → {2}"));
        // Four values joined by middle dots: an outcome, seconds, degrees, and an impact count.
        L.RegSTR("Compact motion", ("en-US", "  {0} · {1} s · {2}° · {3} impact(s)"));
        L.RegSTR("Compact collapse", ("en-US", "  collapse — {0} bodies colliding, {1} moved, {2} s"));
        L.RegSTR("Label ground level", ("en-US", "Ground Z"));
        L.RegSTR("Label marginal angle", ("en-US", "Marginal"));

        // Animation
        L.RegSTR("Section animation", ("en-US", "Motion (Simulate)"));
        L.RegSTR("Label speed", ("en-US", "Playback"));
        L.RegSTR("Show animation", ("en-US", "Show the motion (off = jump straight to the final pose)"));
        // {0} takes one of the "outcome ..." texts registered below it.
        L.RegSTR("Animation outcome", ("en-US", "Tipping: {0}"));
        L.RegSTR("outcome overturned", ("en-US", "settled in a new pose"));
        L.RegSTR("outcome returned", ("en-US", "tilted but came back"));
        L.RegSTR("outcome still moving", ("en-US", "still moving when the simulation ended"));
        L.RegSTR("outcome aborted", ("en-US", "stopped — outside what this model can follow"));
        L.RegSTR("outcome did not start", ("en-US", "does not tip"));
        L.RegSTR("Cannot animate", ("en-US", "Cannot animate this body."));
        L.RegSTR("Will not tip", ("en-US", "Statically stable and nothing pushes it — add a load or tilt it first."));
        // Free fall is not modelled, so a floating body is lowered first. {0} is the gap that was
        // removed.
        L.RegSTR("Dropped before animating", ("en-US", "The body floated {0} above the ground — it was lowered before the animation (free fall is not modelled)."));
        L.RegSTR("Too many impacts", ("en-US", "More than {0} impacts — it keeps tumbling."));
        L.RegSTR("Animation stalled", ("en-US", "Rotation stopped making progress — the contact is degenerate."));
        L.RegSTR("Animation time limit", ("en-US", "Reached the {0} s limit while still moving."));

        // Verdicts and tips
        L.RegSTR("Cannot judge without contact", ("en-US", "No contact — stability cannot be judged."));
        L.RegSTR("Center of mass at or below ground", ("en-US", "Center of mass is at or below the ground plane — tipping angle is undefined."));
        L.RegSTR("Point contact verdict", ("en-US", "Point contact — no support area exists, so any perturbation tips it."));
        L.RegSTR("Line contact verdict", ("en-US", "Line contact — free to tip about that line."));
        // Compares the two forces in newtons. Sliding wins when {0} is the smaller value, for
        // example 30 N against 45 N.
        L.RegSTR("Slides before tipping", ("en-US", "Slides before tipping: sliding needs {0} N, tipping needs {1} N."));
        L.RegSTR("Group members auto included", ("en-US", "{0} unselected group member(s) were included to keep each group one rigid body."));
        L.RegSTR("Hidden or locked members included", ("en-US", "{0} of them are hidden or locked — their mass is counted."));
        L.RegSTR("Partial group selection", ("en-US", "{0} group(s) are only partly selected. The rigid body may be incomplete."));
        L.RegSTR("Ambiguous group membership", ("en-US", "{0} object(s) belong to overlapping groups — the top group is ambiguous."));
        // {0} is the depth below the plane, which shows how far the chosen ground cuts into the
        // geometry.
        L.RegSTR("Below ground plane", ("en-US", "Geometry reaches {0} below the ground plane."));
        L.RegSTR("No contact found", ("en-US", "No contact points found within {0}. Check the ground plane."));
        L.RegSTR("Degenerate contact", ("en-US", "Contact is a {0} — statically unstable under the rigid-body assumption. Elastic flattening is outside this analysis."));
        // Tolerance-based support comes from curved faces that lie within {0} of the ground, so
        // the real contact is a point or a line and the stability shown is too high.
        L.RegSTR("Tolerance induced support", ("en-US", "The support area comes only from curved faces within {0} — true contact is a point or a line. Stability is overestimated."));
        L.RegSTR("Brep is not a closed solid", ("en-US", "Object is not a closed solid. Open surfaces give plausible but wrong volumes."));
        L.RegSTR("Extrusion is not a closed solid", ("en-US", "Extrusion has no caps. Open extrusions give plausible but wrong volumes."));
        L.RegSTR("Mesh is not closed", ("en-US", "Mesh is not closed."));
        L.RegSTR("SubD is not a closed solid", ("en-US", "SubD is not a closed solid."));
        L.RegSTR("SubD to mesh conversion failed", ("en-US", "SubD to mesh conversion failed."));
        // {0} is filled with the name of the geometry type that was rejected.
        L.RegSTR("Unsupported geometry type", ("en-US", "Unsupported geometry type: {0}"));
        L.RegSTR("Volume is zero or negative", ("en-US", "Volume is zero or negative ({0})."));
        L.RegSTR("Transform failed", ("en-US", "Failed to transform geometry."));
        L.RegSTR("Mass computation failed", ("en-US", "Mass computation failed."));
        // {0} is the nesting limit. Going over it is taken as a sign of a possible circular block
        // definition.
        L.RegSTR("Block nesting too deep", ("en-US", "Block nesting exceeds {0} levels. Possible circular definition."));
        L.RegSTR("Block definition missing", ("en-US", "Block definition is missing."));
        // {0} is the raw user text that was read. Zero and negative values count as unreadable,
        // and the default density is used instead.
        L.RegSTR("Density value unreadable", ("en-US", "Density user text \"{0}\" is not a positive number. Using the default."));
    }
}
