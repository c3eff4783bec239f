using System;
using galvaVex.Physics.Analysis;

namespace galvaVex.Physics.Model
{
    /// <summary>
    /// Mass and inertia of one measured part: its density and material, volume, mass, center of
    /// mass, and the moments and products of inertia about the center of mass along the world
    /// axes.
    /// </summary>
    public class MassPart
    {
        public Guid   ObjectId;
        public Guid   InstanceObjectId;
        public double Density;
        public string MaterialName;
        public DensityOrigin DensityOrigin = DensityOrigin.Default;
        public double Volume;
        public double Mass;
        public Rhino.Geometry.Point3d CenterOfMass;
        public Rhino.Geometry.Vector3d MomentsOfInertia;
        public Rhino.Geometry.Vector3d ProductMoments;
        public MassSource Source;

        /// <summary>
        /// A copy of this part's mass and inertia expressed after a rigid transform, so that a
        /// body holding several parts can recompute its center of mass and tensor from the parts
        /// without remeasuring the geometry.
        /// </summary>
        public MassPart Transformed(Rhino.Geometry.Transform p_xform)
        {
            Rhino.Geometry.Point3d center = CenterOfMass;
            center.Transform(p_xform);

            var moved = new MassPart
            {
                ObjectId = ObjectId,
                InstanceObjectId = InstanceObjectId,
                Density = Density,
                MaterialName = MaterialName,
                DensityOrigin = DensityOrigin,
                Volume = Volume,
                Mass = Mass,
                CenterOfMass = center,
                Source = Source
            };

            // the tensor is rotated as R * I * R^T, with R the first 3x3 block of the transform
            double[,] rotated = Rotate(new double[,]
            {
                { MomentsOfInertia.X, -ProductMoments.X, -ProductMoments.Z },
                { -ProductMoments.X, MomentsOfInertia.Y, -ProductMoments.Y },
                { -ProductMoments.Z, -ProductMoments.Y, MomentsOfInertia.Z }
            }, p_xform);

            moved.MomentsOfInertia = new Rhino.Geometry.Vector3d(rotated[0, 0], rotated[1, 1],
                                                                 rotated[2, 2]);
            // The order is xy, yz, zx, matching ProductMoments X, Y, Z; the sign is flipped back
            // to store products and not tensor entries.
            moved.ProductMoments = new Rhino.Geometry.Vector3d(-rotated[0, 1], -rotated[1, 2],
                                                               -rotated[0, 2]);
            return moved;
        }

        /// <summary>R * T * R^T for the linear part of a rigid transform.</summary>
        private static double[,] Rotate(double[,] p_tensor, Rhino.Geometry.Transform p_xform)
        {
            // Only the upper-left 3x3 block is used; translation does not affect a tensor about
            // the centre of mass. Scale or shear in the transform would change the result, so only
            // a rigid transform gives a true re-expression.
            double[,] r =
            {
                { p_xform.M00, p_xform.M01, p_xform.M02 },
                { p_xform.M10, p_xform.M11, p_xform.M12 },
                { p_xform.M20, p_xform.M21, p_xform.M22 }
            };

            var result = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    double sum = 0;
                    for (int a = 0; a < 3; a++)
                    {
                        for (int b = 0; b < 3; b++)
                        {
                            // Computes (R T R^T)[i,j] = sum over a, b of R[i,a] T[a,b] R[j,b].
                            sum += r[i, a] * p_tensor[a, b] * r[j, b];
                        }
                    }
                    result[i, j] = sum;
                }
            }

            return result;
        }

        /// <summary>Whether the measurement is exact, judged by where it came from.</summary>
        public bool IsExact
        {
            get
            {
                return Source == MassSource.Brep
                    || Source == MassSource.Surface
                    || Source == MassSource.PolyhedralMesh
                    || Source == MassSource.MeshObject;
            }
        }
    }
}
