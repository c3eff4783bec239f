// Stand-in for RhinoCommon's Rhino.Render.ICurrentEnvironment: the environments the document's render settings point at.
using System;

namespace Rhino.Render
{
    public interface ICurrentEnvironment
    {
        /// <summary>
        /// Only the lighting environment is declared in this stub; RhinoCommon's interface also has
        /// ForBackground and ForReflectionAndRefraction.
        /// </summary>
        RenderEnvironment ForLighting { get; set; }
    }

    /// <summary>Reads and writes the ids kept in a RenderSettings, looking them up in an environment table.</summary>
    public sealed class CurrentEnvironment : ICurrentEnvironment
    {
        readonly Func<RenderSettings> m_settings;
        readonly Func<RenderEnvironmentTable> m_table;

        public CurrentEnvironment(Func<RenderSettings> settings, Func<RenderEnvironmentTable> environments)
        {
            m_settings = settings;
            m_table = environments;
        }

        RenderEnvironment Get(RenderSettings.EnvironmentUsage usage)
        {
            var rs = m_settings?.Invoke();
            var table = m_table?.Invoke();
            if (rs == null || table == null) return null;
            if (usage != RenderSettings.EnvironmentUsage.Background && !rs.RenderEnvironmentOverride(usage))
                usage = RenderSettings.EnvironmentUsage.Background;
            var id = rs.RenderEnvironmentId(usage, RenderSettings.EnvironmentPurpose.Standard);
            return id == Guid.Empty ? null : table.Find(id);
        }

        void Set(RenderSettings.EnvironmentUsage usage, RenderEnvironment env)
        {
            var rs = m_settings?.Invoke();
            if (rs == null) return;
            rs.SetRenderEnvironmentId(usage, env?.Id ?? Guid.Empty);
            if (usage != RenderSettings.EnvironmentUsage.Background) rs.SetRenderEnvironmentOverride(usage, env != null);
        }

        public RenderEnvironment ForLighting
        {
            get => Get(RenderSettings.EnvironmentUsage.Skylight);
            set => Set(RenderSettings.EnvironmentUsage.Skylight, value);
        }
    }
}
