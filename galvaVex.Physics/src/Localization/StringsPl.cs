/*
 * Supplies Polish (pl-PL) text for the plugin's messages, labels, tooltips and report lines by
 * calling RegSTR on the passed Localizer once per English key. The helper l wraps each Polish
 * string in a one-element array of culture/text tuples, so every registration made here carries
 * exactly one entry, tagged pl-PL. Register keeps no state and returns nothing. Its calls run
 * unconditionally, top to bottom, grouped by feature: selection errors, report headers, verdict
 * words, display toggles, image-sequence export, form labels, settling and animation messages, and
 * analysis warnings. Many texts hold numbered placeholders such as {0}, which a translation may
 * reorder but must not renumber.
 */
using ZensaVan.Localization;


namespace galvaVex.Physics.Localization
{
    // Polskie teksty pluginu, rejestrowane pod angielskimi kluczami.
    static class StringsPl
    {
        /// <summary>
        /// Builds a fresh single-element array on each call, pairing the fixed culture tag "pl-PL"
        /// with the given text, so no translation shares an array instance with another.
        /// </summary>
        static (string, string)[] l(string text) => new[] { ("pl-PL", text) };

        /// <summary>
        /// Every statement is a RegSTR call with a literal key and a literal Polish text, so the
        /// result depends only on the order and content of these lines and not on any input. A key
        /// added here gets only a Polish entry from this method.
        /// </summary>
        public static void Register(ZensaVan.Localization.Localizer L)
        {
            L.RegSTR("Select solid objects to analyze balance", l("Wybierz bryły do analizy równowagi"));
            // {0} is the count of rejected objects. The text tells the user that those objects are
            // now selected, so the count and the selection refer to the same set.
            L.RegSTR("Invalid objects selected", l("{0} obiekt(ów) nie są zamkniętymi bryłami. Zostały teraz zaznaczone — popraw je i uruchom ponownie."));
            L.RegSTR("Nothing to analyze", l("Nie ma czego analizować."));
            L.RegSTR("Mass is zero", l("Masa całkowita wynosi 0 — środka masy nie da się określić."));

            // Takes six placeholders in the order body count, ground, bodies mode, accuracy,
            // contact tolerance and elapsed milliseconds. All of {0} through {5} must be supplied.
            L.RegSTR("Analysis header", l("--- BalanceSim: {0} bryły   Podłoże={1}  Bryły={2}  Dokładność={3}  tolKontaktu={4}   ({5} ms)"));
            // {0}/{1} reads as index over total, for example "[Bryła 2/5]". {2} is the top group
            // and {3} the part count.
            L.RegSTR("Body header", l("[Bryła {0}/{1}]  grupa nadrzędna: {2}   części: {3}"));
            // The leading two spaces indent this line under the body header. {1} is followed by a
            // degree sign, so it must be a bare number.
            L.RegSTR("Verdict line", l("  {0}   kąt przewrócenia: {1}°   zapas: {2}"));

            // Upper-case English keys map to Polish verdict words. Keys and texts differ in
            // language, so a search for the Polish word finds only this table.
            L.RegSTR("STABLE", l("STABILNY"));
            L.RegSTR("MARGINAL", l("GRANICZNY"));
            L.RegSTR("UNSTABLE", l("NIESTABILNY"));
            L.RegSTR("ROLLING", l("TOCZY SIĘ"));
            L.RegSTR("SUPPORTED", l("PODPARTE"));
            // Like the other report lines that begin with spaces, this text starts with two spaces
            // so it sits indented beneath its header. Trimming the text would flatten the report
            // layout.
            L.RegSTR("Compact supported", l("  spoczywa na innej bryle — wartości względem podłoża nie obowiązują"));

            L.RegSTR("Show labels", l("Pokaż etykiety"));
            L.RegSTR("Button edit", l("Edytuj"));
            // Each label key has a matching "Tip …" key holding its tooltip, as with Show support
            // and Tip show support.
            L.RegSTR("Show support", l("Podparcie"));
            L.RegSTR("Tip show support", l("Pokazuje wielokąt podparcia i krytyczną oś przewrócenia."));
            L.RegSTR("Show center", l("Środek masy"));
            L.RegSTR("Tip show center", l("Pokazuje środek masy, linię ciężkości i punkt jej trafienia."));
            L.RegSTR("Show force", l("Obciążenie"));
            L.RegSTR("Tip show force", l("Pokazuje strzałki obciążeń, oś, wokół której by przewróciły bryłę, i współczynnik bezpieczeństwa."));

            L.RegSTR("Button sequence", l("Zapisz obrazy…"));
            // The tooltip explains that frames are captured from the viewport as currently
            // displayed. The Polish text keeps that meaning, including the advice to switch
            // display elements off first.
            L.RegSTR("Tip sequence", l("Zapisuje ruch jako numerowane obrazy przechwycone z widoku w jego bieżącym trybie wyświetlania. Aby mieć same obiekty, wyłącz najpierw elementy wyświetlania."));
            L.RegSTR("Sequence title", l("Zapisz sekwencję"));
            L.RegSTR("Sequence folder", l("Folder"));
            L.RegSTR("Sequence prefix", l("Przedrostek nazwy"));
            L.RegSTR("Sequence format", l("Format"));
            L.RegSTR("Sequence fps", l("Klatek na sekundę"));
            L.RegSTR("Sequence count", l("{0} obrazów ({1} s ruchu)"));
            // {0} is the full frame count and {1} the cap. For example, 900 and 500 read "900
            // obrazów — zapisanych zostanie tylko pierwszych 500".
            L.RegSTR("Sequence count capped", l("{0} obrazów — zapisanych zostanie tylko pierwszych {1}"));
            L.RegSTR("Sequence transparent", l("Przezroczyste tło"));
            // Pairs with the transparent-background label above and limits it to PNG, since JPEG
            // has no alpha channel.
            L.RegSTR("Tip sequence transparent", l("Tylko PNG — JPEG nie ma kanału alfa. Siatka i osie są wtedy pomijane."));
            L.RegSTR("Sequence needs folder", l("Najpierw wybierz folder."));
            // {0} is seconds and {1} a core count, for example "obliczono w 3.2 s (8 rdzeni)".
            L.RegSTR("Solve elapsed", l("obliczono w {0} s ({1} rdzeni)"));
            L.RegSTR("Fast solve", l("Szybko"));
            // This tooltip and the collapse note two lines below both say that a fast solve is not
            // repeatable. The two texts should stay consistent if either is edited.
            L.RegSTR("Tip fast solve", l("Tylko dla silnika kolizji. Kilka razy szybciej, ale ta sama scena policzona dwa razy kończy się nieco inaczej - kilka obiektów przesuwa się nawet o pół pudełka. Wyłącz, gdy liczby mają być porównywalne."));
            L.RegSTR("Collapse fast solve", l("obliczono w trybie szybkim - ponowne uruchomienie da nieco inny wynik"));
            L.RegSTR("Solving title", l("Trwa symulacja"));
            L.RegSTR("Solving bodies", l("{0} brył · {1}%"));
            L.RegSTR("Solving hint", l("Esc lub Zatrzymaj kończy wcześniej - to, co obliczono, zostaje zachowane."));
            L.RegSTR("Solving stopping", l("Zatrzymywanie…"));
            // Used when the frame count is an estimate. {1} is the duration of the last motion in
            // seconds. The next key covers the case where no estimate exists and shows only the
            // upper limit.
            L.RegSTR("Sequence count estimate", l("około {0} obrazów (ostatni ruch: {1} s)"));
            L.RegSTR("Sequence count unknown", l("Liczba obrazów zależy od długości ruchu (najwyżej {0})."));
            L.RegSTR("Simulate progress", l("Symulacja {0} brył… {1}%"));
            L.RegSTR("Simulate stopped", l("Zatrzymano - reszta ruchu nie została obliczona"));
            L.RegSTR("Sequence progress", l("Zapisywanie obrazu {0} z {1}…"));
            L.RegSTR("Sequence saved", l("Zapisano {0} obrazów w {1}"));
            // {0} is the number of images kept and {1} the folder. The wording matches "Sequence
            // saved", with "Zatrzymano" added in front.
            L.RegSTR("Sequence stopped", l("Zatrzymano - zachowano {0} obrazow w {1}"));
            L.RegSTR("Sequence not supported", l("Ta platforma nie moze zapisywac plikow obrazow - biblioteka rysowania jest niedostepna."));
            L.RegSTR("Button browse", l("Przeglądaj…"));
            L.RegSTR("Button save", l("Zapisz"));
            L.RegSTR("Button cancel", l("Anuluj"));
            L.RegSTR("Tip show labels", l("Wyłącza etykiety werdyktu, gdy wiele brył się nakłada. Środek masy, linia ciężkości i wielokąt podparcia pozostają."));
            // {0} and {1} fill the support description and its kind in parentheses, matching the
            // last two placeholders of "Compact body" further down.
            L.RegSTR("Compact rolling", l("  toczy się — kontakt się przesuwa, nie ma kąta przewrócenia   podparcie {0} ({1})"));
            L.RegSTR("Rolling motion", l("  toczyła się — kontakt się przesuwał, zamiast przewrócenia"));
            L.RegSTR("UNDEFINED", l("NIEOKREŚLONY"));
            // {2} is a unit name with "^2" appended. With {1}=12.5 and {2}=mm the text reads "pole
            // 12.5 mm^2".
            L.RegSTR("Support report", l("  Podparcie: {0}   pole {1} {2}^2   punkty styku {3}"));
            L.RegSTR("Force report", l("  Ciężar {0} N   siła przewracająca {1} N na wysokości {2}   siła poślizgu {3} N   a/g {4}"));
            // Mass is fixed in grams, while volume uses the model unit cubed through {2}^3, for
            // example "cm^3".
            L.RegSTR("Mass report", l("  Masa {0} g   objętość {1} {2}^3"));
            L.RegSTR("Center of mass report", l("  Środek masy {0}, {1}, {2}"));
            L.RegSTR("Mass source report", l("  Masa jest {0}, obliczona z: {1}"));
            // These feminine adjective forms agree with "Masa" as it appears in the Mass source
            // report line.
            L.RegSTR("exact", l("dokładna"));
            L.RegSTR("approximate", l("przybliżona"));
            // {0} counts parts that had no Density user text, and {1} is the default density in
            // g/cm³.
            L.RegSTR("Default density used", l("{0} część(i) nie miały tekstu użytkownika „Density“ — użyto wartości domyślnej {1} g/cm³."));

            // Formularz.
            L.RegSTR("Balance form title", l("Symulacja równowagi"));
            L.RegSTR("Section objects", l("Obiekty"));
            L.RegSTR("Section options", l("Opcje"));
            L.RegSTR("Section force", l("Siła zewnętrzna"));
            L.RegSTR("Section result", l("Wynik"));
            L.RegSTR("Column layer", l("Warstwa"));
            L.RegSTR("Column name", l("Nazwa"));
            L.RegSTR("Column material", l("Materiał"));
            L.RegSTR("Button add objects", l("Dodaj obiekty"));
            L.RegSTR("Tip add objects", l("Dodaje do listy obiekty do analizy. Używa bieżącego zaznaczenia w widoku, a jeśli go nie ma, prosi o wskazanie."));
            L.RegSTR("Tip friction table", l("Edytuje współczynnik tarcia statycznego dla każdej nazwy materiału. Wspólne dla wszystkich modeli."));
            L.RegSTR("Button defaults", l("Wartości domyślne"));
            L.RegSTR("Friction table title", l("Tabela tarcia materiałów"));
            // The default friction is written with a Polish decimal comma, "0,4", because this is
            // display text and not a parsed value.
            L.RegSTR("Friction table note", l("Tarcie statyczne według nazwy materiału. Obiekty znajdują je przez tekst użytkownika „Material”, a wszystkie modele je współdzielą. Puste pole oznacza domyślne 0,4."));
            L.RegSTR("Friction table reset ask", l("Przywrócić wbudowane wartości? Materiały dodane przez użytkownika zostaną zachowane."));
            // The placeholders are reversed relative to their numbering: {1}, the rejected entry,
            // comes first in quotes and {0}, the material, comes last. The callers' argument order
            // stays the same.
            L.RegSTR("Friction table bad value", l("„{1}” nie jest prawidłowym współczynnikiem tarcia dla {0}. Podaj liczbę od 0 do 10."));
            L.RegSTR("Friction table save failed", l("Nie udało się zapisać tabeli tarcia do {0}."));
            L.RegSTR("Button add", l("Dodaj"));
            L.RegSTR("Button remove", l("Usuń"));
            L.RegSTR("Button clear", l("Wyczyść"));
            L.RegSTR("Button analyze", l("Analizuj"));
            L.RegSTR("Button simulate", l("Symuluj"));
            L.RegSTR("Button stop", l("Zatrzymaj"));
            // Stop and Esc are described as doing the same thing: they end playback and jump to
            // the final pose.
            L.RegSTR("Tip stop", l("Zatrzymuje odtwarzanie i przeskakuje do końcowego położenia. Esc działa tak samo."));
            // {0} is the time limit in seconds. The note explains that rolling bodies do not come
            // to rest by themselves.
            L.RegSTR("Collapse still moving", l("wciąż w ruchu po osiągnięciu limitu {0} s — toczące się bryły nie zatrzymują się same"));
            L.RegSTR("Collapse sustained", l("obciazenie dziala dalej, wiec bryla ciagle przyspiesza - im dalej dojedzie, tym mocniej uderza. Aby popchnac i puscic, wylacz obciazenie ciagle."));
            // {0} counts bodies that already overlap at the start. The hint refers to the "Stałe"
            // column label registered further down, so renaming that column means editing this
            // text too.
            L.RegSTR("Collapse concave", l("{0} brył już na starcie zachodzi na siebie — kolizje liczone są na otoczkach wypukłych, więc wklęsła podpora taka jak schody połyka to, co na niej stoi. Zaznacz Stałe dla nieruchomych podpór."));
            L.RegSTR("Collapse fixed", l("{0} bryl oznaczono jako Stale - nie ruszaja sie, wiec to, co w nie uderzy, tam sie zatrzyma"));
            L.RegSTR("Button close", l("Zamknij"));
            L.RegSTR("Label accuracy", l("Dokładność"));
            L.RegSTR("Label ground", l("Podłoże"));
            L.RegSTR("Label bodies", l("Podział na bryły"));
            L.RegSTR("Label push height", l("Wysokość nacisku"));
            L.RegSTR("Label force newton", l("Siła (N)"));
            L.RegSTR("Live update", l("Przelicz automatycznie, gdy obiekty się poruszą"));
            L.RegSTR("Select objects to add", l("Wybierz obiekty do dodania"));
            L.RegSTR("Missing object", l("(usunięty)"));
            // Three placeholders: body count, summary text and milliseconds. The "with load"
            // variant further down adds a fourth.
            L.RegSTR("Summary line", l("{0} bryły   {1}   ({2} ms)"));
            L.RegSTR("Form body line", l("{0}   masa {1} g"));
            L.RegSTR("Pick the force application point", l("Wskaż punkt przyłożenia siły"));
            L.RegSTR("Pick the force direction", l("Wskaż kierunek siły"));
            L.RegSTR("Force never fails", l("W tym kierunku bryła nie przewróci się, nie poślizgnie ani nie podniesie przy żadnej wartości siły."));
            // The inner \" escapes keep the ∞ symbol quoted in the output. The explanation states
            // that "∞" means the failure cannot occur.
            L.RegSTR("Force factors", l("  Ile razy obciążenia mogą wzrosnąć, zanim nastąpi:  przewrócenie x{0}   poślizg x{1}   podniesienie x{2}   (\"∞\" = nie może wystąpić)"));
            L.RegSTR("Zero friction", l("Tarcie wynosi 0 — każde obciążenie poziome powoduje poślizg. Podaj współczynnik tarcia."));
            L.RegSTR("Column mass", l("Masa"));
            L.RegSTR("Column force", l("Obciążenie"));
            L.RegSTR("Column point", l("Punkt"));
            L.RegSTR("Column direction", l("Kierunek"));
            L.RegSTR("Column newton", l("N"));
            // The text in parentheses defines the unchecked state as push and release, matching
            // the Collapse sustained message above.
            L.RegSTR("Sustained load", l("Obciążenie działa dalej po rozpoczęciu przewracania (wyłączone = pchnij i puść)"));
            L.RegSTR("Button reset", l("Przywróć"));
            L.RegSTR("Summary with load", l("{0} bryły   ciężar własny: {1}   z obciążeniem: {2}   ({3} ms)"));
            L.RegSTR("HOLD holds", l("WYTRZYMUJE"));
            L.RegSTR("HOLD fails", l("ZAWODZI"));
            // Failure-mode words: tipping, sliding, lifting and none.
            L.RegSTR("mode tip", l("przewrócenie"));
            L.RegSTR("mode slide", l("poślizg"));
            L.RegSTR("mode lift", l("podniesienie"));
            L.RegSTR("mode none", l("brak"));

            L.RegSTR("Cannot settle", l("Nie można znaleźć położenia spoczynkowego dla tej bryły."));
            // {0} is the number of tip-overs performed before settling stopped without coming to
            // rest.
            L.RegSTR("Settle did not converge", l("Po {0} przewróceniach nadal się nie zatrzymała. Bryły zakrzywione mogą nigdy się nie zatrzymać."));
            L.RegSTR("Load lifts or slides", l("Obciążenie podnosi lub przesuwa bryłę — model obrotu quasi-statycznego nie potrafi tego odwzorować. Zmniejsz siłę lub sprawdź wartości krytyczne."));
            L.RegSTR("Balanced on edge", l("Środek masy leży dokładnie nad punktem styku — równowaga obojętna, brak kierunku upadku."));
            L.RegSTR("Already resting", l("  Już w położeniu spoczynkowym — obrót nie jest potrzebny."));
            // {0} is the tip count and {1} the total rotation in degrees, for example "po 3
            // przewróceniu(ach), obrót łącznie 90°".
            L.RegSTR("Settled", l("  Zatrzymała się po {0} przewróceniu(ach), obrót łącznie {1}°."));
            L.RegSTR("Dropped to ground", l("  Obniżono o {0} na wspólną płaszczyznę podłoża."));

            // Each key is an English prefix followed by an option name, such as "accuracy Exact"
            // or "bodies Separate". The prefix and the option name must match exactly.
            L.RegSTR("accuracy Exact", l("Dokładna"));
            L.RegSTR("accuracy Fast", l("Szybka"));
            L.RegSTR("ground Auto", l("Automatycznie"));
            L.RegSTR("ground World", l("Globalna XY"));
            L.RegSTR("ground CPlane", l("Płaszczyzna K"));
            L.RegSTR("bodies AllAsOne", l("Wszystko jako jedno"));
            L.RegSTR("bodies ByTopGroup", l("Według grupy"));
            L.RegSTR("bodies ByProximity", l("Według bliskości"));
            L.RegSTR("bodies Separate", l("Wg obiektów"));
            L.RegSTR("Label physics", l("Fizyka"));
            L.RegSTR("physics Auto", l("Automatycznie"));
            L.RegSTR("physics Tipping", l("Całkowanie przewracania"));
            L.RegSTR("physics Settle", l("Połóż (bez bezwładności)"));
            L.RegSTR("physics Engine", l("Silnik kolizji"));
            // Describes the choice made by Auto: the engine when bodies can collide, tipping
            // integration otherwise. Settle ignores inertia and other bodies.
            L.RegSTR("Tip physics", l("Automatycznie używa silnika tylko wtedy, gdy bryły mogą się zderzyć, inaczej całkowania przewracania. Połóż odrzuca bezwładność i zatrzymuje się w pierwszym położeniu spoczynkowym — pomoc modelarska, która nie widzi innych brył."));
            // Support-hull kinds in Polish: surface, line, point and none.
            L.RegSTR("hull Polygon", l("powierzchnia"));
            L.RegSTR("hull Segment", l("linia"));
            L.RegSTR("hull Point", l("punkt"));
            L.RegSTR("hull Empty", l("brak"));
            // The tooltip states roughly 0,1% volume error for the fast mode, with the same
            // verdict.
            L.RegSTR("Tip accuracy", l("Dokładnie: całkowanie bryły. Szybko: siatka renderu — dużo szybciej, błąd objętości ok. 0,1%. Werdykt ten sam."));
            L.RegSTR("Tip ground", l("Płaszczyzna, na której stoi bryła. Auto przechodzi przez najniższy punkt wyboru."));
            L.RegSTR("Tip ground level", l("Wysokość płaszczyzny podłoża (jednostki modelu). Tylko dla World XY i CPlane."));
            L.RegSTR("Tip bodies", l("Jak wybór dzieli się na bryły sztywne — wszystko jako jedna / wg grup / wg bliskości / wg obiektów. Symulacja zawalenia wymaga wg obiektów."));
            L.RegSTR("Tip push height", l("Wysokość przyłożenia podanej siły wywracającej. 0 = wysokość środka masy. Nie przesuwa obciążeń."));
            L.RegSTR("Tip force newton", l("Wartość w niutonach nadawana następnemu dodanemu obciążeniu. 1 kG to około 9,81 N."));
            L.RegSTR("Tip speed", l("Szybkość odtwarzania. Fizyka jest rozwiązywana raz na początku, więc zmienia się tylko szybkość obserwacji."));
            // The verdict names appear here in English, while the same words registered above have
            // Polish texts.
            L.RegSTR("Tip marginal angle", l("Poniżej tego kąta przewrócenia bryła jest raportowana jako MARGINAL zamiast STABLE."));

            // Kolumny siatki bryl.
            L.RegSTR("Column density", l("Gęstość"));
            L.RegSTR("Column friction", l("Tarcie"));
            L.RegSTR("Column fixed", l("Stałe"));
            // The verdict text for fixed bodies, paired with the Fixed column header.
            L.RegSTR("verdict fixed", l("STALE"));

            // Menu edycji brył.
            L.RegSTR("Menu apply to", l("Dotyczy {0} zaznaczonych obiektow. Zostaw puste, aby uzyc wartosci z dokumentu."));
            L.RegSTR("Menu set density", l("Ustaw gestosc..."));
            L.RegSTR("Menu set friction", l("Ustaw tarcie..."));
            L.RegSTR("Menu fixed off", l("Usun stale"));
            L.RegSTR("Menu fixed on", l("Oznacz jako stale"));
            L.RegSTR("value overridden", l("zmieniono"));
            L.RegSTR("density default", l("domyślna"));
            // Shown when density comes from the enclosing block rather than the object itself.
            L.RegSTR("density inherited", l("z bloku nadrzędnego"));

            // States the fallback order for density: Density user text, then material name, then
            // 1,0. It also states that edits here are stored with the analysis and never written
            // to the object.
            L.RegSTR("Tip density column", l("g/cc z tekstu użytkownika Density lub z nazwy materiału. Gdy brak obu, przyjmuje się 1,0. Gęstość i tarcie można tu edytować — zmiana jest zapisywana wraz z tą analizą i nigdy nie trafia do obiektu."));
            L.RegSTR("Tip list grip", l("Przeciagnij, aby zmienic wysokosc listy obiektow."));
            L.RegSTR("Tip simulate", l("Z bezwładnością — zachowuje prędkość przy każdym lądowaniu i może toczyć się dalej."));
            L.RegSTR("Tip reset", l("Przywraca wszystko, łącznie z punktami obciążeń."));
            L.RegSTR("Tip analyze", l("Przelicz ponownie. Po zmianie CPlane, jednostek, tolerancji lub tabeli materiałów."));
            L.RegSTR("Analyzing", l("Analizowanie…"));
            L.RegSTR("Progress mass", l("Obliczanie masy"));
            L.RegSTR("Progress contact", l("Obliczanie styku i stabilności"));

            // Skrócone wiersze wyniku w formularzu.
            L.RegSTR("Compact body", l("  przechylenie o {0}° powoduje upadek   zapas {1}   podparcie {2} ({3})"));
            // {0} is the load count and {1} the force in newtons. The arrow leads to the outcome
            // in {2}.
            L.RegSTR("Compact load", l("  obciążeń {0}, {1} N → {2}"));
            // Four values separated by middle dots: outcome, seconds, degrees and impact count.
            L.RegSTR("Compact motion", l("  {0} · {1} s · {2}° · uderzeń {3}"));
            // {0} is the number of colliding bodies, {1} the number moved and {2} the duration in
            // seconds.
            L.RegSTR("Compact collapse", l("  zawalenie — {0} bryły w kolizji, {1} przesunięte, {2} s"));

            // Animacja ruchu.
            L.RegSTR("Label ground level", l("Z podłoża"));
            L.RegSTR("Label marginal angle", l("Kąt graniczny"));
            L.RegSTR("Section animation", l("Ruch (Symuluj)"));
            L.RegSTR("Label speed", l("Odtwarzanie"));
            L.RegSTR("Show animation", l("Pokaż ruch (wyłączone = przejdź od razu do położenia końcowego)"));
            // {0} takes one of the "outcome …" phrases that follow.
            L.RegSTR("Animation outcome", l("Przewrócenie: {0}"));
            L.RegSTR("outcome overturned", l("zatrzymała się w nowym położeniu"));
            L.RegSTR("outcome returned", l("przechyliła się, ale wróciła"));
            L.RegSTR("outcome still moving", l("wciąż w ruchu na koniec symulacji"));
            L.RegSTR("outcome aborted", l("przerwano — poza tym, co ten model potrafi odwzorować"));
            L.RegSTR("outcome did not start", l("nie przewraca się"));

            L.RegSTR("Cannot animate", l("Nie można animować tej bryły."));
            L.RegSTR("Will not tip", l("Statycznie stabilna i nic jej nie popycha — dodaj obciążenie lub najpierw ją przechyl."));
            // {0} is the gap above the ground, in model units. Free fall is not modelled, so the
            // body is lowered before the animation.
            L.RegSTR("Dropped before animating", l("Bryła unosiła się {0} nad podłożem — została opuszczona przed animacją (swobodny spadek nie jest modelowany)."));
            L.RegSTR("Too many impacts", l("Więcej niż {0} uderzeń — bryła nadal się przewraca."));
            L.RegSTR("Animation stalled", l("Obrót przestał postępować — styk jest zdegenerowany."));
            // {0} is the time limit in seconds. Compare "Collapse still moving", which reports the
            // same limit for the collision path.
            L.RegSTR("Animation time limit", l("Osiągnięto limit {0} s, a bryła nadal się poruszała."));

            // Ostrzeżenia i komunikaty analizy.
            L.RegSTR("Cannot judge without contact", l("Brak styku — nie można ocenić stabilności."));
            L.RegSTR("Center of mass at or below ground", l("Środek masy leży na płaszczyźnie podłoża lub poniżej — kąt przewrócenia jest nieokreślony."));
            L.RegSTR("Point contact verdict", l("Styk punktowy — nie ma pola podparcia, każde zaburzenie ją przewraca."));
            L.RegSTR("Line contact verdict", l("Styk liniowy — może się swobodnie przewrócić wokół tej linii."));
            // {0} is the force needed to slide and {1} the force needed to tip, both in newtons.
            L.RegSTR("Slides before tipping", l("Poślizg przed przewróceniem: poślizg wymaga {0} N, przewrócenie {1} N."));
            // {0} counts unselected group members added so that each group stays one rigid body.
            // The following key reports how many of those are hidden or locked.
            L.RegSTR("Group members auto included", l("Dołączono {0} niezaznaczonych elementów grupy, aby każda grupa pozostała jedną bryłą sztywną."));
            L.RegSTR("Hidden or locked members included", l("Z tego {0} jest ukrytych lub zablokowanych — ich masa jest liczona."));
            L.RegSTR("Partial group selection", l("{0} grup(y) są zaznaczone tylko częściowo. Bryła sztywna może być niekompletna."));
            L.RegSTR("Ambiguous group membership", l("{0} obiekt(ów) należą do nachodzących na siebie grup — grupa nadrzędna jest niejednoznaczna."));
            // {0} is the depth by which the geometry reaches below the ground plane.
            L.RegSTR("Below ground plane", l("Geometria sięga {0} poniżej płaszczyzny podłoża."));
            L.RegSTR("No contact found", l("Nie znaleziono punktów styku w zakresie {0}. Sprawdź płaszczyznę podłoża."));
            // {0} names the contact kind, taking a word such as "punkt" or "linia" from the hull
            // table above.
            L.RegSTR("Degenerate contact", l("Styk to {0} — przy założeniu bryły sztywnej statycznie niestabilny. Sprężyste spłaszczenie jest poza zakresem tej analizy."));
            L.RegSTR("Tolerance induced support", l("Pole podparcia powstaje tylko z powierzchni zakrzywionych w zakresie {0} — rzeczywisty styk to punkt lub linia. Stabilność jest przeszacowana."));
            L.RegSTR("Brep is not a closed solid", l("Obiekt nie jest zamkniętą bryłą. Powierzchnie otwarte dają wiarygodne, ale błędne objętości."));
            L.RegSTR("Extrusion is not a closed solid", l("Wyciągnięcie nie ma zamknięć. Otwarte wyciągnięcia dają błędne objętości."));
            L.RegSTR("Mesh is not closed", l("Siatka nie jest zamknięta."));
            L.RegSTR("SubD is not a closed solid", l("SubD nie jest zamkniętą bryłą."));
            L.RegSTR("SubD to mesh conversion failed", l("Nie udało się przekształcić SubD w siatkę."));
            // {0} carries the unsupported geometry type name verbatim.
            L.RegSTR("Unsupported geometry type", l("Nieobsługiwany typ geometrii: {0}"));
            L.RegSTR("Volume is zero or negative", l("Objętość jest zerowa lub ujemna ({0})."));
            L.RegSTR("Transform failed", l("Nie udało się przekształcić geometrii."));
            L.RegSTR("Mass computation failed", l("Obliczenie masy nie udało się."));
            // {0} is the nesting limit. The text suggests a cyclic block definition as a possible
            // cause.
            L.RegSTR("Block nesting too deep", l("Zagnieżdżenie bloków przekracza {0} poziomów. Możliwa definicja cykliczna."));
            L.RegSTR("Block definition missing", l("Brak definicji bloku."));
            // The text nests two kinds of quotes: Polish „ “ around the user-text name, and
            // escaped ASCII quotes around the unreadable value {0}.
            L.RegSTR("Density value unreadable", l("Tekst użytkownika „Density“ \"{0}\" nie jest liczbą dodatnią. Użyta zostanie wartość domyślna."));
        }
    }
}
