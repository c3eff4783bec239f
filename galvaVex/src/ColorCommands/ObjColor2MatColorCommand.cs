using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using galvaVex.Utilities;

namespace galvaVex.ColorCommands
{
    /// <summary>
    /// Converts object color to material diffuse color, then sets the
    /// object's material source to that material.
    /// Multi-selection supported.
    /// </summary>
    public class ObjColor2MatColorCommand : Command
    {
        readonly Localizer L = Localizer.Create();
        #region Constructor
        public ObjColor2MatColorCommand()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
            RegisterLocalization();
        }

        #region Register - Language Switching
        /// <summary>
        /// Registers all localized strings used by this command.
        /// Call once in the constructor, before any L.STR() call.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Select objects", new (string, string)[]
            {
                ("en-US", "Select objects to make material color as display color."),
                ("ko-KR", "개체 색상을 재질 색상으로 변경할 개체들을 선택하세요."),
                ("ja-JP", "オブジェクトの色をマテリアルの色にするオブジェクトを選択してください。"),
                ("zh-CN", "选择要将材质颜色设为显示颜色的物件。"),
                ("zh-TW", "選取要將材質顏色設為顯示顏色的物件。"),
                ("fr-FR", "Sélectionnez les objets dont la couleur du matériau devient la couleur d'affichage."),
                ("de-DE", "Objekte wählen, deren Materialfarbe zur Darstellungsfarbe wird."),
                ("it-IT", "Seleziona gli oggetti il cui colore del materiale diventa il colore di visualizzazione."),
                ("es-ES", "Seleccione los objetos cuyo color de material será el color de visualización."),
                ("cs-CZ", "Vyberte objekty, jejichž barva materiálu se stane barvou zobrazení."),
                ("pl-PL", "Wybierz obiekty, których kolor materiału ma stać się kolorem wyświetlania."),
                ("pt-PT", "Selecione os objetos cuja cor do material passa a ser a cor de exibição."),
                ("pt-BR", "Selecione os objetos cuja cor do material passa a ser a cor de exibição."),
                ("ru-RU", "Выберите объекты, у которых цвет материала станет цветом отображения."),
            });
        }
        #endregion

        /// <summary>The only instance of this command.</summary>
        public static ObjColor2MatColorCommand Instance { get; private set; }
        #endregion

        public override string EnglishName => "ObjColor2MatColor";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            GetObject v_go1 = new GetObject();
            v_go1.SetCommandPrompt(L.STR("Select objects"));
            v_go1.GetMultiple(1, 0);
            if (v_go1.CommandResult() != Result.Success)
                return v_go1.CommandResult();

            doc.Views.RedrawEnabled = false;
            foreach (ObjRef v_ref in v_go1.Objects())
            {
                RhinoObject v_object = v_ref.Object();
                if (v_object == null) continue;

                // Only layer and object colour sources are converted. Objects using any other
                // source are left as they are.
                switch (v_object.Attributes.ColorSource)
                {
                    case ObjectColorSource.ColorFromLayer: FromLayer(doc, v_object); continue;
                    case ObjectColorSource.ColorFromObject: FromObject(doc, v_object); continue;
                    default: continue;
                }
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }


        /// <summary>
        /// Color made by Layer. Copies the layer's color into the layer's
        /// render material, then switches the object to material color.
        /// </summary>
        static void FromLayer(RhinoDoc doc, RhinoObject obj)
        {
            // The layer comes from the object's layer index. A null lookup skips the object.
            Layer v_layer = doc.Layers[obj.Attributes.LayerIndex];
            if (v_layer == null) return;

            int n_material = v_layer.RenderMaterialIndex;
            if (n_material < 0)
            {
                // No render material assigned to the layer yet, create one.
                n_material = doc.Materials.Add();
                if (n_material < 0) return;

                v_layer.RenderMaterialIndex = n_material;
                // The changed layer must be written back, or the new material index does not
                // stick.
                doc.Layers.Modify(v_layer, v_layer.Index, true);
            }

            // If the material cannot be updated, the object's material source is left unchanged.
            if (!Paint(doc, n_material, v_layer.Color)) return;

            ObjectAttributes new_attributes = obj.Attributes.Duplicate();
            // The object follows the layer's material, which now carries the layer colour.
            new_attributes.MaterialSource = ObjectMaterialSource.MaterialFromLayer;
            doc.Objects.ModifyAttributes(obj, new_attributes, true);
        }


        /// <summary>
        /// Color is made separately for the object independent of Layer.
        /// </summary>
        static void FromObject(RhinoDoc doc, RhinoObject obj)
        {
            Color v_color = obj.Attributes.ObjectColor;

            int n_material = obj.Attributes.MaterialIndex;
            // An object without its own material gets a new one. An existing material is repainted
            // in place, so every object using it changes with it.
            if (n_material < 0)
            {
                n_material = doc.Materials.Add();
                if (n_material < 0) return;
            }

            // The attributes change only after the material was updated.
            if (!Paint(doc, n_material, v_color)) return;

            ObjectAttributes new_attributes = obj.Attributes.Duplicate();
            new_attributes.MaterialIndex = n_material;
            new_attributes.MaterialSource = ObjectMaterialSource.MaterialFromObject;
            doc.Objects.ModifyAttributes(obj, new_attributes, true);
        }


        static bool Paint(RhinoDoc doc, int n_material, Color color)
        {
            Rhino.DocObjects.Material v_material = doc.Materials[n_material];
            if (v_material == null) return false;

            v_material.DiffuseColor = color;
            // The name records the colour. For example, red 255, green 128, blue 0 gives
            // "rgb(255,128,0)".
            v_material.Name = $"rgb({color.R},{color.G},{color.B})";
            // The return value reports whether the material table accepted the change, and callers
            // skip the attribute change on false.
            return doc.Materials.Modify(v_material, n_material, true);
        }
    }
}
