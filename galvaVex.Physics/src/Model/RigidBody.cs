namespace galvaVex.Physics.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// One rigid body for the physics simulation, composed of one or more measured parts.
    /// </summary>
    public class RigidBody
    {
        public Rhino.Geometry.Mesh DisplayMesh;

        /// <summary>Each part carries its own density, so mass is the sum of the parts.</summary>
        public List<MassPart> Parts = new List<MassPart>();

        /// <summary>Composition recomputes mass, volume, center and the tensor from the parts.</summary>
        public void RecomputeMassProperties()
        {
            // Every output is reset first, so a body with no parts or no mass reads as zero mass
            // at the origin with a zero tensor.
            Mass = 0;
            Volume = 0;
            CenterOfMass = Rhino.Geometry.Point3d.Origin;
            InertiaTensor = new double[3, 3];
            IsExact = true;

            if (Parts.Count == 0)
            {
                return;
            }

            foreach (MassPart part in Parts)
            {
                Mass += part.Mass;
                Volume += part.Volume;
                if (!part.IsExact)
                {
                    IsExact = false;
                }
            }

            // Zero total mass stops here, before the centre is divided by the mass; IsDegenerate
            // then reports true.
            if (Mass <= 0)
            {
                return;
            }

            Rhino.Geometry.Point3d com = Rhino.Geometry.Point3d.Origin;
            foreach (MassPart part in Parts)
            {
                // Mass-weighted centre. Example: 2 kg at x=0 and 1 kg at x=3 gives x = (0*2 +
                // 3*1)/3 = 1.
                com += part.CenterOfMass * part.Mass;
            }

            CenterOfMass = com / Mass;

            // sum with the parallel-axis term: each part's tensor is about its own center, so it
            // has to be carried out to the shared center before the products add up
            double ixx = 0, iyy = 0, izz = 0;
            double pxy = 0, pyz = 0, pzx = 0;
            foreach (MassPart part in Parts)
            {
                Rhino.Geometry.Vector3d d = part.CenterOfMass - CenterOfMass;
                double m = part.Mass;

                // Parallel axis term m(dy^2 + dz^2). For the 1 kg part above, d = (2,0,0) adds
                // 1*(0+0) to Ixx but 1*4 = 4 to Iyy and Izz.
                ixx += part.MomentsOfInertia.X + m * (d.Y * d.Y + d.Z * d.Z);
                iyy += part.MomentsOfInertia.Y + m * (d.Z * d.Z + d.X * d.X);
                izz += part.MomentsOfInertia.Z + m * (d.X * d.X + d.Y * d.Y);
                // Products shift by +m dx dy, and are negated when they go into the tensor below.
                pxy += part.ProductMoments.X + m * d.X * d.Y;
                pyz += part.ProductMoments.Y + m * d.Y * d.Z;
                pzx += part.ProductMoments.Z + m * d.Z * d.X;
            }

            InertiaTensor[0, 0] = ixx;
            InertiaTensor[0, 1] = -pxy;
            InertiaTensor[0, 2] = -pzx;
            InertiaTensor[1, 0] = -pxy;
            InertiaTensor[1, 1] = iyy;
            InertiaTensor[1, 2] = -pyz;
            InertiaTensor[2, 0] = -pzx;
            InertiaTensor[2, 1] = -pyz;
            InertiaTensor[2, 2] = izz;
        }

        public double Mass { get; private set; }
        public double Volume { get; private set; }
        public Rhino.Geometry.Point3d CenterOfMass { get; private set; }

        /// <summary>
        /// Symmetric inertia tensor about the center of mass, along the world axes. The
        /// off-diagonals are the negated products of inertia.
        /// </summary>
        public double[,] InertiaTensor { get; private set; }
        public bool IsExact { get; private set; }

        /// <summary>
        /// Ids of the source objects that make up this body.
        /// </summary>
        public System.Collections.Generic.List<Guid> SourceObjectIds =
            new System.Collections.Generic.List<Guid>();

        /// <summary>
        /// True when the mass properties could not be computed at all (no mass).
        /// </summary>
        public bool IsDegenerate
        {
            get
            {
                return Mass <= 0;
            }
        }

        /// <summary>
        /// Index of the top-level group the body belongs to, -1 when none.
        /// </summary>
        public int TopGroupIndex = -1;

        /// <summary>
        /// World transform of the body, identity by default.
        /// </summary>
        public Rhino.Geometry.Transform Transform = Rhino.Geometry.Transform.Identity;
        /// <summary>
        /// Initial linear velocity, zero by default.
        /// </summary>
        public Rhino.Geometry.Vector3d Velocity = Rhino.Geometry.Vector3d.Zero;

        /// <summary>
        /// Initial angular velocity, zero by default.
        /// </summary>
        public Rhino.Geometry.Vector3d AngularVelocity = Rhino.Geometry.Vector3d.Zero;
    }
}
