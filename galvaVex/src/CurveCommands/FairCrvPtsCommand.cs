/*
 * Runs a Rhino command that fairs the selected curves into new NURBS curves and writes them back
 * to the document. Picked curves are first filtered through CurveFair.Prepare, and the survivors
 * are kept in two index-aligned lists of object refs and geometry. Options are read from an ini
 * file. A scripted run then loops on command-line options, while an interactive run opens a
 * dialog. Both paths rely on FairAll, which returns one result per input in the same order, and
 * that alignment lets each result replace or duplicate its source. Options are written back to the
 * same ini section on accept, and on dialog cancel.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZensaVan.Localization;
using ZensaVan.Utilities;

namespace galvaVex.CurveCommands
{
  /// Fairs the selected curves while their control points are kept.
  public class FairCrvPtsCommand : Command
  {
    /// <summary>
    /// Ini section shared by the reads in RunCommand and the writes in Remember; both sides must
    /// use the same key names under it.
    /// </summary>
    const string SECTION = "faircrvpts";
    /// <summary>
    /// End-condition names. KeepStart and KeepEnd hold an index into this array, which is why
    /// stored values are clamped to 0..2. The same names are also registered as localization keys
    /// in Strings.
    /// </summary>
    static readonly string[] KEEP = { "Position", "Tangency", "Curvature" };
    /// <summary>
    /// Per-instance localizer; the constructor fills it through Strings.Register before any L.STR
    /// lookup runs.
    /// </summary>
    readonly Localizer L = Localizer.Create();

    public FairCrvPtsCommand()
    {
      // Static handle to the most recently constructed command object.
      Instance = this;
      Strings.Register(L);
    }

    public static FairCrvPtsCommand Instance { get; private set; }
    public override string EnglishName => "FairCrvPts";

    /// <summary>
    /// Recomputed on every access, so reads and writes in one run resolve against the same
    /// directory lookup.
    /// </summary>
    static string IniPath => System.IO.Path.Combine(
        UTL.GalvaVexDirectory(), "galvaVex.ini");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The license check runs before any selection prompt; a failed check cancels without
      // touching the document.
      if (!galvaVex.Utilities.LicenseValidator.ValidateOrPromptUser())
        return Result.Cancel;

      var go = new Rhino.Input.Custom.GetObject();
      go.SetCommandPrompt(L.STR("Select curves"));
      go.GeometryFilter = ObjectType.Curve;
      // At least one curve is required and there is no upper limit (0 means unbounded).
      go.GetMultiple(1, 0);
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();

      // Keep only the curves that can be faired.
      var v_refs = new List<ObjRef>();
      var v_curves = new List<Curve>();
      int skipped = 0;
      // v_refs and v_curves are filled together, so index i in one matches index i in the other.
      // The write-back loop depends on that alignment to pair faired[i] with v_refs[i].
      for (int i = 0; i < go.ObjectCount; i++)
      {
        Curve c = go.Object(i).Curve();
        // Only the null test on the Prepare result is used here. A curve that yields null, or a
        // ref with no curve, is counted as skipped instead of aborting the run.
        if (c is null || CurveFair.Prepare(c) is null) { skipped++; continue; }
        v_refs.Add(go.Object(i));
        v_curves.Add(c);
      }
      // The skip count is formatted into the {0} slot of the localized message.
      if (skipped > 0) RhinoApp.WriteLine(L.STR("Skipped", skipped));
      if (v_curves.Count == 0) return Result.Nothing;

      string ini = IniPath;
      // Stored values override the defaults. With a model tolerance of 0.01 the default fairing
      // tolerance is 0.1. Passes are clamped to 1..50, so a stored 80 becomes 50 and a stored 0
      // becomes 1. Keep indices are clamped to 0..2 so they stay valid for KEEP. Tolerance is not
      // clamped here.
      var choice = new FairChoice
      {
        Tolerance = UTL.GetSetting(ini, SECTION, "tolerance", doc.ModelAbsoluteTolerance * 10),
        Passes = Math.Max(1, Math.Min(50, UTL.GetSetting(ini, SECTION, "passes", 1))),
        KeepStart = Math.Max(0, Math.Min(2, UTL.GetSetting(ini, SECTION, "keepstart", 0))),
        KeepEnd = Math.Max(0, Math.Min(2, UTL.GetSetting(ini, SECTION, "keepend", 0))),
        DeleteInput = UTL.GetSetting(ini, SECTION, "deleteinput", true)
      };
      // The curvature-display flag is persisted with the other options but is not part of
      // FairChoice, so it is passed to the dialog separately.
      bool b_curvature = UTL.GetSetting(ini, SECTION, "curvature", true);

      // The chosen curves are selected while options are being picked. Every exit path below
      // unselects them again.
      doc.Objects.UnselectAll();
      foreach (var r in v_refs) doc.Objects.Select(r.ObjectId);

      List<NurbsCurve> faired;

      if (mode == RunMode.Scripted)
      {
        // A scripted run has no dialog, so the options are prompted on the command line.
        faired = Scripted(doc, v_curves, choice);
        // A scripted cancel returns without calling Remember, so option changes made on the
        // command line are discarded.
        if (faired is null) { doc.Objects.UnselectAll(); doc.Views.Redraw(); return Result.Cancel; }
      }
      else
      {
        // The dialog gets the already-filtered curves, so its Faired list follows the same
        // indexing as v_refs.
        var dialog = new FairCrvPtsDialog(v_curves, choice, b_curvature,
            doc.ModelAbsoluteTolerance, galvaVex.Utilities.ToleranceDigits.Of(doc));
        bool b_ok = dialog.Ask(doc);
        // The choice and flag are read back before the OK check, so a cancelled dialog still saves
        // what the user last set.
        choice = dialog.Choice;
        b_curvature = dialog.ShowCurvature;
        faired = dialog.Faired;
        if (!b_ok)
        {
          Remember(choice, b_curvature);
          doc.Objects.UnselectAll(); doc.Views.Redraw();
          return Result.Cancel;
        }
      }

      Remember(choice, b_curvature);
      doc.Objects.UnselectAll();
      int done = 0;
      // The loop is bounded by both counts, so a shorter faired list cannot index past its end.
      for (int i = 0; i < v_refs.Count && i < faired.Count; i++)
      {
        // Curves that failed to fair stay null; their source object is left untouched and not
        // counted.
        if (faired[i] is null) continue;
        Guid id;
        // Replace keeps the original object id. A failed replace yields Guid.Empty, so it is
        // neither selected nor counted.
        if (choice.DeleteInput)
          id = doc.Objects.Replace(v_refs[i], faired[i]) ? v_refs[i].ObjectId : Guid.Empty;
        else
        {
          // When the source object can no longer be resolved, the new curve falls back to the
          // document's default attributes.
          var src = v_refs[i].Object();
          id = doc.Objects.AddCurve(faired[i], src is not null ? src.Attributes.Duplicate()
                                              : doc.CreateDefaultAttributes());
        }
        // Only curves actually written end up selected, and done counts exactly those.
        if (id != Guid.Empty) { doc.Objects.Select(id); done++; }
      }
      RhinoApp.WriteLine(L.STR("Done", done));
      doc.Views.Redraw();
      // The result is Failure when nothing was written, even if the user accepted.
      return done > 0 ? Result.Success : Result.Failure;
    }

    /// <summary>
    /// Writes the six keys that RunCommand reads, with the same names under SECTION. Unclamped
    /// values are saved as given and clamped again on the next load.
    /// </summary>
    static void Remember(FairChoice choice, bool b_curvature)
    {
      string f = IniPath;
      UTL.SaveSetting(f, SECTION, "tolerance", choice.Tolerance);
      UTL.SaveSetting(f, SECTION, "passes", choice.Passes);
      UTL.SaveSetting(f, SECTION, "keepstart", choice.KeepStart);
      UTL.SaveSetting(f, SECTION, "keepend", choice.KeepEnd);
      UTL.SaveSetting(f, SECTION, "deleteinput", choice.DeleteInput);
      UTL.SaveSetting(f, SECTION, "curvature", b_curvature);
    }

    /// Command-line loop for scripted runs: the curves are faired and previewed again
    /// after every option change, Enter accepts and Esc cancels.
    List<NurbsCurve> Scripted(RhinoDoc doc, List<Curve> v_curves, FairChoice choice)
    {
      // In scripted mode the preview never shows curvature, whatever the stored flag says.
      var preview = new FairPreview { ShowCurvature = false, Enabled = true };
      double f_worst;
      int n_failed;
      List<Line> v_gaps;
      try
      {
        // Each iteration fairs the original inputs again with the current choice. Results from an
        // earlier pass are not carried into the next one.
        while (true)
        {
          var v_faired = FairAll(v_curves, choice, out f_worst, out n_failed, out v_gaps);

          preview.Curves.Clear();
          // Null results are left out of the preview, but v_faired keeps them so its indices stay
          // aligned with the caller's refs.
          foreach (var c in v_faired) if (c is not null) preview.Curves.Add(c);
          preview.Gaps.Clear();
          preview.Gaps.AddRange(v_gaps);
          doc.Views.Redraw();
          RhinoApp.WriteLine(Report(L, f_worst, n_failed));

          // The option getter is rebuilt on every iteration, so the prompt always shows the values
          // chosen so far.
          var go = new Rhino.Input.Custom.GetOption();
          go.SetCommandPrompt(L.STR("Options prompt"));
          go.AcceptNothing(true);
          // The Passes bounds match the 1..50 clamp applied when settings are loaded.
          var od = new Rhino.Input.Custom.OptionDouble(choice.Tolerance, 1e-9, 1e6);
          var oi = new Rhino.Input.Custom.OptionInteger(choice.Passes, 1, 50);
          var ob = new Rhino.Input.Custom.OptionToggle(choice.DeleteInput, "No", "Yes");
          go.AddOptionDouble("Tolerance", ref od);
          go.AddOptionInteger("Passes", ref oi);
          // AddOptionList returns the option's index, which is the only way to tell afterwards
          // which list option was clicked.
          int iKeepStart = go.AddOptionList("KeepStart", KEEP, choice.KeepStart);
          int iKeepEnd = go.AddOptionList("KeepEnd", KEEP, choice.KeepEnd);
          go.AddOptionToggle("DeleteInput", ref ob);

          // GetResult.Nothing means Enter with no option, and the last preview result is accepted.
          // Any other non-Option result, such as Cancel, returns null, and the caller treats null
          // as cancel.
          var gr = go.Get();
          if (gr == Rhino.Input.GetResult.Nothing) return v_faired;     // Enter accepts
          if (gr != Rhino.Input.GetResult.Option) return null;          // Esc cancels
          // All holder values are copied after any option click. Unchanged options simply copy
          // their current value back.
          choice.Tolerance = od.CurrentValue;
          choice.Passes = oi.CurrentValue;
          choice.DeleteInput = ob.CurrentValue;
          // List options have no ref holder, so the picked index is read from the clicked option
          // itself.
          if (go.OptionIndex() == iKeepStart) choice.KeepStart = go.Option().CurrentListOptionIndex;
          else if (go.OptionIndex() == iKeepEnd) choice.KeepEnd = go.Option().CurrentListOptionIndex;
        }
      }
      finally { preview.Enabled = false; doc.Views.Redraw(); }
    }

    /// <summary>
    /// Returns one entry per input in input order, with null where fairing failed or threw. f_worst
    /// is the largest deviation over the successful curves and stays 0 when none succeeded. v_gaps
    /// gets one line per success, joining the two points CurveFair.Deviation reports, which lets
    /// the preview draw where each curve moved.
    /// </summary>
    internal static List<NurbsCurve> FairAll(List<Curve> v_curves, FairChoice choice,
        out double f_worst, out int n_failed, out List<Line> v_gaps)
    {
      var v_faired = new List<NurbsCurve>(v_curves.Count);
      f_worst = 0;
      n_failed = 0;
      v_gaps = new List<Line>();
      foreach (var c in v_curves)
      {
        NurbsCurve crv = null;
        // Any exception from fairing is treated like a null result and counted as a failure.
        try { crv = CurveFair.Fair(c, choice.Tolerance, choice.Passes, choice.KeepStart, choice.KeepEnd); }
        catch (Exception) { crv = null; }

        if (crv is null) { n_failed++; }
        else
        {
          // Per-curve deviations of 0.02 and 0.05 leave f_worst at 0.05.
          f_worst = Math.Max(f_worst, CurveFair.Deviation(c, crv,
              out var p_on_original, out var p_on_fair));
          // A gap line is added only when both reported points are valid.
          if (p_on_original.IsValid && p_on_fair.IsValid)
            v_gaps.Add(new Line(p_on_original, p_on_fair));
        }
        // Added even when null, which keeps result i matched to input i.
        v_faired.Add(crv);
      }
      return v_faired;
    }


    /// Up to five decimals, formatted in the current culture.
    internal static string Number(double f_worst)
        => f_worst.ToString("0.#####", System.Globalization.CultureInfo.CurrentCulture);

    /// The deviation line, followed by the failure count when any curve failed.
    internal static string Report(Localizer L, double f_worst, int n_failed)
    {
      // The failure count is appended after two spaces, so a run with no failures prints the
      // deviation alone.
      string s = L.STR("Deviation") + " " + Number(f_worst);
      if (n_failed > 0) s += "  " + L.STR("Failed", n_failed);
      return s;
    }

    /// <summary>
    /// Registers each localization key with its text per culture name. The keys here are the ones
    /// passed to L.STR, and the option names in KEEP.
    /// </summary>
    internal static class Strings
    {
      /// <summary>
      /// Called from the command constructor, so the keys exist before RunCommand first looks one
      /// up.
      /// </summary>
      public static void Register(Localizer L)
      {
        L.RegSTR("Select curves", ("en-US", "Select curves to fair"),
              ("ko-KR", "페어링할 커브들을 선택하세요"), ("ja-JP", "フェアリングするカーブを選択"),
              ("zh-CN", "选取要光顺的曲线"), ("zh-TW", "選取要光順的曲線"), ("fr-FR", "Sélectionnez les courbes à lisser"),
              ("de-DE", "Zu glättende Kurven wählen"), ("it-IT", "Selezionare le curve da regolarizzare"), ("es-ES", "Seleccione las curvas que suavizar"),
              ("cs-CZ", "Vyberte křivky k vyhlazení"), ("pl-PL", "Wybierz krzywe do wygładzenia"), ("pt-PT", "Selecione as curvas a suavizar"),
              ("pt-BR", "Selecione as curvas a suavizar"), ("ru-RU", "Выберите кривые для сглаживания"));
        L.RegSTR("Title", ("en-US", "Fair Curve Points"), ("ko-KR", "제어점 유지 Fair"),
              ("ja-JP", "制御点を保ってフェア"), ("zh-CN", "保持控制点光顺"), ("zh-TW", "保持控制點光順"), ("fr-FR", "Lisser en gardant les points"), ("de-DE", "Glätten mit festen Kontrollpunkten"), ("it-IT", "Regolarizza mantenendo i punti"), ("es-ES", "Suavizar conservando puntos"),
              ("cs-CZ", "Vyhladit se zachováním bodů"), ("pl-PL", "Wygładź z zachowaniem punktów"), ("pt-PT", "Suavizar mantendo os pontos"),
              ("pt-BR", "Suavizar mantendo os pontos"), ("ru-RU", "Сгладить, сохранив точки"));
        L.RegSTR("Tolerance", ("en-US", "Tolerance"), ("ko-KR", "공차"), ("ja-JP", "許容差"),
              ("zh-CN", "公差"), ("zh-TW", "公差"), ("fr-FR", "Tolérance"), ("de-DE", "Toleranz"), ("it-IT", "Tolleranza"), ("es-ES", "Tolerancia"),
              ("cs-CZ", "Tolerance"), ("pl-PL", "Tolerancja"), ("pt-PT", "Tolerância"),
              ("pt-BR", "Tolerância"), ("ru-RU", "Допуск"));
        L.RegSTR("Passes", ("en-US", "Passes"), ("ko-KR", "적용 횟수"), ("ja-JP", "適用回数"),
              ("zh-CN", "次数"), ("zh-TW", "次數"), ("fr-FR", "Passes"), ("de-DE", "Durchgänge"), ("it-IT", "Passaggi"), ("es-ES", "Pasadas"),
              ("cs-CZ", "Průchody"), ("pl-PL", "Przebiegi"), ("pt-PT", "Passagens"),
              ("pt-BR", "Passagens"), ("ru-RU", "Проходы"));
        L.RegSTR("Keep start", ("en-US", "Keep at start"), ("ko-KR", "시작 쪽 유지"), ("ja-JP", "始点で保持"),
              ("zh-CN", "起点保持"), ("zh-TW", "起點保持"), ("fr-FR", "Conserver au début"), ("de-DE", "Am Anfang beibehalten"), ("it-IT", "Mantieni all'inizio"), ("es-ES", "Conservar al inicio"),
              ("cs-CZ", "Zachovat na začátku"), ("pl-PL", "Zachowaj na początku"), ("pt-PT", "Manter no início"),
              ("pt-BR", "Manter no início"), ("ru-RU", "Сохранить в начале"));
        L.RegSTR("Keep end", ("en-US", "Keep at end"), ("ko-KR", "끝 쪽 유지"), ("ja-JP", "終点で保持"),
              ("zh-CN", "终点保持"), ("zh-TW", "終點保持"), ("fr-FR", "Conserver à la fin"), ("de-DE", "Am Ende beibehalten"), ("it-IT", "Mantieni alla fine"), ("es-ES", "Conservar al final"),
              ("cs-CZ", "Zachovat na konci"), ("pl-PL", "Zachowaj na końcu"), ("pt-PT", "Manter no fim"),
              ("pt-BR", "Manter no fim"), ("ru-RU", "Сохранить в конце"));
        L.RegSTR("Position", ("en-US", "Position"), ("ko-KR", "위치"), ("ja-JP", "位置"),
              ("zh-CN", "位置"), ("zh-TW", "位置"), ("fr-FR", "Position"), ("de-DE", "Position"), ("it-IT", "Posizione"), ("es-ES", "Posición"),
              ("cs-CZ", "Poloha"), ("pl-PL", "Położenie"), ("pt-PT", "Posição"),
              ("pt-BR", "Posição"), ("ru-RU", "Положение"));
        L.RegSTR("Tangency", ("en-US", "Tangency"), ("ko-KR", "접선"), ("ja-JP", "接線"),
              ("zh-CN", "相切"), ("zh-TW", "相切"), ("fr-FR", "Tangence"), ("de-DE", "Tangente"), ("it-IT", "Tangenza"), ("es-ES", "Tangencia"),
              ("cs-CZ", "Tečnost"), ("pl-PL", "Styczność"), ("pt-PT", "Tangência"),
              ("pt-BR", "Tangência"), ("ru-RU", "Касательность"));
        L.RegSTR("Curvature", ("en-US", "Curvature"), ("ko-KR", "곡률"), ("ja-JP", "曲率"),
              ("zh-CN", "曲率"), ("zh-TW", "曲率"), ("fr-FR", "Courbure"), ("de-DE", "Krümmung"), ("it-IT", "Curvatura"), ("es-ES", "Curvatura"),
              ("cs-CZ", "Křivost"), ("pl-PL", "Krzywizna"), ("pt-PT", "Curvatura"),
              ("pt-BR", "Curvatura"), ("ru-RU", "Кривизна"));
        L.RegSTR("Delete input", ("en-US", "Delete input"), ("ko-KR", "입력 삭제"), ("ja-JP", "入力を削除"),
              ("zh-CN", "删除输入物件"), ("zh-TW", "刪除輸入物件"), ("fr-FR", "Supprimer l'entrée"), ("de-DE", "Eingabe löschen"), ("it-IT", "Elimina input"), ("es-ES", "Eliminar entrada"),
              ("cs-CZ", "Smazat vstup"), ("pl-PL", "Usuń dane wejściowe"), ("pt-PT", "Eliminar entrada"),
              ("pt-BR", "Eliminar entrada"), ("ru-RU", "Удалить исходные"));
        L.RegSTR("Show curvature", ("en-US", "Show curvature"), ("ko-KR", "곡률 표시"), ("ja-JP", "曲率を表示"),
              ("zh-CN", "显示曲率"), ("zh-TW", "顯示曲率"), ("fr-FR", "Afficher la courbure"), ("de-DE", "Krümmung anzeigen"), ("it-IT", "Mostra curvatura"), ("es-ES", "Mostrar curvatura"),
              ("cs-CZ", "Zobrazit křivost"), ("pl-PL", "Pokaż krzywiznę"), ("pt-PT", "Mostrar curvatura"),
              ("pt-BR", "Mostrar curvatura"), ("ru-RU", "Показать кривизну"));
        L.RegSTR("Display scale", ("en-US", "Display scale"), ("ko-KR", "표시 배율"), ("ja-JP", "表示スケール"),
              ("zh-CN", "显示比例"), ("zh-TW", "顯示比例"), ("fr-FR", "Échelle d'affichage"), ("de-DE", "Anzeigemaßstab"), ("it-IT", "Scala di visualizzazione"), ("es-ES", "Escala de visualización"),
              ("cs-CZ", "Měřítko zobrazení"), ("pl-PL", "Skala wyświetlania"), ("pt-PT", "Escala de visualização"),
              ("pt-BR", "Escala de exibição"), ("ru-RU", "Масштаб отображения"));
        L.RegSTR("Density", ("en-US", "Density"), ("ko-KR", "밀도"), ("ja-JP", "密度"),
              ("zh-CN", "密度"), ("zh-TW", "密度"), ("fr-FR", "Densité"), ("de-DE", "Dichte"), ("it-IT", "Densità"), ("es-ES", "Densidad"),
              ("cs-CZ", "Hustota"), ("pl-PL", "Gęstość"), ("pt-PT", "Densidade"),
              ("pt-BR", "Densidade"), ("ru-RU", "Плотность"));
        L.RegSTR("Hair color", ("en-US", "Hair color"), ("ko-KR", "헤어 색상"), ("ja-JP", "ヘアの色"),
              ("zh-CN", "梳子颜色"), ("zh-TW", "梳子顏色"), ("fr-FR", "Couleur des peignes"), ("de-DE", "Kammfarbe"), ("it-IT", "Colore pettine"), ("es-ES", "Color del peine"),
              ("cs-CZ", "Barva hřebene"), ("pl-PL", "Kolor grzebienia"), ("pt-PT", "Cor do pente"),
              ("pt-BR", "Cor do pente"), ("ru-RU", "Цвет гребёнки"));
        L.RegSTR("Deviation", ("en-US", "Maximum deviation:"), ("ko-KR", "최대 편차:"),
              ("ja-JP", "最大偏差:"), ("zh-CN", "最大偏差:"), ("zh-TW", "最大偏差:"), ("fr-FR", "Écart maximal :"), ("de-DE", "Maximale Abweichung:"),
              ("it-IT", "Deviazione massima:"), ("es-ES", "Desviación máxima:"), ("cs-CZ", "Maximální odchylka:"), ("pl-PL", "Maksymalne odchylenie:"), ("pt-PT", "Desvio máximo:"),
              ("pt-BR", "Desvio máximo:"), ("ru-RU", "Максимальное отклонение:"));
        // The {0} placeholder in each translation receives the failure count passed to L.STR by
        // Report.
        L.RegSTR("Failed", ("en-US", "{0} curve(s) could not be faired (too few control points for the end conditions)."),
              ("ko-KR", "커브 {0}개는 페어링하지 못했습니다 (끝 조건에 비해 제어점이 너무 적음)."),
              ("ja-JP", "{0} 本のカーブはフェアリングできませんでした (端の条件に対して制御点が少なすぎます)。"),
              ("zh-CN", "{0} 条曲线无法光顺 (相对端点条件控制点太少)。"), ("zh-TW", "{0} 條曲線無法光順 (相對端點條件控制點太少)。"),
              ("fr-FR", "{0} courbe(s) non lissée(s) (trop peu de points de contrôle pour les conditions d'extrémité)."),
              ("de-DE", "{0} Kurve(n) nicht geglättet (zu wenige Kontrollpunkte für die Endbedingungen)."),
              ("it-IT", "{0} curva/e non regolarizzata/e (troppo pochi punti di controllo per le condizioni agli estremi)."),
              ("es-ES", "{0} curva(s) sin suavizar (muy pocos puntos de control para las condiciones de extremo)."),
              ("cs-CZ", "{0} křivek nelze vyhladit (příliš málo řídicích bodů pro koncové podmínky)."),
              ("pl-PL", "Nie wygładzono {0} krzywych (za mało punktów kontrolnych dla warunków końcowych)."),
              ("pt-PT", "{0} curva(s) não suavizada(s) (poucos pontos de controlo para as condições de extremidade)."),
              ("pt-BR", "{0} curva(s) não suavizada(s) (poucos pontos de controle para as condições de extremidade)."),
              ("ru-RU", "Не удалось сгладить кривых: {0} (слишком мало контрольных точек для условий на концах)."));
        // Filled with the skip count from RunCommand.
        L.RegSTR("Skipped", ("en-US", "{0} curve(s) skipped — degree 1, or rational with unequal weights."),
              ("ko-KR", "커브 {0}개는 건너뜁니다 — 차수 1 이거나 가중치가 다른 유리 커브."),
              ("ja-JP", "{0} 本のカーブをスキップしました — 次数 1、またはウェイトが異なる有理カーブ。"),
              ("zh-CN", "跳过 {0} 条曲线 — 1 阶或权重不同的有理曲线。"), ("zh-TW", "略過 {0} 條曲線 — 1 階或權重不同的有理曲線。"),
              ("fr-FR", "{0} courbe(s) ignorée(s) — degré 1 ou rationnelle(s) aux poids inégaux."),
              ("de-DE", "{0} Kurve(n) übersprungen — Grad 1 oder rational mit ungleichen Gewichten."),
              ("it-IT", "{0} curva/e saltata/e — grado 1 o razionali con pesi diversi."),
              ("es-ES", "{0} curva(s) omitida(s): grado 1 o racionales con pesos distintos."),
              ("cs-CZ", "Přeskočeno {0} křivek — stupeň 1 nebo racionální s různými vahami."),
              ("pl-PL", "Pominięto {0} krzywych — stopień 1 lub wymierne o różnych wagach."),
              ("pt-PT", "{0} curva(s) ignorada(s) — grau 1 ou racionais com pesos diferentes."),
              ("pt-BR", "{0} curva(s) ignorada(s) — grau 1 ou racionais com pesos diferentes."),
              ("ru-RU", "Пропущено кривых: {0} — степень 1 или рациональные с разными весами."));
        // Shown by the scripted option loop on every iteration.
        L.RegSTR("Options prompt", ("en-US", "Fair options. Press Enter to accept"),
              ("ko-KR", "페어링 옵션. 엔터로 적용"), ("ja-JP", "フェアリングのオプション。Enter で確定"),
              ("zh-CN", "光顺选项。按 Enter 接受"), ("zh-TW", "光順選項。按 Enter 接受"), ("fr-FR", "Options de lissage. Entrée pour valider"),
              ("de-DE", "Glättungsoptionen. Eingabetaste zum Übernehmen"), ("it-IT", "Opzioni di regolarizzazione. Invio per accettare"),
              ("es-ES", "Opciones de suavizado. Intro para aceptar"), ("cs-CZ", "Volby vyhlazení. Enter pro potvrzení"),
              ("pl-PL", "Opcje wygładzania. Enter, aby zatwierdzić"), ("pt-PT", "Opções de suavização. Enter para aceitar"),
              ("pt-BR", "Opções de suavização. Enter para aceitar"), ("ru-RU", "Параметры сглаживания. Enter — применить"));
        // Receives the number of curves actually written to the document.
        L.RegSTR("Done", ("en-US", "Faired {0} curve(s) with their control points kept."),
              ("ko-KR", "커브 {0}개를 제어점을 유지한 채 페어링했습니다."), ("ja-JP", "{0} 本のカーブを制御点を保ったままフェアリングしました。"),
              ("zh-CN", "已在保持控制点的情况下光顺 {0} 条曲线。"), ("zh-TW", "已在保持控制點的情況下光順 {0} 條曲線。"), ("fr-FR", "{0} courbe(s) lissée(s) en gardant leurs points de contrôle."),
              ("de-DE", "{0} Kurve(n) mit unveränderten Kontrollpunkten geglättet."), ("it-IT", "{0} curva/e regolarizzata/e mantenendo i punti di controllo."),
              ("es-ES", "{0} curva(s) suavizada(s) conservando sus puntos de control."), ("cs-CZ", "Vyhlazeno {0} křivek se zachováním řídicích bodů."),
              ("pl-PL", "Wygładzono {0} krzywych z zachowaniem punktów kontrolnych."), ("pt-PT", "{0} curva(s) suavizada(s) mantendo os pontos de controlo."),
              ("pt-BR", "{0} curva(s) suavizada(s) mantendo os pontos de controle."), ("ru-RU", "Сглажено кривых: {0}, контрольные точки сохранены."));
      }
    }
  }
}
