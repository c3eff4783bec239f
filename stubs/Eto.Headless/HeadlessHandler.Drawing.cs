// Headless stand-in platform for Eto.Forms: bitmaps with a pixel buffer, icons, fonts with plain metrics, system colours.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Eto.Drawing;

namespace Eto.Headless
{
    public partial class HeadlessHandler
    {
        int _width, _height;
        int[] _pixels;
        GCHandle _pin;

        bool TryDrawing(string s_name, object[] p_args, Type returnType, out object result)
        {
            result = null;
            if (Is<Bitmap.IHandler>())
                return TryBitmap(s_name, p_args, out result);
            if (Is<Icon.IHandler>())
            {
                switch (s_name)
                {
                    case "Create":
                        if (p_args[0] is IEnumerable<IconFrame> frames)
                            _values["Frames"] = frames.ToList();
                        else
                        {
                            var stream = new MemoryStream(p_args[0] is string s_file ? File.ReadAllBytes(s_file) : ReadAll((Stream)p_args[0]));
                            _values["Frames"] = new List<IconFrame> { new IconFrame(1f, new Bitmap(stream)) };
                        }
                        return true;
                    case "get_Frames":
                        result = Get("Frames", typeof(IEnumerable<IconFrame>)) ?? new List<IconFrame>();
                        return true;
                    case "get_Size":
                        var list = ((IEnumerable<IconFrame>)Get("Frames", typeof(IEnumerable<IconFrame>)))?.ToList();
                        result = list != null && list.Count > 0 ? list.OrderBy(f => Math.Abs(f.Scale - 1f)).First().Size : new Size(16, 16);
                        return true;
                }
                return false;
            }
            if (Is<IconFrame.IHandler>() && (s_name == "GetBitmap" || s_name == "GetPixelSize") && ControlObjectOf(p_args[0]) is Bag bag)
            {
                if (!(bag.TryGetValue("Bitmap", out object v_bitmap) && v_bitmap is Bitmap bitmap))
                {
                    Stream stream = (bag.TryGetValue("Stream", out object v_stream) ? v_stream as Stream : null)
                        ?? (bag.TryGetValue("Load", out object v_load) ? (v_load as Func<Stream>)?.Invoke() : null);
                    bitmap = stream != null ? new Bitmap(stream) : new Bitmap(16, 16, PixelFormat.Format32bppRgba);
                    bag["Bitmap"] = bitmap;
                }
                result = s_name == "GetBitmap" ? (object)bitmap : bitmap.Size;
                return true;
            }
            if (Is<Font.IHandler>())
                return TryFont(s_name, p_args, out result);
            if (Is<FontFamily.IHandler>() && s_name == "Create" && p_args.Length == 1 && p_args[0] is string s_family)
            {
                _values["Name"] = s_family;
                _values["LocalizedName"] = s_family;
                return true;
            }
            if (Is<Fonts.IHandler>() && s_name == "FontFamilyAvailable")
            {
                // Every family counts as available here, whereas Eto asks the platform whether the
                // family is installed.
                result = true;
                return true;
            }
            if (Is<Graphics.IHandler>() && s_name == "MeasureString" && p_args.Length == 2)
            {
                result = p_args[0] is Font font ? font.MeasureString((string)p_args[1]) : Measure(9f, (string)p_args[1]);
                return true;
            }
            return false;
        }

