using System;
using Eto.Forms;

namespace galvaVex.RenderingPanelPlugin
{
    /// <summary>
    /// A slider with a label beside it that shows the value times DisplayScale, followed by
    /// Suffix, with as many decimals as DisplayScale has. UserValueChanged is raised when the user
    /// moves it, not when Value is set in code.
    /// </summary>
    public class CustomSlider : Panel
    {
        private readonly Slider _slider = new Slider { SnapToTick = true };
        private readonly Label _valueLbl = new Label { Width = 48, TextAlignment = TextAlignment.Right };
        private bool _isSetting;
        private float _displayScale = 1.0f;
        private string _suffix = "";

        public event EventHandler UserValueChanged;

        public CustomSlider()
        {
            _slider.ValueChanged += OnSlider_ValueChanged;
            Content = new TableLayout(new TableRow(new TableCell(_slider, true), _valueLbl));
            UpdateLabel();
        }

        public float MinValue { get => _slider.MinValue; set => _slider.MinValue = (int)Math.Round(value); }

        public float MaxValue { get => _slider.MaxValue; set => _slider.MaxValue = (int)Math.Round(value); }

        /// <summary>The step of the value: the slider snaps to its ticks.</summary>
        public float Increment { get => _slider.TickFrequency; set => _slider.TickFrequency = Math.Max(1, (int)Math.Round(value)); }

        public float DisplayScale { get => _displayScale; set { _displayScale = value; UpdateLabel(); } }

        public string Suffix { get => _suffix; set { _suffix = value ?? ""; UpdateLabel(); } }

        /// <summary>The slider's value, kept within MinValue and MaxValue.</summary>
        public float Value
        {
            get => _slider.Value;
            set
            {
                _isSetting = true;
                try { _slider.Value = (int)Math.Round(Math.Min(MaxValue, Math.Max(MinValue, value))); }
                finally { _isSetting = false; }
                UpdateLabel();
            }
        }

        private void OnSlider_ValueChanged(object p_sender, EventArgs p_e)
        {
            UpdateLabel();
            if (!_isSetting)
                UserValueChanged?.Invoke(this, p_e);
        }

        private void UpdateLabel()
        {
            _valueLbl.Text = (_slider.Value * _displayScale).ToString("F" + Math.Max(0, (int)Math.Round(-Math.Log10(_displayScale)))) + _suffix;
        }
    }
}
