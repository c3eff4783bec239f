/*
 * Supplies Czech (cs-CZ) wording for the physics tool's messages, labels, tooltips and report
 * lines by calling RegSTR on a Localizer once per entry. Each call pairs an English key with a
 * tuple holding the culture tag and its Czech text. That key is the only link between this table
 * and the code that later asks for the text. Many entries carry {n} placeholders, whose indices
 * must match the arguments the caller formats into them. Register touches no state except the
 * Localizer passed to it.
 */
using ZensaVan.Localization;

namespace galvaVex.Physics.Localization
{
    /// <summary>
    /// Static and internal: there is nothing to instantiate, and the table is reached only through
    /// Register from inside this assembly.
    /// </summary>
    internal static class StringsCs
    {
        /// <summary>
        /// Takes the Localizer to fill as a parameter instead of holding one, so the same table can
        /// be applied to any Localizer instance. Calling it twice repeats every RegSTR call with
        /// the same keys, and Localizer decides how such repeats are handled.
        /// </summary>
        public static void Register(Localizer L)
        {
            // Some keys are sentences and others are short tags such as "Verdict line" or "Compact
            // body", so a key cannot be assumed to equal the English text users see.
            L.RegSTR("Select solid objects to analyze balance", ("cs-CZ", "Vyberte tělesa pro analýzu rovnováhy"));
            // {0} receives a count of objects. The Czech plural is hedged as objekt(ů) so that one
            // string fits any count.
            L.RegSTR("Invalid objects selected", ("cs-CZ", "{0} objekt(ů) nejsou uzavřená tělesa. Nyní jsou vybrány — opravte je a spusťte znovu."));
            L.RegSTR("Nothing to analyze", ("cs-CZ", "Není co analyzovat."));
            L.RegSTR("Mass is zero", ("cs-CZ", "Celková hmotnost je nulová — těžiště nelze určit."));
            // Six placeholders, {0} to {5}, follow the Czech labels: body count, ground, body
            // split, accuracy, contact tolerance and elapsed milliseconds. If this is formatted
            // with string.Format and given fewer than six arguments, it throws a FormatException.
            L.RegSTR("Analysis header", ("cs-CZ", "--- BalanceSim: {0} těl   Podlaha={1}  Tělesa={2}  Přesnost={3}  tolKontaktu={4}   ({5} ms)"));
            // {0}/{1} reads as an index over a total, for example 2/5 for the second of five
            // bodies. {2} takes the top group and {3} the parts.
            L.RegSTR("Body header", ("cs-CZ", "[Těleso {0}/{1}]  nejvyšší skupina: {2}   části: {3}"));
            // {0} takes one of the verdict words registered next, already in Czech. {1} takes a
            // bare angle, because the text itself supplies the ° sign. {2} takes the margin.
            L.RegSTR("Verdict line", ("cs-CZ", "  {0}   úhel převrácení: {1}°   rezerva: {2}"));
            // The verdict keys are upper-case English words, and their Czech text is upper case
            // too, which keeps the verdict distinct inside the Verdict line.
            L.RegSTR("STABLE", ("cs-CZ", "STABILNÍ"));
            L.RegSTR("MARGINAL", ("cs-CZ", "NA MEZI"));
            L.RegSTR("UNSTABLE", ("cs-CZ", "NESTABILNÍ"));
            L.RegSTR("ROLLING", ("cs-CZ", "KUTÁLÍ SE"));
            L.RegSTR("SUPPORTED", ("cs-CZ", "PODEPŘENO"));
            // The two leading spaces here and in other indented entries keep detail lines nested
            // under a Body header in the text report. Translations must keep that whitespace or
            // the report loses its indentation.
            L.RegSTR("Compact supported", ("cs-CZ", "  spočívá na jiném tělese — hodnoty vztažené k zemi neplatí"));
            L.RegSTR("Show labels", ("cs-CZ", "Zobrazit popisky"));
            L.RegSTR("Button edit", ("cs-CZ", "Upravit"));
            L.RegSTR("Show support", ("cs-CZ", "Podpora"));
            L.RegSTR("Tip show support", ("cs-CZ", "Zobrazí podpůrný mnohoúhelník a kritickou osu překlopení."));
            L.RegSTR("Show center", ("cs-CZ", "Těžiště"));
            L.RegSTR("Tip show center", ("cs-CZ", "Zobrazí těžiště, tíhovou čáru a místo jejího dopadu."));
            L.RegSTR("Show force", ("cs-CZ", "Zatížení"));
            L.RegSTR("Tip show force", ("cs-CZ", "Zobrazí šipky zatížení, osu, kolem které by těleso překlopilo, a součinitel bezpečnosti."));
            L.RegSTR("Button sequence", ("cs-CZ", "Uložit obrázky…"));
            L.RegSTR("Tip sequence", ("cs-CZ", "Uloží pohyb jako číslované obrázky snímané z pohledu v jeho aktuálním režimu zobrazení. Chcete-li jen objekty, vypněte nejprve položky zobrazení."));
            L.RegSTR("Sequence title", ("cs-CZ", "Uložit sekvenci"));
            L.RegSTR("Sequence folder", ("cs-CZ", "Složka"));
            L.RegSTR("Sequence prefix", ("cs-CZ", "Předpona názvu"));
            L.RegSTR("Sequence format", ("cs-CZ", "Formát"));
            L.RegSTR("Sequence fps", ("cs-CZ", "Snímků za sekundu"));
            L.RegSTR("Sequence count", ("cs-CZ", "{0} obrázků ({1} s pohybu)"));
            // Here {1} is a limit smaller than {0}, since the text says that of {0} images only
            // the first {1} will be saved.
            L.RegSTR("Sequence count capped", ("cs-CZ", "{0} obrázků — uloží se jen prvních {1}"));
            L.RegSTR("Sequence transparent", ("cs-CZ", "Průhledné pozadí"));
            // The PNG-only restriction and the missing grid and axes are stated only in this text.
            // The string itself enforces nothing.
            L.RegSTR("Tip sequence transparent", ("cs-CZ", "Jen PNG — JPEG nemá alfa kanál. Mřížka a osy se pak nekreslí."));
            L.RegSTR("Sequence needs folder", ("cs-CZ", "Nejprve vyberte složku."));
            // {0} takes seconds and {1} a core count. The hedged word jader is the genitive
            // plural, so the text reads naturally for counts of five or more.
            L.RegSTR("Solve elapsed", ("cs-CZ", "spočteno za {0} s ({1} jader)"));
            L.RegSTR("Fast solve", ("cs-CZ", "Rychle"));
            L.RegSTR("Tip fast solve", ("cs-CZ", "Jen pro kolizní engine. Několikrát rychlejší, ale stejná scéna spočtená dvakrát skončí mírně jinak - několik objektů se posune až o půl krabice. Vypněte, když mají být čísla porovnatelná."));
            L.RegSTR("Collapse fast solve", ("cs-CZ", "spočteno v rychlém režimu - opakovaný výpočet se mírně liší"));
            L.RegSTR("Solving title", ("cs-CZ", "Probíhá simulace"));
            L.RegSTR("Solving bodies", ("cs-CZ", "{0} těles · {1}%"));
            L.RegSTR("Solving hint", ("cs-CZ", "Esc nebo Zastavit ukončí dříve - co je spočteno, zůstane zachováno."));
            L.RegSTR("Solving stopping", ("cs-CZ", "Zastavuje se…"));
            // {0} takes an approximate image count and {1} the seconds of the last solve. The
            // unknown variant below takes only an upper bound.
            L.RegSTR("Sequence count estimate", ("cs-CZ", "přibližně {0} obrázků (poslední výpočet: {1} s)"));
            L.RegSTR("Sequence count unknown", ("cs-CZ", "Počet obrázků závisí na délce pohybu (nejvýše {0})."));
            L.RegSTR("Simulate progress", ("cs-CZ", "Simulace {0} těles… {1}%"));
            L.RegSTR("Simulate stopped", ("cs-CZ", "Zastaveno - zbytek pohybu nebyl vypočten"));
            L.RegSTR("Sequence progress", ("cs-CZ", "Ukládám obrázek {0} z {1}…"));
            L.RegSTR("Sequence saved", ("cs-CZ", "Uloženo {0} obrázků do {1}"));
            L.RegSTR("Sequence stopped", ("cs-CZ", "Zastaveno - ponechano {0} obrazku v {1}"));
            L.RegSTR("Sequence not supported", ("cs-CZ", "Na teto platforme nelze zapisovat obrazove soubory - kreslici knihovna neni k dispozici."));
            L.RegSTR("Button browse", ("cs-CZ", "Procházet…"));
            L.RegSTR("Button save", ("cs-CZ", "Uložit"));
            L.RegSTR("Button cancel", ("cs-CZ", "Zrušit"));
            L.RegSTR("Tip show labels", ("cs-CZ", "Vypne popisky verdiktu, když se překrývá mnoho těles. Těžiště, tíhová čára a podpůrný mnohoúhelník zůstávají."));
            // Support comes as {0} followed by {1} in parentheses. Compact body uses {2} ({3}) for
            // the same pair, so the two strings do not share indices.
            L.RegSTR("Compact rolling", ("cs-CZ", "  kutálí se — kontakt se posouvá, úhel překlopení neexistuje   podpora {0} ({1})"));
            L.RegSTR("Rolling motion", ("cs-CZ", "  kutálelo se — kontakt se posouval, nepřevrátilo se"));
            L.RegSTR("UNDEFINED", ("cs-CZ", "NEURČENO"));
            // {2} is followed by ^2, so it takes a length-unit name, for example mm giving mm^2.
            // {1} takes the area and {0} the support description.
            L.RegSTR("Support report", ("cs-CZ", "  Podepření: {0}   plocha {1} {2}^2   body kontaktu {3}"));
            // Five values: the weight and the tipping and sliding forces in newtons, {2} the
            // height at which the tipping force acts, and {4} the acceleration ratio a/g.
            L.RegSTR("Force report", ("cs-CZ", "  Tíha {0} N   síla k převrácení {1} N ve výšce {2}   síla ke smyku {3} N   a/g {4}"));
            // {2} again takes a length unit, cubed here for volume. The text fixes mass in grams,
            // so the caller must pass grams.
            L.RegSTR("Mass report", ("cs-CZ", "  Hmotnost {0} g   objem {1} {2}^3"));
            L.RegSTR("Center of mass report", ("cs-CZ", "  Těžiště {0}, {1}, {2}"));
            // {0} is for the Czech words registered under the exact and approximate keys just
            // below, not for the English keys themselves.
            L.RegSTR("Mass source report", ("cs-CZ", "  Hmotnost je {0}, vypočteno z: {1}"));
            L.RegSTR("exact", ("cs-CZ", "přesná"));
            L.RegSTR("approximate", ("cs-CZ", "přibližná"));
            // „Density“ stays in English because it names the user-text entry that objects must
            // carry. {1} takes the default density in g/cm³ and {0} a count of parts.
            L.RegSTR("Default density used", ("cs-CZ", "{0} část(í) nemělo uživatelský text „Density“ — použita výchozí hodnota {1} g/cm³."));
            L.RegSTR("Balance form title", ("cs-CZ", "Simulace rovnováhy"));
            L.RegSTR("Section objects", ("cs-CZ", "Objekty"));
            L.RegSTR("Section options", ("cs-CZ", "Možnosti"));
            L.RegSTR("Section force", ("cs-CZ", "Vnější síla"));
            L.RegSTR("Section result", ("cs-CZ", "Výsledek"));
            L.RegSTR("Column layer", ("cs-CZ", "Vrstva"));
            L.RegSTR("Column name", ("cs-CZ", "Název"));
            L.RegSTR("Column material", ("cs-CZ", "Materiál"));
            L.RegSTR("Button add objects", ("cs-CZ", "Přidat objekty"));
            L.RegSTR("Tip add objects", ("cs-CZ", "Přidá do seznamu objekty k analýze. Použije aktuální výběr v pohledu, jinak vyzve k výběru."));
            L.RegSTR("Tip friction table", ("cs-CZ", "Upraví součinitel statického tření pro každý název materiálu. Sdílené všemi modely."));
            L.RegSTR("Button defaults", ("cs-CZ", "Výchozí hodnoty"));
            L.RegSTR("Friction table title", ("cs-CZ", "Tabulka tření materiálů"));
            // The default 0,4 uses a decimal comma, the Czech convention, and is written into the
            // text rather than formatted from a number. „Material“ is kept in English as the
            // user-text name.
            L.RegSTR("Friction table note", ("cs-CZ", "Statické tření podle názvu materiálu. Objekty jej najdou přes uživatelský text „Material“ a sdílejí jej všechny modely. Prázdná hodnota znamená výchozích 0,4."));
            L.RegSTR("Friction table reset ask", ("cs-CZ", "Obnovit vestavěné hodnoty? Materiály, které jste přidali, zůstanou zachovány."));
            // {1} appears before {0}. Composite formatting resolves placeholders by index, so the
            // rejected value ({1}) and the material name ({0}) still land where this sentence
            // order wants them. The range 0 to 10 is stated only in text.
            L.RegSTR("Friction table bad value", ("cs-CZ", "„{1}“ není platný součinitel tření pro {0}. Zadejte číslo mezi 0 a 10."));
            // {0} takes the path of the file or location the friction table was to be written to.
            L.RegSTR("Friction table save failed", ("cs-CZ", "Tabulku tření se nepodařilo zapsat do {0}."));
            L.RegSTR("Button add", ("cs-CZ", "Přidat"));
            L.RegSTR("Button remove", ("cs-CZ", "Odebrat"));
            L.RegSTR("Button clear", ("cs-CZ", "Vyprázdnit"));
            L.RegSTR("Button analyze", ("cs-CZ", "Analyzovat"));
            L.RegSTR("Button simulate", ("cs-CZ", "Simulovat"));
            L.RegSTR("Button stop", ("cs-CZ", "Zastavit"));
            L.RegSTR("Tip stop", ("cs-CZ", "Zastaví přehrávání a skočí do koncové polohy. Esc udělá totéž."));
            // {0} takes the time limit in seconds.
            L.RegSTR("Collapse still moving", ("cs-CZ", "při limitu {0} s se stále pohybovalo — kutálející se tělesa se sama nezastaví"));
            L.RegSTR("Collapse sustained", ("cs-CZ", "zatizeni pusobi dal, takze telo stale zrychluje - cim dal dojede, tim tvrdeji narazi. Pro strceni a pusteni vypnete trvale zatizeni."));
            // {0} takes a count of bodies. The advice to tick Pevné matches the Czech text of the
            // Column fixed key, so the two wordings should be changed together.
            L.RegSTR("Collapse concave", ("cs-CZ", "{0} těles se hned na začátku prolíná — kolize se počítají přes konvexní obaly, takže konkávní podpora jako schodiště pohltí to, co na ní stojí. U nehybných podpor zaškrtněte Pevné."));
            L.RegSTR("Collapse fixed", ("cs-CZ", "{0} teles je oznaceno jako Pevne - nehybaji se, co do nich narazi, tam zustane"));
            L.RegSTR("Button close", ("cs-CZ", "Zavřít"));
            L.RegSTR("Label accuracy", ("cs-CZ", "Přesnost"));
            L.RegSTR("Label ground", ("cs-CZ", "Podlaha"));
            L.RegSTR("Label bodies", ("cs-CZ", "Dělení na tělesa"));
            L.RegSTR("Label push height", ("cs-CZ", "Výška působení"));
            L.RegSTR("Label force newton", ("cs-CZ", "Síla (N)"));
            L.RegSTR("Live update", ("cs-CZ", "Automaticky přepočítat, když se objekty pohnou"));
            L.RegSTR("Select objects to add", ("cs-CZ", "Vyberte objekty, které chcete přidat"));
            L.RegSTR("Missing object", ("cs-CZ", "(odstraněno)"));
            // Shorter counterpart of Analysis header: {0} takes the body count, {1} a verdict
            // summary and {2} milliseconds.
            L.RegSTR("Summary line", ("cs-CZ", "{0} těl   {1}   ({2} ms)"));
            L.RegSTR("Form body line", ("cs-CZ", "{0}   hmotnost {1} g"));
            L.RegSTR("Pick the force application point", ("cs-CZ", "Zadejte bod působení síly"));
            L.RegSTR("Pick the force direction", ("cs-CZ", "Zadejte směr síly"));
            L.RegSTR("Force never fails", ("cs-CZ", "V tomto směru se těleso nepřevrátí, nesklouzne ani nezvedne při žádné velikosti síly."));
            // The escaped quotes produce literal " characters around ∞ in the displayed text. In
            // that text, ∞ marks a factor for a failure mode that cannot occur in that direction.
            L.RegSTR("Force factors", ("cs-CZ", "  Kolikrát mohou zatížení vzrůst, než nastane:  převrácení x{0}   smyk x{1}   zvednutí x{2}   (\"∞\" = nemůže nastat)"));
            L.RegSTR("Zero friction", ("cs-CZ", "Třecí součinitel je 0 — jakékoli vodorovné zatížení těleso posune. Zadejte třecí součinitel."));
            L.RegSTR("Column mass", ("cs-CZ", "Hmotnost"));
            L.RegSTR("Column force", ("cs-CZ", "Zatížení"));
            L.RegSTR("Column point", ("cs-CZ", "Bod"));
            L.RegSTR("Column direction", ("cs-CZ", "Směr"));
            L.RegSTR("Column newton", ("cs-CZ", "N"));
            L.RegSTR("Sustained load", ("cs-CZ", "Zatížení působí i po začátku převracení (vypnuto = zatlačit a pustit)"));
            L.RegSTR("Button reset", ("cs-CZ", "Obnovit"));
            // Four placeholders: body count, verdict under self-weight, verdict with loads, and
            // milliseconds. The HOLD words below read as such verdicts.
            L.RegSTR("Summary with load", ("cs-CZ", "{0} těl   vlastní tíha: {1}   se zatížením: {2}   ({3} ms)"));
            L.RegSTR("HOLD holds", ("cs-CZ", "VYDRŽÍ"));
            L.RegSTR("HOLD fails", ("cs-CZ", "SELŽE"));
            // The failure-mode words for tip, slide, lift and none are lower-case Czech nouns, so
            // they read naturally inside a running sentence.
            L.RegSTR("mode tip", ("cs-CZ", "převrácení"));
            L.RegSTR("mode slide", ("cs-CZ", "smyk"));
            L.RegSTR("mode lift", ("cs-CZ", "zvednutí"));
            L.RegSTR("mode none", ("cs-CZ", "žádné"));
            L.RegSTR("Cannot settle", ("cs-CZ", "Pro toto těleso nelze najít klidovou polohu."));
            // {0} takes the number of tips performed before giving up.
            L.RegSTR("Settle did not converge", ("cs-CZ", "Po {0} převráceních stále není v klidu. Zakřivená tělesa se nemusí zastavit nikdy."));
            L.RegSTR("Load lifts or slides", ("cs-CZ", "Zatížení těleso zvedá nebo posouvá — kvazistatický rotační model to nedokáže sledovat. Zmenšete sílu nebo zkontrolujte kritické hodnoty."));
            L.RegSTR("Balanced on edge", ("cs-CZ", "Těžiště leží přesně nad kontaktem — indiferentní rovnováha, není směr padání."));
            L.RegSTR("Already resting", ("cs-CZ", "  Již v klidové poloze — rotace není potřeba."));
            // {0} takes the tip count, with the hedged plural převrácení(ch), and {1} the total
            // rotation in degrees.
            L.RegSTR("Settled", ("cs-CZ", "  V klidu po {0} převrácení(ch), celková rotace {1}°."));
            L.RegSTR("Dropped to ground", ("cs-CZ", "  Sníženo o {0} na společnou rovinu podlahy."));
            // Option keys start with the option name (accuracy, ground, bodies, physics, hull) and
            // end with the value. The same value word, Auto, occurs under both ground and physics,
            // and the prefix keeps those keys apart.
            L.RegSTR("accuracy Exact", ("cs-CZ", "Přesná"));
            L.RegSTR("accuracy Fast", ("cs-CZ", "Rychlá"));
            L.RegSTR("ground Auto", ("cs-CZ", "Automaticky"));
            L.RegSTR("ground World", ("cs-CZ", "Světová XY"));
            L.RegSTR("ground CPlane", ("cs-CZ", "K-rovina"));
            L.RegSTR("bodies AllAsOne", ("cs-CZ", "Vše jako jedno"));
            L.RegSTR("bodies ByTopGroup", ("cs-CZ", "Podle skupiny"));
            L.RegSTR("bodies ByProximity", ("cs-CZ", "Podle blízkosti"));
            L.RegSTR("bodies Separate", ("cs-CZ", "Po objektech"));
            L.RegSTR("Label physics", ("cs-CZ", "Fyzika"));
            L.RegSTR("physics Auto", ("cs-CZ", "Automaticky"));
            L.RegSTR("physics Tipping", ("cs-CZ", "Integrace překlopení"));
            L.RegSTR("physics Settle", ("cs-CZ", "Položit (bez setrvačnosti)"));
            L.RegSTR("physics Engine", ("cs-CZ", "Kolizní engine"));
            L.RegSTR("Tip physics", ("cs-CZ", "Automaticky použije engine jen tehdy, když se tělesa mohou střetnout, jinak integraci překlopení. Položit zahodí setrvačnost a zastaví v první klidové poloze — modelovací pomůcka, která ostatní tělesa nevidí."));
            // The hull words describe a contact shape as surface, segment, point or none. They are
            // lower case so they fit into sentences such as Degenerate contact, whose {0} names a
            // contact shape.
            L.RegSTR("hull Polygon", ("cs-CZ", "plocha"));
            L.RegSTR("hull Segment", ("cs-CZ", "úsečka"));
            L.RegSTR("hull Point", ("cs-CZ", "bod"));
            L.RegSTR("hull Empty", ("cs-CZ", "žádné"));
            // The ~0,1 % volume error also uses a decimal comma. Like the other figures in
            // tooltips, it is plain text and not computed.
            L.RegSTR("Tip accuracy", ("cs-CZ", "Přesně: integrace tělesa. Rychle: renderovací síť — mnohem rychlejší, chyba objemu ~0,1 %. Verdikt je stejný."));
            L.RegSTR("Tip ground", ("cs-CZ", "Rovina, na které těleso stojí. Auto prochází nejnižším bodem výběru."));
            L.RegSTR("Tip ground level", ("cs-CZ", "Výška roviny terénu (jednotky modelu). Pouze pro World XY a CPlane."));
            L.RegSTR("Tip bodies", ("cs-CZ", "Jak se výběr dělí na tuhá tělesa — vše jako jedno / po skupinách / podle blízkosti / po objektech. Simulace zřícení vyžaduje po objektech."));
            // The text gives 0 a special meaning: a push height of zero stands for the height of
            // the centre of mass.
            L.RegSTR("Tip push height", ("cs-CZ", "Výška, v níž působí uvedená překlopná síla. 0 = výška těžiště. Vaše zatížení neposouvá."));
            // The conversion of 1 kp to about 9,81 N is written as text, with a decimal comma, and
            // is not derived from any value.
            L.RegSTR("Tip force newton", ("cs-CZ", "Velikost v newtonech pro další přidané zatížení. 1 kp je asi 9,81 N."));
            L.RegSTR("Tip speed", ("cs-CZ", "Rychlost přehrávání. Fyzika se vyřeší jednou na začátku, mění se tedy jen rychlost sledování."));
            // STABLE and MARGINAL remain English words here even though the verdict keys above
            // have Czech text, so this tooltip does not match the shown verdict labels.
            L.RegSTR("Tip marginal angle", ("cs-CZ", "Pod tímto úhlem překlopení se místo STABLE hlásí MARGINAL."));
            L.RegSTR("Column density", ("cs-CZ", "Hustota"));
            L.RegSTR("Column friction", ("cs-CZ", "Tření"));
            L.RegSTR("Column fixed", ("cs-CZ", "Pevné"));
            L.RegSTR("verdict fixed", ("cs-CZ", "PEVNE"));
            // {0} takes the number of selected objects the menu action will apply to.
            L.RegSTR("Menu apply to", ("cs-CZ", "Plati pro {0} vybranych objektu. Nechte prazdne pro hodnotu z dokumentu."));
            L.RegSTR("Menu set density", ("cs-CZ", "Nastavit hustotu..."));
            L.RegSTR("Menu set friction", ("cs-CZ", "Nastavit treni..."));
            L.RegSTR("Menu fixed off", ("cs-CZ", "Zrusit pevne"));
            L.RegSTR("Menu fixed on", ("cs-CZ", "Oznacit jako pevne"));
            L.RegSTR("value overridden", ("cs-CZ", "upraveno"));
            L.RegSTR("density default", ("cs-CZ", "výchozí"));
            // density default, density inherited and value overridden describe where a shown value
            // came from. They are lower case to fit beside a number in a table cell.
            L.RegSTR("density inherited", ("cs-CZ", "z nadřazeného bloku"));
            // The tooltip states the fallback density of 1,0 and that edits are kept with the
            // analysis and never written to the object. The string only describes these rules and
            // does not enforce them.
            L.RegSTR("Tip density column", ("cs-CZ", "g/cc z uživatelského textu Density nebo z názvu materiálu. Chybí-li obojí, předpokládá se 1,0. Hustotu a tření lze zde upravit — změna se uloží s touto analýzou a do objektu se nikdy nezapisuje."));
            L.RegSTR("Tip list grip", ("cs-CZ", "Tazenim zmenite vysku seznamu objektu."));
            L.RegSTR("Tip simulate", ("cs-CZ", "Se setrvačností — při každém dopadu si zachová rychlost, může se kutálet dál."));
            L.RegSTR("Tip reset", ("cs-CZ", "Vrátí vše zpět včetně působišť zatížení."));
            L.RegSTR("Tip analyze", ("cs-CZ", "Znovu vyhodnotit. Po změně CPlane, jednotek, tolerance nebo tabulky materiálů."));
            L.RegSTR("Analyzing", ("cs-CZ", "Probíhá analýza…"));
            L.RegSTR("Progress mass", ("cs-CZ", "Výpočet hmotnosti"));
            L.RegSTR("Progress contact", ("cs-CZ", "Výpočet kontaktu a stability"));
            // {0} takes degrees of tilt needed to fall, {1} the margin, and {2} ({3}) the support
            // and its shape.
            L.RegSTR("Compact body", ("cs-CZ", "  naklonit o {0}°, aby padlo   rezerva {1}   podepření {2} ({3})"));
            L.RegSTR("Compact load", ("cs-CZ", "  {0} zatížení, {1} N → {2}"));
            // {3} takes an impact count with the hedged plural ráz(y). {2} takes degrees and {1}
            // seconds.
            L.RegSTR("Compact motion", ("cs-CZ", "  {0} · {1} s · {2}° · {3} ráz(y)"));
            // {0} takes the bodies in the collision, {1} how many of them moved, and {2} seconds.
            L.RegSTR("Compact collapse", ("cs-CZ", "  zřícení — {0} těles v kolizi, {1} se pohnulo, {2} s"));
            L.RegSTR("Label ground level", ("cs-CZ", "Z podlahy"));
            L.RegSTR("Label marginal angle", ("cs-CZ", "Mezní úhel"));
            L.RegSTR("Section animation", ("cs-CZ", "Pohyb (Simulovat)"));
            L.RegSTR("Label speed", ("cs-CZ", "Přehrávání"));
            L.RegSTR("Show animation", ("cs-CZ", "Zobrazit pohyb (vypnuto = přejít přímo do konečné polohy)"));
            // {0} takes one of the outcome phrases registered right after, already in Czech and
            // lower case to follow the colon.
            L.RegSTR("Animation outcome", ("cs-CZ", "Převrácení: {0}"));
            L.RegSTR("outcome overturned", ("cs-CZ", "zastavilo se v nové poloze"));
            L.RegSTR("outcome returned", ("cs-CZ", "naklonilo se, ale vrátilo"));
            L.RegSTR("outcome still moving", ("cs-CZ", "na konci simulace se stále pohybovalo"));
            L.RegSTR("outcome aborted", ("cs-CZ", "zastaveno — mimo možnosti tohoto modelu"));
            L.RegSTR("outcome did not start", ("cs-CZ", "nepřevrátí se"));
            L.RegSTR("Cannot animate", ("cs-CZ", "Toto těleso nelze animovat."));
            L.RegSTR("Will not tip", ("cs-CZ", "Staticky stabilní a nic na ně netlačí — přidejte zatížení nebo je nejprve nakloňte."));
            // {0} takes the height the body floated above the ground.
            L.RegSTR("Dropped before animating", ("cs-CZ", "Těleso se vznášelo {0} nad podlahou — před animací bylo položeno (volný pád není modelován)."));
            L.RegSTR("Too many impacts", ("cs-CZ", "Více než {0} rázů — těleso se stále překlápí."));
            L.RegSTR("Animation stalled", ("cs-CZ", "Rotace se nikam neposouvá — kontakt je degenerovaný."));
            L.RegSTR("Animation time limit", ("cs-CZ", "Dosažen limit {0} s, těleso se stále pohybovalo."));
            L.RegSTR("Cannot judge without contact", ("cs-CZ", "Žádný kontakt — stabilitu nelze posoudit."));
            L.RegSTR("Center of mass at or below ground", ("cs-CZ", "Těžiště je na úrovni roviny podlahy nebo pod ní — úhel převrácení nelze určit."));
            L.RegSTR("Point contact verdict", ("cs-CZ", "Bodový kontakt — neexistuje plocha podepření, převrátí je jakákoli porucha."));
            L.RegSTR("Line contact verdict", ("cs-CZ", "Liniový kontakt — těleso se může kolem této přímky volně převrátit."));
            L.RegSTR("Slides before tipping", ("cs-CZ", "Sklouzne dříve, než se převrátí: smyk potřebuje {0} N, převrácení {1} N."));
            L.RegSTR("Group members auto included", ("cs-CZ", "{0} nevybraných členů skupiny bylo zahrnuto, aby každá skupina zůstala jedním tuhým tělesem."));
            // "Z toho" (of which) makes {0} a subset of the count in the previous entry, so this
            // line only reads correctly when shown after Group members auto included.
            L.RegSTR("Hidden or locked members included", ("cs-CZ", "Z toho {0} je skrytých nebo zamčených — jejich hmotnost se počítá."));
            L.RegSTR("Partial group selection", ("cs-CZ", "{0} skupin(a) je vybrána jen částečně. Tuhé těleso může být nekompletní."));
            L.RegSTR("Ambiguous group membership", ("cs-CZ", "{0} objekt(ů) patří do překrývajících se skupin — nejvyšší skupinu nelze určit."));
            // {0} takes the depth the geometry reaches below the ground plane.
            L.RegSTR("Below ground plane", ("cs-CZ", "Geometrie zasahuje {0} pod rovinu podlahy."));
            // {0} takes the search range within which contact points were sought.
            L.RegSTR("No contact found", ("cs-CZ", "V rozsahu {0} nebyly nalezeny žádné body kontaktu. Zkontrolujte rovinu podlahy."));
            L.RegSTR("Degenerate contact", ("cs-CZ", "Kontakt je {0} — při předpokladu tuhého tělesa staticky nestabilní. Pružné zploštění je mimo tuto analýzu."));
            // {0} takes the tolerance up to which curved faces were counted as support.
            L.RegSTR("Tolerance induced support", ("cs-CZ", "Plocha podepření vzniká jen ze zakřivených ploch do {0} — skutečný kontakt je bod nebo úsečka. Stabilita je přeceněna."));
            L.RegSTR("Brep is not a closed solid", ("cs-CZ", "Objekt není uzavřené těleso. Otevřené plochy dávají věrohodné, ale nesprávné objemy."));
            L.RegSTR("Extrusion is not a closed solid", ("cs-CZ", "Vytažení nemá čela. Otevřená vytažení dávají nesprávné objemy."));
            L.RegSTR("Mesh is not closed", ("cs-CZ", "Síť není uzavřená."));
            L.RegSTR("SubD is not a closed solid", ("cs-CZ", "SubD není uzavřené těleso."));
            L.RegSTR("SubD to mesh conversion failed", ("cs-CZ", "Převod SubD na síť se nepovedl."));
            // {0} takes a geometry type name, which the surrounding Czech text leaves as given.
            L.RegSTR("Unsupported geometry type", ("cs-CZ", "Nepodporovaný typ geometrie: {0}"));
            // {0} takes the computed volume, shown so a zero or negative result can be read
            // directly.
            L.RegSTR("Volume is zero or negative", ("cs-CZ", "Objem je nulový nebo negativní ({0})."));
            L.RegSTR("Transform failed", ("cs-CZ", "Transformace geometrie se nepovedla."));
            L.RegSTR("Mass computation failed", ("cs-CZ", "Výpočet hmotnosti se nepovedl."));
            // {0} takes the nesting depth limit that was exceeded.
            L.RegSTR("Block nesting too deep", ("cs-CZ", "Vnoření bloků přesahuje {0} úrovní. Možná cyklická definice."));
            L.RegSTR("Block definition missing", ("cs-CZ", "Definice bloku chybí."));
            // {0} takes the raw user-text value as read. The quotes around it make a blank or
            // oddly spaced value visible.
            L.RegSTR("Density value unreadable", ("cs-CZ", "Uživatelský text „Density“ \"{0}\" není kladné číslo. Použije se výchozí hodnota."));
        }
    }
}
