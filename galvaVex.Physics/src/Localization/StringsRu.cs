/*
 * Registers the Russian (ru-RU) text for the balance analysis tool's messages, form captions,
 * tooltips, export dialog, progress window and geometry warnings. A single method makes one RegSTR
 * call on the Localizer argument for each message. Each call pairs an English key with a tuple of
 * culture tag and Russian text. The class keeps no state of its own, and every entry goes into
 * whichever Localizer the caller passes.
 */
namespace galvaVex.Physics.Localization;

/// <summary>
/// Static and internal, so it is reachable only inside this assembly and is never instantiated.
/// Register is its only member.
/// </summary>
internal static class StringsRu {
    /// <summary>
    /// Takes the Localizer as an argument rather than creating one, so the entries land in the
    /// caller's instance. The calls run straight through in source order, with no branching and no
    /// return value.
    /// </summary>
    public static void Register(ZensaVan.Localization.Localizer L) {
        // The first argument is the key, which is readable English text rather than an identifier.
        // A lookup can match it only through the identical string, so case, spacing and
        // punctuation inside a key all matter.
        L.RegSTR("Select solid objects to analyze balance",
                 ("ru-RU", "Выберите тела для анализа равновесия"));
        // {0} takes a count of objects. The Russian writes "объект(ов)" so that one form covers
        // both singular and plural, because the correct ending depends on that number.
        L.RegSTR("Invalid objects selected",
                 ("ru-RU", "{0} объект(ов) не являются замкнутыми телами. Они выделены — исправьте их и запустите снова."));
        L.RegSTR("Nothing to analyze",
                 ("ru-RU", "Нечего анализировать."));
        L.RegSTR("Mass is zero",
                 ("ru-RU", "Общая масса равна нулю — центр масс не определён."));
        // Six positional slots. After the body count in {0} they take the ground, body split,
        // accuracy, contact tolerance and elapsed milliseconds, in that order, so the caller's
        // arguments must follow the same sequence.
        L.RegSTR("Analysis header",
                 ("ru-RU", "--- BalanceSim: тел {0}   Основание={1}  Тела={2}  Точность={3}  допускКонтакта={4}   ({5} мс)"));
        // {0}/{1} reads as an index out of a total. For example, 2 and 5 give "[Тело 2/5]". {2}
        // and {3} then take the top group and the part list.
        L.RegSTR("Body header",
                 ("ru-RU", "[Тело {0}/{1}]  верхняя группа: {2}   детали: {3}"));
        // {0} takes a verdict word, and {1} is followed by a degree sign, so it expects a bare
        // number. The leading two spaces indent the line under the body header.
        L.RegSTR("Verdict line",
                 ("ru-RU", "  {0}   угол опрокидывания: {1}°   запас: {2}"));
        // The verdict words use upper-case English keys and upper-case Russian text, so they stand
        // out inside the verdict line.
        L.RegSTR("STABLE", ("ru-RU", "УСТОЙЧИВО"));
        L.RegSTR("MARGINAL", ("ru-RU", "НА ГРАНИ"));
        L.RegSTR("UNSTABLE", ("ru-RU", "НЕУСТОЙЧИВО"));
        L.RegSTR("ROLLING", ("ru-RU", "КАЧЕНИЕ"));
        L.RegSTR("SUPPORTED", ("ru-RU", "ОПИРАЕТСЯ"));
        // Like several report entries below, this line begins with two spaces so it sits indented
        // under the body header. Removing the spaces would break that alignment in the text
        // report.
        L.RegSTR("Compact supported",
                 ("ru-RU", "  лежит на другом теле — значения относительно земли не применимы"));
        L.RegSTR("Show labels",
                 ("ru-RU", "Показывать подписи"));
        L.RegSTR("Button edit",
                 ("ru-RU", "Изменить"));
        L.RegSTR("Show support",
                 ("ru-RU", "Опора"));
        L.RegSTR("Tip show support",
                 ("ru-RU", "Показывать опорный многоугольник и критическую ось опрокидывания."));
        L.RegSTR("Show center",
                 ("ru-RU", "Центр масс"));
        L.RegSTR("Tip show center",
                 ("ru-RU", "Показывать центр масс, линию тяжести и точку её попадания."));
        L.RegSTR("Show force",
                 ("ru-RU", "Нагрузка"));
        L.RegSTR("Tip show force",
                 ("ru-RU", "Показывать стрелки нагрузок, ось, вокруг которой они опрокинут тело, и коэффициент запаса."));
        L.RegSTR("Button sequence",
                 ("ru-RU", "Сохранить кадры…"));
        // This tooltip describes the image export in the same terms as the export dialog captions
        // registered just after it. The dialog title, folder, prefix, format and fps labels follow
        // as separate keys.
        L.RegSTR("Tip sequence",
                 ("ru-RU", "Сохраняет движение как пронумерованные изображения, снятые с вида в текущем режиме отображения. Чтобы получить только объекты, сначала отключите элементы отображения."));
        L.RegSTR("Sequence title",
                 ("ru-RU", "Сохранить секвенцию"));
        L.RegSTR("Sequence folder",
                 ("ru-RU", "Папка"));
        L.RegSTR("Sequence prefix",
                 ("ru-RU", "Префикс имени"));
        L.RegSTR("Sequence format",
                 ("ru-RU", "Формат"));
        L.RegSTR("Sequence fps",
                 ("ru-RU", "Кадров в секунду"));
        // {0} is an image count and {1} a motion length in seconds. For example, 120 and 4 give
        // "120 кадров (4 с движения)".
        L.RegSTR("Sequence count",
                 ("ru-RU", "{0} кадров ({1} с движения)"));
        // The two counts differ in role: {0} is how many frames the motion would need, and {1} is
        // the capped number that the text says will be saved.
        L.RegSTR("Sequence count capped",
                 ("ru-RU", "{0} кадров — будут сохранены только первые {1}"));
        L.RegSTR("Sequence transparent",
                 ("ru-RU", "Прозрачный фон"));
        L.RegSTR("Tip sequence transparent",
                 ("ru-RU", "Только PNG — у JPEG нет альфа-канала. Сетка и оси при этом не рисуются."));
        L.RegSTR("Sequence needs folder",
                 ("ru-RU", "Сначала выберите папку."));
        // {0} takes a time in seconds and {1} a core count, so the caller must pass them in that
        // order.
        L.RegSTR("Solve elapsed",
                 ("ru-RU", "рассчитано за {0} с ({1} ядер)"));
        L.RegSTR("Fast solve",
                 ("ru-RU", "Быстро"));
        // The long tooltip and the "Collapse fast solve" note registered after it describe the
        // same option. If the behaviour they describe changes, both texts need editing by hand.
        L.RegSTR("Tip fast solve",
                 ("ru-RU", "Только для движка столкновений. В несколько раз быстрее, но та же сцена, рассчитанная дважды, завершается немного иначе - отдельные объекты смещаются до половины коробки. Отключите, если числа нужно сравнивать."));
        L.RegSTR("Collapse fast solve",
                 ("ru-RU", "рассчитано в быстром режиме - повторный запуск даст немного другой результат"));
        L.RegSTR("Solving title",
                 ("ru-RU", "Идёт расчёт"));
        // The "·" is a literal middle dot used as a separator. {1} is followed by a percent sign,
        // so it takes a bare number such as 42 rather than a preformatted percentage.
        L.RegSTR("Solving bodies",
                 ("ru-RU", "тел: {0} · {1}%"));
        L.RegSTR("Solving hint",
                 ("ru-RU", "Esc или Остановить завершает досрочно - рассчитанное сохраняется."));
        L.RegSTR("Solving stopping",
                 ("ru-RU", "Остановка…"));
        L.RegSTR("Sequence count estimate",
                 ("ru-RU", "около {0} изображений (прошлый расчёт: {1} с)"));
        L.RegSTR("Sequence count unknown",
                 ("ru-RU", "Число изображений зависит от длительности движения (не более {0})."));
        // Carries the same pair as the solving dialog entry, a body count and a percentage, but as
        // a single-line message with a trailing ellipsis character.
        L.RegSTR("Simulate progress",
                 ("ru-RU", "Расчёт {0} тел… {1}%"));
        L.RegSTR("Simulate stopped",
                 ("ru-RU", "Остановлено - остальное движение не рассчитано"));
        // {0} of {1}, so 3 and 120 read "Сохранение изображения 3 из 120…".
        L.RegSTR("Sequence progress",
                 ("ru-RU", "Сохранение изображения {0} из {1}…"));
        // In both the saved and stopped messages, {0} is an image count and {1} is the destination
        // folder.
        L.RegSTR("Sequence saved",
                 ("ru-RU", "Сохранено {0} изображений в {1}"));
        L.RegSTR("Sequence stopped",
                 ("ru-RU", "Остановлено — сохранено {0} изображений в {1}"));
        L.RegSTR("Sequence not supported",
                 ("ru-RU", "На этой платформе нельзя записывать файлы изображений — библиотека рисования недоступна."));
        L.RegSTR("Button browse",
                 ("ru-RU", "Обзор…"));
        L.RegSTR("Button save",
                 ("ru-RU", "Сохранить"));
        L.RegSTR("Button cancel",
                 ("ru-RU", "Отмена"));
        L.RegSTR("Tip show labels",
                 ("ru-RU", "Отключает подписи вердикта, когда тел много и они перекрываются. Центр масс, линия тяжести и опорный многоугольник остаются."));
        L.RegSTR("Compact rolling",
                 ("ru-RU", "  катится — точка контакта смещается, угла опрокидывания нет   опора {0} ({1})"));
        L.RegSTR("Rolling motion",
                 ("ru-RU", "  оно катилось — точка контакта смещалась, а не опрокидывалась"));
        L.RegSTR("UNDEFINED",
                 ("ru-RU", "НЕ ОПРЕДЕЛЕНО"));
        // {2} is followed by a literal "^2" here, and the mass report below has "^3" after the
        // same slot. The slot therefore takes only a unit name, and the power marking is plain
        // text.
        L.RegSTR("Support report",
                 ("ru-RU", "  Опора: {0}   площадь {1} {2}^2   точки контакта {3}"));
        // Five slots: weight, tipping force, the height it acts at, sliding force and an a/g
        // ratio. {2} and {4} carry no unit after them, while the three force slots end in Н.
        L.RegSTR("Force report",
                 ("ru-RU", "  Вес {0} Н   сила опрокидывания {1} Н на высоте {2}   сила сдвига {3} Н   a/g {4}"));
        // {0} is followed by г, so the mass goes in as grams. {1} and {2} take the volume and the
        // unit name that precedes "^3".
        L.RegSTR("Mass report",
                 ("ru-RU", "  Масса {0} г   объём {1} {2}^3"));
        L.RegSTR("Center of mass report",
                 ("ru-RU", "  Центр масс {0}, {1}, {2}"));
        // {0} takes the mass and {1} the source word. The two lower-case adjectives registered
        // right after are feminine, so they agree with "Масса" if placed in that slot.
        L.RegSTR("Mass source report",
                 ("ru-RU", "  Масса {0}, рассчитана из: {1}"));
        L.RegSTR("exact", ("ru-RU", "точная"));
        L.RegSTR("approximate", ("ru-RU", "приближённая"));
        // {0} is a part count and {1} the density, followed by g/cm³. The guillemets around the
        // user-text field name are literal Russian quotation marks.
        L.RegSTR("Default density used",
                 ("ru-RU", "У {0} детали(ей) не было пользовательского текста «Density» — применено значение по умолчанию {1} г/см³."));
        L.RegSTR("Balance form title",
                 ("ru-RU", "Моделирование равновесия"));
        L.RegSTR("Section objects", ("ru-RU", "Объекты"));
        L.RegSTR("Section options", ("ru-RU", "Параметры"));
        L.RegSTR("Section force", ("ru-RU", "Внешняя сила"));
        L.RegSTR("Section result", ("ru-RU", "Результат"));
        L.RegSTR("Column layer", ("ru-RU", "Слой"));
        L.RegSTR("Column name", ("ru-RU", "Имя"));
        L.RegSTR("Column material", ("ru-RU", "Материал"));
        L.RegSTR("Button add objects",
                 ("ru-RU", "Добавить объекты"));
        L.RegSTR("Tip add objects",
                 ("ru-RU", "Добавляет в список объекты для анализа. Использует текущее выделение в видовом экране, иначе предлагает выбрать."));
        // The friction table entries that follow cover its tooltip, reset button, title, note,
        // confirmation, validation and save-failure messages.
        L.RegSTR("Tip friction table",
                 ("ru-RU", "Редактирует коэффициент трения покоя для каждого имени материала. Общая для всех моделей."));
        L.RegSTR("Button defaults",
                 ("ru-RU", "Значения по умолчанию"));
        L.RegSTR("Friction table title",
                 ("ru-RU", "Таблица трения материалов"));
        // The 0,4 default in this note is plain text with a Russian decimal comma. Nothing in this
        // method ties it to a real value, so it has to be edited by hand if that default changes.
        L.RegSTR("Friction table note",
                 ("ru-RU", "Трение покоя по имени материала. Объекты находят его через пользовательский текст «Material», и его используют все модели. Пустое значение означает 0,4 по умолчанию."));
        L.RegSTR("Friction table reset ask",
                 ("ru-RU", "Восстановить встроенные значения? Добавленные вами материалы сохранятся."));
        // The slots appear as {1} and then {0}, because positional placeholders may be reordered
        // within a translation. The Russian puts the entered value first and the material name
        // second. The 0 to 10 range is text only.
        L.RegSTR("Friction table bad value",
                 ("ru-RU", "«{1}» не является допустимым коэффициентом трения для {0}. Введите число от 0 до 10."));
        // {0} takes the location the table was being written to.
        L.RegSTR("Friction table save failed",
                 ("ru-RU", "Не удалось записать таблицу трения в {0}."));
        L.RegSTR("Button add", ("ru-RU", "Добавить"));
        L.RegSTR("Button remove", ("ru-RU", "Удалить"));
        L.RegSTR("Button clear", ("ru-RU", "Очистить"));
        L.RegSTR("Button analyze", ("ru-RU", "Анализ"));
        L.RegSTR("Button simulate", ("ru-RU", "Моделировать"));
        L.RegSTR("Button stop", ("ru-RU", "Стоп"));
        // Pairs with "Button stop" above; the tooltip text names Esc as the equivalent key.
        L.RegSTR("Tip stop",
                 ("ru-RU", "Останавливает воспроизведение и переходит к конечному положению. Esc — то же самое."));
        // {0} is a time limit in seconds.
        L.RegSTR("Collapse still moving",
                 ("ru-RU", "всё ещё движется на пределе {0} с — катящиеся тела сами не останавливаются"));
        L.RegSTR("Collapse sustained",
                 ("ru-RU", "нагрузка действует до конца, поэтому тело всё время разгоняется — чем дальше уедет, тем сильнее ударит. Чтобы толкнуть и отпустить, снимите постоянную нагрузку."));
        // "Фикс." here repeats the exact caption registered for "Column fixed". Changing one
        // without the other would leave the message pointing at a column name that no longer
        // appears.
        L.RegSTR("Collapse concave",
                 ("ru-RU", "{0} тел пересекаются уже в начале — столкновения считаются по выпуклым оболочкам, поэтому вогнутая опора вроде лестницы поглощает то, что на ней стоит. Отметьте Фикс. у неподвижных опор."));
        // {0} is the number of bodies marked fixed. The same abbreviated caption is repeated here.
        L.RegSTR("Collapse fixed",
                 ("ru-RU", "{0} тел отмечены как Фикс. — они не двигаются, и то, что в них ударит, останавливается"));
        L.RegSTR("Button close", ("ru-RU", "Закрыть"));
        L.RegSTR("Label accuracy", ("ru-RU", "Точность"));
        L.RegSTR("Label ground", ("ru-RU", "Основание"));
        L.RegSTR("Label bodies", ("ru-RU", "Разделение на тела"));
        L.RegSTR("Label push height", ("ru-RU", "Высота приложения"));
        L.RegSTR("Label force newton", ("ru-RU", "Сила (Н)"));
        L.RegSTR("Live update",
                 ("ru-RU", "Автоматически пересчитывать при перемещении объектов"));
        L.RegSTR("Select objects to add",
                 ("ru-RU", "Выберите объекты для добавления"));
        L.RegSTR("Missing object", ("ru-RU", "(удалён)"));
        // The summary lines differ only in whether a load is present. The loaded version has four
        // slots, with the elapsed milliseconds moving from {2} to {3}.
        L.RegSTR("Summary line",
                 ("ru-RU", "тел {0}   {1}   ({2} мс)"));
        L.RegSTR("Form body line",
                 ("ru-RU", "{0}   масса {1} г"));
        L.RegSTR("Pick the force application point",
                 ("ru-RU", "Укажите точку приложения силы"));
        L.RegSTR("Pick the force direction",
                 ("ru-RU", "Укажите направление силы"));
        L.RegSTR("Force never fails",
                 ("ru-RU", "В этом направлении тело не опрокинется, не сдвинется и не оторвётся ни при какой величине силы."));
        // Three factor slots, each preceded by a literal "x". The escaped quotes around ∞ come out
        // as ordinary double-quote characters.
        L.RegSTR("Force factors",
                 ("ru-RU", "  Во сколько раз нагрузки могут вырасти до наступления:  опрокидывание x{0}   сдвиг x{1}   отрыв x{2}   (\"∞\" = не произойдёт)"));
        L.RegSTR("Zero friction",
                 ("ru-RU", "Трение равно 0 — любая горизонтальная нагрузка сдвинет тело. Задайте коэффициент трения."));
        L.RegSTR("Column mass", ("ru-RU", "Масса"));
        L.RegSTR("Column force", ("ru-RU", "Нагрузка"));
        L.RegSTR("Column point", ("ru-RU", "Точка"));
        L.RegSTR("Column direction", ("ru-RU", "Направление"));
        L.RegSTR("Column newton", ("ru-RU", "Н"));
        L.RegSTR("Sustained load",
                 ("ru-RU", "Нагрузка продолжает действовать после начала опрокидывания (выкл. = толкнуть и отпустить)"));
        L.RegSTR("Button reset", ("ru-RU", "Вернуть"));
        // {1} and {2} take the self-weight and loaded results in that order, and {3} takes the
        // milliseconds.
        L.RegSTR("Summary with load",
                 ("ru-RU", "тел {0}   собственный вес: {1}   с нагрузкой: {2}   ({3} мс)"));
        // These are the result and failure-mode words. "mode none" uses нет, the same word as
        // "hull Empty", but under its own key, so each can change separately.
        L.RegSTR("HOLD holds", ("ru-RU", "ВЫДЕРЖИВАЕТ"));
        L.RegSTR("HOLD fails", ("ru-RU", "РАЗРУШАЕТСЯ"));
        L.RegSTR("mode tip", ("ru-RU", "опрокидывание"));
        L.RegSTR("mode slide", ("ru-RU", "сдвиг"));
        L.RegSTR("mode lift", ("ru-RU", "отрыв"));
        L.RegSTR("mode none", ("ru-RU", "нет"));
        L.RegSTR("Cannot settle",
                 ("ru-RU", "Не удаётся найти положение покоя для этого тела."));
        // {0} counts tips. The genitive plural "опрокидываний" reads correctly after counts such
        // as 5 or 12.
        L.RegSTR("Settle did not converge",
                 ("ru-RU", "После {0} опрокидываний тело всё ещё не в покое. Криволинейные тела могут не остановиться никогда."));
        L.RegSTR("Load lifts or slides",
                 ("ru-RU", "Нагрузка поднимает или сдвигает тело — квазистатическая модель вращения это не отслеживает. Уменьшите силу или проверьте критические значения."));
        L.RegSTR("Balanced on edge",
                 ("ru-RU", "Центр масс находится точно над контактом — безразличное равновесие, направления падения нет."));
        L.RegSTR("Already resting",
                 ("ru-RU", "  Уже в положении покоя — вращение не требуется."));
        // "опрокидывания(ий)" covers both plural endings because the count in {0} varies. {1} is a
        // total rotation in degrees.
        L.RegSTR("Settled",
                 ("ru-RU", "  В покое после {0} опрокидывания(ий), суммарный поворот {1}°."));
        L.RegSTR("Dropped to ground",
                 ("ru-RU", "  Опущено на {0} до общей плоскости основания."));
        // From here the keys join a setting name and an option name, such as "accuracy Exact" or
        // "ground CPlane", with one key per option.
        L.RegSTR("accuracy Exact", ("ru-RU", "Точная"));
        L.RegSTR("accuracy Fast", ("ru-RU", "Быстрая"));
        L.RegSTR("ground Auto", ("ru-RU", "Автоматически"));
        L.RegSTR("ground World", ("ru-RU", "Мировая XY"));
        L.RegSTR("ground CPlane", ("ru-RU", "К-плоскость"));
        // The four body-split options. Their Russian wording matches the all / groups / proximity
        // / objects sequence in the bodies tooltip below.
        L.RegSTR("bodies AllAsOne", ("ru-RU", "Всё как одно"));
        L.RegSTR("bodies ByTopGroup", ("ru-RU", "По группам"));
        L.RegSTR("bodies ByProximity", ("ru-RU", "По близости"));
        L.RegSTR("bodies Separate", ("ru-RU", "По объектам"));
        L.RegSTR("Label physics", ("ru-RU", "Физика"));
        // "physics Auto" and "ground Auto" share the same Russian word under different keys, so
        // each option set can be reworded independently.
        L.RegSTR("physics Auto", ("ru-RU", "Автоматически"));
        L.RegSTR("physics Tipping", ("ru-RU", "Интегрирование опрокидывания"));
        L.RegSTR("physics Settle", ("ru-RU", "Положить (без инерции)"));
        L.RegSTR("physics Engine", ("ru-RU", "Движок столкновений"));
        L.RegSTR("Tip physics",
                 ("ru-RU", "Автоматически использует движок только когда тела могут столкнуться, иначе интегрирование опрокидывания. Положить отбрасывает инерцию и останавливается в первом положении покоя — помощь при моделировании, другие тела не учитываются."));
        // The hull words are short, lower-case nouns, unlike the capitalised option captions above
        // them.
        L.RegSTR("hull Polygon", ("ru-RU", "площадка"));
        L.RegSTR("hull Segment", ("ru-RU", "линия"));
        L.RegSTR("hull Point", ("ru-RU", "точка"));
        L.RegSTR("hull Empty", ("ru-RU", "нет"));
        // The decimal comma in "0,1 %" follows Russian number style. The figure is text only.
        L.RegSTR("Tip accuracy",
                 ("ru-RU", "Точно: интегрирование тела. Быстро: сетка визуализации — намного быстрее, погрешность объёма ~0,1 %. Вердикт тот же."));
        L.RegSTR("Tip ground",
                 ("ru-RU", "Плоскость, на которой стоит тело. Авто проходит через нижнюю точку выбора."));
        L.RegSTR("Tip ground level",
                 ("ru-RU", "Высота плоскости земли (единицы модели). Только для World XY и CPlane."));
        L.RegSTR("Tip bodies",
                 ("ru-RU", "Как выбор делится на твёрдые тела — всё одним / по группам / по близости / по объектам. Симуляция обрушения требует по объектам."));
        L.RegSTR("Tip push height",
                 ("ru-RU", "Высота приложения указанной опрокидывающей силы. 0 = высота центра масс. Ваши нагрузки не сдвигает."));
        // 9,81 Н is roughly the weight of one kilogram under standard gravity, written with a
        // Russian decimal comma.
        L.RegSTR("Tip force newton",
                 ("ru-RU", "Величина в ньютонах для следующей добавляемой нагрузки. 1 кгс — около 9,81 Н."));
        L.RegSTR("Tip speed",
                 ("ru-RU", "Скорость воспроизведения. Физика решается один раз заранее, поэтому меняется только скорость просмотра."));
        L.RegSTR("Tip marginal angle",
                 ("ru-RU", "Ниже этого угла опрокидывания тело отмечается как MARGINAL вместо STABLE."));
        L.RegSTR("Column density", ("ru-RU", "Плотность"));
        L.RegSTR("Column friction", ("ru-RU", "Трение"));
        L.RegSTR("Column fixed", ("ru-RU", "Фикс."));
        L.RegSTR("verdict fixed", ("ru-RU", "ФИКС"));
        // {0} is the number of selected objects the menu action will apply to.
        L.RegSTR("Menu apply to",
                 ("ru-RU", "Применяется к {0} выбранным объектам. Оставьте пустым, чтобы взять значение из документа."));
        L.RegSTR("Menu set density", ("ru-RU", "Задать плотность..."));
        L.RegSTR("Menu set friction", ("ru-RU", "Задать трение..."));
        L.RegSTR("Menu fixed off", ("ru-RU", "Снять фикс."));
        L.RegSTR("Menu fixed on", ("ru-RU", "Отметить как фикс."));
        L.RegSTR("value overridden", ("ru-RU", "изменено"));
        L.RegSTR("density default", ("ru-RU", "по умолчанию"));
        L.RegSTR("density inherited", ("ru-RU", "из родительского блока"));
        // The 1,0 fallback density mentioned here is text and must be kept in step by hand with
        // whatever value is actually used.
        L.RegSTR("Tip density column",
                 ("ru-RU", "г/см³ из пользовательского текста Density или имени материала. Если нет ни того, ни другого, принимается 1,0. Плотность и трение можно изменить здесь — изменение сохраняется вместе с этим расчётом и в объект не записывается."));
        L.RegSTR("Tip list grip",
                 ("ru-RU", "Потяните, чтобы изменить высоту списка объектов."));
        L.RegSTR("Tip simulate",
                 ("ru-RU", "С инерцией — сохраняет скорость при каждом приземлении и может катиться дальше."));
        L.RegSTR("Tip reset",
                 ("ru-RU", "Вернуть всё на место, включая точки нагрузок."));
        L.RegSTR("Tip analyze",
                 ("ru-RU", "Пересчитать. Нужно после смены CPlane, единиц, допуска или таблицы материалов."));
        L.RegSTR("Analyzing", ("ru-RU", "Анализ…"));
        L.RegSTR("Progress mass", ("ru-RU", "Расчёт массы"));
        L.RegSTR("Progress contact",
                 ("ru-RU", "Расчёт контакта и устойчивости"));
        // Four slots: tilt in degrees, margin, support, and a parenthesised detail. The rolling
        // variant registered earlier reuses the "опора {0} ({1})" ending with its own indices.
        L.RegSTR("Compact body",
                 ("ru-RU", "  наклон {0}° — упадёт   запас {1}   опора {2} ({3})"));
        // {0} counts loads, {1} is followed by Н, and the literal arrow leads into {2}.
        L.RegSTR("Compact load",
                 ("ru-RU", "  нагрузок {0}, {1} Н → {2}"));
        // Four slots separated by literal middle dots: {1} is seconds, {2} is degrees and {3} is
        // the impact count.
        L.RegSTR("Compact motion",
                 ("ru-RU", "  {0} · {1} с · {2}° · ударов {3}"));
        // Three slots: the number of colliding bodies, how many moved, and seconds.
        L.RegSTR("Compact collapse",
                 ("ru-RU", "  обрушение — {0} тел столкновений, {1} сместилось, {2} с"));
        L.RegSTR("Label ground level", ("ru-RU", "Z основания"));
        L.RegSTR("Label marginal angle", ("ru-RU", "Предельный угол"));
        L.RegSTR("Section animation", ("ru-RU", "Движение (Моделировать)"));
        L.RegSTR("Label speed", ("ru-RU", "Воспроизведение"));
        L.RegSTR("Show animation",
                 ("ru-RU", "Показывать движение (выкл. = сразу перейти к конечному положению)"));
        // {0} follows a colon. The outcome phrases registered after it are all lower-case, so they
        // read as a continuation of the sentence.
        L.RegSTR("Animation outcome",
                 ("ru-RU", "Опрокидывание: {0}"));
        L.RegSTR("outcome overturned",
                 ("ru-RU", "остановилось в новом положении"));
        L.RegSTR("outcome returned",
                 ("ru-RU", "наклонилось, но вернулось"));
        L.RegSTR("outcome still moving",
                 ("ru-RU", "к концу расчёта всё ещё двигалось"));
        L.RegSTR("outcome aborted",
                 ("ru-RU", "остановлено — за пределами возможностей этой модели"));
        L.RegSTR("outcome did not start",
                 ("ru-RU", "не опрокидывается"));
        L.RegSTR("Cannot animate",
                 ("ru-RU", "Это тело невозможно анимировать."));
        L.RegSTR("Will not tip",
                 ("ru-RU", "Статически устойчиво и ничто его не толкает — добавьте нагрузку или сначала наклоните его."));
        // {0} is the height the body hung above the ground.
        L.RegSTR("Dropped before animating",
                 ("ru-RU", "Тело висело на {0} выше основания — перед анимацией его опустили (свободное падение не моделируется)."));
        // {0} here is an impact count. In the time limit entry further on, {0} is seconds.
        L.RegSTR("Too many impacts",
                 ("ru-RU", "Более {0} ударов — тело продолжает кувыркаться."));
        L.RegSTR("Animation stalled",
                 ("ru-RU", "Вращение перестало продвигаться — контакт выродился."));
        L.RegSTR("Animation time limit",
                 ("ru-RU", "Достигнут предел {0} с, тело всё ещё двигалось."));
        L.RegSTR("Cannot judge without contact",
                 ("ru-RU", "Контакта нет — устойчивость определить нельзя."));
        L.RegSTR("Center of mass at or below ground",
                 ("ru-RU", "Центр масс на уровне плоскости основания или ниже — угол опрокидывания не определён."));
        L.RegSTR("Point contact verdict",
                 ("ru-RU", "Точечный контакт — площади опоры нет, любое возмущение опрокидывает тело."));
        L.RegSTR("Line contact verdict",
                 ("ru-RU", "Линейный контакт — тело свободно опрокидывается вокруг этой линии."));
        L.RegSTR("Slides before tipping",
                 ("ru-RU", "Сдвиг раньше опрокидывания: для сдвига нужно {0} Н, для опрокидывания {1} Н."));
        // The group notices that follow each take a single count in {0}.
        L.RegSTR("Group members auto included",
                 ("ru-RU", "Включено {0} невыбранных элементов группы, чтобы каждая группа осталась одним твёрдым телом."));
        L.RegSTR("Hidden or locked members included",
                 ("ru-RU", "Из них {0} скрыты или заблокированы — их масса учтена."));
        L.RegSTR("Partial group selection",
                 ("ru-RU", "{0} группа(ы) выбраны лишь частично. Твёрдое тело может быть неполным."));
        L.RegSTR("Ambiguous group membership",
                 ("ru-RU", "{0} объект(ов) принадлежат перекрывающимся группам — верхнюю группу определить нельзя."));
        // {0} is a distance below the ground plane. The no-contact and tolerance entries after it
        // also take a distance in {0}.
        L.RegSTR("Below ground plane",
                 ("ru-RU", "Геометрия уходит на {0} ниже плоскости основания."));
        L.RegSTR("No contact found",
                 ("ru-RU", "В пределах {0} точки контакта не найдены. Проверьте плоскость основания."));
        // {0} names the kind of contact and sits between two dashes in the sentence.
        L.RegSTR("Degenerate contact",
                 ("ru-RU", "Контакт — {0} — при допущении твёрдого тела статически неустойчив. Упругое сплющивание вне рамок этого анализа."));
        L.RegSTR("Tolerance induced support",
                 ("ru-RU", "Площадь опоры получена только из криволинейных поверхностей в пределах {0} — истинный контакт представляет точку или линию. Устойчивость завышена."));
        L.RegSTR("Brep is not a closed solid",
                 ("ru-RU", "Объект не является замкнутым телом. Открытые поверхности дают правдоподобные, но неверные объёмы."));
        L.RegSTR("Extrusion is not a closed solid",
                 ("ru-RU", "У выдавливания нет крышек. Открытые выдавливания дают неверные объёмы."));
        L.RegSTR("Mesh is not closed",
                 ("ru-RU", "Сетка не замкнута."));
        L.RegSTR("SubD is not a closed solid",
                 ("ru-RU", "SubD не является замкнутым телом."));
        L.RegSTR("SubD to mesh conversion failed",
                 ("ru-RU", "Не удалось преобразовать SubD в сетку."));
        // {0} receives the name of the geometry type that was rejected.
        L.RegSTR("Unsupported geometry type",
                 ("ru-RU", "Неподдерживаемый тип геометрии: {0}"));
        // {0} is the volume value itself, shown in parentheses.
        L.RegSTR("Volume is zero or negative",
                 ("ru-RU", "Объём равен нулю или отрицателен ({0})."));
        L.RegSTR("Transform failed",
                 ("ru-RU", "Не удалось преобразовать геометрию."));
        L.RegSTR("Mass computation failed",
                 ("ru-RU", "Не удалось вычислить массу."));
        // {0} is the nesting level that was exceeded.
        L.RegSTR("Block nesting too deep",
                 ("ru-RU", "Вложенность блоков превышает {0} уровней. Возможно циклическое определение."));
        L.RegSTR("Block definition missing",
                 ("ru-RU", "Определение блока не найдено."));
        // The escaped double quotes wrap {0}, the raw text that failed to read as a positive
        // number, while the field name uses guillemets.
        L.RegSTR("Density value unreadable",
                 ("ru-RU", "Пользовательский текст «Density» \"{0}\" не является положительным числом. Используется значение по умолчанию."));
    }
}
