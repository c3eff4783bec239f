/*
 * Registers Traditional Chinese display text for a balance and collapse analysis tool, one entry
 * per call, under English phrase keys. Its only method, Register, takes a Localizer and, in source
 * order, passes each key to L.RegSTR together with a tuple. The tuple pairs the culture tag
 * "zh-TW" with the translated text. The class keeps no state and returns nothing; all of its work
 * happens during that one Register call. Many texts carry numbered slots such as {0} and {1}, so
 * the slot numbers and their count are part of each entry's meaning, not just its wording.
 */
using ZensaVan.Localization;

namespace galvaVex.Physics.Localization;

// BalanceSim — Traditional Chinese (zh-TW) strings
internal static class StringsZhTw
{
    /// <summary>
    /// Every statement below is a separate RegSTR call with a literal key and a literal ("zh-TW",
    /// text) tuple. Entries can therefore be added, removed or reordered without affecting one
    /// another within this method. A misspelt key still registers, and this method raises no error
    /// for it, so keys have to be checked by eye against the code that uses them.
    /// </summary>
    public static void Register(Localizer L)
    {
        L.RegSTR("Select solid objects to analyze balance", ("zh-TW", "選擇要分析平衡的實體物件"));
        // The key names no number, but the text has slot {0} for a count of objects. If this text
        // goes through .NET composite formatting, at least one argument must be supplied, or
        // string.Format throws a FormatException.
        L.RegSTR("Invalid objects selected", ("zh-TW", "有 {0} 個物件不是封閉實體。已將它們選取 — 請修正後重新執行。"));
        L.RegSTR("Nothing to analyze", ("zh-TW", "沒有可分析的對象。"));
        L.RegSTR("Mass is zero", ("zh-TW", "總質量為 0 — 無法定義質心。"));

        // Six slots, {0} to {5}, in .NET composite format syntax. A translation must keep every
        // index used here. Adding an index higher than the caller supplies would make
        // string.Format throw a FormatException, and dropping one silently hides that value.
        L.RegSTR("Analysis header", ("zh-TW", "--- BalanceSim: 剛體 {0} 個   地面={1}  分割={2}  精度={3}  接觸公差={4}   ({5} ms)"));
        L.RegSTR("Body header", ("zh-TW", "[剛體 {0}/{1}]  最上層群組: {2}   零件: {3}"));
        // The two leading spaces belong to the text itself, as in the other per-body report lines
        // such as Compact supported, Support report and Force report. Removing them changes how
        // far the printed line is indented.
        L.RegSTR("Verdict line", ("zh-TW", "  {0}   傾覆角: {1}°   餘量: {2}"));
        // The verdict words are single terms with no slots. Their keys are upper case, unlike most
        // keys in this method, and that spelling must be kept exactly.
        L.RegSTR("STABLE", ("zh-TW", "穩定"));
        L.RegSTR("MARGINAL", ("zh-TW", "臨界"));
        L.RegSTR("UNSTABLE", ("zh-TW", "不穩定"));
        L.RegSTR("ROLLING", ("zh-TW", "滾動"));
        L.RegSTR("SUPPORTED", ("zh-TW", "被支撐"));
        L.RegSTR("Compact supported", ("zh-TW", "  擱在另一剛體上 — 以地面為基準的數值不適用"));

        L.RegSTR("Show labels", ("zh-TW", "顯示標籤"));
        L.RegSTR("Button edit", ("zh-TW", "編輯"));
        L.RegSTR("Show support",        ("zh-TW", "支承面"));
        L.RegSTR("Tip show support",    ("zh-TW", "顯示支承多邊形與臨界傾覆軸。"));
        L.RegSTR("Show center", ("zh-TW", "重心"));
        L.RegSTR("Tip show center", ("zh-TW", "顯示重心、重力線及其落點。"));
        L.RegSTR("Show force", ("zh-TW", "荷載"));
        L.RegSTR("Tip show force", ("zh-TW", "顯示荷載箭頭、該荷載會繞其傾覆的軸，以及安全係數。"));
        L.RegSTR("Button sequence", ("zh-TW", "儲存圖片…"));
        L.RegSTR("Tip sequence", ("zh-TW", "把運動儲存為編號圖片，依視埠目前顯示模式擷取。只想要物件時請先關閉顯示項目。"));
        L.RegSTR("Sequence title", ("zh-TW", "儲存序列圖"));
        L.RegSTR("Sequence folder", ("zh-TW", "資料夾"));
        L.RegSTR("Sequence prefix", ("zh-TW", "檔名前綴"));
        L.RegSTR("Sequence format", ("zh-TW", "格式"));
        L.RegSTR("Sequence fps", ("zh-TW", "每秒影格數"));
        // This text uses full-width parentheses, whereas most report lines use ASCII spacing and
        // brackets. The difference lies only in the literal text and does not affect the two
        // slots, {0} for the image count and {1} for the seconds.
        L.RegSTR("Sequence count", ("zh-TW", "{0} 張（運動 {1} 秒）"));
        L.RegSTR("Sequence count capped", ("zh-TW", "{0} 張 — 只儲存前 {1} 張"));
        L.RegSTR("Sequence transparent", ("zh-TW", "透明背景"));
        L.RegSTR("Tip sequence transparent", ("zh-TW", "僅 PNG — JPEG 沒有 alpha 通道。開啟時不繪製格線和座標軸。"));
        L.RegSTR("Sequence needs folder", ("zh-TW", "請先選擇資料夾。"));
        L.RegSTR("Solve elapsed", ("zh-TW", "計算耗時 {0} 秒（{1} 核）"));
        L.RegSTR("Fast solve", ("zh-TW", "快速"));
        // The warning that two runs of the same scene differ slightly is only stated in this text.
        // Nothing in this method enforces it, checks it or ties it to a value.
        L.RegSTR("Tip fast solve", ("zh-TW", "僅用於碰撞引擎。速度快數倍，但同一場景計算兩次結果會略有不同 — 少數物體會偏離約半個盒子。需要比較數值時請關閉。"));
        L.RegSTR("Collapse fast solve", ("zh-TW", "以快速模式計算 — 再次執行會略有不同"));
        L.RegSTR("Solving title", ("zh-TW", "正在計算"));
        L.RegSTR("Solving bodies", ("zh-TW", "{0} 個剛體 · {1}%"));
        L.RegSTR("Solving hint", ("zh-TW", "按 Esc 或停止可提前結束 — 已算出的部分會保留。"));
        L.RegSTR("Solving stopping", ("zh-TW", "正在停止…"));
        // Sequence count estimate and Sequence count unknown are worded as alternatives to
        // Sequence count. The unknown form keeps just one slot, {0}, for the upper limit on the
        // number of images.
        L.RegSTR("Sequence count estimate", ("zh-TW", "約 {0} 張（上次運動為 {1} 秒）"));
        L.RegSTR("Sequence count unknown", ("zh-TW", "張數取決於運動時長（最多 {0} 張）。"));
        L.RegSTR("Simulate progress", ("zh-TW", "正在計算 {0} 個剛體… {1}%"));
        L.RegSTR("Simulate stopped", ("zh-TW", "已停止 — 其餘運動未計算"));
        L.RegSTR("Sequence progress", ("zh-TW", "正在儲存第 {0} / {1} 張…"));
        L.RegSTR("Sequence saved", ("zh-TW", "已儲存 {0} 張圖片到 {1}"));
        L.RegSTR("Sequence stopped", ("zh-TW", "已停止 — 已保留 {0} 張圖片於 {1}"));
        L.RegSTR("Sequence not supported", ("zh-TW", "此平台無法寫入圖片檔 — 繪圖程式庫不可用。"));
        L.RegSTR("Button browse", ("zh-TW", "瀏覽…"));
        L.RegSTR("Button save", ("zh-TW", "儲存"));
        L.RegSTR("Button cancel", ("zh-TW", "取消"));

        L.RegSTR("Tip show labels", ("zh-TW", "剛體較多相互遮擋時關閉判定標籤。重心、重力線和支承多邊形仍會顯示。"));
        L.RegSTR("Compact rolling", ("zh-TW", "  滾動形狀 — 接觸點會移動，沒有傾覆角   支承 {0} ({1})"));
        L.RegSTR("Rolling motion", ("zh-TW", "  不是傾倒而是滾動 — 接觸點一直在移動"));
        L.RegSTR("UNDEFINED", ("zh-TW", "無法判定"));
        // Slot {2} is followed by a literal ^2, so whatever fills it is shown as a unit with a
        // squared suffix, for example an area in some unit squared. Mass report does the same with
        // ^3 for volume.
        L.RegSTR("Support report", ("zh-TW", "  支撐: {0}   面積 {1} {2}^2   接觸點 {3} 個"));
        L.RegSTR("Force report", ("zh-TW", "  重量 {0} N   傾覆力 {1} N (作用高度 {2})   滑動力 {3} N   a/g {4}"));
        L.RegSTR("Mass report", ("zh-TW", "  質量 {0} g   體積 {1} {2}^3"));
        L.RegSTR("Center of mass report", ("zh-TW", "  質心 {0}, {1}, {2}"));
        // No space separates 質量為 from {0}. The sentence therefore reads correctly only if the
        // inserted value is a Chinese word with no padding, such as the short exact and
        // approximate texts registered next.
        L.RegSTR("Mass source report", ("zh-TW", "  質量為{0}，計算途徑: {1}"));
        L.RegSTR("exact", ("zh-TW", "精確"));
        L.RegSTR("approximate", ("zh-TW", "近似"));
        // Density is written here as the literal name of the user text, and the unit g/cc is fixed
        // in the text. Only the count {0} and the applied default value {1} vary.
        L.RegSTR("Default density used", ("zh-TW", "有 {0} 個零件沒有 Density 使用者文字 — 已套用預設值 {1} g/cc。"));

        // Interactive form
        L.RegSTR("Balance form title", ("zh-TW", "平衡模擬"));
        L.RegSTR("Section objects", ("zh-TW", "物件"));
        L.RegSTR("Section options", ("zh-TW", "選項"));
        L.RegSTR("Section force", ("zh-TW", "外力"));
        L.RegSTR("Section result", ("zh-TW", "結果"));
        L.RegSTR("Column layer", ("zh-TW", "圖層"));
        L.RegSTR("Column name", ("zh-TW", "名稱"));
        L.RegSTR("Column material", ("zh-TW", "材質"));
        L.RegSTR("Button add objects", ("zh-TW", "新增物件"));
        L.RegSTR("Tip add objects", ("zh-TW", "將要分析的物件加入清單。若視圖中已有選取則使用該選取，否則提示選取。"));
        L.RegSTR("Tip friction table", ("zh-TW", "編輯各材質名稱的靜摩擦係數。所有模型共用。"));
        L.RegSTR("Button defaults", ("zh-TW", "預設值"));
        L.RegSTR("Friction table title", ("zh-TW", "材質摩擦表"));
        // The default of 0.4 here and the range of 0 to 10 in Friction table bad value are plain
        // text, not read from any variable. If the numbers used elsewhere ever change, these
        // strings keep showing the old figures until they are edited by hand.
        L.RegSTR("Friction table note", ("zh-TW", "依材質名稱的靜摩擦係數。物件透過 Material 使用者文字找到此值，所有模型共用。留空則使用預設值 0.4。"));
        L.RegSTR("Friction table reset ask", ("zh-TW", "還原內建數值？您自行新增的材質會保留。"));
        // Each \" inside the literal produces a plain double quote around slot {1}, so the
        // rejected input appears quoted in the message.
        L.RegSTR("Friction table bad value", ("zh-TW", "{0} 的摩擦係數 \"{1}\" 無法讀取。請輸入 0 到 10 之間的數字。"));
        L.RegSTR("Friction table save failed", ("zh-TW", "無法將摩擦表寫入 {0}。"));
        L.RegSTR("Button add", ("zh-TW", "加入"));
        L.RegSTR("Button remove", ("zh-TW", "移除"));
        L.RegSTR("Button clear", ("zh-TW", "清空"));
        L.RegSTR("Button analyze", ("zh-TW", "分析"));
        L.RegSTR("Button simulate", ("zh-TW", "模擬"));
        L.RegSTR("Button stop", ("zh-TW", "停止"));
        L.RegSTR("Tip stop", ("zh-TW", "停止播放並跳到最終姿態。按 Esc 也一樣。"));
        L.RegSTR("Collapse still moving", ("zh-TW", "到 {0} 秒上限時仍在運動 — 滾動的剛體不會自行停下"));
        L.RegSTR("Collapse sustained", ("zh-TW", "載荷持續作用，所以會一直加速 — 走得越遠撞得越狠。若要推一下就放手，請取消勾選持續載荷。"));
        L.RegSTR("Collapse concave", ("zh-TW", "{0} 個剛體一開始就互相嵌入 — 碰撞按凸包計算，因此像樓梯這樣的凹形支撐會吞掉立在上面的物體。把不動的支撐勾選為固定。"));
        L.RegSTR("Collapse fixed", ("zh-TW", "{0} 個剛體標記為固定 — 它們不會移動，撞上去的就停在那裡"));
        L.RegSTR("Button close", ("zh-TW", "關閉"));
        L.RegSTR("Label accuracy", ("zh-TW", "精度"));
        L.RegSTR("Label ground", ("zh-TW", "地面"));
        L.RegSTR("Label bodies", ("zh-TW", "剛體分割"));
        L.RegSTR("Label push height", ("zh-TW", "施力高度"));
        L.RegSTR("Label force newton", ("zh-TW", "力 (N)"));
        L.RegSTR("Live update", ("zh-TW", "物件移動時自動重新分析"));
        L.RegSTR("Select objects to add", ("zh-TW", "選擇要加入的物件"));
        L.RegSTR("Missing object", ("zh-TW", "(已刪除)"));
        L.RegSTR("Summary line", ("zh-TW", "剛體 {0} 個   {1}   ({2} ms)"));
        L.RegSTR("Form body line", ("zh-TW", "{0}   質量 {1} g"));
        L.RegSTR("Pick the force application point", ("zh-TW", "請指定施力點"));
        L.RegSTR("Pick the force direction", ("zh-TW", "請指定施力方向"));
        L.RegSTR("Force never fails", ("zh-TW", "在這個方向上，無論力多大都不會傾覆、滑動或抬起。"));
        // Three slots for the tip, slide and lift factors, plus a literal ∞ in escaped quotes. The
        // ∞ belongs to the explanation text and is not a slot, so it must stay outside the braces.
        L.RegSTR("Force factors", ("zh-TW", "  荷載可放大到幾倍才發生:  傾覆 x{0}   滑動 x{1}   抬起 x{2}   (\"∞\" 表示不會發生)"));
        L.RegSTR("Zero friction", ("zh-TW", "摩擦係數為 0 — 只要有水平分量就會滑動。請設定摩擦係數。"));
        L.RegSTR("Column mass", ("zh-TW", "質量"));
        L.RegSTR("Column force", ("zh-TW", "荷載"));
        L.RegSTR("Column point", ("zh-TW", "作用點"));
        L.RegSTR("Column direction", ("zh-TW", "方向"));
        L.RegSTR("Column newton", ("zh-TW", "N"));
        L.RegSTR("Sustained load", ("zh-TW", "開始傾斜後荷載持續作用 (關閉 = 推一下就放手)"));
        L.RegSTR("Button reset", ("zh-TW", "復原"));
        // Four slots, in order: body count, verdict under self weight, verdict with the load, and
        // elapsed milliseconds. A translation that reorders the wording must keep each index
        // attached to the same meaning.
        L.RegSTR("Summary with load", ("zh-TW", "剛體 {0} 個   自重: {1}   含荷載: {2}   ({3} ms)"));
        L.RegSTR("HOLD holds", ("zh-TW", "撐住"));
        L.RegSTR("HOLD fails", ("zh-TW", "破壞"));
        L.RegSTR("mode tip", ("zh-TW", "傾覆"));
        L.RegSTR("mode slide", ("zh-TW", "滑動"));
        L.RegSTR("mode lift", ("zh-TW", "抬起"));
        L.RegSTR("mode none", ("zh-TW", "無"));
        L.RegSTR("Cannot settle", ("zh-TW", "找不到這個剛體的穩定姿態。"));
        L.RegSTR("Settle did not converge", ("zh-TW", "傾倒 {0} 次後仍未靜止。曲面物體原理上可能永遠不會停下。"));
        L.RegSTR("Load lifts or slides", ("zh-TW", "外力使物體抬起或滑動 — 準靜態旋轉模型無法追蹤。請減小力或檢查臨界值。"));
        L.RegSTR("Balanced on edge", ("zh-TW", "質心正好位於接觸點上方 — 中性平衡，沒有傾倒方向。"));
        L.RegSTR("Already resting", ("zh-TW", "  已經是穩定姿態 — 不需要旋轉。"));
        L.RegSTR("Settled", ("zh-TW", "  傾倒 {0} 次後穩定，總旋轉 {1}°。"));
        L.RegSTR("Dropped to ground", ("zh-TW", "  已下降 {0} 至共同地面。"));
        L.RegSTR("accuracy Exact", ("zh-TW", "精確"));
        L.RegSTR("accuracy Fast", ("zh-TW", "快速"));
        L.RegSTR("ground Auto", ("zh-TW", "自動"));
        L.RegSTR("ground World", ("zh-TW", "世界 XY"));
        L.RegSTR("ground CPlane", ("zh-TW", "工作平面"));
        L.RegSTR("bodies AllAsOne", ("zh-TW", "全部視為一個"));
        L.RegSTR("bodies ByTopGroup", ("zh-TW", "依群組"));
        L.RegSTR("bodies ByProximity", ("zh-TW", "依鄰近"));
        L.RegSTR("bodies Separate", ("zh-TW", "依物件"));
        L.RegSTR("Label physics", ("zh-TW", "物理"));
        L.RegSTR("physics Auto", ("zh-TW", "自動"));
        L.RegSTR("physics Tipping", ("zh-TW", "傾覆積分"));
        L.RegSTR("physics Settle", ("zh-TW", "放置（無慣性）"));
        L.RegSTR("physics Engine", ("zh-TW", "碰撞引擎"));
        L.RegSTR("Tip physics", ("zh-TW", "自動僅在剛體可能相撞時使用碰撞引擎，否則用傾覆積分。放置捨棄慣性並停在第一個穩定姿態 — 這是建模輔助，不考慮其他剛體。"));
        L.RegSTR("hull Polygon", ("zh-TW", "面"));
        L.RegSTR("hull Segment", ("zh-TW", "線"));
        L.RegSTR("hull Point", ("zh-TW", "點"));
        L.RegSTR("hull Empty", ("zh-TW", "無"));
        // The figure of about 0.1% volume error here, 9.81 N per kgf in Tip force newton, and the
        // assumed density of 1.0 in Tip density column are all fixed text. None of them follows
        // any value the analysis actually uses.
        L.RegSTR("Tip accuracy", ("zh-TW", "精確：積分實體。快速：使用彩現網格 — 快得多，體積誤差約 0.1%。判定相同。"));
        L.RegSTR("Tip ground", ("zh-TW", "物體所站的平面。自動：通過選集的最低點。"));
        L.RegSTR("Tip ground level", ("zh-TW", "地面平面的高度（模型單位）。僅用於 World XY 和 CPlane。"));
        L.RegSTR("Tip bodies", ("zh-TW", "如何把選集分成剛體 — 全部為一 / 依群組 / 依鄰近合併 / 依物件。倒塌模擬必須依物件。"));
        L.RegSTR("Tip push height", ("zh-TW", "施加所報傾覆力的高度。0 表示重心高度。不會移動已加入的荷載。"));
        L.RegSTR("Tip force newton", ("zh-TW", "指定給下一個新增荷載的大小 (N)。1 kgf 約為 9.81 N。"));
        L.RegSTR("Tip speed", ("zh-TW", "播放速度。物理已在開始時一次算完，因此這只改變觀看的快慢。"));
        L.RegSTR("Tip marginal angle", ("zh-TW", "傾覆角小於此值時報告為 MARGINAL 而非 STABLE。"));
        L.RegSTR("Column density", ("zh-TW", "密度"));
        L.RegSTR("Column friction", ("zh-TW", "摩擦"));
        L.RegSTR("Column fixed", ("zh-TW", "固定"));
        L.RegSTR("verdict fixed", ("zh-TW", "固定"));
        L.RegSTR("Menu apply to", ("zh-TW", "套用於選取的 {0} 個物件。留空則使用文件中的值。"));
        // Four registrations share this line as separate statements. Each one is still independent
        // and pairs one key with one zh-TW tuple, exactly like a call on its own line.
        L.RegSTR("Menu set density", ("zh-TW", "設定密度...")); L.RegSTR("Menu set friction", ("zh-TW", "設定摩擦...")); L.RegSTR("Menu fixed off", ("zh-TW", "取消固定")); L.RegSTR("Menu fixed on", ("zh-TW", "標記為固定"));
        L.RegSTR("value overridden", ("zh-TW", "已修改"));
        L.RegSTR("density default", ("zh-TW", "預設值"));
        L.RegSTR("density inherited", ("zh-TW", "繼承自上層圖塊"));
        L.RegSTR("Tip density column", ("zh-TW", "從 Density 使用者文字或材質名稱讀取的 g/cc。兩者皆無時假設 1.0。密度與摩擦可在此編輯 — 修改隨本次分析儲存在檔案中，不會寫入物件屬性。"));
        L.RegSTR("Tip list grip", ("zh-TW", "拖曳以調整物件清單的高度。"));
        L.RegSTR("Tip simulate", ("zh-TW", "含慣性 — 落地時保留速度，可能繼續翻滾。"));
        L.RegSTR("Tip reset", ("zh-TW", "恢復原狀，含荷載作用點。"));
        L.RegSTR("Tip analyze", ("zh-TW", "重新分析。變更工作平面、單位、公差或材料表後請按此。"));
        L.RegSTR("Analyzing", ("zh-TW", "正在分析…"));
        L.RegSTR("Progress mass", ("zh-TW", "正在計算質量"));
        L.RegSTR("Progress contact", ("zh-TW", "正在計算接觸與穩定性"));
        // Compact body, Compact load, Compact motion and Compact collapse each begin with two
        // spaces, like the other indented per-body lines. Compact motion separates its four slots
        // with middle dots, and Compact load puts an arrow before the outcome slot {2}.
        L.RegSTR("Compact body", ("zh-TW", "  傾斜 {0}° 就會倒   餘量 {1}   支撐 {2} ({3})"));
        L.RegSTR("Compact load", ("zh-TW", "  荷載 {0} 個，{1} N → {2}"));
        L.RegSTR("Compact motion", ("zh-TW", "  {0} · {1} 秒 · {2}° · 撞擊 {3} 次"));
        L.RegSTR("Compact collapse", ("zh-TW", "  倒塌 — {0} 個剛體相互碰撞，{1} 個移動，{2} 秒"));
        L.RegSTR("Label ground level", ("zh-TW", "地面 Z"));
        L.RegSTR("Label marginal angle", ("zh-TW", "臨界角"));
        L.RegSTR("Section animation", ("zh-TW", "運動 (模擬)"));
        L.RegSTR("Label speed", ("zh-TW", "播放速度"));
        L.RegSTR("Show animation", ("zh-TW", "顯示運動 (關閉 = 直接跳到最終姿態)"));
        L.RegSTR("Animation outcome", ("zh-TW", "傾覆: {0}"));
        L.RegSTR("outcome overturned", ("zh-TW", "以其他姿態停下"));
        L.RegSTR("outcome returned", ("zh-TW", "傾斜後又回復"));
        L.RegSTR("outcome still moving", ("zh-TW", "模擬結束時仍在運動"));
        L.RegSTR("outcome aborted", ("zh-TW", "已中止 — 超出此模型能追蹤的範圍"));
        L.RegSTR("outcome did not start", ("zh-TW", "不會傾覆"));
        L.RegSTR("Cannot animate", ("zh-TW", "無法為這個剛體製作動畫。"));
        L.RegSTR("Will not tip", ("zh-TW", "靜力上穩定且沒有外力推動 — 請加入荷載或先將其傾斜。"));
        L.RegSTR("Dropped before animating", ("zh-TW", "物體浮在地面上方 {0} — 已在動畫前放下 (本模型不處理自由落體)。"));
        L.RegSTR("Too many impacts", ("zh-TW", "撞擊超過 {0} 次 — 物體仍在翻滾。"));
        L.RegSTR("Animation stalled", ("zh-TW", "旋轉無法繼續推進 — 接觸已退化。"));
        L.RegSTR("Animation time limit", ("zh-TW", "已達 {0} 秒上限，物體仍在運動。"));

        // Reports — verdict / warnings
        L.RegSTR("Cannot judge without contact", ("zh-TW", "沒有接觸 — 無法判定穩定性。"));
        L.RegSTR("Center of mass at or below ground", ("zh-TW", "質心位於地面或其下方 — 無法定義傾覆角。"));
        L.RegSTR("Point contact verdict", ("zh-TW", "點接觸 — 沒有支撐面積，任何擾動都會使其傾覆。"));
        L.RegSTR("Line contact verdict", ("zh-TW", "線接觸 — 可繞該直線自由傾覆。"));
        L.RegSTR("Slides before tipping", ("zh-TW", "滑動先於傾覆: 滑動需要 {0} N，傾覆需要 {1} N。"));
        L.RegSTR("Group members auto included", ("zh-TW", "為使每個群組保持為一個剛體，已納入 {0} 個未選取的群組成員。"));
        L.RegSTR("Hidden or locked members included", ("zh-TW", "其中 {0} 個為隱藏或鎖定物件 — 其質量已計入。"));
        L.RegSTR("Partial group selection", ("zh-TW", "有 {0} 個群組只被部分選取。剛體可能不完整。"));
        L.RegSTR("Ambiguous group membership", ("zh-TW", "有 {0} 個物件屬於互相重疊的群組 — 無法確定最上層群組。"));
        L.RegSTR("Below ground plane", ("zh-TW", "有部分幾何低於地面 {0}。"));
        L.RegSTR("No contact found", ("zh-TW", "在 {0} 範圍內找不到接觸點。請檢查地面。"));
        // The hull shape slot {0} follows 接觸為 with no space, so the text relies on the inserted
        // value being a bare Chinese word, such as the one-character hull texts registered above.
        L.RegSTR("Degenerate contact", ("zh-TW", "接觸為{0} — 在剛體假設下靜力不穩定。彈性變形造成的接觸擴大不在本分析範圍內。"));
        L.RegSTR("Tolerance induced support", ("zh-TW", "支撐面積僅來自 {0} 範圍內的曲面 — 真實接觸是點或線。穩定性被高估。"));

        // Reports — geometry
        L.RegSTR("Brep is not a closed solid",      ("zh-TW", "物件不是封閉實體。開放曲面會得出看似合理但錯誤的體積。"));
        L.RegSTR("Extrusion is not a closed solid", ("zh-TW", "擠出物件沒有封蓋。開放的擠出會得出錯誤的體積。"));
        L.RegSTR("Mesh is not closed",              ("zh-TW", "網格不是封閉的。"));
        L.RegSTR("SubD is not a closed solid",      ("zh-TW", "SubD 不是封閉實體。"));
        L.RegSTR("SubD to mesh conversion failed",  ("zh-TW", "無法將 SubD 轉換為網格。"));
        L.RegSTR("Unsupported geometry type", ("zh-TW", "不支援的幾何類型: {0}"));
        L.RegSTR("Volume is zero or negative", ("zh-TW", "體積為 0 或負值 ({0})。"));
        L.RegSTR("Transform failed", ("zh-TW", "幾何變換失敗。"));
        L.RegSTR("Mass computation failed", ("zh-TW", "質量計算失敗。"));
        // The nesting limit is not written into the text but is supplied through {0}, so the
        // message stays correct whatever limit the caller passes.
        L.RegSTR("Block nesting too deep", ("zh-TW", "圖塊嵌套超過 {0} 層。可能是循環定義。"));
        L.RegSTR("Block definition missing", ("zh-TW", "找不到圖塊定義。"));
        // The escaped quotes show the unreadable Density user text verbatim between quote marks,
        // and slot {0} holds that raw text rather than a number.
        L.RegSTR("Density value unreadable", ("zh-TW", "Density 使用者文字 \"{0}\" 無法讀為正數，改用預設值。"));
    }
}
