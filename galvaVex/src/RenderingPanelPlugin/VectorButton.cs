/*
 * Draws a custom clickable button on an Eto Drawable. It paints a hover or pressed tint, an
 * optional thin border, an SVG icon rendered through Rhino and colored for light or dark mode, and
 * optional text to the right of the icon. OnPaint caches the rendered icon and rebuilds it only
 * when the size, color, enabled state or icon size changes. RenderSvgToEtoIcon fills a {0}
 * placeholder in the SVG with the color and greys out the pixels when the button is disabled.
 * Click fires only when a primary-button press is released while the pointer is still over the
 * control.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using Rhino.Runtime; // HostUtils.RunningInDarkMode

namespace galvaVex.RenderingPanelPlugin
{
    public class VectorButton : Drawable
    {
        public string SvgContent { get; set; }
        public string Text { get; set; }

        public event EventHandler<EventArgs> Click;

        public float? IconLogicalSize { get; set; } // null은 그리는 영역 높이 기준, float 값은 유저지정 사이즈
        public Color IconColor { get; set; } = Colors.Gray;
        public Color HoverColor { get; set; } = new Color(1f, 1f, 1f, 0.1f); // 옅은 하이라이트
        public Color PressedColor { get; set; } = new Color(1f, 1f, 1f, 0.2f); // 조금 더 진한 하이라이트

        public bool ShowBorder { get; set; } = true; // 테두리 표시 여부

        private bool _isHovered = false;
        private bool _isPressed = false;
        /// <summary>
        /// The _last fields record the inputs the cached icon was built from. OnPaint rebuilds the
        /// icon whenever any of them differs from the current value.
        /// </summary>
        private Icon _cachedIcon = null;
        private Size _lastBitmapSize = Size.Empty;
        private Color _lastColor; // 마지막 비트맵 색상 체크용
        private float? _lastIconLogicalSize = null;
        private bool _lastEnabled;

        public VectorButton()
        {
            Cursor = Cursors.Pointer;
            Size = new Size(25, 25); // Default size
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            
            var g = e.Graphics;
            g.AntiAlias = true;
            g.ImageInterpolation = ImageInterpolation.None;

            // 1. 배경 (Hover/Pressed)
            if (_isPressed)
                g.FillRectangle(PressedColor, 0, 0, Size.Width, Size.Height);
            else if (_isHovered)
                g.FillRectangle(HoverColor, 0, 0, Size.Width, Size.Height);

            // 2. 테두리 (Border)
            if (ShowBorder)
            {
                var borderColor = HostUtils.RunningInDarkMode ? new Color(1f, 1f, 1f, 0.25f) : new Color(0f, 0f, 0f, 0.15f);
                // The half-pixel offset and the 1.5 shrink keep the 1-pixel stroke inside the
                // control's bounds.
                g.DrawRectangle(borderColor, 0.5f, 0.5f, Size.Width - 1.5f, Size.Height - 1.5f);
            }

            // 3. 아이콘 그리기
            if (string.IsNullOrEmpty(SvgContent)) return;


            // The icon and text color follows Rhino's dark-mode setting, and gray replaces it when
            // the button is disabled, which also counts as a cache change.
            var col = HostUtils.RunningInDarkMode ? Colors.White : Colors.Black;
            if (!this.Enabled)
                col = Colors.Gray;

            // 캐시 체크
            if (_cachedIcon == null || _lastBitmapSize != Size || _lastColor != col || _lastEnabled != this.Enabled || _lastIconLogicalSize != IconLogicalSize)
            {
                // For example, IconLogicalSize 16 renders at 16. With IconLogicalSize null and a
                // height of 24, the icon renders at 24, and a zero height still renders at 1.
                int size = (int)Math.Max(1, Math.Round(IconLogicalSize ?? Size.Height)); // 논리 사이즈 빌림
                _cachedIcon = RenderSvgToEtoIcon(SvgContent, size, col);
                
                _lastBitmapSize = Size;
                _lastColor = col;
                _lastEnabled = this.Enabled;
                _lastIconLogicalSize = IconLogicalSize;
            }

            if (_cachedIcon != null)
            {
                // 아이콘 그리기
                bool hasText = !string.IsNullOrEmpty(Text);

                float scale = 1.0f;
                
                try { scale = Screen.PrimaryScreen.Scale; } catch { }

                float size = (float)Math.Round(IconLogicalSize ?? Size.Height); // 그리기 영역 높이 기준
                // With text, the icon sits 6 pixels from the left edge. Without text it is
                // centered, so a width of 32 and a size of 16 give x 8.
                float iconX = hasText ? 6 : (Size.Width - size) / 2;
                float iconY = (Size.Height - size) / 2;

                // Snaps the position to whole device pixels. For example, iconY 5 at scale 1.5
                // gives 7.5, which rounds to 8 and divides back to about 5.33.
                float drawX = (float)Math.Round(iconX * scale) / scale;
                float drawY = (float)Math.Round(iconY * scale) / scale;
                
                g.DrawImage(_cachedIcon, drawX, drawY, (int)size, (int)size);

                // 텍스트 그리기
                if (hasText)
                {
                    var font = SystemFonts.Default(); // 기본 폰트 크기 사용
                    
                    // The text is centered on the font's line height and raised by 1.5; on the
                    // next line it starts 4 pixels right of the icon.
                    float textY = (Size.Height - font.LineHeight) / 2 - 1.5f; // 텍스트 높이 보정
                    g.DrawText(font, col, drawX + size + 4, textY, Text);
                }
            }
        }

        private Icon RenderSvgToEtoIcon(string svgText, int logicalSize, Color col)
        {
            try
            {
                string cleanedSvg = svgText;

                // 색상 플레이스홀더 ({0}) 치환
                if (svgText.Contains("{0}"))
                {
                    // Writes the color as six hex digits, so white gives #FFFFFF. Any other brace
                    // in the SVG makes string.Format throw, and the catch turns that into null.
                    // OnPaint then draws neither the icon nor the text.
                    string hexColor = $"#{col.Rb:X2}{col.Gb:X2}{col.Bb:X2}";
                    cleanedSvg = string.Format(cleanedSvg, hexColor);
                }
                
                // Rhino 전용 벡터 렌더링 함수 사용
                Icon icon = Rhino.UI.ImageResources.CreateEtoIcon(cleanedSvg, logicalSize, logicalSize, false);
                if (icon == null) return null;

                // When disabled, the icon is copied into a 32-bit RGBA bitmap so its pixels can be
                // rewritten in place.
                if (!this.Enabled)
                {
                    // 비활성화 상태 표시
                    var srcBmp = new Bitmap(icon, null, null, ImageInterpolation.None);
                    var b = new Bitmap(srcBmp.Size, PixelFormat.Format32bppRgba);
                    
                    // 새 비트맵에 그림
                    using (var g = new Graphics(b))
                    {
                        g.DrawImage(srcBmp, 0, 0);
                    }

                    // 회색 톤다운 (Desaturate)
                    using (var data = b.Lock())
                    {
                        unsafe
                        {
                            int* ptr = (int*)data.Data;
                            // ScanWidth is the row length in bytes, so dividing by 4 gives pixels
                            // per row, which is then multiplied by Height.
                            int count = data.ScanWidth / 4 * b.Height; 
                            
                            for (int i = 0; i < count; i++)
                            {
                                var c = Color.FromArgb(data.TranslateDataToArgb(*ptr));
                                // Fully transparent pixels are skipped. Every other pixel becomes
                                // the average of its R, G and B with alpha kept, so (200,100,60)
                                // becomes gray 120.
                                if (c.A > 0) // 투명하지 않은 픽셀만
                                {
                                    // 회색조 변환
                                    int gray = (int)((c.Rb + c.Gb + c.Bb) / 3.0f);
                                    
                                    int brightness = gray; 
                                    
                                    *ptr = data.TranslateArgbToData(Color.FromArgb(brightness, brightness, brightness, c.Ab).ToArgb());
                                }
                                ptr++;
                            }
                        }
                    }

                    return new Icon(1f, b);
                }

                return icon;
            }
            catch
            {
                return null;
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            _isHovered = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            _isHovered = false;
            Invalidate(); // Hover 효과 제거 위해 Invalidate
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only a primary-button press on an enabled button starts a press.
            if (Enabled && e.Buttons == MouseButtons.Primary)
            {
                _isPressed = true;
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled && _isPressed)
            {
                _isPressed = false;
                Invalidate();
                
                // Check if mouse is still inside
                if (_isHovered)
                {
                    // Click fires only if the pointer is still over the button at release. Leaving
                    // the button clears _isHovered, which cancels the click.
                    Click?.Invoke(this, EventArgs.Empty);
                }
            }
            base.OnMouseUp(e);
        }
    }
}
