/*
 * Implements a Rhino command that recolors objects the user picks. RunCommand runs a gate check
 * and then ObjectsColor, which prompts for objects and then for a color string. The string becomes
 * a System.Drawing.Color either as three comma-separated integers or as a name looked up in the
 * Colors table of English and Korean aliases. The prompt keys are registered with the localizer in
 * the constructor, before any prompt uses them. A cancelled prompt or an unusable color ends the
 * command with Cancel before any object is changed.
 */
using ZensaVan.Localization;
using ZensaVan.RhinoCommonLib;
using System;
using System.Collections.Generic;

namespace galvaVex.ObjectColorCommand
{

    /// <summary>
    /// Represents the command for object color
    /// </summary>
    public class ObjectColorCommand : Rhino.Commands.Command
    {
        /// <summary>
        /// Registers each prompt key with its translations. The keys must match exactly the strings
        /// later passed to L.STR in ObjectsColor, or the lookup will not find them.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Select objects to change color", new(string, string)[]
            {
                ("en-US", "Select objects to change color"),
                ("ko-KR", "색상을 변경할 오브젝트들을 선택해 주세요"),
                ("ja-JP", "色を変更するオブジェクトを選択"),
                ("zh-CN", "选择要更改颜色的物件"),
                ("zh-TW", "選取要變更顏色的物件"),
                ("fr-FR", "Sélectionnez les objets dont changer la couleur"),
                ("de-DE", "Objekte zum Ändern der Farbe wählen"),
                ("it-IT", "Selezionare gli oggetti di cui cambiare il colore"),
                ("es-ES", "Seleccione los objetos para cambiar el color"),
                ("cs-CZ", "Vyberte objekty ke změně barvy"),
                ("pl-PL", "Wybierz obiekty do zmiany koloru"),
                ("pt-PT", "Selecione os objetos para alterar a cor"),
                ("pt-BR", "Selecione os objetos para alterar a cor"),
                ("ru-RU", "Выберите объекты для изменения цвета")
            });

