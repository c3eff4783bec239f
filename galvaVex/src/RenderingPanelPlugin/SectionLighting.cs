/*
 * Shows the active Rhino document's sun and skylight settings in a panel section and writes each
 * user edit straight back to the document. The constructor creates the controls, loads their
 * values from the document's sun and lighting environment, lays them out and attaches handlers. It
 * then runs the three checkbox handlers once, so the enabled state of dependent controls matches
 * the loaded values. Those handlers also write the same values back to the document. Sliders hold
 * integers scaled from document values (intensities by 100, angles by 10), and their DisplayScale
 * turns the integer back into the real value for display. Every handler looks up
 * RhinoDoc.ActiveDoc when it runs, so edits go to whichever document is active at that moment.
 */
using Eto.Forms;
using static galvaVex.RenderingPanelPlugin.GL;
using Rhino;
using Rhino.Render;
using Rhino.UI;
using System;

namespace galvaVex.RenderingPanelPlugin
{
  public class SectionLighting : Section
  {
    // MEMBERS
    LocalizeStringPair _caption;
    bool _isRefreshing;
    bool _isInitialized;

    CheckBox _sunChk;
    Button _sunSettingsBtn;
    CheckBox _manualControlChk;
    Label _sunIntensityLbl;
    CustomSlider _sunIntensitySldr;
    Label _azimuthLbl;
    CustomSlider _azimuthSldr;
    Label _altitudeLbl;
    CustomSlider _altitudeSldr;
    CheckBox _skylightChk;
    Label _intensityLbl;
    CustomSlider _intensitySldr;
    Button _lightsBtn;

    public override LocalizeStringPair Caption => _caption;

    // CONSTRUCTOR
    public SectionLighting()
    {
      // The same English text serves as the caption's key and as the input to localization.
      string strRef = "Lighting";
      _caption = new LocalizeStringPair(strRef, L.STR(strRef));

      // Handlers are attached only after loading, so setting Checked during loading does not fire
      // handlers that write to the document.
      InitializeComponents();
      LoadComponentsValue();
      InitializeLayout();
      RegisterEvents();

      // Call all handlers that enable or disable controls
      OnSunChk_CheckedChanged(null, null);
      OnManualControlChk_CheckedChanged(null, null);
      OnSkylightChk_CheckedChanged(null, null);

      _isInitialized = true;
    }

    void InitializeComponents()
    {
      _sunChk = new CheckBox { Text = L.STR("Sun") };
      _sunSettingsBtn = new Button
      {
        Text = L.STR("Settings"),
        Width = 50,
        Height = C.CONTROL_HEIGHT
      };
      _manualControlChk = new CheckBox { Text = L.STR("Manual Control") };

      _sunIntensityLbl = new Label
      {
        Text = L.STR("Intensity"),
        HorizontalAlign = HorizontalAlign.Right,
        Height = C.CONTROL_HEIGHT
      };
      // The integer runs from 0 to 100 times the default maximum intensity; DisplayScale 0.01
      // shows a value of 150 as 1.5.
      _sunIntensitySldr = new CustomSlider
      {
        MinValue = 0,
        MaxValue = C.DEFAULT_MAX_INTENSITY * 100,
        Increment = 1,
        Height = C.CONTROL_HEIGHT,
        DisplayScale = 0.01f
      };

      _azimuthLbl = new Label { Text = L.STR("Azimuth"), HorizontalAlign = HorizontalAlign.Right };
      // Tenths of a degree: 0 to 3600 covers 0.0° to 360.0°, and a value of 1234 displays as
      // 123.4°.
      _azimuthSldr = new CustomSlider
      {
        MinValue = 0,
        MaxValue = 3600,
        Increment = 1,
        Height = C.CONTROL_HEIGHT,
        Suffix = "°",
        DisplayScale = 0.1f
      };
      _altitudeLbl = new Label
      {
        Text = L.STR("Altitude"),
        HorizontalAlign = HorizontalAlign.Right,
        Height = C.CONTROL_HEIGHT
      };
      // Tenths of a degree from -90.0° to 90.0°.
      _altitudeSldr = new CustomSlider
      {
        MinValue = -900,
        MaxValue = 900,
        Increment = 1,
        Height = C.CONTROL_HEIGHT,
        Suffix = "°",
        DisplayScale = 0.1f
      };

      _skylightChk = new CheckBox
      {
        Text = L.STR("Skylight "),
        Height = C.CONTROL_HEIGHT
      };
      _intensityLbl = new Label
      {
        Text = L.STR("Intensity"),
        HorizontalAlign = HorizontalAlign.Center,
        Height = C.CONTROL_HEIGHT
      };
      _intensitySldr = new CustomSlider
      {
        MinValue = 0,
        MaxValue = C.DEFAULT_MAX_INTENSITY * 100,
        Increment = 1,
        Height = C.CONTROL_HEIGHT,
        DisplayScale = 0.01f
      };
      _lightsBtn = new Button
      {
        Text = L.STR("Lights"),
        Width = C.ANGLE_EDIT_WIDTH,
        Height = C.CONTROL_HEIGHT
      };
    }

