/*
 * Registers the Spanish (es-ES) wording for the balance and collapse analysis with a Localizer:
 * prompts, verdicts, report lines, form captions, tooltips, progress text and geometry
 * diagnostics. Register is the only member. It makes a flat run of RegSTR calls, each pairing an
 * English key with one culture-tagged translation tuple. The class keeps no state, so the entries
 * live only in the Localizer passed in. The calls do not depend on each other, so their order
 * means nothing; the blank-line grouping only gathers related text.
 */
using ZensaVan.Localization;

namespace galvaVex.Physics.Localization
{
    /// <summary>
    /// Static and without fields, so no instance is needed; whichever Localizer should carry
    /// Spanish text is handed to Register.
    /// </summary>
    static class StringsEs
    {
        /// <summary>
        /// Every call has the same shape: the first argument is the English key, and the second is
        /// a (culture, text) tuple giving the es-ES rendering for that key. Changing a key string
        /// here changes which request the translation answers, so keys must stay word-for-word
        /// identical to what is asked for.
        /// </summary>
        public static void Register(Localizer L)
        {
            L.RegSTR("Select solid objects to analyze balance",
                ("es-ES", "Seleccione los sólidos cuyo equilibrio desea analizar"));

            // {0} is a count, and "objeto(s)" lets one wording cover singular and plural. For
            // example, 3 reads "3 objeto(s) no son sólidos cerrados".
            L.RegSTR("Invalid objects selected",
                ("es-ES", "{0} objeto(s) no son sólidos cerrados. Ahora están seleccionados — corríjalos y vuelva a ejecutar."));

            L.RegSTR("Nothing to analyze",
                ("es-ES", "Nada que analizar."));

            // No placeholder. The text covers the case where total mass is zero, where a
            // mass-weighted centre has no value.
            L.RegSTR("Mass is zero",
                ("es-ES", "La masa total es cero — el centro de masa no está definido."));

            // Six positional slots, {0} through {5}. A translation may move them within the
            // sentence but must keep every index, because composite formatting matches values by
            // number, not by place. The labels around them (Suelo, Cuerpos, Precisión) are
            // translated while the "BalanceSim" tag stays as is.
            L.RegSTR("Analysis header",
                ("es-ES", "--- BalanceSim: {0} cuerpo(s)   Suelo={1}  Cuerpos={2}  Precisión={3}  tolContacto={4}   ({5} ms)"));

            // {0}/{1} shows a position out of a total. For example, 2 and 5 print "[Cuerpo 2/5]".
            // This header has no leading spaces, unlike the detail lines below it.
            L.RegSTR("Body header",
                ("es-ES", "[Cuerpo {0}/{1}]  grupo superior: {2}   piezas: {3}"));

            // The two leading spaces and the wide gaps are part of the text. They keep this
            // verdict line indented under the unindented body header and aligned with the other
            // detail lines.
            L.RegSTR("Verdict line",
                ("es-ES", "  {0}   ángulo de vuelco: {1}°   margen: {2}"));

            // One-word verdict labels, upper case like their keys so they keep the same visual
            // weight in Spanish.
            L.RegSTR("STABLE", ("es-ES", "ESTABLE"));
            L.RegSTR("MARGINAL", ("es-ES", "AL LÍMITE"));
            L.RegSTR("UNSTABLE", ("es-ES", "INESTABLE"));
            L.RegSTR("ROLLING", ("es-ES", "RUEDA"));
            L.RegSTR("SUPPORTED", ("es-ES", "APOYADO"));

            // Same two-space indent as the other per-body detail lines.
            L.RegSTR("Compact supported",
                ("es-ES", "  descansa sobre otro cuerpo — los valores respecto al suelo no se aplican"));

            // Short captions. Several have a matching "Tip …" key registered next to them with the
            // longer explanation.
            L.RegSTR("Show labels", ("es-ES", "Mostrar etiquetas"));
            L.RegSTR("Button edit", ("es-ES", "Editar"));
            L.RegSTR("Show support", ("es-ES", "Apoyo"));
            L.RegSTR("Tip show support",
                ("es-ES", "Muestra el polígono de apoyo y el eje crítico de vuelco."));
            L.RegSTR("Show center", ("es-ES", "Centro"));
            L.RegSTR("Tip show center",
                ("es-ES", "Muestra el centro de masas, la línea de gravedad y dónde llega."));
            L.RegSTR("Show force", ("es-ES", "Carga"));
            L.RegSTR("Tip show force",
                ("es-ES", "Muestra las flechas de carga, el eje sobre el que volcarían el cuerpo y el factor de seguridad."));
            // The trailing ellipsis is the single "…" character, not three dots, as in the other
            // captions that open a further step.
            L.RegSTR("Button sequence", ("es-ES", "Guardar imágenes…"));
            L.RegSTR("Tip sequence",
                ("es-ES", "Guarda el movimiento como imágenes numeradas, capturadas de la vista en su modo de visualización actual. Desactiva antes los elementos de visualización si solo quieres los objetos."));
            L.RegSTR("Sequence title", ("es-ES", "Guardar secuencia"));
            L.RegSTR("Sequence folder", ("es-ES", "Carpeta"));
            L.RegSTR("Sequence prefix", ("es-ES", "Prefijo"));
            L.RegSTR("Sequence format", ("es-ES", "Formato"));
            L.RegSTR("Sequence fps", ("es-ES", "Fotogramas por segundo"));
            // Two slots. With 120 and 5 it reads "120 imágenes (5 s de movimiento)".
            L.RegSTR("Sequence count",
                ("es-ES", "{0} imágenes ({1} s de movimiento)"));
            // {1} is the upper limit. With 900 and 600 it reads "900 imágenes — solo se guardarán
            // las primeras 600".
            L.RegSTR("Sequence count capped",
                ("es-ES", "{0} imágenes — solo se guardarán las primeras {1}"));
            L.RegSTR("Sequence transparent", ("es-ES", "Fondo transparente"));
            L.RegSTR("Tip sequence transparent",
                ("es-ES", "Solo PNG — JPEG no tiene canal alfa. La rejilla y los ejes se omiten."));
            L.RegSTR("Sequence needs folder",
                ("es-ES", "Elige primero una carpeta."));
            // {0} is seconds and {1} a core count. Whether the seconds show a decimal point or
            // comma depends on how the argument is formatted, not on this text.
            L.RegSTR("Solve elapsed", ("es-ES", "calculado en {0} s ({1} núcleos)"));
            L.RegSTR("Fast solve", ("es-ES", "Rápido"));
            // The translation keeps the key's warning in full: fast mode is not repeatable run to
            // run, so it is unsuited to comparing numbers.
            L.RegSTR("Tip fast solve",
                ("es-ES", "Solo para el motor de colisiones. Varias veces más rápido, pero la misma escena resuelta dos veces termina algo distinta - algunos objetos quedan hasta media caja desplazados. Desactívalo cuando los números deban ser comparables."));
            L.RegSTR("Collapse fast solve",
                ("es-ES", "calculado en modo rápido - repetirlo dará un resultado algo distinto"));
            L.RegSTR("Solving title", ("es-ES", "Simulando"));
            // The "%" is literal text after slot {1}, so a value of 42 prints as "42%".
            L.RegSTR("Solving bodies", ("es-ES", "{0} cuerpos · {1}%"));
            L.RegSTR("Solving hint",
                ("es-ES", "Esc o Detener termina antes - lo ya calculado se conserva."));
            L.RegSTR("Solving stopping", ("es-ES", "Deteniendo…"));
            // {0} is an approximate image count and {1} the duration of the previous run in
            // seconds.
            L.RegSTR("Sequence count estimate",
                ("es-ES", "unas {0} imágenes (el último cálculo fue {1} s)"));
            L.RegSTR("Sequence count unknown",
                ("es-ES", "El número de imágenes depende de la duración del movimiento (máximo {0})."));

            // Two slots: a body count and a percentage with a literal "%" after it.
            L.RegSTR("Simulate progress", ("es-ES", "Simulando {0} cuerpos… {1}%"));
            L.RegSTR("Simulate stopped",
                ("es-ES", "Detenido - el resto del movimiento no se calculó"));
            // Counter text. For example, 12 and 40 give "Guardando imagen 12 de 40…".
            L.RegSTR("Sequence progress", ("es-ES", "Guardando imagen {0} de {1}…"));
            L.RegSTR("Sequence saved", ("es-ES", "Se guardaron {0} imágenes en {1}"));
            // {0} is the number of images kept and {1} the folder they were written to.
            L.RegSTR("Sequence stopped",
                ("es-ES", "Detenido - se conservan {0} imagen(es) en {1}"));
            L.RegSTR("Sequence not supported",
                ("es-ES", "Esta plataforma no puede escribir archivos de imagen: la biblioteca de dibujo no esta disponible."));

            L.RegSTR("Button browse", ("es-ES", "Examinar…"));
            L.RegSTR("Button save", ("es-ES", "Guardar"));
            L.RegSTR("Button cancel", ("es-ES", "Cancelar"));
            L.RegSTR("Tip show labels",
                ("es-ES", "Oculta las etiquetas de veredicto cuando se solapan muchos cuerpos. El centro de masas, la línea de gravedad y el polígono de apoyo permanecen."));
            // Four slots, with {0} and {1} side by side as "apoyo {0} ({1})". The leading spaces
            // match the other compact per-body lines.
            L.RegSTR("Compact rolling",
                ("es-ES", "  rueda — el contacto se desplaza, no hay ángulo de vuelco   apoyo {0} ({1})"));
            L.RegSTR("Rolling motion",
                ("es-ES", "  ha rodado — el contacto se fue desplazando en vez de volcar"));
            L.RegSTR("UNDEFINED", ("es-ES", "INDEFINIDO"));
            // The "^2" after {2} is literal caret text, not a superscript, so a unit of mm shows
            // as "mm^2".
            L.RegSTR("Support report",
                ("es-ES", "  Apoyo: {0}   área {1} {2}^2   puntos de contacto {3}"));
            // Five slots, {0} to {4}. Three are forces given in newtons, with the "N" written into
            // the text.
            L.RegSTR("Force report",
                ("es-ES", "  Peso {0} N   fuerza de vuelco {1} N a la altura {2}   fuerza de deslizamiento {3} N   a/g {4}"));
            // "^3" is literal text, as in the area line above.
            L.RegSTR("Mass report",
                ("es-ES", "  Masa {0} g   volumen {1} {2}^3"));
            L.RegSTR("Center of mass report",
                ("es-ES", "  Centro de masa {0}, {1}, {2}"));
            // "La masa es {0}" needs the feminine adjective. The "exact" and "approximate" entries
            // right after are registered as "exacta" and "aproximada" to agree with it.
            L.RegSTR("Mass source report",
                ("es-ES", "  La masa es {0}, calculada a partir de: {1}"));
            L.RegSTR("exact", ("es-ES", "exacta"));
            L.RegSTR("approximate", ("es-ES", "aproximada"));
            // «Density» stays in English inside the guillemets because it is the user text field
            // name that must be typed as is. {1} is the fallback density in g/cm³.
            L.RegSTR("Default density used",
                ("es-ES", "{0} pieza(s) no tenían el texto de usuario «Density» — se usó el valor por defecto {1} g/cm³."));

            // Form titles, section headings and column captions. None take arguments.
            L.RegSTR("Balance form title", ("es-ES", "Simulación de equilibrio"));
            L.RegSTR("Section objects", ("es-ES", "Objetos"));
            L.RegSTR("Section options", ("es-ES", "Opciones"));
            L.RegSTR("Section force", ("es-ES", "Fuerza externa"));
            L.RegSTR("Section result", ("es-ES", "Resultado"));
            L.RegSTR("Column layer", ("es-ES", "Capa"));
            L.RegSTR("Column name", ("es-ES", "Nombre"));
            L.RegSTR("Column material", ("es-ES", "Material"));
            L.RegSTR("Button add objects", ("es-ES", "Añadir objetos"));
            L.RegSTR("Tip add objects",
                ("es-ES", "Añade a la lista los objetos que se van a analizar. Usa la selección actual en la vista o, si no la hay, pide seleccionar."));
            L.RegSTR("Tip friction table",
                ("es-ES", "Edita el coeficiente de rozamiento estático de cada nombre de material. Compartido por todos los modelos."));
            L.RegSTR("Button defaults", ("es-ES", "Valores predeterminados"));
            L.RegSTR("Friction table title", ("es-ES", "Tabla de fricción de materiales"));
            // The default "0,4" is written with a decimal comma inside the text itself, so it
            // shows that way whatever number formatting is in effect.
            L.RegSTR("Friction table note",
                ("es-ES", "Rozamiento estático por nombre de material. Los objetos lo encuentran por su texto de usuario «Material» y todos los modelos lo comparten. Un valor vacío significa el predeterminado 0,4."));
            L.RegSTR("Friction table reset ask",
                ("es-ES", "¿Restaurar los valores integrados? Los materiales que haya añadido se conservan."));
            // The slots appear in reverse order, {1} before {0}. Composite formatting allows this,
            // and each index still receives the same argument as in any other order.
            L.RegSTR("Friction table bad value",
                ("es-ES", "«{1}» no es un coeficiente de rozamiento válido para {0}. Introduzca un número entre 0 y 10."));
            // {0} is the location the friction table was to be written to.
            L.RegSTR("Friction table save failed",
                ("es-ES", "No se ha podido escribir la tabla de fricción en {0}."));
            L.RegSTR("Button add", ("es-ES", "Añadir"));
            L.RegSTR("Button remove", ("es-ES", "Quitar"));
            L.RegSTR("Button clear", ("es-ES", "Vaciar"));
            L.RegSTR("Button analyze", ("es-ES", "Analizar"));
            L.RegSTR("Button simulate", ("es-ES", "Simular"));
            L.RegSTR("Button stop", ("es-ES", "Detener"));
            L.RegSTR("Tip stop",
                ("es-ES", "Detiene la reproducción y salta a la posición final. Esc hace lo mismo."));
            // {0} is a time limit in seconds. The sentence explains why rolling bodies can still
            // be moving when the limit is reached.
            L.RegSTR("Collapse still moving",
                ("es-ES", "aún en movimiento al llegar al límite de {0} s — los cuerpos que ruedan no se detienen solos"));
            L.RegSTR("Collapse sustained",
                ("es-ES", "la carga sigue actuando, asi que acelera sin parar: cuanto mas lejos llega, mas fuerte golpea. Desmarca la carga continua para empujar y soltar."));
            // {0} counts bodies that already overlap at the start. The text tells the user to mark
            // fixed supports, using the same "Fijo" word as the column caption.
            L.RegSTR("Collapse concave",
                ("es-ES", "{0} cuerpos ya se solapan al inicio — las colisiones usan envolventes convexas, así que un apoyo cóncavo como una escalera se traga lo que descansa encima. Marca Fijo en los apoyos que no se mueven."));
            L.RegSTR("Collapse fixed",
                ("es-ES", "{0} cuerpos estan marcados como Fijo - no se mueven, lo que los golpea se detiene ahi"));
            L.RegSTR("Button close", ("es-ES", "Cerrar"));
            L.RegSTR("Label accuracy", ("es-ES", "Precisión"));
            L.RegSTR("Label ground", ("es-ES", "Suelo"));
            L.RegSTR("Label bodies", ("es-ES", "División"));
            L.RegSTR("Label push height", ("es-ES", "Altura de empuje"));
            L.RegSTR("Label force newton", ("es-ES", "Fuerza (N)"));
            L.RegSTR("Live update",
                ("es-ES", "Recalcular automáticamente cuando los objetos se muevan"));
            L.RegSTR("Select objects to add", ("es-ES", "Seleccione los objetos que desea añadir"));
            L.RegSTR("Missing object", ("es-ES", "(eliminado)"));
            // Three slots: a body count, a summary value and elapsed milliseconds.
            L.RegSTR("Summary line",
                ("es-ES", "{0} cuerpo(s)   {1}   ({2} ms)"));
            L.RegSTR("Form body line", ("es-ES", "{0}   masa {1} g"));
            L.RegSTR("Pick the force application point",
                ("es-ES", "Indique el punto de aplicación de la fuerza"));
            L.RegSTR("Pick the force direction",
                ("es-ES", "Indique la dirección de la fuerza"));
            L.RegSTR("Force never fails",
                ("es-ES", "En esta dirección el cuerpo no vuelca, no desliza ni se levanta con ninguna magnitud."));
            // Three multiplier slots. The backslash escapes produce literal double quotes around
            // ∞; without them the C# string literal would end early.
            L.RegSTR("Force factors",
                ("es-ES", "  Cuántas veces pueden crecer las cargas antes de:  vuelco x{0}   deslizamiento x{1}   levantamiento x{2}   (\"∞\" = no puede ocurrir)"));
            L.RegSTR("Zero friction",
                ("es-ES", "El rozamiento es 0 — cualquier carga horizontal hace deslizar el cuerpo. Indique un coeficiente de rozamiento."));
            L.RegSTR("Column mass", ("es-ES", "Masa"));
            L.RegSTR("Column force", ("es-ES", "Carga"));
            L.RegSTR("Column point", ("es-ES", "Punto"));
            L.RegSTR("Column direction", ("es-ES", "Dirección"));
            L.RegSTR("Column newton", ("es-ES", "N"));
            L.RegSTR("Sustained load",
                ("es-ES", "La carga sigue actuando después de empezar a volcar (desactivado = empujar y soltar)"));
            L.RegSTR("Button reset", ("es-ES", "Restablecer"));
            // Four slots. {1} and {2} are the results without and with load, and {3} is the
            // milliseconds.
            L.RegSTR("Summary with load",
                ("es-ES", "{0} cuerpo(s)   peso propio: {1}   con carga: {2}   ({3} ms)"));
            // Two hold outcomes, upper case like the verdict labels above.
            L.RegSTR("HOLD holds", ("es-ES", "AGUANTA"));
            L.RegSTR("HOLD fails", ("es-ES", "FALLA"));
            // Failure mode words, in lower case unlike the verdict labels.
            L.RegSTR("mode tip", ("es-ES", "vuelco"));
            L.RegSTR("mode slide", ("es-ES", "deslizamiento"));
            L.RegSTR("mode lift", ("es-ES", "levantamiento"));
            L.RegSTR("mode none", ("es-ES", "ninguno"));
            L.RegSTR("Cannot settle",
                ("es-ES", "No se puede encontrar una posición de reposo para este cuerpo."));
            // {0} counts completed tips before giving up. The second sentence warns that curved
            // bodies may never come to rest.
            L.RegSTR("Settle did not converge",
                ("es-ES", "Sigue sin reposar tras {0} vuelcos. Los cuerpos curvos pueden no detenerse nunca."));
            L.RegSTR("Load lifts or slides",
                ("es-ES", "La carga levanta o desliza el cuerpo — un modelo de rotación cuasiestático no puede seguirlo. Reduzca la fuerza o revise los valores críticos."));
            L.RegSTR("Balanced on edge",
                ("es-ES", "El centro de masa queda exactamente sobre el contacto — equilibrio indiferente, no hay dirección de caída."));
            L.RegSTR("Already resting",
                ("es-ES", "  Ya está en reposo — no hace falta rotación."));
            // {0} is a tip count and {1} a total angle with the degree sign written into the text.
            L.RegSTR("Settled",
                ("es-ES", "  En reposo tras {0} vuelco(s), rotación total {1}°."));
            L.RegSTR("Dropped to ground",
                ("es-ES", "  Descendido {0} hasta el plano de suelo común."));
            // Keys with a shared prefix ("accuracy", "ground", "bodies", "physics") hold one entry
            // per option. A new option needs its own line here to have Spanish text. "Automático"
            // appears under several different keys, which is allowed because the keys differ.
            L.RegSTR("accuracy Exact", ("es-ES", "Exacta"));
            L.RegSTR("accuracy Fast", ("es-ES", "Rápida"));
            L.RegSTR("ground Auto", ("es-ES", "Automático"));
            L.RegSTR("ground World", ("es-ES", "XY universal"));
            L.RegSTR("ground CPlane", ("es-ES", "Plano C"));
            L.RegSTR("bodies AllAsOne", ("es-ES", "Todo como uno"));
            L.RegSTR("bodies ByTopGroup", ("es-ES", "Por grupo"));
            L.RegSTR("bodies ByProximity", ("es-ES", "Por proximidad"));
            L.RegSTR("bodies Separate", ("es-ES", "Por objeto"));
            L.RegSTR("Label physics", ("es-ES", "Física"));
            L.RegSTR("physics Auto", ("es-ES", "Automático"));
            L.RegSTR("physics Tipping", ("es-ES", "Integración de vuelco"));
            L.RegSTR("physics Settle", ("es-ES", "Posar (sin inercia)"));
            L.RegSTR("physics Engine", ("es-ES", "Motor de colisión"));
            // The tooltip spells out how Auto chooses between the engine and tipping integration,
            // and that Settle ignores the other bodies.
            L.RegSTR("Tip physics",
                ("es-ES", "Automático usa el motor solo si los cuerpos pueden chocar; si no, la integración de vuelco. Posar descarta la inercia y se detiene en la primera posición de reposo — una ayuda de modelado que ignora los demás cuerpos."));

            // Contact shape words in lower case: face, line, point, none.
            L.RegSTR("hull Polygon", ("es-ES", "cara"));
            L.RegSTR("hull Segment", ("es-ES", "línea"));
            L.RegSTR("hull Point", ("es-ES", "punto"));
            L.RegSTR("hull Empty", ("es-ES", "ninguno"));

            // "~0,1 %" follows Spanish typography, with a decimal comma and a space before the
            // percent sign.
            L.RegSTR("Tip accuracy",
                ("es-ES", "Exacto: integra el sólido. Rápido: malla de render — mucho más rápido, error de volumen ~0,1 %. Mismo veredicto."));
            L.RegSTR("Tip ground",
                ("es-ES", "Plano sobre el que se apoya el cuerpo. Auto pasa por el punto más bajo de la selección."));
            L.RegSTR("Tip ground level",
                ("es-ES", "Altura del plano de suelo (unidades del modelo). Solo para World XY y CPlane."));
            L.RegSTR("Tip bodies",
                ("es-ES", "Cómo se divide la selección en cuerpos rígidos — todo uno / por grupo / por proximidad / por objeto. La simulación de derrumbe necesita por objeto."));
            L.RegSTR("Tip push height",
                ("es-ES", "Altura donde se aplica la fuerza de vuelco indicada. 0 = altura del centro de masas. No mueve sus cargas."));
            // "9,81 N" likewise uses the decimal comma.
            L.RegSTR("Tip force newton",
                ("es-ES", "Magnitud en newtons que se asigna a la siguiente carga que añada. 1 kgf son unos 9,81 N."));
            L.RegSTR("Tip speed",
                ("es-ES", "Velocidad de reproducción. La física se resuelve una vez al principio, así que esto solo cambia la velocidad con que se observa."));
            L.RegSTR("Tip marginal angle",
                ("es-ES", "Por debajo de este ángulo de vuelco el cuerpo se informa como MARGINAL en vez de STABLE."));
            L.RegSTR("Column density", ("es-ES", "Densidad"));
            L.RegSTR("Column friction", ("es-ES", "Rozamiento"));
            L.RegSTR("Column fixed", ("es-ES", "Fijo"));
            L.RegSTR("verdict fixed", ("es-ES", "FIJO"));
            // {0} is the number of selected objects an edit applies to.
            L.RegSTR("Menu apply to",
                ("es-ES", "Se aplica a los {0} objetos seleccionados. Dejalo vacio para usar el valor del documento."));
            L.RegSTR("Menu set density", ("es-ES", "Definir densidad..."));
            L.RegSTR("Menu set friction", ("es-ES", "Definir rozamiento..."));
            L.RegSTR("Menu fixed off", ("es-ES", "Quitar fijo"));
            L.RegSTR("Menu fixed on", ("es-ES", "Marcar como fijo"));
            L.RegSTR("value overridden", ("es-ES", "editado"));
            L.RegSTR("density default", ("es-ES", "por defecto"));
            L.RegSTR("density inherited", ("es-ES", "del bloque padre"));
            // Says where density comes from: the Density user text, then the material name, then
            // 1.0. It also says edits stay with this analysis and are not written to the object.
            L.RegSTR("Tip density column",
                ("es-ES", "g/cc leídos del texto de usuario Density o del nombre del material. Sin ninguno de los dos se asume 1,0. La densidad y el rozamiento se pueden editar aquí — el cambio se guarda con este análisis y nunca se escribe en el objeto."));
            L.RegSTR("Tip list grip",
                ("es-ES", "Arrastra para cambiar la altura de la lista de objetos."));
            L.RegSTR("Tip simulate",
                ("es-ES", "Con inercia — conserva la velocidad en cada aterrizaje y puede rodar más."));
            L.RegSTR("Tip reset", ("es-ES", "Devuelve todo a su sitio, puntos de carga incluidos."));
            // Lists the changes after which a fresh analysis is needed.
            L.RegSTR("Tip analyze",
                ("es-ES", "Vuelve a analizar. Necesario tras cambiar el CPlane, las unidades, la tolerancia o la tabla de materiales."));

            // Progress captions with no arguments.
            L.RegSTR("Analyzing", ("es-ES", "Analizando…"));
            L.RegSTR("Progress mass", ("es-ES", "Calculando la masa"));
            L.RegSTR("Progress contact",
                ("es-ES", "Calculando contacto y estabilidad"));
            // Four slots. {0} is an angle with "°" written into the text, and {2} ({3}) has the
            // same form as in the rolling line.
            L.RegSTR("Compact body",
                ("es-ES", "  inclinar {0}° para caer   margen {1}   apoyo {2} ({3})"));
            // Three slots: load count, newtons and an outcome after the arrow.
            L.RegSTR("Compact load",
                ("es-ES", "  {0} carga(s), {1} N → {2}"));
            // Four slots separated by middle dots: a label, seconds, degrees and an impact count.
            L.RegSTR("Compact motion",
                ("es-ES", "  {0} · {1} s · {2}° · {3} impacto(s)"));
            // Three slots: bodies colliding, bodies displaced and seconds.
            L.RegSTR("Compact collapse",
                ("es-ES", "  derrumbe — {0} cuerpos colisionando, {1} desplazados, {2} s"));
            L.RegSTR("Label ground level", ("es-ES", "Z del suelo"));
            L.RegSTR("Label marginal angle", ("es-ES", "Ángulo límite"));
            L.RegSTR("Section animation", ("es-ES", "Movimiento (Simular)"));
            L.RegSTR("Label speed", ("es-ES", "Reproducción"));
            L.RegSTR("Show animation",
                ("es-ES", "Mostrar el movimiento (desactivado = ir directamente a la posición final)"));
            // {0} takes a phrase, and the "outcome …" entries just below are worded to follow
            // "Vuelco:".
            L.RegSTR("Animation outcome", ("es-ES", "Vuelco: {0}"));
            L.RegSTR("outcome overturned", ("es-ES", "quedó en otra posición"));
            L.RegSTR("outcome returned", ("es-ES", "se inclinó y volvió"));
            L.RegSTR("outcome still moving",
                ("es-ES", "seguía moviéndose al terminar la simulación"));
            L.RegSTR("outcome aborted",
                ("es-ES", "detenido — fuera de lo que este modelo puede seguir"));
            L.RegSTR("outcome did not start", ("es-ES", "no vuelca"));
            L.RegSTR("Cannot animate",
                ("es-ES", "No se puede animar este cuerpo."));
            L.RegSTR("Will not tip",
                ("es-ES", "Estáticamente estable y nada lo empuja — añada una carga o inclínelo primero."));
            // {0} is the distance the body floated above the ground before being lowered.
            L.RegSTR("Dropped before animating",
                ("es-ES", "El cuerpo flotaba {0} sobre el suelo — se bajó antes de la animación (la caída libre no está modelada)."));
            // {0} is the impact limit that was exceeded.
            L.RegSTR("Too many impacts",
                ("es-ES", "Más de {0} impactos — sigue dando vueltas."));
            L.RegSTR("Animation stalled",
                ("es-ES", "La rotación ya no avanza — el contacto es degenerado."));
            // {0} is the time limit in seconds.
            L.RegSTR("Animation time limit",
                ("es-ES", "Se alcanzó el límite de {0} s con el cuerpo aún en movimiento."));
            L.RegSTR("Cannot judge without contact",
                ("es-ES", "Sin contacto — no se puede juzgar la estabilidad."));
            L.RegSTR("Center of mass at or below ground",
                ("es-ES", "El centro de masa está en el plano de suelo o por debajo — el ángulo de vuelco no está definido."));
            L.RegSTR("Point contact verdict",
                ("es-ES", "Contacto puntual — no hay área de apoyo, cualquier perturbación lo vuelca."));
            L.RegSTR("Line contact verdict",
                ("es-ES", "Contacto lineal — puede volcar libremente alrededor de esa línea."));
            // Two newton values: {0} to slide and {1} to tip. The wording states that the smaller
            // one, sliding, happens first.
            L.RegSTR("Slides before tipping",
                ("es-ES", "Desliza antes de volcar: el deslizamiento necesita {0} N, el vuelco {1} N."));
            // {0} counts group members added without being selected.
            L.RegSTR("Group members auto included",
                ("es-ES", "Se incluyeron {0} miembro(s) de grupo no seleccionados para que cada grupo siga siendo un solo cuerpo rígido."));
            L.RegSTR("Hidden or locked members included",
                ("es-ES", "De ellos, {0} están ocultos o bloqueados — su masa se cuenta."));
            // {0} counts groups that are only partly selected.
            L.RegSTR("Partial group selection",
                ("es-ES", "{0} grupo(s) están seleccionados solo en parte. El cuerpo rígido puede estar incompleto."));
            L.RegSTR("Ambiguous group membership",
                ("es-ES", "{0} objeto(s) pertenecen a grupos que se solapan — el grupo superior es ambiguo."));
            L.RegSTR("Below ground plane",
                ("es-ES", "La geometría baja {0} por debajo del plano de suelo."));
            // {0} is the contact tolerance searched within.
            L.RegSTR("No contact found",
                ("es-ES", "No se han encontrado puntos de contacto dentro de {0}. Compruebe el plano de suelo."));
            // {0} names the contact shape, in the style of the "hull …" words.
            L.RegSTR("Degenerate contact",
                ("es-ES", "El contacto es {0} — estáticamente inestable bajo la hipótesis de cuerpo rígido. El aplanamiento elástico queda fuera de este análisis."));
            // {0} is the tolerance that let curved faces count as area.
            L.RegSTR("Tolerance induced support",
                ("es-ES", "El área de apoyo proviene solo de caras curvas dentro de {0} — el contacto real es un punto o una línea. La estabilidad está sobreestimada."));

            // Geometry checks on input objects. Each names the object kind and why its volume
            // would be wrong.
            L.RegSTR("Brep is not a closed solid",
                ("es-ES", "El objeto no es un sólido cerrado. Las superficies abiertas dan volúmenes plausibles pero erróneos."));
            L.RegSTR("Extrusion is not a closed solid",
                ("es-ES", "La extrusión no tiene tapas. Las extrusiones abiertas dan volúmenes erróneos."));
            L.RegSTR("Mesh is not closed", ("es-ES", "La malla no está cerrada."));
            L.RegSTR("SubD is not a closed solid", ("es-ES", "La SubD no es un sólido cerrado."));
            L.RegSTR("SubD to mesh conversion failed",
                ("es-ES", "No se pudo convertir la SubD en malla."));
            // {0} is the name of the unsupported type.
            L.RegSTR("Unsupported geometry type", ("es-ES", "Tipo de geometría no admitido: {0}"));
            // {0} is the computed volume, shown as is, including when it is negative.
            L.RegSTR("Volume is zero or negative",
                ("es-ES", "El volumen es cero o negativo ({0})."));
            L.RegSTR("Transform failed",
                ("es-ES", "No se pudo transformar la geometría."));
            L.RegSTR("Mass computation failed",
                ("es-ES", "El cálculo de masa ha fallado."));
            // {0} is the nesting limit that was passed.
            L.RegSTR("Block nesting too deep",
                ("es-ES", "El anidamiento de bloques supera {0} niveles. Posible definición circular."));
            L.RegSTR("Block definition missing", ("es-ES", "Falta la definición de bloque."));
            // Guillemets set off the field name, and escaped double quotes surround the unreadable
            // value in {0}, so the user's own text stands apart from the message.
            L.RegSTR("Density value unreadable",
                ("es-ES", "El texto de usuario «Density» \"{0}\" no es un número positivo. Se usa el valor por defecto."));
        }
    }
}
