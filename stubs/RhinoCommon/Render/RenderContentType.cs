// Stand-in for RhinoCommon's Rhino.Render.RenderContentType: only the members this project calls.
// The stand-in knows a few plain kinds: a basic material, two basic environments and a bitmap texture.
using System;
using System.Linq;

namespace Rhino.Render
{
    public class RenderContentType
    {
        internal static readonly Guid BasicMaterialTypeId = new Guid("b1a5c0de-0001-4000-8000-00000000ba51");
        internal static readonly Guid BasicEnvironmentTypeId = new Guid("ba51ce00-ba51-ce00-ba51-ceba51ce0000");
        internal static readonly Guid EnvironmentTypeId = new Guid("9bc28e9b-7965-4f8e-bf17-2d1bafe3e744");
        internal static readonly Guid BitmapTextureTypeId = new Guid("f28c2d86-0466-40d4-89ee-a54b6c5e9288");

        static readonly RenderContentType[] s_types =
        {
            new RenderContentType(BasicMaterialTypeId, "rdk-basic-material", "Basic Material", () => new BasicRenderMaterial()),
            new RenderContentType(BasicEnvironmentTypeId, "rdk-basic-environment", "Basic Environment", () => new BasicRenderEnvironment()),
            new RenderContentType(EnvironmentTypeId, "rdk-environment", "Environment", () => new BasicRenderEnvironment()),
            new RenderContentType(BitmapTextureTypeId, "rdk-bitmap-texture", "Bitmap Texture", () => new BasicRenderTexture()),
        };

        readonly Func<RenderContent> m_make;

        RenderContentType(Guid id, string internalName, string englishName, Func<RenderContent> make)
        {
            Id = id; InternalName = internalName; EnglishName = englishName; m_make = make;
        }

        public Guid Id { get; }
        public string InternalName { get; }
        public string EnglishName { get; }

        public static RenderContentType[] GetAllAvailableTypes() => (RenderContentType[])s_types.Clone();

        /// <summary>A new content of a known type (not in any document yet), or null for an unknown id.</summary>
        public static RenderContent NewContentFromTypeId(Guid typeId)
        {
            var t = s_types.FirstOrDefault(x => x.Id == typeId);
            if (t == null) return null;
            var c = t.m_make();
            c.TypeName = t.EnglishName;
            return c;
        }
    }
}
