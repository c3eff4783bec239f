using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using GrasshopperHost;
using Xunit;

namespace galvaVex.GH.Tests
{
    public class HostTests
    {
        /// <summary>
        /// As the host does: load galvaVex.gha by path, make every component and
        /// solve it in a document. Each has three iterations to run (its first item input holds three
        /// items), is solved twice, and must still show the evaluation error exactly once and no output.
        /// </summary>
        [Fact]
        public void Gha_LoadedByPath_EveryComponentAnswersTheEvaluationErrorOncePerSolution()
        {
            Assembly v_gha = GhaHost.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "galvaVex.gha"));

            var v_components = GhaHost.Components(v_gha);
            Assert.Equal(new[]
            {
                "Arc Blend", "Change Degree by Points", "Flip Curve", "Split Polyline by Angle", "Symmetric Curve",
                "Extrude Mesh", "Mesh Pipe", "Render Meshes", "Change Surface Degree by Points", "Symmetric Surface",
                "Bezier Mapper", "Callouts", "Export", "Multiline Text Object", "View Capture",
            }, v_components.Select(c => c.Name));
            Assert.All(v_components, c => Assert.Equal("galvaVex", c.Category));
            Assert.Equal(v_components.Count, v_components.Select(c => c.ComponentGuid).Distinct().Count());

            foreach (GH_Component v_c in v_components)
            {
                IGH_Param v_item = v_c.Params.Input.FirstOrDefault(p => p.Access == GH_ParamAccess.item);
                if (v_item != null)
                    v_c.SetInputList(v_c.Params.Input.IndexOf(v_item), new object[] { null, null, null });

                GhaHost.Solve(v_c);
                GhaHost.Solve(v_c);

                Assert.Equal(new[] { "Error: galvaVex is not working on evaluation version." }, Kit.Messages(v_c));
                Assert.All(v_c.Params.Output, p => Assert.Equal(0, p.VolatileDataCount));
            }
        }
    }
}
