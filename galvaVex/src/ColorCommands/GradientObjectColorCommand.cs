/*
 * Colors two or more picked objects with a gradient from a first to a last color, previewed live
 * in the document while the user adjusts options. RunCommand snapshots every object's attributes
 * and the document's modified flag, then loads the sort order and both colors from an ini section.
 * It then loops: ask for a direction or center if the order needs one and none is set, call Paint,
 * and offer options. Paint gets its order from Sorted, which ranks objects by SortKey, and
 * interpolates each object's color by its rank. Enter keeps the colors and saves the settings; any
 * other ending restores the snapshot and returns Cancel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using galvaVex.Utilities;

namespace galvaVex.ColorCommands
{
    /// <summary>
    /// Paints selected objects with a gradient between two colors.
    /// Sorting is chosen per run - pick order, distance from a center, or
    /// distance along a direction. The last choice and both colors persist
    /// between runs.
    /// </summary>
    public class GradientObjectColorCommand : Command
    {
        readonly Localizer L = Localizer.Create();
        #region Constructor
        public GradientObjectColorCommand()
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
                ("en-US", "Select objects to color"),
                ("ko-KR", "색을 입힐 개체들을 선택하세요"),
                ("ja-JP", "色を付けるオブジェクトを選択"),
                ("zh-CN", "选择要着色的物件"),
                ("zh-TW", "選取要著色的物件"),
                ("fr-FR", "Sélectionnez les objets à colorer"),
                ("de-DE", "Objekte zum Einfärben wählen"),
                ("it-IT", "Seleziona gli oggetti da colorare"),
                ("es-ES", "Seleccione los objetos que colorear"),
                ("cs-CZ", "Vyberte objekty k obarvení"),
                ("pl-PL", "Wybierz obiekty do pokolorowania"),
                ("pt-PT", "Selecione os objetos a colorir"),
                ("pt-BR", "Selecione os objetos a colorir"),
                ("ru-RU", "Выберите объекты для окрашивания"),
            });
            L.RegSTR("Select more than 2", new (string, string)[]
            {
                ("en-US", "Select more than 2 objects"),
                ("ko-KR", "두개 이상의 개체를 선택하세요."),
                ("ja-JP", "3 つ以上のオブジェクトを選択"),
                ("zh-CN", "选择两个以上的物件"),
                ("zh-TW", "選取兩個以上的物件"),
                ("fr-FR", "Sélectionnez plus de 2 objets"),
                ("de-DE", "Mehr als 2 Objekte wählen"),
                ("it-IT", "Seleziona più di 2 oggetti"),
                ("es-ES", "Seleccione más de 2 objetos"),
                ("cs-CZ", "Vyberte více než 2 objekty"),
                ("pl-PL", "Wybierz więcej niż 2 obiekty"),
                ("pt-PT", "Selecione mais de 2 objetos"),
                ("pt-BR", "Selecione mais de 2 objetos"),
                ("ru-RU", "Выберите более 2 объектов"),
            });
            L.RegSTR("Adjust and press Enter", new (string, string)[]
            {
                ("en-US", "Adjust the gradient, press Enter when it looks right"),
                ("ko-KR", "그라데이션을 고치고, 마음에 들면 엔터를 누르세요"),
                ("ja-JP", "グラデーションを調整し、よければ Enter を押してください"),
                ("zh-CN", "调整渐变，满意后按 Enter"),
                ("zh-TW", "調整漸層，滿意後按 Enter"),
                ("fr-FR", "Ajustez le dégradé, puis appuyez sur Entrée quand il convient"),
                ("de-DE", "Verlauf anpassen, bei Zufriedenheit Eingabetaste drücken"),
                ("it-IT", "Regola il gradiente, premi Invio quando è a posto"),
                ("es-ES", "Ajuste el degradado y pulse Intro cuando sea correcto"),
                ("cs-CZ", "Upravte přechod a až bude vyhovovat, stiskněte Enter"),
                ("pl-PL", "Dostosuj gradient i naciśnij Enter, gdy będzie dobry"),
                ("pt-PT", "Ajuste o gradiente e prima Enter quando estiver bom"),
                ("pt-BR", "Ajuste o gradiente e prima Enter quando estiver bom"),
                ("ru-RU", "Настройте градиент и нажмите Enter, когда результат устроит"),
            });
            L.RegSTR("Direction start", new (string, string)[]
            {
                ("en-US", "Start of direction (first color goes here)"),
                ("ko-KR", "방향의 시작점 (첫 색이 오는 쪽)"),
                ("ja-JP", "方向の始点 (最初の色がここに来ます)"),
                ("zh-CN", "方向起点 (第一种颜色在此)"),
                ("zh-TW", "方向起點 (第一種顏色在此)"),
                ("fr-FR", "Début de la direction (la première couleur se place ici)"),
                ("de-DE", "Richtungsanfang (erste Farbe liegt hier)"),
                ("it-IT", "Inizio della direzione (qui va il primo colore)"),
                ("es-ES", "Inicio de la dirección (aquí va el primer color)"),
                ("cs-CZ", "Začátek směru (zde je první barva)"),
                ("pl-PL", "Początek kierunku (tu jest pierwszy kolor)"),
                ("pt-PT", "Início da direção (a primeira cor fica aqui)"),
                ("pt-BR", "Início da direção (a primeira cor fica aqui)"),
                ("ru-RU", "Начало направления (здесь первый цвет)"),
            });
            L.RegSTR("Direction end", new (string, string)[]
            {
                ("en-US", "End of direction (last color goes here)"),
                ("ko-KR", "방향의 끝점 (끝 색이 오는 쪽)"),
                ("ja-JP", "方向の終点 (最後の色がここに来ます)"),
                ("zh-CN", "方向终点 (最后一种颜色在此)"),
                ("zh-TW", "方向終點 (最後一種顏色在此)"),
                ("fr-FR", "Fin de la direction (la dernière couleur se place ici)"),
                ("de-DE", "Richtungsende (letzte Farbe liegt hier)"),
                ("it-IT", "Fine della direzione (qui va l'ultimo colore)"),
                ("es-ES", "Fin de la dirección (aquí va el último color)"),
                ("cs-CZ", "Konec směru (zde je poslední barva)"),
                ("pl-PL", "Koniec kierunku (tu jest ostatni kolor)"),
                ("pt-PT", "Fim da direção (a última cor fica aqui)"),
                ("pt-BR", "Fim da direção (a última cor fica aqui)"),
                ("ru-RU", "Конец направления (здесь последний цвет)"),
            });
            L.RegSTR("Center point", new (string, string)[]
            {
                ("en-US", "Center point (first color is nearest)"),
                ("ko-KR", "중심점 (첫 색이 가장 가까운 쪽)"),
                ("ja-JP", "中心点 (最初の色が最も近い)"),
                ("zh-CN", "中心点 (第一种颜色最近)"),
                ("zh-TW", "中心點 (第一種顏色最近)"),
                ("fr-FR", "Point central (la première couleur est la plus proche)"),
                ("de-DE", "Mittelpunkt (erste Farbe ist am nächsten)"),
                ("it-IT", "Punto centrale (il primo colore è il più vicino)"),
                ("es-ES", "Punto central (el primer color es el más cercano)"),
                ("cs-CZ", "Střed (první barva je nejblíže)"),
                ("pl-PL", "Punkt środkowy (pierwszy kolor jest najbliżej)"),
                ("pt-PT", "Ponto central (a primeira cor é a mais próxima)"),
                ("pt-BR", "Ponto central (a primeira cor é a mais próxima)"),
                ("ru-RU", "Центральная точка (первый цвет ближе всего)"),
            });
        }
        #endregion

        /// <summary>The only instance of this command.</summary>
        public static GradientObjectColorCommand Instance { get; private set; }
        #endregion

        public override string EnglishName => "GradientObjectColor";


        const string SECTION = "gradientobjectcolor";
        const string KEY_ORDER = "order";
        const string KEY_COLOR1 = "color1";
        const string KEY_COLOR2 = "color2";

        /// <summary>
        /// Positions in this list must match ORDER_SELECTION, ORDER_DISTANCE and ORDER_DIRECTION,
        /// because the Order option's list index is stored directly into n_order.
        /// </summary>
        static readonly string[] ORDERS = { "Selection", "Distance", "Direction" };

        const int ORDER_SELECTION = 0;
        const int ORDER_DISTANCE = 1;
        const int ORDER_DIRECTION = 2;

        static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");


        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Without a valid license the command stops before any prompt and returns Cancel.
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // Objects to color.
            GetObject v_go1 = new GetObject();
            v_go1.SetCommandPrompt(L.STR("Select objects"));
            // At least two objects are required and there is no upper limit.
            v_go1.GetMultiple(2, 0);
            if (v_go1.CommandResult() != Result.Success)
                return v_go1.CommandResult();

            List<RhinoObject> v_objects = new List<RhinoObject>();
            foreach (ObjRef v_ref in v_go1.Objects())
            {
                RhinoObject v_object = v_ref.Object();
                if (v_object != null) v_objects.Add(v_object);
            }

            // References that resolve to no object are dropped above, so the count is checked
            // again here and can fall below two.
            if (v_objects.Count < 2)
            {
                RhinoApp.WriteLine(L.STR("Select more than 2"));
                return Result.Nothing;
            }

            // Selected objects are drawn in the selection color, so clearing the selection lets
            // the preview colors show.
            doc.Objects.UnselectAll();


            // Snapshot of each object's attributes, restored when the command
            // is cancelled.
            var attributes = new List<ObjectAttributes>(v_objects.Count);
            // This list is parallel to v_objects, with the same index for the same object, and the
            // restore loop depends on that pairing.
            foreach (RhinoObject v_object in v_objects) attributes.Add(v_object.Attributes.Duplicate());

            // Painting the preview marks the document as modified, so the original flag is kept to
            // put back on cancel.
            bool modified = doc.Modified;


            // Everything remembered by this command.
            string ini = IniPath;

            int n_order = UTL.GetSetting(ini, SECTION, KEY_ORDER, ORDER_SELECTION);
            // A stored value outside 0..2, such as 5 or -1, falls back to Selection order.
            if (n_order < 0 || n_order >= ORDERS.Length) n_order = ORDER_SELECTION;

            // If nothing is stored yet, the gradient runs from white to black.
            Color color_1st = ColorSetting(ini, KEY_COLOR1, Color.White);
            Color color_last = ColorSetting(ini, KEY_COLOR2, Color.Black);

            // Unset means not asked yet. It is invalid, so the first pass with a matching order
            // prompts for it.
            Vector3d vec_direction = Vector3d.Unset;
            Point3d pt_center = Point3d.Unset;

            bool v_done = false;


            while (true)
            {
                // Direction and point are asked for once and then reused until
                // the Order option changes again.
                if (n_order == ORDER_DIRECTION && !vec_direction.IsValid)
                {
                    // If the user abandons picking the direction, the run falls back to Selection
                    // order rather than painting with no direction.
                    if (!AskDirection(out vec_direction)) { n_order = ORDER_SELECTION; }
                }
                else if (n_order == ORDER_DISTANCE && !pt_center.IsValid)
                {
                    if (!AskCenter(out pt_center)) { n_order = ORDER_SELECTION; }
                }

                // Painting on every pass makes each change of color, order, direction or center
                // show at once.
                Paint(doc, v_objects, n_order, vec_direction, pt_center, color_1st, color_last);


                GetOption v_go = new GetOption();
                v_go.SetCommandPrompt(L.STR("Adjust and press Enter"));
                // Pressing Enter with no option returns GetResult.Nothing, which is the only way
                // to keep the result.
                v_go.AcceptNothing(true);
                int i_color1 = v_go.AddOption("Color1");
                int i_color2 = v_go.AddOption("Color2");
                int i_order = v_go.AddOptionList("Order", ORDERS, n_order);
                int i_extra = -1;
                // i_extra stays -1 in Selection order, so no extra option is offered.
                if (n_order == ORDER_DIRECTION) i_extra = v_go.AddOption("SetDirection");
                else if (n_order == ORDER_DISTANCE) i_extra = v_go.AddOption("SetCenter");


                GetResult v_res = v_go.Get();

                if (v_res == GetResult.Cancel) break;
                if (v_res == GetResult.Nothing)
                {
                    v_done = true;
                    break;
                }
                // Any result other than an option, such as Cancel, ends the loop without setting
                // v_done, so the preview is undone.
                if (v_res != GetResult.Option) break;

                int op = v_go.OptionIndex();
                if (op == i_color1)
                {
                    Dialogs.ShowColorDialog(ref color_1st);
                }
                else if (op == i_color2)
                {
                    Dialogs.ShowColorDialog(ref color_last);
                }
                else if (op == i_order)
                {
                    // Switching to an order whose direction or center is already set reuses it;
                    // otherwise the next pass asks for it.
                    n_order = v_go.Option().CurrentListOptionIndex;
                }
                else if (op == i_extra)
                {
                    if (i_extra >= 0)
                    {
                        // The Ask methods reset their output to Unset first. A cancelled re-pick
                        // therefore leaves the value invalid, and the next pass asks again or
                        // falls back to Selection.
                        if (n_order == ORDER_DIRECTION) AskDirection(out vec_direction);
                        else AskCenter(out pt_center);
                    }
                }
            }


            // On cancel, each object gets its snapshot attributes back in the same index order and
            // the modified flag is restored.
            if (!v_done)
            {
                doc.Views.RedrawEnabled = false;
                for (int i = 0; i < v_objects.Count; i++)
                {
                    doc.Objects.ModifyAttributes(v_objects[i], attributes[i], true);
                }
                doc.Views.RedrawEnabled = true;
                doc.Views.Redraw();

                doc.Modified = modified;
                return Result.Cancel;
            }


            // Settings are written only after Enter. Colors are stored as ARGB integers and read
            // back by ColorSetting.
            UTL.SaveSetting(ini, SECTION, KEY_ORDER, n_order);
            UTL.SaveSetting(ini, SECTION, KEY_COLOR1, color_1st.ToArgb());
            UTL.SaveSetting(ini, SECTION, KEY_COLOR2, color_last.ToArgb());

            return Result.Success;
        }


        /// <summary>
        /// Gives each object in sorted order an object color interpolated between first and last,
        /// and switches its color source to object. Only R, G and B are interpolated; the new color
        /// is always opaque.
        /// </summary>
        static void Paint(RhinoDoc doc, List<RhinoObject> v_objects, int n_order,
            Vector3d along, Point3d center, Color first, Color last)
        {
            List<RhinoObject> sorted = Sorted(v_objects, n_order, along, center);

            int n_last = sorted.Count - 1;
            // Fewer than two objects would make n_last zero and divide by zero below.
            if (n_last < 1) return;

            bool changed = false;

            doc.Views.RedrawEnabled = false;
            for (int i = 0; i <= n_last; i++)
            {
                RhinoObject v_object = sorted[i];

                // Multiplying before dividing keeps precision, and integer division truncates
                // toward zero. For example, white to black over 5 objects (n_last = 4) gives 255,
                // 192, 128, 64, 0; at i = 1 this is 255 + (-255 * 1) / 4 = 255 - 63.
                int r = first.R + (last.R - first.R) * i / n_last;
                int g = first.G + (last.G - first.G) * i / n_last;
                int b = first.B + (last.B - first.B) * i / n_last;
                Color new_color = Color.FromArgb(r, g, b);

                // Objects that already show exactly this color from the object are skipped, so
                // repeated preview passes only touch what changes.
                if (v_object.Attributes.ColorSource == ObjectColorSource.ColorFromObject &&
                    v_object.Attributes.ObjectColor.ToArgb() == new_color.ToArgb())
                    continue;

                // The attributes are duplicated so that all other properties are kept when only
                // the color changes.
                ObjectAttributes new_attributes = v_object.Attributes.Duplicate();
                new_attributes.ColorSource = ObjectColorSource.ColorFromObject;
                new_attributes.ObjectColor = new_color;

                doc.Objects.ModifyAttributes(v_object, new_attributes, true);
                changed = true;
            }
            doc.Views.RedrawEnabled = true;
            // Redraw is switched back on in every case but only forced when something changed.
            if (changed) doc.Views.Redraw();
        }


        /// <summary>
        /// Selection order returns the list itself, which is in pick order. Other orders compute
        /// each key once and sort an index array rather than the objects.
        /// </summary>
        static List<RhinoObject> Sorted(List<RhinoObject> v_objects, int n_order,
            Vector3d along, Point3d center)
        {
            if (n_order == ORDER_SELECTION) return v_objects;

            int count = v_objects.Count;
            double[] v_keys = new double[count];
            for (int k = 0; k < count; k++) v_keys[k] = SortKey(v_objects[k], n_order, along, center);

            int[] indices = new int[count];
            for (int k = 0; k < count; k++) indices[k] = k;

            // Smallest key is listed first so it takes the start colour. Objects
            // with nothing to measure get a huge key and end up last.
            Array.Sort(indices, (a, b) =>
            {
                int compare = v_keys[a].CompareTo(v_keys[b]);
                // Equal keys fall back to the original index, so ties keep pick order; Array.Sort
                // on its own does not promise a stable order.
                return compare != 0 ? compare : a.CompareTo(b);
            });

            List<RhinoObject> sorted = new List<RhinoObject>(count);
            foreach (int i in indices) sorted.Add(v_objects[i]);

            return sorted;
        }


        /// <summary>
        /// The key is measured from the center of the object's bounding box. Missing geometry, an
        /// invalid box, or an unset center or direction give Double.MaxValue, which sorts last.
        /// </summary>
        static double SortKey(RhinoObject obj, int n_order, Vector3d along, Point3d center)
        {
            if (obj.Geometry is null) return Double.MaxValue;

            BoundingBox bbox = obj.Geometry.GetBoundingBox(true);
            if (!bbox.IsValid) return Double.MaxValue;

            Point3d pt = bbox.Center;

            if (n_order == ORDER_DISTANCE)
            {
                return center.IsValid ? pt.DistanceTo(center) : Double.MaxValue;
            }
            if (n_order == ORDER_DIRECTION)
            {
                // Unit vector, so the key is the position along the direction.
                return along.IsValid ? pt.X * along.X + pt.Y * along.Y + pt.Z * along.Z : Double.MaxValue;
            }
            return Double.MaxValue;
        }


        /// <summary>
        /// Returns false if either point prompt ends without a point; along is then Unset.
        /// </summary>
        bool AskDirection(out Vector3d along)
        {
            along = Vector3d.Unset;

            GetPoint v_start = new GetPoint();
            v_start.SetCommandPrompt(L.STR("Direction start"));
            if (v_start.Get() != GetResult.Point) return false;
            Point3d from = v_start.Point();

            // The end is asked for until it differs from the start.
            do
            {
                GetPoint v_end = new GetPoint();
                v_end.SetCommandPrompt(L.STR("Direction end"));
                v_end.SetBasePoint(from, false);
                // Shows a rubber-band line from the start point while the end is picked.
                v_end.DrawLineFromPoint(from, true);
                if (v_end.Get() != GetResult.Point) return false;
                along = v_end.Point() - from;
            }
            while (!along.Unitize()); // Zero length, ask again.

            return true;
        }


        /// <summary>
        /// Returns false with center left Unset if no point is picked.
        /// </summary>
        bool AskCenter(out Point3d center)
        {
            center = Point3d.Unset;
            GetPoint v_point = new GetPoint();
            v_point.SetCommandPrompt(L.STR("Center point"));
            if (v_point.Get() != GetResult.Point) return false;

            center = v_point.Point();
            return true;
        }


        // A stored colour with alpha 0 is made opaque.
        static Color ColorSetting(string s_ini, string s_key, Color fallback)
        {
            Color v_color = Color.FromArgb(UTL.GetSetting(s_ini, SECTION, s_key, fallback.ToArgb()));
            // FromArgb(255, color) keeps R, G and B and only replaces alpha. For example, a stored
            // 0 yields opaque black instead of transparent black.
            return v_color.A == 0 ? Color.FromArgb(255, v_color) : v_color;
        }
    }
}
