/*
 * Registers the French (fr-FR) text for every user-facing string of the balance and collapse
 * analysis: prompts, report lines, verdict words, dialog labels, tooltips and warnings. The single
 * method Register passes each lookup key to the given Localizer's RegSTR together with one
 * (culture, text) pair, so the class holds no state of its own and only needs to be called with a
 * Localizer instance. Many texts are composite format strings whose numbered placeholders are
 * filled in elsewhere. Their indices must survive any rewording, even where the French word order
 * differs from the key's language.
 */
using ZensaVan.Localization;

namespace galvaVex.Physics.Localization;

/// <summary>French.</summary>
internal static class StringsFr {
    /// <summary>
    /// Culture tag shared by every tuple in Register. Changing it would move all of these texts to
    /// another culture at once rather than adding a second language.
    /// </summary>
    private const string F = "fr-FR";

    /// <summary>
    /// Makes one RegSTR call per key, each passing an array holding exactly one tuple whose first
    /// item is F. The first argument is the lookup key and is left untouched by translation. A new
    /// French entry only needs another line of the same shape.
    /// </summary>
    public static void Register(Localizer L) {
        // Command-line prompts and early-exit messages. In "Invalid objects selected" the {0} slot
        // is a count of objects that are not closed solids, and the French text tells the user
        // those objects are now selected.
        L.RegSTR("Select solid objects to analyze balance", new[] { (F, "Sélectionnez les solides à analyser en équilibre") });
        L.RegSTR("Invalid objects selected",                new[] { (F, "{0} objet(s) ne sont pas des solides fermés. Ils sont maintenant sélectionnés — corrigez-les puis relancez.") });
        L.RegSTR("Nothing to analyze",                      new[] { (F, "Rien à analyser.") });
        L.RegSTR("Mass is zero",                            new[] { (F, "La masse totale est nulle — le centre de masse n'est pas défini.") });

        // Header of the text report, with six slots {0} through {5}. Going by the French labels
        // these are the body count, ground mode, body grouping, accuracy, contact tolerance and
        // elapsed milliseconds. A translation may reword around them but must keep all six
        // indices.
        L.RegSTR("Analysis header",     new[] { (F, "--- BalanceSim : {0} corps   Sol={1}  Corps={2}  Précision={3}  tolContact={4}   ({5} ms)") });
        // {0}/{1} read as "body n of total" (for example "[Corps 2/5]"), followed by the top group
        // in {2} and the piece count in {3}.
        L.RegSTR("Body header",         new[] { (F, "[Corps {0}/{1}]  groupe supérieur : {2}   pièces : {3}") });
        L.RegSTR("Verdict line",        new[] { (F, "  {0}   angle de basculement : {1}°   marge : {2}") });
        // Verdict words keyed by upper-case tokens. "MARGINAL" maps to "LIMITE" here, so a French
        // user sees the translated word rather than the key text.
        L.RegSTR("STABLE",              new[] { (F, "STABLE") });
        L.RegSTR("MARGINAL",            new[] { (F, "LIMITE") });
        L.RegSTR("UNSTABLE",            new[] { (F, "INSTABLE") });
        L.RegSTR("ROLLING",             new[] { (F, "ROULE") });
        L.RegSTR("SUPPORTED",           new[] { (F, "SUPPORTÉ") });
        // Begins with two spaces, like the other report detail lines below, so the detail lines
        // are indented beneath their body header when printed.
        L.RegSTR("Compact supported",   new[] { (F, "  repose sur un autre corps — les valeurs mesurées depuis le sol ne s'appliquent pas") });

        // Display toggles for the viewport overlays. Each short button label is paired with a "Tip
        // ..." key that holds the longer tooltip explaining what the overlay draws.
        L.RegSTR("Show labels",         new[] { (F, "Afficher les étiquettes") });
        L.RegSTR("Button edit",            new[] { (F, "Modifier") });
        L.RegSTR("Show support",        new[] { (F, "Appui") });
        L.RegSTR("Tip show support",    new[] { (F, "Afficher le polygone d'appui et l'axe de basculement critique.") });
        L.RegSTR("Show center",         new[] { (F, "Centre") });
        L.RegSTR("Tip show center",     new[] { (F, "Afficher le centre de masse, la ligne de gravité et son point d'impact.") });
        L.RegSTR("Show force",          new[] { (F, "Charge") });
        L.RegSTR("Tip show force",      new[] { (F, "Afficher les flèches de charge, l'axe qu'elles feraient basculer et le coefficient de sécurité.") });
        // Texts for the image-sequence export dialog: folder, prefix, format, frames per second
        // and transparency. The ellipsis in the button label follows the convention that the
        // button opens a further dialog.
        L.RegSTR("Button sequence",        new[] { (F, "Enregistrer images…") });
        L.RegSTR("Tip sequence",           new[] { (F, "Enregistre le mouvement en images numérotées, capturées depuis la fenêtre dans son mode d'affichage actuel. Désactivez d'abord les affichages pour n'avoir que les objets.") });
        L.RegSTR("Sequence title",         new[] { (F, "Enregistrer la séquence") });
        L.RegSTR("Sequence folder",        new[] { (F, "Dossier") });
        L.RegSTR("Sequence prefix",        new[] { (F, "Préfixe") });
        L.RegSTR("Sequence format",        new[] { (F, "Format") });
        L.RegSTR("Sequence fps",           new[] { (F, "Images par seconde") });
        // Sequence count shows {0} frames and {1} seconds of motion. The capped variant reuses {0}
        // for the full count and {1} for the number that will actually be written.
        L.RegSTR("Sequence count",         new[] { (F, "{0} images ({1} s de mouvement)") });
        L.RegSTR("Sequence count capped",  new[] { (F, "{0} images — seules les {1} premières seront enregistrées") });
        L.RegSTR("Sequence transparent",         new[] { (F, "Fond transparent") });
        // Tooltip for the transparent-background option, stating that it applies only to PNG
        // because JPEG has no alpha channel.
        L.RegSTR("Tip sequence transparent",     new[] { (F, "PNG uniquement — le JPEG n'a pas de canal alpha. La grille et les axes sont alors omis.") });
        L.RegSTR("Sequence needs folder",        new[] { (F, "Choisissez d'abord un dossier.") });
        // {0} is a time in seconds and {1} a core count. The fast-solve texts that follow describe
        // the speed-for-repeatability trade-off of the collision engine option.
        L.RegSTR("Solve elapsed",                new[] { (F, "calculé en {0} s ({1} cœurs)") });
        L.RegSTR("Fast solve",                   new[] { (F, "Rapide") });
        L.RegSTR("Tip fast solve",               new[] { (F, "Uniquement pour le moteur de collision. Plusieurs fois plus rapide, mais la même scène calculée deux fois se termine légèrement différemment - quelques objets se décalent jusqu'à une demi-boîte. À désactiver si les chiffres doivent être comparables.") });
        L.RegSTR("Collapse fast solve",          new[] { (F, "calculé en mode rapide - un nouveau calcul différera légèrement") });
        L.RegSTR("Solving title",                new[] { (F, "Simulation en cours") });
        // Progress caption for the solving dialog: {0} bodies and {1} percent. Keep the middle dot
        // and percent sign next to their slots so the numbers stay labelled.
        L.RegSTR("Solving bodies",               new[] { (F, "{0} corps · {1}%") });
        L.RegSTR("Solving hint",                 new[] { (F, "Échap ou Arrêter met fin plus tôt - ce qui est déjà calculé est conservé.") });
        L.RegSTR("Solving stopping",             new[] { (F, "Arrêt en cours…") });
        // Estimate and unknown variants of the frame count. {0} in the estimate is an approximate
        // frame count and {1} the duration of the last solve in seconds. In the unknown variant
        // {0} is an upper bound on frames.
        L.RegSTR("Sequence count estimate",      new[] { (F, "environ {0} images (dernier calcul : {1} s)") });
        L.RegSTR("Sequence count unknown",       new[] { (F, "Le nombre d'images dépend de la durée du mouvement (au plus {0}).") });
        L.RegSTR("Simulate progress",            new[] { (F, "Simulation de {0} corps… {1}%") });
        L.RegSTR("Simulate stopped",             new[] { (F, "Arrêté - le reste du mouvement n'a pas été calculé") });
        L.RegSTR("Sequence progress",            new[] { (F, "Enregistrement de l'image {0} sur {1}…") });
        // Completion and stop messages for sequence export, where {0} is the number of images and
        // {1} the folder they were written to.
        L.RegSTR("Sequence saved",               new[] { (F, "{0} image(s) enregistrée(s) dans {1}") });
        L.RegSTR("Sequence stopped",             new[] { (F, "Arrete - {0} image(s) conservee(s) dans {1}") });
        L.RegSTR("Sequence not supported",       new[] { (F, "Cette plateforme ne peut pas ecrire de fichiers image - la bibliotheque de dessin n'est pas disponible.") });
        L.RegSTR("Button browse",          new[] { (F, "Parcourir…") });
        L.RegSTR("Button save",            new[] { (F, "Enregistrer") });
        L.RegSTR("Button cancel",          new[] { (F, "Annuler") });
        L.RegSTR("Tip show labels",        new[] { (F, "Masque les étiquettes de verdict quand de nombreux corps se chevauchent. Le centre de masse, la ligne de gravité et le polygone d'appui restent.") });
        // Compact report line for a rolling body, carrying two slots: the support description in
        // {0} and its kind in {1}, which the "hull ..." words further down describe.
        L.RegSTR("Compact rolling",        new[] { (F, "  roule — le contact se déplace, il n'y a pas d'angle de basculement   appui {0} ({1})") });
        L.RegSTR("Rolling motion",         new[] { (F, "  il a roulé — le contact s'est déplacé au lieu de basculer") });
        L.RegSTR("UNDEFINED",              new[] { (F, "INDÉTERMINÉ") });
        // Detail lines of the full report. Support report takes the hull kind, area, unit name and
        // contact point count. The unit name in {2} is followed by a literal "^2", and mass report
        // likewise appends "^3" after its unit slot.
        L.RegSTR("Support report",         new[] { (F, "  Appui : {0}   aire {1} {2}^2   points de contact {3}") });
        // Five slots: weight, tipping force, its application height, sliding force, and the a/g
        // ratio in {4}.
        L.RegSTR("Force report",           new[] { (F, "  Poids {0} N   force de basculement {1} N à la hauteur {2}   force de glissement {3} N   a/g {4}") });
        L.RegSTR("Mass report",            new[] { (F, "  Masse {0} g   volume {1} {2}^3") });
        L.RegSTR("Center of mass report",  new[] { (F, "  Centre de masse {0}, {1}, {2}") });
        // {0} receives one of the words registered by the next two keys, "exact" or "approximate",
        // in their French forms. {1} names what the mass was computed from.
        L.RegSTR("Mass source report",     new[] { (F, "  La masse est {0}, calculée à partir de : {1}") });
        L.RegSTR("exact",                  new[] { (F, "exacte") });
        L.RegSTR("approximate",            new[] { (F, "approchée") });
        // {0} is the number of pieces lacking a "Density" user text, and {1} the default density
        // in g/cm³ that was applied instead.
        L.RegSTR("Default density used",   new[] { (F, "{0} pièce(s) n'avaient pas de texte utilisateur « Density » — valeur par défaut {1} g/cm³ utilisée.") });

        L.RegSTR("Balance form title",  new[] { (F, "Simulation d'équilibre") });

        // Section headings and list columns of the main form. The "Tip add objects" text states
        // that the current viewport selection is used if present, otherwise the user is prompted.
        L.RegSTR("Section objects",      new[] { (F, "Objets") });
        L.RegSTR("Section options",      new[] { (F, "Options") });
        L.RegSTR("Section force",        new[] { (F, "Force extérieure") });
        L.RegSTR("Section result",       new[] { (F, "Résultat") });

        L.RegSTR("Column layer",         new[] { (F, "Calque") });
        L.RegSTR("Column name",          new[] { (F, "Nom") });
        L.RegSTR("Column material",      new[] { (F, "Matériau") });
        L.RegSTR("Button add objects",   new[] { (F, "Ajouter des objets") });
        L.RegSTR("Tip add objects",      new[] { (F, "Ajoute à la liste les objets à analyser. Utilise la sélection en cours dans la fenêtre, sinon vous invite à sélectionner.") });

        // Friction table texts. The note states a default coefficient of 0.4 for an empty value,
        // written with the French decimal comma as "0,4".
        L.RegSTR("Tip friction table",   new[] { (F, "Modifie le coefficient de frottement statique de chaque nom de matériau. Partagé par tous les modèles.") });
        L.RegSTR("Button defaults",      new[] { (F, "Valeurs par défaut") });
        L.RegSTR("Friction table title", new[] { (F, "Table de frottement des matériaux") });
        L.RegSTR("Friction table note",  new[] { (F, "Frottement statique par nom de matériau. Les objets le trouvent via leur texte utilisateur « Material », et tous les modèles le partagent. Une valeur vide signifie la valeur par défaut 0,4.") });
        L.RegSTR("Friction table reset ask", new[] { (F, "Rétablir les valeurs intégrées ? Les matériaux que vous avez ajoutés sont conservés.") });
        // An example of reordering placeholders: the French text puts {1}, the rejected input,
        // before {0}, the material name. This works because placeholders are matched by index, not
        // by position in the sentence. The accepted range quoted to the user is 0 to 10.
        L.RegSTR("Friction table bad value", new[] { (F, "« {1} » n'est pas un coefficient de frottement valide pour {0}. Saisissez un nombre entre 0 et 10.") });
        // {0} is the file path that could not be written.
        L.RegSTR("Friction table save failed", new[] { (F, "Impossible d'écrire la table de frottement dans {0}.") });

        // Command button labels. "Tip stop" states that Escape behaves like the Stop button,
        // jumping to the final position.
        L.RegSTR("Button add",            new[] { (F, "Ajouter") });
        L.RegSTR("Button remove",          new[] { (F, "Retirer") });
        L.RegSTR("Button clear",           new[] { (F, "Vider") });
        L.RegSTR("Button analyze",         new[] { (F, "Analyser") });
        L.RegSTR("Button simulate",      new[] { (F, "Simuler") });
        L.RegSTR("Button stop",            new[] { (F, "Arrêter") });
        L.RegSTR("Tip stop",               new[] { (F, "Arrête la lecture et saute à la position finale. Échap fait de même.") });
        // Notes attached to a collapse result. {0} is a time limit in seconds in "still moving"
        // and a body count in "concave" and "fixed".
        L.RegSTR("Collapse still moving", new[] { (F, "encore en mouvement à la limite de {0} s — les corps qui roulent ne s'arrêtent pas d'eux-mêmes") });
        L.RegSTR("Collapse sustained",    new[] { (F, "la charge continue d'agir, donc le corps accelere sans fin - plus il va loin, plus il frappe fort. Decochez la charge permanente pour pousser puis lacher.") });
        L.RegSTR("Collapse concave",      new[] { (F, "{0} corps se chevauchent dès le départ — les collisions passent par les enveloppes convexes, donc un appui concave comme un escalier avale ce qui repose dessus. Cochez Fixe pour les appuis immobiles.") });
        L.RegSTR("Collapse fixed",        new[] { (F, "{0} corps sont marques Fixe - ils ne bougent pas, ce qui les touche s'arrete la") });
        L.RegSTR("Button close",         new[] { (F, "Fermer") });

        // Option labels for accuracy, ground, body grouping, push height and force. Their
        // drop-down values are registered further down under the "accuracy", "ground" and "bodies"
        // key prefixes.
        L.RegSTR("Label accuracy",       new[] { (F, "Précision") });
        L.RegSTR("Label ground",         new[] { (F, "Sol") });
        L.RegSTR("Label bodies",     new[] { (F, "Découpage") });
        L.RegSTR("Label push height",    new[] { (F, "Hauteur d'application") });
        L.RegSTR("Label force newton",   new[] { (F, "Force (N)") });
        // Label for the live-update option, which recomputes the analysis when objects move.
        L.RegSTR("Live update",          new[] { (F, "Recalculer automatiquement quand les objets bougent") });
        L.RegSTR("Select objects to add", new[] { (F, "Sélectionnez les objets à ajouter") });
        // Placeholder text shown in the object list for an entry whose object has been deleted.
        L.RegSTR("Missing object",       new[] { (F, "(supprimé)") });
        // Form summary lines: body count, verdict text and milliseconds. "Form body line" pairs a
        // name in {0} with a mass in grams in {1}.
        L.RegSTR("Summary line",         new[] { (F, "{0} corps   {1}   ({2} ms)") });
        L.RegSTR("Form body line",       new[] { (F, "{0}   masse {1} g") });

        // Prompts for picking a force's application point and then its direction. The messages
        // after them report the outcome of the force check.
        L.RegSTR("Pick the force application point", new[] { (F, "Indiquez le point d'application de la force") });
        L.RegSTR("Pick the force direction",         new[] { (F, "Indiquez la direction de la force") });
        L.RegSTR("Force never fails",                new[] { (F, "Dans cette direction, le corps ne bascule, ne glisse et ne se soulève jamais, quelle que soit l'intensité.") });
        // The embedded \" escapes put literal double quotes around the infinity sign inside the C#
        // string. The three slots {0} to {2} are the multipliers for tipping, sliding and lifting,
        // in that order.
        L.RegSTR("Force factors",                    new[] { (F, "  Facteur d'augmentation des charges avant :  basculement x{0}   glissement x{1}   soulèvement x{2}   (\"∞\" = impossible)") });
        L.RegSTR("Zero friction",                    new[] { (F, "Le frottement est nul — toute charge horizontale fait glisser le corps. Indiquez un coefficient de frottement.") });

        // Load table column headers. "Column newton" is the bare unit symbol N and needs no
        // translation.
        L.RegSTR("Column mass",          new[] { (F, "Masse") });
        L.RegSTR("Column force",         new[] { (F, "Charge") });
        L.RegSTR("Column point",         new[] { (F, "Point") });
        L.RegSTR("Column direction",     new[] { (F, "Direction") });
        L.RegSTR("Column newton",        new[] { (F, "N") });
        L.RegSTR("Sustained load",       new[] { (F, "La charge continue d'agir après le début du basculement (désactivé = pousser puis lâcher)") });
        L.RegSTR("Button reset",         new[] { (F, "Réinitialiser") });
        // Four slots: body count, verdict under self-weight only, verdict under the applied load,
        // and milliseconds. "HOLD holds"/"HOLD fails" and the "mode ..." words are short tokens
        // inserted into such summaries.
        L.RegSTR("Summary with load",    new[] { (F, "{0} corps   poids propre : {1}   sous charge : {2}   ({3} ms)") });
        L.RegSTR("HOLD holds",           new[] { (F, "TIENT") });
        L.RegSTR("HOLD fails",           new[] { (F, "CÈDE") });
        L.RegSTR("mode tip",             new[] { (F, "basculement") });
        L.RegSTR("mode slide",           new[] { (F, "glissement") });
        L.RegSTR("mode lift",            new[] { (F, "soulèvement") });
        L.RegSTR("mode none",            new[] { (F, "aucun") });
        // Messages from the settle mode, which rotates a body until it rests. {0} in "Settle did
        // not converge" is the number of tipping steps taken.
        L.RegSTR("Cannot settle",        new[] { (F, "Impossible de trouver une position de repos pour ce corps.") });
        L.RegSTR("Settle did not converge", new[] { (F, "Toujours pas au repos après {0} basculements. Les corps courbes peuvent ne jamais s'arrêter.") });
        L.RegSTR("Load lifts or slides", new[] { (F, "La charge soulève ou fait glisser le corps — un modèle de rotation quasi statique ne peut pas suivre cela. Réduisez la force ou vérifiez les valeurs critiques.") });
        L.RegSTR("Balanced on edge",     new[] { (F, "Le centre de masse est exactement au-dessus du contact — équilibre indifférent, aucune direction de chute.") });
        L.RegSTR("Already resting",      new[] { (F, "  Déjà au repos — aucune rotation nécessaire.") });
        // {0} is the tipping count and {1} the total rotation in degrees. "Dropped to ground"
        // takes the drop distance in {0}.
        L.RegSTR("Settled",              new[] { (F, "  Au repos après {0} basculement(s), rotation totale {1}°.") });
        L.RegSTR("Dropped to ground",    new[] { (F, "  Descendu de {0} sur le plan du sol commun.") });

        // Display names for option values. Each key combines a lowercase prefix naming the option
        // with a capitalised value name, so the key text must match the lookup exactly while only
        // the French side may change.
        L.RegSTR("accuracy Exact",         new[] { (F, "Exacte") });
        L.RegSTR("accuracy Fast",          new[] { (F, "Rapide") });
        L.RegSTR("ground Auto",          new[] { (F, "Auto") });
        L.RegSTR("ground World",         new[] { (F, "XY universel") });
        L.RegSTR("ground CPlane",        new[] { (F, "Plan C") });
        L.RegSTR("bodies AllAsOne",  new[] { (F, "Tout en un") });
        L.RegSTR("bodies ByTopGroup",    new[] { (F, "Par groupe") });
        L.RegSTR("bodies ByProximity",   new[] { (F, "Par proximité") });
        L.RegSTR("bodies Separate",  new[] { (F, "Par objet") });
        // Physics mode label and its four choices. "Tip physics" states that Automatic picks the
        // collision engine only when bodies can hit each other.
        L.RegSTR("Label physics",        new[] { (F, "Physique") });
        L.RegSTR("physics Auto",         new[] { (F, "Automatique") });
        L.RegSTR("physics Tipping",      new[] { (F, "Intégration du basculement") });
        L.RegSTR("physics Settle",       new[] { (F, "Poser (sans inertie)") });
        L.RegSTR("physics Engine",       new[] { (F, "Moteur de collision") });
        L.RegSTR("Tip physics",          new[] { (F, "Automatique n'utilise le moteur que si les corps peuvent se heurter, sinon l'intégration du basculement. Poser abandonne l'inertie et s'arrête à la première position d'équilibre — une aide au modelage qui ignore les autres corps.") });
        // Words describing the support hull: face, line, point or none. They are inserted into the
        // support and compact report lines.
        L.RegSTR("hull Polygon",         new[] { (F, "face") });
        L.RegSTR("hull Segment",         new[] { (F, "ligne") });
        L.RegSTR("hull Point",           new[] { (F, "point") });
        L.RegSTR("hull Empty",           new[] { (F, "aucun") });

        // Tooltips for the options above. The accuracy tip quotes a volume error of about 0.1 %
        // for the fast render-mesh method.
        L.RegSTR("Tip accuracy",         new[] { (F, "Exact : intégrer le solide. Rapide : maillage de rendu — bien plus rapide, erreur de volume ~0,1 %. Même verdict.") });
        L.RegSTR("Tip ground",           new[] { (F, "Plan sur lequel repose le corps. Auto passe par le point le plus bas de la sélection.") });
        L.RegSTR("Tip ground level",     new[] { (F, "Hauteur du plan de sol (unités du modèle). Uniquement pour World XY et CPlane.") });
        L.RegSTR("Tip bodies",       new[] { (F, "Découpage de la sélection en corps rigides — tout en un / par groupe / par proximité / par objet. La simulation d'effondrement exige par objet.") });
        // States that a push height of 0 means the centre-of-mass height. The force tip gives the
        // conversion 1 kgf ≈ 9.81 N.
        L.RegSTR("Tip push height",      new[] { (F, "Hauteur d'application de la force de basculement indiquée. 0 = hauteur du centre de masse. Ne déplace pas vos charges.") });
        L.RegSTR("Tip force newton",     new[] { (F, "Intensité en newtons attribuée à la prochaine charge ajoutée. 1 kgf vaut environ 9,81 N.") });
        L.RegSTR("Tip speed",            new[] { (F, "Vitesse de lecture. La physique est résolue une fois au départ : cela ne change que la vitesse de visualisation.") });
        L.RegSTR("Tip marginal angle",   new[] { (F, "En dessous de cet angle de basculement, le corps est signalé MARGINAL au lieu de STABLE.") });
        // Material table columns and the context-menu texts for editing them. "Menu apply to"
        // takes the number of selected objects in {0}.
        L.RegSTR("Column density",       new[] { (F, "Densité") });
        L.RegSTR("Column friction",      new[] { (F, "Frottement") });
        L.RegSTR("Column fixed",         new[] { (F, "Fixe") });
        L.RegSTR("verdict fixed",        new[] { (F, "FIXE") });
        L.RegSTR("Menu apply to",        new[] { (F, "S'applique aux {0} objets selectionnes. Laissez vide pour utiliser la valeur du document.") });
        L.RegSTR("Menu set density",     new[] { (F, "Definir la densite...") });
        L.RegSTR("Menu set friction",    new[] { (F, "Definir le frottement...") });
        L.RegSTR("Menu fixed off",       new[] { (F, "Annuler fixe") });
        L.RegSTR("Menu fixed on",        new[] { (F, "Marquer comme fixe") });

        // Source tags for a density value: overridden, default or inherited from the parent block.
        // The density tooltip states that edits are kept with the analysis and never written to
        // the object.
        L.RegSTR("value overridden",     new[] { (F, "modifié") });
        L.RegSTR("density default",      new[] { (F, "par défaut") });
        L.RegSTR("density inherited",    new[] { (F, "du bloc parent") });
        L.RegSTR("Tip density column",   new[] { (F, "g/cc lus dans le texte utilisateur Density ou le nom du matériau. À défaut, 1,0 est supposé. La densité et le frottement sont modifiables ici — la modification est conservée avec cette analyse et n'est jamais écrite dans l'objet.") });
        L.RegSTR("Tip list grip",        new[] { (F, "Faites glisser pour changer la hauteur de la liste des objets.") });
        L.RegSTR("Tip simulate",         new[] { (F, "Avec inertie — conserve la vitesse à chaque atterrissage et peut rouler plus loin.") });
        L.RegSTR("Tip reset",            new[] { (F, "Tout remettre en place, points de charge compris.") });
        L.RegSTR("Tip analyze",          new[] { (F, "Relancer l'analyse. Nécessaire après un changement de CPlane, d'unités, de tolérance ou de table des matériaux.") });

        // Progress captions shown while an analysis runs, naming the mass step and then the
        // contact and stability step.
        L.RegSTR("Analyzing",            new[] { (F, "Analyse en cours…") });
        L.RegSTR("Progress mass",        new[] { (F, "Calcul de la masse") });
        L.RegSTR("Progress contact",     new[] { (F, "Calcul du contact et de la stabilité") });

        // Compact per-body lines. "Compact body" carries the tilt angle, margin, support and its
        // kind. "Compact load" carries the load count, total newtons and the result after the
        // arrow.
        L.RegSTR("Compact body",         new[] { (F, "  incliner de {0}° pour tomber   marge {1}   appui {2} ({3})") });
        L.RegSTR("Compact load",         new[] { (F, "  {0} charge(s), {1} N → {2}") });
        // Motion summary: outcome, seconds, degrees and impact count. "Compact collapse" gives
        // colliding bodies, moved bodies and seconds.
        L.RegSTR("Compact motion",       new[] { (F, "  {0} · {1} s · {2}° · {3} impact(s)") });
        L.RegSTR("Compact collapse",     new[] { (F, "  effondrement — {0} corps en collision, {1} déplacés, {2} s") });

        // Labels for the ground height and the marginal angle threshold.
        L.RegSTR("Label ground level",    new[] { (F, "Z du sol") });
        L.RegSTR("Label marginal angle", new[] { (F, "Angle limite") });

        // Animation section. "Animation outcome" receives one of the "outcome ..." phrases that
        // follow in its {0} slot.
        L.RegSTR("Section animation",    new[] { (F, "Mouvement (Simuler)") });
        L.RegSTR("Label speed",          new[] { (F, "Lecture") });
        L.RegSTR("Show animation",       new[] { (F, "Montrer le mouvement (désactivé = aller directement à la position finale)") });
        L.RegSTR("Animation outcome",    new[] { (F, "Basculement : {0}") });
        L.RegSTR("outcome overturned",   new[] { (F, "immobilisé dans une nouvelle position") });
        L.RegSTR("outcome returned",     new[] { (F, "incliné puis revenu") });
        L.RegSTR("outcome still moving", new[] { (F, "encore en mouvement à la fin de la simulation") });
        L.RegSTR("outcome aborted",      new[] { (F, "arrêté — au-delà de ce que ce modèle peut suivre") });
        L.RegSTR("outcome did not start",new[] { (F, "ne bascule pas") });

        // Reasons an animation cannot run or stops early. {0} is a height in "Dropped before
        // animating", an impact count in "Too many impacts" and seconds in "Animation time limit".
        L.RegSTR("Cannot animate",       new[] { (F, "Impossible d'animer ce corps.") });
        L.RegSTR("Will not tip",         new[] { (F, "Statiquement stable et rien ne le pousse — ajoutez une charge ou inclinez-le d'abord.") });
        L.RegSTR("Dropped before animating", new[] { (F, "Le corps flottait {0} au-dessus du sol — il a été posé avant l'animation (la chute libre n'est pas modélisée).") });
        L.RegSTR("Too many impacts",     new[] { (F, "Plus de {0} impacts — le corps continue de culbuter.") });
        L.RegSTR("Animation stalled",    new[] { (F, "La rotation n'avance plus — le contact est dégénéré.") });
        L.RegSTR("Animation time limit", new[] { (F, "Limite de {0} s atteinte alors que le corps bougeait encore.") });

        // Stability warnings. "Slides before tipping" compares two forces, sliding in {0} and
        // tipping in {1}, both in newtons.
        L.RegSTR("Cannot judge without contact",          new[] { (F, "Aucun contact — la stabilité ne peut pas être jugée.") });
        L.RegSTR("Center of mass at or below ground",     new[] { (F, "Le centre de masse est au niveau du plan du sol ou en dessous — l'angle de basculement n'est pas défini.") });
        L.RegSTR("Point contact verdict",                 new[] { (F, "Contact ponctuel — il n'y a aucune aire d'appui, la moindre perturbation le fait basculer.") });
        L.RegSTR("Line contact verdict",                  new[] { (F, "Contact linéaire — le corps peut basculer librement autour de cette ligne.") });
        L.RegSTR("Slides before tipping",                 new[] { (F, "Glisse avant de basculer : le glissement demande {0} N, le basculement {1} N.") });
        // Group-selection warnings, each with a count in {0}. "Hidden or locked members" is
        // phrased to follow the auto-include message as a continuation of it.
        L.RegSTR("Group members auto included",           new[] { (F, "{0} membre(s) de groupe non sélectionnés ont été inclus pour que chaque groupe reste un seul corps rigide.") });
        L.RegSTR("Hidden or locked members included",     new[] { (F, "Dont {0} sont masqués ou bloqués — leur masse est comptée.") });
        L.RegSTR("Partial group selection",               new[] { (F, "{0} groupe(s) ne sont sélectionnés qu'en partie. Le corps rigide peut être incomplet.") });
        L.RegSTR("Ambiguous group membership",            new[] { (F, "{0} objet(s) appartiennent à des groupes qui se recouvrent — le groupe supérieur est ambigu.") });
        // Contact warnings where {0} is a distance. "Degenerate contact" instead takes a hull word
        // such as "point" or "line".
        L.RegSTR("Below ground plane",                    new[] { (F, "La géométrie descend de {0} sous le plan du sol.") });
        L.RegSTR("No contact found",                      new[] { (F, "Aucun point de contact trouvé à moins de {0}. Vérifiez le plan du sol.") });
        L.RegSTR("Degenerate contact",                    new[] { (F, "Le contact est {0} — statiquement instable sous l'hypothèse du corps rigide. L'aplatissement élastique sort du cadre de cette analyse.") });
        L.RegSTR("Tolerance induced support",             new[] { (F, "L'aire d'appui ne provient que de faces courbes à moins de {0} — le contact réel est un point ou une ligne. La stabilité est surestimée.") });
        // Geometry and mass errors, one per geometry kind. {0} is a type name, a volume value, a
        // nesting depth, or the unreadable density text, quoted with escaped double quotes.
        L.RegSTR("Brep is not a closed solid",            new[] { (F, "L'objet n'est pas un solide fermé. Les surfaces ouvertes donnent des volumes plausibles mais faux.") });
        L.RegSTR("Extrusion is not a closed solid",       new[] { (F, "L'extrusion n'a pas de capuchons. Les extrusions ouvertes donnent des volumes faux.") });
        L.RegSTR("Mesh is not closed",                    new[] { (F, "Le maillage n'est pas fermé.") });
        L.RegSTR("SubD is not a closed solid",            new[] { (F, "La SubD n'est pas un solide fermé.") });
        L.RegSTR("SubD to mesh conversion failed",        new[] { (F, "La conversion de la SubD en maillage a échoué.") });
        L.RegSTR("Unsupported geometry type",             new[] { (F, "Type de géométrie non pris en charge : {0}") });
        L.RegSTR("Volume is zero or negative",            new[] { (F, "Le volume est nul ou négatif ({0}).") });
        L.RegSTR("Transform failed",                      new[] { (F, "Échec de la transformation de la géométrie.") });
        L.RegSTR("Mass computation failed",               new[] { (F, "Échec du calcul de masse.") });
        L.RegSTR("Block nesting too deep",                new[] { (F, "L'imbrication des blocs dépasse {0} niveaux. Définition circulaire possible.") });
        L.RegSTR("Block definition missing",              new[] { (F, "La définition de bloc est introuvable.") });
        L.RegSTR("Density value unreadable",              new[] { (F, "Le texte utilisateur « Density » \"{0}\" n'est pas un nombre positif. La valeur par défaut est utilisée.") });
    }
}
