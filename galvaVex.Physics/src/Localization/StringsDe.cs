/*
 * Registers German (de-DE) text on a Localizer for the balance analysis, motion simulation,
 * image-sequence export and friction-table messages, labels and tooltips. Register makes one
 * RegSTR call per entry. Each call pairs a key string with a tuple holding the culture name and
 * the translated text. The class keeps no state of its own, so its whole effect is the series of
 * calls made on the Localizer passed in. Many translations contain composite-format placeholders
 * such as {0}, which need matching arguments wherever the entry is shown.
 */
using ZensaVan.Localization;

namespace galvaVex.Physics.Localization
{
    /// <summary>
    /// Static and internal, so there is no instance to create and only code in the same assembly
    /// can reach it; Register is its only member.
    /// </summary>
    internal static class StringsDe
    {
        /// <summary>
        /// L must not be null: a null argument throws NullReferenceException at the first RegSTR
        /// call, before any entry has been passed on. The calls run strictly in source order and
        /// return nothing.
        /// </summary>
        public static void Register(Localizer L)
        {
            // The first argument is the key that identifies the entry, and the tuple's second item
            // is its de-DE text. A translation can therefore be changed by editing only the text
            // while the key stays as it is.
            L.RegSTR("Select solid objects to analyze balance", ("de-DE", "Volumenkörper für die Gleichgewichtsanalyse wählen"));
            // The key has no placeholder, but the German text uses {0} for the number of invalid
            // objects. Keys here are short labels rather than templates, so the placeholders an
            // entry needs are set by its translation text.
            L.RegSTR("Invalid objects selected", ("de-DE", "{0} Objekt(e) sind keine geschlossenen Volumenkörper. Sie sind jetzt ausgewählt — korrigieren und erneut ausführen."));
            L.RegSTR("Nothing to analyze", ("de-DE", "Nichts zu analysieren."));
            L.RegSTR("Mass is zero", ("de-DE", "Die Gesamtmasse ist 0 — der Schwerpunkt ist nicht definiert."));
            // Report header with six placeholders, {0} through {5}, in the order body count,
            // ground, bodies, accuracy, contact tolerance and elapsed milliseconds. Every index
            // must stay within the arguments supplied when the line is formatted.
            L.RegSTR("Analysis header", ("de-DE", "--- BalanceSim: {0} Körper   Boden={1}  Körper={2}  Genauigkeit={3}  Kontakttoleranz={4}   ({5} ms)"));
            // {0} and {1} form a "current of total" pair; for example, 2 and 5 give "[Körper
            // 2/5]". {2} is the top group and {3} the parts.
            L.RegSTR("Body header", ("de-DE", "[Körper {0}/{1}]  oberste Gruppe: {2}   Teile: {3}"));
            // The two leading spaces indent this verdict line under the unindented body header.
            // {1} is followed by a literal degree sign, so the argument should be a bare number.
            L.RegSTR("Verdict line", ("de-DE", "  {0}   Kippwinkel: {1}°   Reserve: {2}"));
            // Verdict words are written in upper case to match their upper-case keys. STABLE,
            // MARGINAL, UNSTABLE, ROLLING and, below, SUPPORTED and UNDEFINED each have their own
            // entry.
            L.RegSTR("STABLE", ("de-DE", "STABIL"));
            L.RegSTR("MARGINAL", ("de-DE", "GRENZWERTIG"));
            L.RegSTR("UNSTABLE", ("de-DE", "INSTABIL"));
            L.RegSTR("ROLLING", ("de-DE", "ROLLEND"));

            L.RegSTR("SUPPORTED", ("de-DE", "GESTÜTZT"));
            // This entry also begins with two spaces, like the other indented report lines
            // registered here, so it lines up beneath a verdict line.
            L.RegSTR("Compact supported", ("de-DE", "  liegt auf einem anderen Körper — Werte auf Bodenbasis gelten nicht"));
            L.RegSTR("Show labels", ("de-DE", "Beschriftungen"));
            L.RegSTR("Button edit", ("de-DE", "Bearbeiten"));
            L.RegSTR("Show support", ("de-DE", "Auflager"));
            L.RegSTR("Tip show support", ("de-DE", "Auflagerfläche und kritische Kippachse anzeigen."));
            L.RegSTR("Show center", ("de-DE", "Schwerpunkt"));
            L.RegSTR("Tip show center", ("de-DE", "Schwerpunkt, Schwerelinie und deren Auftreffpunkt anzeigen."));
            L.RegSTR("Show force", ("de-DE", "Last"));
            L.RegSTR("Tip show force", ("de-DE", "Lastpfeile, die davon betroffene Kippachse und den Sicherheitsfaktor anzeigen."));
            L.RegSTR("Button sequence", ("de-DE", "Bilder speichern…"));
            // The tooltip text spans several sentences in one string. The note about switching
            // display toggles off is plain text, not a placeholder.
            L.RegSTR("Tip sequence", ("de-DE", "Speichert die Bewegung als nummerierte Bilder, aufgenommen aus dem Viewport im aktuellen Anzeigemodus. Für reine Objekte zuerst die Anzeige-Schalter ausschalten."));

            L.RegSTR("Sequence title", ("de-DE", "Bildsequenz speichern"));
            L.RegSTR("Sequence folder", ("de-DE", "Ordner"));
            L.RegSTR("Sequence prefix", ("de-DE", "Dateiname"));
            L.RegSTR("Sequence format", ("de-DE", "Format"));
            L.RegSTR("Sequence fps", ("de-DE", "Bilder pro Sekunde"));
            // {0} is a frame count and {1} a duration in seconds. For example, arguments 90 and 3
            // produce "90 Bilder (3 s Bewegung)".
            L.RegSTR("Sequence count", ("de-DE", "{0} Bilder ({1} s Bewegung)"));

            // Two counts appear here: {0} is the total number of frames and {1} is how many are
            // actually saved. For example, 1200 and 1000 read "1200 Bilder — nur die ersten 1000
            // werden gespeichert".
            L.RegSTR("Sequence count capped", ("de-DE", "{0} Bilder — nur die ersten {1} werden gespeichert"));
            L.RegSTR("Sequence transparent", ("de-DE", "Transparenter Hintergrund"));
            // The PNG-only restriction and the dropping of grid and axes are stated as fixed text;
            // no argument feeds into this tooltip.
            L.RegSTR("Tip sequence transparent", ("de-DE", "Nur PNG — JPEG hat keinen Alphakanal. Raster und Achsen bleiben dann weg."));

            L.RegSTR("Sequence needs folder", ("de-DE", "Bitte zuerst einen Ordner wählen."));
            // {0} is the solve time in seconds and {1} is the number of cores.
            L.RegSTR("Solve elapsed", ("de-DE", "in {0} s berechnet ({1} Kerne)"));
            L.RegSTR("Fast solve", ("de-DE", "Schnell"));
            L.RegSTR("Tip fast solve", ("de-DE", "Nur für die Kollisionsengine. Mehrfach schneller, aber dieselbe Szene endet bei zweimaligem Rechnen leicht anders - einige Objekte liegen bis zu eine halbe Boxbreite daneben. Ausschalten, wenn die Zahlen vergleichbar sein müssen."));
            L.RegSTR("Collapse fast solve", ("de-DE", "im Schnellmodus berechnet - ein erneuter Lauf weicht leicht ab"));
            L.RegSTR("Solving title", ("de-DE", "Simulation läuft"));
            // The percent sign is literal and comes straight after {1}, so the argument must be a
            // bare number. For example, 12 and 40 give "12 Körper · 40%".
            L.RegSTR("Solving bodies", ("de-DE", "{0} Körper · {1}%"));
            L.RegSTR("Solving hint", ("de-DE", "Esc oder Stopp beendet vorzeitig - das bisher Berechnete bleibt erhalten."));
            L.RegSTR("Solving stopping", ("de-DE", "Wird beendet…"));
            // {0} is an approximate frame count and {1} the length in seconds of the last run. The
            // companion "Sequence count unknown" entry takes only the maximum as {0}.
            L.RegSTR("Sequence count estimate", ("de-DE", "etwa {0} Bilder (letzter Lauf: {1} s)"));
            L.RegSTR("Sequence count unknown", ("de-DE", "Die Bildanzahl hängt von der Dauer der Bewegung ab (höchstens {0})."));
            // Same argument order as "Solving bodies": body count first, then a bare percentage
            // before the literal percent sign.
            L.RegSTR("Simulate progress", ("de-DE", "{0} Körper werden simuliert… {1}%"));
            L.RegSTR("Simulate stopped", ("de-DE", "Abgebrochen - die restliche Bewegung wurde nicht berechnet"));
            L.RegSTR("Sequence progress", ("de-DE", "Speichere Bild {0} von {1}…"));
            L.RegSTR("Sequence saved", ("de-DE", "{0} Bild(er) in {1} gespeichert"));
            // {0} is the number of kept images and {1} is the folder, in the same order as in
            // "Sequence saved" just above.
            L.RegSTR("Sequence stopped", ("de-DE", "Abgebrochen - {0} Bild(er) in {1} behalten"));
            L.RegSTR("Sequence not supported", ("de-DE", "Auf dieser Plattform konnen keine Bilddateien geschrieben werden - die Zeichenbibliothek fehlt."));
            L.RegSTR("Button browse", ("de-DE", "Durchsuchen…"));
            L.RegSTR("Button save", ("de-DE", "Speichern"));
            L.RegSTR("Button cancel", ("de-DE", "Abbrechen"));
            // Tooltip for the label toggle. It has no placeholders and says which overlays stay
            // visible when labels are hidden.
            L.RegSTR("Tip show labels", ("de-DE", "Blendet die Urteils-Beschriftungen aus, wenn viele Körper sich überlagern. Schwerpunkt, Schwerelinie und Auflagerfläche bleiben."));
            // Indented compact line for a rolling body. {0} is the support and {1} is the value
            // shown in parentheses.
            L.RegSTR("Compact rolling", ("de-DE", "  rollt — der Kontakt wandert, es gibt keinen Kippwinkel   Auflager {0} ({1})"));
            L.RegSTR("Rolling motion", ("de-DE", "  es ist gerollt — der Kontakt wanderte, statt zu kippen"));
            L.RegSTR("UNDEFINED", ("de-DE", "UNBESTIMMT"));
            // {2} is a length unit, and the literal "^2" after it marks the area as squared. The
            // "Mass report" entry uses "^3" on the same unit for volume. {3} counts contact
            // points.
            L.RegSTR("Support report", ("de-DE", "  Auflage: {0}   Fläche {1} {2}^2   Kontaktpunkte {3}"));
            // Five placeholders in order: weight, tipping force, its height, sliding force and the
            // a/g ratio. "N" after each force is literal text.
            L.RegSTR("Force report", ("de-DE", "  Gewicht {0} N   Kippkraft {1} N auf Höhe {2}   Gleitkraft {3} N   a/g {4}"));
            // Mass is fixed to grams by the literal "g". Volume takes its unit from {2}, cubed by
            // the literal "^3".
            L.RegSTR("Mass report", ("de-DE", "  Masse {0} g   Volumen {1} {2}^3"));
            // Three placeholders, one per coordinate, separated by literal commas.
            L.RegSTR("Center of mass report", ("de-DE", "  Schwerpunkt {0}, {1}, {2}"));
            L.RegSTR("Mass source report", ("de-DE", "  Masse ist {0}, berechnet aus: {1}"));
            // "exact" and "approximate" are registered as separate one-word entries under their
            // own keys.
            L.RegSTR("exact", ("de-DE", "exakt"));
            L.RegSTR("approximate", ("de-DE", "näherungsweise"));
            // The typographic German quotes around Density are literal characters. {1} is a number
            // that the literal g/cm³ follows.
            L.RegSTR("Default density used", ("de-DE", "{0} Teil(e) hatten keinen Benutzertext „Density“ — Standardwert {1} g/cm³ verwendet."));
            L.RegSTR("Balance form title", ("de-DE", "Gleichgewichtssimulation"));
            L.RegSTR("Section objects", ("de-DE", "Objekte"));
            L.RegSTR("Section options", ("de-DE", "Optionen"));
            L.RegSTR("Section force", ("de-DE", "Äußere Kraft"));
            L.RegSTR("Section result", ("de-DE", "Ergebnis"));
            L.RegSTR("Column layer", ("de-DE", "Ebene"));
            L.RegSTR("Column name", ("de-DE", "Name"));
            L.RegSTR("Column material", ("de-DE", "Material"));
            L.RegSTR("Button add objects", ("de-DE", "Objekte hinzufügen"));
            L.RegSTR("Tip add objects", ("de-DE", "Fügt die zu analysierenden Objekte der Liste hinzu. Nimmt die aktuelle Auswahl im Ansichtsfenster, sonst wird zur Auswahl aufgefordert."));
            L.RegSTR("Tip friction table", ("de-DE", "Bearbeitet den Haftreibungskoeffizienten je Materialname. Für alle Modelle gemeinsam."));
            L.RegSTR("Button defaults", ("de-DE", "Standardwerte"));
            L.RegSTR("Friction table title", ("de-DE", "Materialreibungstabelle"));
            // The default value 0,4 is part of the text with a German decimal comma, not a
            // placeholder. It does not follow any value passed when the text is shown.
            L.RegSTR("Friction table note", ("de-DE", "Haftreibung nach Materialname. Objekte finden den Wert über ihren Benutzertext „Material“, und alle Modelle teilen ihn. Ein leeres Feld bedeutet den Standardwert 0,4."));
            L.RegSTR("Friction table reset ask", ("de-DE", "Die integrierten Werte wiederherstellen? Selbst hinzugefügte Materialien bleiben erhalten."));
            // German word order puts the entered value before the material name, so {1} appears
            // before {0}. Positional indices keep their meaning wherever they stand. The 0 to 10
            // range is fixed text.
            L.RegSTR("Friction table bad value", ("de-DE", "„{1}“ ist kein gültiger Reibungskoeffizient für {0}. Geben Sie eine Zahl zwischen 0 und 10 ein."));
            L.RegSTR("Friction table save failed", ("de-DE", "Die Reibungstabelle konnte nicht nach {0} geschrieben werden."));
            L.RegSTR("Button add", ("de-DE", "Hinzufügen"));
            L.RegSTR("Button remove", ("de-DE", "Entfernen"));
            L.RegSTR("Button clear", ("de-DE", "Leeren"));
            L.RegSTR("Button analyze", ("de-DE", "Analysieren"));
            L.RegSTR("Button simulate", ("de-DE", "Simulieren"));
            L.RegSTR("Button stop", ("de-DE", "Stopp"));
            // Tooltip without placeholders. It says that Esc does the same as the stop button.
            L.RegSTR("Tip stop", ("de-DE", "Wiedergabe anhalten und zur Endlage springen. Esc tut dasselbe."));
            // {0} is the time limit in seconds. The remainder of the message is fixed text.
            L.RegSTR("Collapse still moving", ("de-DE", "beim Limit von {0} s noch in Bewegung — rollende Körper kommen von selbst nicht zur Ruhe"));
            L.RegSTR("Collapse sustained", ("de-DE", "die Last wirkt weiter, also wird der Korper immer schneller - je weiter er kommt, desto harter trifft er. Zum Anstossen und Loslassen die Dauerlast abschalten."));
            // The call's arguments continue on the next source line. The translation is still a
            // single string with one placeholder, {0}, for the number of bodies that overlap at
            // the start.
            L.RegSTR("Collapse concave", ("de-DE",
                "{0} Körper überlappen schon am Anfang — Kollisionen laufen über konvexe Hüllen, deshalb verschluckt ein konkaves Auflager wie eine Treppe, was darauf steht. Bei unbeweglichen Auflagern Fest anhaken."));
            L.RegSTR("Collapse fixed", ("de-DE", "{0} Korper sind als Fest markiert - sie bewegen sich nicht, was sie trifft bleibt dort stehen"));
            L.RegSTR("Button close", ("de-DE", "Schließen"));
            L.RegSTR("Label accuracy", ("de-DE", "Genauigkeit"));
            L.RegSTR("Label ground", ("de-DE", "Boden"));
            L.RegSTR("Label bodies", ("de-DE", "Körperteilung"));
            L.RegSTR("Label push height", ("de-DE", "Kraftangriffshöhe"));
            L.RegSTR("Label force newton", ("de-DE", "Kraft (N)"));
            L.RegSTR("Live update", ("de-DE", "Automatisch neu berechnen, wenn sich die Objekte bewegen"));
            L.RegSTR("Select objects to add", ("de-DE", "Objekte zum Hinzufügen wählen"));
            L.RegSTR("Missing object", ("de-DE", "(gelöscht)"));
            // Summary with three placeholders. The last one, {2}, sits inside literal parentheses
            // and is followed by "ms".
            L.RegSTR("Summary line", ("de-DE", "{0} Körper   {1}   ({2} ms)"));
            L.RegSTR("Form body line", ("de-DE", "{0}   Masse {1} g"));
            L.RegSTR("Pick the force application point", ("de-DE", "Angriffspunkt der Kraft wählen"));
            L.RegSTR("Pick the force direction", ("de-DE", "Kraftrichtung wählen"));
            L.RegSTR("Force never fails", ("de-DE", "In dieser Richtung kippt, gleitet oder hebt der Körper bei keiner Kraftgröße ab."));
            // The backslash-escaped double quotes and the ∞ sign are literal characters in the
            // text. Each of the three factors follows a literal "x", so a number such as 2.5 reads
            // "x2.5" in whatever format the caller supplies.
            L.RegSTR("Force factors", ("de-DE", "  Um welchen Faktor die Lasten wachsen können bis:  Kippen x{0}   Gleiten x{1}   Abheben x{2}   (\"∞\" = tritt nie ein)"));
            L.RegSTR("Zero friction", ("de-DE", "Die Reibung ist 0 — jede horizontale Last lässt den Körper gleiten. Bitte einen Reibungskoeffizienten angeben."));

            L.RegSTR("Column mass", ("de-DE", "Masse"));
            L.RegSTR("Column force", ("de-DE", "Last"));
            L.RegSTR("Column point", ("de-DE", "Punkt"));
            L.RegSTR("Column direction", ("de-DE", "Richtung"));
            L.RegSTR("Column newton", ("de-DE", "N"));
            L.RegSTR("Sustained load", ("de-DE", "Last wirkt weiter, nachdem das Kippen beginnt (aus = anschieben und loslassen)"));
            L.RegSTR("Button reset", ("de-DE", "Zurücksetzen"));
            // Four placeholders: body count, the self-weight verdict, the verdict under load and
            // milliseconds. It extends "Summary line" with one more field.
            L.RegSTR("Summary with load", ("de-DE", "{0} Körper   Eigengewicht: {1}   mit Last: {2}   ({3} ms)"));
            // Short outcome words follow, under keys that share a leading word: "HOLD …" for the
            // hold result and "mode …" for the failure mode. The "mode none" entry gives the word
            // for no failure mode.
            L.RegSTR("HOLD holds", ("de-DE", "HÄLT"));
            L.RegSTR("HOLD fails", ("de-DE", "VERSAGT"));
            L.RegSTR("mode tip", ("de-DE", "Kippen"));
            L.RegSTR("mode slide", ("de-DE", "Gleiten"));
            L.RegSTR("mode lift", ("de-DE", "Abheben"));
            L.RegSTR("mode none", ("de-DE", "keines"));
            L.RegSTR("Cannot settle", ("de-DE", "Für diesen Körper lässt sich keine Ruhelage finden."));
            // {0} is the number of tipping steps taken before the settle stopped.
            L.RegSTR("Settle did not converge", ("de-DE", "Nach {0} Kippvorgängen noch nicht in Ruhe. Gekrümmte Körper kommen unter Umständen nie zur Ruhe."));
            L.RegSTR("Load lifts or slides", ("de-DE", "Die Last hebt oder verschiebt den Körper — ein quasistatisches Rotationsmodell kann das nicht verfolgen. Kraft verringern oder die kritischen Werte prüfen."));
            L.RegSTR("Balanced on edge", ("de-DE", "Der Schwerpunkt liegt genau über dem Kontakt — indifferentes Gleichgewicht, keine Fallrichtung."));
            L.RegSTR("Already resting", ("de-DE", "  Schon in Ruhelage — keine Drehung nötig."));
            // Indented line with {0} as a step count and {1} as the total rotation, which the
            // literal degree sign follows.
            L.RegSTR("Settled", ("de-DE", "  Nach {0} Kippvorgang/-gängen in Ruhe, Gesamtdrehung {1}°."));
            L.RegSTR("Dropped to ground", ("de-DE", "  Um {0} auf die gemeinsame Bodenebene abgesetzt."));
            // Keys from here are grouped by a leading word, such as accuracy, ground, bodies,
            // physics or hull, followed by an option name. Equal German words under different
            // keys, for example "Automatisch" for both ground Auto and physics Auto, are separate
            // entries and can be changed independently.
            L.RegSTR("accuracy Exact", ("de-DE", "Exakt"));
            L.RegSTR("accuracy Fast", ("de-DE", "Schnell"));
            L.RegSTR("ground Auto", ("de-DE", "Automatisch"));
            L.RegSTR("ground World", ("de-DE", "Welt-XY"));
            L.RegSTR("ground CPlane", ("de-DE", "K-Ebene"));
            L.RegSTR("bodies AllAsOne", ("de-DE", "Alles als einer"));
            L.RegSTR("bodies ByTopGroup", ("de-DE", "Nach Gruppe"));
            L.RegSTR("bodies ByProximity", ("de-DE", "Nach Nähe"));
            L.RegSTR("bodies Separate", ("de-DE", "Pro Objekt"));
            L.RegSTR("Label physics", ("de-DE", "Physik"));
            L.RegSTR("physics Auto", ("de-DE", "Automatisch"));
            L.RegSTR("physics Tipping", ("de-DE", "Kipp-Integration"));
            L.RegSTR("physics Settle", ("de-DE", "Ablegen (ohne Trägheit)"));
            L.RegSTR("physics Engine", ("de-DE", "Kollisions-Engine"));
            L.RegSTR("Tip physics", ("de-DE", "Automatisch nutzt die Engine nur, wenn Körper sich treffen können, sonst die Kipp-Integration. Ablegen verwirft die Trägheit und hält in der ersten Ruhelage — eine Modellierhilfe, die andere Körper ignoriert."));
            // The hull words (area, line, point, none) are separate from "Column point", even
            // though "Punkt" appears in both.
            L.RegSTR("hull Polygon", ("de-DE", "Fläche"));
            L.RegSTR("hull Segment", ("de-DE", "Linie"));
            L.RegSTR("hull Point", ("de-DE", "Punkt"));
            L.RegSTR("hull Empty", ("de-DE", "keiner"));
            // The 0,1 % volume error is literal text with a German decimal comma. It does not come
            // from a computed value.
            L.RegSTR("Tip accuracy", ("de-DE", "Exakt: Volumenkörper integrieren. Schnell: Rendernetz — viel schneller, Volumenfehler ca. 0,1 %. Gleiches Urteil."));
            L.RegSTR("Tip ground", ("de-DE", "Ebene, auf der der Körper steht. Auto verläuft durch den tiefsten Punkt der Auswahl."));
            L.RegSTR("Tip ground level", ("de-DE", "Höhe der Bodenebene (Modelleinheiten). Nur für World XY und CPlane."));
            L.RegSTR("Tip bodies", ("de-DE", "Wie die Auswahl in Starrkörper geteilt wird — alles als einer / pro Gruppe / nach Nähe / pro Objekt. Die Einsturzsimulation braucht pro Objekt."));
            L.RegSTR("Tip push height", ("de-DE", "Höhe, in der die berichtete Kippkraft angreift. 0 = Schwerpunkthöhe. Verschiebt Ihre Lasten nicht."));
            // The 9,81 N conversion is fixed text. The tooltip takes no arguments.
            L.RegSTR("Tip force newton", ("de-DE", "Größe in Newton für die nächste hinzugefügte Last. 1 kp entspricht etwa 9,81 N."));
            L.RegSTR("Tip speed", ("de-DE", "Wiedergabegeschwindigkeit. Die Physik wird vorab einmal gelöst, das ändert also nur das Zuschauen."));
            L.RegSTR("Tip marginal angle", ("de-DE", "Unter diesem Kippwinkel wird MARGINAL statt STABLE gemeldet."));
            L.RegSTR("Column density", ("de-DE", "Dichte"));
            L.RegSTR("Column friction", ("de-DE", "Reibung"));
            L.RegSTR("Column fixed", ("de-DE", "Fest"));
            L.RegSTR("verdict fixed", ("de-DE", "FEST"));
            // {0} is the number of selected objects that a per-object menu value would apply to.
            L.RegSTR("Menu apply to", ("de-DE", "Gilt für die {0} ausgewählten Objekte. Leer lassen, um den Dokumentwert zu benutzen."));
            L.RegSTR("Menu set density", ("de-DE", "Dichte setzen..."));
            L.RegSTR("Menu set friction", ("de-DE", "Reibung setzen..."));
            L.RegSTR("Menu fixed off", ("de-DE", "Fest aufheben"));
            L.RegSTR("Menu fixed on", ("de-DE", "Als fest markieren"));
            L.RegSTR("value overridden", ("de-DE", "geändert"));
            L.RegSTR("density default", ("de-DE", "Standardwert"));
            L.RegSTR("density inherited", ("de-DE", "vom übergeordneten Block"));
            // The assumed density 1,0 is literal text. Like the other tooltips in this group, it
            // has no placeholders.
            L.RegSTR("Tip density column", ("de-DE", "g/cm³ aus dem Density-Benutzertext oder dem Materialnamen. Fehlt beides, wird 1,0 angenommen. Dichte und Reibung sind hier editierbar — die Änderung wird mit dieser Analyse gespeichert und nie ins Objekt geschrieben."));
            L.RegSTR("Tip list grip", ("de-DE", "Ziehen, um die Objektliste hoher oder niedriger zu machen."));
            L.RegSTR("Tip simulate", ("de-DE", "Mit Trägheit — behält die Geschwindigkeit bei jeder Landung und rollt möglicherweise weiter."));
            L.RegSTR("Tip reset", ("de-DE", "Alles zurücksetzen, Lastpunkte eingeschlossen."));
            L.RegSTR("Tip analyze", ("de-DE", "Neu berechnen. Nötig nach Änderung von CPlane, Einheiten, Toleranz oder Materialtabelle."));
            L.RegSTR("Analyzing", ("de-DE", "Analyse läuft…"));
            L.RegSTR("Progress mass", ("de-DE", "Masse wird berechnet"));
            L.RegSTR("Progress contact", ("de-DE", "Kontakt und Stabilität werden berechnet"));
            // Compact body line: {0} is the tilt angle before the literal degree sign, {1} the
            // reserve, and {2} and {3} the support and its kind in parentheses.
            L.RegSTR("Compact body", ("de-DE", "  {0}° Neigung bis zum Umfallen   Reserve {1}   Auflage {2} ({3})"));
            // {0} is the load count, {1} the total newtons, and {2} the outcome after the arrow.
            L.RegSTR("Compact load", ("de-DE", "  {0} Last(en), {1} N → {2}"));
            // Four values separated by literal middle dots: the outcome, the seconds, the angle in
            // degrees and the impact count.
            L.RegSTR("Compact motion", ("de-DE", "  {0} · {1} s · {2}° · {3} Stoß/Stöße"));
            // {0} is the number of colliding bodies, {1} the number moved and {2} the duration in
            // seconds.
            L.RegSTR("Compact collapse", ("de-DE", "  Einsturz — {0} Körper kollidieren, {1} bewegt, {2} s"));
            L.RegSTR("Label ground level", ("de-DE", "Boden-Z"));
            L.RegSTR("Label marginal angle", ("de-DE", "Grenzwinkel"));
            L.RegSTR("Section animation", ("de-DE", "Bewegung (Simulieren)"));
            L.RegSTR("Label speed", ("de-DE", "Wiedergabe"));
            L.RegSTR("Show animation", ("de-DE", "Bewegung zeigen (aus = direkt zur Endlage springen)"));
            // {0} takes one of the outcome phrases registered just below under "outcome …" keys.
            L.RegSTR("Animation outcome", ("de-DE", "Kippen: {0}"));
            L.RegSTR("outcome overturned", ("de-DE", "in neuer Lage zur Ruhe gekommen"));
            L.RegSTR("outcome returned", ("de-DE", "geneigt, aber zurückgekehrt"));
            L.RegSTR("outcome still moving", ("de-DE", "bewegte sich am Ende der Simulation noch"));
            L.RegSTR("outcome aborted", ("de-DE", "abgebrochen — außerhalb dessen, was dieses Modell verfolgen kann"));
            L.RegSTR("outcome did not start", ("de-DE", "kippt nicht"));
            L.RegSTR("Cannot animate", ("de-DE", "Dieser Körper lässt sich nicht animieren."));
            L.RegSTR("Will not tip", ("de-DE", "Statisch stabil und nichts drückt dagegen — fügen Sie eine Last hinzu oder neigen Sie den Körper zuerst."));
            // {0} is the distance the body floated above the ground before it was set down.
            L.RegSTR("Dropped before animating", ("de-DE", "Der Körper schwebte {0} über dem Boden — er wurde vor der Animation abgesetzt (freier Fall wird nicht modelliert)."));
            // {0} is the impact limit; the text reports going past it.
            L.RegSTR("Too many impacts", ("de-DE", "Mehr als {0} Stöße — der Körper taumelt weiter."));
            L.RegSTR("Animation stalled", ("de-DE", "Die Drehung kommt nicht weiter — der Kontakt ist entartet."));
            // {0} is the time limit in seconds.
            L.RegSTR("Animation time limit", ("de-DE", "Grenze von {0} s erreicht, während der Körper noch in Bewegung war."));

            L.RegSTR("Cannot judge without contact", ("de-DE", "Kein Kontakt — die Stabilität lässt sich nicht beurteilen."));
            L.RegSTR("Center of mass at or below ground", ("de-DE", "Der Schwerpunkt liegt auf oder unter der Bodenebene — der Kippwinkel ist nicht definiert."));
            L.RegSTR("Point contact verdict", ("de-DE", "Punktkontakt — es gibt keine Auflagefläche, jede Störung kippt den Körper."));
            L.RegSTR("Line contact verdict", ("de-DE", "Linienkontakt — der Körper kann frei um diese Linie kippen."));
            L.RegSTR("Slides before tipping", ("de-DE", "Gleitet vor dem Kippen: Gleiten braucht {0} N, Kippen braucht {1} N."));
            // {0} counts group members that were not selected but were included. The following
            // entry reuses {0} for how many of those are hidden or locked.
            L.RegSTR("Group members auto included", ("de-DE", "{0} nicht ausgewählte Gruppenmitglieder wurden einbezogen, damit jede Gruppe ein Starrkörper bleibt."));
            L.RegSTR("Hidden or locked members included", ("de-DE", "{0} davon sind ausgeblendet oder gesperrt — ihre Masse wird mitgezählt."));
            L.RegSTR("Partial group selection", ("de-DE", "{0} Gruppe(n) sind nur teilweise ausgewählt. Der Starrkörper kann unvollständig sein."));
            // {0} counts objects that belong to more than one overlapping group.
            L.RegSTR("Ambiguous group membership", ("de-DE", "{0} Objekt(e) gehören zu überlappenden Gruppen — die oberste Gruppe ist nicht eindeutig."));
            L.RegSTR("Below ground plane", ("de-DE", "Die Geometrie reicht {0} unter die Bodenebene."));
            L.RegSTR("No contact found", ("de-DE", "Innerhalb von {0} wurden keine Kontaktpunkte gefunden. Bitte die Bodenebene prüfen."));
            // {0} names the kind of contact inside the sentence, so it must read naturally after
            // "Der Kontakt ist".
            L.RegSTR("Degenerate contact", ("de-DE", "Der Kontakt ist {0} — unter der Starrkörperannahme statisch instabil. Elastische Abplattung liegt außerhalb dieser Analyse."));
            L.RegSTR("Tolerance induced support", ("de-DE", "Die Auflagefläche entsteht nur aus gekrümmten Flächen innerhalb von {0} — der wahre Kontakt ist ein Punkt oder eine Linie. Die Stabilität wird überschätzt."));
            L.RegSTR("Brep is not a closed solid", ("de-DE", "Das Objekt ist kein geschlossener Volumenkörper. Offene Flächen liefern plausible, aber falsche Volumen."));
            L.RegSTR("Extrusion is not a closed solid", ("de-DE", "Die Extrusion hat keine Deckflächen. Offene Extrusionen liefern falsche Volumen."));
            L.RegSTR("Mesh is not closed", ("de-DE", "Das Netz ist nicht geschlossen."));
            L.RegSTR("SubD is not a closed solid", ("de-DE", "Die SubD ist kein geschlossener Volumenkörper."));
            L.RegSTR("SubD to mesh conversion failed", ("de-DE", "Die Umwandlung von SubD in ein Netz ist fehlgeschlagen."));
            // {0} names the geometry type that was not accepted.
            L.RegSTR("Unsupported geometry type", ("de-DE", "Nicht unterstützter Geometrietyp: {0}"));
            // {0} is the volume value shown inside literal parentheses.
            L.RegSTR("Volume is zero or negative", ("de-DE", "Das Volumen ist null oder negativ ({0})."));
            L.RegSTR("Transform failed", ("de-DE", "Die Geometrie konnte nicht transformiert werden."));
            L.RegSTR("Mass computation failed", ("de-DE", "Die Massenberechnung ist fehlgeschlagen."));
            // {0} is the nesting-level limit. The text also suggests a circular definition as one
            // possible cause.
            L.RegSTR("Block nesting too deep", ("de-DE", "Die Blockverschachtelung übersteigt {0} Ebenen. Möglicherweise eine zirkuläre Definition."));
            L.RegSTR("Block definition missing", ("de-DE", "Die Blockdefinition fehlt."));
            // Two kinds of quotation marks appear: typographic marks around the name Density, and
            // backslash-escaped double quotes around {0}, which shows the text that could not be
            // read as a number.
            L.RegSTR("Density value unreadable", ("de-DE", "Der Benutzertext „Density“ \"{0}\" ist keine positive Zahl. Es wird der Standardwert verwendet."));
        }
    }
}