    /// <summary>
    /// Also called after the sun dialog closes. By then handlers are attached, so setting the
    /// checkboxes here raises their handlers again.
    /// </summary>
    void LoadComponentsValue()
    {
      // Get current settings
      var background = RhinoDoc.ActiveDoc.CurrentEnvironment.ForLighting;
      // Without a lighting environment or a "texture" child, the background intensity slider keeps
      // its current value.
      RenderContent bgTexture = background?.FindChild("texture");
      Sun sun = RhinoDoc.ActiveDoc.RenderSettings.Sun;

      // Set up the UI
      _sunChk.Checked = sun.Enabled;
      _manualControlChk.Checked = sun.ManualControlOn;
      // The cast truncates, so an intensity of 0.756 gives 75 and the 0.006 is lost.
      _sunIntensitySldr.Value = (int)(sun.Intensity * 100.0);
      // An azimuth of 123.45 becomes 1234, shown as 123.4°.
      _azimuthSldr.Value = (int)(sun.Azimuth * 10.0);
      _altitudeSldr.Value = (int)(sun.Altitude * 10.0);
      _skylightChk.Checked = sun.SkylightOn;
      if (null != bgTexture)
      {
        // NOTE: The name of this parameter is "Intensity" but the slot name is "multiplier,"
        double? intensity = bgTexture.Fields.GetField("multiplier")?.GetValue<double>();
        // The slider is set only when the field exists and returns a value.
        if (intensity.HasValue)
          _intensitySldr.Value = (int)(intensity * 100.0);
      }
    }

    void InitializeLayout()
    {
      DynamicLayout layout = new DynamicLayout
      {
        DefaultPadding = C.PADDING,
        DefaultSpacing = new Eto.Drawing.Size(C.SPACING, 0)
      };

      #region Row SUN
      layout.BeginVertical();
      // The trailing null is a stretching spacer that keeps the checkbox and button at their
      // natural widths on the left.
      layout.AddRow(_sunChk, _sunSettingsBtn, null);
      layout.AddRow(_manualControlChk, null);
      layout.EndVertical();
      #endregion

      #region Row SUN INTENSITY
      layout.BeginVertical();
      layout.BeginHorizontal();
      // Labels keep their natural width while the slider, added with horizontal scaling on, takes
      // the rest of the row.
      layout.Add(_sunIntensityLbl, false);
      layout.Add(_sunIntensitySldr, true);
      layout.EndHorizontal();

      // AZIMUTH
      layout.BeginHorizontal();
      layout.Add(_azimuthLbl, false);
      layout.Add(_azimuthSldr, true);
      layout.EndHorizontal();

      // ALTITUDE
      layout.BeginHorizontal();
      layout.Add(_altitudeLbl, false);
      layout.Add(_altitudeSldr, true);
      layout.EndHorizontal();
      layout.EndVertical();
      #endregion

      #region Row SKYLIGHT
      layout.BeginVertical();
      layout.AddRow(_skylightChk, null);
      layout.EndVertical();
      #endregion

      #region Row BACKGROUND INTENSITY
      layout.BeginVertical();
      layout.BeginHorizontal();
      layout.Add(_intensityLbl, false);
      layout.Add(_intensitySldr, true);
      layout.EndHorizontal();
      layout.EndVertical();
      #endregion

      #region Last Row
      layout.BeginVertical();
      layout.AddRow(_lightsBtn, null);
      layout.EndVertical();
      #endregion

      Content = layout;
    }

    void RegisterEvents()
    {
      _sunChk.CheckedChanged += OnSunChk_CheckedChanged;
      _sunSettingsBtn.Click += OnSunSettingsBtn_Clicked;
      _manualControlChk.CheckedChanged += OnManualControlChk_CheckedChanged;
      _sunIntensitySldr.UserValueChanged += OnSunIntensitySldr_UserValueChanged;
      _azimuthSldr.UserValueChanged += OnAzimuthSldr_UserValueChanged;
      _altitudeSldr.UserValueChanged += OnAltitudeSldr_UserValueChanged;

      _skylightChk.CheckedChanged += OnSkylightChk_CheckedChanged;
      _intensitySldr.UserValueChanged += OnIntensitySldr_UserValueChanged;

      _lightsBtn.Click += OnLightsBtn_Clicked;
    }

    void onSun_Enabled(bool b_enable)
    {
      _manualControlChk.Enabled = b_enable;
      if (null != _sunIntensityLbl)
        _sunIntensityLbl.Enabled = b_enable;
      if (null != _sunIntensitySldr)
        _sunIntensitySldr.Enabled = b_enable;
    }

    void onManualControl_Enabled(bool b_enable)
    {
      // The chained assignment gives all four azimuth and altitude controls the same enabled
      // state.
      _altitudeLbl.Enabled = _altitudeSldr.Enabled = _azimuthSldr.Enabled = _azimuthLbl.Enabled = b_enable;
    }

