/*
 * Registers the Korean (ko-KR) texts for the balance-analysis tool with the Localizer it is
 * handed. Its single static Register method makes one L.RegSTR call per string, pairing an English
 * key with its Korean text. The calls fall into groups: refusal and report lines for the
 * simulation, form labels, tooltips and warnings, settings and friction-table texts, and animation
 * notes. No state is kept here. Register has to run on a Localizer before that Localizer can serve
 * any of these Korean texts.
 */
namespace galvaVex.Physics.Localization;

using ZensaVan.Localization;

/// <summary>
/// Internal and static with no fields, so only code in this assembly can call Register. Each call
/// to Register repeats the same sequence of RegSTR calls.
/// </summary>
internal static class StringsKo
{
    /// <summary>
    /// Each call passes the key exactly as written plus one tuple of culture tag and text. Only
    /// "ko-KR" is supplied, so this method adds no text for any other culture. Many Korean texts
    /// carry numbered placeholders such as {0}. When editing a translation, keep every placeholder
    /// number that is present; the words around them may be reordered freely.
    /// </summary>
    public static void Register(Localizer L)
    {
        // ---- simulation: refusals -------------------------------------------------------
        L.RegSTR("Select solid objects to analyze balance",
            ("ko-KR", "균형을 해석할 솔리드 개체를 선택하세요"));
        // The key is a short label, but the Korean text is a full sentence with one slot, {0}, for
        // how many of the picked objects are not closed solids. It ends by asking the user to fix
        // them and run again.
        L.RegSTR("Invalid objects selected",
            ("ko-KR", "닫힌 솔리드가 아닌 개체 {0}개를 선택해 두었습니다. 수정한 뒤 다시 실행하세요."));
        L.RegSTR("Nothing to analyze",
            ("ko-KR", "해석할 대상이 없습니다."));
        // The Korean text explains the refusal: with a total mass of 0 the center of gravity
        // cannot be defined.
        L.RegSTR("Mass is zero",
            ("ko-KR", "전체 질량이 0 이라 무게중심을 정의할 수 없습니다."));
        // ---- simulation: report ---------------------------------------------------------
        L.RegSTR("Analysis header",
            ("ko-KR", "--- BalanceSim: 강체 {0}개   지면={1}  분할={2}  정확도={3}  접촉허용오차={4}   ({5} ms)"));
        // Slots {0} and {1} sit inside literal brackets with a slash between them. For example, 2
        // and 5 render as "[강체 2/5]", followed by the top-level group in {2} and the parts in {3}.
        L.RegSTR("Body header",
            ("ko-KR", "[강체 {0}/{1}]  최상단 그룹: {2}   부품: {3}"));
        // The leading two spaces belong to the string itself. Every text here that starts with "
        // " carries its own indent, unlike the header texts above it.
        L.RegSTR("Verdict line",
            ("ko-KR", "  {0}   전도각: {1}°   여유: {2}"));
        // The verdict words are keyed by their upper-case English names. The Korean words differ
        // in length ("불안정 경계" has a space inside it), so any fixed-width alignment around {0} in
        // the verdict line varies with the verdict.
        L.RegSTR("STABLE", ("ko-KR", "안정"));
        L.RegSTR("MARGINAL", ("ko-KR", "불안정 경계"));
        L.RegSTR("UNSTABLE", ("ko-KR", "불안정"));
        L.RegSTR("ROLLING", ("ko-KR", "굴러감"));
        L.RegSTR("SUPPORTED", ("ko-KR", "올려짐"));
        // The Korean text states that the body rests on another body, so ground-based figures do
        // not apply. This line has no slots.
        L.RegSTR("Compact supported",
            ("ko-KR", "  다른 강체 위에 얹혀 있습니다 — 지면 기준 수치는 성립하지 않습니다"));
        // Four slots: the tip angle in {0} before the literal degree sign, the margin in {1}, and
        // the support in {2} with {3} in parentheses.
        L.RegSTR("Compact body",
            ("ko-KR", "  {0}° 기울이면 넘어감   여유 {1}   지지 {2} ({3})"));
        L.RegSTR("Compact load",
            ("ko-KR", "  하중 {0}개, {1} N → {2}"));
        L.RegSTR("Compact motion",
            ("ko-KR", "  {0} · {1}초 · {2}° · 충격 {3}회"));
        L.RegSTR("Compact collapse",
            ("ko-KR", "  붕괴 — 강체 {0}개가 서로 부딪힘, {1}개 이동, {2}초"));
        // Like the compact body line, this carries the support pair {0} ({1}). It has no angle
        // slot, since the text says a rolling shape has no tipping angle.
        L.RegSTR("Compact rolling",
            ("ko-KR", "  구르는 형상 — 접점이 옮겨가므로 전도각이 없습니다   지지 {0} ({1})"));
        L.RegSTR("Rolling motion",
            ("ko-KR", "  넘어진 것이 아니라 굴렀습니다 — 접점이 계속 옮겨갔습니다"));
        L.RegSTR("UNDEFINED", ("ko-KR", "판정 불가"));
        // The area value {1} is followed by {2} and a literal "^2", so {2} must be a length-unit
        // name. For example, 12.5 and "mm" read "면적 12.5 mm^2".
        L.RegSTR("Support report",
            ("ko-KR", "  지지: {0}   면적 {1} {2}^2   접촉점 {3}개"));
        L.RegSTR("Force report",
            ("ko-KR", "  무게 {0} N   전도력 {1} N (가력높이 {2})   미끄러짐력 {3} N   a/g {4}"));
        // Mass is fixed to the literal "g" after {0}. The volume in {1} gets its unit from {2}
        // plus a literal "^3", for example "체적 8.0 cm^3".
        L.RegSTR("Mass report",
            ("ko-KR", "  질량 {0} g   체적 {1} {2}^3"));
        L.RegSTR("Center of mass report",
            ("ko-KR", "  무게중심 {0}, {1}, {2}"));
        L.RegSTR("Mass source report",
            ("ko-KR", "  질량은 {0}, 계산 경로: {1}"));
        // "exact" and "approximate" are separate keys from "accuracy Exact" and "accuracy Fast"
        // further down. "exact" and "accuracy Exact" share the same Korean word, "정확", but each
        // key needs its own entry.
        L.RegSTR("exact",
            ("ko-KR", "정확"));
        L.RegSTR("approximate",
            ("ko-KR", "근사"));
        // {0} is a count of parts and {1} the default density. The unit "g/cc" is literal text
        // after {1}, so the value put in {1} must already be in grams per cubic centimetre.
        L.RegSTR("Default density used",
            ("ko-KR", "부품 {0}개에 Density 사용자 텍스트가 없어 기본값 {1} g/cc 를 적용했습니다."));
        // ---- form ------------------------------------------------------------------------
        L.RegSTR("Balance form title",
            ("ko-KR", "균형 시뮬레이션"));
        L.RegSTR("Section objects",
            ("ko-KR", "개체"));
        L.RegSTR("Section options",
            ("ko-KR", "옵션"));
        L.RegSTR("Section force",
            ("ko-KR", "외력"));
        L.RegSTR("Section result",
            ("ko-KR", "결과"));
        L.RegSTR("Column layer",
            ("ko-KR", "레이어"));
        L.RegSTR("Column name",
            ("ko-KR", "이름"));
        L.RegSTR("Column material",
            ("ko-KR", "재질"));
        L.RegSTR("Button add objects",
            ("ko-KR", "개체 추가"));
        L.RegSTR("Tip add objects",
            ("ko-KR", "해석할 개체를 목록에 넣습니다. 뷰포트에서 고른 것이 있으면 그것을 넣고, 없으면 고르라고 묻습니다."));
        L.RegSTR("Select objects to add",
            ("ko-KR", "추가할 개체를 선택하세요"));
        L.RegSTR("Missing object",
            ("ko-KR", "(삭제됨)"));
        // Three slots, with the millisecond count {2} in parentheses before the literal "ms",
        // matching the report header's timing style.
        L.RegSTR("Summary line",
            ("ko-KR", "강체 {0}개   {1}   ({2} ms)"));
        L.RegSTR("Form body line",
            ("ko-KR", "{0}   질량 {1} g"));
        L.RegSTR("Pick the force application point",
            ("ko-KR", "힘을 가할 지점을 선택하세요"));
        L.RegSTR("Pick the force direction",
            ("ko-KR", "힘의 방향을 선택하세요"));
        L.RegSTR("Force never fails",
            ("ko-KR", "이 방향으로는 아무리 세게 밀어도 전도·미끄러짐·들림이 일어나지 않습니다."));
        // The escaped quotes around ∞ put literal double quotes into the Korean text. The three
        // x{n} slots are multipliers on the load, with ∞ meaning the mode does not occur.
        L.RegSTR("Force factors",
            ("ko-KR", "  하중을 몇 배까지 키울 수 있나:  전도 x{0}   미끄러짐 x{1}   들림 x{2}   (\"∞\" 는 일어나지 않음)"));
        L.RegSTR("Zero friction",
            ("ko-KR", "마찰 계수가 0 입니다 — 수평 성분이 조금이라도 있으면 미끄러집니다. 마찰 계수를 지정하세요."));
        L.RegSTR("Column mass",
            ("ko-KR", "질량"));
        L.RegSTR("Column force",
            ("ko-KR", "하중"));
        L.RegSTR("Column point",
            ("ko-KR", "작용점"));
        L.RegSTR("Column direction",
            ("ko-KR", "방향"));
        L.RegSTR("Column newton",
            ("ko-KR", "N"));
        L.RegSTR("Sustained load",
            ("ko-KR", "기울기 시작한 뒤에도 하중이 계속 작용 (끄면 밀고 놓기)"));
        L.RegSTR("Button reset",
            ("ko-KR", "원위치"));
        // This widens "Summary line" to four slots: body count, self-weight result, result with
        // the load, and milliseconds in {3}.
        L.RegSTR("Summary with load",
            ("ko-KR", "강체 {0}개   자중: {1}   하중 포함: {2}   ({3} ms)"));
        L.RegSTR("HOLD holds",
            ("ko-KR", "버팀"));
        L.RegSTR("HOLD fails",
            ("ko-KR", "무너짐"));
        // The mode words are keyed as "mode" plus a lower-case English word. "mode none" and "hull
        // Empty" both translate to "없음" but stay distinct keys.
        L.RegSTR("mode tip",
            ("ko-KR", "전도"));
        L.RegSTR("mode slide",
            ("ko-KR", "미끄러짐"));
        L.RegSTR("mode lift",
            ("ko-KR", "들림"));
        L.RegSTR("mode none",
            ("ko-KR", "없음"));
        L.RegSTR("Cannot settle",
            ("ko-KR", "이 강체의 안정 자세를 찾을 수 없습니다."));
        L.RegSTR("Settle did not converge",
            ("ko-KR", "{0}회 넘어져도 안착하지 않았습니다. 곡면 물체는 원리상 멈추지 않을 수 있습니다."));
        L.RegSTR("Load lifts or slides",
            ("ko-KR", "외력이 물체를 들거나 미끄러뜨립니다 — 준정적 회전 모델로는 따라갈 수 없습니다. 힘을 줄이거나 임계값을 확인하세요."));
        L.RegSTR("Balanced on edge",
            ("ko-KR", "무게중심이 접촉 바로 위에 있습니다 — 중립 평형이라 넘어질 방향이 없습니다."));
        L.RegSTR("Already resting",
            ("ko-KR", "  이미 안정 자세입니다 — 회전할 필요가 없습니다."));
        // {0} is the number of falls before settling and {1} the total rotation, shown with a
        // literal degree sign.
        L.RegSTR("Settled",
            ("ko-KR", "  {0}회 넘어져 안착했습니다. 총 회전 {1}°."));
        L.RegSTR("Dropped to ground",
            ("ko-KR", "  공통 지면까지 {0} 내려놓았습니다."));
        L.RegSTR("accuracy Exact",
            ("ko-KR", "정확"));
        L.RegSTR("accuracy Fast",
            ("ko-KR", "빠름"));
        // "ground Auto" and "physics Auto" share the Korean word "자동". The key's first word is
        // what keeps them apart, so both entries are needed.
        L.RegSTR("ground Auto",
            ("ko-KR", "자동"));
        L.RegSTR("ground World",
            ("ko-KR", "월드 XY"));
        L.RegSTR("ground CPlane",
            ("ko-KR", "작업평면"));
        // The body-split keys pair the word "bodies" with a CamelCase option word such as
        // "ByTopGroup". Only the exact key string ties an entry to its use.
        L.RegSTR("bodies AllAsOne",
            ("ko-KR", "전부 한 강체"));
        L.RegSTR("bodies ByTopGroup",
            ("ko-KR", "그룹별"));
        L.RegSTR("bodies ByProximity",
            ("ko-KR", "근접별"));
        L.RegSTR("bodies Separate",
            ("ko-KR", "개체별"));
        L.RegSTR("Label physics",
            ("ko-KR", "물리"));
        L.RegSTR("physics Auto",
            ("ko-KR", "자동"));
        L.RegSTR("physics Tipping",
            ("ko-KR", "전도 적분"));
        L.RegSTR("physics Settle",
            ("ko-KR", "정착 (관성 없음)"));
        L.RegSTR("physics Engine",
            ("ko-KR", "충돌 엔진"));
        // The hull words name support shapes: "면" for a face, "선" for a line, "점" for a point, and
        // "없음" when there is none.
        L.RegSTR("hull Polygon",
            ("ko-KR", "면"));
        L.RegSTR("hull Segment",
            ("ko-KR", "선"));
        L.RegSTR("hull Point",
            ("ko-KR", "점"));
        L.RegSTR("hull Empty",
            ("ko-KR", "없음"));
        L.RegSTR("Tip physics",
            ("ko-KR", "자동은 서로 부딪힐 수 있을 때만 충돌 엔진을, 아니면 전도 적분을 씁니다. 정착은 관성을 버리고 첫 안착 자세에서 멈춥니다 — 모델링 보조이고 다른 강체를 보지 않습니다."));
        L.RegSTR("Tip accuracy",
            ("ko-KR", "Exact: 솔리드를 적분합니다. Fast: 렌더메시 — 훨씬 빠르고 체적 오차 약 0.1%. 판정은 같습니다."));
        L.RegSTR("Tip ground",
            ("ko-KR", "개체가 서 있는 평면. Auto 는 선택 전체의 최저점을 지납니다."));
        L.RegSTR("Tip ground level",
            ("ko-KR", "지면 평면의 높이(모델 단위). World XY·CPlane 에서만 씁니다."));
        L.RegSTR("Tip bodies",
            ("ko-KR", "선택을 강체로 나누는 방법 — 전체 하나 / 그룹별 / 근접 병합 / 개체별. 붕괴 시뮬레이션은 개체별이어야 합니다."));
        L.RegSTR("Tip push height",
            ("ko-KR", "리포트의 전도력을 가하는 높이. 0 이면 무게중심 높이. 추가한 하중은 움직이지 않습니다."));
        // The tooltip's conversion follows from standard gravity: 1 kgf equals 9.80665 N, rounded
        // here to 9.81 N.
        L.RegSTR("Tip force newton",
            ("ko-KR", "다음에 추가하는 하중에 넣을 크기입니다(N). 1 kgf 는 약 9.81 N 입니다."));
        L.RegSTR("Tip speed",
            ("ko-KR", "재생 배속입니다. 물리는 미리 한 번에 풀어 두므로 보는 속도만 바뀝니다."));
        L.RegSTR("Tip marginal angle",
            ("ko-KR", "전도각이 이 값보다 작으면 STABLE 대신 MARGINAL 로 표시합니다."));
        L.RegSTR("Column density",
            ("ko-KR", "밀도"));
        L.RegSTR("Column friction",
            ("ko-KR", "마찰"));
        L.RegSTR("Column fixed",
            ("ko-KR", "고정"));
        // "verdict fixed" repeats the Korean word of "Column fixed", "고정", under a separate key.
        L.RegSTR("verdict fixed",
            ("ko-KR", "고정"));
        L.RegSTR("Menu apply to",
            ("ko-KR", "선택한 {0}개 개체에 적용합니다. 비워 두면 문서의 값을 씁니다."));
        L.RegSTR("Menu set density",
            ("ko-KR", "밀도 지정..."));
        L.RegSTR("Menu set friction",
            ("ko-KR", "마찰 지정..."));
        L.RegSTR("Menu fixed off",
            ("ko-KR", "고정 해제"));
        L.RegSTR("Menu fixed on",
            ("ko-KR", "고정으로 표시"));
        L.RegSTR("value overridden",
            ("ko-KR", "수정됨"));
        L.RegSTR("density default",
            ("ko-KR", "기본값"));
        L.RegSTR("density inherited",
            ("ko-KR", "상위 블록"));
        // The default density 1.0 and the unit g/cc are written into this text, not taken from any
        // value. Changing the default elsewhere leaves this tooltip stating 1.0.
        L.RegSTR("Tip density column",
            ("ko-KR", "Density 사용자 텍스트나 Material 이름에서 읽은 g/cc. 둘 다 없으면 1.0 을 가정합니다. 밀도·마찰은 칸을 두 번 누르거나 오른쪽 단추 메뉴로 고칠 수 있고, 고친 값은 이 해석과 함께 문서에 남고 개체의 속성에는 쓰지 않습니다."));
        L.RegSTR("Tip list grip",
            ("ko-KR", "끌어서 개체 목록의 높이를 정합니다."));
        L.RegSTR("Tip simulate",
            ("ko-KR", "관성 포함 — 착지할 때마다 속도를 들고 가므로 더 굴러갈 수 있습니다."));
        L.RegSTR("Tip reset",
            ("ko-KR", "이전 자세로 되돌립니다. 하중 작용점도 함께."));
        L.RegSTR("Tip analyze",
            ("ko-KR", "다시 해석합니다. 작업평면·단위·허용오차·재질표를 바꾸면 누르세요."));
        L.RegSTR("Analyzing",
            ("ko-KR", "해석 중…"));
        L.RegSTR("Progress mass",
            ("ko-KR", "질량 계산 중"));
        L.RegSTR("Progress contact",
            ("ko-KR", "접촉·안정성 계산 중"));
        L.RegSTR("Label ground level",
            ("ko-KR", "지면 높이"));
        L.RegSTR("Label marginal angle",
            ("ko-KR", "경계각"));
        L.RegSTR("Button close",
            ("ko-KR", "닫기"));
        L.RegSTR("Label accuracy",
            ("ko-KR", "정확도"));
        L.RegSTR("Label ground",
            ("ko-KR", "지면"));
        L.RegSTR("Label bodies",
            ("ko-KR", "강체 분할"));
        L.RegSTR("Label push height",
            ("ko-KR", "가력 높이"));
        L.RegSTR("Label force newton",
            ("ko-KR", "힘 (N)"));
        L.RegSTR("Live update",
            ("ko-KR", "개체가 움직이면 자동으로 다시 해석"));
        L.RegSTR("Section animation",
            ("ko-KR", "움직임 (Simulate)"));
        L.RegSTR("Label speed",
            ("ko-KR", "재생 속도"));
        L.RegSTR("Show animation",
            ("ko-KR", "움직임을 보여준다 (끄면 마지막 자세로 바로 이동)"));
        L.RegSTR("Animation outcome",
            ("ko-KR", "전도: {0}"));
        L.RegSTR("outcome overturned",
            ("ko-KR", "다른 자세로 안착"));
        L.RegSTR("outcome returned",
            ("ko-KR", "기울었다 되돌아옴"));
        L.RegSTR("outcome still moving",
            ("ko-KR", "시뮬레이션이 끝날 때까지 계속 움직임"));
        L.RegSTR("outcome aborted",
            ("ko-KR", "중단 — 이 모델로 따라갈 수 없는 상태"));
        L.RegSTR("outcome did not start",
            ("ko-KR", "넘어가지 않음"));
        L.RegSTR("Cannot animate",
            ("ko-KR", "이 강체는 애니메이션할 수 없습니다."));
        L.RegSTR("Will not tip",
            ("ko-KR", "정적으로 안정하고 미는 힘도 없습니다 — 하중을 걸거나 먼저 기울이세요."));
        // {0} carries the drop distance with no unit after it, so whatever fills {0} has to
        // include the unit if one is wanted.
        L.RegSTR("Dropped before animating",
            ("ko-KR", "지면 위 {0} 떠 있어 애니메이션 전에 내려놓았습니다 (자유낙하는 모델에 없습니다)."));
        L.RegSTR("Too many impacts",
            ("ko-KR", "충격이 {0}회를 넘었습니다 — 계속 구르고 있습니다."));
        L.RegSTR("Animation stalled",
            ("ko-KR", "회전이 더 나아가지 않습니다 — 접촉이 퇴화한 상태입니다."));
        L.RegSTR("Animation time limit",
            ("ko-KR", "{0}초 상한에 걸렸고 아직 움직이는 중입니다."));
        L.RegSTR("Cannot judge without contact",
            ("ko-KR", "접촉이 없어 안정성을 판정할 수 없습니다."));
        L.RegSTR("Center of mass at or below ground",
            ("ko-KR", "무게중심이 지면 평면 이하에 있어 전도각을 정의할 수 없습니다."));
        L.RegSTR("Point contact verdict",
            ("ko-KR", "점 접촉 — 지지면적이 없어 어떤 교란에도 넘어갑니다."));
        L.RegSTR("Line contact verdict",
            ("ko-KR", "선 접촉 — 그 선을 축으로 자유롭게 넘어갑니다."));
        L.RegSTR("Slides before tipping",
            ("ko-KR", "전도보다 미끄러짐이 먼저입니다: 미끄러짐 {0} N, 전도 {1} N."));
        L.RegSTR("Group members auto included",
            ("ko-KR", "그룹을 하나의 강체로 유지하기 위해 미선택 멤버 {0}개를 포함했습니다."));
        L.RegSTR("Hidden or locked members included",
            ("ko-KR", "그중 {0}개는 숨겨졌거나 잠긴 개체입니다 — 질량에 포함됩니다."));
        L.RegSTR("Partial group selection",
            ("ko-KR", "그룹 {0}개가 일부만 선택되었습니다. 강체가 불완전할 수 있습니다."));
        L.RegSTR("Ambiguous group membership",
            ("ko-KR", "개체 {0}개가 겹치는 그룹에 속해 최상단 그룹을 확정할 수 없습니다."));
        L.RegSTR("Below ground plane",
            ("ko-KR", "지면 평면보다 {0} 만큼 아래로 내려간 부분이 있습니다."));
        // {0} is the search distance within which no contact was found. Like "Below ground plane"
        // above, it has no unit text of its own.
        L.RegSTR("No contact found",
            ("ko-KR", "{0} 안에서 접촉점을 찾지 못했습니다. 지면 평면을 확인하세요."));
        // {0} is filled with a contact kind, which fits the hull words "점" and "선" registered
        // earlier.
        L.RegSTR("Degenerate contact",
            ("ko-KR", "접촉이 {0} 입니다 — 강체 가정에서 정적으로 불안정합니다. 탄성 변형에 의한 접촉 확대는 해석 범위 밖입니다."));
        L.RegSTR("Tolerance induced support",
            ("ko-KR", "지지면적이 {0} 안의 곡면에서만 나왔습니다 — 참 접촉은 점 또는 선입니다. 안정성이 과대평가됩니다."));
        L.RegSTR("Brep is not a closed solid",
            ("ko-KR", "닫힌 솔리드가 아닙니다. 열린 형상은 그럴싸하지만 틀린 체적을 냅니다."));
        L.RegSTR("Extrusion is not a closed solid",
            ("ko-KR", "Extrusion 에 캡이 없습니다. 열린 Extrusion 은 틀린 체적을 냅니다."));
        L.RegSTR("Mesh is not closed",
            ("ko-KR", "닫힌 메시가 아닙니다."));
        L.RegSTR("SubD is not a closed solid",
            ("ko-KR", "닫힌 SubD 솔리드가 아닙니다."));
        L.RegSTR("SubD to mesh conversion failed",
            ("ko-KR", "SubD 를 메시로 변환하지 못했습니다."));
        L.RegSTR("Unsupported geometry type",
            ("ko-KR", "지원하지 않는 지오메트리 형식입니다: {0}"));
        L.RegSTR("Volume is zero or negative",
            ("ko-KR", "체적이 0 이하입니다 ({0})."));
        L.RegSTR("Transform failed",
            ("ko-KR", "지오메트리 변환에 실패했습니다."));
        L.RegSTR("Mass computation failed",
            ("ko-KR", "질량 계산에 실패했습니다."));
        L.RegSTR("Block nesting too deep",
            ("ko-KR", "블록 중첩이 {0}단을 넘었습니다. 순환 정의일 수 있습니다."));
        L.RegSTR("Block definition missing",
            ("ko-KR", "블록 정의를 찾을 수 없습니다."));
        // The escaped quotes wrap {0} in literal double quotes, so the unreadable Density text
        // shows inside quotation marks.
        L.RegSTR("Density value unreadable",
            ("ko-KR", "Density 사용자 텍스트 \"{0}\" 를 양수로 읽을 수 없어 기본값을 씁니다."));
        // ---- settings + friction table --------------------------------------------------
        L.RegSTR("Show labels",
            ("ko-KR", "라벨 표시"));
        L.RegSTR("Button edit",
            ("ko-KR", "편집"));
        L.RegSTR("Show support",
            ("ko-KR", "지지면"));
        L.RegSTR("Tip show support",
            ("ko-KR", "지지 다각형과 임계 전도축을 표시합니다."));
        L.RegSTR("Show center",
            ("ko-KR", "무게중심"));
        L.RegSTR("Tip show center",
            ("ko-KR", "무게중심과 중력선, 그 중력선이 지면에 닿는 점을 표시합니다."));
        L.RegSTR("Show force",
            ("ko-KR", "하중"));
        L.RegSTR("Tip show force",
            ("ko-KR", "하중 화살표와 그 하중이 넘기는 전도축, 안전율을 표시합니다."));
        L.RegSTR("Button sequence",
            ("ko-KR", "이미지 저장…"));
        L.RegSTR("Tip sequence",
            ("ko-KR", "움직임을 번호 붙은 이미지로 저장합니다. 뷰포트를 지금 표시 모드 그대로 찍습니다. 개체만 담고 싶으면 표시 항목을 먼저 끄세요."));
        L.RegSTR("Sequence title",
            ("ko-KR", "시퀀스 저장"));
        L.RegSTR("Sequence folder",
            ("ko-KR", "폴더"));
        L.RegSTR("Sequence prefix",
            ("ko-KR", "파일 이름"));
        L.RegSTR("Sequence format",
            ("ko-KR", "형식"));
        L.RegSTR("Sequence fps",
            ("ko-KR", "초당 프레임"));
        // Two slots: the frame count in {0} and the motion length in seconds in {1}. The capped
        // variant on the next entry reuses {0} for the full count and {1} for how many are kept.
        L.RegSTR("Sequence count",
            ("ko-KR", "{0}장 (움직임 {1}초)"));
        L.RegSTR("Sequence count capped",
            ("ko-KR", "{0}장 — 앞의 {1}장만 저장합니다"));
        L.RegSTR("Sequence transparent",
            ("ko-KR", "투명 배경"));
        L.RegSTR("Tip sequence transparent",
            ("ko-KR", "PNG 에서만 됩니다 — JPEG 에는 알파 채널이 없습니다. 켜면 격자와 축은 빼고 찍습니다."));
        L.RegSTR("Sequence needs folder",
            ("ko-KR", "폴더를 먼저 고르세요."));
        L.RegSTR("Solve elapsed",
            ("ko-KR", "푸는 데 {0}초 ({1}코어)"));
        L.RegSTR("Fast solve",
            ("ko-KR", "빠르게"));
        L.RegSTR("Tip fast solve",
            ("ko-KR", "충돌 엔진에서만 씁니다. 몇 배 빨라지는 대신 같은 장면을 두 번 풀면 끝이 조금씩 다릅니다 — 개체 몇 개가 반 칸쯤 다른 자리에 섭니다. 숫자를 견줘야 할 때는 꺼 두세요."));
        L.RegSTR("Collapse fast solve",
            ("ko-KR", "빠른 풀이로 계산했습니다 — 다시 돌리면 조금 달라집니다"));
        L.RegSTR("Solving title",
            ("ko-KR", "계산 중"));
        L.RegSTR("Solving bodies",
            ("ko-KR", "강체 {0}개 · {1}%"));
        L.RegSTR("Solving hint",
            ("ko-KR", "Esc 나 멈춤을 누르면 중간에 끝냅니다 — 거기까지 푼 것은 그대로 씁니다."));
        L.RegSTR("Solving stopping",
            ("ko-KR", "멈추는 중…"));
        L.RegSTR("Sequence count estimate",
            ("ko-KR", "약 {0}장 (지난번 움직임 {1}초 기준)"));
        L.RegSTR("Sequence count unknown",
            ("ko-KR", "장수는 움직임 길이에 따라 정해집니다 (최대 {0}장)."));
        L.RegSTR("Simulate progress",
            ("ko-KR", "강체 {0}개 계산 중… {1}%"));
        L.RegSTR("Simulate stopped",
            ("ko-KR", "멈췄습니다 — 나머지 움직임은 풀지 않았습니다"));
        L.RegSTR("Sequence progress",
            ("ko-KR", "이미지 저장 중 {0} / {1}…"));
        L.RegSTR("Sequence saved",
            ("ko-KR", "이미지 {0}장을 {1} 에 저장했습니다"));
        L.RegSTR("Sequence stopped",
            ("ko-KR", "멈췄습니다 — 이미지 {0}장을 {1} 에 남겼습니다"));
        L.RegSTR("Sequence not supported",
            ("ko-KR", "이 플랫폼에서는 이미지 파일을 쓸 수 없습니다 — 그리기 라이브러리를 지원하지 않습니다."));
        L.RegSTR("Button browse",
            ("ko-KR", "찾아보기…"));
        L.RegSTR("Button save",
            ("ko-KR", "저장"));
        L.RegSTR("Button cancel",
            ("ko-KR", "취소"));
        L.RegSTR("Tip show labels",
            ("ko-KR", "개체가 많아 겹칠 때 판정 라벨을 끕니다. 무게중심·중력선·지지 다각형은 남습니다."));
        L.RegSTR("Friction table title",
            ("ko-KR", "재질 마찰표"));
        // The default friction 0.4 appears only in this text. It has to be edited by hand if the
        // built-in default elsewhere differs.
        L.RegSTR("Friction table note",
            ("ko-KR", "재질 이름별 정지 마찰 계수입니다. 개체는 Material 사용자 텍스트로 이 값을 찾고, 모든 모델이 함께 씁니다. 값을 비워 두면 기본값 0.4 를 씁니다."));
        L.RegSTR("Tip friction table",
            ("ko-KR", "재질 이름마다의 정지 마찰 계수를 고칩니다. 모든 모델이 함께 씁니다."));
        L.RegSTR("Button defaults",
            ("ko-KR", "기본값"));
        L.RegSTR("Friction table reset ask",
            ("ko-KR", "내장 기본값으로 되돌릴까요? 직접 더한 재질은 그대로 둡니다."));
        // {0} is the material name and {1} the rejected entry in literal quotes. The range "0 에서
        // 10" is fixed text, not read from any limit.
        L.RegSTR("Friction table bad value",
            ("ko-KR", "{0} 의 마찰 계수 \"{1}\" 를 읽을 수 없습니다. 0 에서 10 사이의 숫자를 넣으세요."));
        L.RegSTR("Friction table save failed",
            ("ko-KR", "마찰표를 {0} 에 쓰지 못했습니다."));
        L.RegSTR("Button add",
            ("ko-KR", "추가"));
        L.RegSTR("Button remove",
            ("ko-KR", "제거"));
        L.RegSTR("Button clear",
            ("ko-KR", "비우기"));
        L.RegSTR("Button analyze",
            ("ko-KR", "해석"));
        L.RegSTR("Button simulate",
            ("ko-KR", "시뮬레이트"));
        L.RegSTR("Button stop",
            ("ko-KR", "멈춤"));
        L.RegSTR("Tip stop",
            ("ko-KR", "재생을 멈추고 마지막 자세로 건너뜁니다. Esc 로도 됩니다."));
        // ---- animation -------------------------------------------------------------------
        L.RegSTR("Collapse still moving",
            ("ko-KR", "{0}초 상한에서 끊겼습니다 — 구르는 개체는 스스로 멈추지 않습니다"));
        L.RegSTR("Collapse sustained",
            ("ko-KR", "지속 하중이라 힘이 끝까지 작용합니다 — 계속 빨라지므로 멀리 갈수록 세게 부딪힙니다. 밀고 놓으려면 지속 하중을 끄세요."));
        // {0} counts the bodies that overlap at the start. The text points users to the "고정"
        // check, the same word registered under "Column fixed".
        L.RegSTR("Collapse concave",
            ("ko-KR", "강체 {0}개가 시작부터 서로 파고들어 있습니다 — 충돌은 볼록 껍질로 계산되므로 계단처럼 오목한 지지물은 그 위에 선 것을 삼킵니다. 움직이지 않는 지지물은 고정에 체크하세요."));
        L.RegSTR("Collapse fixed",
            ("ko-KR", "고정으로 표시한 {0}개는 움직이지 않습니다 — 부딪힌 것은 거기서 멈춥니다"));
    }
}
