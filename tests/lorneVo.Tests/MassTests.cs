/*
 * Tests where density, mass and friction values come from, and how parts combine into a body. The
 * density tests write a material entry into the settings file with UTL.SaveSetting and call
 * Invalidate so the table rereads it. The entry is blanked again in a finally block. MassResolver
 * is checked in millimetres and metres, for a block instance, and against an open mesh. MassCache
 * is checked by counting measurements. The body test traces the parallel-axis inertia by hand. The
 * friction tests cover per-object precedence and the body taking the lowest value.
 */
using galvaVex.Physics.Analysis;
using galvaVex.Physics.Model;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using ZensaVan.Utilities;

namespace lorneVo.Tests
{
    /// <summary>Mass, density and friction: where each value comes from and how the parts add up.</summary>
    public class MassTests
    {
        [Fact]
        public void Density_FollowsAttributeThenGeometryThenMaterialThenParent_AndKeepsUnreadableText()
        {
            using RhinoDoc v_doc = Kit.Doc();
            // The finally block blanks the Steel entry even when an assert fails, so later tests
            // never see it.
            try
            {
                UTL.SaveSetting(MaterialDensityTable.IniPath, "weightdensity", "material", "Steel");
                UTL.SaveSetting(MaterialDensityTable.IniPath, "weightdensity", "density", "7.85");
                // Without this the table could keep values it read before the save.
                MaterialDensityTable.Invalidate();

                RhinoObject v_both = Kit.Box(v_doc, 0, 0, 0, 1, 1, 1, Kit.Text("Density", "2.5"));
                // The attribute says 2.5 and the geometry says 9. The attribute wins.
                v_both.Geometry.SetUserString("Density", "9");
                // "heavy" cannot be parsed, so the geometry's 3 is used.
                RhinoObject v_geometry = Kit.Box(v_doc, 0, 0, 0, 1, 1, 1, Kit.Text("Density", "heavy"));
                v_geometry.Geometry.SetUserString("Density", "3");
                // The lowercase "steel" is expected to match the Steel entry. The attribute "-4"
                // is not used as the density and is kept as UnparsableValue.
                RhinoObject v_material = Kit.Box(v_doc, 0, 0, 0, 1, 1, 1, Kit.Text("Material", "steel"));
                v_material.Attributes.SetUserString("Density", "-4");
                RhinoObject v_plain = Kit.Box(v_doc, 0, 0, 0, 1, 1, 1);

                DensityInfo v_info = DensityResolver.Resolve(v_both);
                Assert.Equal((2.5, DensityOrigin.AttributeUserText), (v_info.Density, v_info.Origin));
                v_info = DensityResolver.Resolve(v_geometry);
                Assert.Equal((3.0, DensityOrigin.GeometryUserText), (v_info.Density, v_info.Origin));
                v_info = DensityResolver.Resolve(v_material);
                Assert.Equal((7.85, DensityOrigin.MaterialTable, "-4"), (v_info.Density, v_info.Origin, v_info.UnparsableValue));

                // A parent's density passes down, a defaulted parent's does not.
                v_info = DensityResolver.Resolve(v_plain, new DensityInfo { Density = 5, Origin = DensityOrigin.Override, MaterialName = "Cast" });
                // A parent whose origin is Override passes its density 5 and its material name
                // down, with the origin Inherited.
                Assert.Equal((5.0, DensityOrigin.Inherited, "Cast"), (v_info.Density, v_info.Origin, v_info.MaterialName));
                // A parent that has only a Density value, with no origin set, is ignored, and the
                // object falls to 1.0 with the Default origin.
                v_info = DensityResolver.Resolve(v_plain, new DensityInfo { Density = 5 });
                Assert.Equal((1.0, DensityOrigin.Default), (v_info.Density, v_info.Origin));
            }
            finally
            {
                UTL.SaveSetting(MaterialDensityTable.IniPath, "weightdensity", "material", "");
                // Invalidate again so the blanked entry is reread.
                MaterialDensityTable.Invalidate();
            }
        }