        bool TryBitmap(string s_name, object[] p_args, out object result)
        {
            result = null;
            switch (s_name)
            {
                case "Create":
                    if (p_args.Length == 1)
                    {
                        byte[] a_bytes = p_args[0] is string s_file ? File.ReadAllBytes(s_file) : ReadAll((Stream)p_args[0]);
                        // The pixels are not decoded: a loaded image is a blank one of the size its header gives.
                        if (!ImageSize(a_bytes, out int n_width, out int n_height))
                            n_width = n_height = 16;
                        NewPixels(n_width, n_height);
                    }
                    else if (p_args[0] is int n_w)
                        NewPixels(n_w, (int)p_args[1]);
                    else
                        NewPixels((int)p_args[1], (int)p_args[2]);
                    return true;
                case "get_Size":
                    result = new Size(_width, _height);
                    return true;
                case "GetPixel":
                    int x = (int)p_args[0], y = (int)p_args[1];
                    if (x < 0 || y < 0 || x >= _width || y >= _height)
                        throw new ArgumentOutOfRangeException(x < 0 || x >= _width ? "x" : "y");
                    result = Color.FromArgb(_pixels[y * _width + x]);
                    return true;
                case "Lock":
                    if (!_pin.IsAllocated)
                        _pin = GCHandle.Alloc(_pixels, GCHandleType.Pinned);
                    result = new HeadlessBitmapData(Owner as Image, _pin.AddrOfPinnedObject(), _width * 4);
                    return true;
                case "Unlock":
                    if (_pin.IsAllocated)
                        _pin.Free();
                    return true;
                case "Clone":
                    var area = p_args[0] as Rectangle? ?? new Rectangle(0, 0, _width, _height);
                    var clone = new Bitmap(area.Width, area.Height, PixelFormat.Format32bppRgba);
                    var target = (HeadlessHandler)clone.Handler;
                    for (int row = 0; row < area.Height; row++)
                        for (int col = 0; col < area.Width; col++)
                        {
                            int sx = area.X + col, sy = area.Y + row;
                            if (sx >= 0 && sy >= 0 && sx < _width && sy < _height)
                                target._pixels[row * area.Width + col] = _pixels[sy * _width + sx];
                        }
                    result = clone;
                    return true;
                // Saving writes nothing here, unlike Eto, which encodes the bitmap to the given
                // file or stream.
                case "Save":
                    return true;
            }
            return false;
        }

        void NewPixels(int n_width, int n_height)
        {
            _width = Math.Max(0, n_width);
            _height = Math.Max(0, n_height);
            _pixels = new int[_width * _height];
        }

        bool TryFont(string s_name, object[] p_args, out object result)
        {
            result = null;
            if (s_name == "Create")
            {
                switch (p_args[0])
                {
                    case FontFamily family:
                        _values["Family"] = family;
                        _values["Size"] = (float)p_args[1];
                        _values["FontStyle"] = p_args[2];
                        _values["FontDecoration"] = p_args[3];
                        break;
                    case SystemFont system:
                        // Every system font becomes the sans family at 9 points unless a size is
                        // given, and only Bold gets a style; in Eto the platform supplies the font
                        // for each SystemFont.
                        _values["Family"] = new FontFamily(FontFamilies.SansFamilyName);
                        _values["Size"] = (p_args[1] as float?) ?? 9f;
                        _values["FontStyle"] = system == SystemFont.Bold ? FontStyle.Bold : FontStyle.None;
                        _values["FontDecoration"] = p_args[2];
                        break;
                    case FontTypeface typeface:
                        _values["Family"] = typeface.Family;
                        _values["Size"] = (float)p_args[1];
                        _values["FontStyle"] = typeface.FontStyle;
                        _values["FontDecoration"] = p_args[2];
                        break;
                }
                return true;
            }
            float f_size = _values.TryGetValue("Size", out object v_size) && v_size is float f ? f : 9f;
            // Plain metrics from the size in points at 96 pixels per inch.
            float f_pixels = f_size * 4f / 3f;
            switch (s_name)
            {
                case "get_FamilyName": result = (_values.TryGetValue("Family", out object v_family) ? (v_family as FontFamily)?.Name : null) ?? FontFamilies.SansFamilyName; break;
                case "get_Ascent":
                case "get_Baseline": result = f_pixels * 0.92f; break;
                case "get_Descent": result = f_pixels * 0.28f; break;
                case "get_LineHeight": result = f_pixels * 1.2f; break;
                case "get_Leading": result = 0f; break;
                case "get_XHeight": result = f_pixels * 0.5f; break;
                case "get_UnderlinePosition": result = f_pixels * 0.1f; break;
                case "get_UnderlineThickness": result = Math.Max(1f, f_pixels / 14f); break;
                case "MeasureString": result = Measure(f_size, (string)p_args[0]); break;
                default: return false;
            }
            return true;
        }

