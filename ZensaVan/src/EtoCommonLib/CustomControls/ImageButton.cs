/*
 * Draws an Image centred on a CustomButton, and uses a grayscale copy when the button is disabled.
 * If no Size was ever assigned, OnLoad sizes the button to the image plus 4 pixels. The disabled
 * image is built in OnLoadComplete, or on the first paint if Image was set later.
 */
using System;

using Eto.Drawing;
using Eto.Forms;


namespace ZensaVan.EtoCommonLib.CustomControls
{
    public class ImageButton : CustomButton
    {
        #region Fields

        /// <summary>
        /// Set by any Size assignment, including the automatic one in OnLoad.
        /// </summary>
        private bool _sizeSet = false;

        #endregion

        #region Properties

        public Image Image { get; set; }

        public Image DisabledImage { get; set; }

        public override Size Size
        {
            get => base.Size;
            set
            {
                base.Size = value;
                _sizeSet = true;
            }
        }

        #endregion

        #region Constructors

        public ImageButton() : base()
        {

        }

        #endregion

        #region Overrides
        protected override void OnLoad(EventArgs p_e)
        {
            base.OnLoad(p_e);
            if (Image != null)
            {
                if (_sizeSet == false)
                    Size = Image.Size + 4;
            }
        }

        protected override void OnLoadComplete(EventArgs p_e)
        {
            base.OnLoadComplete(p_e);
            if (DisabledImage == null && Image != null)
            {
                DisabledImage = ToGrayscale(Image);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Draws the source into a new 32-bit RGBA bitmap, then walks the locked pixels row by row,
        /// advancing each row by ScanWidth. Each non-transparent pixel is replaced with the mean of
        /// its channels as a gray at 0.8 alpha; for example, R 0.9, G 0.3 and B 0.3 become gray
        /// 0.5. Fully transparent pixels are kept as they are, so the outline survives.
        /// </summary>
        static unsafe Bitmap ToGrayscale(Image p_source)
        {
            int width = p_source.Size.Width;
            int height = p_source.Size.Height;

            var result = new Bitmap(width, height, PixelFormat.Format32bppRgba);
            using (var graphics = new Graphics(result))
            {
                graphics.DrawImage(p_source, 0, 0);
            }

            using (var bitmapData = result.Lock())
            {
                var row = (byte*)bitmapData.Data;
                for (int y = 0; y < height; y++)
                {
                    var p = (int*)row;
                    for (int x = 0; x < width; x++)
                    {
                        int argb = bitmapData.TranslateDataToArgb(*p);
                        var c = Color.FromArgb(argb);
                        if (c.A != 0)
                        {
                            float gray = (c.R + c.G + c.B) / 3;
                            var g = Color.FromGrayscale(gray, 0.8f);
                            *p = bitmapData.TranslateArgbToData(g.ToArgb());
                        }
                        p++;
                    }
                    row += bitmapData.ScanWidth;
                }
            }
            return result;
        }

        protected override void OnPaint(PaintEventArgs p_pe)
        {
            try
            {
                base.OnPaint(p_pe);
                if (DisabledImage == null && Image != null)
                {
                    DisabledImage = ToGrayscale(Image);
                }
                var img = Enabled ? Image : DisabledImage;
                if (img == null)
                    return;
                // Fits the image into the button less 2 pixels and centres it. For a 64x64 image
                // on a 36x36 button, the image is drawn at 34x34 from (1, 1).
                var size = img.Size.FitTo(Size - 2);
                int x = ((Size.Width - size.Width) / 2);
                int y = ((Size.Height - size.Height) / 2);
                p_pe.Graphics.DrawImage(img, x, y, size.Width, size.Height);
            }
            catch (Exception ex)
            {
                // Paint errors are written to the Rhino command line instead of leaving the paint
                // handler.
                Rhino.RhinoApp.WriteLine("Exeption: " + ex.Message + " " + ex.StackTrace);
            }
        }

        #endregion
    }
}
