/*
 * Gives every remaining layer of the document a new basic render material and reports how many
 * were made. RunCommand prompts until Enter with two toggles set. It then picks a colour for each
 * layer (random or the layer's display colour) and a name (the layer's name or a zero-padded
 * number), and hands both to Dress, which builds the material and assigns it.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using galvaVex.Utilities;
using ZensaVan.Localization;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace galvaVex.LayerCommands
{
    /// <summary>
    /// Gives each layer a basic render material, coloured at random or by the layer's display colour.
    /// </summary>
    public class RandomizeLayersMaterialColorCommand : Command
    {
        /// <summary>
        /// Holds the strings registered in RegisterLocalization; the constructor registers them
        /// before RunCommand looks any up by key.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        private void RegisterLocalization()
        {
            L.RegSTR("Options",
                ("en-US", "Randomize layer material options"),
                ("ko-KR", "레이어 재질 만들기 옵션"),
                ("ja-JP", "レイヤマテリアルのランダム化オプション"),
                ("zh-CN", "随机图层材质选项"),
                ("zh-TW", "隨機圖層材質選項"),
                ("fr-FR", "Options de matériau de calque aléatoire"),
                ("de-DE", "Optionen für zufällige Ebenenmaterialien"),
                ("it-IT", "Opzioni materiale casuale dei livelli"),
                ("es-ES", "Opciones de material aleatorio de capas"),
                ("cs-CZ", "Možnosti náhodného materiálu hladin"),
                ("pl-PL", "Opcje losowych materiałów warstw"),
                ("pt-PT", "Opções de material aleatório das camadas"),
                ("pt-BR", "Opções de material aleatório das camadas"),
                ("ru-RU", "Параметры случайных материалов слоев"));
            L.RegSTR("Made {0}",
                ("en-US", "{0} layer materials made."),
                ("ko-KR", "레이어 재질 {0}개를 만들었습니다."),
                ("ja-JP", "レイヤマテリアルを {0} 個作成しました。"),
                ("zh-CN", "已创建 {0} 个图层材质。"),
                ("zh-TW", "已建立 {0} 個圖層材質。"),
                ("fr-FR", "{0} matériaux de calque créés."),
                ("de-DE", "{0} Ebenenmaterialien erstellt."),
                ("it-IT", "{0} materiali di livello creati."),
                ("es-ES", "{0} materiales de capa creados."),
                ("cs-CZ", "Vytvořeno materiálů hladin: {0}."),
                ("pl-PL", "Utworzono materiały warstw: {0}."),
                ("pt-PT", "{0} materiais de camada criados."),
                ("pt-BR", "{0} materiais de camada criados."),
                ("ru-RU", "Создано материалов слоев: {0}."));
        }

        public RandomizeLayersMaterialColorCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static RandomizeLayersMaterialColorCommand Instance { get; private set; }

        public override string EnglishName => "RandomizeLayersMaterialColor";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // OptionToggle takes the off label first, so the default true means Random; false uses
            // each layer's own display colour.
            OptionToggle optColours = new OptionToggle(true, "LayerDisplayColor", "Random");
            // Default true names materials after their layers; false gives "Mat-" plus the layer's
            // position in the kept list.
            OptionToggle optNames = new OptionToggle(true, "Number", "Layer");

            GetOption getOption = new GetOption();
            getOption.SetCommandPrompt(L.STR("Options"));
            getOption.AcceptNothing(true);
            getOption.AddOptionToggle("Colors", ref optColours);
            getOption.AddOptionToggle("Names", ref optNames);
            // An Option answer only flips a toggle and prompts again; Enter (Nothing) accepts the
            // settings, and any other result, such as Escape, ends the command with the prompt's
            // result.
            while (true)
            {
                GetResult res = getOption.Get();
                if (res == GetResult.Nothing) break;
                if (res == GetResult.Option) continue;
                return getOption.CommandResult();
            }

            // Null and deleted entries are dropped before numbering, so the numbers in generated
            // names run without gaps over the layers kept.
            List<Layer> layers = new List<Layer>();
            foreach (Layer each in doc.Layers)
            {
                if (each != null && !each.IsDeleted) layers.Add(each);
            }
            if (layers.Count == 0) return Result.Nothing;

            // Pads to the digit count of the last index: 12 layers give indices 0 to 11, width 2,
            // names Mat-00 to Mat-11; Max keeps the width at least 1.
            int n_width = Math.Max(1, (layers.Count - 1).ToString().Length);
            Random random = new Random();
            int n_made = 0;

            for (int n_index = 0; n_index < layers.Count; n_index++)
            {
                Layer layer = layers[n_index];
                Color colour = optColours.CurrentValue ? Any(random) : layer.Color;
                string s_name = optNames.CurrentValue ? layer.Name : "Mat-" + n_index.ToString().PadLeft(n_width, '0');
                // Only layers for which Dress built a material are counted, so the reported total
                // can be lower than the layer count.
                if (Dress(doc, layer, s_name, colour)) n_made++;
            }

            doc.Views.Redraw();
            RhinoApp.WriteLine(L.STR("Made {0}", n_made));
            return Result.Success;
        }

        private static Color Any(Random dice)
        {
            // Next(256) excludes its bound, so each channel falls in 0 to 255, and FromArgb with
            // three values makes the colour fully opaque.
            return Color.FromArgb(dice.Next(256), dice.Next(256), dice.Next(256));
        }

        // Replaces the layer's old basic material instead of stacking a new one each run.
        private static bool Dress(RhinoDoc doc, Layer layer, string s_name, Color colour)
        {
            // Only the material already on this layer is removed, and only when it carries the
            // same name, so materials of other layers or made by hand elsewhere are kept.
            Rhino.Render.RenderMaterial previous = layer.RenderMaterial;
            // With Number naming the name depends on the layer's position, so adding or deleting
            // layers between runs can change it, and the old material is then kept beside the new
            // one.
            if (previous != null && previous.Name == s_name) doc.RenderMaterials.Remove(previous);

            Material material = new Material { DiffuseColor = colour };
            material.Name = s_name;

            // Wraps the classic Material as a render material for this document; a null result
            // leaves the layer without the new material and Dress returns false.
            Rhino.Render.RenderMaterial basic = Rhino.Render.RenderMaterial.CreateBasicMaterial(material, doc);
            if (basic == null) return false;

            // The material is added to the document first, then assigned, and Modify writes the
            // changed layer back into the table at its own index.
            doc.RenderMaterials.Add(basic);
            layer.RenderMaterial = basic;
            doc.Layers.Modify(layer, layer.Index, true);
            return true;
        }
    }
}
