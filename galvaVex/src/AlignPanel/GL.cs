/*
 * Creates one shared Localizer for the alignment panel and fills it with the panel's text: the
 * title, singular and plural selection-count messages, the align-to and distribute labels with
 * their options, and descriptions of each align and distribute action on the X, Y and Z axes.
 * Every entry is keyed by its English wording and carries fourteen culture translations.
 * Registration runs from the static constructor, so it happens once and before any other class can
 * read L. C# completes static field initializers and then the static constructor before the first
 * access to a static member, which guarantees that order.
 */
using ZensaVan;
using ZensaVan.Localization;

namespace galvaVex.AlignPanel
{
    /// <summary>
    /// Static holder whose only public member is L. Reaching L from another class is what triggers
    /// registration, so no separate setup call is needed before translating.
    /// </summary>
    internal static class GL
    {
        // localizer
        public static readonly Localizer L = Localizer.Create();
        /// <summary>
        /// Because an explicit static constructor is declared, the type is not marked
        /// beforefieldinit. The runtime therefore runs this once, just before the first access to
        /// L, and after L has already been assigned by its initializer.
        /// </summary>
        static GL()
        {
            // Must run after L is created, which the language guarantees because field
            // initializers execute before this body. Moving these registrations into another
            // static field initializer written above L would call RegSTR on a null reference and
            // throw.
            RegisterLocalization();
        }

