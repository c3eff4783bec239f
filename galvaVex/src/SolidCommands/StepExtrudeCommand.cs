/*
 * Turns a closed boundary curve and a set of contour curves into stepped terrain. The boundary is
 * filled with planar regions, and the contours split those regions into pieces that are added to
 * the document. The user picks the lowest pieces and sets the options. A flood fill over touching
 * pieces then gives every piece a level, and each piece is either moved up by level times height
 * or extruded into a solid that tall. The solids can then be unioned through a BooleanUnion macro.
 * The list of shown ids matches the pieces list index for index, and the level array produced
 * later follows the same order, so all three must stay in step.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ZensaVan.Utilities;

namespace galvaVex.SolidCommands
{
   /// <summary>
   /// The ScriptRunner style lets this command run other commands from a script, such as the
   /// BooleanUnion macro in UnionByCommand.
   /// </summary>
   [CommandStyle(Style.ScriptRunner)]
   public class StepExtrudeCommand : Command
   {
      /// <summary>
      /// Holds the localized strings looked up by L.STR throughout the command; the keys are filled
      /// in by RegisterLocalization.
      /// </summary>
      private readonly Localizer L = Localizer.Create();
      /// <summary>
      /// RegisterLocalization runs here, before RunCommand can make any L.STR lookup, so every key
      /// exists by the time a prompt is shown.
      /// </summary>
      public StepExtrudeCommand()
      {
         Instance = this;
         RegisterLocalization();
      }

      /// <summary>
      /// Set by the constructor, so it refers to the most recently constructed instance.
      /// </summary>
      public static StepExtrudeCommand Instance { get; private set; }
      public override string EnglishName => "StepExtrude";
      /// <summary>
      /// The ini section that holds the height, type, boolean and merge values read and saved in
      /// RunCommand.
      /// </summary>
      private const string SECTION = "stepextrude";

      /// <summary>
      /// The settings file lives in the shared galvaVex folder, with this command's values under
      /// the stepextrude section.
      /// </summary>
      private static string IniPath =>
         Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

      /// <summary>
      /// Each key maps to one text per culture. Keys with placeholders are later looked up with the
      /// same number of arguments, so every translation must keep all of {0}, {1} and {2}.
      /// </summary>
      private void RegisterLocalization()
      {
         L.RegSTR("Select boundary", new[]
         {
            ("en-US", "Select boundary closed curve"),
            ("ko-KR", "경계 폐곡선을 선택하세요"),
            ("ja-JP", "境界の閉じたカーブを選択"),
            ("zh-CN", "选择边界封闭曲线"),
            ("zh-TW", "選取邊界封閉曲線"),
            ("fr-FR", "Sélectionnez la courbe fermée limite"),
            ("de-DE", "Geschlossene Begrenzungskurve wählen"),
            ("it-IT", "Selezionare la curva chiusa di contorno"),
            ("es-ES", "Seleccione la curva cerrada de límite"),
            ("cs-CZ", "Vyberte uzavřenou hraniční křivku"),
            ("pl-PL", "Wybierz zamkniętą krzywą graniczną"),
            ("pt-PT", "Selecione a curva fechada de limite"),
            ("pt-BR", "Selecione a curva fechada de limite"),
            ("ru-RU", "Выберите замкнутую граничную кривую"),
         });
         // Printed by AskBoundary each time an open curve is refused, before it asks again.
         L.RegSTR("Not closed", new[]
         {
            ("en-US", "Selected curve is not closed"),
            ("ko-KR", "선택한 커브가 폐곡선이 아닙니다"),
            ("ja-JP", "選択したカーブは閉じていません"),
            ("zh-CN", "所选曲线未封闭"),
            ("zh-TW", "所選曲線未封閉"),
            ("fr-FR", "La courbe sélectionnée n'est pas fermée"),
            ("de-DE", "Die gewählte Kurve ist nicht geschlossen"),
            ("it-IT", "La curva selezionata non è chiusa"),
            ("es-ES", "La curva seleccionada no está cerrada"),
            ("cs-CZ", "Vybraná křivka není uzavřená"),
            ("pl-PL", "Wybrana krzywa nie jest zamknięta"),
            ("pt-PT", "A curva selecionada não está fechada"),
            ("pt-BR", "A curva selecionada não está fechada"),
            ("ru-RU", "Выбранная кривая не замкнута"),
         });
         // Prompt of the NotTheBoundary picker in AskContours.
         L.RegSTR("Select contours", new[]
         {
            ("en-US", "Select contour curves"),
            ("ko-KR", "등고선 커브를 선택하세요"),
            ("ja-JP", "等高線カーブを選択"),
            ("zh-CN", "选择等高线曲线"),
            ("zh-TW", "選取等高線曲線"),
            ("fr-FR", "Sélectionnez les courbes de niveau"),
            ("de-DE", "Höhenlinien wählen"),
            ("it-IT", "Selezionare le curve di livello"),
            ("es-ES", "Seleccione las curvas de nivel"),
            ("cs-CZ", "Vyberte vrstevnice"),
            ("pl-PL", "Wybierz krzywe poziomicowe"),
            ("pt-PT", "Selecione as curvas de nível"),
            ("pt-BR", "Selecione as curvas de nível"),
            ("ru-RU", "Выберите горизонтали"),
         });
         // Prompt of AskBase, shown together with the Height, Type, BooleanUnion and MergeFaces
         // options.
         L.RegSTR("Select base", new[]
         {
            ("en-US", "Select base(lowest) level piece"),
            ("ko-KR", "가장 낮은 영역들을 선택하세요"),
            ("ja-JP", "基準(最も低い)レベルの領域を選択"),
            ("zh-CN", "选择基准(最低)层级的区域"),
            ("zh-TW", "選取基準(最低)層級的區域"),
            ("fr-FR", "Sélectionnez les pièces du niveau de base (le plus bas)"),
            ("de-DE", "Teile der Basisebene (tiefste) wählen"),
            ("it-IT", "Selezionare i pezzi del livello base (più basso)"),
            ("es-ES", "Seleccione las piezas del nivel base (el más bajo)"),
            ("cs-CZ", "Vyberte části základní (nejnižší) úrovně"),
            ("pl-PL", "Wybierz elementy poziomu bazowego (najniższego)"),
            ("pt-PT", "Selecione as peças do nível base (mais baixo)"),
            ("pt-BR", "Selecione as peças do nível base (mais baixo)"),
            ("ru-RU", "Выберите части базового (самого низкого) уровня"),
         });
         // Printed when Pieces returns an empty list, which happens when the cut yields one region
         // or fewer.
         L.RegSTR("No pieces", new[]
         {
            ("en-US", "The contours do not cut the boundary into pieces."),
            ("ko-KR", "등고선이 경계를 조각으로 나누지 못했습니다."),
            ("ja-JP", "等高線が境界を分割できませんでした。"),
            ("zh-CN", "等高线未能将边界分割成多块。"),
            ("zh-TW", "等高線未能將邊界分割成多塊。"),
            ("fr-FR", "Les courbes de niveau ne découpent pas la limite en morceaux."),
            ("de-DE", "Die Höhenlinien teilen die Grenze nicht in Stücke."),
            ("it-IT", "Le curve di livello non dividono il contorno in pezzi."),
            ("es-ES", "Las curvas de nivel no dividen el límite en piezas."),
            ("cs-CZ", "Vrstevnice nerozdělují hranici na části."),
            ("pl-PL", "Poziomice nie dzielą granicy na części."),
            ("pt-PT", "As curvas de nível não dividem o limite em partes."),
            ("pt-BR", "As curvas de nível não dividem o limite em partes."),
            ("ru-RU", "Горизонтали не разделяют границу на части."),
         });
         // Filled by Levels with the integer percentage of pieces that have a level so far.
         L.RegSTR("Working {0}", new[]
         {
            ("en-US", "Proceeding... {0}%"),
            ("ko-KR", "처리중... {0}%"),
            ("ja-JP", "処理中... {0}%"),
            ("zh-CN", "处理中... {0}%"),
            ("zh-TW", "處理中... {0}%"),
            ("fr-FR", "Traitement... {0}%"),
            ("de-DE", "Verarbeitung... {0}%"),
            ("it-IT", "Elaborazione... {0}%"),
            ("es-ES", "Procesando... {0}%"),
            ("cs-CZ", "Zpracování... {0}%"),
            ("pl-PL", "Przetwarzanie... {0}%"),
            ("pt-PT", "A processar... {0}%"),
            ("pt-BR", "A processar... {0}%"),
            ("ru-RU", "Обработка... {0}%"),
         });
         // Shown only on the extrude branch of Raise.
         L.RegSTR("Extruding", new[]
         {
            ("en-US", "Extruding surfaces..."),
            ("ko-KR", "서피스 돌출..."),
            ("ja-JP", "サーフェスを押し出し中..."),
            ("zh-CN", "正在挤出曲面..."),
            ("zh-TW", "正在擠出曲面..."),
            ("fr-FR", "Extrusion des surfaces..."),
            ("de-DE", "Flächen werden extrudiert..."),
            ("it-IT", "Estrusione delle superfici..."),
            ("es-ES", "Extruyendo superficies..."),
            ("cs-CZ", "Vytlačování ploch..."),
            ("pl-PL", "Wyciąganie powierzchni..."),
            ("pt-PT", "A extrudir superfícies..."),
            ("pt-BR", "A extrudir superfícies..."),
            ("ru-RU", "Выдавливание поверхностей..."),
         });
         L.RegSTR("Union", new[]
         {
            ("en-US", "Boolean union..."),
            ("ko-KR", "불리언..."),
            ("ja-JP", "ブーリアン和集合..."),
            ("zh-CN", "布尔联集..."),
            ("zh-TW", "布林聯集..."),
            ("fr-FR", "Union booléenne..."),
            ("de-DE", "Boolesche Vereinigung..."),
            ("it-IT", "Unione booleana..."),
            ("es-ES", "Unión booleana..."),
            ("cs-CZ", "Booleovské sjednocení..."),
            ("pl-PL", "Suma boolowska..."),
            ("pt-PT", "União booleana..."),
            ("pt-BR", "União booleana..."),
            ("ru-RU", "Булево объединение..."),
         });
         // The arguments are the number of solids tagged for the union, the number of objects the
         // macro returned, and the number of inputs still standing afterwards.
         L.RegSTR("Union done {0} {1} {2}", new[]
         {
            ("en-US", "Boolean union: {0} solids -> {1} result(s), {2} left unjoined."),
            ("ko-KR", "불리언 합치기: 솔리드 {0}개 → 결과 {1}개, 합쳐지지 않은 것 {2}개."),
            ("ja-JP", "ブーリアン和集合: ソリッド {0} 個 -> 結果 {1} 個、未結合 {2} 個。"),
            ("zh-CN", "布尔联集: {0} 个实体 -> {1} 个结果, {2} 个未结合。"),
            ("zh-TW", "布林聯集: {0} 個實體 -> {1} 個結果, {2} 個未結合。"),
            ("fr-FR", "Union booléenne : {0} solides -> {1} résultat(s), {2} non joint(s)."),
            ("de-DE", "Boolesche Vereinigung: {0} Volumenkörper -> {1} Ergebnis(se), {2} nicht verbunden."),
            ("it-IT", "Unione booleana: {0} solidi -> {1} risultato/i, {2} non uniti."),
            ("es-ES", "Unión booleana: {0} sólidos -> {1} resultado(s), {2} sin unir."),
            ("cs-CZ", "Booleovské sjednocení: {0} těles -> {1} výsledek(ků), {2} nespojeno."),
            ("pl-PL", "Suma boolowska: {0} brył -> {1} wynik(ów), {2} niepołączonych."),
            ("pt-PT", "União booleana: {0} sólidos -> {1} resultado(s), {2} não unido(s)."),
            ("pt-BR", "União booleana: {0} sólidos -> {1} resultado(s), {2} não unido(s)."),
            ("ru-RU", "Булево объединение: тел {0} -> результатов {1}, не объединено {2}."),
         });
         // Printed when the macro returned no objects; any surviving inputs are still returned to
         // Raise.
         L.RegSTR("Union none", new[]
         {
            ("en-US", "Boolean union made nothing; the solids were left separate."),
            ("ko-KR", "불리언 합치기가 아무것도 만들지 못해 솔리드를 따로 두었습니다."),
            ("ja-JP", "ブーリアン和集合では何も作成されず、ソリッドは別々のままです。"),
            ("zh-CN", "布尔联集未生成任何结果, 实体保持分离。"),
            ("zh-TW", "布林聯集未產生任何結果, 實體保持分離。"),
            ("fr-FR", "L'union booléenne n'a rien produit ; les solides restent séparés."),
            ("de-DE", "Die boolesche Vereinigung hat nichts erzeugt; die Volumenkörper bleiben getrennt."),
            ("it-IT", "L'unione booleana non ha prodotto nulla; i solidi sono rimasti separati."),
            ("es-ES", "La unión booleana no produjo nada; los sólidos quedaron separados."),
            ("cs-CZ", "Booleovské sjednocení nic nevytvořilo; tělesa zůstala oddělená."),
            ("pl-PL", "Suma boolowska nic nie utworzyła; bryły pozostały oddzielne."),
            ("pt-PT", "A união booleana não produziu nada; os sólidos ficaram separados."),
            ("pt-BR", "A união booleana não produziu nada; os sólidos ficaram separados."),
            ("ru-RU", "Булево объединение ничего не создало; тела оставлены раздельными."),
         });
         // Registered but not looked up anywhere in this command.
         L.RegSTR("Merging", new[]
         {
            ("en-US", "Merging planar faces..."),
            ("ko-KR", "평면 서피스 병합..."),
            ("ja-JP", "平面を結合中..."),
            ("zh-CN", "正在合并平面..."),
            ("zh-TW", "正在合併平面..."),
            ("fr-FR", "Fusion des faces planes..."),
            ("de-DE", "Ebene Flächen werden zusammengeführt..."),
            ("it-IT", "Unione delle facce planari..."),
            ("es-ES", "Combinando caras planas..."),
            ("cs-CZ", "Slučování rovinných ploch..."),
            ("pl-PL", "Scalanie płaskich ścian..."),
            ("pt-PT", "A unir faces planas..."),
            ("pt-BR", "A unir faces planas..."),
            ("ru-RU", "Слияние плоских граней..."),
         });
         // Shown on the move branch of Raise, when Type is Move.
         L.RegSTR("Moving", new[]
         {
            ("en-US", "Moving surfaces..."),
            ("ko-KR", "서피스 이동..."),
            ("ja-JP", "サーフェスを移動中..."),
            ("zh-CN", "正在移动曲面..."),
            ("zh-TW", "正在移動曲面..."),
            ("fr-FR", "Déplacement des surfaces..."),
            ("de-DE", "Flächen werden verschoben..."),
            ("it-IT", "Spostamento delle superfici..."),
            ("es-ES", "Moviendo superficies..."),
            ("cs-CZ", "Přesouvání ploch..."),
            ("pl-PL", "Przesuwanie powierzchni..."),
            ("pt-PT", "A mover superfícies..."),
            ("pt-BR", "A mover superfícies..."),
            ("ru-RU", "Перемещение поверхностей..."),
         });
         // Reports the pieces that Levels left at level 0 because the flood fill never reached
         // them.
         L.RegSTR("Stranded {0}", new[]
         {
            ("en-US", "{0} piece(s) touch no base piece and were left flat."),
            ("ko-KR", "가장 낮은 조각과 이어지지 않은 {0}개는 그대로 두었습니다."),
            ("ja-JP", "基準の部品に接しない {0} 個の部品は、そのままにしました。"),
            ("zh-CN", "有 {0} 个部件未接触基准部件, 已保持原样。"),
            ("zh-TW", "有 {0} 個部件未接觸基準部件, 已保持原樣。"),
            ("fr-FR", "{0} pièce(s) ne touchent aucune pièce de base et sont restées à plat."),
            ("de-DE", "{0} Teil(e) berühren kein Basisteil und blieben flach."),
            ("it-IT", "{0} pezzo/i non toccano alcun pezzo di base e sono rimasti piatti."),
            ("es-ES", "{0} pieza(s) no tocan ninguna pieza base y se dejaron planas."),
            ("cs-CZ", "{0} dílů se nedotýká žádného základního dílu a zůstaly ploché."),
            ("pl-PL", "{0} element(ów) nie dotyka elementu bazowego i pozostało płaskich."),
            ("pt-PT", "{0} peça(s) não tocam em nenhuma peça base e ficaram planas."),
            ("pt-BR", "{0} peça(s) não tocam em nenhuma peça base e ficaram planas."),
            ("ru-RU", "Деталей, не касающихся базовой: {0}; оставлены плоскими."),
         });
      }

      /// <summary>
      /// Each step depends on the one before: the boundary, then the contours, then the pieces,
      /// then the base pick with options, then the levels, and finally the raise. A cancel at any
      /// prompt returns Cancel, and a cancel after the pieces are shown also removes them.
      /// </summary>
      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         // Without a valid license the command stops before asking for anything.
         if (!Utilities.LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

         // This one tolerance is shared by the planar fill, the split, the neighbour joins and the
         // box inflation.
         double tol = doc.ModelAbsoluteTolerance;

         //Ask the closed boundary and the contours
         if (!AskBoundary(doc, out Curve boundary, out Guid boundaryId))
            return Result.Cancel;
         // Declared outside the try so that the list filled there is still in scope afterwards.
         List<Curve> contours;   // the cutting curves, picked while the boundary is highlighted
         // The conduit draws the boundary thickly while contours are picked, since NotTheBoundary
         // refuses to let the boundary itself be picked.
         var conduit = new BoundaryConduit(boundary) { Enabled = true };
         doc.Views.Redraw();
         try
         {
            if (!AskContours(boundaryId, out contours))
               return Result.Cancel;
         }
         finally
         {
            // Placed in finally so that the highlight is switched off even when the contour prompt
            // is cancelled or throws.
            conduit.Enabled = false;
            doc.Views.Redraw();
         }

         //Cut and show the pieces
         List<Brep> pieces = Pieces(boundary, contours, tol);
         // Zero pieces means the contours cut nothing, or the boundary gave no planar region at
         // all.
         if (pieces.Count == 0)
         {
            RhinoApp.WriteLine(L.STR("No pieces"));
            return Result.Failure;
         }
         // The shown ids are added in the same order as the pieces. AskBase turns the picked ids
         // back into piece indices by position, and Raise pairs each id with the piece and level
         // at the same index.
         var shown = new List<Guid>(pieces.Count);
         foreach (Brep piece in pieces) shown.Add(Show(doc, piece));
         doc.Views.Redraw();

         //Ask which pieces form the lowest level, then the options
         string ini = IniPath;
         // Defaults apply when the ini has no value: height 1.0, extrude on, union on, merge off.
         var height = new OptionDouble(
            UTL.GetSetting(ini, SECTION, "height", 1.0));
         var extrude = new OptionToggle(
            UTL.GetSetting(ini, SECTION, "type", true), "Move", "Extrude");
         var union = new OptionToggle(
            UTL.GetSetting(ini, SECTION, "boolean", true), "No", "Yes");
         var merge = new OptionToggle(
            UTL.GetSetting(ini, SECTION, "merge", false), "No", "Yes");
         var base_ = new List<int>();
         // The view is shaded so the pieces read as filled regions while they are picked. A null
         // return means nothing was switched, and Restore then does nothing.
         Rhino.Display.DisplayModeDescription shade = Shade(doc);
         bool drawn = AskBase(shown, height, extrude, union, merge, base_);
         // The display is restored before the result is checked, so a cancel also puts the view
         // back.
         Restore(doc, shade);
         // A cancel, or a pick that matched no shown piece, removes the shown pieces and leaves
         // the document as it was before they were added.
         if (!drawn || base_.Count == 0)
         {
            foreach (Guid pieceId in shown) doc.Objects.Delete(pieceId, true);
            doc.Views.Redraw();
            return Result.Cancel;
         }
         // Options are saved only after a successful base pick; a cancelled run keeps the previous
         // ini values.
         UTL.SaveSetting(ini, SECTION, "height", height.CurrentValue);
         UTL.SaveSetting(ini, SECTION, "type", extrude.CurrentValue);
         UTL.SaveSetting(ini, SECTION, "boolean", union.CurrentValue);
         UTL.SaveSetting(ini, SECTION, "merge", merge.CurrentValue);

         //Stack, or move, each piece to its level.
         doc.Objects.UnselectAll();
         // Redraw stays off during the many transforms, adds and deletes in Raise, and is switched
         // back on after.
         doc.Views.RedrawEnabled = false;
         int[] level = Levels(pieces, base_, tol);
         Raise(doc, pieces, shown, level, height.CurrentValue,
            extrude.CurrentValue, union.CurrentValue, merge.CurrentValue, tol);
         doc.Views.RedrawEnabled = true;
         doc.Views.Redraw();
         return Result.Success;
      }

      //Ask the boundary - a closed curve; an open one is refused and asked again.
      private bool AskBoundary(RhinoDoc doc, out Curve boundary, out Guid id)
      {
         boundary = null;
         id = Guid.Empty;
         while (true)
         {
            // Nothing is accepted here, so an Enter with no pick counts as a failure and returns
            // false.
            if (RhinoGet.GetOneObject(L.STR("Select boundary"), false,
                  ObjectType.Curve, out ObjRef boundRef) != Result.Success)
               return false;
            Curve b = boundRef.Curve();
            if (b == null) return false;
            if (b.IsClosed)
            {
               boundary = b;
               id = boundRef.ObjectId;
               return true;
            }
            RhinoApp.WriteLine(L.STR("Not closed"));
            // The refused curve's selection is cleared before the next prompt, so it does not stay
            // highlighted.
            doc.Objects.UnselectAll();
            doc.Views.Redraw();
         }
      }

      //Ask the contours, the boundary excluded by its id.
      private bool AskContours(Guid boundaryId, out List<Curve> v_contours)
      {
         // The list is created before any return, so the caller gets an empty list rather than
         // null when it cancels.
         v_contours = new List<Curve>();
         var get = new NotTheBoundary(boundaryId);
         get.SetCommandPrompt(L.STR("Select contours"));
         get.GeometryFilter = ObjectType.Curve;
         // Pre-selection is turned off and any pre-selected objects are ignored, so the contours
         // always come from a fresh pick.
         get.EnablePreSelect(false, true);    //no pre-select
         // At least one curve is required, and a maximum of 0 allows any number.
         get.GetMultiple(1, 0);
         if (get.CommandResult() != Result.Success) return false;
         for (int i = 0; i < get.ObjectCount; i++)
         {
            Curve c = get.Object(i).Curve();
            if (c != null) v_contours.Add(c);
         }
         // Also false when every picked object failed to give a curve.
         return v_contours.Count > 0;
      }

      //Ask the pieces of the lowest level, with the options.
      //At least one piece must be picked.
      private bool AskBase(List<Guid> v_shown, OptionDouble height,
         OptionToggle extrude, OptionToggle union, OptionToggle merge,
         List<int> v_base)
      {
         var get = new GetObject();
         get.SetCommandPrompt(L.STR("Select base"));
         get.GeometryFilter = ObjectType.Surface;
         get.SubObjectSelect = false;
         get.DisablePreSelect();
         // Lets the user type the height directly at the prompt instead of using the Height
         // option.
         get.AcceptNumber(true, true);
         while (true)
         {
            // Options are rebuilt on every pass because MergeFaces is offered only while
            // BooleanUnion is Yes. Toggling union therefore adds or removes the merge option on
            // the next pass.
            get.ClearCommandOptions();
            get.AddOptionDouble("Height", ref height);
            get.AddOptionToggle("Type", ref extrude);
            get.AddOptionToggle("BooleanUnion", ref union);
            if (union.CurrentValue)                           //only with union
               get.AddOptionToggle("MergeFaces", ref merge);
            GetResult res = get.GetMultiple(1, 0);
            if (res == GetResult.Object)
            {
               for (int i = 0; i < get.ObjectCount; i++)
               {
                  // IndexOf gives the piece index, or -1 for a surface that was not shown by this
                  // command. The Contains check skips a piece that has already been added.
                  int find = v_shown.IndexOf(get.Object(i).ObjectId);
                  if (find >= 0 && !v_base.Contains(find)) v_base.Add(find);
               }
               // Can be false when only foreign surfaces were picked; RunCommand then treats the
               // run as cancelled.
               return v_base.Count > 0;
            }
            if (res == GetResult.Number)
            {
               height.CurrentValue = get.Number();
               continue;
            }
            // After a changed option the loop asks again, with the option list rebuilt.
            if (res == GetResult.Option)
               continue;
            // Cancel, Enter with no pick, and any other result end the prompt with false.
            break;
         }
         return false;
      }

      /// <summary>
      /// Cyan, used only for the boundary highlight.
      /// </summary>
      private static readonly Color EDGE = Color.FromArgb(0, 255, 255);

      //Show the boundary highlighted while the contours are picked.
      private class BoundaryConduit : DisplayConduit
      {
         private readonly Curve _curve;
         public BoundaryConduit(Curve curve) { _curve = curve; }
         /// <summary>
         /// The curve's box is added so the viewport clipping planes take in the highlighted curve.
         /// </summary>
         protected override void CalculateBoundingBox(
            CalculateBoundingBoxEventArgs e)
         {
            base.CalculateBoundingBox(e);
            e.IncludeBoundingBox(_curve.GetBoundingBox(false));
         }
         protected override void DrawOverlay(DrawEventArgs e)
         {
            // Drawn in the overlay pass, on top of shaded geometry, at 3 pixels wide.
            e.Display.DrawCurve(_curve, EDGE, 3);
         }
      }

      //Pick contours - the boundary itself excluded by its id.
      private class NotTheBoundary : GetObject
      {
         private readonly Guid _skip;
         public NotTheBoundary(Guid skip) { _skip = skip; }
         /// <summary>
         /// Rejects only the boundary object. Geometry with no document object passes the filter.
         /// </summary>
         public override bool CustomGeometryFilter(RhinoObject obj,
            GeometryBase geometry, ComponentIndex index)
            => obj == null || obj.Id != _skip;
      }

      //Fill the boundary with planar regions and split each by the contours.
      private static List<Brep> Pieces(Curve boundary,
         List<Curve> v_contours, double tol)
      {
         // Each planar region is split by the contours as a whole. A region that no contour splits
         // into two or more parts is kept as a single piece. For example, one region crossed by
         // two separate contours gives three pieces.
         var v_pieces = new List<Brep>();
         Brep[] planars = Brep.CreatePlanarBreps(boundary, tol);
         if (planars == null || planars.Length == 0) return v_pieces;
         foreach (Brep planar in planars)
         {
            Brep[] parts = planar.Split(v_contours, tol);
            // Only a real cut of more than one part replaces the region; otherwise the uncut
            // region is kept as it is.
            if (parts != null && parts.Length > 1)
               v_pieces.AddRange(parts);
            else
               v_pieces.Add(planar);             //a contour missing this region
         }
         //One piece would be the boundary itself — no attempt.
         return v_pieces.Count > 1 ? v_pieces : new List<Brep>();
      }

      //Add a piece with the default attributes and no isocurves.
      private static Guid Show(RhinoDoc doc, Brep piece)
      {
         ObjectAttributes attrs = doc.CreateDefaultAttributes();
         attrs.WireDensity = -1;
         // WireDensity -1 hides the isocurves, so only the piece edges show.
         return doc.Objects.AddBrep(piece, attrs);
      }

      //Switch the active view to shaded. The previous display mode is
      //returned so it can be restored when the options end.
      private static DisplayModeDescription Shade(RhinoDoc doc)
      {
         // Returns the previous mode only when this call actually switched it. No view, a view
         // that is already shaded, or a missing Shaded mode all return null, so Restore never
         // changes a view it did not touch.
         RhinoView view = doc.Views.ActiveView;
         if (view == null) return null;
         DisplayModeDescription was = view.ActiveViewport.DisplayMode;
         if (was != null && was.EnglishName == "Shaded") return null;
         DisplayModeDescription shade = DisplayModeDescription.FindByName("Shaded");
         if (shade == null) return null;
         view.ActiveViewport.DisplayMode = shade;
         view.Redraw();
         return was;
      }

      /// <summary>
      /// Applies only to the view that is active now, and does nothing when Shade made no change.
      /// </summary>
      private static void Restore(RhinoDoc doc, DisplayModeDescription was)
      {
         if (was == null || doc.Views.ActiveView == null) return;
         doc.Views.ActiveView.ActiveViewport.DisplayMode = was;
         doc.Views.ActiveView.Redraw();
      }

      //The level of each piece: flood fill from the base pieces through
      //touching pieces, each ring one level higher. Pieces never reached
      //stay flat.
      private int[] Levels(List<Brep> v_pieces, List<int> v_base, double tol)
      {
         // Breadth-first: the base pieces are level 1, pieces touching them are level 2, and so
         // on. If base piece A touches B and B touches C, then A is 1, B is 2 and C is 3. A piece
         // takes the level of the first wave that reaches it, which is its smallest ring.
         int count = v_pieces.Count;
         var level = new int[count];       //0 flat, else level: 1 base, 2 next…
         List<int>[] v_near = Neighbours(v_pieces, tol);
         var wave = new List<int>();
         foreach (int i in v_base)
         {
            // Base indices come from AskBase without duplicates, so done counts each piece once.
            level[i] = 1;
            wave.Add(i);
         }
         int step = 1;
         int done = wave.Count;
         while (wave.Count > 0)
         {
            // Integer percentage, for example 3 of 7 gives 42. Math.Max keeps a zero count from
            // dividing by zero.
            RhinoApp.SetCommandPrompt(L.STR("Working {0}", done * 100 / Math.Max(1, count)));
            var next = new List<int>();
            foreach (int i in wave)
               foreach (int j in v_near[i])
                  if (level[j] == 0)
                  {
                     // The wave being expanded holds pieces of level step, so their unset
                     // neighbours get step + 1.
                     level[j] = step + 1;
                     next.Add(j);
                     done++;
                  }
            wave = next;
            step++;
         }
         // Pieces still at 0 belong to groups that do not touch any base piece.
         int stranded = 0;
         foreach (int i in level)
            if (i == 0)
               stranded++;
         if (stranded > 0)
            RhinoApp.WriteLine(L.STR("Stranded {0}", stranded));
         return level;
      }

      //Which pieces touch: pairs whose boxes overlap are joined, and a
      //single joined result marks them as neighbours.
      private static List<int>[] Neighbours(List<Brep> v_pieces, double tol)
      {
         // Every pair of pieces is tested, so the cost grows with the square of the piece count.
         // The bounding box check is cheap and runs first, so JoinBreps is called only for pairs
         // that could touch. Pairs joined into one brep within tol count as neighbours in both
         // directions.
         int count = v_pieces.Count;
         var near = new List<int>[count];
         for (int i = 0; i < count; i++) near[i] = new List<int>();
         var boxes = new BoundingBox[count];
         for (int i = 0; i < count; i++)
         {
            boxes[i] = v_pieces[i].GetBoundingBox(false);
            // Each box is grown by twice the tolerance, so pieces that share an edge overlap even
            // when their coordinates differ slightly.
            boxes[i].Inflate(tol * 2);
         }
         for (int i = 0; i < count; i++)
            for (int j = i + 1; j < count; j++)
               if (Overlap(boxes[i], boxes[j]))
               {
                  Brep[] joined = Brep.JoinBreps(
                     new[] { v_pieces[i], v_pieces[j] }, tol);
                  // A single result means the two pieces joined along a shared edge. Two results
                  // mean they stay apart even though their boxes overlap.
                  if (joined != null && joined.Length == 1)
                  {
                     near[i].Add(j);
                     near[j].Add(i);
                  }
               }
         return near;
      }

      /// <summary>
      /// Uses inclusive bounds on all three axes, so boxes that only touch still count as
      /// overlapping.
      /// </summary>
      private static bool Overlap(BoundingBox a, BoundingBox b)
         => a.Min.X <= b.Max.X && b.Min.X <= a.Max.X
         && a.Min.Y <= b.Max.Y && b.Min.Y <= a.Max.Y
         && a.Min.Z <= b.Max.Z && b.Min.Z <= a.Max.Z;

      //=====Extrude=====
      //Move each piece up to its level, or extrude its face to a solid of
      //that height; the solids may be unioned, and the shown pieces are
      //then replaced by them.
      private void Raise(RhinoDoc doc, List<Brep> v_pieces, List<Guid> v_shown,
         int[] v_level, double f_height, bool b_extrude, bool b_union,
         bool b_merge,
         double tol)
      {
         // Move branch: each shown piece with a level is translated up by level times height. With
         // height 1.0, a level 3 piece rises by 3 and a base piece by 1. Pieces at level 0 are not
         // moved.
         if (!b_extrude)
         {
            //Move: each region up its own level - none destroyed.
            RhinoApp.SetCommandPrompt(L.STR("Moving"));
            for (int i = 0; i < v_shown.Count; i++)
               if (v_level[i] != 0)
               {
                  var move = Transform.Translation(0, 0, v_level[i] * f_height);
                  doc.Objects.Transform(v_shown[i], move, true);
               }
            return;
         }
         // Extrude branch: each leveled piece becomes a capped solid from its plane up to level
         // times height, so higher rings give taller solids.
         RhinoApp.SetCommandPrompt(L.STR("Extruding"));
         var solids = new List<Brep>();
         for (int i = 0; i < v_pieces.Count; i++)
         {
            // Stranded pieces, at level 0, make no solid and stay as flat surfaces.
            if (v_level[i] < 1) continue;
            var path = new LineCurve(Point3d.Origin,
               new Point3d(0, 0, v_level[i] * f_height));
            Brep solid =
               v_pieces[i].Faces[0].CreateExtrusion(path, true);
            if (solid == null) continue;
            // Solids with inward normals are flipped so every solid handed to the union points
            // outward.
            if (solid.SolidOrientation == BrepSolidOrientation.Inward)
               solid.Flip();
            solids.Add(solid);
         }
         var sheetAttrs = doc.CreateDefaultAttributes();
         sheetAttrs.WireDensity = -1;
         // The returned ids can be fewer than the solids when an add fails, so they do not line up
         // with the piece indices.
         List<Guid> v_ids = Add(doc, solids, sheetAttrs);
         // The union runs only when there is more than one solid to join.
         if (b_union && v_ids.Count > 1)
         {
            RhinoApp.SetCommandPrompt(L.STR("Union"));
            v_ids = UnionByCommand(doc, v_ids, b_merge);
         }
         // If no solid was added, the flat pieces are kept so the run leaves something behind.
         if (v_ids.Count == 0)
            return;                          //extrusion made nothing — keep regions
         // Only leveled pieces are deleted; stranded pieces stay in place, flat.
         for (int i = 0; i < v_shown.Count; i++)
            if (v_level[i] != 0)
               doc.Objects.Delete(v_shown[i], true);
         doc.Objects.UnselectAll();
      }

      //Add the breps with the given attributes, returning the new ids.
      private static List<Guid> Add(RhinoDoc doc, List<Brep> v_breps,
         ObjectAttributes attributes)
      {
         // Null breps and failed adds are skipped, so the list holds only ids that exist in the
         // document.
         var v_ids = new List<Guid>(v_breps.Count);
         foreach (Brep b in v_breps)
         {
            if (b == null) continue;
            Guid id = doc.Objects.AddBrep(b, attributes);
            if (id != Guid.Empty)
               v_ids.Add(id);
         }
         return v_ids;
      }

      //Set the name of each live object in the list.
      private static void Rename(RhinoDoc doc, List<Guid> v_ids, string s_name)
      {
         // Ids that are missing or already deleted are skipped, for instance inputs consumed by
         // the union. A null name clears the name.
         foreach (Guid id in v_ids)
         {
            RhinoObject obj = doc.Objects.FindId(id);
            if (obj == null || obj.IsDeleted) continue;
            var attrs = obj.Attributes.Duplicate();
            attrs.Name = s_name;
            doc.Objects.ModifyAttributes(obj, attrs, true);
         }
      }

      //Union the solids through the BooleanUnion command: the inputs are
      //tagged by name and selected by that name in the macro.
      private List<Guid> UnionByCommand(RhinoDoc doc, List<Guid> v_ids,
         bool b_merge)
      {
         // A fresh guid in N format makes the name unique, so the SelName in the macro selects
         // only this run's solids.
         string tag = "StepExtrude_" + Guid.NewGuid().ToString("N");
         Rename(doc, v_ids, tag);
         doc.Objects.UnselectAll();
         // The dashed command forms take their options from the command line. Delete input removes
         // the solids that were joined, and merge follows the MergeFaces option.
         string command = "_-BooleanUnion _DeleteInput=_Yes " +
            "_MergeCoplanarFaces=" + (b_merge ? "_Yes" : "_No") +
            " _-SelName \"" + tag + "\" _Enter";
         // The returned collection is taken as the objects the macro created; deleted or null
         // entries are dropped next.
         var result = galvaVex.Utilities.Macro.RunAndCollect(
            doc, command, false);
         //The objects the command created.
         var v_new = new List<Guid>();
         foreach (RhinoObject o in result)
            if (o != null && !o.IsDeleted)
               v_new.Add(o.Id);
         //Inputs the union left standing are kept as well.
         int kept = 0;
         // Inputs still present after the union, such as solids it could not join, are added and
         // counted as kept. This way no solid drops out of the returned list.
         foreach (Guid id in v_ids)
         {
            RhinoObject obj = doc.Objects.FindId(id);
            if (obj == null || obj.IsDeleted) continue;
            if (v_new.Contains(id)) continue;
            v_new.Add(id);
            kept++;
         }
         //Their tag removed.
         Rename(doc, v_new, null);
         doc.Objects.UnselectAll();
         // An empty result means the union made nothing, so the message says the solids were left
         // separate.
         if (result.Count == 0)
            RhinoApp.WriteLine(L.STR("Union none"));
         else
            RhinoApp.WriteLine(L.STR("Union done {0} {1} {2}",
               v_ids.Count, result.Count, kept));
         return v_new;
      }
   }
}