        [Fact]
        public void Mass_IsVolumeTimesDensityInGrams_WithOverrides_BlocksInheritingDensity_AndOpenMeshesRefused()
        {
            using RhinoDoc v_doc = Kit.Doc();
            // 10 × 20 × 30 = 6000 mm³ at density 2.
            RhinoObject v_box = Kit.Box(v_doc, 0, 0, 0, 10, 20, 30, Kit.Text("Density", "2"));
            // A 10 mm cube, 1000 mm³, with no density text of its own.
            RhinoObject v_other = Kit.Box(v_doc, 100, 0, 0, 110, 10, 10);

            var v_options = MassOptions.FromDocument(v_doc);
            // The override is keyed by object id and applies only to v_other.
            v_options.DensityOverrides = new Dictionary<Guid, double> { { v_other.Id, 7.85 } };
            MassResult v_mass = MassResolver.Compute(new[] { v_box, v_other }, v_options);

            // Millimetres: 6000 mm^3 at 2 g/cc is 12 g; 1000 mm^3 at 7.85 g/cc is 7.85 g.
            Assert.Equal(12.0, v_mass.Parts[0].Mass, 9);
            // The centre of mass is the box centre.
            Assert.Equal(new Point3d(5, 10, 15), v_mass.Parts[0].CenterOfMass);
            Assert.Equal(MassSource.MeshObject, v_mass.Parts[0].Source);
            Assert.Equal((7.85, DensityOrigin.Override), (Math.Round(v_mass.Parts[1].Mass, 9), v_mass.Parts[1].DensityOrigin));
            // Neither object fell to the default: one has density text and the other an override.
            Assert.Equal(0, v_mass.DefaultedDensityCount);

            // In metres the same box holds a billion times the volume.
            v_doc.ModelUnitSystem = UnitSystem.Meters;
            // 6000 m³ is 6e9 cm³, and at 2 g/cc that gives 12e9 g.
            Assert.Equal(12.0e9, MassResolver.Compute(new[] { v_box }, MassOptions.FromDocument(v_doc)).Parts[0].Mass, 3);
            // Millimetres are restored, so the block checks below use the same units as before.
            v_doc.ModelUnitSystem = UnitSystem.Millimeters;

            // A block's mesh with no density of its own takes the instance's, placed by the instance transform.
            int n_def = v_doc.InstanceDefinitions.Add("cube", "", Point3d.Origin, Kit.BoxMesh(0, 0, 0, 10, 10, 10), null);
            // The instance is lifted 50 in Z and carries Density 3.
            RhinoObject v_instance = v_doc.Objects.Find(v_doc.Objects.AddInstanceObject(n_def, Transform.Translation(0, 0, 50), Kit.Text("Density", "3")));
            MassPart v_part = MassResolver.Compute(new[] { v_instance }, v_options).Parts.Single();
            // 1000 mm³ is 1 cm³, and at 3 g/cc that is 3 g. The part records the instance id.
            Assert.Equal((3.0, DensityOrigin.Inherited, v_instance.Id), (Math.Round(v_part.Mass, 9), v_part.DensityOrigin, v_part.InstanceObjectId));
            // The definition's centre (5,5,5) moved up 50 gives (5,5,55).
            Assert.True(v_part.CenterOfMass.DistanceTo(new Point3d(5, 5, 55)) < 1e-9);

            // An open mesh gives no part: its id is invalid and the reason is told.
            RhinoObject v_sheet = Kit.Sheet(v_doc);
            MassResult v_bad = MassResolver.Compute(new[] { v_sheet, Kit.Box(v_doc, 0, 0, 0, 1, 1, 1) }, v_options);
            // Only the sheet is invalid; the unit box still yields a part.
            Assert.Equal(new[] { v_sheet.Id }, v_bad.InvalidObjectIds);
            Assert.Contains("Mesh is not closed.", v_bad.Warnings);
            // The count is 1, though neither object carries density text or an override.
            Assert.Equal(1, v_bad.DefaultedDensityCount);
        }

        [Fact]
        public void MassCache_ReusesParts_UntilTheDensityTextChanges()
        {
            using RhinoDoc v_doc = Kit.Doc();
            RhinoObject v_box = Kit.Box(v_doc, 0, 0, 0, 10, 10, 10);
            var v_cache = new MassCache();
            var v_options = MassOptions.FromDocument(v_doc);
            // The callback counts each fresh measurement.
            int n_measured = 0;

            MassResolver.Compute(new[] { v_box }, v_options, v_cache, _ => n_measured++);
            MassResult v_again = MassResolver.Compute(new[] { v_box }, v_options, v_cache, _ => n_measured++);
            // The second Compute reuses the cached part, so the count stays 1. At the default
            // density 1, 1000 mm³ gives 1 g.
            Assert.Equal((1, 1.0), (n_measured, Math.Round(v_again.Parts[0].Mass, 9)));

            // Changing the density text makes the cached part stale. The box is measured again
            // (count 2) and weighs 4 g.
            v_box.Attributes.SetUserString("Density", "4");
            v_again = MassResolver.Compute(new[] { v_box }, v_options, v_cache, _ => n_measured++);
            Assert.Equal((2, 4.0), (n_measured, Math.Round(v_again.Parts[0].Mass, 9)));
        }

