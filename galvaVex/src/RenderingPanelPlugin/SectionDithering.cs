/*
 * Rendering panel section that edits the active document's linear workflow settings through a
 * Gamma checkbox, a gamma slider and a linear workflow checkbox. The constructor builds the
 * controls, loads their state from the document, lays them out and only then subscribes the
 * handlers, so that loading the checkboxes does not write the same values back. Each handler
 * writes one setting straight to RhinoDoc.ActiveDoc.RenderSettings.LinearWorkflow. The Gamma
 * checkbox also enables or disables the other two controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using ZensaVan;
using ZensaVan.EtoCommonLib.Controls;

namespace galvaVex.RenderingPanelPlugin
{
    //**--------------------------------------------------------------------------------------------
    public class SectionDithering : Section
    {
        //--------------------------------------------------------------------------------------------
        LocalizeStringPair _caption = new LocalizeStringPair("Dithering and Color Adjustment", GL.L.STR("Dithering and Color Adjustment"));
        public override Rhino.UI.LocalizeStringPair Caption { get { return _caption; } }

        //UI
        private bool _isRefreshing = false; // Prevent recursive refreshing
        private bool _isInitialized = false; // Track initialization state
        private CheckBoxPlus _gammaOnChk;
        private CustomSlider _gammaSldr;
        private CheckBoxPlus _linearWorkflowChk;
        //--------------------------------------------------------------------------------------------
        public SectionDithering()
        {
            InitializeComponents();
            LoadComponentsValue();
            InitializeLayout();
            RegisterEvents();
            // Called once by hand after subscribing, so the slider and the linear workflow
            // checkbox start enabled or disabled to match the loaded Gamma state; this also writes
            // that state back to the document.
            OnGammaOnChk_CheckedChanged(null,null);
        }
        //**--------------------------------------------------------------------------------------------
        private void InitializeComponents()
        {
            _gammaOnChk = new CheckBoxPlus { Text = GL.L.STR("Gamma") };
            // The slider works in tenths: integers 0 to 90 are shown as 0.0 to 9.0 through
            // DisplayScale 0.1, which also gives the label one decimal place.
            _gammaSldr = new CustomSlider { MinValue = 0, MaxValue = 90, Increment = 1, Height = 24,DisplayScale = 0.1f };
            _linearWorkflowChk = new CheckBoxPlus { Text = GL.L.STR("Use linear workflow") };
        }
        //--------------------------------------------------------------------------------------------
        private void LoadComponentsValue()
        {
            Rhino.Render.LinearWorkflow linearWorkflow = RhinoDoc.ActiveDoc.RenderSettings.LinearWorkflow;
            _gammaOnChk.Checked = linearWorkflow.PostProcessGammaOn;
            // Gamma is turned into tenths, e.g. 2.2 becomes 22. The cast truncates, so 2.25 shows
            // as 22, and CustomSlider clamps anything above 9.0 to 90.
            _gammaSldr.Value = (int)(linearWorkflow.PostProcessGamma*10);
            _linearWorkflowChk.Checked = linearWorkflow.PreProcessTextures;
        }
        //**--------------------------------------------------------------------------------------------
        private void InitializeLayout()
        {
            DynamicLayout layout = new DynamicLayout
            {
                DefaultPadding = C.PADDING,
                DefaultSpacing = new Size(C.SPACING, 0),
            };
            layout.BeginVertical();

            layout.BeginHorizontal();
            layout.Add(_gammaOnChk, false);
            layout.Add(_gammaSldr, true);
            layout.EndHorizontal();

            layout.EndVertical();

            layout.BeginVertical();
            layout.AddRow(null,_linearWorkflowChk, null);
            layout.EndVertical();

            Content = layout;
        }
        //----------------------------------------------------------------------------------------
        private void RegisterEvents()
        {
            _gammaOnChk.CheckedChanged += OnGammaOnChk_CheckedChanged;
            _gammaSldr.UserValueChanged += OnGammaSldr_UserValueChanged;
            _linearWorkflowChk.CheckedChanged += OnLinearWorkflowChk_CheckedChanged;

            _isInitialized = true; // Mark as initialized
        }
        //**--------------------------------------------------------------------------------------------
        private void OnGammaOnChk_CheckedChanged(object p_sender, EventArgs p_e)
        {
            // Checked was set from a bool in LoadComponentsValue, so .Value has a value here.
            bool b_gammaOn = _gammaOnChk.Checked.Value;

            RhinoDoc.ActiveDoc.RenderSettings.LinearWorkflow.PostProcessGammaOn = b_gammaOn;

            // Gamma value and texture pre-processing can only be edited while gamma correction is
            // on.
            _gammaSldr.Enabled = b_gammaOn;
            _linearWorkflowChk.Enabled = b_gammaOn;
        }
        //--------------------------------------------------------------------------------------------
        private void OnGammaSldr_UserValueChanged(object p_sender, EventArgs p_e)
        {
            // Back from tenths: slider position 22 is stored as 2.2. Only user moves reach here,
            // not the value set while loading.
            int i_intValue = (int)_gammaSldr.Value;
            RhinoDoc.ActiveDoc.RenderSettings.LinearWorkflow.PostProcessGamma = i_intValue / 10f;
        }
        //--------------------------------------------------------------------------------------------
        private void OnLinearWorkflowChk_CheckedChanged(object p_sender, EventArgs p_e)
        {
            bool b_linearWorkflow = _linearWorkflowChk.Checked.Value;

            // Writes on every toggle, including one made by the user before gamma was turned off.
            RhinoDoc.ActiveDoc.RenderSettings.LinearWorkflow.PreProcessTextures = b_linearWorkflow;
        }
    }
}
