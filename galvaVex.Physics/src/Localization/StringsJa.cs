/*
 * Registers Japanese (ja-JP) wording for the physics tool's messages, labels, tooltips and enum
 * display names. It does this by handing the given localizer a long run of pairs, each an English
 * key phrase and its translation. The class has no fields, so everything registered ends up with
 * the localizer that is passed in, not here. Many texts contain numbered placeholders that the
 * code showing the message fills with counts, names and measurements.
 */
namespace galvaVex.Physics.Localization
{
    /// <summary>
    /// Internal and static with no fields, so it can be reached only from this assembly and keeps
    /// nothing between calls. Calling Register again repeats the same calls on whatever localizer
    /// it is given.
    /// </summary>
    internal static class StringsJa
    {
        /// <summary>
        /// Each call's second argument is a tuple of a culture name and a text, and only "ja-JP"
        /// appears in this method. The key strings are identifiers as much as English text: a
        /// lookup must match them character for character, including case and inner spacing, as in
        /// "HOLD holds" or "accuracy Exact".
        /// </summary>
        public static void Register(ZensaVan.Localization.Localizer L)
        {
            // The key and the Japanese text need not say the same thing. The key is only a lookup
            // handle, so editing the translation is safe, but editing the key separates it from
            // every place that asks for it.
            L.RegSTR("Select solid objects to analyze balance", ("ja-JP", "バランスを解析するソリッドオブジェクトを選択してください"));
            // The key mentions only invalid objects, but the translation carries a {0} count of
            // non-closed solids. Whoever looks up this key supplies that count.
            L.RegSTR("Invalid objects selected", ("ja-JP", "閉じたソリッドでないオブジェクト {0} 個を選択しました。修正して再実行してください。"));
            L.RegSTR("Nothing to analyze", ("ja-JP", "解析する対象がありません。"));
            L.RegSTR("Mass is zero", ("ja-JP", "総質量が 0 のため重心を定義できません。"));
            // Six placeholders, {0} through {5}, here a body count, the ground, division and
            // accuracy settings, contact tolerance and elapsed milliseconds. A translation that
            // changes the order of words must keep each index attached to the same meaning, not to
            // the same position in the sentence.
            L.RegSTR("Analysis header", ("ja-JP", "--- BalanceSim: 剛体 {0} 個   地面={1}  分割={2}  精度={3}  接触公差={4}   ({5} ms)"));
            L.RegSTR("Body header", ("ja-JP", "[剛体 {0}/{1}]  最上位グループ: {2}   部品: {3}"));
            // {0} takes a verdict word, such as the STABLE or UNSTABLE entries that follow. It is
            // itself a localized text, so this line is built from two registered strings.
            L.RegSTR("Verdict line", ("ja-JP", "  {0}   転倒角: {1}°   余裕: {2}"));
            // The all-caps verdict keys are registered separately from their lower-case or
            // prefixed relatives further down ("UNDEFINED", "verdict fixed"). Each key is
            // distinct, so changing one does not change the others.
            L.RegSTR("STABLE",       ("ja-JP", "安定"));
            L.RegSTR("MARGINAL",     ("ja-JP", "境界"));
            L.RegSTR("UNSTABLE",     ("ja-JP", "不安定"));
            L.RegSTR("ROLLING",      ("ja-JP", "転がり"));
            L.RegSTR("SUPPORTED",    ("ja-JP", "載っている"));
            // The leading two spaces in this and the other "Compact" and report texts are part of
            // the literal. They indent these lines under a header line, so trimming them changes
            // the layout of the printed report.
            L.RegSTR("Compact supported", ("ja-JP", "  他の剛体の上に載っています — 地面基準の数値は成り立ちません"));

            // The padded alignment of the keys in this block is whitespace outside the string
            // literals and has no effect. Only the characters inside the quotes form the key.
            L.RegSTR("Show labels"                , ("ja-JP", "ラベル表示"));
            L.RegSTR("Button edit"                , ("ja-JP", "編集"));
            L.RegSTR("Show support"               , ("ja-JP", "支持面"));
            L.RegSTR("Tip show support"           , ("ja-JP", "支持多角形と臨界転倒軸を表示します。"));
            L.RegSTR("Show center"                , ("ja-JP", "重心"));
            L.RegSTR("Tip show center"            , ("ja-JP", "重心と重力線、その重力線が地面に当たる点を表示します。"));
            L.RegSTR("Show force"                 , ("ja-JP", "荷重"));
            L.RegSTR("Tip show force"             , ("ja-JP", "荷重の矢印と、その荷重が倒す転倒軸、安全率を表示します。"));
            L.RegSTR("Button sequence"            , ("ja-JP", "画像を保存…"));
            // A tooltip written as several sentences in one literal. The text says the capture
            // uses the viewport's current display mode, which only describes behaviour that lives
            // elsewhere.
            L.RegSTR("Tip sequence"               , ("ja-JP", "動きを連番画像として保存します。ビューポートを現在の表示モードのまま撮ります。オブジェクトだけにしたい場合は表示項目を先にオフにしてください。"));
            L.RegSTR("Sequence title"             , ("ja-JP", "連番画像を保存"));
            L.RegSTR("Sequence folder"            , ("ja-JP", "フォルダ"));
            L.RegSTR("Sequence prefix"            , ("ja-JP", "ファイル名"));
            L.RegSTR("Sequence format"            , ("ja-JP", "形式"));
            L.RegSTR("Sequence fps"               , ("ja-JP", "1秒あたりのフレーム"));
            // {0} is a frame count and {1} a motion duration in seconds, so a caller passing them
            // in the other order would still produce a readable but wrong sentence.
            L.RegSTR("Sequence count"             , ("ja-JP", "{0} 枚 (動き {1} 秒)"));
            // This pairs with "Sequence count": {0} is the full count and {1} the smaller number
            // actually saved, which shows the difference in meaning between the two indices.
            L.RegSTR("Sequence count capped"      , ("ja-JP", "{0} 枚 — 先頭の {1} 枚だけ保存します"));
            L.RegSTR("Sequence transparent"       , ("ja-JP", "背景を透明に"));
            // The mention of PNG and JPEG is literal text. Nothing here ties it to the formats
            // actually offered, so a change to the format list would need this wording checked by
            // hand.
            L.RegSTR("Tip sequence transparent"   , ("ja-JP", "PNG のみ — JPEG にはアルファチャンネルがありません。オンにするとグリッドと軸は描きません。"));
            L.RegSTR("Sequence needs folder"      , ("ja-JP", "先にフォルダを選んでください。"));
            // Uses a full-width parenthesis pair around the core count, while many neighbouring
            // entries use ASCII parentheses. Both are plain characters inside the literal and do
            // not affect placeholder parsing.
            L.RegSTR("Solve elapsed"              , ("ja-JP", "計算に {0} 秒（{1} コア）"));
            L.RegSTR("Fast solve"                 , ("ja-JP", "高速"));
            // The sentence about results differing slightly between runs is user-facing text only.
            // It describes the fast-solve mode but does not set or enforce it.
            L.RegSTR("Tip fast solve"             , ("ja-JP", "衝突エンジンでのみ有効です。数倍速くなる代わりに、同じシーンを2回解くと結果がわずかに異なります — 一部のオブジェクトが半マスほどずれます。数値を比較する場合はオフにしてください。"));
            L.RegSTR("Collapse fast solve"        , ("ja-JP", "高速モードで計算しました — 再実行すると少し変わります"));
            L.RegSTR("Solving title"              , ("ja-JP", "計算中"));
            L.RegSTR("Solving bodies"             , ("ja-JP", "剛体 {0} 個 · {1}%"));
            // The explanation names Esc as a way to stop. The keystroke itself is handled
            // elsewhere, and this literal would not follow a change to it.
            L.RegSTR("Solving hint"               , ("ja-JP", "Esc または中止で途中終了できます — そこまで計算した分は保持します。"));
            L.RegSTR("Solving stopping"           , ("ja-JP", "停止中…"));
            // {1} is a previous motion length in seconds and {0} the estimated image count derived
            // from it. This is the estimate variant, next to "Sequence count unknown", which takes
            // only a maximum in {0}.
            L.RegSTR("Sequence count estimate"    , ("ja-JP", "約 {0} 枚（前回の動き {1} 秒を基準）"));
            L.RegSTR("Sequence count unknown"     , ("ja-JP", "枚数は動きの長さで決まります（最大 {0} 枚）。"));
            L.RegSTR("Simulate progress"          , ("ja-JP", "剛体 {0} 個を計算中… {1}%"));
            L.RegSTR("Simulate stopped"           , ("ja-JP", "中止しました — 残りの動きは計算していません"));
            L.RegSTR("Sequence progress"          , ("ja-JP", "画像を保存中 {0} / {1}…"));
            L.RegSTR("Sequence saved"             , ("ja-JP", "画像 {0} 枚を {1} に保存しました"));
            L.RegSTR("Sequence stopped"           , ("ja-JP", "中止しました — 画像 {0} 枚を {1} に残しました"));
            // Contains no placeholders, so it can be shown without any arguments. Contrast this
            // with the saved and stopped messages just above, which each need a count and a
            // folder.
            L.RegSTR("Sequence not supported"     , ("ja-JP", "このプラットフォームでは画像ファイルを書き出せません — 描画ライブラリが利用できません。"));
            L.RegSTR("Button browse"              , ("ja-JP", "参照…"));
            L.RegSTR("Button save"                , ("ja-JP", "保存"));
            L.RegSTR("Button cancel"              , ("ja-JP", "キャンセル"));
            L.RegSTR("Tip show labels"            , ("ja-JP", "オブジェクトが多く重なるときに判定ラベルを消します。重心・重力線・支持多角形は残ります。"));
            // Two placeholders: {0} a support description and {1} a qualifier shown in
            // parentheses. This has the same shape as the trailing part of "Compact body", whose
            // support fields are {2} and {3}.
            L.RegSTR("Compact rolling"            , ("ja-JP", "  転がる形状 — 接点が移動するため転倒角はありません   支持 {0} ({1})"));
            L.RegSTR("Rolling motion"             , ("ja-JP", "  倒れたのではなく転がりました — 接点が移動し続けました"));
            L.RegSTR("UNDEFINED"                  , ("ja-JP", "判定不能"));
            // {1} is an area and {2} a unit written with a literal ^2, so the unit string passed
            // in must be a bare length unit such as mm. The squaring is added by this text.
            L.RegSTR("Support report"             , ("ja-JP", "  支持: {0}   面積 {1} {2}^2   接触点 {3} 個"));
            // Five placeholders in one line: weight, tipping force, push height, sliding force and
            // the ratio a/g. Forces are labelled in N inside the literal, so the values passed
            // must already be newtons.
            L.RegSTR("Force report"               , ("ja-JP", "  重量 {0} N   転倒力 {1} N (加力高さ {2})   滑り力 {3} N   a/g {4}"));
            // Mass is labelled in grams and volume uses {2}^3 in the same way area uses ^2 above.
            // {2} is again a bare length unit.
            L.RegSTR("Mass report"                , ("ja-JP", "  質量 {0} g   体積 {1} {2}^3"));
            L.RegSTR("Center of mass report"      , ("ja-JP", "  重心 {0}, {1}, {2}"));
            L.RegSTR("Mass source report"         , ("ja-JP", "  質量は {0}、計算経路: {1}"));
            L.RegSTR("exact"                      , ("ja-JP", "厳密"));
            L.RegSTR("approximate"                , ("ja-JP", "近似"));
            // {0} is a part count and {1} the default density in g/cc. Because the value arrives
            // as a placeholder, this text stays correct if the default changes, unlike the figures
            // written directly into the density tooltip further down.
            L.RegSTR("Default density used"       , ("ja-JP", "{0} 個の部品に Density ユーザーテキストがないため既定値 {1} g/cc を適用しました。"));
            L.RegSTR("Balance form title"         , ("ja-JP", "バランスシミュレーション"));
            L.RegSTR("Section objects"            , ("ja-JP", "オブジェクト"));
            L.RegSTR("Section options"            , ("ja-JP", "オプション"));
            L.RegSTR("Section force"              , ("ja-JP", "外力"));
            L.RegSTR("Section result"             , ("ja-JP", "結果"));
            L.RegSTR("Column layer"               , ("ja-JP", "レイヤ"));
            L.RegSTR("Column name"                , ("ja-JP", "名前"));
            L.RegSTR("Column material"            , ("ja-JP", "マテリアル"));
            L.RegSTR("Button add objects"         , ("ja-JP", "オブジェクトを追加"));
            L.RegSTR("Tip add objects"            , ("ja-JP", "解析するオブジェクトをリストに追加します。ビューポートで選択中のものがあればそれを、なければ選択を求めます。"));
            L.RegSTR("Tip friction table"         , ("ja-JP", "マテリアル名ごとの静止摩擦係数を編集します。すべてのモデルで共有します。"));
            L.RegSTR("Button defaults"            , ("ja-JP", "既定値"));
            L.RegSTR("Friction table title"       , ("ja-JP", "マテリアル摩擦表"));
            // The default friction of 0.4 is written inside the literal, not passed as a
            // placeholder, so this sentence keeps saying 0.4 whatever value the code actually
            // applies.
            L.RegSTR("Friction table note"        , ("ja-JP", "マテリアル名別の静止摩擦係数です。オブジェクトは Material ユーザーテキストから値を探し、すべてのモデルで共有します。空欄にすると既定値 0.4 を使います。"));
            L.RegSTR("Friction table reset ask"   , ("ja-JP", "組み込みの既定値に戻しますか。追加したマテリアルはそのまま残ります。"));
            // The range 0 to 10 is literal text. {0} is the material name and {1} the rejected
            // input, wrapped in escaped quotes (\"), which the C# string turns into ordinary
            // double quotes.
            L.RegSTR("Friction table bad value"   , ("ja-JP", "{0} の摩擦係数 \"{1}\" を読み取れません。0 から 10 の数値を入力してください。"));
            L.RegSTR("Friction table save failed" , ("ja-JP", "摩擦表を {0} に書き込めませんでした。"));
            L.RegSTR("Button add"                 , ("ja-JP", "追加"));
            L.RegSTR("Button remove"              , ("ja-JP", "削除"));
            L.RegSTR("Button clear"               , ("ja-JP", "クリア"));
            L.RegSTR("Button analyze"             , ("ja-JP", "解析"));
            L.RegSTR("Button simulate"            , ("ja-JP", "シミュレート"));
            L.RegSTR("Button stop"                , ("ja-JP", "停止"));
            L.RegSTR("Tip stop"                   , ("ja-JP", "再生を止めて最終姿勢に飛びます。Esc でも同じです。"));
            // {0} is a time limit in seconds. "Animation time limit" further down takes the same
            // kind of value in a differently worded sentence, so the two keys are not
            // interchangeable.
            L.RegSTR("Collapse still moving"      , ("ja-JP", "{0} 秒の上限で打ち切りました — 転がる物体は自分では止まりません"));
            L.RegSTR("Collapse sustained"         , ("ja-JP", "荷重が最後まで作用するため加速し続けます — 遠くへ行くほど強く当たります。押して離すには持続荷重を切ってください。"));
            // A long explanatory message with one count, {0}. It refers to the fixed checkbox,
            // whose label is registered separately as "Column fixed".
            L.RegSTR("Collapse concave"           , ("ja-JP", "剛体 {0} 個が最初から重なっています — 衝突は凸包で計算されるため、階段のような凹形状の支持体はその上に立つものを飲み込みます。動かない支持体は固定にチェックしてください。"));
            L.RegSTR("Collapse fixed"             , ("ja-JP", "固定にした {0} 個は動きません — 当たったものはそこで止まります"));
            L.RegSTR("Button close"               , ("ja-JP", "閉じる"));
            L.RegSTR("Label accuracy"             , ("ja-JP", "精度"));
            L.RegSTR("Label ground"               , ("ja-JP", "地面"));
            L.RegSTR("Label bodies"               , ("ja-JP", "剛体分割"));
            L.RegSTR("Label push height"          , ("ja-JP", "加力高さ"));
            L.RegSTR("Label force newton"         , ("ja-JP", "力 (N)"));
            L.RegSTR("Live update"                , ("ja-JP", "オブジェクトが動いたら自動で再解析"));
            L.RegSTR("Select objects to add"      , ("ja-JP", "追加するオブジェクトを選択してください"));
            L.RegSTR("Missing object"             , ("ja-JP", "(削除済み)"));
            // Summary for the case without loads. "Summary with load" below adds a second verdict
            // and moves the milliseconds from {2} to {3}, so the two keys need different argument
            // lists.
            L.RegSTR("Summary line"               , ("ja-JP", "剛体 {0} 個   {1}   ({2} ms)"));
            L.RegSTR("Form body line"             , ("ja-JP", "{0}   質量 {1} g"));
            L.RegSTR("Pick the force application point", ("ja-JP", "力を加える点を選択してください"));
            L.RegSTR("Pick the force direction"        , ("ja-JP", "力の方向を選択してください"));
            L.RegSTR("Force never fails"               , ("ja-JP", "この方向ではどれだけ強く押しても転倒・滑り・浮き上がりは起きません。"));
            // Three factors, for tipping, sliding and lifting. The text tells the user that ∞
            // means the failure does not occur, so a caller formats an unbounded factor as that
            // symbol, not as a number.
            L.RegSTR("Force factors"                   , ("ja-JP", "  荷重を何倍まで増やせるか:  転倒 x{0}   滑り x{1}   浮き x{2}   (\"∞\" は起きない)"));
            L.RegSTR("Zero friction"                   , ("ja-JP", "摩擦係数が 0 です — 水平成分が少しでもあれば滑ります。摩擦係数を設定してください。"));
            L.RegSTR("Column mass"                , ("ja-JP", "質量"));
            L.RegSTR("Column force"               , ("ja-JP", "荷重"));
            L.RegSTR("Column point"               , ("ja-JP", "作用点"));
            L.RegSTR("Column direction"           , ("ja-JP", "方向"));
            L.RegSTR("Column newton"              , ("ja-JP", "N"));
            L.RegSTR("Sustained load"             , ("ja-JP", "傾き始めた後も荷重が作用し続ける (オフなら押して離す)"));
            L.RegSTR("Button reset"               , ("ja-JP", "元に戻す"));
            // Four placeholders: body count, verdict without load, verdict with load, and
            // milliseconds. The two verdicts are expected to come from the "HOLD" entries just
            // below.
            L.RegSTR("Summary with load"          , ("ja-JP", "剛体 {0} 個   自重: {1}   荷重込み: {2}   ({3} ms)"));
            // "HOLD holds" and "HOLD fails" are separate keys whose only shared part is the
            // prefix. There is no formatting link between them.
            L.RegSTR("HOLD holds"                 , ("ja-JP", "耐える"));
            L.RegSTR("HOLD fails"                 , ("ja-JP", "破綻"));
            // The "mode" keys name failure modes: tip, slide, lift and none. They fit word slots
            // such as the {2} of "Compact load".
            L.RegSTR("mode tip"                   , ("ja-JP", "転倒"));
            L.RegSTR("mode slide"                 , ("ja-JP", "滑り"));
            L.RegSTR("mode lift"                  , ("ja-JP", "浮き上がり"));
            L.RegSTR("mode none"                  , ("ja-JP", "なし"));
            L.RegSTR("Cannot settle"              , ("ja-JP", "この剛体の安定姿勢を見つけられません。"));
            // {0} is a count of topplings. The sentence about curved shapes is fixed text, not a
            // placeholder.
            L.RegSTR("Settle did not converge"    , ("ja-JP", "{0} 回転倒しても安定しません。曲面形状は原理上止まらないことがあります。"));
            L.RegSTR("Load lifts or slides"       , ("ja-JP", "外力が物体を持ち上げるか滑らせます — 準静的な回転モデルでは追跡できません。力を減らすか臨界値を確認してください。"));
            L.RegSTR("Balanced on edge"           , ("ja-JP", "重心が接触の真上にあります — 中立平衡で倒れる方向がありません。"));
            L.RegSTR("Already resting"            , ("ja-JP", "  すでに安定姿勢です — 回転は不要です。"));
            // {0} is a count and {1} an angle in degrees, with the degree sign written in the
            // literal. The caller therefore passes a bare number.
            L.RegSTR("Settled"                    , ("ja-JP", "  {0} 回転倒して安定しました。合計回転 {1}°。"));
            L.RegSTR("Dropped to ground"          , ("ja-JP", "  共通地面まで {0} 下ろしました。"));
            // The keys in the "accuracy", "ground", "bodies", "physics" and "hull" groups follow
            // the pattern of a lowercase prefix, a space and a member name. They read like display
            // names built from enum values, so renaming such a member would also require renaming
            // the key here.
            L.RegSTR("accuracy Exact"             , ("ja-JP", "厳密"));
            L.RegSTR("accuracy Fast"              , ("ja-JP", "高速"));
            // "ground Auto" and "physics Auto" both translate to 自動 but are distinct keys, so each
            // can be reworded on its own.
            L.RegSTR("ground Auto"                , ("ja-JP", "自動"));
            L.RegSTR("ground World"               , ("ja-JP", "ワールド XY"));
            L.RegSTR("ground CPlane"              , ("ja-JP", "作業平面"));
            // The four body-splitting choices registered here match the four options listed, in
            // the same order, in the "Tip bodies" text further down.
            L.RegSTR("bodies AllAsOne"            , ("ja-JP", "全部を 1 剛体"));
            L.RegSTR("bodies ByTopGroup"          , ("ja-JP", "グループ別"));
            L.RegSTR("bodies ByProximity"         , ("ja-JP", "近接別"));
            L.RegSTR("bodies Separate"            , ("ja-JP", "オブジェクト別"));
            L.RegSTR("Label physics"              , ("ja-JP", "物理"));
            // The "physics" group has four keys, Auto, Tipping, Settle and Engine. "Tip physics"
            // describes Auto choosing between Engine and Tipping.
            L.RegSTR("physics Auto"               , ("ja-JP", "自動"));
            L.RegSTR("physics Tipping"            , ("ja-JP", "転倒積分"));
            L.RegSTR("physics Settle"             , ("ja-JP", "静置 (慣性なし)"));
            L.RegSTR("physics Engine"             , ("ja-JP", "衝突エンジン"));
            L.RegSTR("Tip physics"                , ("ja-JP", "自動は互いに当たり得るときだけ衝突エンジンを、そうでなければ転倒積分を使います。静置は慣性を捨てて最初の安定姿勢で止まります — モデリング補助で、他の剛体は見ません。"));
            // "hull Empty" and "mode none" both translate to なし, but they fill different slots and
            // are looked up by different keys.
            L.RegSTR("hull Polygon"               , ("ja-JP", "面"));
            L.RegSTR("hull Segment"               , ("ja-JP", "線"));
            L.RegSTR("hull Point"                 , ("ja-JP", "点"));
            L.RegSTR("hull Empty"                 , ("ja-JP", "なし"));
            // The figure of about 0.1% volume error is literal, and the English mode names Exact
            // and Fast stay untranslated inside the Japanese sentence.
            L.RegSTR("Tip accuracy"               , ("ja-JP", "Exact: ソリッドを積分。Fast: レンダーメッシュ — 大幅に高速、体積誤差約 0.1%。判定は同じです。"));
            L.RegSTR("Tip ground"                 , ("ja-JP", "物体が立つ平面。Auto は選択全体の最下点を通ります。"));
            L.RegSTR("Tip ground level"           , ("ja-JP", "地面平面の高さ(モデル単位)。World XY・CPlane でのみ使用します。"));
            L.RegSTR("Tip bodies"                 , ("ja-JP", "選択を剛体に分ける方法 — 全体で 1 つ / グループ別 / 近接で結合 / オブジェクト別。崩壊シミュレーションはオブジェクト別が必要です。"));
            L.RegSTR("Tip push height"            , ("ja-JP", "レポートの転倒力を加える高さ。0 は重心高さ。追加した荷重は動きません。"));
            L.RegSTR("Tip force newton"           , ("ja-JP", "次に追加する荷重の大きさです(N)。1 kgf は約 9.81 N です。"));
            L.RegSTR("Tip speed"                  , ("ja-JP", "再生速度です。物理は先に一度解いてあるので、見る速さだけが変わります。"));
            // The verdict names STABLE and MARGINAL appear in English inside this tooltip,
            // although their displayed forms are the translated "STABLE" and "MARGINAL" entries
            // above.
            L.RegSTR("Tip marginal angle"         , ("ja-JP", "転倒角がこの値未満なら STABLE ではなく MARGINAL と表示します。"));
            L.RegSTR("Column density"             , ("ja-JP", "密度"));
            L.RegSTR("Column friction"            , ("ja-JP", "摩擦"));
            L.RegSTR("Column fixed"               , ("ja-JP", "固定"));
            L.RegSTR("verdict fixed"              , ("ja-JP", "固定"));
            // {0} is a count of selected objects. The sentence says that leaving the value blank
            // falls back to the document value.
            L.RegSTR("Menu apply to"              , ("ja-JP", "選択した {0} 個のオブジェクトに適用します。空にすると文書の値を使います。"));
            L.RegSTR("Menu set density"           , ("ja-JP", "密度を指定..."));
            L.RegSTR("Menu set friction"          , ("ja-JP", "摩擦を指定..."));
            L.RegSTR("Menu fixed off"             , ("ja-JP", "固定を解除"));
            L.RegSTR("Menu fixed on"              , ("ja-JP", "固定にする"));
            L.RegSTR("value overridden"           , ("ja-JP", "変更"));
            L.RegSTR("density default"            , ("ja-JP", "既定値"));
            L.RegSTR("density inherited"          , ("ja-JP", "上位ブロック"));
            // The fallback density of 1.0 g/cc is written into the literal. It is not tied to the
            // {1} value that "Default density used" receives.
            L.RegSTR("Tip density column"         , ("ja-JP", "Density ユーザーテキストまたは Material 名から読んだ g/cc。どちらも無い場合は 1.0 を仮定します。密度と摩擦はここで編集でき、変更はこの解析とともに文書に残り、オブジェクトの属性には書き込みません。"));

            L.RegSTR("Tip list grip", ("ja-JP", "ドラッグしてオブジェクト一覧の高さを変えます。"));
            L.RegSTR("Tip simulate", ("ja-JP", "慣性あり — 着地時の速度を保つためさらに転がることがあります。"));
            L.RegSTR("Tip reset", ("ja-JP", "元の姿勢に戻します。荷重点も一緒に。"));
            L.RegSTR("Tip analyze", ("ja-JP", "再解析します。作業平面・単位・公差・材料表を変更したら押してください。"));
            L.RegSTR("Analyzing", ("ja-JP", "解析中…"));
            L.RegSTR("Progress mass", ("ja-JP", "質量を計算中"));
            L.RegSTR("Progress contact", ("ja-JP", "接触と安定性を計算中"));
            // Four placeholders: a tipping angle in degrees, a margin, a support type and a
            // qualifier. The support pair has the same layout as in "Compact rolling".
            L.RegSTR("Compact body", ("ja-JP", "  {0}° 傾けると倒れる   余裕 {1}   支持 {2} ({3})"));
            L.RegSTR("Compact load", ("ja-JP", "  荷重 {0} 個、{1} N → {2}"));
            // {0} is a label, {1} seconds, {2} degrees and {3} an impact count. The middle dot
            // separators are literal characters.
            L.RegSTR("Compact motion", ("ja-JP", "  {0} · {1} 秒 · {2}° · 衝撃 {3} 回"));
            L.RegSTR("Compact collapse", ("ja-JP", "  崩壊 — 剛体 {0} 個が衝突、{1} 個が移動、{2} 秒"));
            L.RegSTR("Label ground level"   , ("ja-JP", "地面の高さ"));
            L.RegSTR("Label marginal angle" , ("ja-JP", "境界角"));
            L.RegSTR("Section animation"    , ("ja-JP", "動き (Simulate)"));
            L.RegSTR("Label speed"          , ("ja-JP", "再生速度"));
            L.RegSTR("Show animation"       , ("ja-JP", "動きを表示する (オフなら最終姿勢へ直接移動)"));
            // {0} takes one of the "outcome" texts registered just below, so this line is
            // assembled from two localized strings.
            L.RegSTR("Animation outcome"    , ("ja-JP", "転倒: {0}"));
            L.RegSTR("outcome overturned"   , ("ja-JP", "別の姿勢で安定"));
            L.RegSTR("outcome returned"     , ("ja-JP", "傾いたが戻った"));
            L.RegSTR("outcome still moving" , ("ja-JP", "シミュレーション終了まで動き続けた"));
            L.RegSTR("outcome aborted"      , ("ja-JP", "中断 — このモデルでは追跡できない状態"));
            L.RegSTR("outcome did not start", ("ja-JP", "転倒しない"));
            L.RegSTR("Cannot animate"       , ("ja-JP", "この剛体はアニメーションできません。"));
            L.RegSTR("Will not tip"         , ("ja-JP", "静的に安定で押す力もありません — 荷重を加えるか先に傾けてください。"));
            // {0} is a distance with no unit in the literal, unlike the force and mass messages.
            // Any unit would have to be included in the value passed in.
            L.RegSTR("Dropped before animating",   ("ja-JP", "地面から {0} 浮いていたためアニメーション前に下ろしました (自由落下はモデル外です)。"));
            L.RegSTR("Too many impacts"     , ("ja-JP", "衝撃が {0} 回を超えました — 転がり続けています。"));
            L.RegSTR("Animation stalled"    , ("ja-JP", "回転が進まなくなりました — 接触が退化しています。"));
            L.RegSTR("Animation time limit" , ("ja-JP", "{0} 秒の上限に達し、まだ動いています。"));
            L.RegSTR("Cannot judge without contact", ("ja-JP", "接触がないため安定性を判定できません。"));
            L.RegSTR("Center of mass at or below ground", ("ja-JP", "重心が地面平面以下にあるため転倒角を定義できません。"));
            L.RegSTR("Point contact verdict", ("ja-JP", "点接触 — 支持面積がないため、わずかな外乱でも転倒します。"));
            L.RegSTR("Line contact verdict", ("ja-JP", "線接触 — その線を軸に自由に転倒します。"));
            // Two forces in newtons: {0} for sliding and {1} for tipping. Swapping them would
            // reverse the meaning of the message while still reading naturally.
            L.RegSTR("Slides before tipping", ("ja-JP", "転倒より滑りが先です: 滑り {0} N、転倒 {1} N。"));
            L.RegSTR("Group members auto included", ("ja-JP", "グループを 1 つの剛体として保つため、未選択メンバー {0} 個を含めました。"));
            L.RegSTR("Hidden or locked members included", ("ja-JP", "そのうち {0} 個は非表示またはロックされたオブジェクトです — 質量に含まれます。"));
            L.RegSTR("Partial group selection", ("ja-JP", "{0} 個のグループが一部だけ選択されています。剛体が不完全な可能性があります。"));
            L.RegSTR("Ambiguous group membership", ("ja-JP", "{0} 個のオブジェクトが重なり合うグループに属し、最上位グループを確定できません。"));
            L.RegSTR("Below ground plane", ("ja-JP", "地面平面より {0} 下に出ている部分があります。"));
            L.RegSTR("No contact found", ("ja-JP", "{0} 以内で接触点が見つかりません。地面平面を確認してください。"));
            // {0} fills in the kind of contact, for example a point or a line, as part of a longer
            // fixed explanation.
            L.RegSTR("Degenerate contact", ("ja-JP", "接触が {0} です — 剛体仮定では静的に不安定です。弾性変形による接触拡大は解析範囲外です。"));
            L.RegSTR("Tolerance induced support", ("ja-JP", "支持面積が {0} 以内の曲面のみから得られました — 真の接触は点または線です。安定性が過大評価されます。"));
            L.RegSTR("Brep is not a closed solid", ("ja-JP", "閉じたソリッドではありません。開いた形状は妥当に見えて誤った体積になります。"));
            L.RegSTR("Extrusion is not a closed solid", ("ja-JP", "Extrusion にキャップがありません。開いた Extrusion は誤った体積になります。"));
            L.RegSTR("Mesh is not closed", ("ja-JP", "閉じたメッシュではありません。"));
            L.RegSTR("SubD is not a closed solid", ("ja-JP", "閉じた SubD ソリッドではありません。"));
            L.RegSTR("SubD to mesh conversion failed", ("ja-JP", "SubD をメッシュに変換できませんでした。"));
            // {0} receives the name of the geometry type that is not supported. The rest of the
            // sentence is fixed.
            L.RegSTR("Unsupported geometry type", ("ja-JP", "サポートされていないジオメトリ形式です: {0}"));
            L.RegSTR("Volume is zero or negative", ("ja-JP", "体積が 0 以下です ({0})。"));
            L.RegSTR("Transform failed", ("ja-JP", "ジオメトリの変換に失敗しました。"));
            L.RegSTR("Mass computation failed", ("ja-JP", "質量計算に失敗しました。"));
            // {0} is a depth limit. The text suggests a circular definition as the likely cause.
            L.RegSTR("Block nesting too deep", ("ja-JP", "ブロックのネストが {0} 段を超えました。循環定義の可能性があります。"));
            L.RegSTR("Block definition missing", ("ja-JP", "ブロック定義が見つかりません。"));
            // The registrations end here. {0} is the raw user-text value, shown between escaped
            // quotes so that leading or trailing spaces in it can be seen.
            L.RegSTR("Density value unreadable", ("ja-JP", "Density ユーザーテキスト \"{0}\" を正の数として読めないため既定値を使用します。"));
        }
    }
}