            L.RegSTR("Color", new (string, string)[]
            {
                ("en-US", "Color"),
                ("ko-KR", "색상"),
                ("ja-JP", "色"),
                ("zh-CN", "颜色"),
                ("zh-TW", "顏色"),
                ("fr-FR", "Couleur"),
                ("de-DE", "Farbe"),
                ("it-IT", "Colore"),
                ("es-ES", "Color"),
                ("cs-CZ", "Barva"),
                ("pl-PL", "Kolor"),
                ("pt-PT", "Cor"),
                ("pt-BR", "Cor"),
                ("ru-RU", "Цвет")
            });
        }
        /// <summary>
        /// Each command instance has one localizer, and both registration and lookups go through
        /// it. The field initializer creates it before the constructor body calls
        /// RegisterLocalization, even though that method is declared above it.
        /// </summary>
        readonly Localizer L = Localizer.Create();
        /// <summary>
        /// Maps color names typed at the prompt to RGB values. The comparer ignores case, so "Red"
        /// and "RED" both match "red", and ObjectsColor strips spaces first, so "Light Gray" finds
        /// "lightgray". Several Korean spellings map to the same value as one English name. Each
        /// key must be unique ignoring case, because a repeated key makes the collection
        /// initializer throw when the command is constructed.
        /// </summary>
        System.Collections.Generic.Dictionary<string, System.Drawing.Color> Colors = new System.Collections.Generic.Dictionary<string, System.Drawing.Color>(StringComparer.OrdinalIgnoreCase)
        {
            // English
            { "white", System.Drawing.Color.FromArgb(255, 255, 255) },
            { "lightgray", System.Drawing.Color.FromArgb(230, 230, 230) },
            { "gray", System.Drawing.Color.FromArgb(190, 190, 190) },
            { "darkgray", System.Drawing.Color.FromArgb(105, 105, 105) },
            { "black", System.Drawing.Color.FromArgb(0, 0, 0) },
            { "red", System.Drawing.Color.FromArgb(255, 0, 0) },
            { "brown", System.Drawing.Color.FromArgb(191, 63, 63) },
            { "orange", System.Drawing.Color.FromArgb(255, 127, 0) },
            { "gold", System.Drawing.Color.FromArgb(255, 191, 0) },
            { "yellow", System.Drawing.Color.FromArgb(255, 255, 0) },
            { "chartreuse", System.Drawing.Color.FromArgb(127, 255, 0) },
            { "green", System.Drawing.Color.FromArgb(0, 255, 0) },
            { "darkgreen", System.Drawing.Color.FromArgb(0, 127, 0) },
            { "seagreen", System.Drawing.Color.FromArgb(63, 191, 127) },
            { "aquamarine", System.Drawing.Color.FromArgb(127, 255, 191) },
            { "cyan", System.Drawing.Color.FromArgb(0, 255, 255) },
            { "turquoise", System.Drawing.Color.FromArgb(63, 191, 191) },
            { "lavender", System.Drawing.Color.FromArgb(191, 191, 255) },
            { "blue", System.Drawing.Color.FromArgb(0, 0, 255) },
            { "darkblue", System.Drawing.Color.FromArgb(0, 0, 191) },
            { "purple", System.Drawing.Color.FromArgb(191, 63, 255) },
            { "magenta", System.Drawing.Color.FromArgb(255, 0, 255) },
            { "violet", System.Drawing.Color.FromArgb(255, 127, 255) },
            { "pink", System.Drawing.Color.FromArgb(255, 191, 191) },
            
            // Korean
            { "흰색", System.Drawing.Color.FromArgb(255, 255, 255) },
            { "하얀색", System.Drawing.Color.FromArgb(255, 255, 255) },
            { "연한회색", System.Drawing.Color.FromArgb(230, 230, 230) },
            { "옅은회색", System.Drawing.Color.FromArgb(230, 230, 230) },
            { "회색", System.Drawing.Color.FromArgb(190, 190, 190) },
            { "진한회색", System.Drawing.Color.FromArgb(105, 105, 105) },
            { "짙은회색", System.Drawing.Color.FromArgb(105, 105, 105) },
            { "검정", System.Drawing.Color.FromArgb(0, 0, 0) },
            { "검정색", System.Drawing.Color.FromArgb(0, 0, 0) },
            { "빨간색", System.Drawing.Color.FromArgb(255, 0, 0) },
            { "빨강", System.Drawing.Color.FromArgb(255, 0, 0) },
            { "밤색", System.Drawing.Color.FromArgb(191, 63, 63) },
            { "갈색", System.Drawing.Color.FromArgb(191, 63, 63) },
            { "주황", System.Drawing.Color.FromArgb(255, 127, 0) },
            { "주황색", System.Drawing.Color.FromArgb(255, 127, 0) },
            { "황금색", System.Drawing.Color.FromArgb(255, 191, 0) },
            { "노랑", System.Drawing.Color.FromArgb(255, 255, 0) },
            { "노란색", System.Drawing.Color.FromArgb(255, 255, 0) },
            { "흐린황록색", System.Drawing.Color.FromArgb(127, 255, 0) },
            { "연두색", System.Drawing.Color.FromArgb(127, 255, 0) },
            { "연두", System.Drawing.Color.FromArgb(127, 255, 0) },
            { "녹색", System.Drawing.Color.FromArgb(0, 255, 0) },
            { "진한녹색", System.Drawing.Color.FromArgb(0, 127, 0) },
            { "짙은녹색", System.Drawing.Color.FromArgb(0, 127, 0) },
            { "해록", System.Drawing.Color.FromArgb(63, 191, 127) },
            { "해록색", System.Drawing.Color.FromArgb(63, 191, 127) },
            { "연한청록", System.Drawing.Color.FromArgb(127, 255, 191) },
            { "녹청", System.Drawing.Color.FromArgb(0, 255, 255) },
            { "녹청색", System.Drawing.Color.FromArgb(0, 255, 255) },
            { "옥색", System.Drawing.Color.FromArgb(63, 191, 191) },
            { "연한보라", System.Drawing.Color.FromArgb(191, 191, 255) },
            { "파랑", System.Drawing.Color.FromArgb(0, 0, 255) },
            { "파란색", System.Drawing.Color.FromArgb(0, 0, 255) },
            { "진한파랑", System.Drawing.Color.FromArgb(0, 0, 191) },
            { "진한파란색", System.Drawing.Color.FromArgb(0, 0, 191) },
            { "짙은파랑", System.Drawing.Color.FromArgb(0, 0, 191) },
            { "짙은파란색", System.Drawing.Color.FromArgb(0, 0, 191) },
            { "자주", System.Drawing.Color.FromArgb(191, 63, 255) },
            { "자주색", System.Drawing.Color.FromArgb(191, 63, 255) },
            { "자홍", System.Drawing.Color.FromArgb(255, 0, 255) },
            { "자홍색", System.Drawing.Color.FromArgb(255, 0, 255) },
            { "보라", System.Drawing.Color.FromArgb(255, 127, 255) },
            { "보라색", System.Drawing.Color.FromArgb(255, 127, 255) },
            { "분홍", System.Drawing.Color.FromArgb(255, 191, 191) },
            { "분홍색", System.Drawing.Color.FromArgb(255, 191, 191) }
        };
        
        /// <summary>
        /// Only the first constructed instance is kept in Instance; a later instance leaves
        /// Instance unchanged but still registers strings on its own localizer.
        /// </summary>
        public ObjectColorCommand()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            if (Instance == null)
                Instance = this;

            // Runs on every construction, so the keys exist before RunCommand can prompt.
            RegisterLocalization();
        }

        /// <summary>
        /// Gets the only instance of the ObjectColor command.
        /// </summary>
        public static ObjectColorCommand Instance
        {
            get; private set;
        }

        public override string EnglishName
        {
            get { return "ObjectColor"; }
        }

        /// <summary>
        /// Returns Cancel when the gate check fails or when ObjectsColor returns false. It returns
        /// Success only after the color has been applied.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc p_doc, Rhino.Commands.RunMode e_mode)
        {
            if (!RCL.CheckGalvaVexAndLog())
                return Rhino.Commands.Result.Cancel;

            if (!ObjectsColor())
                return Rhino.Commands.Result.Cancel;

            return Rhino.Commands.Result.Success;
        }


        /// <summary>
        /// 오브젝트 색상 변경
        /// </summary>
        /// <returns></returns>
        bool ObjectsColor()
        {
            // 색변경할 오브젝트들 선택
            List<Rhino.DocObjects.RhinoObject> rhinoObj = RCL.Input_GetOjects(L.STR("Select objects to change color"));
            // A null selection ends the command before the color prompt is shown.
            if (rhinoObj == null) { return false; }

            // 색정보 받기
            string colorData = RCL.Input_GetString(L.STR("Color"));
            // A null answer to the color prompt also ends the command, and at this point no object
            // has been changed.
            if (colorData == null) { return false; }
            System.Drawing.Color color;

            // 체크(RGB값인지)
            string[] rgb = colorData.Split(',');
            // RGB인 경우
            if (rgb.Length == 3)
            {
                // Exactly two commas select RGB parsing. Any other count, such as "1,2" or a plain
                // name, falls through to the name lookup.
                try
                {
                    // int.Parse accepts surrounding spaces, so "255, 128, 0" gives (255,128,0). A
                    // non-number such as "a,0,0" throws from int.Parse, and a value outside 0 to
                    // 255 such as "300,0,0" throws from FromArgb; the catch handles both.
                    color = System.Drawing.Color.FromArgb(int.Parse(rgb[0]), int.Parse(rgb[1]), int.Parse(rgb[2]));
                }
                catch
                {
                    // Any parse or range failure ends the command without recoloring.
                    return false;
                }
            }
            // 색상 문자열인 경우
            else
            {
                // Every space is removed before the lookup, and an unknown name returns false.
                if (!Colors.TryGetValue(colorData.Replace(" ", ""), out color))
                    return false;
            }

            // 찾은 색상으로 오브젝트들 색상 변경
            RCL.SetObjectsColor(rhinoObj, color);
            return true;
        }
    }
}
