using System;
using System.Drawing; // 직접 Icon 로딩을 위해 추가됨
using System.IO;       // 직접 Icon 로딩을 위해 추가됨
using System.Reflection; // 직접 Icon 로딩을 위해 추가됨
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Command = Rhino.Commands.Command;
using Rhino.UI;
using Eto.Drawing;
using galvaVex.Properties;
using static galvaVex.RenderingPanelPlugin.GL;

namespace galvaVex.RenderingPanelPlugin
{
    /// <summary>
    /// Command that spawns or shows the RenderingPanel as a docked Panel.
    /// </summary>
    public class RenderPanelCommand : Command
    {
        /// <summary>
        /// The panel is registered when the command is constructed, so it exists before the command
        /// first runs.
        /// </summary>
        public RenderPanelCommand()
        {
            Instance = this;
            // Panel 등록 시 아이콘 사용
            var iconForDocking = LoadIcon();
            // A loaded Sphere.ico icon is preferred; without it the built-in resource icon is used
            // so registration never goes without an icon.
            if (iconForDocking != null)
            {
                Panels.RegisterPanel(this.PlugIn, typeof(RenderingPanel), L.STR("Rendering Panel"), iconForDocking);
            }
            else
            {
                // 아이콘 로딩에 실패하면 기본 리소스 아이콘으로 등록
                Panels.RegisterPanel(this.PlugIn, typeof(RenderingPanel), L.STR("Rendering Panel"), Resources.Align_64px);
            }
        }
        
        // 아이콘 로딩 로직
        private static System.Drawing.Icon LoadIcon() // System.Drawing.Icon으로 명확히 지정
        {
            // Any failure while reading resources yields null, which sends the constructor to the
            // fallback icon.
            try
            {
                var assembly = typeof(RenderPanelCommand).Assembly;
                
                // 리소스 목록 조회
                var resourceNames = assembly.GetManifestResourceNames();
                
                foreach (var name in resourceNames)
                {
                    // 정확한 파일 이름 'Sphere.ico'로 끝나는지 확인
                    if (name.EndsWith("Sphere.ico", StringComparison.OrdinalIgnoreCase))
                    {
                        using (var stream = assembly.GetManifestResourceStream(name))
                        {
                            if (stream != null)
                            {
                                // The icon is built while the stream is still open, before the
                                // using block disposes it.
                                return new System.Drawing.Icon(stream);
                            }
                        }
                    }
                }
            }
            catch
            {
                // ignore
            }

            // 아이콘을 찾지 못한 경우
            return null; 
        }

        public static RenderPanelCommand Instance { get; private set; }

        public override string EnglishName => "RenderPanel";

        /// <summary>
        /// The command toggles the panel: visible closes it, hidden opens it, and it always reports
        /// success.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var id = RenderingPanel.PanelId;

            // 패널이 이미 열려 있다면 닫기
            if (Panels.IsPanelVisible(id))
            {
                Panels.ClosePanel(id);
            }
            // 패널이 닫혀 있다면 다시 열기
            else
            {
                Panels.OpenPanel(id);
            }

            return Result.Success;
        }
    }
}
