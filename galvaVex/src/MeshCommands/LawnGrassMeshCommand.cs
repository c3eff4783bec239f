/*
 * Adds a Rhino command that fills closed boundary curves with one mesh made of randomly bent grass
 * blades. RunCommand drives the steps in order: it picks the boundary curves and an optional base
 * surface or mesh, loads five grass settings from an ini file, lets the user tune them over a live
 * preview, and saves them. It then divides the boundary box into a grid, and RegionMesh flattens
 * the curves into a region mesh at z = 0. InsidePoints keeps the grid points that fall on that
 * region, DropOnto lifts them onto the base, and Grow builds eight vertices and four faces per
 * blade for the single mesh added to the document.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using galvaVex.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace galvaVex.MeshCommands
{
  public class LawnGrassMeshCommand : Command
  {
    /// <summary>
    /// Values that Load reads, AskOptions edits and Save writes back. Space sets the grid step in
    /// RunCommand. AngleMin, AngleMax and Length go to GrassBlade.Tip, and Width goes to
    /// GrassBlade.Shape.
    /// </summary>
    private struct GrassOptions
    {
      public double AngleMax;
      public double AngleMin;
      public double Length;
      public double Width;
      public double Space;
    }

    /// <summary>
    /// The ini section name and the key names under which Load and Save keep the settings. Changing
    /// any of them means earlier saved values are no longer found, and the defaults in Load apply
    /// instead.
    /// </summary>
    const string SECTION = "lawngasss";
    const string KEY_ANGLE_MAX = "anglemax";
    const string KEY_ANGLE_MIN = "anglemin";
    const string KEY_LENGTH = "length";
    const string KEY_WIDTH = "width";
    const string KEY_SPACE = "space";

    /// <summary>
    /// This is the largest distance, in model units, that ClosestMeshPoint may find while a grid
    /// point still counts as inside. As a result, points up to 0.1 outside the region edge are kept
    /// as well.
    /// </summary>
    const double INSIDE_TOLERANCE = 0.1;

    // Larger than this prompts before growing
    const int MANY_POINTS = 300000;

    /// <summary>
    /// Registers every prompt and message text with its translations. Each key string given here,
    /// such as "Select boundary", is the same string that RunCommand and Grow later pass to L.STR,
    /// so a renamed key must be changed in both places.
    /// </summary>
    void RegisterLocalization()
    {
      L.RegSTR("Select boundary", new[]{
      ("en-US", "Select boundary curves to add lawn grass"),
      ("ko-KR", "잔디를 생성할 영역 커브들을 선택하세요"),
      ("ja-JP", "芝生を追加する境界カーブを選択"),
      ("zh-CN", "选择要添加草坪的边界曲线"),
      ("zh-TW", "選擇要新增草坪的邊界曲線"),
      ("fr-FR", "Sélectionnez les courbes de limite pour ajouter du gazon"),
      ("de-DE", "Begrenzungskurven für den Rasen wählen"),
      ("it-IT", "Selezionare le curve di contorno per aggiungere il prato"),
      ("es-ES", "Seleccione las curvas de contorno para añadir césped"),
      ("cs-CZ", "Vyberte hraniční křivky pro přidání trávníku"),
      ("pl-PL", "Wybierz krzywe brzegowe, aby dodać trawnik"),
      ("pt-PT", "Selecione as curvas de limite para adicionar grama"),
      ("pt-BR", "Selecione as curvas de limite para adicionar grama"),
      ("ru-RU", "Выберите граничные кривые для добавления газона") });
      L.RegSTR("Select base", new[]{
      ("en-US", "Select base geometry(surface, polysurface or mesh) to project or press enter not to project"),
      ("ko-KR", "투영할 기초 개체(서피스, 폴리서피스 또는 메시)를 선택하거나 투영하지 않으려면 엔터를 입력하세요"),
      ("ja-JP", "投影するベースジオメトリ(サーフェス、ポリサーフェス、メッシュ)を選択、投影しない場合は Enter"),
      ("zh-CN", "选择要投影的基础几何体(曲面、多重曲面或网格)，或按 Enter 不投影"),
      ("zh-TW", "選擇要投影的基礎幾何體(曲面、多重曲面或網格)，或按 Enter 不投影"),
      ("fr-FR", "Sélectionnez la géométrie de base (surface, polysurface ou maillage) pour projeter, ou appuyez sur Entrée pour ne pas projeter"),
      ("de-DE", "Basisgeometrie (Fläche, Polyfläche oder Netz) zum Projizieren wählen oder Eingabetaste drücken, um nicht zu projizieren"),
      ("it-IT", "Selezionare la geometria di base (superficie, polisuperficie o mesh) su cui proiettare, oppure premere Invio per non proiettare"),
      ("es-ES", "Seleccione la geometría base (superficie, polisuperficie o malla) sobre la que proyectar o pulse Intro para no proyectar"),
      ("cs-CZ", "Vyberte základní geometrii (plocha, sdružená plocha nebo síť) pro promítnutí nebo stiskněte Enter pro nepromítání"),
      ("pl-PL", "Wybierz geometrię bazową (powierzchnia, polipowierzchnia lub siatka) do rzutowania lub naciśnij Enter, aby nie rzutować"),
      ("pt-PT", "Selecione a geometria de base (superfície, polissuperfície ou malha) para projetar ou pressione Enter para não projetar"),
      ("pt-BR", "Selecione a geometria de base (superfície, polissuperfície ou malha) para projetar ou pressione Enter para não projetar"),
      ("ru-RU", "Выберите базовую геометрию (поверхность, полиповерхность или сетку) для проекции или нажмите Enter, чтобы не проецировать") });
      L.RegSTR("Lawn grass options", new[]{
      ("en-US", "Lawn grass options"),
      ("ko-KR", "잔디 옵션"),
      ("ja-JP", "芝生オプション"),
      ("zh-CN", "草坪选项"),
      ("zh-TW", "草坪選項"),
      ("fr-FR", "Options du gazon"),
      ("de-DE", "Rasenoptionen"),
      ("it-IT", "Opzioni prato"),
      ("es-ES", "Opciones de césped"),
      ("cs-CZ", "Možnosti trávníku"),
      ("pl-PL", "Opcje trawnika"),
      ("pt-PT", "Opções de grama"),
      ("pt-BR", "Opções de grama"),
      ("ru-RU", "Параметры газона") });
      L.RegSTR("Region too small", new[]{
      ("en-US", "The selected region is too small."),
      ("ko-KR", "영역이 너무 작습니다."),
      ("ja-JP", "選択した領域が小さすぎます。"),
      ("zh-CN", "所选区域太小。"),
      ("zh-TW", "所選區域太小。"),
      ("fr-FR", "La région sélectionnée est trop petite."),
      ("de-DE", "Der gewählte Bereich ist zu klein."),
      ("it-IT", "La regione selezionata è troppo piccola."),
      ("es-ES", "La región seleccionada es demasiado pequeña."),
      ("cs-CZ", "Vybraná oblast je příliš malá."),
      ("pl-PL", "Wybrany obszar jest zbyt mały."),
      ("pt-PT", "A região selecionada é pequena demais."),
      ("pt-BR", "A região selecionada é pequena demais."),
      ("ru-RU", "Выбранная область слишком мала.") });
      L.RegSTR("Preparing boundaries", new[]{
      ("en-US", "Preparing boundaries..."),
      ("ko-KR", "경계 영역을 준비합니다..."),
      ("ja-JP", "境界を準備中..."),
      ("zh-CN", "正在准备边界..."),
      ("zh-TW", "正在準備邊界..."),
      ("fr-FR", "Préparation des limites..."),
      ("de-DE", "Begrenzungen werden vorbereitet..."),
      ("it-IT", "Preparazione dei contorni..."),
      ("es-ES", "Preparando límites..."),
      ("cs-CZ", "Příprava hranic..."),
      ("pl-PL", "Przygotowywanie granic..."),
      ("pt-PT", "Preparando limites..."),
      ("pt-BR", "Preparando limites..."),
      ("ru-RU", "Подготовка границ...") });
      L.RegSTR("Generating {0} points", new[]{
      ("en-US", "Generating {0} points"),
      ("ko-KR", "{0}개의 점을 생성합니다."),
      ("ja-JP", "{0} 個の点を生成中"),
      ("zh-CN", "正在生成 {0} 个点"),
      ("zh-TW", "正在產生 {0} 個點"),
      ("fr-FR", "Génération de {0} points"),
      ("de-DE", "{0} Punkte werden erzeugt"),
      ("it-IT", "Generazione di {0} punti"),
      ("es-ES", "Generando {0} puntos"),
      ("cs-CZ", "Generování bodů: {0}"),
      ("pl-PL", "Generowanie punktów: {0}"),
      ("pt-PT", "Gerando {0} pontos"),
      ("pt-BR", "Gerando {0} pontos"),
      ("ru-RU", "Создание точек: {0}") });
      L.RegSTR("Projecting points", new[]{
      ("en-US", "Projecting points..."),
      ("ko-KR", "점을 투영합니다..."),
      ("ja-JP", "点を投影中..."),
      ("zh-CN", "正在投影点..."),
      ("zh-TW", "正在投影點..."),
      ("fr-FR", "Projection des points..."),
      ("de-DE", "Punkte werden projiziert..."),
      ("it-IT", "Proiezione dei punti..."),
      ("es-ES", "Proyectando puntos..."),
      ("cs-CZ", "Promítání bodů..."),
      ("pl-PL", "Rzutowanie punktów..."),
      ("pt-PT", "Projetando pontos..."),
      ("pt-BR", "Projetando pontos..."),
      ("ru-RU", "Проецирование точек...") });
      L.RegSTR("Calculating vertices", new[]{
      ("en-US", "Calculating vertices..."),
      ("ko-KR", "버텍스 계산...."),
      ("ja-JP", "頂点を計算中..."),
      ("zh-CN", "正在计算顶点..."),
      ("zh-TW", "正在計算頂點..."),
      ("fr-FR", "Calcul des sommets..."),
      ("de-DE", "Scheitelpunkte werden berechnet..."),
      ("it-IT", "Calcolo dei vertici..."),
      ("es-ES", "Calculando vértices..."),
      ("cs-CZ", "Výpočet vrcholů..."),
      ("pl-PL", "Obliczanie wierzchołków..."),
      ("pt-PT", "Calculando vértices..."),
      ("pt-BR", "Calculando vértices..."),
      ("ru-RU", "Вычисление вершин...") });
      L.RegSTR("Grass processing {0}", new[]{
      ("en-US", "Grass processing... {0}%"),
      ("ko-KR", "잔디 계산 중... {0}%"),
      ("ja-JP", "芝生処理中... {0}%"),
      ("zh-CN", "草坪处理中... {0}%"),
      ("zh-TW", "草坪處理中... {0}%"),
      ("fr-FR", "Traitement du gazon... {0}%"),
      ("de-DE", "Rasen wird verarbeitet... {0}%"),
      ("it-IT", "Elaborazione prato... {0}%"),
      ("es-ES", "Procesando césped... {0}%"),
      ("cs-CZ", "Zpracování trávníku... {0}%"),
      ("pl-PL", "Przetwarzanie trawnika... {0}%"),
      ("pt-PT", "Processando grama... {0}%"),
      ("pt-BR", "Processando grama... {0}%"),
      ("ru-RU", "Обработка газона... {0}%") });
      L.RegSTR("Building mesh", new[]{
      ("en-US", "Building grass mesh..."),
      ("ko-KR", "잔디 메시를 만드는 중..."),
      ("ja-JP", "芝生メッシュを作成中..."),
      ("zh-CN", "正在构建草坪网格..."),
      ("zh-TW", "正在建構草坪網格..."),
      ("fr-FR", "Création du maillage du gazon..."),
      ("de-DE", "Rasennetz wird erstellt..."),
      ("it-IT", "Creazione della mesh del prato..."),
      ("es-ES", "Creando malla de césped..."),
      ("cs-CZ", "Vytváření sítě trávníku..."),
      ("pl-PL", "Tworzenie siatki trawnika..."),
      ("pt-PT", "Criando malha de grama..."),
      ("pt-BR", "Criando malha de grama..."),
      ("ru-RU", "Построение сетки газона...") });
      L.RegSTR("Drawing mesh", new[]{
      ("en-US", "Drawing grass mesh..."),
      ("ko-KR", "잔디 메시를 화면에 그리는 중..."),
      ("ja-JP", "芝生メッシュを描画中..."),
      ("zh-CN", "正在绘制草坪网格..."),
      ("zh-TW", "正在繪製草坪網格..."),
      ("fr-FR", "Affichage du maillage du gazon..."),
      ("de-DE", "Rasennetz wird gezeichnet..."),
      ("it-IT", "Disegno della mesh del prato..."),
      ("es-ES", "Dibujando malla de césped..."),
      ("cs-CZ", "Vykreslování sítě trávníku..."),
      ("pl-PL", "Rysowanie siatki trawnika..."),
      ("pt-PT", "Desenhando malha de grama..."),
      ("pt-BR", "Desenhando malha de grama..."),
      ("ru-RU", "Отрисовка сетки газона...") });
      L.RegSTR("Proceed with {0}", new[]{
      ("en-US", "More than 300,000 points ({0}), do you want to proceed?"),
      ("ko-KR", "{0}개 이상의 점이 생성되어 있습니다. 계속 진행하겠습니까?"),
      ("ja-JP", "300,000 点を超える点 ({0}) があります。続行しますか?"),
      ("zh-CN", "点数超过 300,000 ({0})，是否继续？"),
      ("zh-TW", "點數超過 300,000 ({0})，是否繼續？"),
      ("fr-FR", "Plus de 300,000 points ({0}), voulez-vous continuer ?"),
      ("de-DE", "Mehr als 300,000 Punkte ({0}), fortfahren?"),
      ("it-IT", "Più di 300,000 punti ({0}), procedere?"),
      ("es-ES", "Más de 300,000 puntos ({0}), ¿desea continuar?"),
      ("cs-CZ", "Více než 300,000 bodů ({0}), pokračovat?"),
      ("pl-PL", "Więcej niż 300,000 punktów ({0}), kontynuować?"),
      ("pt-PT", "Mais de 300,000 pontos ({0}), deseja continuar?"),
      ("pt-BR", "Mais de 300,000 pontos ({0}), deseja continuar?"),
      ("ru-RU", "Более 300,000 точек ({0}), продолжить?") });
      L.RegSTR("{0} vertices", new[]{
      ("en-US", "Grass mesh with {0} vertices generated."),
      ("ko-KR", "{0} 개 버텍스의 잔디 메시가 생성되었습니다."),
      ("ja-JP", "頂点数 {0} の芝生メッシュを生成しました。"),
      ("zh-CN", "已生成包含 {0} 个顶点的草坪网格。"),
      ("zh-TW", "已產生含 {0} 個頂點的草坪網格。"),
      ("fr-FR", "Maillage de gazon de {0} sommets généré."),
      ("de-DE", "Rasennetz mit {0} Scheitelpunkten erstellt."),
      ("it-IT", "Mesh del prato con {0} vertici generata."),
      ("es-ES", "Malla de césped con {0} vértices generada."),
      ("cs-CZ", "Vytvořena síť trávníku s {0} vrcholy."),
      ("pl-PL", "Utworzono siatkę trawnika z {0} wierzchołkami."),
      ("pt-PT", "Malha de grama com {0} vértices gerada."),
      ("pt-BR", "Malha de grama com {0} vértices gerada."),
      ("ru-RU", "Создана сетка газона с {0} вершинами.") });
      L.RegSTR("No region", new[]{
      ("en-US", "Could not build a filled region from those curves."),
      ("ko-KR", "그 커브들로 채워진 영역을 만들지 못했습니다."),
      ("ja-JP", "それらのカーブから塗りつぶし領域を作成できませんでした。"),
      ("zh-CN", "无法用这些曲线创建填充区域。"),
      ("zh-TW", "無法用這些曲線建立填滿區域。"),
      ("fr-FR", "Impossible de créer une région remplie à partir de ces courbes."),
      ("de-DE", "Aus diesen Kurven konnte keine gefüllte Region erstellt werden."),
      ("it-IT", "Impossibile creare una regione riempita da queste curve."),
      ("es-ES", "No se pudo crear una región rellena a partir de esas curvas."),
      ("cs-CZ", "Z těchto křivek se nepodařilo vytvořit vyplněnou oblast."),
      ("pl-PL", "Nie udało się utworzyć wypełnionego obszaru z tych krzywych."),
      ("pt-PT", "Não foi possível criar uma região preenchida a partir dessas curvas."),
      ("pt-BR", "Não foi possível criar uma região preenchida a partir dessas curvas."),
      ("ru-RU", "Не удалось построить заполненную область из этих кривых.") });
      L.RegSTR("Nothing inside", new[]{
      ("en-US", "No grid point landed inside the region. Try a smaller Space."),
      ("ko-KR", "영역 안에 들어온 격자점이 없습니다. Space 를 줄여 보세요."),
      ("ja-JP", "領域内にグリッド点がありません。Space を小さくしてください。"),
      ("zh-CN", "区域内没有网格点。请减小 Space。"),
      ("zh-TW", "區域內沒有網格點。請減小 Space。"),
      ("fr-FR", "Aucun point de grille dans la région. Essayez un Space plus petit."),
      ("de-DE", "Kein Rasterpunkt liegt innerhalb der Region. Kleineren Space versuchen."),
      ("it-IT", "Nessun punto della griglia all'interno della regione. Provare uno Space più piccolo."),
      ("es-ES", "Ningún punto de la cuadrícula cayó dentro de la región. Pruebe un Space menor."),
      ("cs-CZ", "Uvnitř oblasti nespadl žádný bod mřížky. Zkuste menší Space."),
      ("pl-PL", "Żaden punkt siatki nie trafił do obszaru. Spróbuj mniejszego Space."),
      ("pt-PT", "Nenhum ponto da grelha ficou dentro da região. Experimente um Space menor."),
      ("pt-BR", "Nenhum ponto da grelha ficou dentro da região. Experimente um Space menor."),
      ("ru-RU", "Внутри области нет точек сетки. Попробуйте меньший Space.") });
    }

    /// <summary>
    /// It is created once per command object and is filled by RegisterLocalization in the
    /// constructor, before RunCommand can run.
    /// </summary>
    readonly Localizer L = Localizer.Create();

    public LawnGrassMeshCommand()
    {
      // Instance refers to the most recently constructed command object.
      Instance = this;
      RegisterLocalization();
    }
    public static LawnGrassMeshCommand Instance { get; private set; }

    public override string EnglishName => "LawnGrassMesh";

    /// <summary>
    /// Both Load and Save use this path, so the settings persist between runs in one file under the
    /// directory returned by UTL.GalvaVexDirectory.
    /// </summary>
    static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // If the license check fails, the command stops as cancelled before any prompt appears.
      if (!LicenseValidator.ValidateOrPromptUser())
        return Result.Cancel;

      // This tolerance is used for the planarity test, for building the planar breps, and as the
      // lower limit of the length, width and space options.
      double tol = doc.ModelAbsoluteTolerance;

      // Pick the planar curves
      GetObject pick = new GetObject();
      pick.SetCommandPrompt(L.STR("Select boundary"));
      pick.GeometryFilter = ObjectType.Curve;
      // At least one curve must be picked, and there is no upper limit. Escape or any other
      // non-success result is returned to Rhino unchanged.
      pick.GetMultiple(1, 0);
      if (pick.CommandResult() != Result.Success)
        return pick.CommandResult();

      List<Curve> boundaries = new List<Curve>();
      // References that yield no curve are skipped. If none remain, the command ends with Nothing
      // rather than Failure.
      foreach (ObjRef o in pick.Objects())
      {
        Curve c = o.Curve();
        if (c != null)
          boundaries.Add(c);
      }
      if (boundaries.Count == 0)
        return Result.Nothing;

      // Optional base geometry to drop the grass onto
      GetObject base_pick = new GetObject();
      base_pick.SetCommandPrompt(L.STR("Select base"));
      // Only the first selected object is used. A mesh is tried first, and anything else is read
      // as a brep, which also covers single surfaces.
      base_pick.GeometryFilter = ObjectType.Surface | ObjectType.Brep | ObjectType.PolysrfFilter | ObjectType.Mesh;
      base_pick.EnablePreSelect(false, true);
      // Pressing Enter gives GetResult.Nothing. That leaves both base lists empty, so DropOnto
      // does nothing and every root stays at z = 0.
      base_pick.AcceptNothing(true);
      GetResult base_result = base_pick.Get();

      List<Brep> base_breps = new List<Brep>();
      List<Mesh> base_meshes = new List<Mesh>();
      if (base_result == GetResult.Object)
      {
        ObjRef base_ref = base_pick.Object(0);
        Mesh mesh = base_ref.Mesh();
        if (mesh != null)
          base_meshes.Add(mesh);
        else
        {
          Brep brep = base_ref.Brep();
          if (brep != null)
            base_breps.Add(brep);
        }
      }
      else if (base_result != GetResult.Nothing)
        return Result.Cancel;

      // The union of the tight curve boxes is the area that the grid covers. Its Max.Z also sets
      // the height of the preview centre in AskOptions.
      BoundingBox curve_box = BoundingBox.Empty;
      foreach (Curve c in boundaries)
        curve_box.Union(c.GetBoundingBox(true));
      if (!curve_box.IsValid)
        return Result.Failure;

      // Settings come from the ini file, and the defaults in Load apply where a key is missing. If
      // AskOptions is cancelled, the edited values are dropped unsaved.
      GrassOptions settings = Load();
      if (!AskOptions(doc, ref settings, curve_box, tol))
        return Result.Cancel;

      // Saving happens before the grid checks, so values that later turn out to give a region too
      // small are still stored.
      Save(settings);

      // Grid spacing chosen so an integer number of columns and rows fits in
      // the boundary box.
      double width = curve_box.Max.X - curve_box.Min.X;
      double height = curve_box.Max.Y - curve_box.Min.Y;
      // The grid leaves one Space margin at each side. For a box 1000 wide with Space 30, n_x =
      // (int)((1000 - 60) / 30) = 31. A box narrower than three Space steps gives n_x <= 0 and is
      // reported as too small.
      int n_x = (int)((width - settings.Space * 2) / settings.Space);
      int n_y = (int)((height - settings.Space * 2) / settings.Space);
      long n_grid = (long)n_x * n_y;
      if (n_x <= 0 || n_y <= 0)
      {
        RhinoApp.WriteLine(L.STR("Region too small"));
        return Result.Nothing;
      }
      // A grid beyond the int range cannot be indexed by InsidePoints.
      if (n_grid > int.MaxValue)
        return Result.Failure;

      // The count checked here is the full grid, before InsidePoints allocates and tests it, so a
      // tiny Space is caught before the long containment pass. Enter takes the default answer
      // given as true.
      if (n_grid > MANY_POINTS)
      {
        bool ok = true;
        // GetBool fills ok by reference. A result of Nothing (Enter) keeps the default true, which
        // means go on, while Escape returns its own result.
        Result answer = RhinoGet.GetBool(L.STR("Proceed with {0}", n_grid), true, "No", "Yes", ref ok);
        if (answer != Result.Success && answer != Result.Nothing)
          return answer;
        if (!ok)
          return Result.Cancel;
      }
      // The step stretches the whole box width across n_x. With width 1000 and n_x 31, the step is
      // about 32.26, so the point x values run from Min.X + 30 up to about Min.X + 997.7.
      double f_stepX = width / n_x;
      double f_stepY = height / n_y;

      RhinoApp.SetCommandPrompt(L.STR("Generating {0} points", n_x * n_y));

      // Work in XY so an outline with relief still separates cleanly.
      RhinoApp.SetCommandPrompt(L.STR("Preparing boundaries"));
      // RegionMesh returns null when the curves form no planar region or the region meshes to no
      // faces.
      Mesh v_field = RegionMesh(boundaries, tol);
      if (v_field == null)
      {
        RhinoApp.WriteLine(L.STR("No region"));
        return Result.Failure;
      }

      // The roots come out in column order: x index outer, y index inner. All of them sit at z =
      // 0.
      List<Point3d> v_roots = InsidePoints(v_field, curve_box, n_x, n_y, f_stepX, f_stepY,
          settings.Space);
      if (v_roots.Count == 0)
      {
        RhinoApp.WriteLine(L.STR("Nothing inside"));
        return Result.Nothing;
      }

      RhinoApp.SetCommandPrompt(L.STR("Projecting points"));
      // DropOnto changes v_roots in place, giving each root the height of the highest base hit
      // below or above it.
      DropOnto(v_roots, base_breps, base_meshes, tol);

      RhinoApp.SetCommandPrompt(L.STR("Calculating vertices"));
      // Grow returns null when no blade shape could be made. A mesh without faces is treated as a
      // failure too.
      Mesh v_mesh = Grow(v_roots, settings, f_stepX, f_stepY);
      if (v_mesh == null || v_mesh.Faces.Count == 0)
        return Result.Failure;

      doc.Objects.AddMesh(v_mesh);
      RhinoApp.SetCommandPromptMessage(L.STR("Drawing mesh"));
      RhinoApp.Wait();
      doc.Views.Redraw();

      // The vertex count is formatted with group separators for the current culture, for example
      // 12,345 in en-US.
      string v_vertices = v_mesh.Vertices.Count.ToString("N0", CultureInfo.CurrentCulture);
      RhinoApp.SetCommandPrompt("");
      RhinoApp.WriteLine(L.STR("{0} vertices", v_vertices));
      return Result.Success;
    }

    /// <summary>
    /// Each setting falls back to its default here, for example Space 30 and Length 100, when the
    /// ini file has no value for it.
    /// </summary>
    static GrassOptions Load()
    {
      string v_path = IniPath;
      GrassOptions settings = new GrassOptions();
      settings.AngleMax = UTL.GetSetting(v_path, SECTION, KEY_ANGLE_MAX, 80.0);
      settings.AngleMin = UTL.GetSetting(v_path, SECTION, KEY_ANGLE_MIN, 30.0);
      settings.Length = UTL.GetSetting(v_path, SECTION, KEY_LENGTH, 100.0);
      settings.Width = UTL.GetSetting(v_path, SECTION, KEY_WIDTH, 6.0);
      settings.Space = UTL.GetSetting(v_path, SECTION, KEY_SPACE, 30.0);
      return settings;
    }
    /// <summary>
    /// All five keys are written on every save, and each number is written with Text.
    /// </summary>
    static void Save(GrassOptions settings)
    {
      string v_path = IniPath;
      UTL.SaveSetting(v_path, SECTION, KEY_ANGLE_MAX, Text(settings.AngleMax));
      UTL.SaveSetting(v_path, SECTION, KEY_ANGLE_MIN, Text(settings.AngleMin));
      UTL.SaveSetting(v_path, SECTION, KEY_LENGTH, Text(settings.Length));
      UTL.SaveSetting(v_path, SECTION, KEY_WIDTH, Text(settings.Width));
      UTL.SaveSetting(v_path, SECTION, KEY_SPACE, Text(settings.Space));
    }
    static string Text(double f_value)
    {
      // The invariant culture always writes '.' as the decimal separator, so the file reads the
      // same whatever the user's regional settings are.
      return f_value.ToString(CultureInfo.InvariantCulture);
    }

    // Options prompt with a grass preview drawn over the boundary.
    bool AskOptions(RhinoDoc doc, ref GrassOptions settings, BoundingBox box, double tol)
    {
      // The preview tuft is placed at the centre of the boundary box, on its top Z.
      Point3d center = new Point3d((box.Min.X + box.Max.X) / 2.0,
          (box.Min.Y + box.Max.Y) / 2.0, box.Max.Z);
      // A single generator is shared by every rebuild, so each pass of the loop draws a new random
      // tuft.
      Random rand = new Random();

      // The conduit draws only while it is enabled, and it is disposed when the loop ends, whether
      // through Enter or cancel. This removes the preview before RunCommand goes on.
      using (GrassPreviewConduit v_preview = new GrassPreviewConduit())
      {
        v_preview.Enabled = true;
        bool v_focused = false;

        while (true)
        {
          // The tuft is rebuilt from the current settings on every pass, so each option change
          // shows up at once.
          v_preview.Rebuild(settings.Space, settings.AngleMin, settings.AngleMax,
              settings.Width, settings.Length, center, rand);
          doc.Views.Redraw();

          // Once the tuft exists, move the view so the grass sits in the
          // middle with room to spare. Only the first time, so it does not
          // keep jumping around.
          if (!v_focused && v_preview.Box.IsValid)
          {
            var frame = doc.Views.ActiveView;
            if (frame != null)
              frame.ActiveViewport.ZoomBoundingBox(v_preview.Box);
            doc.Views.Redraw();
            v_focused = true;
          }

          // The true flag with tol sets a lower limit of the model tolerance, which keeps length
          // and width positive.
          OptionDouble o_length = new OptionDouble(settings.Length, true, tol);
          OptionDouble o_width = new OptionDouble(settings.Width, true, tol);
          // Each angle bounds the other: AngleMax runs from AngleMin up to 120, and AngleMin runs
          // from 0 up to AngleMax. The two can never cross, but both limits are fixed only when
          // the options are rebuilt on the next pass.
          OptionDouble o_angle_max = new OptionDouble(settings.AngleMax, settings.AngleMin,
              100.0 + 20.0);
          OptionDouble o_angle_min = new OptionDouble(settings.AngleMin, 0.0, settings.AngleMax);
          // Space cannot go below the model tolerance either, since the grid divides by it.
          OptionDouble o_space = new OptionDouble(settings.Space, true, tol);

          GetOption opt = new GetOption();
          opt.SetCommandPrompt(L.STR("Lawn grass options"));
          opt.AcceptNothing(true);
          opt.AddOptionDouble("GrassLength", ref o_length);
          opt.AddOptionDouble("GrassWidth", ref o_width);
          opt.AddOptionDouble("AngleMax", ref o_angle_max);
          opt.AddOptionDouble("AngleMin", ref o_angle_min);
          opt.AddOptionDouble("Space", ref o_space);

          // The values are copied back after every Get, before the result is checked. This keeps
          // settings current for the next preview, and on cancel the caller simply throws them
          // away.
          GetResult v_result = opt.Get();
          settings.Length = o_length.CurrentValue;
          settings.Width = o_width.CurrentValue;
          settings.AngleMax = o_angle_max.CurrentValue;
          settings.AngleMin = o_angle_min.CurrentValue;
          settings.Space = o_space.CurrentValue;

          // Enter accepts the current values. Any result other than an option click, such as
          // Escape, returns false.
          if (v_result == GetResult.Nothing)
            break;
          if (v_result != GetResult.Option)
            return false;
          // GetResult.Option: redraw with the new values
        }
      }
      doc.Views.Redraw();
      return true;
    }

    /// <summary>
    /// Turns the boundary curves into one flat mesh for containment tests. It returns null when no
    /// planar brep can be made or the meshing gives no faces.
    /// </summary>
    static Mesh RegionMesh(List<Curve> v_boundaries, double tol)
    {
      // Brep.CreatePlanarBreps sorts the loops and makes the holes by itself,
      // so the only real task here is to make sure the curves all lie in one
      // flat plane.
      List<Curve> planar = new List<Curve>(v_boundaries.Count);
      // Curves not lying in the world XY plane are projected onto it, so an outline and its holes
      // at other heights meet in one plane; the finished region mesh is also flattened. This puts
      // every region onto z = 0, where InsidePoints tests its grid.
      Transform flatten = Transform.PlanarProjection(Plane.WorldXY);
      foreach (Curve c in v_boundaries)
      {
        // The curves are duplicated so that the projection never moves the user's document curves.
        Curve copy = c.DuplicateCurve();
        if (!copy.IsInPlane(Plane.WorldXY, tol))
          copy.Transform(flatten);
        planar.Add(copy);
      }

      // A single call can give several breps, one for each separate outline. With a small hole
      // curve inside a large outline, the result is one brep with an opening.
      Brep[] v_breps = Brep.CreatePlanarBreps(planar, tol);
      if (v_breps == null || v_breps.Length == 0)
        return null;

      Mesh v_field = new Mesh();
      foreach (Brep brep in v_breps)
      {
        // FastRenderMesh is a coarse mesh, and that is enough here because the test only asks
        // whether a point lies on some face.
        Mesh[] pieces = Mesh.CreateFromBrep(brep, MeshingParameters.FastRenderMesh);
        if (pieces != null)
        {
          foreach (Mesh piece in pieces)
            v_field.Append(piece);
        }
      }
      if (v_field.Faces.Count == 0)
        return null;

      v_field.Transform(flatten);
      // Compact removes the vertices and faces left unused after the pieces are appended and
      // projected.
      v_field.Compact();
      return v_field;
    }

    // Grid positions that land inside the region. The parallel step is the
    // heavy one: every point is a containment test against a densely
    // tessellated surface.
    static List<Point3d> InsidePoints(Mesh region, BoundingBox box, int n_x, int n_y,
        double f_stepX, double f_stepY, double f_space)
    {
      // There is one flag per grid point at index i * n_y + j. Since n_x * n_y has already been
      // checked to stay within int range, this product does not overflow.
      bool[] v_keep = new bool[n_x * n_y];
      // Each column i writes only its own span of n_y flags, so the parallel workers never share a
      // slot and need no locking.
      Parallel.For(0, n_x, i =>
      {
        double v_x = f_space + i * f_stepX + box.Min.X;
        int v_offset = i * n_y;
        for (int j = 0; j < n_y; j++)
        {
          Point3d v_point = new Point3d(v_x, f_space + j * f_stepY + box.Min.Y, 0);
          // Because both the point and the region lie at z = 0, ClosestMeshPoint finds a result
          // within 0.1 only when the point is on or right next to a face. A point inside a hole is
          // usually farther away than that, so it returns null.
          v_keep[v_offset + j] = region.ClosestMeshPoint(v_point, INSIDE_TOLERANCE) != null;
        }
      });

      // The second pass uses the same coordinate formula as the first pass, in the same i-then-j
      // order. This keeps the roots in a fixed sequence no matter how the threads were scheduled.
      List<Point3d> v_roots = new List<Point3d>();
      for (int i = 0; i < n_x; i++)
      {
        double v_x = f_space + i * f_stepX + box.Min.X;
        int v_offset = i * n_y;
        for (int j = 0; j < n_y; j++)
        {
          if (v_keep[v_offset + j])
            v_roots.Add(new Point3d(v_x, f_space + j * f_stepY + box.Min.Y, 0));
        }
      }
      return v_roots;
    }

    // Rest the roots on the base geometry, dropping each one vertically onto
    // the topmost surface it touches. A root that misses every surface keeps
    // its original position.
    static void DropOnto(List<Point3d> v_roots, List<Brep> v_breps, List<Mesh> v_meshes, double tol)
    {
      // With no base picked, GroundMesh returns null and the roots keep z = 0.
      Mesh v_ground = GroundMesh(v_breps, v_meshes);
      if (v_ground == null)
        return;

      BoundingBox ground_box = v_ground.GetBoundingBox(true);
      if (!ground_box.IsValid)
        return;

      // A segment running through the whole ground vertically
      double v_below = ground_box.Min.Z - 1.0;
      double v_above = ground_box.Max.Z + 1.0;

      // Each drop is independent of the others, so they run on all cores.
      // Writing back to the list afterwards keeps the roots in their order.
      Point3d[] v_landed = new Point3d[v_roots.Count];
      bool[] v_found = new bool[v_roots.Count];
      // Each k writes only v_landed[k] and v_found[k], so the parallel drops never touch the same
      // slot. The list itself is only read until the loop below.
      Parallel.For(0, v_roots.Count, k =>
      {
        Point3d root = v_roots[k];
        Line v_ray = new Line(new Point3d(root.X, root.Y, v_below),
            new Point3d(root.X, root.Y, v_above));
        int[] hit_faces;
        // Only the hit points are used here, and the face indices are ignored.
        Point3d[] v_hits = Intersection.MeshLine(v_ground, v_ray, out hit_faces);
        if (v_hits == null || v_hits.Length == 0)
          return;

        // When the ground overlaps itself, such as a terrace above a lower floor, the highest hit
        // wins, so grass sits on the topmost layer.
        Point3d v_highest = v_hits[0];
        for (int i = 1; i < v_hits.Length; i++)
        {
          if (v_hits[i].Z > v_highest.Z)
            v_highest = v_hits[i];
        }
        v_landed[k] = v_highest;
        v_found[k] = true;
      });

      // Roots whose ray found no hit keep their old position, including z = 0.
      for (int i = 0; i < v_roots.Count; i++)
      {
        if (v_found[i])
          v_roots[i] = v_landed[i];
      }
    }

    /// <summary>
    /// Merges the picked mesh and the meshed brep faces into one mesh, so DropOnto needs just one
    /// intersection per root. It returns null when both lists are empty or give no faces.
    /// </summary>
    static Mesh GroundMesh(List<Brep> v_breps, List<Mesh> v_meshes)
    {
      Mesh v_ground = new Mesh();
      foreach (Mesh mesh in v_meshes)
      {
        if (mesh != null)
          v_ground.Append(mesh);
      }
      foreach (Brep brep in v_breps)
      {
        Mesh[] pieces = Mesh.CreateFromBrep(brep, MeshingParameters.FastRenderMesh);
        if (pieces != null)
        {
          foreach (Mesh piece in pieces)
            v_ground.Append(piece);
        }
      }
      if (v_ground.Faces.Count == 0)
        return null;
      v_ground.Compact();
      return v_ground;
    }

    // ---- Geometry helpers ----

    // One grass blade per root. The blades are independent of each other, so
    // they are grown on all cores at once; each blade writes its own slice of
    // the shared corner array, which keeps the index order of the roots.
    Mesh Grow(List<Point3d> v_roots, GrassOptions settings, double f_stepX, double f_stepY)
    {
      // Blade k owns the eight vertex slots from k * 8 to k * 8 + 7 in v_shape.
      int n_count = v_roots.Count;
      Point3d[] v_shape = new Point3d[n_count * 8];
      bool[] v_made = new bool[n_count];

      int n_done = 0;
      int n_shown = 0;
      // The aim is about 50 progress checks. For 10,000 roots, the count is tested every 200
      // blades, and a count under 50 tests after every blade.
      int n_every = Math.Max(1, n_count / 50);

      // Each worker builds its own Random, seeded from a new Guid, because System.Random is not
      // safe to share between threads. The local value is handed back on every call and simply
      // dropped at the end.
      Parallel.For(0, n_count, () => new Random(Guid.NewGuid().GetHashCode()),
          (k, state, rand) =>
      {
        // Spread the roots a little so neighbouring blades do not all stand
        // on the same grid line
        Point3d root = v_roots[k];
        // Each offset lies between minus one quarter and plus one quarter of a step. With a step
        // of 32.26, a root moves by up to about 8.06 in x and in y.
        root = new Point3d(
            root.X + rand.NextDouble() * f_stepX / 2.0 - f_stepX / 4.0,
            root.Y + rand.NextDouble() * f_stepY / 2.0 - f_stepY / 4.0, root.Z);

        Point3d v_tip = GrassBlade.Tip(root, settings.AngleMin, settings.AngleMax,
            settings.Length, rand);
        double v_lift = v_tip.Z - root.Z;
        // A tip that barely rises gets a lift of 0.2 instead. This keeps the random bend above the
        // root from being near zero.
        if (v_lift <= 1e-2)
          v_lift = 0.2;

        // The middle control point decides how the blade bends
        Point3d v_middle = root + (v_tip - root) * 0.3 +
            new Vector3d(0, 0, rand.NextDouble() * v_lift / 1.5);
        // Shape writes the blade's eight points starting at k * 8 and reports whether it
        // succeeded. Failed blades are removed in the compaction loop below.
        v_made[k] = GrassBlade.Shape(root, v_middle, v_tip, settings.Width, v_shape, k * 8);

        int n_now = Interlocked.Increment(ref n_done);
        if (n_now % n_every == 0)
        {
          // The product is computed in long because 100 * n_now would go past int range once more
          // than about 21 million blades are done.
          int v_pct = (int)(100L * n_now / n_count);
          // Exchange stores the new percentage and returns the old one, so the message is sent
          // only when the stored value actually changes.
          if (Interlocked.Exchange(ref n_shown, v_pct) != v_pct)
            RhinoApp.SetCommandPromptMessage(L.STR("Grass processing {0}", v_pct));
        }
        return rand;
      }, _ => { });

      // Blades whose shape could not be made are left out so the mesh does
      // not end up with broken faces.
      int n_blades = 0;
      // This loop moves the made blades forward over the failed ones. The target n_blades is never
      // greater than k, so no block is overwritten before it has been read. For example, if blades
      // 0 and 2 succeed and blade 1 fails, blade 2's points are copied into slots 8 to 15.
      for (int k = 0; k < n_count; k++)
      {
        if (!v_made[k])
          continue;
        if (n_blades != k)
          Array.Copy(v_shape, k * 8, v_shape, n_blades * 8, 8);
        n_blades++;
      }
      if (n_blades == 0)
        return null;

      RhinoApp.SetCommandPromptMessage(L.STR("Building mesh"));
      RhinoApp.Wait();

      // Faces must be built after compaction, because the vertex base k * 8 refers to a blade's
      // new position. Each blade writes its own four face slots starting at k * 4.
      MeshFace[] v_faces = new MeshFace[n_blades * 4];
      Parallel.For(0, n_blades, k => GrassBlade.Faces(k * 8, v_faces, k * 4));

      // This drops the slots freed by the failed blades, so vertex indices match the face list
      // exactly.
      if (n_blades * 8 != v_shape.Length)
        Array.Resize(ref v_shape, n_blades * 8);

      Mesh v_mesh = new Mesh();
      v_mesh.Vertices.AddVertices(v_shape);
      v_mesh.Faces.AddFaces(v_faces);
      // Computing normals once, after all faces are added, gives each vertex a normal from the
      // faces of its own blade.
      v_mesh.Normals.ComputeNormals();
      return v_mesh;
    }
  }
}
