// Stand-in for RhinoCommon's Rhino.DocObjects.Material: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Rhino.DocObjects
{
    /// <summary>A material. The table hands out copies: edits take effect through MaterialTable.Modify or CommitChanges.</summary>
    public class Material
    {
        internal RhinoDoc m_doc;

        public Material() { }

        public string Name { get; set; } = "";
        public Guid Id { get; set; }
        public int Index { get; internal set; } = -1;
        public bool IsDeleted { get; internal set; }
        public Color DiffuseColor { get; set; } = Color.White;

        // ---- textures: kept by slot; the physically based view shares them ----
        internal Dictionary<TextureType, Texture> m_textures = new Dictionary<TextureType, Texture>();

        public bool IsPhysicallyBased { get; set; }
        public PhysicallyBasedMaterial PhysicallyBased => new PhysicallyBasedMaterial(this);

        public Texture[] GetTextures() => m_textures.Values.Select(t => t.Copy()).ToArray();

        public bool SetTexture(Texture texture, TextureType which)
        {
            if (texture == null || string.IsNullOrEmpty(texture.FileName)) return false;
            var copy = texture.Copy();
            copy.TextureType = which;
            m_textures[which] = copy;
            return true;
        }

        public bool CommitChanges() => m_doc != null && Index >= 0 && m_doc.Materials.Modify(this, Index, true);

        internal Material Copy()
        {
            var m = (Material)MemberwiseClone();
            m.m_textures = m_textures.ToDictionary(kv => kv.Key, kv => kv.Value.Copy());
            return m;
        }
    }

    public class PhysicallyBasedMaterial
    {
        readonly Material m_material;
        internal PhysicallyBasedMaterial(Material material) { m_material = material; }
        public bool SetTexture(Texture texture, TextureType which) => m_material.SetTexture(texture, which);
    }

    public class Texture
    {
        public string FileName { get; set; } = "";
        public TextureType TextureType { get; set; } = TextureType.Bitmap;
        internal Texture Copy() => (Texture)MemberwiseClone();
    }

    public enum TextureType
    {
        None = 0, Bitmap = 1, Diffuse = 1, Bump = 2, Transparency = 3, Opacity = 3, Emap = 86,
        PBR_BaseColor = 1, PBR_Subsurface = 10, PBR_SubsurfaceScattering = 11, PBR_SubsurfaceScatteringRadius = 12,
        PBR_Metallic = 13, PBR_Specular = 14, PBR_SpecularTint = 15, PBR_Roughness = 16, PBR_Anisotropic = 17,
        PBR_Anisotropic_Rotation = 18, PBR_Sheen = 19, PBR_SheenTint = 20, PBR_Clearcoat = 21, PBR_ClearcoatRoughness = 22,
        PBR_OpacityIor = 23, PBR_OpacityRoughness = 24, PBR_Emission = 25, PBR_AmbientOcclusion = 26, PBR_Displacement = 28,
        PBR_ClearcoatBump = 29, PBR_Alpha = 30
    }
}