    void onSkylight_Enabled(bool b_enable)
    {
      // The background intensity label is not included here and stays enabled.
      _intensitySldr.Enabled = _lightsBtn.Enabled = b_enable;
    }

    void OnSunChk_CheckedChanged(object p_sender, EventArgs p_e)
    {
      bool isChecked = _sunChk.Checked.Value;
      onSun_Enabled(isChecked);
      // Unchecking the manual control box raises its own handler, which turns off ManualControlOn
      // in the document and disables the azimuth and altitude controls.
      if (!isChecked)
        _manualControlChk.Checked = false;        // Disable if the sun is disabled

      RhinoDoc.ActiveDoc.RenderSettings.Sun.Enabled = isChecked;
    }

    void OnSunSettingsBtn_Clicked(object p_sender, EventArgs p_e)
    {
      Sun sun = RhinoDoc.ActiveDoc.RenderSettings.Sun;
      // The controls are reloaded and the views redrawn only when the dialog reports true.
      if (Dialogs.ShowSunDialog(sun))
      {
        // Update the UI after the settings have been changed
        LoadComponentsValue();
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }

    void OnManualControlChk_CheckedChanged(object p_sender, EventArgs p_e)
    {
      bool isChecked = _manualControlChk.Checked.Value;
      onManualControl_Enabled(isChecked);

      RhinoDoc.ActiveDoc.RenderSettings.Sun.ManualControlOn = isChecked;
    }

    void OnSunIntensitySldr_UserValueChanged(object p_sender, EventArgs p_e)
    {
      int value = (int)_sunIntensitySldr.Value;
      // A slider value of 150 sets the sun intensity to 1.5.
      RhinoDoc.ActiveDoc.RenderSettings.Sun.Intensity = value / 100.0;
    }

    void OnAzimuthSldr_UserValueChanged(object p_sender, EventArgs p_e)
    {
      int value = (int)_azimuthSldr.Value;
      // A slider value of 1234 sets the azimuth to 123.4 degrees.
      RhinoDoc.ActiveDoc.RenderSettings.Sun.Azimuth = value / 10.0;
    }

    void OnAltitudeSldr_UserValueChanged(object p_sender, EventArgs p_e)
    {
      float value = _altitudeSldr.Value;
      // The value is divided as a float, so -455 gives an altitude of -45.5 degrees.
      RhinoDoc.ActiveDoc.RenderSettings.Sun.Altitude = value / 10.0;
    }

    void OnSkylightChk_CheckedChanged(object p_sender, EventArgs p_e)
    {
      bool isChecked = _skylightChk.Checked.Value;
      onSkylight_Enabled(isChecked);

      RhinoDoc.ActiveDoc.RenderSettings.Sun.SkylightOn = isChecked;
    }
    #region Intensity Slider

    /// <summary>
    /// A slider value of 250 gives a background intensity of 2.5, passed to SetIntensity.
    /// </summary>
    void OnIntensitySldr_UserValueChanged(object p_sender, EventArgs p_e)
    {
      int value = (int)(_intensitySldr.Value);
      double intensity = value / 100.0;
      SetIntensity(intensity);
    }

    void OnLightsBtn_Clicked(object p_sender, EventArgs p_e)
    {
      // Opens the application's Light Manager panel rather than editing anything here.
      Rhino.UI.Panels.OpenPanel(PanelIds.LightManager);
    }

    /// <summary>
    /// The maximum starts at the default and doubles until it is above the whole-number part of the
    /// intensity. With a default of M and an intensity of 3M, it grows M to 2M to 4M. The slider
    /// value is then set to that whole number times 100.
    /// </summary>
    void SetIntensitySliderMax(double f_intensity)
    {
      int intensity = (int)f_intensity;
      int maxIntensity = C.DEFAULT_MAX_INTENSITY;
      while (maxIntensity <= intensity)
        maxIntensity *= 2;
      _intensitySldr.MaxValue = maxIntensity * 100;
      int newIntensity = intensity * 100;
      _intensitySldr.Value = newIntensity;
    }

    /// <summary>
    /// Loading reads the "multiplier" field, but this writes the "Intensity" parameter of the same
    /// lighting environment texture. It returns without effect when that texture is absent.
    /// </summary>
    void SetIntensity(double f_intensity)
    {
      var background = RhinoDoc.ActiveDoc.CurrentEnvironment.ForLighting;
      RenderContent bgTexture = background?.FindChild("texture");
      if (null == bgTexture)
        return;

      // The parameter change is bracketed by BeginChange and EndChange with the UI context, so the
      // content handles it as one user edit.
      bgTexture.BeginChange(RenderContent.ChangeContexts.UI);
      bgTexture.SetParameter("Intensity", f_intensity);
      bgTexture.EndChange();
    }
# endregion Intensity Slider
  }
}
