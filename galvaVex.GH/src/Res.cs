/*
 * Loads bitmaps embedded in the assembly under a fixed resource-name prefix and caches them by
 * file name, so repeated requests reuse the first result. Icon appends .png to a non-empty name,
 * and ProjectIcon asks for the .ico file.
 */
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace galvaVex.GH;

/// <summary>임베디드 리소스(아이콘 PNG / 프로젝트 아이콘 ICO) 조회</summary>
internal static class Res
{
    private const string PREFIX = "galvaVex.Components.EmbeddedResources.";

    private static readonly ConcurrentDictionary<string, Bitmap?> _cache = new();

    public static Bitmap? Icon(string? s_name)
        => string.IsNullOrEmpty(s_name) ? null : Load($"{s_name}.png");

    public static Bitmap? ProjectIcon() => Load("projectIcon.ico");

    private static Bitmap? Load(string s_file) => _cache.GetOrAdd(s_file,
        key =>
        {
            try
            {
                using Stream? stream = Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream($"{PREFIX}{key}");
                // A missing resource yields null, and that null is cached as well, so later calls
                // for the same name return null without searching again.
                if (stream is null) return null;
                using Bitmap source = new Bitmap(stream);
                // Copying into a new Bitmap frees the image from the stream, which GDI+ otherwise
                // needs to keep open; both the stream and the source bitmap are disposed on
                // return.
                return new Bitmap(source);
            }
            catch
            {
                return null;
            }
        });
}
