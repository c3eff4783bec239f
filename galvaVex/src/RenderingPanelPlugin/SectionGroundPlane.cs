/*
 * Builds the Ground Plane section of a rendering panel and keeps it in step with the ground plane
 * of RhinoDoc.ActiveDoc. The constructor creates the controls and reads the document's enabled
 * flag, shadow-only flag and material into them. It then lays them out and only afterwards
 * attaches the handlers, so setting the loaded values raises none of them. The checkbox, radio and
 * picker handlers write each change straight back to the ground plane. The material list is
 * rebuilt from the document's render materials whenever the picker is opened. Its first entry,
 * when its swatch could be made, is a cached white default material that stands for Guid.Empty.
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
    public class SectionGroundPlane : Section
    {
        //--------------------------------------------------------------------------------------------
        LocalizeStringPair _caption = new LocalizeStringPair("Ground Plane", GL.L.STR("Ground Plane"));
        public override Rhino.UI.LocalizeStringPair Caption { get { return _caption; } }
        //--------------------------------------------------------------------------------------------
        CheckBoxPlus _onChk;
        /// <summary>
        /// Keys "shadow" and "material" map to GroundPlane.ShadowOnly true and false, and the
        /// picker is visible only for "material".
        /// </summary>
        RadioButtonList _radioButtonList;
        MaterialPicker _materialPicker;
        /// <summary>
        /// Created on the first load and kept for later reloads; a swatch left null is tried again
        /// on the next reload.
        /// </summary>
        Rhino.Render.RenderMaterial _defaultMaterial;
        Image _defaultMaterialIcon;
        //--------------------------------------------------------------------------------------------

        public SectionGroundPlane()
        {
            InitializeComponents();
            LoadComponentsValue();
            InitializeLayout();
            RegisterEvents();
            // Run once by hand after the handlers are attached so the radio list's enabled state
            // matches the loaded checkbox; it also writes the same Enabled value back to the
            // document.
            OnOnChk_CheckedChanged(null,null);
        }
        //**--------------------------------------------------------------------------------------------
        private void InitializeComponents()
        {
            _onChk = new CheckBoxPlus { Text = GL.L.STR("On")};
            _radioButtonList = new RadioButtonList
            {
                Items =
                {
                    new ListItem { Text = GL.L.STR("Show shadows only"), Key = "shadow" },
                    new ListItem { Text = GL.L.STR("Use a material"), Key = "material" }
                },
                Orientation = Orientation.Vertical,
                Spacing = new Size(20, 10)
            };
            _materialPicker = new MaterialPicker { Height = 40 };
        }

        /// <summary>
        /// Must run before RegisterEvents, because assigning Checked and SelectedKey with the
        /// handlers attached would raise them and write to the document while it is still being
        /// read.
        /// </summary>
        private void LoadComponentsValue()
        {
            _onChk.Checked = RhinoDoc.ActiveDoc.GroundPlane.Enabled;
            // Any ground plane that is not shadow-only shows as "material".
            _radioButtonList.SelectedKey = RhinoDoc.ActiveDoc.GroundPlane.ShadowOnly ? "shadow" : "material";
            loadPreviewDropDown();
        }
        //----------------------------------------------------------------------------------------
        private void loadPreviewDropDown()
        {
            // The list is rebuilt from scratch on each call, so materials added to or removed from
            // the document since the last load appear or vanish.
            List<MaterialItem> materialList = new ();

            // Default material
            if (_defaultMaterialIcon == null)
            {
                if (_defaultMaterial == null)
                {
                    // Create basic material
                    Rhino.DocObjects.Material newMaterial = new Rhino.DocObjects.Material();
                    newMaterial.DiffuseColor = System.Drawing.Color.White;
                    // A plain white material used only for its swatch. Choosing it sets the ground
                    // plane id to Guid.Empty, not to this material's id.
                    _defaultMaterial = Rhino.Render.RenderMaterial.CreateBasicMaterial(newMaterial, RhinoDoc.ActiveDoc);
                }

                if (_defaultMaterial != null)
                {
                    _defaultMaterial.DynamicIcon(new System.Drawing.Size(64, 32), out System.Drawing.Bitmap image, Rhino.Render.DynamicIconUsage.MaterialSwatch);
                    _defaultMaterialIcon = image?.ToEto();
                }
            }

            // Without a swatch the default entry is left out, so index 0 then holds the first
            // document material.
            if (_defaultMaterialIcon != null)
            {
                materialList.Add(new MaterialItem()
                {
                    Image = _defaultMaterialIcon,
                    Name = GL.L.STR("Default Material"),
                    Material = null
                });
            }

            // Collect custom materials in the document
            foreach (var doc_material in RhinoDoc.ActiveDoc.RenderMaterials)
            {
                // Each document material gets a 64 by 32 swatch; a null image still lists the
                // entry, just without a picture.
                doc_material.DynamicIcon(new System.Drawing.Size(64, 32), out System.Drawing.Bitmap image, Rhino.Render.DynamicIconUsage.MaterialSwatch);
                materialList.Add(new MaterialItem()
                {
                    Image = image?.ToEto(),
                    Name = doc_material.DisplayName,
                    Material = doc_material
                });
            }

            _materialPicker.DataStore = materialList;

            Guid currentMatId = RhinoDoc.ActiveDoc.GroundPlane.MaterialInstanceId;
            int selectedIndex = 0; // Default to first material (Default Material)

            // Guid.Empty, or an id that no entry matches, keeps index 0. The null check skips the
            // default entry. Example: document materials A and B with the ground plane on B give
            // the list Default, A, B, and FindIndex returns 2.
            if (currentMatId != Guid.Empty && materialList.Count > 0)
            {
                int matIndex = materialList.FindIndex(m => m.Material != null && m.Material.Id == currentMatId);
                if (matIndex >= 0)
                    selectedIndex = matIndex;
            }

            // With no default swatch and no document materials the list is empty and the selection
            // is left as it was.
            if (materialList.Count > 0)
                _materialPicker.SelectedIndex = selectedIndex;
        }
        //----------------------------------------------------------------------------------------
        private void InitializeLayout()
        {
            DynamicLayout layout = new DynamicLayout
            {
                DefaultPadding = C.PADDING,
                DefaultSpacing = new Size(C.SPACING, 0)
            };
            layout.BeginVertical();
            layout.AddRow(
                _onChk,
                null
                );
            layout.EndVertical();
            layout.BeginVertical(new Padding(4,10,4,10));
            layout.AddRow(_radioButtonList);
            layout.AddRow(_materialPicker);
            layout.EndVertical();
            Content = layout;
            
            // Sets the picker's visibility from the loaded radio key once the controls are in the
            // layout; this also writes the same ShadowOnly value back.
            OnRadioButtonList_IndexChanged(null, null);
        }
        //----------------------------------------------------------------------------------------
        private void RegisterEvents()
        {
            _onChk.CheckedChanged += OnOnChk_CheckedChanged;
            _radioButtonList.SelectedIndexChanged += OnRadioButtonList_IndexChanged;
            _materialPicker.SelectedIndexChanged += OnMaterialPicker_SelectedIndexChanged;
            _materialPicker.OpenClicked += OnMaterialPicker_OpenClicked;
            _materialPicker.AddClicked += OnMaterialPicker_AddClicked;
        }
        //**--------------------------------------------------------------------------------------------
        private void onOnChk_Enabled(bool b_enable)
        {
            // Enable or disable additional options
            _radioButtonList.Enabled = b_enable;
        }
        //--------------------------------------------------------------------------------------------
        void OnOnChk_CheckedChanged(object p_sender, EventArgs p_e)
        {
            // Update ground plane visibility
            bool isOn = _onChk.Checked.Value;
            // Turning the plane off disables the mode choice but leaves its selection and the
            // document's ShadowOnly flag unchanged.
            onOnChk_Enabled(isOn);

            RhinoDoc.ActiveDoc.GroundPlane.Enabled = isOn;
        }
        //--------------------------------------------------------------------------------------------
        private void OnMaterialPicker_OpenClicked(object p_sender, EventArgs p_e)
        {
            // Reloading on open picks up materials made with the Add button or elsewhere and
            // reselects the ground plane's current material.
            loadPreviewDropDown();
        }
        //--------------------------------------------------------------------------------------------
        private void OnMaterialPicker_AddClicked(object p_sender, EventArgs p_e)
        {
            // Starts Rhino's Materials command in its scripted form without echo; the new material
            // reaches the list only when the picker is next opened.
            RhinoApp.RunScript("-_Materials _Create ",false);
        }
        //--------------------------------------------------------------------------------------------
        private void OnRadioButtonList_IndexChanged(object p_sender, EventArgs p_e)
        {
            // Toggle shadow only mode
            var selectedKey = _radioButtonList.SelectedKey;
            // A key matching neither case changes nothing.
            switch (selectedKey)
            {
                case "shadow":
                    RhinoDoc.ActiveDoc.GroundPlane.ShadowOnly = true;
                    _materialPicker.Visible = false;
                    break;

                case "material":
                    RhinoDoc.ActiveDoc.GroundPlane.ShadowOnly = false;
                    _materialPicker.Visible = true;
                    break;
            }
        }
        //--------------------------------------------------------------------------------------------
        private void OnMaterialPicker_SelectedIndexChanged(object p_sender, EventArgs p_e)
        {
            // Get selected material
            MaterialItem selectedItem = _materialPicker.SelectedValue;

            // With nothing selected the ground plane material is left unchanged.
            if (selectedItem == null)
                return;

            Rhino.Render.RenderMaterial selectedMaterial = selectedItem.Material;

            // The default entry carries no material, so it maps to Guid.Empty, which
            // loadPreviewDropDown turns back into index 0.
            if (selectedMaterial == null)
            {
                // Default material
                RhinoDoc.ActiveDoc.GroundPlane.MaterialInstanceId = Guid.Empty;
            }
            else
            {
                // Custom material
                RhinoDoc.ActiveDoc.GroundPlane.MaterialInstanceId = selectedMaterial.Id;
            }
        }
    }
}