        /// <summary>Text size from the character count: 0.55 em a character, 1.2 em a line.</summary>
        static SizeF Measure(float f_size, string s_text)
        {
            float f_pixels = f_size * 4f / 3f;
            string[] a_lines = (s_text ?? "").Replace("\r\n", "\n").Split('\n');
            int n_longest = a_lines.Max(s => s.Length);
            return new SizeF(n_longest * f_pixels * 0.55f, a_lines.Length * f_pixels * 1.2f);
        }

        object StartDrawing(string s_name, Type type)
        {
            if (Is<SystemColors.IHandler>())
            {
                switch (s_name)
                {
                    // These colours are fixed here, whereas Eto reads them from the platform's
                    // current theme.
                    case "ControlText": return Colors.Black;
                    case "HighlightText":
                    case "SelectionText": return Colors.White;
                    case "Control": return Color.FromArgb(240, 240, 240);
                    case "ControlBackground":
                    case "WindowBackground": return Colors.White;
                    case "Highlight":
                    case "Selection": return Color.FromArgb(0, 120, 215);
                    case "DisabledText": return Color.FromArgb(109, 109, 109);
                    case "LinkText": return Color.FromArgb(0, 102, 204);
                }
            }
            if (Is<Graphics.IHandler>())
            {
                // Fixed at 0.75, which is 72 points over 96 pixels per inch, whereas Eto's value
                // follows the display's resolution.
                if (s_name == "PointsPerPixel") return 0.75f;
                if (s_name == "AntiAlias") return true;
            }
            return null;
        }

        static byte[] ReadAll(Stream stream)
        {
            if (stream == null)
                return new byte[0];
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }

        /// <summary>Width and height from the header of a PNG, GIF, BMP, ICO or JPEG image.</summary>
        static bool ImageSize(byte[] b, out int n_width, out int n_height)
        {
            n_width = n_height = 0;
            int BE16(int i) => b[i] << 8 | b[i + 1];
            int LE32(int i) => b[i] | b[i + 1] << 8 | b[i + 2] << 16 | b[i + 3] << 24;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                n_width = BE16(16) << 16 | BE16(18);
                n_height = BE16(20) << 16 | BE16(22);
            }
            else if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
            {
                n_width = b[6] | b[7] << 8;
                n_height = b[8] | b[9] << 8;
            }
            else if (b.Length >= 26 && b[0] == 'B' && b[1] == 'M')
            {
                n_width = LE32(18);
                n_height = Math.Abs(LE32(22));
            }
            else if (b.Length >= 8 && b[0] == 0 && b[1] == 0 && b[2] == 1 && b[3] == 0)
            {
                n_width = b[6] == 0 ? 256 : b[6];
                n_height = b[7] == 0 ? 256 : b[7];
            }
            else if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                for (int i = 2; i + 9 < b.Length && b[i] == 0xFF;)
                {
                    int n_marker = b[i + 1];
                    if (n_marker >= 0xC0 && n_marker <= 0xCF && n_marker != 0xC4 && n_marker != 0xC8 && n_marker != 0xCC)
                    {
                        n_height = BE16(i + 5);
                        n_width = BE16(i + 7);
                        break;
                    }
                    i += 2 + BE16(i + 2);
                }
            }
            return n_width > 0 && n_height > 0;
        }
    }

    /// <summary>Locked pixels of a headless bitmap: 32-bit ARGB integers, row after row.</summary>
    sealed class HeadlessBitmapData : BitmapData
    {
        public HeadlessBitmapData(Image image, IntPtr data, int n_scanWidth)
            : base(image, data, n_scanWidth, 32, null, false)
        {
        }

        public override int TranslateArgbToData(int argb) => argb;

        public override int TranslateDataToArgb(int bitmapData) => bitmapData;

        public override Color GetPixel(int x, int y) => Color.FromArgb(Marshal.ReadInt32(Data, y * ScanWidth + x * 4));

        public override void SetPixel(int x, int y, Color color) => Marshal.WriteInt32(Data, y * ScanWidth + x * 4, color.ToArgb());
    }
}
