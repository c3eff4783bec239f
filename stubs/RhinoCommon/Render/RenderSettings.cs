// Stand-in for RhinoCommon's Rhino.Render.RenderSettings: only the members this project calls.
// The document keeps one; its Sun and LinearWorkflow are live parts of it, and assigning settings
// back to the document copies their values in.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Display;

namespace Rhino.Render
{
    public class RenderSettings
    {
        public enum EnvironmentUsage { Background = 0, Reflection = 1, Skylight = 2 }
        public enum EnvironmentPurpose { Standard = 0, ForRendering = 1 }

        readonly Dictionary<EnvironmentUsage, Guid> m_envIds = new Dictionary<EnvironmentUsage, Guid>();
        readonly Dictionary<EnvironmentUsage, bool> m_overrides = new Dictionary<EnvironmentUsage, bool>();

        public RenderSettings()
        {
            Sun = new Sun();
            LinearWorkflow = new LinearWorkflow();
            UserDictionary = new Collections.ArchivableDictionary();
        }

        public BackgroundStyle BackgroundStyle { get; set; } = BackgroundStyle.SolidColor;
        public Color BackgroundColorTop { get; set; } = Color.White;
        public Color BackgroundColorBottom { get; set; } = Color.FromArgb(160, 160, 160);
        public AntialiasLevel AntialiasLevel { get; set; } = AntialiasLevel.Draft;
        public Sun Sun { get; private set; }
        public LinearWorkflow LinearWorkflow { get; private set; }
        public Collections.ArchivableDictionary UserDictionary { get; private set; }

        /// <summary>
        /// purpose is ignored, so both purposes give the same id. RhinoCommon answers ForRendering
        /// with the environment actually used for rendering.
        /// </summary>
        public Guid RenderEnvironmentId(EnvironmentUsage usage, EnvironmentPurpose purpose)
            => m_envIds.TryGetValue(usage, out var id) ? id : Guid.Empty;

        public void SetRenderEnvironmentId(EnvironmentUsage usage, Guid id) => m_envIds[usage] = id;

        public bool RenderEnvironmentOverride(EnvironmentUsage usage)
            => usage != EnvironmentUsage.Background && m_overrides.TryGetValue(usage, out var on) && on;

        public void SetRenderEnvironmentOverride(EnvironmentUsage usage, bool on)
        {
            if (usage != EnvironmentUsage.Background) m_overrides[usage] = on;
        }
    }
}