        /// <summary>
        /// Private and called only from the static constructor, so it runs once per application
        /// domain. Each RegSTR call passes a key followed by (culture, text) tuples. Each call here
        /// lists the same fourteen culture codes in the same order, and the en-US text is identical
        /// to the key.
        /// </summary>
        private static void RegisterLocalization()
        {
            // Panel title. pt-PT and pt-BR carry the same text in every call in this method, yet
            // both codes are listed explicitly.
            L.RegSTR("Align Panel", ("en-US", "Align Panel"), ("ko-KR", "정렬 패널"),
                ("ja-JP", "整列パネル"), ("zh-CN", "对齐面板"), ("zh-TW", "對齊面板"),
                ("fr-FR", "Panneau d'alignement"), ("de-DE", "Ausrichtungspanel"), ("it-IT", "Pannello di allineamento"),
                ("es-ES", "Panel de alineación"), ("cs-CZ", "Panel zarovnání"), ("pl-PL", "Panel wyrównania"),
                ("pt-PT", "Painel de alinhamento"), ("pt-BR", "Painel de alinhamento"), ("ru-RU", "Панель выравнивания"));
            // Singular selection message. The trailing spaces are part of the key string itself,
            // so the key is not the bare English phrase. The padding length is not the same in
            // every translation; for example, the ko-KR text ends with fewer spaces than the key.
            L.RegSTR("{0} object selected                      ", ("en-US", "{0} object selected                      "), ("ko-KR", "{0} 개 오브젝트가 선택되었습니다      "),
                ("ja-JP", "{0} 個のオブジェクトを選択                      "), ("zh-CN", "已选择 {0} 个物件                      "), ("zh-TW", "已選取 {0} 個物件                      "),
                ("fr-FR", "{0} objet sélectionné                      "), ("de-DE", "{0} Objekt ausgewählt                      "),
                ("it-IT", "{0} oggetto selezionato                      "), ("es-ES", "{0} objeto seleccionado                      "),
                ("cs-CZ", "Vybrán {0} objekt                      "), ("pl-PL", "Zaznaczono {0} obiekt                      "),
                ("pt-PT", "{0} objeto selecionado                      "), ("pt-BR", "{0} objeto selecionado                      "),
                ("ru-RU", "Выбран {0} объект                      "));
            // Plural counterpart of the previous key. The two keys differ in the s and in their
            // trailing padding, so they are separate entries and the caller picks which one to
            // use. ko-KR, ja-JP and both Chinese texts reuse the singular wording, while cs-CZ,
            // pl-PL and ru-RU put {0} after a colon. Every translation here keeps one {0}.
            L.RegSTR("{0} objects selected                     ", ("en-US", "{0} objects selected                     "), ("ko-KR", "{0} 개 오브젝트가 선택되었습니다      "),
                ("ja-JP", "{0} 個のオブジェクトを選択                     "), ("zh-CN", "已选择 {0} 个物件                     "), ("zh-TW", "已選取 {0} 個物件                     "),
                ("fr-FR", "{0} objets sélectionnés                     "), ("de-DE", "{0} Objekte ausgewählt                     "),
                ("it-IT", "{0} oggetti selezionati                     "), ("es-ES", "{0} objetos seleccionados                     "),
                ("cs-CZ", "Vybrané objekty: {0}                     "), ("pl-PL", "Zaznaczono obiekty: {0}                     "),
                ("pt-PT", "{0} objetos selecionados                     "), ("pt-BR", "{0} objetos selecionados                     "),
                ("ru-RU", "Выбрано объектов: {0}                     "));
            // Label ending in a spaced colon; every translation keeps the ": " ending, including
            // the final space.
            L.RegSTR("Align To : ", ("en-US", "Align To : "), ("ko-KR", "정렬기준 : "),
                ("ja-JP", "整列の基準 : "), ("zh-CN", "对齐到 : "), ("zh-TW", "對齊到 : "),
                ("fr-FR", "Aligner sur : "), ("de-DE", "Ausrichten an : "), ("it-IT", "Allinea a : "),
                ("es-ES", "Alinear a : "), ("cs-CZ", "Zarovnat k : "), ("pl-PL", "Wyrównaj do : "),
                ("pt-PT", "Alinhar a : "), ("pt-BR", "Alinhar a : "), ("ru-RU", "Выровнять по : "));
            // CPlane option label. The key and all fourteen translations end with a space, unlike
            // the World entry that follows.
            L.RegSTR("CPlane ", ("en-US", "CPlane "), ("ko-KR", "구성평면 "),
                ("ja-JP", "作業平面 "), ("zh-CN", "工作平面 "), ("zh-TW", "工作平面 "),
                ("fr-FR", "Plan de construction "), ("de-DE", "Konstruktionsebene "), ("it-IT", "Piano di costruzione "),
                ("es-ES", "Plano de construcción "), ("cs-CZ", "Konstrukční rovina "), ("pl-PL", "Płaszczyzna konstrukcyjna "),
                ("pt-PT", "Plano de construção "), ("pt-BR", "Plano de construção "), ("ru-RU", "Конструктивная плоскость "));
            // The other align-to option, with no trailing space in the key or in any translation.
            // it-IT uses Globale here.
            L.RegSTR("World", ("en-US", "World"), ("ko-KR", "절대좌표"),
                ("ja-JP", "ワールド"), ("zh-CN", "世界"), ("zh-TW", "世界"),
                ("fr-FR", "Monde"), ("de-DE", "Welt"), ("it-IT", "Globale"),
                ("es-ES", "Mundo"), ("cs-CZ", "Svět"), ("pl-PL", "Świat"),
                ("pt-PT", "Mundo"), ("pt-BR", "Mundo"), ("ru-RU", "Мир"));
            // Distribute label, formatted like the align-to label with a spaced colon and a
            // trailing space. ja-JP and zh-CN share the same text.
            L.RegSTR("Distribute : ", ("en-US", "Distribute : "), ("ko-KR", "배치모드 : "),
                ("ja-JP", "分布 : "), ("zh-CN", "分布 : "), ("zh-TW", "分佈 : "),
                ("fr-FR", "Répartir : "), ("de-DE", "Verteilen : "), ("it-IT", "Distribuisci : "),
                ("es-ES", "Distribuir : "), ("cs-CZ", "Rozmístit : "), ("pl-PL", "Rozmieść : "),
                ("pt-PT", "Distribuir : "), ("pt-BR", "Distribuir : "), ("ru-RU", "Распределить : "));
            // First distribution option. The key is the bare word Center, distinct from the longer
            // Center-Distribute description further down, which embeds an axis slot.
            L.RegSTR("Center", ("en-US", "Center"), ("ko-KR", "중심"),
                ("ja-JP", "中心"), ("zh-CN", "中心"), ("zh-TW", "中心"),
                ("fr-FR", "Centre"), ("de-DE", "Mitte"), ("it-IT", "Centro"),
                ("es-ES", "Centro"), ("cs-CZ", "Střed"), ("pl-PL", "Środek"),
                ("pt-PT", "Centro"), ("pt-BR", "Centro"), ("ru-RU", "Центр"));
            // Second distribution option. Its key matches the Gap- prefix of the second {0}
            // description below.
            L.RegSTR("Gap", ("en-US", "Gap"), ("ko-KR", "빈틈"),
                ("ja-JP", "間隔"), ("zh-CN", "间距"), ("zh-TW", "間距"),
                ("fr-FR", "Espace"), ("de-DE", "Abstand"), ("it-IT", "Spazio"),
                ("es-ES", "Espacio"), ("cs-CZ", "Mezera"), ("pl-PL", "Odstęp"),
                ("pt-PT", "Espaço"), ("pt-BR", "Espaço"), ("ru-RU", "Зазор"));
            // Here {0} sits where the axis name goes in the sentence, unlike the fixed-axis keys
            // below that spell out X, Y or Z. Every translation of this entry keeps exactly one
            // {0}, so a single argument fills it in any culture.
            L.RegSTR("Center-Distribute evenly along {0}-Axis", ("en-US", "Center-Distribute evenly along {0}-Axis"), ("ko-KR", "{0}좌표 기준 중심 균등정렬 "),
                ("ja-JP", "{0} 軸に沿って中心を均等に分布"), ("zh-CN", "沿 {0} 轴按中心均匀分布"), ("zh-TW", "沿 {0} 軸依中心均勻分佈"),
                ("fr-FR", "Répartir uniformément les centres le long de l'axe {0}"), ("de-DE", "Mitten gleichmäßig entlang der {0}-Achse verteilen"),
                ("it-IT", "Distribuisci uniformemente i centri lungo l'asse {0}"), ("es-ES", "Distribuir uniformemente los centros a lo largo del eje {0}"),
                ("cs-CZ", "Rovnoměrně rozmístit středy podél osy {0}"), ("pl-PL", "Rozmieść równomiernie środki wzdłuż osi {0}"),
                ("pt-PT", "Distribuir uniformemente os centros ao longo do eixo {0}"), ("pt-BR", "Distribuir uniformemente os centros ao longo do eixo {0}"),
                ("ru-RU", "Равномерно распределить центры вдоль оси {0}"));
            // Gap-based counterpart of the previous entry, with the same {0} axis slot in the
            // English key.
            L.RegSTR("Gap-Distribute evenly along {0}-Axis", ("en-US", "Gap-Distribute evenly along {0}-Axis"), ("ko-KR", ""),
                ("ja-JP", "{0} 軸に沿って間隔を均等に分布"), ("zh-CN", "沿 {0} 轴按间距均匀分布"), ("zh-TW", "沿 {0} 軸依間距均勻分佈"),
                ("fr-FR", "Répartir uniformément les espaces le long de l'axe {0}"), ("de-DE", "Abstände gleichmäßig entlang der {0}-Achse verteilen"),
                ("it-IT", "Distribuisci uniformemente gli spazi lungo l'asse {0}"), ("es-ES", "Distribuir uniformemente los espacios a lo largo del eje {0}"),
                ("cs-CZ", "Rovnoměrně rozmístit mezery podél osy {0}"), ("pl-PL", "Rozmieść równomiernie odstępy wzdłuż osi {0}"),
                ("pt-PT", "Distribuir uniformemente os espaços ao longo do eixo {0}"), ("pt-BR", "Distribuir uniformemente os espaços ao longo do eixo {0}"),
                ("ru-RU", "Равномерно распределить зазоры вдоль оси {0}"));
            // First of twelve fixed-axis descriptions. Each of X, Y and Z gets four keys in the
            // order left, center, right, distribute. The axis letter is written into each key
            // rather than passed through {0}, so each axis needs its own set of entries.
            L.RegSTR("Align Left along X-axis", ("en-US", "Align Left along X-axis"), ("ko-KR", "X좌표 기준 왼쪽 정렬"),
                ("ja-JP", "X 軸に沿って左揃え"), ("zh-CN", "沿 X 轴左对齐"), ("zh-TW", "沿 X 軸靠左對齊"),
                ("fr-FR", "Aligner à gauche le long de l'axe X"), ("de-DE", "Links ausrichten entlang der X-Achse"),
                ("it-IT", "Allinea a sinistra lungo l'asse X"), ("es-ES", "Alinear a la izquierda a lo largo del eje X"),
                ("cs-CZ", "Zarovnat doleva podél osy X"), ("pl-PL", "Wyrównaj do lewej wzdłuż osi X"),
                ("pt-PT", "Alinhar à esquerda ao longo do eixo X"), ("pt-BR", "Alinhar à esquerda ao longo do eixo X"),
                ("ru-RU", "Выровнять по левому краю вдоль оси X"));
            // Center variant for X. fr-FR and de-DE use a single centering verb here instead of
            // the align-plus-center phrasing used by the other languages.
            L.RegSTR("Align Center along X-axis", ("en-US", "Align Center along X-axis"), ("ko-KR", "X좌표 기준 가운데 정렬"),
                ("ja-JP", "X 軸に沿って中央揃え"), ("zh-CN", "沿 X 轴居中对齐"), ("zh-TW", "沿 X 軸置中對齊"),
                ("fr-FR", "Centrer le long de l'axe X"), ("de-DE", "Zentrieren entlang der X-Achse"),
                ("it-IT", "Allinea al centro lungo l'asse X"), ("es-ES", "Alinear al centro a lo largo del eje X"),
                ("cs-CZ", "Zarovnat na střed podél osy X"), ("pl-PL", "Wyrównaj do środka wzdłuż osi X"),
                ("pt-PT", "Alinhar ao centro ao longo do eixo X"), ("pt-BR", "Alinhar ao centro ao longo do eixo X"),
                ("ru-RU", "Выровнять по центру вдоль оси X"));
            L.RegSTR("Align Right along X-axis", ("en-US", "Align Right along X-axis"), ("ko-KR", "X좌표 기준 오른쪽 정렬"),
                ("ja-JP", "X 軸に沿って右揃え"), ("zh-CN", "沿 X 轴右对齐"), ("zh-TW", "沿 X 軸靠右對齊"),
                ("fr-FR", "Aligner à droite le long de l'axe X"), ("de-DE", "Rechts ausrichten entlang der X-Achse"),
                ("it-IT", "Allinea a destra lungo l'asse X"), ("es-ES", "Alinear a la derecha a lo largo del eje X"),
                ("cs-CZ", "Zarovnat doprava podél osy X"), ("pl-PL", "Wyrównaj do prawej wzdłuż osi X"),
                ("pt-PT", "Alinhar à direita ao longo do eixo X"), ("pt-BR", "Alinhar à direita ao longo do eixo X"),
                ("ru-RU", "Выровнять по правому краю вдоль оси X"));
            // Plain distribute key for X, without the Center or Gap qualifier that the {0}-based
            // descriptions carry.
            L.RegSTR("Distribute evenly along X-axis", ("en-US", "Distribute evenly along X-axis"), ("ko-KR", "X좌표 기준 균등 정렬"),
                ("ja-JP", "X 軸に沿って均等に分布"), ("zh-CN", "沿 X 轴均匀分布"), ("zh-TW", "沿 X 軸均勻分佈"),
                ("fr-FR", "Répartir uniformément le long de l'axe X"), ("de-DE", "Gleichmäßig verteilen entlang der X-Achse"),
                ("it-IT", "Distribuisci uniformemente lungo l'asse X"), ("es-ES", "Distribuir uniformemente a lo largo del eje X"),
                ("cs-CZ", "Rovnoměrně rozmístit podél osy X"), ("pl-PL", "Rozmieść równomiernie wzdłuż osi X"),
                ("pt-PT", "Distribuir uniformemente ao longo do eixo X"), ("pt-BR", "Distribuir uniformemente ao longo do eixo X"),
                ("ru-RU", "Равномерно распределить вдоль оси X"));
            // The Y group repeats the four X texts with only the axis letter changed, in every
            // culture.
            L.RegSTR("Align Left along Y-axis", ("en-US", "Align Left along Y-axis"), ("ko-KR", "Y좌표 기준 왼쪽 정렬"),
                ("ja-JP", "Y 軸に沿って左揃え"), ("zh-CN", "沿 Y 轴左对齐"), ("zh-TW", "沿 Y 軸靠左對齊"),
                ("fr-FR", "Aligner à gauche le long de l'axe Y"), ("de-DE", "Links ausrichten entlang der Y-Achse"),
                ("it-IT", "Allinea a sinistra lungo l'asse Y"), ("es-ES", "Alinear a la izquierda a lo largo del eje Y"),
                ("cs-CZ", "Zarovnat doleva podél osy Y"), ("pl-PL", "Wyrównaj do lewej wzdłuż osi Y"),
                ("pt-PT", "Alinhar à esquerda ao longo do eixo Y"), ("pt-BR", "Alinhar à esquerda ao longo do eixo Y"),
                ("ru-RU", "Выровнять по левому краю вдоль оси Y"));
            L.RegSTR("Align Center along Y-axis", ("en-US", "Align Center along Y-axis"), ("ko-KR", "Y좌표 기준 가운데 정렬"),
                ("ja-JP", "Y 軸に沿って中央揃え"), ("zh-CN", "沿 Y 轴居中对齐"), ("zh-TW", "沿 Y 軸置中對齊"),
                ("fr-FR", "Centrer le long de l'axe Y"), ("de-DE", "Zentrieren entlang der Y-Achse"),
                ("it-IT", "Allinea al centro lungo l'asse Y"), ("es-ES", "Alinear al centro a lo largo del eje Y"),
                ("cs-CZ", "Zarovnat na střed podél osy Y"), ("pl-PL", "Wyrównaj do środka wzdłuż osi Y"),
                ("pt-PT", "Alinhar ao centro ao longo do eixo Y"), ("pt-BR", "Alinhar ao centro ao longo do eixo Y"),
                ("ru-RU", "Выровнять по центру вдоль оси Y"));
            L.RegSTR("Align Right along Y-axis", ("en-US", "Align Right along Y-axis"), ("ko-KR", "Y좌표 기준 오른쪽 정렬"),
                ("ja-JP", "Y 軸に沿って右揃え"), ("zh-CN", "沿 Y 轴右对齐"), ("zh-TW", "沿 Y 軸靠右對齊"),
                ("fr-FR", "Aligner à droite le long de l'axe Y"), ("de-DE", "Rechts ausrichten entlang der Y-Achse"),
                ("it-IT", "Allinea a destra lungo l'asse Y"), ("es-ES", "Alinear a la derecha a lo largo del eje Y"),
                ("cs-CZ", "Zarovnat doprava podél osy Y"), ("pl-PL", "Wyrównaj do prawej wzdłuż osi Y"),
                ("pt-PT", "Alinhar à direita ao longo do eixo Y"), ("pt-BR", "Alinhar à direita ao longo do eixo Y"),
                ("ru-RU", "Выровнять по правому краю вдоль оси Y"));
            L.RegSTR("Distribute evenly along Y-axis", ("en-US", "Distribute evenly along Y-axis"), ("ko-KR", "Y좌표 기준 균등 정렬"),
                ("ja-JP", "Y 軸に沿って均等に分布"), ("zh-CN", "沿 Y 轴均匀分布"), ("zh-TW", "沿 Y 軸均勻分佈"),
                ("fr-FR", "Répartir uniformément le long de l'axe Y"), ("de-DE", "Gleichmäßig verteilen entlang der Y-Achse"),
                ("it-IT", "Distribuisci uniformemente lungo l'asse Y"), ("es-ES", "Distribuir uniformemente a lo largo del eje Y"),
                ("cs-CZ", "Rovnoměrně rozmístit podél osy Y"), ("pl-PL", "Rozmieść równomiernie wzdłuż osi Y"),
                ("pt-PT", "Distribuir uniformemente ao longo do eixo Y"), ("pt-BR", "Distribuir uniformemente ao longo do eixo Y"),
                ("ru-RU", "Равномерно распределить вдоль оси Y"));
            // The Z group follows the same pattern again. Because the letter is embedded in each
            // string, rewording one action means editing three entries in every language.
            L.RegSTR("Align Left along Z-axis", ("en-US", "Align Left along Z-axis"), ("ko-KR", "Z좌표 기준 왼쪽 정렬"),
                ("ja-JP", "Z 軸に沿って左揃え"), ("zh-CN", "沿 Z 轴左对齐"), ("zh-TW", "沿 Z 軸靠左對齊"),
                ("fr-FR", "Aligner à gauche le long de l'axe Z"), ("de-DE", "Links ausrichten entlang der Z-Achse"),
                ("it-IT", "Allinea a sinistra lungo l'asse Z"), ("es-ES", "Alinear a la izquierda a lo largo del eje Z"),
                ("cs-CZ", "Zarovnat doleva podél osy Z"), ("pl-PL", "Wyrównaj do lewej wzdłuż osi Z"),
                ("pt-PT", "Alinhar à esquerda ao longo do eixo Z"), ("pt-BR", "Alinhar à esquerda ao longo do eixo Z"),
                ("ru-RU", "Выровнять по левому краю вдоль оси Z"));
            L.RegSTR("Align Center along Z-axis", ("en-US", "Align Center along Z-axis"), ("ko-KR", "Z좌표 기준 가운데 정렬"),
                ("ja-JP", "Z 軸に沿って中央揃え"), ("zh-CN", "沿 Z 轴居中对齐"), ("zh-TW", "沿 Z 軸置中對齊"),
                ("fr-FR", "Centrer le long de l'axe Z"), ("de-DE", "Zentrieren entlang der Z-Achse"),
                ("it-IT", "Allinea al centro lungo l'asse Z"), ("es-ES", "Alinear al centro a lo largo del eje Z"),
                ("cs-CZ", "Zarovnat na střed podél osy Z"), ("pl-PL", "Wyrównaj do środka wzdłuż osi Z"),
                ("pt-PT", "Alinhar ao centro ao longo do eixo Z"), ("pt-BR", "Alinhar ao centro ao longo do eixo Z"),
                ("ru-RU", "Выровнять по центру вдоль оси Z"));
            L.RegSTR("Align Right along Z-axis", ("en-US", "Align Right along Z-axis"), ("ko-KR", "Z좌표 기준 오른쪽 정렬"),
                ("ja-JP", "Z 軸に沿って右揃え"), ("zh-CN", "沿 Z 轴右对齐"), ("zh-TW", "沿 Z 軸靠右對齊"),
                ("fr-FR", "Aligner à droite le long de l'axe Z"), ("de-DE", "Rechts ausrichten entlang der Z-Achse"),
                ("it-IT", "Allinea a destra lungo l'asse Z"), ("es-ES", "Alinear a la derecha a lo largo del eje Z"),
                ("cs-CZ", "Zarovnat doprava podél osy Z"), ("pl-PL", "Wyrównaj do prawej wzdłuż osi Z"),
                ("pt-PT", "Alinhar à direita ao longo do eixo Z"), ("pt-BR", "Alinhar à direita ao longo do eixo Z"),
                ("ru-RU", "Выровнять по правому краю вдоль оси Z"));
            // Last entry, bringing the total to twenty-three registrations, each added once when
            // the static constructor runs.
            L.RegSTR("Distribute evenly along Z-axis", ("en-US", "Distribute evenly along Z-axis"), ("ko-KR", "Z좌표 기준 균등 정렬"),
                ("ja-JP", "Z 軸に沿って均等に分布"), ("zh-CN", "沿 Z 轴均匀分布"), ("zh-TW", "沿 Z 軸均勻分佈"),
                ("fr-FR", "Répartir uniformément le long de l'axe Z"), ("de-DE", "Gleichmäßig verteilen entlang der Z-Achse"),
                ("it-IT", "Distribuisci uniformemente lungo l'asse Z"), ("es-ES", "Distribuir uniformemente a lo largo del eje Z"),
                ("cs-CZ", "Rovnoměrně rozmístit podél osy Z"), ("pl-PL", "Rozmieść równomiernie wzdłuż osi Z"),
                ("pt-PT", "Distribuir uniformemente ao longo do eixo Z"), ("pt-BR", "Distribuir uniformemente ao longo do eixo Z"),
                ("ru-RU", "Равномерно распределить вдоль оси Z"));
        }
    }
}
