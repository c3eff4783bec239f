// 简体中文 / zh-CN translation catalog.

using ZensaVan.Localization;

namespace galvaVex.Physics.Localization;

/// <summary>
/// Fills a Localizer with Simplified Chinese text for the messages, labels, tooltips and option
/// names of a balance and collapse analysis. One static method does all the work. Each call hands
/// the Localizer an English key and a tuple that tags the translated text with the "zh-CN" culture.
/// The class keeps no state, so the only ordering rule is that Register must run on a Localizer
/// before zh-CN lookups are expected to find these entries. Many entries carry numbered {n}
/// placeholders that the caller fills, so their indices are part of the contract with the calling
/// code.
/// </summary>
internal static class StringsZhCn
{
    /// <summary>
    /// Registers entries one call at a time in a straight sequence, with no branching. The
    /// Localizer passed in is the only object touched, and nothing is returned. Calling it twice on
    /// the same Localizer repeats every RegSTR call, with whatever effect RegSTR gives a repeated
    /// key.
    /// </summary>
    public static void Register(Localizer L)
    {
        // The first argument is the lookup key, not displayed text; here it is an English phrase,
        // while later keys such as "Button edit" are short identifiers. Only the second element of
        // the tuple is shown to zh-CN users. The "zh-CN" tag must be spelled the same on every
        // line, or that entry is filed under a different culture.
        L.RegSTR("Select solid objects to analyze balance", ("zh-CN", "选择要分析平衡的实体物件"));
        // The key has no placeholder, but the translation holds {0}, the count of objects that are
        // not closed solids. Indices in braces follow .NET composite formatting. If these strings
        // are filled with string.Format, an index at or beyond the number of supplied arguments
        // throws FormatException, while an unused index is simply ignored.
        L.RegSTR("Invalid objects selected", ("zh-CN", "有 {0} 个物件不是闭合实体。已将它们选取 — 请修正后重新执行。"));
        L.RegSTR("Nothing to analyze", ("zh-CN", "没有可分析的对象。"));
        L.RegSTR("Mass is zero", ("zh-CN", "总质量为 0 — 无法定义质心。"));
        // Uses six placeholders, {0} through {5}: the body count, ground, split mode, accuracy,
        // contact tolerance and elapsed milliseconds, in the order the text labels them. A
        // translation may reorder the markers freely because the index, not the position, selects
        // the argument.
        L.RegSTR("Analysis header", ("zh-CN", "--- BalanceSim: 刚体 {0} 个   地面={1}  分割={2}  精度={3}  接触公差={4}   ({5} ms)"));
        L.RegSTR("Body header", ("zh-CN", "[刚体 {0}/{1}]  最上层群组: {2}   零件: {3}"));
        L.RegSTR("Verdict line", ("zh-CN", "  {0}   倾覆角: {1}°   余量: {2}"));
        // These verdict words, and SUPPORTED and UNDEFINED further down, are registered under
        // upper-case English keys, while the fixed verdict uses the lower-case key "verdict
        // fixed". Each is matched only by its exact spelling.
        L.RegSTR("STABLE", ("zh-CN", "稳定"));
        L.RegSTR("MARGINAL", ("zh-CN", "临界"));
        L.RegSTR("UNSTABLE", ("zh-CN", "不稳定"));
        L.RegSTR("ROLLING", ("zh-CN", "滚动"));
        L.RegSTR("SUPPORTED", ("zh-CN", "被支撑"));
        L.RegSTR("Compact supported", ("zh-CN", "  搁在另一刚体上 — 以地面为基准的数值不适用"));
        L.RegSTR("Show labels", ("zh-CN", "显示标签"));
        L.RegSTR("Button edit", ("zh-CN", "编辑"));
        L.RegSTR("Show support", ("zh-CN", "支承面"));
        L.RegSTR("Tip show support", ("zh-CN", "显示支承多边形与临界倾覆轴。"));
        L.RegSTR("Show center", ("zh-CN", "重心"));
        L.RegSTR("Tip show center", ("zh-CN", "显示重心、重力线及其落点。"));
        L.RegSTR("Show force", ("zh-CN", "荷载"));
        L.RegSTR("Tip show force", ("zh-CN", "显示荷载箭头、该荷载会绕其倾覆的轴，以及安全系数。"));
        // The text ends with a single ellipsis character, while the "Menu set density" and "Menu
        // set friction" entries use three ASCII dots. Both are ordinary characters inside the
        // string and need no escaping.
        L.RegSTR("Button sequence", ("zh-CN", "保存图片…"));
        L.RegSTR("Tip sequence", ("zh-CN", "把运动保存为编号图片，按视口当前显示模式截取。只想要对象时请先关闭显示项。"));
        L.RegSTR("Sequence title", ("zh-CN", "保存序列图"));
        L.RegSTR("Sequence folder", ("zh-CN", "文件夹"));
        L.RegSTR("Sequence prefix", ("zh-CN", "文件名前缀"));
        L.RegSTR("Sequence format", ("zh-CN", "格式"));
        L.RegSTR("Sequence fps", ("zh-CN", "每秒帧数"));
        // {0} is an image count and {1} a duration in seconds. The capped, estimate and unknown
        // variants that follow reuse {0} for a count but give {1} or {0} different meanings, so
        // each string must be checked on its own.
        L.RegSTR("Sequence count", ("zh-CN", "{0} 张（运动 {1} 秒）"));
        L.RegSTR("Sequence count capped", ("zh-CN", "{0} 张 — 只保存前 {1} 张"));
        L.RegSTR("Sequence transparent", ("zh-CN", "透明背景"));
        L.RegSTR("Tip sequence transparent", ("zh-CN", "仅 PNG — JPEG 没有 alpha 通道。开启时不绘制网格和坐标轴。"));
        L.RegSTR("Sequence needs folder", ("zh-CN", "请先选择文件夹。"));
        L.RegSTR("Solve elapsed", ("zh-CN", "计算用时 {0} 秒（{1} 核）"));
        // "Fast solve" and "accuracy Fast" translate to the same word, as do "exact" and "accuracy
        // Exact", and "Column fixed" and "verdict fixed". They remain separate entries because
        // their keys differ, so editing one leaves the other unchanged.
        L.RegSTR("Fast solve", ("zh-CN", "快速"));
        L.RegSTR("Tip fast solve", ("zh-CN", "仅用于碰撞引擎。速度快数倍，但同一场景计算两次结果会略有不同 — 少数物体会偏离约半个盒子。需要比较数值时请关闭。"));
        L.RegSTR("Collapse fast solve", ("zh-CN", "以快速模式计算 — 再次运行会略有不同"));
        L.RegSTR("Solving title", ("zh-CN", "正在计算"));
        L.RegSTR("Solving bodies", ("zh-CN", "{0} 个刚体 · {1}%"));
        L.RegSTR("Solving hint", ("zh-CN", "按 Esc 或停止可提前结束 — 已算出的部分会保留。"));
        L.RegSTR("Solving stopping", ("zh-CN", "正在停止…"));
        L.RegSTR("Sequence count estimate", ("zh-CN", "约 {0} 张（上次运动为 {1} 秒）"));
        L.RegSTR("Sequence count unknown", ("zh-CN", "张数取决于运动时长（最多 {0} 张）。"));
        L.RegSTR("Simulate progress", ("zh-CN", "正在计算 {0} 个刚体… {1}%"));
        L.RegSTR("Simulate stopped", ("zh-CN", "已停止 — 其余运动未计算"));
        L.RegSTR("Sequence progress", ("zh-CN", "正在保存第 {0} / {1} 张…"));
        L.RegSTR("Sequence saved", ("zh-CN", "已保存 {0} 张图片到 {1}"));
        L.RegSTR("Sequence stopped", ("zh-CN", "已停止 — 已保留 {0} 张图片于 {1}"));
        L.RegSTR("Sequence not supported", ("zh-CN", "此平台无法写入图片文件 — 绘图库不可用。"));
        L.RegSTR("Button browse", ("zh-CN", "浏览…"));
        L.RegSTR("Button save", ("zh-CN", "保存"));
        L.RegSTR("Button cancel", ("zh-CN", "取消"));
        L.RegSTR("Tip show labels", ("zh-CN", "刚体较多相互遮挡时关闭判定标签。重心、重力线和支承多边形仍会显示。"));
        L.RegSTR("Compact rolling", ("zh-CN", "  滚动形状 — 接触点会移动，没有倾覆角   支承 {0} ({1})"));
        L.RegSTR("Rolling motion", ("zh-CN", "  不是倾倒而是滚动 — 接触点一直在移动"));
        L.RegSTR("UNDEFINED", ("zh-CN", "无法判定"));
        // {2} is followed by a literal ^2, and the mass report below uses the same pattern with ^3
        // for volume. The caret is plain text and is not part of any format syntax.
        L.RegSTR("Support report", ("zh-CN", "  支撑: {0}   面积 {1} {2}^2   接触点 {3} 个"));
        // Five placeholders, {0} to {4}, for weight, tipping force, its height, sliding force and
        // the a/g ratio. The N units are fixed in the text, so the arguments are expected as bare
        // numbers.
        L.RegSTR("Force report", ("zh-CN", "  重量 {0} N   倾覆力 {1} N (作用高度 {2})   滑动力 {3} N   a/g {4}"));
        L.RegSTR("Mass report", ("zh-CN", "  质量 {0} g   体积 {1} {2}^3"));
        L.RegSTR("Center of mass report", ("zh-CN", "  质心 {0}, {1}, {2}"));
        L.RegSTR("Mass source report", ("zh-CN", "  质量为{0}，计算途径: {1}"));
        L.RegSTR("exact", ("zh-CN", "精确"));
        L.RegSTR("approximate", ("zh-CN", "近似"));
        L.RegSTR("Default density used", ("zh-CN", "有 {0} 个零件没有 Density 使用者文字 — 已套用预设值 {1} g/cc。"));
        L.RegSTR("Balance form title", ("zh-CN", "平衡模拟"));
        L.RegSTR("Section objects", ("zh-CN", "物件"));
        L.RegSTR("Section options", ("zh-CN", "选项"));
        L.RegSTR("Section force", ("zh-CN", "外力"));
        L.RegSTR("Section result", ("zh-CN", "结果"));
        L.RegSTR("Column layer", ("zh-CN", "图层"));
        L.RegSTR("Column name", ("zh-CN", "名称"));
        L.RegSTR("Column material", ("zh-CN", "材质"));
        L.RegSTR("Button add objects", ("zh-CN", "添加物件"));
        L.RegSTR("Tip add objects", ("zh-CN", "将要分析的物件加入列表。若视图中已有选取则使用该选取，否则提示选取。"));
        L.RegSTR("Tip friction table", ("zh-CN", "编辑各材质名称的静摩擦系数。所有模型共用。"));
        L.RegSTR("Button defaults", ("zh-CN", "默认值"));
        L.RegSTR("Friction table title", ("zh-CN", "材质摩擦表"));
        // The default friction of 0.4 appears only as text here, and the "Friction table bad
        // value" entry states the 0-to-10 range the same way. If those values change elsewhere,
        // these messages keep showing the old numbers until they are edited too.
        L.RegSTR("Friction table note", ("zh-CN", "按材质名称的静摩擦系数。物件通过 Material 使用者文字找到此值，所有模型共用。留空则使用默认值 0.4。"));
        L.RegSTR("Friction table reset ask", ("zh-CN", "恢复内置数值？您自行添加的材质会保留。"));
        // Each \" is a C# escape for a literal double quote around {1}. The string literal still
        // ends at the final unescaped quote.
        L.RegSTR("Friction table bad value", ("zh-CN", "{0} 的摩擦系数 \"{1}\" 无法读取。请输入 0 到 10 之间的数字。"));
        L.RegSTR("Friction table save failed", ("zh-CN", "无法将摩擦表写入 {0}。"));
        L.RegSTR("Button add", ("zh-CN", "加入"));
        L.RegSTR("Button remove", ("zh-CN", "移除"));
        L.RegSTR("Button clear", ("zh-CN", "清空"));
        L.RegSTR("Button analyze", ("zh-CN", "分析"));
        L.RegSTR("Button simulate", ("zh-CN", "模拟"));
        L.RegSTR("Button stop", ("zh-CN", "停止"));
        L.RegSTR("Tip stop", ("zh-CN", "停止播放并跳到最终姿态。按 Esc 也一样。"));
        L.RegSTR("Collapse still moving", ("zh-CN", "到 {0} 秒上限时仍在运动 — 滚动的刚体不会自行停下"));
        L.RegSTR("Collapse sustained", ("zh-CN", "载荷持续作用，所以会一直加速 — 走得越远撞得越狠。若要推一下就放手，请取消勾选持续载荷。"));
        L.RegSTR("Collapse concave", ("zh-CN", "{0} 个刚体一开始就相互嵌入 — 碰撞按凸包计算，因此像楼梯这样的凹形支撑会吞掉立在上面的物体。把不动的支撑勾选为固定。"));
        L.RegSTR("Collapse fixed", ("zh-CN", "{0} 个刚体标记为固定 — 它们不会移动，撞上去的就停在那里"));
        L.RegSTR("Button close", ("zh-CN", "关闭"));
        L.RegSTR("Label accuracy", ("zh-CN", "精度"));
        L.RegSTR("Label ground", ("zh-CN", "地面"));
        L.RegSTR("Label bodies", ("zh-CN", "刚体分割"));
        L.RegSTR("Label push height", ("zh-CN", "施力高度"));
        L.RegSTR("Label force newton", ("zh-CN", "力 (N)"));
        L.RegSTR("Live update", ("zh-CN", "物件移动时自动重新分析"));
        L.RegSTR("Select objects to add", ("zh-CN", "选择要加入的物件"));
        L.RegSTR("Missing object", ("zh-CN", "(已删除)"));
        L.RegSTR("Summary line", ("zh-CN", "刚体 {0} 个   {1}   ({2} ms)"));
        L.RegSTR("Form body line", ("zh-CN", "{0}   质量 {1} g"));
        L.RegSTR("Pick the force application point", ("zh-CN", "请指定施力点"));
        L.RegSTR("Pick the force direction", ("zh-CN", "请指定施力方向"));
        L.RegSTR("Force never fails", ("zh-CN", "在这个方向上，无论力多大都不会倾覆、滑动或抬起。"));
        // Three placeholders, for the tipping, sliding and lifting factors. The quoted ∞ is
        // literal text that tells users what that symbol means when it fills one of the factor
        // slots.
        L.RegSTR("Force factors", ("zh-CN", "  荷载可放大到几倍才发生:  倾覆 x{0}   滑动 x{1}   抬起 x{2}   (\"∞\" 表示不会发生)"));
        L.RegSTR("Zero friction", ("zh-CN", "摩擦系数为 0 — 只要有水平分量就会滑动。请设定摩擦系数。"));
        L.RegSTR("Column mass", ("zh-CN", "质量"));
        L.RegSTR("Column force", ("zh-CN", "荷载"));
        L.RegSTR("Column point", ("zh-CN", "作用点"));
        L.RegSTR("Column direction", ("zh-CN", "方向"));
        L.RegSTR("Column newton", ("zh-CN", "N"));
        L.RegSTR("Sustained load", ("zh-CN", "开始倾斜后荷载持续作用 (关闭 = 推一下就放手)"));
        L.RegSTR("Button reset", ("zh-CN", "复原"));
        L.RegSTR("Summary with load", ("zh-CN", "刚体 {0} 个   自重: {1}   含荷载: {2}   ({3} ms)"));
        L.RegSTR("HOLD holds", ("zh-CN", "撑住"));
        L.RegSTR("HOLD fails", ("zh-CN", "破坏"));
        L.RegSTR("mode tip", ("zh-CN", "倾覆"));
        L.RegSTR("mode slide", ("zh-CN", "滑动"));
        L.RegSTR("mode lift", ("zh-CN", "抬起"));
        L.RegSTR("mode none", ("zh-CN", "无"));
        L.RegSTR("Cannot settle", ("zh-CN", "找不到这个刚体的稳定姿态。"));
        L.RegSTR("Settle did not converge", ("zh-CN", "倾倒 {0} 次后仍未静止。曲面物体原理上可能永远不会停下。"));
        L.RegSTR("Load lifts or slides", ("zh-CN", "外力使物体抬起或滑动 — 准静态旋转模型无法追踪。请减小力或检查临界值。"));
        L.RegSTR("Balanced on edge", ("zh-CN", "质心正好位于接触点上方 — 中性平衡，没有倾倒方向。"));
        L.RegSTR("Already resting", ("zh-CN", "  已经是稳定姿态 — 不需要旋转。"));
        L.RegSTR("Settled", ("zh-CN", "  倾倒 {0} 次后稳定，总旋转 {1}°。"));
        L.RegSTR("Dropped to ground", ("zh-CN", "  已下降 {0} 至共同地面。"));
        L.RegSTR("accuracy Exact", ("zh-CN", "精确"));
        L.RegSTR("accuracy Fast", ("zh-CN", "快速"));
        // Keys from here through the hull entries pair a lower-case prefix with a capitalized
        // option name, for example ground Auto, bodies ByTopGroup, physics Engine and hull
        // Polygon. Each whole key, including that capitalization, is registered exactly as
        // written, so any lookup must use the identical string.
        L.RegSTR("ground Auto", ("zh-CN", "自动"));
        L.RegSTR("ground World", ("zh-CN", "世界 XY"));
        L.RegSTR("ground CPlane", ("zh-CN", "工作平面"));
        L.RegSTR("bodies AllAsOne", ("zh-CN", "全部视为一个"));
        L.RegSTR("bodies ByTopGroup", ("zh-CN", "依群组"));
        L.RegSTR("bodies ByProximity", ("zh-CN", "依邻近"));
        L.RegSTR("bodies Separate", ("zh-CN", "按对象"));
        L.RegSTR("Label physics", ("zh-CN", "物理"));
        L.RegSTR("physics Auto", ("zh-CN", "自动"));
        L.RegSTR("physics Tipping", ("zh-CN", "倾覆积分"));
        L.RegSTR("physics Settle", ("zh-CN", "放置（无惯性）"));
        L.RegSTR("physics Engine", ("zh-CN", "碰撞引擎"));
        L.RegSTR("Tip physics", ("zh-CN", "自动仅在刚体可能相撞时使用碰撞引擎，否则用倾覆积分。放置舍弃惯性并停在第一个稳定姿态 — 这是建模辅助，不考虑其他刚体。"));
        L.RegSTR("hull Polygon", ("zh-CN", "面"));
        L.RegSTR("hull Segment", ("zh-CN", "线"));
        L.RegSTR("hull Point", ("zh-CN", "点"));
        L.RegSTR("hull Empty", ("zh-CN", "无"));
        L.RegSTR("Tip accuracy", ("zh-CN", "精确：积分实体。快速：使用渲染网格 — 快得多，体积误差约 0.1%。判定相同。"));
        L.RegSTR("Tip ground", ("zh-CN", "物体所站的平面。自动：通过选集的最低点。"));
        L.RegSTR("Tip ground level", ("zh-CN", "地面平面的高度（模型单位）。仅用于 World XY 和 CPlane。"));
        L.RegSTR("Tip bodies", ("zh-CN", "如何把选集分成刚体 — 全部为一 / 按群组 / 按邻近合并 / 按对象。倒塌模拟必须按对象。"));
        L.RegSTR("Tip push height", ("zh-CN", "施加所报倾覆力的高度。0 表示重心高度。不会移动已添加的荷载。"));
        // The 9.81 N per kgf in this tip is standard gravity rounded to two decimals. It is
        // display text only, and this catalog performs no conversion.
        L.RegSTR("Tip force newton", ("zh-CN", "指定给下一个新增荷载的大小 (N)。1 kgf 约为 9.81 N。"));
        L.RegSTR("Tip speed", ("zh-CN", "播放速度。物理已在开始时一次算完，因此这只改变观看的快慢。"));
        L.RegSTR("Tip marginal angle", ("zh-CN", "倾覆角小于此值时报告为 MARGINAL 而非 STABLE。"));
        L.RegSTR("Column density", ("zh-CN", "密度"));
        L.RegSTR("Column friction", ("zh-CN", "摩擦"));
        L.RegSTR("Column fixed", ("zh-CN", "固定"));
        L.RegSTR("verdict fixed", ("zh-CN", "固定"));
        L.RegSTR("Menu apply to", ("zh-CN", "应用于选中的 {0} 个物件。留空则使用文档中的值。"));
        L.RegSTR("Menu set density", ("zh-CN", "设置密度..."));
        L.RegSTR("Menu set friction", ("zh-CN", "设置摩擦..."));
        L.RegSTR("Menu fixed off", ("zh-CN", "取消固定"));
        L.RegSTR("Menu fixed on", ("zh-CN", "标记为固定"));
        L.RegSTR("value overridden", ("zh-CN", "已修改"));
        L.RegSTR("density default", ("zh-CN", "预设值"));
        L.RegSTR("density inherited", ("zh-CN", "继承自上级块"));
        L.RegSTR("Tip density column", ("zh-CN", "从 Density 用户文本或材质名读取的 g/cc。两者都没有时假设 1.0。密度和摩擦可在此编辑 — 修改随本次分析保存在文件中，不会写入物件属性。"));
        L.RegSTR("Tip list grip", ("zh-CN", "拖动以调整物件列表的高度。"));
        L.RegSTR("Tip simulate", ("zh-CN", "含惯性 — 落地时保留速度，可能继续翻滚。"));
        L.RegSTR("Tip reset", ("zh-CN", "恢复原状，含荷载作用点。"));
        L.RegSTR("Tip analyze", ("zh-CN", "重新分析。更改工作平面、单位、公差或材料表后请按此。"));
        L.RegSTR("Analyzing", ("zh-CN", "正在分析…"));
        L.RegSTR("Progress mass", ("zh-CN", "正在计算质量"));
        L.RegSTR("Progress contact", ("zh-CN", "正在计算接触与稳定性"));
        L.RegSTR("Compact body", ("zh-CN", "  倾斜 {0}° 就会倒   余量 {1}   支撑 {2} ({3})"));
        L.RegSTR("Compact load", ("zh-CN", "  荷载 {0} 个，{1} N → {2}"));
        // Four placeholders: {0} is a motion outcome, {1} seconds, {2} degrees and {3} the impact
        // count. The collapse line that follows instead uses {0} for colliding bodies, {1} for
        // moving bodies and {2} for seconds.
        L.RegSTR("Compact motion", ("zh-CN", "  {0} · {1} 秒 · {2}° · 撞击 {3} 次"));
        L.RegSTR("Compact collapse", ("zh-CN", "  倒塌 — {0} 个刚体相互碰撞，{1} 个移动，{2} 秒"));
        L.RegSTR("Label ground level", ("zh-CN", "地面 Z"));
        L.RegSTR("Label marginal angle", ("zh-CN", "临界角"));
        L.RegSTR("Section animation", ("zh-CN", "运动 (模拟)"));
        L.RegSTR("Label speed", ("zh-CN", "播放速度"));
        L.RegSTR("Show animation", ("zh-CN", "显示运动 (关闭 = 直接跳到最终姿态)"));
        L.RegSTR("Animation outcome", ("zh-CN", "倾覆: {0}"));
        L.RegSTR("outcome overturned", ("zh-CN", "以其他姿态停下"));
        L.RegSTR("outcome returned", ("zh-CN", "倾斜后又回复"));
        L.RegSTR("outcome still moving", ("zh-CN", "模拟结束时仍在运动"));
        L.RegSTR("outcome aborted", ("zh-CN", "已中止 — 超出此模型能追踪的范围"));
        L.RegSTR("outcome did not start", ("zh-CN", "不会倾覆"));
        L.RegSTR("Cannot animate", ("zh-CN", "无法为这个刚体制作动画。"));
        L.RegSTR("Will not tip", ("zh-CN", "静力上稳定且没有外力推动 — 请加入荷载或先将其倾斜。"));
        // {0} is a height or distance placed before the Chinese word for above. The impact and
        // time-limit messages just below use their own {0} for a count and for seconds
        // respectively.
        L.RegSTR("Dropped before animating", ("zh-CN", "物体浮在地面上方 {0} — 已在动画前放下 (本模型不处理自由落体)。"));
        L.RegSTR("Too many impacts", ("zh-CN", "撞击超过 {0} 次 — 物体仍在翻滚。"));
        L.RegSTR("Animation stalled", ("zh-CN", "旋转无法继续推进 — 接触已退化。"));
        L.RegSTR("Animation time limit", ("zh-CN", "已达 {0} 秒上限，物体仍在运动。"));
        L.RegSTR("Cannot judge without contact", ("zh-CN", "没有接触 — 无法判定稳定性。"));
        L.RegSTR("Center of mass at or below ground", ("zh-CN", "质心位于地面或其下方 — 无法定义倾覆角。"));
        L.RegSTR("Point contact verdict", ("zh-CN", "点接触 — 没有支撑面积，任何扰动都会使其倾覆。"));
        L.RegSTR("Line contact verdict", ("zh-CN", "线接触 — 可绕该直线自由倾覆。"));
        L.RegSTR("Slides before tipping", ("zh-CN", "滑动先于倾覆: 滑动需要 {0} N，倾覆需要 {1} N。"));
        L.RegSTR("Group members auto included", ("zh-CN", "为使每个群组保持为一个刚体，已纳入 {0} 个未选取的群组成员。"));
        L.RegSTR("Hidden or locked members included", ("zh-CN", "其中 {0} 个为隐藏或锁定物件 — 其质量已计入。"));
        L.RegSTR("Partial group selection", ("zh-CN", "有 {0} 个群组只被部分选取。刚体可能不完整。"));
        L.RegSTR("Ambiguous group membership", ("zh-CN", "有 {0} 个物件属于互相重叠的群组 — 无法确定最上层群组。"));
        L.RegSTR("Below ground plane", ("zh-CN", "有部分几何低于地面 {0}。"));
        L.RegSTR("No contact found", ("zh-CN", "在 {0} 范围内找不到接触点。请检查地面。"));
        // {0} sits directly against the preceding character with no space, because Chinese text
        // uses none. Edits here should keep that spacing rather than copy an English layout.
        L.RegSTR("Degenerate contact", ("zh-CN", "接触为{0} — 在刚体假设下静力不稳定。弹性变形造成的接触扩大不在本分析范围内。"));
        L.RegSTR("Tolerance induced support", ("zh-CN", "支撑面积仅来自 {0} 范围内的曲面 — 真实接触是点或线。稳定性被高估。"));
        L.RegSTR("Brep is not a closed solid", ("zh-CN", "物件不是闭合实体。开放曲面会得出看似合理但错误的体积。"));
        L.RegSTR("Extrusion is not a closed solid", ("zh-CN", "挤出物件没有封盖。开放的挤出会得出错误的体积。"));
        L.RegSTR("Mesh is not closed", ("zh-CN", "网格不是闭合的。"));
        L.RegSTR("SubD is not a closed solid", ("zh-CN", "SubD 不是闭合实体。"));
        L.RegSTR("SubD to mesh conversion failed", ("zh-CN", "无法将 SubD 转换为网格。"));
        L.RegSTR("Unsupported geometry type", ("zh-CN", "不支持的几何类型: {0}"));
        L.RegSTR("Volume is zero or negative", ("zh-CN", "体积为 0 或负值 ({0})。"));
        L.RegSTR("Transform failed", ("zh-CN", "几何变换失败。"));
        L.RegSTR("Mass computation failed", ("zh-CN", "质量计算失败。"));
        // {0} only displays the nesting limit in the message. Nothing in this catalog checks or
        // enforces that limit.
        L.RegSTR("Block nesting too deep", ("zh-CN", "块嵌套超过 {0} 层。可能是循环定义。"));
        L.RegSTR("Block definition missing", ("zh-CN", "找不到块定义。"));
        // Like the friction message, the {0} here is wrapped in escaped quotes so the unreadable
        // user text appears quoted. This is the final registration, and the method returns once it
        // completes.
        L.RegSTR("Density value unreadable", ("zh-CN", "Density 使用者文字 \"{0}\" 无法读为正数，改用预设值。"));
    }
}