        [Fact]
        public void Body_AddsPartsAboutTheSharedCentre_WithTheParallelAxisTerm()
        {
            using RhinoDoc v_doc = Kit.Doc();
            // Two 10 mm cubes of 1 g each, centres 30 mm apart along X.
            var v_body = Kit.Body(v_doc, Kit.Box(v_doc, 0, 0, 0, 10, 10, 10), Kit.Box(v_doc, 30, 0, 0, 40, 10, 10));

            // Each cube is 1000 mm³ at density 1, so each weighs 1 g.
            Assert.Equal(2.0, v_body.Mass, 9);
            // The centres (5,5,5) and (35,5,5) average to (20,5,5).
            Assert.Equal(new Point3d(20, 5, 5), v_body.CenterOfMass);
            // A cube's own moment is m(a^2+a^2)/12; each cube sits 15 mm off the shared centre.
            double f_own = 1.0 * 200 / 12;
            // About X, the offsets along X add no parallel-axis term, so the total is 2 × 16.67.
            Assert.Equal(2 * f_own, v_body.InertiaTensor[0, 0], 6);
            // About Y, each cube is 15 off the centre, adding 1 × 15² = 225. The total is 2 ×
            // (16.67 + 225) ≈ 483.3.
            Assert.Equal(2 * (f_own + 225), v_body.InertiaTensor[1, 1], 6);
            // The layout is symmetric, so the product term is 0.
            Assert.Equal(0, v_body.InertiaTensor[0, 1], 6);
            Assert.True(v_body.IsExact);

            // A body with no parts is degenerate.
            Assert.True(new galvaVex.Physics.Model.RigidBody().IsDegenerate);
        }

        [Fact]
        public void Friction_FollowsUserTextThenMaterialThenDefault_AndTheBodyTakesItsLowest()
        {
            using RhinoDoc v_doc = Kit.Doc();
            // Saving the built-in table makes sure the Ice and Rubber entries exist.
            MaterialFrictionTable.Save(MaterialFrictionTable.Defaults());
            RhinoObject v_text = Kit.Box(v_doc, 0, 0, 0, 1, 1, 1, Kit.Text("Friction", "0.25"));
            RhinoObject v_geometry = Kit.Box(v_doc, 0, 0, 0, 1, 1, 1, Kit.Text("Friction", "11"));
            // The attribute's 11 is not taken and the geometry's 0.3 is. The origin is still
            // UserText.
            v_geometry.Geometry.SetUserString("Friction", "0.3");
            RhinoObject v_ice = Kit.Box(v_doc, 0, 0, 0, 1, 1, 1, Kit.Text("Material", "Ice"));
            // The friction text cannot be read, so the Ice entry from the table gives 0.05 and the
            // text is kept as unparsable.
            v_ice.Attributes.SetUserString("Friction", "slippery");
            RhinoObject v_plain = Kit.Box(v_doc, 0, 0, 0, 1, 1, 1);

            // 0.4 is the fallback passed in.
            FrictionInfo v_info = FrictionResolver.Resolve(v_text, 0.4);
            Assert.Equal((0.25, FrictionOrigin.UserText), (v_info.Friction, v_info.Origin));
            v_info = FrictionResolver.Resolve(v_geometry, 0.4);
            Assert.Equal((0.3, FrictionOrigin.UserText), (v_info.Friction, v_info.Origin));
            v_info = FrictionResolver.Resolve(v_ice, 0.4);
            Assert.Equal((0.05, FrictionOrigin.MaterialTable, "slippery"), (v_info.Friction, v_info.Origin, v_info.UnparsableValue));
            // A material named by the caller wins over the object's; no entry falls to the default.
            Assert.Equal(0.9, FrictionResolver.Resolve(v_ice, 0.4, "Rubber").Friction);
            v_info = FrictionResolver.Resolve(v_plain, 0.4);
            Assert.Equal((0.4, FrictionOrigin.Default), (v_info.Friction, v_info.Origin));

            // A body slides on its most slippery object; an override replaces what the object says.
            var v_entry = new BodyResult();
            // The two objects give 0.25 and the default 0.4. The body takes 0.25, and
            // MixedFriction is true because they differ.
            v_entry.Objects.AddRange(new[] { v_text, v_plain });
            var v_options = new AnalysisOptions { Friction = 0.4 };
            BalanceAnalyzer.ResolveFriction(v_entry, v_options);
            Assert.Equal((0.25, FrictionOrigin.UserText, true), (v_entry.Friction, v_entry.FrictionOrigin, v_entry.MixedFriction));
            // With the override, the text object reads 0.6. The lower value is then the plain
            // object's default 0.4.
            v_options.FrictionOverrides = new Dictionary<Guid, double> { { v_text.Id, 0.6 } };
            BalanceAnalyzer.ResolveFriction(v_entry, v_options);
            Assert.Equal((0.4, FrictionOrigin.Default), (v_entry.Friction, v_entry.FrictionOrigin));
        }
    }
}
