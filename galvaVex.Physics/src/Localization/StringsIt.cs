/*
 * Supplies the Italian (it-IT) texts of the physics tools by calling RegSTR on a given Localizer,
 * each call pairing a key with a one-element tuple of culture name and text. Register is the only
 * member, keeps no state of its own and issues its calls in a fixed sequence, and no key appears
 * twice. Keys are short labels rather than the sentences shown. Many texts hold numbered {n}
 * placeholders for values supplied elsewhere, so the index, not the position in the sentence, ties
 * each value to its slot.
 */
using ZensaVan.Localization;

namespace galvaVex.Physics.Localization;

/// <summary>
/// Italian strings for the physics tools.
/// </summary>
static class StringsIt
{
    /// <summary>
    /// Takes the Localizer to fill and runs straight through with no branching and no return value,
    /// so every entry is passed on each call of Register. The culture name is written out in every
    /// tuple rather than shared, so a new entry has to copy ("it-IT", text) exactly, and nothing in
    /// this method checks its spelling. The section comments below only group entries by theme and
    /// have no effect on what is passed.
    /// </summary>
    public static void Register(Localizer L)
    {
        // ---- command outcomes ---
        L.RegSTR("Select solid objects to analyze balance", ("it-IT", "Selezionare i solidi di cui analizzare l'equilibrio"));
        // The key is a label, not the displayed sentence: "Invalid objects selected" names no
        // count, yet its Italian text needs one in {0}, so 2 gives "2 oggetto(i) non sono solidi
        // chiusi…". Counts throughout use the "(i)" suffix instead of separate singular and plural
        // texts, so one text serves any number.
        L.RegSTR("Invalid objects selected",                ("it-IT", "{0} oggetto(i) non sono solidi chiusi. Ora sono selezionati — correggerli ed eseguire di nuovo."));
        L.RegSTR("Nothing to analyze",                      ("it-IT", "Niente da analizzare."));
        L.RegSTR("Mass is zero",                            ("it-IT", "La massa totale è zero — il centro di massa non è definito."));
        // Takes six placeholders, {0} to {5}. The labels Terreno, Corpi and Precisione reuse the
        // Italian words of Label ground, Label bodies and Label accuracy, and "ms" after {5} is
        // fixed text. With 3 in {0} and 42 in {5}, the line begins "--- BalanceSim: 3 corpi" and
        // ends "(42 ms)".
        L.RegSTR("Analysis header",                         ("it-IT", "--- BalanceSim: {0} corpi   Terreno={1}  Corpi={2}  Precisione={3}  tollContatto={4}   ({5} ms)"));
        L.RegSTR("Body header",                             ("it-IT", "[Corpo {0}/{1}]  gruppo superiore: {2}   parti: {3}"));
        // The two leading spaces are part of the text, as in the other indented report lines. The
        // degree sign follows {1} directly, so the angle goes in as a bare number: 12 gives
        // "angolo di ribaltamento: 12°".
        L.RegSTR("Verdict line",                            ("it-IT", "  {0}   angolo di ribaltamento: {1}°   margine: {2}"));
        // The verdict words stay in capitals like their keys. "AL LIMITE" is a two-word phrase,
        // ROTOLA is a verb and APPOGGIATO a participle, so the verdict slot does not always hold a
        // single adjective.
        L.RegSTR("STABLE",                                  ("it-IT", "STABILE"));
        L.RegSTR("MARGINAL",                                ("it-IT", "AL LIMITE"));
        L.RegSTR("UNSTABLE",                                ("it-IT", "INSTABILE"));
        L.RegSTR("ROLLING",                                 ("it-IT", "ROTOLA"));
        L.RegSTR("SUPPORTED",                               ("it-IT", "APPOGGIATO"));
        L.RegSTR("Compact supported",                       ("it-IT", "  poggia su un altro corpo — i valori riferiti al terreno non valgono"));

        // ---- visual display strings ----
        L.RegSTR("Show labels",                             ("it-IT", "Mostra etichette"));
        L.RegSTR("Button edit",                             ("it-IT", "Modifica"));
        L.RegSTR("Show support",                            ("it-IT", "Appoggio"));
        L.RegSTR("Tip show support",                        ("it-IT", "Mostra il poligono d'appoggio e l'asse critico di ribaltamento."));
        L.RegSTR("Show center",                             ("it-IT", "Baricentro"));
        L.RegSTR("Tip show center",                         ("it-IT", "Mostra il baricentro, la linea di gravità e il punto in cui arriva."));
        L.RegSTR("Show force",                              ("it-IT", "Carico"));
        L.RegSTR("Tip show force",                          ("it-IT", "Mostra le frecce dei carichi, l'asse su cui ribalterebbero il corpo e il fattore di sicurezza."));

        // ---- image sequence export ----
        L.RegSTR("Button sequence",                         ("it-IT", "Salva immagini…"));
        L.RegSTR("Tip sequence",                            ("it-IT", "Salva il movimento come immagini numerate, catturate dalla vista nella modalità di visualizzazione corrente. Per i soli oggetti, disattiva prima le voci di visualizzazione."));
        L.RegSTR("Sequence title",                          ("it-IT", "Salva sequenza"));
        L.RegSTR("Sequence folder",                         ("it-IT", "Cartella"));
        L.RegSTR("Sequence prefix",                         ("it-IT", "Prefisso"));
        L.RegSTR("Sequence format",                         ("it-IT", "Formato"));
        L.RegSTR("Sequence fps",                            ("it-IT", "Fotogrammi al secondo"));
        // Pairs an image count in {0} with seconds of motion in {1}. "Sequence count capped" uses
        // {0} for the full count and {1} for the limit, so 250 and 200 give "250 immagini —
        // verranno salvate solo le prime 200".
        L.RegSTR("Sequence count",                          ("it-IT", "{0} immagini ({1} s di movimento)"));
        L.RegSTR("Sequence count capped",                   ("it-IT", "{0} immagini — verranno salvate solo le prime {1}"));
        L.RegSTR("Sequence transparent",                    ("it-IT", "Sfondo trasparente"));
        L.RegSTR("Tip sequence transparent",                ("it-IT", "Solo PNG — il JPEG non ha canale alfa. Griglia e assi vengono esclusi."));
        L.RegSTR("Sequence needs folder",                   ("it-IT", "Scegli prima una cartella."));
        // "core" is invariant in Italian, so {1} needs no plural suffix; {0} is followed by a
        // literal "s".
        L.RegSTR("Solve elapsed",                           ("it-IT", "calcolato in {0} s ({1} core)"));
        L.RegSTR("Fast solve",                              ("it-IT", "Rapido"));
        L.RegSTR("Tip fast solve",                          ("it-IT", "Solo per il motore di collisione. Diverse volte più veloce, ma la stessa scena calcolata due volte finisce in modo leggermente diverso - alcuni oggetti si spostano fino a mezza scatola. Disattivalo quando i numeri devono essere confrontabili."));
        L.RegSTR("Collapse fast solve",                     ("it-IT", "calcolato in modo rapido - rieseguendolo cambierà leggermente"));
        L.RegSTR("Solving title",                           ("it-IT", "Simulazione in corso"));
        // The percent sign is literal text after {1}, so the value goes in without one: 37 gives
        // "… · 37%". "Simulate progress" below uses the same pairing of body count in {0} and
        // percentage in {1}, worded as a sentence.
        L.RegSTR("Solving bodies",                          ("it-IT", "{0} corpi · {1}%"));
        L.RegSTR("Solving hint",                            ("it-IT", "Esc o Ferma interrompe prima - quanto già calcolato viene mantenuto."));
        L.RegSTR("Solving stopping",                        ("it-IT", "Interruzione…"));
        // The estimate and unknown texts serve one purpose but take different values. The estimate
        // takes an image count in {0} and a duration in seconds in {1}; the unknown text takes
        // only an upper limit in {0}.
        L.RegSTR("Sequence count estimate",                 ("it-IT", "circa {0} immagini (ultimo calcolo: {1} s)"));
        L.RegSTR("Sequence count unknown",                  ("it-IT", "Il numero di immagini dipende dalla durata del movimento (al massimo {0})."));
        L.RegSTR("Simulate progress",                       ("it-IT", "Simulazione di {0} corpi… {1}%"));
        L.RegSTR("Simulate stopped",                        ("it-IT", "Interrotto - il resto del movimento non è stato calcolato"));
        L.RegSTR("Sequence progress",                       ("it-IT", "Salvataggio immagine {0} di {1}…"));
        L.RegSTR("Sequence saved",                          ("it-IT", "Salvate {0} immagini in {1}"));
        // Here the plural is written "immagine/i" rather than "(i)". {1} follows "in" after the
        // count, and "Sequence saved" takes the same two values in the same order.
        L.RegSTR("Sequence stopped",                        ("it-IT", "Interrotto - {0} immagine/i conservate in {1}"));
        L.RegSTR("Sequence not supported",                  ("it-IT", "Questa piattaforma non puo scrivere file immagine - la libreria di disegno non e disponibile."));

        // ---- dialog ---
        L.RegSTR("Button browse",                           ("it-IT", "Sfoglia…"));
        L.RegSTR("Button save",                             ("it-IT", "Salva"));
        L.RegSTR("Button cancel",                           ("it-IT", "Annulla"));
        L.RegSTR("Tip show labels",                         ("it-IT", "Nasconde le etichette di verdetto quando molti corpi si sovrappongono. Restano baricentro, linea di gravità e poligono d'appoggio."));
        // Has two placeholders after "appoggio", the second inside parentheses, the same layout as
        // the end of "Compact body" below.
        L.RegSTR("Compact rolling",                         ("it-IT", "  rotola — il contatto si sposta, non c'è angolo di ribaltamento   appoggio {0} ({1})"));
        L.RegSTR("Rolling motion",                          ("it-IT", "  ha rotolato — il contatto si è spostato invece di ribaltarsi"));
        L.RegSTR("UNDEFINED",                               ("it-IT", "NON DEFINITO"));
        // The unit is itself a placeholder followed by a literal exponent, so if {2} is "mm" the
        // area shows as "mm^2". "Mass report" does the same with "^3" for volume, while the units
        // "g" and "N" in the mass and force reports are fixed text.
        L.RegSTR("Support report",                          ("it-IT", "  Appoggio: {0}   area {1} {2}^2   punti di contatto {3}"));
        // Takes five values in index order. Only "N" is fixed, so {2}, the height after
        // "all'altezza", carries no unit unless the supplied value includes one.
        L.RegSTR("Force report",                            ("it-IT", "  Peso {0} N   forza di ribaltamento {1} N all'altezza {2}   forza di scorrimento {3} N   a/g {4}"));
        L.RegSTR("Mass report",                             ("it-IT", "  Massa {0} g   volume {1} {2}^3"));
        L.RegSTR("Center of mass report",                   ("it-IT", "  Centro di massa {0}, {1}, {2}"));
        // "exact" and "approximate" take feminine forms, esatta and approssimata, which agree with
        // "la massa" in this text. "accuracy Exact" and "accuracy Fast" below are feminine as well
        // (Esatta, Rapida), matching the noun Precisione.
        L.RegSTR("Mass source report",                      ("it-IT", "  La massa è {0}, calcolata da: {1}"));
        L.RegSTR("exact",                                   ("it-IT", "esatta"));
        L.RegSTR("approximate",                             ("it-IT", "approssimata"));
        // «Density» stays in English inside guillemets here and in "Density value unreadable", as
        // «Material» does in the friction note. The unit "g/cm³" after {1} is literal.
        L.RegSTR("Default density used",                    ("it-IT", "{0} parte(i) non avevano il testo utente «Density» — usato il valore predefinito {1} g/cm³."));

        // ---- form ---
        L.RegSTR("Balance form title",                      ("it-IT", "Simulazione di equilibrio"));
        L.RegSTR("Section objects",                         ("it-IT", "Oggetti"));
        L.RegSTR("Section options",                         ("it-IT", "Opzioni"));
        L.RegSTR("Section force",                           ("it-IT", "Forza esterna"));
        L.RegSTR("Section result",                          ("it-IT", "Risultato"));
        L.RegSTR("Column layer",                            ("it-IT", "Livello"));
        L.RegSTR("Column name",                             ("it-IT", "Nome"));
        L.RegSTR("Column material",                         ("it-IT", "Materiale"));
        L.RegSTR("Button add objects",                      ("it-IT", "Aggiungi oggetti"));
        L.RegSTR("Tip add objects",                         ("it-IT", "Aggiunge all'elenco gli oggetti da analizzare. Usa la selezione corrente nella vista, altrimenti chiede di selezionare."));
        L.RegSTR("Tip friction table",                      ("it-IT", "Modifica il coefficiente di attrito statico per ogni nome di materiale. Condiviso da tutti i modelli."));
        L.RegSTR("Button defaults",                         ("it-IT", "Predefiniti"));
        L.RegSTR("Friction table title",                    ("it-IT", "Tabella attriti dei materiali"));
        // The default friction 0,4 is written into the sentence, not passed in, so it will not
        // follow any change to the value it describes. The same holds for the range 0 to 10 in
        // "Friction table bad value", 1,0 in "Tip density column" and ~0,1% in "Tip accuracy".
        L.RegSTR("Friction table note",                     ("it-IT", "Attrito statico per nome di materiale. Gli oggetti lo trovano tramite il testo utente «Material» e tutti i modelli lo condividono. Un valore vuoto significa il predefinito 0,4."));
        L.RegSTR("Friction table reset ask",                ("it-IT", "Ripristinare i valori integrati? I materiali aggiunti da te vengono mantenuti."));
        // The placeholders appear out of index order: {1}, the rejected text in guillemets, comes
        // before {0}, the name it was meant for. Swapping the numbers while rewording would swap
        // the values shown.
        L.RegSTR("Friction table bad value",                ("it-IT", "«{1}» non è un coefficiente di attrito valido per {0}. Inserisci un numero tra 0 e 10."));
        L.RegSTR("Friction table save failed",              ("it-IT", "Impossibile scrivere la tabella degli attriti in {0}."));
        L.RegSTR("Button add",                              ("it-IT", "Aggiungi"));
        L.RegSTR("Button remove",                           ("it-IT", "Rimuovi"));
        L.RegSTR("Button clear",                            ("it-IT", "Svuota"));
        L.RegSTR("Button analyze",                          ("it-IT", "Analizza"));
        L.RegSTR("Button simulate",                         ("it-IT", "Simula"));
        L.RegSTR("Button stop",                             ("it-IT", "Ferma"));
        L.RegSTR("Tip stop",                                ("it-IT", "Ferma la riproduzione e salta alla posizione finale. Anche Esc lo fa."));
        // {0} here is followed by a literal "s". "Collapse concave" and "Collapse fixed" start
        // with a body count in {0}, while "Collapse sustained" and "Collapse fast solve" take no
        // value.
        L.RegSTR("Collapse still moving",                   ("it-IT", "ancora in movimento al limite di {0} s — i corpi che rotolano non si fermano da soli"));
        L.RegSTR("Collapse sustained",                      ("it-IT", "il carico continua ad agire, quindi accelera senza fine - piu va lontano, piu colpisce forte. Togli il carico continuo per spingere e lasciare."));
        L.RegSTR("Collapse concave",                        ("it-IT", "{0} corpi si compenetrano già all'inizio — le collisioni usano gli inviluppi convessi, quindi un supporto concavo come una scala inghiotte ciò che vi poggia. Spunta Fisso per i supporti immobili."));
        L.RegSTR("Collapse fixed",                          ("it-IT", "{0} corpi sono segnati Fisso - non si muovono, cio che li colpisce si ferma li"));
        L.RegSTR("Button close",                            ("it-IT", "Chiudi"));
        L.RegSTR("Label accuracy",                          ("it-IT", "Precisione"));
        L.RegSTR("Label ground",                            ("it-IT", "Terreno"));
        L.RegSTR("Label bodies",                            ("it-IT", "Suddivisione"));
        L.RegSTR("Label push height",                       ("it-IT", "Altezza di spinta"));
        L.RegSTR("Label force newton",                      ("it-IT", "Forza (N)"));
        L.RegSTR("Live update",                             ("it-IT", "Ricalcola automaticamente quando gli oggetti si muovono"));
        L.RegSTR("Select objects to add",                   ("it-IT", "Selezionare gli oggetti da aggiungere"));
        L.RegSTR("Missing object",                          ("it-IT", "(eliminato)"));
        // Takes a count, a text and milliseconds. "Summary with load" adds a second text, so its
        // {1} and {2} hold the two states it names (peso proprio, sotto carico) and the time moves
        // to {3}.
        L.RegSTR("Summary line",                            ("it-IT", "{0} corpi   {1}   ({2} ms)"));
        L.RegSTR("Form body line",                          ("it-IT", "{0}   massa {1} g"));
        L.RegSTR("Pick the force application point",        ("it-IT", "Indicare il punto di applicazione della forza"));
        L.RegSTR("Pick the force direction",                ("it-IT", "Indicare la direzione della forza"));
        L.RegSTR("Force never fails",                       ("it-IT", "In questa direzione il corpo non si ribalta, non scivola e non si solleva a nessuna intensità."));
        // The escaped quotes produce literal double quotes around ∞. Each factor follows a literal
        // "x", so 3 for tipping reads "ribaltamento x3". The note in parentheses is fixed text.
        L.RegSTR("Force factors",                           ("it-IT", "  Di quante volte possono crescere i carichi prima di:  ribaltamento x{0}   scorrimento x{1}   sollevamento x{2}   (\"∞\" = non può accadere)"));
        L.RegSTR("Zero friction",                           ("it-IT", "L'attrito è 0 — qualsiasi carico orizzontale fa scivolare il corpo. Impostare un coefficiente di attrito."));
        L.RegSTR("Column mass",                             ("it-IT", "Massa"));
        L.RegSTR("Column force",                            ("it-IT", "Carico"));
        L.RegSTR("Column point",                            ("it-IT", "Punto"));
        L.RegSTR("Column direction",                        ("it-IT", "Direzione"));
        L.RegSTR("Column newton",                           ("it-IT", "N"));
        L.RegSTR("Sustained load",                          ("it-IT", "Il carico continua ad agire dopo l'inizio del ribaltamento (disattivato = spingi e lascia)"));
        L.RegSTR("Button reset",                            ("it-IT", "Ripristina"));
        L.RegSTR("Summary with load",                       ("it-IT", "{0} corpi   peso proprio: {1}   sotto carico: {2}   ({3} ms)"));
        // The HOLD and mode texts are bare words with no placeholders. "mode none" and "hull
        // Empty" share the text "nessuno" but remain separate keys.
        L.RegSTR("HOLD holds",                              ("it-IT", "REGGE"));
        L.RegSTR("HOLD fails",                              ("it-IT", "CEDE"));
        L.RegSTR("mode tip",                                ("it-IT", "ribaltamento"));
        L.RegSTR("mode slide",                              ("it-IT", "scorrimento"));
        L.RegSTR("mode lift",                               ("it-IT", "sollevamento"));
        L.RegSTR("mode none",                               ("it-IT", "nessuno"));
        L.RegSTR("Cannot settle",                           ("it-IT", "Impossibile trovare una posizione di riposo per questo corpo."));
        L.RegSTR("Settle did not converge",                 ("it-IT", "Ancora non in quiete dopo {0} ribaltamenti. I corpi curvi potrebbero non fermarsi mai."));
        L.RegSTR("Load lifts or slides",                    ("it-IT", "Il carico solleva o fa scivolare il corpo — un modello di rotazione quasi statico non può seguirlo. Ridurre la forza o controllare i valori critici."));
        L.RegSTR("Balanced on edge",                        ("it-IT", "Il centro di massa è esattamente sopra il contatto — equilibrio indifferente, nessuna direzione di caduta."));
        L.RegSTR("Already resting",                         ("it-IT", "  Già in posizione di riposo — nessuna rotazione necessaria."));
        // Takes the count with the "(i)" suffix in {0} and the total rotation in degrees in {1}. 2
        // and 90 give "In quiete dopo 2 ribaltamento(i), rotazione totale 90°".
        L.RegSTR("Settled",                                 ("it-IT", "  In quiete dopo {0} ribaltamento(i), rotazione totale {1}°."));
        // The text puts no unit after {0}, as in "Dropped before animating", "Below ground plane"
        // and "No contact found". Any unit has to come with the value itself.
        L.RegSTR("Dropped to ground",                       ("it-IT", "  Abbassato di {0} sul piano del terreno comune."));
        // The option sets below share a prefix word followed by a capitalised word per choice:
        // accuracy Exact/Fast, ground Auto/World/CPlane, bodies
        // AllAsOne/ByTopGroup/ByProximity/Separate, and further down the physics and hull sets.
        L.RegSTR("accuracy Exact",                          ("it-IT", "Esatta"));
        L.RegSTR("accuracy Fast",                           ("it-IT", "Rapida"));
        L.RegSTR("ground Auto",                             ("it-IT", "Auto"));
        L.RegSTR("ground World",                            ("it-IT", "XY globale"));
        L.RegSTR("ground CPlane",                           ("it-IT", "Piano C"));
        L.RegSTR("bodies AllAsOne",                         ("it-IT", "Tutto come uno"));
        L.RegSTR("bodies ByTopGroup",                       ("it-IT", "Per gruppo"));
        L.RegSTR("bodies ByProximity",                      ("it-IT", "Per prossimità"));
        L.RegSTR("bodies Separate",                         ("it-IT", "Per oggetto"));

        // ---- physics mode ---
        L.RegSTR("Label physics",                           ("it-IT", "Fisica"));
        // "Tip physics" names Automatico and Appoggia by their Italian labels. Renaming "physics
        // Auto" or "physics Settle" therefore means rewording that tip as well, and "Tip ground"
        // likewise names Auto.
        L.RegSTR("physics Auto",                            ("it-IT", "Automatico"));
        L.RegSTR("physics Tipping",                         ("it-IT", "Integrazione del ribaltamento"));
        L.RegSTR("physics Settle",                          ("it-IT", "Appoggia (senza inerzia)"));
        L.RegSTR("physics Engine",                          ("it-IT", "Motore di collisione"));
        L.RegSTR("Tip physics",                             ("it-IT", "Automatico usa il motore solo se i corpi possono urtarsi, altrimenti l'integrazione del ribaltamento. Appoggia scarta l'inerzia e si ferma alla prima posizione di riposo — un ausilio di modellazione che ignora gli altri corpi."));
        L.RegSTR("hull Polygon",                            ("it-IT", "faccia"));
        L.RegSTR("hull Segment",                            ("it-IT", "linea"));
        L.RegSTR("hull Point",                              ("it-IT", "punto"));
        L.RegSTR("hull Empty",                              ("it-IT", "nessuno"));
        L.RegSTR("Tip accuracy",                            ("it-IT", "Esatto: integra il solido. Veloce: mesh di render — molto più rapido, errore di volume ~0,1%. Stesso verdetto."));
        L.RegSTR("Tip ground",                              ("it-IT", "Piano su cui poggia il corpo. Auto passa per il punto più basso della selezione."));
        L.RegSTR("Tip ground level",                        ("it-IT", "Quota del piano di terra (unità del modello). Solo per World XY e CPlane."));
        L.RegSTR("Tip bodies",                              ("it-IT", "Come la selezione viene divisa in corpi rigidi — tutto uno / per gruppo / per prossimità / per oggetto. La simulazione di crollo richiede per oggetto."));
        L.RegSTR("Tip push height",                         ("it-IT", "Quota a cui è applicata la forza di ribaltamento indicata. 0 = quota del baricentro. Non sposta i carichi."));
        // "1 kgf è circa 9,81 N" is fixed text, written with the Italian decimal comma like the
        // other numbers inside these texts.
        L.RegSTR("Tip force newton",                        ("it-IT", "Intensità in newton assegnata al prossimo carico aggiunto. 1 kgf è circa 9,81 N."));
        L.RegSTR("Tip speed",                               ("it-IT", "Velocità di riproduzione. La fisica viene risolta una volta all'inizio, quindi cambia solo la velocità con cui si guarda."));
        L.RegSTR("Tip marginal angle",                      ("it-IT", "Sotto questo angolo di ribaltamento il corpo è segnalato MARGINAL invece che STABLE."));
        L.RegSTR("Column density",                          ("it-IT", "Densità"));
        L.RegSTR("Column friction",                         ("it-IT", "Attrito"));
        L.RegSTR("Column fixed",                            ("it-IT", "Fisso"));
        L.RegSTR("verdict fixed",                           ("it-IT", "FISSO"));

        // ---- menu ---
        L.RegSTR("Menu apply to",                           ("it-IT", "Si applica ai {0} oggetti selezionati. Lascia vuoto per usare il valore del documento."));
        L.RegSTR("Menu set density",                        ("it-IT", "Imposta densita..."));
        L.RegSTR("Menu set friction",                       ("it-IT", "Imposta attrito..."));
        L.RegSTR("Menu fixed off",                          ("it-IT", "Togli fisso"));
        L.RegSTR("Menu fixed on",                           ("it-IT", "Segna come fisso"));
        L.RegSTR("value overridden",                        ("it-IT", "modificato"));
        L.RegSTR("density default",                         ("it-IT", "predefinito"));
        L.RegSTR("density inherited",                       ("it-IT", "dal blocco padre"));
        L.RegSTR("Tip density column",                      ("it-IT", "g/cc letti dal testo utente Density o dal nome del materiale. Se mancano entrambi si assume 1,0. Densità e attrito sono modificabili qui — la modifica viene salvata con questa analisi e non viene mai scritta nell'oggetto."));
        L.RegSTR("Tip list grip",                           ("it-IT", "Trascina per cambiare l'altezza dell'elenco degli oggetti."));
        L.RegSTR("Tip simulate",                            ("it-IT", "Con inerzia — mantiene la velocità a ogni atterraggio e può rotolare oltre."));
        L.RegSTR("Tip reset",                               ("it-IT", "Rimette tutto a posto, punti di carico inclusi."));
        L.RegSTR("Tip analyze",                             ("it-IT", "Rianalizza. Serve dopo un cambio di CPlane, unità, tolleranza o tabella dei materiali."));

        // ---- live progress ---
        L.RegSTR("Analyzing",                               ("it-IT", "Analisi in corso…"));
        L.RegSTR("Progress mass",                           ("it-IT", "Calcolo della massa"));
        L.RegSTR("Progress contact",                        ("it-IT", "Calcolo di contatto e stabilità"));

        // ---- compact (objects-only) report lines ---
        L.RegSTR("Compact body",                            ("it-IT", "  inclinare di {0}° per cadere   margine {1}   appoggio {2} ({3})"));
        L.RegSTR("Compact load",                            ("it-IT", "  {0} carico(hi), {1} N → {2}"));
        L.RegSTR("Compact motion",                          ("it-IT", "  {0} · {1} s · {2}° · {3} impatto(i)"));
        L.RegSTR("Compact collapse",                        ("it-IT", "  crollo — {0} corpi in collisione, {1} spostati, {2} s"));
        L.RegSTR("Label ground level",                      ("it-IT", "Z terreno"));
        L.RegSTR("Label marginal angle",                    ("it-IT", "Angolo limite"));

        // ---- animation ---
        L.RegSTR("Section animation",                       ("it-IT", "Movimento (Simula)"));
        L.RegSTR("Label speed",                             ("it-IT", "Riproduzione"));
        L.RegSTR("Show animation",                          ("it-IT", "Mostra il movimento (disattivato = va subito alla posizione finale)"));
        // Holds one value after "Ribaltamento:". The five outcome texts that follow are lower-case
        // phrases with no placeholder.
        L.RegSTR("Animation outcome",                       ("it-IT", "Ribaltamento: {0}"));
        L.RegSTR("outcome overturned",                      ("it-IT", "fermato in una nuova posizione"));
        L.RegSTR("outcome returned",                        ("it-IT", "inclinato ma tornato indietro"));
        L.RegSTR("outcome still moving",                    ("it-IT", "ancora in movimento alla fine della simulazione"));
        L.RegSTR("outcome aborted",                         ("it-IT", "interrotto — oltre ciò che questo modello può seguire"));
        L.RegSTR("outcome did not start",                   ("it-IT", "non si ribalta"));
        L.RegSTR("Cannot animate",                          ("it-IT", "Impossibile animare questo corpo."));
        L.RegSTR("Will not tip",                            ("it-IT", "Staticamente stabile e nulla lo spinge — aggiungere un carico o inclinarlo prima."));
        L.RegSTR("Dropped before animating",                ("it-IT", "Il corpo era sospeso {0} sopra il terreno — è stato appoggiato prima dell'animazione (la caduta libera non è modellata)."));
        L.RegSTR("Too many impacts",                        ("it-IT", "Più di {0} impatti — continua a rotolare."));
        L.RegSTR("Animation stalled",                       ("it-IT", "La rotazione non avanza più — il contatto è degenere."));
        // {0} is followed by a literal "s", as in "Collapse still moving"; "Too many impacts"
        // likewise takes a count in {0}.
        L.RegSTR("Animation time limit",                    ("it-IT", "Raggiunto il limite di {0} s mentre il corpo era ancora in movimento."));

        // ---- analysis messages -----
        L.RegSTR("Cannot judge without contact",            ("it-IT", "Nessun contatto — la stabilità non può essere giudicata."));
        L.RegSTR("Center of mass at or below ground",      ("it-IT", "Il centro di massa è al livello del piano del terreno o sotto — l'angolo di ribaltamento non è definito."));
        L.RegSTR("Point contact verdict",                   ("it-IT", "Contatto puntuale — non esiste area di appoggio, qualsiasi perturbazione lo ribalta."));
        L.RegSTR("Line contact verdict",                    ("it-IT", "Contatto lineare — libero di ribaltarsi attorno a quella linea."));
        L.RegSTR("Slides before tipping",                   ("it-IT", "Scivola prima di ribaltarsi: lo scorrimento richiede {0} N, il ribaltamento {1} N."));
        // Takes the count of included members. "Hidden or locked members included" begins "Di
        // questi", referring back to that count, so it reads as a continuation of this text.
        L.RegSTR("Group members auto included",             ("it-IT", "{0} membro(i) di gruppo non selezionati sono stati inclusi perché ogni gruppo resti un solo corpo rigido."));
        L.RegSTR("Hidden or locked members included",       ("it-IT", "Di questi {0} sono nascosti o bloccati — la loro massa viene conteggiata."));
        L.RegSTR("Partial group selection",                 ("it-IT", "{0} gruppo(i) sono selezionati solo in parte. Il corpo rigido può essere incompleto."));
        L.RegSTR("Ambiguous group membership",              ("it-IT", "{0} oggetto(i) appartengono a gruppi sovrapposti — il gruppo superiore è ambiguo."));
        L.RegSTR("Below ground plane",                      ("it-IT", "La geometria scende {0} sotto il piano del terreno."));
        L.RegSTR("No contact found",                        ("it-IT", "Nessun punto di contatto trovato entro {0}. Controllare il piano del terreno."));
        L.RegSTR("Degenerate contact",                      ("it-IT", "Il contatto è {0} — staticamente instabile nell'ipotesi di corpo rigido. L'appiattimento elastico è fuori da questa analisi."));
        L.RegSTR("Tolerance induced support",               ("it-IT", "L'area di appoggio nasce solo da facce curve entro {0} — il contatto reale è un punto o una linea. La stabilità è sovrastimata."));
        L.RegSTR("Brep is not a closed solid",              ("it-IT", "L'oggetto non è un solido chiuso. Le superfici aperte danno volumi plausibili ma errati."));
        L.RegSTR("Extrusion is not a closed solid",         ("it-IT", "L'estrusione non ha i tappi. Le estrusioni aperte danno volumi errati."));
        L.RegSTR("Mesh is not closed",                      ("it-IT", "La mesh non è chiusa."));
        L.RegSTR("SubD is not a closed solid",              ("it-IT", "La SubD non è un solido chiuso."));
        L.RegSTR("SubD to mesh conversion failed",          ("it-IT", "Conversione da SubD a mesh non riuscita."));
        L.RegSTR("Unsupported geometry type",               ("it-IT", "Tipo di geometria non supportato: {0}"));
        L.RegSTR("Volume is zero or negative",              ("it-IT", "Il volume è zero o negativo ({0})."));
        L.RegSTR("Transform failed",                        ("it-IT", "Trasformazione della geometria non riuscita."));
        L.RegSTR("Mass computation failed",                 ("it-IT", "Calcolo della massa non riuscito."));
        // {0} is followed by the fixed word "livelli", so it takes a bare number.
        L.RegSTR("Block nesting too deep",                  ("it-IT", "L'annidamento dei blocchi supera {0} livelli. Possibile definizione circolare."));
        L.RegSTR("Block definition missing",                ("it-IT", "Definizione di blocco mancante."));
        // The backslash escapes yield literal double quotes around {0}, inside a text that also
        // sets «Density» in guillemets, so a value such as abc shows as "abc".
        L.RegSTR("Density value unreadable",                ("it-IT", "Il testo utente «Density» \"{0}\" non è un numero positivo. Si usa il valore predefinito."));
    }
}
